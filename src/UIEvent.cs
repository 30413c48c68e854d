/*
 * Base for queued UI steps: Activate keeps the caller's callback and MarkAsResolved invokes it, if
 * one was given, to hand control back.
 */
using UnityEngine;

public abstract class UIEvent
{
    private System.Action onResolved;

	protected UIEvent()
    {
    }

    public virtual void Activate(System.Action onResolved)
    {
        this.onResolved = onResolved;
    }

    protected virtual void MarkAsResolved()
    {
        if (onResolved != null)
        {
            onResolved();
        }
    }
}
