/*
 * Base for modal windows. It caches the CanvasGroup, fades it in when Init or Show is called and
 * out when Hide is called, and runs the onHide callback at the start of hiding. Escape closes the
 * window only when CanBeClosedWithBackButton is set and no critical tutorial is showing. Visible
 * and Alpha call Awake themselves, so they can be read before Unity has awoken the object.
 * Subclasses that override Awake call base.Awake to keep that cache.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class ModalWindow : MonoBehaviour
{
    public bool CanBeClosedWithBackButton;

    CanvasGroup canvasGroup;
    Action onHide;

    bool awoken;

    public bool Visible
    {
        get
        {
            if (!this.awoken)
                this.Awake();
            // Because the test is alpha > 0, a window that has finished fading out counts as
            // hidden even while it is still active.
            return this.gameObject.activeInHierarchy && this.canvasGroup.alpha > 0;
        }
    }
    public float Alpha
    {
        get
        {
            if (!this.awoken)
                this.Awake();
            return this.canvasGroup.alpha;
        }
    }

    protected virtual void Awake()
    {
        if (this.awoken)
            return;

        this.canvasGroup = this.GetComponent<CanvasGroup>();

        this.awoken = true;
    }

    protected virtual void Update()
    {
        if (TutorialSystem.Instance.TutorialShownCritical)
            return;

        if (this.CanBeClosedWithBackButton && Input.GetKeyDown(KeyCode.Escape))
        {
            this.Hide();
        }
    }

    public virtual void Init(Action onHide)
    {
        if (!this.awoken)
            this.Awake();

        this.onHide = onHide;

        this.Show();
    }

    public void Show()
    {
        this.gameObject.SetActive(true);
        // A fade-out still running from an earlier Hide is killed, so its OnComplete cannot
        // deactivate the window that was just reopened.
        this.canvasGroup.DOKill();
        this.canvasGroup.alpha = 0;
        this.canvasGroup.DOFade(1, 0.25f);
        AudioManager.Instance.SetMusicEffect(true);
    }

    public virtual void Hide(bool instant = false)
    {
        if (instant)
            this.gameObject.SetActive(false);
        else
        {
            // Killing a running fade-in makes the fade-out start from the current alpha instead of
            // the two tweens fighting.
            this.canvasGroup.DOKill();
            this.canvasGroup.DOFade(0, 0.25f).OnComplete(this.OnHidden);
            AudioManager.Instance.PlayClickSound();
        }
        AudioManager.Instance.SetMusicEffect(false);

        // onHide runs immediately on both the instant and the faded path, so a caller such as
        // CloudSaveError's owner can read the result straight away.
        if (this.onHide != null)
            this.onHide();
    }
    void OnHidden()
    {
        this.gameObject.SetActive(false);
    }
}
