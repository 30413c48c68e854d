/*
 * Title screen that sends new players to a first-time confirmation that starts the game, and
 * returning players to screen 1. It also has settings and cloud-save buttons. On the first show it
 * tries an automatic cloud-save login when a token is stored, and players past day 0 then move on
 * to screen 1. Escape either closes the confirmation or opens a quit dialog.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
public class SplashScreen : UIScreen
{
    public CanvasGroup FirstTimeConfirmation;
    public CloudSaveUI CloudSaveUI;
    public ConfirmationWindow QuitWindow;
    /// <summary>
    /// Makes sure the initial Play analytics events are sent only once per screen instance.
    /// </summary>
    private bool loggedToAnalytics;

    public override void BeforeShow()
    {
        base.BeforeShow();
    }

    public override void Show(int prevScreenId, bool insta = false)
    {
        base.Show(prevScreenId, insta);
        // Only as the starting screen (no previous one), where Intro sends players with a token.
        if (prevScreenId < 0)
            this.TryAutoLogin();
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Any alpha above 0 counts as open, including during the fade-out, so Escape then
            // hides it instead of opening the quit dialog.
            if (this.FirstTimeConfirmation.alpha > 0f)
            {
                this.HideFirstTimeConfirmation();
            } else if (!this.QuitWindow.Visible)
            {
                // The quit dialog opens only when it is not already visible; Yes quits the
                // application and No hides the dialog.
                AudioManager.Instance.PlayClickSound(-1);
                this.QuitWindow.Init("Are you sure you want to exit?", string.Empty, "Yes", "No", () => {
                    Application.Quit();
                }, () => {
                    this.QuitWindow.Hide(false);
                });
            }
        }
    }

    /// <summary>
    /// The auto-login result is ignored; only players past day 0 move on to screen 1.
    /// </summary>
    private void OnCloudSaveAutoInitFinalized(bool value)
    {
        if (Player.Instance.Day > 0)
        {
            UISystem.Instance.SwitchTo(1);
        }
    }

    public void PlayBtn()
    {
        // On day 0 the confirmation panel is shown instead of switching screens.
        if (Player.Instance.Day == 0)
        {
            this.ShowFirstTimeConfirmation();
            if (!this.loggedToAnalytics)
            {
                FlurryWrapper.LogInitialPlayButton();
                UnityAnalyticsWrapper.LogInitialPlayButton();
                this.loggedToAnalytics = true;
            }
        } else {
            UISystem.Instance.SwitchTo(1);
            AudioManager.Instance.PlayClickSound(-1);
        }
    }

    public void BackBtn()
    {
        this.HideFirstTimeConfirmation();
        AudioManager.Instance.PlayClickSound(-1);
    }

    private void ShowFirstTimeConfirmation()
    {
        this.FirstTimeConfirmation.gameObject.SetActive(true);
        this.FirstTimeConfirmation.alpha = 0f;
        this.FirstTimeConfirmation.DOFade(1f, 0.25f);
        AudioManager.Instance.PlayClickSound(-1);
    }

    private void HideFirstTimeConfirmation()
    {
        this.FirstTimeConfirmation.DOFade(0f, 0.25f).OnComplete(() => {
            this.FirstTimeConfirmation.gameObject.SetActive(false);
        });
    }

    public void ConfirmFirstTime()
    {
        Player.Instance.Save();
        // Sets the starting area and variant to 0 and records that area as the last one, before
        // the Area2D scene is loaded with the Game screen.
        Player.Instance.SelectedAreaId = 0;
        Player.Instance.LastSceneVariant = 0;
        Player.Instance.LastAreaId = Player.Instance.SelectedAreaId;
        AudioManager.Instance.PlayClickSound(-1);
        // An interstitial is preloaded when ads are forced.
        if (AdManager.Instance.ForceInterstitials)
        {
            AdManager.Instance.ForceLoadInterstitial();
        }
        UISystem.Instance.FadeToGame("Area2D", "Game");
    }

    public void SettingsBtn()
    {
        UISystem.Instance.SwitchTo(2);
        AudioManager.Instance.PlayClickSound(-1);
    }

    public void CloudSaveBtn()
    {
        this.CloudSaveUI.ShowLoginWindow(this.OnCloudSaveInitFinalized);
    }

    private void OnCloudSaveInitFinalized(bool value)
    {
        // As with auto-login, only players past day 0 move on after a manual login.
        if (Player.Instance.Day > 0)
        {
            UISystem.Instance.SwitchTo(1);
        }
    }

    private void TryAutoLogin()
    {
        if (PlayerPrefs.HasKey("facebookToken"))
        {
            // The finalize callback is set before Login starts, so the finished login goes to the
            // auto-login handler.
            this.CloudSaveUI.OnCloudSaveInitFinalized = this.OnCloudSaveAutoInitFinalized;
            this.CloudSaveUI.PlayFabWrapper.Login(this.CloudSaveUI.FinalizeCloudSaveLogin);
        }
    }
}
