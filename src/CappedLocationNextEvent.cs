/*
 * Defers to an injected window-showing action and hands it this event's MarkAsResolved, so the
 * window resolves the event once it finishes.
 */
using System;
public class CappedLocationNextEvent : UIEvent
{
    private Action<Action> showCappedLocationNextWindow;

    public CappedLocationNextEvent(Action<Action> showCappedLocationNextWindow)
    {
        this.showCappedLocationNextWindow = showCappedLocationNextWindow;
    }

    public override void Activate(Action onResolved)
    {
        base.Activate(onResolved);
        this.showCappedLocationNextWindow(this.MarkAsResolved);
    }
}
