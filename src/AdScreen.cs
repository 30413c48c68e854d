/*
 * Runs a timed ad overlay: Init resets a 5-second countdown, hides the close control and calls
 * Show, which fades the panel in over 0.25 s. When that fade ends, OnShown starts two linear
 * tweens of the same length, one counting closeTimer down to 0 and one spinning TimerImage two
 * full turns, and both refresh the label. When the count reaches zero the close group is activated
 * and faded in. All tweens use SetUpdate(true), so they run at the same speed whatever
 * Time.timeScale is.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
// ReSharper disable UnusedMember.Local

public class AdScreen : MonoBehaviour
{
    public TextMeshProUGUI TimerLabel;
    public Transform TimerImage;
    public CanvasGroup CloseCanvasGroup;

    private CanvasGroup canvasGroup;
    private float closeTimer;

    private void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
    }

    private Action adComplete;
    /// <summary>
    /// False while the 0.25 s fade-in is still running, because alpha only reaches 1 when that fade
    /// completes.
    /// </summary>
    public bool Visible => gameObject.activeInHierarchy && canvasGroup.alpha >= 1f;

    public void Init(Action adComplete)
    {
        this.adComplete = adComplete;
        closeTimer = 5;
        CloseCanvasGroup.alpha = 0;
        CloseCanvasGroup.gameObject.SetActive(false);
        TimerImage.rotation = Quaternion.identity;
        // Ceil keeps the label at whole seconds rounded up, so 4.2 shows "5" and 0.3 shows "1"; it
        // reads "0" only when the countdown ends.
        TimerLabel.text = Mathf.Ceil(closeTimer).ToString();
        Show();
    }

    private void OnShown()
    {
        // The duration argument is closeTimer read at call time (5 after Init), so the countdown
        // moves one unit per second.
        DOTween.To(() => closeTimer, x => closeTimer = x, 0, closeTimer).SetUpdate(true).SetEase(Ease.Linear)
            .OnUpdate(OnTimerUpdate).OnComplete(OnTimerUp);
        // LocalAxisAdd with 720 adds two full turns on z on top of the reset rotation from Init.
        TimerImage.DORotate(new Vector3(0, 0, 720), closeTimer, RotateMode.LocalAxisAdd).SetUpdate(true)
            .SetEase(Ease.Linear).OnUpdate(OnTimerUpdate);
    }

    private void OnTimerUpdate()
    {
        TimerLabel.text = Mathf.Ceil(closeTimer).ToString();
    }

    private void OnTimerUp()
    {
        CloseCanvasGroup.gameObject.SetActive(true);
        CloseCanvasGroup.DOFade(1f, 0.25f).SetUpdate(true);
    }

    public void Show()
    {
        gameObject.SetActive(true);
        canvasGroup.alpha = 0;
        canvasGroup.DOFade(1f, 0.25f).SetUpdate(true).OnComplete(OnShown);
        AudioManager.Instance.SetMusicEffect(true);
    }

    private void QuickHide()
    {
        Hide(false);
    }

    public void Hide(bool instant = false)
    {
        if (instant)
        {
            gameObject.SetActive(false);
        }
        else
        {
            // An animated hide invokes adComplete at once, before the fade-out finishes; an
            // instant hide plays no sound and never invokes it.
            canvasGroup.DOFade(0f, 0.25f).OnComplete(OnHidden).SetUpdate(true);
            AudioManager.Instance.PlayClickSound();
            if (adComplete != null)
            {
                adComplete();
            }
        }
    }

    private void OnHidden()
    {
        gameObject.SetActive(false);
    }
}
