/*
 * Runs an injected action with this event's MarkAsResolved, so the crate flow resolves the event
 * when it is done.
 */
using System;
public class LootCratesEvent : UIEvent
{
    private Action<Action> activateAction;

    public LootCratesEvent(Action<Action> activateAction)
    {
        this.activateAction = activateAction;
    }

    public override void Activate(Action onResolved)
    {
        base.Activate(onResolved);
        this.activateAction(this.MarkAsResolved);
    }
}
