/*
 * Hands an injected action this event's MarkAsResolved, so whatever marks the location ready to
 * unlock resolves the event when it is done.
 */
using System;
using UnityEngine;

public class LocationReadyToUnlockEvent : UIEvent
{
    private Action<Action> markLocationReadyToUnlock;

    public LocationReadyToUnlockEvent(Action<Action> markLocationReadyToUnlock)
    {
        this.markLocationReadyToUnlock = markLocationReadyToUnlock;
    }

    public override void Activate(Action onResolved)
    {
        base.Activate(onResolved);
        this.markLocationReadyToUnlock(this.MarkAsResolved);
    }
}
