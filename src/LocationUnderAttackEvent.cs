/*
 * Event that sets up the location-under-attack window for its location and fades the container in
 * over 0.25 s. It resolves when the window reports that it has been hidden.
 */
using DG.Tweening;
using System;
using UnityEngine;

public class LocationUnderAttackEvent : UIEvent
{
    private LocationUnderAttack locationUnderAttackWindow;
    private int locationId;
    private Action onHiddenCallback;
    private CanvasGroup locationUnderAtackContainer;

    public LocationUnderAttackEvent(LocationUnderAttack locationUnderAttackWindow, int locationId, Action onHiddenCallback, CanvasGroup locationUnderAttackContainer)
    {
        this.locationUnderAttackWindow = locationUnderAttackWindow;
        this.locationId = locationId;
        this.onHiddenCallback = onHiddenCallback;
        this.locationUnderAtackContainer = locationUnderAttackContainer;
    }

    public override void Activate(Action onResolved)
    {
        base.Activate(onResolved);
        this.locationUnderAttackWindow.Init(this.locationId, this.OnHiddenCallback);
        this.locationUnderAtackContainer.gameObject.SetActive(true);
        this.locationUnderAtackContainer.alpha = 0.0f;
        this.locationUnderAtackContainer.DOFade(1f, 0.25f);
    }

    private void OnHiddenCallback()
    {
        // The optional caller callback runs before the event is marked resolved.
        if (this.onHiddenCallback != null)
        {
            this.onHiddenCallback();
        }
        this.MarkAsResolved();
    }
}
