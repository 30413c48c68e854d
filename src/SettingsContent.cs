/*
 * Settings tab of the base screen. Its sliders show and edit stored settings, a label lists the
 * app and balance data versions, and the cloud-save login and logout buttons open windows whose
 * close callbacks refresh those buttons. Each frame, unless a modal window is on top, Escape
 * returns to the mission tab and a vertical swipe moves to the next or previous tab. Slider
 * changes go straight to Settings, and the settings are saved when the screen hides.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class SettingsContent : UIScreenContent
{
    public Slider MasterVolume;
    public Slider MusicVolume;
    public Slider TouchSensitivity;
    public Slider ISTouchSensitivity;
    public Slider ColorGrading;

    public TextMeshProUGUI BalanceDataLabel;

	public FAQWindow FAQWindow;

	public CloudSaveUI CloudSaveUI;
	public CanvasGroup CloudSaveLoginBtn;
    public TextMeshProUGUI CloudSaveLoginBtnLabel;
    public CanvasGroup CloudSaveLogoutBtn;

    /// <summary>
    /// Swipe threshold as a fraction of screen width; Start converts it to pixels once, e.g. a 1080
    /// px wide screen × 0.05 = 54 px.
    /// </summary>
    public float swipeDistancePercent = 0.05f;
    private Vector2 startPosition;
    private bool isMouseDown;
    /// <summary>
    /// fingerId of the touch tracked for a swipe, or -1 when no finger is tracked.
    /// </summary>
    private int touchId = -1;
    private float swipeDistanceInPixels;
    private bool modalWindowOnTop = false;

    private Color color0 = new Color(1, 1, 1, 0.25f);
    private Color color1 = new Color(1, 1, 1, 1);

    private void Start()
    {
        var pixels = Screen.width;
        swipeDistanceInPixels = (pixels * swipeDistancePercent);
    }

    protected override void Update()
    {
        // The critical tutorial, the FAQ window and the stats info popup count as modal and block
        // both Escape and swiping.
        if (TutorialSystem.Instance.TutorialShownCritical || FAQWindow.Visible || ((BaseScreen)screenReference).StatsBar.HealthMoraleMoneyInfo.Visible)
        {
            modalWindowOnTop = true;
        }
        else
        {
            modalWindowOnTop = false;
        }

        if (!modalWindowOnTop)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                BaseScreen.Instance.OnTabBtn(BaseScreenTabs.Mission, 1);
            }
        }
        if (modalWindowOnTop)
        {
            // Dropping the tracked finger stops a swipe begun under a modal window from firing
            // after the window closes.
            touchId = -1;
        }
        else
        {
            var touches = Input.touches;
            if (touchId < 0)
            {
                // Only the first touch that began this frame is tracked, and its position is the
                // reference for the swipe distance.
                for (int i = 0, cnt = touches.Length; i < cnt; i++)
                {
                    if (touches[i].phase == TouchPhase.Began)
                    {
                        touchId = touches[i].fingerId;
                        startPosition = touches[i].position;

                        break;
                    }
                }
            }
            else
            {
                int index = -1;
                for (int i = 0, cnt = touches.Length; i < cnt; i++)
                {
                    if (touches[i].fingerId == touchId)
                    {
                        index = i;
                        break;
                    }
                }
                // If the tracked finger is absent from this frame's touches, touchId is kept and
                // tracking carries on into the next frame.
                if (index >= 0)
                {
                    if (Input.touches[index].phase == TouchPhase.Ended || Input.touches[index].phase == TouchPhase.Canceled)
                    {
                        touchId = -1;
                    }
                    else
                    {
                        Vector2 distance = Input.touches[index].position - startPosition;

                        // Touch y grows upward, so moving up past the threshold selects the next
                        // tab and moving down selects the previous one. Either case resets
                        // tracking, so one gesture switches only one tab.
                        if (distance.y > swipeDistanceInPixels)
                        {
                            BaseScreen.Instance.NextTab();
                            touchId = -1;
                        }
                        else if (distance.y < -swipeDistanceInPixels)
                        {
                            BaseScreen.Instance.PrevTab();
                            touchId = -1;
                        }
                    }
                }
            }
        }
    }

    public override void BeforeShow()
    {
        // Reloads the sliders from the stored settings each time the screen is about to show.
        MasterVolume.value = Settings.Instance.SoundVolume;
        MusicVolume.value = Settings.Instance.MusicVolume;
        TouchSensitivity.value = Settings.Instance.TouchSensitivity;
        ISTouchSensitivity.value = Settings.Instance.ISTouchSensitivity;
        ColorGrading.value = Settings.Instance.ColorGrading;

        BalanceDataLabel.text = $"V: {Application.version} : {Settings.BuildVersion}/{Settings.VersionCode}";
        BalanceDataLabel.text += "\nW: " + WeaponLibrary.Instance.BalanceDataVersion;
        BalanceDataLabel.text += "\nP: " + ProgressionBalance.Instance.BalanceDataVersion;
        BalanceDataLabel.text += "\nE: " + EnemyLibrary.Instance.BalanceDataVersion;

		if (CloudSaveUI != null)
		{
            RefreshCloudSaveState();
		}
    }

    public void ResetPlayerData()
    {
        // Prefs are wiped before Player.Load, so the player reloads from empty prefs instead of
        // keeping its old in-memory values.
        PlayerPrefs.DeleteAll();
        Player.Instance.Load();

        for (int i = 0; i < 20; i++)
        {
            // "D2" pads the index to two digits, so files Gore00.png through Gore19.png under the
            // persistent data path are deleted where present.
            var path = Application.persistentDataPath + "/Gore" + i.ToString("D2") + ".png";
            if (System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
            }
        }

        string file = Application.persistentDataPath + "/Balance_Weapons.csv";
        if (System.IO.File.Exists(file))
        {
            System.IO.File.Delete(file);
        }
        file = Application.persistentDataPath + "/Balance_Progression.csv";
        if (System.IO.File.Exists(file))
        {
            System.IO.File.Delete(file);
        }
        file = Application.persistentDataPath + "/Balance_Enemies.csv";
        if (System.IO.File.Exists(file))
        {
            System.IO.File.Delete(file);
        }

        AudioManager.Instance.PlayClickSound();
    }

    public override void AfterHide()
    {
        base.AfterHide();
        Settings.Instance.Save();
    }

    public void MasterVolumeChanged(float value)
    {
        AudioManager.Instance.SetSoundVolume(value);
        Settings.Instance.SetSoundVolume(value);
    }

    public void MusicVolumeChanged(float value)
    {
        AudioManager.Instance.SetMusicVolume(value);
        Settings.Instance.SetMusicVolume(value);
    }

    public void TouchSensitivityChanged(float value)
    {
        Settings.Instance.SetTouchSensitivity(value);
    }

    public void ISTouchSensitivityChanged(float value)
    {
        Settings.Instance.SetISTouchSensitivity(value);
    }

    public void ColorGradingChanged(float value)
    {
        // Rounds the slider to the nearest whole level before storing it, e.g. 1.6 becomes 2.
        int intValue = Mathf.RoundToInt(value);
        Settings.Instance.SetColorGrading(intValue);
        AudioManager.Instance.PlayClickSound();
    }

    public void OnFAQ()
    {
        FAQWindow.Init();
        AudioManager.Instance.PlayClickSound();
    }

    public void OnCloudSaveLoginBtn()
    {
        CloudSaveUI.ShowLoginWindow(OnCloudSaveLoginWindowClosed);
    }

    public void OnCloudSaveLogoutBtn()
    {
        CloudSaveUI.ShowLogoutWindow(OnCloudSaveLogoutWindowClosed);
    }

    public void OnCloudSaveLoginWindowClosed(bool value)
    {
        RefreshCloudSaveState();
		if (value == true)
		{
            // parse & update current UI after sucessed login
            UISystem.Instance.SwitchTo(0);
            UISystem.Instance.SwitchTo(1);
        }
    }

    public void OnCloudSaveLogoutWindowClosed()
    {
        RefreshCloudSaveState();
    }

    void RefreshCloudSaveState()
    {
        // Logged in here means only that the facebookToken key exists; exactly one of the two
        // buttons is shown.
        bool loggedIn = PlayerPrefs.HasKey("facebookToken");
        CloudSaveLoginBtn.gameObject.SetActive(!loggedIn);
        CloudSaveLogoutBtn.gameObject.SetActive(loggedIn);
    }
}
