/*
 * Opens the progression window and passes MarkAsResolved, so the window resolves the event when it
 * is finished.
 */
using System;
public class MissionCompletedEvent : UIEvent
{
    private ProgressionWindow progressionWindow;

    public MissionCompletedEvent(ProgressionWindow progressionWindow)
    {
        this.progressionWindow = progressionWindow;
    }

    public override void Activate(Action onResolved)
    {
        base.Activate(onResolved);
        this.progressionWindow.Init(this.MarkAsResolved);
    }
}
