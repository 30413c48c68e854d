/*
 * Opens the mission-failed modal and passes MarkAsResolved, so closing the modal resolves the
 * event.
 */
using System;
public class MissionFailedEvent : UIEvent
{
    private ModalWindow defenseFailedScreen;

    public MissionFailedEvent(ModalWindow defenseFailedScreen)
    {
        this.defenseFailedScreen = defenseFailedScreen;
    }

    public override void Activate(Action onResolved)
    {
        base.Activate(onResolved);
        this.defenseFailedScreen.Init(this.MarkAsResolved);
    }
}
