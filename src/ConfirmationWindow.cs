/*
 * A dialog shown with either an OK/Cancel button pair or a single Continue button, depending on
 * which Init overload is called. Both overloads write the texts, switch the button objects, store
 * the callbacks and fade in. The Continue overload stores its callback in the OK slot, so OnOkBtn
 * serves both layouts. That overload leaves cancelCallback as an earlier two-button call set it.
 * Escape presses Continue when it is shown and Cancel otherwise.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class ConfirmationWindow : MonoBehaviour
{
    public TextMeshProUGUI Title;
    public TextMeshProUGUI Description;
    public GameObject OkCancelBtns;
    public GameObject ContinueBtn;
    public TextMeshProUGUI OkBtnLabel;
    public TextMeshProUGUI CancelBtnLabel;
    public TextMeshProUGUI ContinueBtnLabel;

    CanvasGroup canvasGroup;
    Action okCallback;
    Action cancelCallback;
    /// <summary>
    /// This flag lets Init run Awake itself when it is called on an inactive object before Unity
    /// has awoken it, without caching the component twice.
    /// </summary>
    bool awoken;

    public bool Visible { get { return this.gameObject.activeInHierarchy && this.canvasGroup.alpha >= 0; } }

    void Awake()
    {
        if (this.awoken)
            return;

        this.canvasGroup = this.GetComponent<CanvasGroup>();
        this.awoken = true;
    }

    void Update()
    {
        if (TutorialSystem.Instance.TutorialShownCritical)
            return;

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Continue is checked first, and neither branch fires once the window has been
            // deactivated.
            if (this.ContinueBtn.activeInHierarchy)
                this.OnOkBtn();
            else if (this.OkCancelBtns.activeInHierarchy)
                this.OnCancelBtn();
        }
    }

    public void Init(string title, string description, string okLabel, string cancelLabel, Action okBtnCallback, Action cancelBtnCallback)
    {
        // Init can be called before Unity runs Awake, for example while the object is still
        // inactive, so canvasGroup is cached here before Show uses it.
        if (!this.awoken)
            this.Awake();

        this.Title.text = title;
        this.Description.text = description;
        this.OkBtnLabel.text = okLabel;
        this.CancelBtnLabel.text = cancelLabel;

        this.OkCancelBtns.SetActive(true);
        if (this.ContinueBtn != null)
            this.ContinueBtn.SetActive(false);

        this.okCallback = okBtnCallback;
        this.cancelCallback = cancelBtnCallback;

        this.Show();
    }

    public void Init(string title, string description, string continueLabel, Action continueBtnCallback)
    {
        if (!this.awoken)
            this.Awake();

        this.Title.text = title;
        this.Description.text = description;
        this.ContinueBtnLabel.text = continueLabel;

        if (this.OkCancelBtns != null)
            this.OkCancelBtns.SetActive(false);
        this.ContinueBtn.SetActive(true);

        // The Continue action shares the OK slot, so OnOkBtn runs it.
        this.okCallback = continueBtnCallback;

        this.Show();
    }

    public void OnOkBtn()
    {
        // The callback runs before Hide starts the fade-out.
        if (this.okCallback != null)
            this.okCallback();
        this.Hide();
    }

    public void OnCancelBtn()
    {
        if (this.cancelCallback != null)
            this.cancelCallback();
        this.Hide();
    }

    public void Show()
    {
        this.gameObject.SetActive(true);
        this.canvasGroup.alpha = 0;
        this.canvasGroup.DOFade(1, 0.25f);
        AudioManager.Instance.SetMusicEffect(true);
    }

    public void Hide(bool instant = false)
    {
        if (instant)
            this.gameObject.SetActive(false);
        else
        {
            // The object stays active until the 0.25 s fade completes and OnHidden deactivates it.
            this.canvasGroup.DOFade(0, 0.25f).OnComplete(this.OnHidden);
            AudioManager.Instance.PlayClickSound();
        }
        AudioManager.Instance.SetMusicEffect(false);
    }

    void OnHidden()
    {
        this.gameObject.SetActive(false);
    }
}
