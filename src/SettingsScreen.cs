/*
 * Settings screen that loads the volume, touch-sensitivity and color-grading sliders from Settings
 * on each show. Every slider change goes both to the live system and to Settings, and leaving the
 * screen saves. It also shows build and balance-data versions, resets player data, opens the FAQ,
 * and drives cloud-save login and logout, showing the buttons according to whether a login token
 * is stored.
 */
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class SettingsScreen : UIScreen
{
    public Slider MasterVolume;
    public Slider MusicVolume;
    public Slider TouchSensitivity;
    public Slider ISTouchSensitivity;
    public Slider ColorGrading;
    public PlayerController PlayerController;
    public TextMeshProUGUI BalanceDataLabel;
    public FAQWindow FAQWindow;
    public CloudSaveUI CloudSaveUI;
    public CanvasGroup CloudSaveLoginBtn;
    public TextMeshProUGUI CloudSaveLoginBtnLabel;
    public CanvasGroup CloudSaveLogoutBtn;

    public override void BeforeShow()
    {
        this.MasterVolume.value = Settings.Instance.SoundVolume;
        this.MusicVolume.value = Settings.Instance.MusicVolume;
        this.TouchSensitivity.value = Settings.Instance.TouchSensitivity;
        this.ISTouchSensitivity.value = Settings.Instance.ISTouchSensitivity;
        this.ColorGrading.value = Settings.Instance.ColorGrading;
        // Label lines: the app version with build version and version code, then the weapon,
        // progression and enemy balance-data versions, each on its own line.
        this.BalanceDataLabel.text = "V: " + Application.version
            + " : " + Settings.BuildVersion
            + "/" + Settings.VersionCode;
        this.BalanceDataLabel.text += "\nW: " + WeaponLibrary.Instance.BalanceDataVersion;
        this.BalanceDataLabel.text += "\nP: " + ProgressionBalance.Instance.BalanceDataVersion;
        this.BalanceDataLabel.text += "\nE: " + EnemyLibrary.Instance.BalanceDataVersion;
        // Cloud-save buttons are only refreshed when a CloudSaveUI is assigned.
        if (this.CloudSaveUI != null)
        {
            this.RefreshCloudSaveState();
        }
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            this.BackBtn();
        }
    }

    public void ResetPlayerData()
    {
        // Removes every PlayerPrefs key, including the "facebookToken" key read below, then
        // reloads the player.
        PlayerPrefs.DeleteAll();
        Player.Instance.Load();
        for (int i = 0; i < 20; i++)
        {
            // Deletes Gore00.png through Gore19.png; "D2" pads the index, so i = 3 gives
            // Gore03.png. Missing files are skipped.
            string path = Application.persistentDataPath + "/Gore" + i.ToString("D2") + ".png";
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
        // Also deletes the stored weapon, progression and enemy balance CSVs from persistent
        // storage.
        string file = Application.persistentDataPath + "/Balance_Weapons.csv";
        if (File.Exists(file))
        {
            File.Delete(file);
        }
        file = Application.persistentDataPath + "/Balance_Progression.csv";
        if (File.Exists(file))
        {
            File.Delete(file);
        }
        file = Application.persistentDataPath + "/Balance_Enemies.csv";
        if (File.Exists(file))
        {
            File.Delete(file);
        }
        AudioManager.Instance.PlayClickSound(-1);
    }

    public void MasterVolumeChanged(float value)
    {
        // Every slider movement updates both the live audio volume and the stored setting.
        AudioManager.Instance.SetSoundVolume(value, false);
        Settings.Instance.SetSoundVolume(value);
    }

    public void MusicVolumeChanged(float value)
    {
        AudioManager.Instance.SetMusicVolume(value, false);
        Settings.Instance.SetMusicVolume(value);
    }

    public void TouchSensitivityChanged(float value)
    {
        // The player controller is optional; the setting is stored even when none is assigned.
        if (this.PlayerController != null)
        {
            this.PlayerController.SetTouchSensitivity(value);
        }
        Settings.Instance.SetTouchSensitivity(value);
    }

    public void ISTouchSensitivityChanged(float value)
    {
        if (this.PlayerController != null)
        {
            this.PlayerController.SetISTouchSensitivity(value);
        }
        Settings.Instance.SetISTouchSensitivity(value);
    }

    public void ColorGradingChanged(float value)
    {
        // The slider value is rounded to a whole level; for example, 0.6 becomes 1.
        int intValue = Mathf.RoundToInt(value);
        Settings.Instance.SetColorGrading(intValue);
        if (this.PlayerController != null)
        {
            this.PlayerController.SetColorCorrection(intValue);
            // Distortion is reapplied because it only shows while color grading is above 0.
            this.PlayerController.SetDistortion(Settings.Instance.Distortion && Settings.Instance.ColorGrading > 0);
        }
        AudioManager.Instance.PlayClickSound(-1);
    }

    public void BackBtn()
    {
        // Settings are saved before the screen switches to target -1.
        Settings.Instance.Save();
        UISystem.Instance.SwitchTo(-1);
        AudioManager.Instance.PlayClickSound(-1);
    }

    public void OnFAQ()
    {
        this.FAQWindow.Init();
        AudioManager.Instance.PlayClickSound(-1);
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
        this.RefreshCloudSaveState();
        // A successful login switches to screen 1.
        if (value)
        {
            UISystem.Instance.SwitchTo(1);
        }
    }

    public void OnCloudSaveLogoutWindowClosed()
    {
        this.RefreshCloudSaveState();
    }

    private void RefreshCloudSaveState()
    {
        // Login state is only whether the "facebookToken" PlayerPrefs key exists, so a player-data
        // reset also shows the login button again.
        bool loggedIn = PlayerPrefs.HasKey("facebookToken");
        this.CloudSaveLoginBtn.gameObject.SetActive(!loggedIn);
        this.CloudSaveLogoutBtn.gameObject.SetActive(loggedIn);
    }
}
