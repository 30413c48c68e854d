/*
 * Manages the wait around a rewarded ad: a waiting window whose text changes with each stage, a
 * five-second countdown that calls the stored expiry callback unless it is stopped, and an error
 * window.
 */
using UnityEngine;
using System.Collections;

public class WaitingForAdReward : MonoBehaviour
{
    public CloudSaveLoading WaitingWindow;
    public ConfirmationWindow ErrorWindow;
    /// <summary>
    /// True only while the countdown from Start5SecondCountdown is pending; the coroutine checks it
    /// after its wait, so clearing it cancels the expiry call.
    /// </summary>
    private bool coroutineStarted;

    private System.Action waitingWindowExpiredCallback;

    public bool Visible
    {
        get
        {
            return WaitingWindow.Visible || ErrorWindow.Visible;
        }
    }

    public void ShowWaitingWindow(System.Action waitingWindowExpiredCallback)
    {
        this.waitingWindowExpiredCallback = waitingWindowExpiredCallback;

        WaitingWindow.Init("Please wait...");
    }

    public void Start5SecondCountdown()
    {
        coroutineStarted = true;

        WaitingWindow.Refresh("Please wait. Preparing reward...");
        // Started by method name because StopCoroutine is later called with the same string, which
        // stops only coroutines started that way.
        StartCoroutine("HideWaitingWindowAfterDelay");
    }

    public void ShowThatRewardedCallbackReceived()
    {
        WaitingWindow.Refresh("Waiting for ad to close...");
    }

    public void HideWaitingWindow()
    {
        if (coroutineStarted)
        {
            StopCoroutine("HideWaitingWindowAfterDelay");
            coroutineStarted = false;
        }

        if (WaitingWindow.Visible)
        {
            WaitingWindow.Hide(false);
        }
    }

    private IEnumerator HideWaitingWindowAfterDelay()
    {
        yield return new WaitForSeconds(5f);

        if(coroutineStarted)
        {
            // The callback decides what follows; the waiting window is not hidden here.
            if (waitingWindowExpiredCallback != null)
            {
                waitingWindowExpiredCallback();
            }

            coroutineStarted = false;
        }
    }

    public void ShowErrorWindow(string title, string text, System.Action onHideAction)
    {
        this.ErrorWindow.Init(title, text, "Ok", onHideAction);
    }

    public void HideAll(bool instant = false)
    {
        if (coroutineStarted)
        {
            StopCoroutine("HideWaitingWindowAfterDelay");
            coroutineStarted = false;
        }

        if (WaitingWindow.Visible)
        {
            WaitingWindow.Hide(instant);
        }

        if (ErrorWindow.Visible)
        {
            ErrorWindow.Hide(instant);
        }
    }
}
