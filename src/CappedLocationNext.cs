/*
 * Shows a popup by fading its CanvasGroup from 0 to 1 over 0.25 s, and closes it on Escape unless
 * a critical tutorial is showing. Init stores an optional hide callback and then shows the popup.
 * Hide starts the fade-out and runs that callback at once. OnHidden deactivates the object only
 * when the fade-out finishes. The music effect is switched on when the popup shows and off when it
 * hides.
 */
using DG.Tweening;
using System;
using UnityEngine;

public class CappedLocationNext : MonoBehaviour
{
    CanvasGroup canvasGroup;
    Action hideCallback;

    public bool Visible { get { return this.gameObject.activeInHierarchy && this.canvasGroup.alpha >= 0; } }
    void Awake()
    {
        this.canvasGroup = this.GetComponent<CanvasGroup>();
    }

    void Update()
    {
        if (TutorialSystem.Instance.TutorialShownCritical)
            return;

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Hide();
        }
    }

    public void Init(Action hideCallback = null)
    {
        this.hideCallback = hideCallback;

        this.Show();
    }

    public void Show()
    {
        // The object is activated first so that, when its hierarchy is active, Awake runs and
        // caches canvasGroup before the alpha is written.
        gameObject.SetActive(true);
        this.canvasGroup.alpha = 0;
        this.canvasGroup.DOFade(1, 0.25f);
        AudioManager.Instance.SetMusicEffect(true);
    }

    void QuickHide()
    {
        this.Hide();
    }

    public void Hide(bool instant = false)
    {
        // Ignored while fading in or out, so the hide callback runs once.
        if (this.canvasGroup.alpha < 1)
            return;

        if (instant)
            this.gameObject.SetActive(false);
        else
        {
            // The object stays active for the 0.25 s fade and is deactivated in OnHidden when the
            // tween completes.
            this.canvasGroup.DOFade(0, 0.25f).OnComplete(this.OnHidden);
            AudioManager.Instance.PlayClickSound();
        }
        AudioManager.Instance.SetMusicEffect(false);

        // The callback runs as soon as Hide is accepted, not when the fade-out ends, and it runs
        // on the instant path too.
        if (this.hideCallback != null)
            this.hideCallback();
    }
    void OnHidden()
    {
        this.gameObject.SetActive(false);
    }
}
