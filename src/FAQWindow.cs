/*
 * A FAQ panel that fades in and out, closes on Escape, and can open a pre-filled support e-mail.
 * Its fades use unscaled time, so they finish even while the game's time scale is 0.
 * OnContactSupport builds a message body from the build version, the OS, the device model, the
 * current level and a payment bucket. It URL-escapes the subject and body and opens a mailto link
 * through the platform.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FAQWindow : MonoBehaviour
{
    CanvasGroup canvasGroup;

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

    public void Init()
    {
        Show();
    }

    public void Show()
    {
        gameObject.SetActive(true);
        this.canvasGroup.alpha = 0;
        // SetUpdate(true) makes the tween run on unscaled time, so it is not frozen when
        // Time.timeScale is 0.
        this.canvasGroup.DOFade(1, 0.25f).SetUpdate(true);
        AudioManager.Instance.SetMusicEffect(true);
    }

    public void Hide(bool instant = false)
    {
        if (instant)
            this.gameObject.SetActive(false);
        else
        {
            this.canvasGroup.DOFade(0, 0.25f).SetUpdate(true).OnComplete(this.OnHidden);
            AudioManager.Instance.PlayClickSound();
        }
        AudioManager.Instance.SetMusicEffect(false);
    }
    void OnHidden()
    {
        this.gameObject.SetActive(false);
    }

    public void OnContactSupport()
    {
        AudioManager.Instance.PlayClickSound();

        // The bucket is 0 for a non-payer, 1 when the last purchase was at most 7 days ago and 2
        // otherwise; for example, 3 days gives 1 and 10 days gives 2.
        int payment = 0;
        if (Player.Instance.IsPayer)
        {
            if ((DateTime.Now - Player.Instance.LastPurchaseTime).TotalDays <= 7) //7 days diff
                payment = 1;
            else
                payment = 2;
        }

        string to = "support@game-studio.example";
        string subject = EscapeURL("Dead Zed Issue");
        // Lines are joined with CRLF, which becomes %0D%0A once the body is escaped.
        var message = "Put your message here" + "\r\n" + "--------------------------------------" + "\r\n" + "[Technical support info.Do not remove]" + "\r\n"
		+  "Build: " + Application.version + "\r\n";
        message += "OS: " + SystemInfo.operatingSystem + "\r\n" + "Model: " + SystemInfo.deviceModel + "\r\n"
        + "Debug stats:" + "\r\n" + "A: " + Player.Instance.CurLevel + "\r\n" + "B: " + payment;
        string body = EscapeURL(message);
        Application.OpenURL("mailto:" + to + "?subject=" + subject + "&body=" + body);
    }

    string EscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+","%20");
    }
}
