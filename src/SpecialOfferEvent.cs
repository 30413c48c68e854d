/*
 * Calls the special-offer callback with the starter-pack flag and MarkAsResolved; with no callback
 * set, Activate resolves nothing itself.
 */
using System;
public class SpecialOfferEvent : UIEvent
{
    private Action<bool, Action> onShowSpecialEvent;
    private bool isStarterPack;

    public SpecialOfferEvent(Action<bool, Action> onShowSpecialEvent, bool isStarterPack)
    {
        this.onShowSpecialEvent = onShowSpecialEvent;
        this.isStarterPack = isStarterPack;
    }

    public override void Activate(Action onResolved)
    {
        base.Activate(onResolved);
        if (this.onShowSpecialEvent != null)
        {
            this.onShowSpecialEvent(this.isStarterPack, this.MarkAsResolved);
        }
    }
}
