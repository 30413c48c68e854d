/*
 * Drives the in-game HUD screen: it starts the round once, shows tutorials, and runs the back,
 * fast-forward and out-of-ammo controls. It also backs a settings panel for quality level, color
 * grading, distortion, frame cap and texture mip limit. Each handler writes its value through
 * Settings, QualitySettings or Application and then brings the labels and arrow-button states back
 * in line. Screenshot toggles switch the UI canvas, game layer, blood, gore, background, crosshair
 * and the weapon camera's layers, finding the scene loader lazily and caching it. Start must run
 * before the quality arrows are used, since they index the quality names cached there.
 */
using DG.Tweening;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class GameScreen : UIScreen
{
    public WeaponLoader WeaponLoader;
    public StatsBar StatsBar;
    public TextMeshProUGUI QualityLevel;
    public Button QualityLeftButton;
    public Button QualityRightButton;
    public TextMeshProUGUI ColorGradingStatus;
    public TextMeshProUGUI Limit30Status;
    public TextMeshProUGUI DistortionStatus;
    public TextMeshProUGUI TextureSizeLabel;
    public Button TextureSizeLeftBtn;
    public Button TextureSizeRightBtn;
    public CanvasGroup SuicideBtn;
    public GameObject GameLayerForScreenshot;
    public Camera WeaponLayerForScreenshot;
    public Canvas UILayerForScreenshot;
    public GameObject CrosshairContainer;
    /// <summary>
    /// Weapon-camera display mode, cycled 0, 1, 2 by ToggleWeapon: 0 restores the captured mask, 1
    /// shows only Crates, 2 shows Player and MuzzleFlash.
    /// </summary>
    private int weaponLayerEnabled;
    /// <summary>
    /// A negative value means the weapon camera's own culling mask has not been captured yet;
    /// ToggleWeapon stores it on first use so mode 0 can restore it.
    /// </summary>
    private LayerMask weaponLayerLayerMask = -1;
    private bool crosshairEnabled = true;
    /// <summary>
    /// Found with FindObjectOfType on the first blood, gore or background toggle and then reused;
    /// stays null if the scene has no loader.
    /// </summary>
    private AreaSceneLoader areaSceneLoader;
    private string[] qualityNames;
    private int colorGrading;
    private bool distortion;
    /// <summary>
    /// Keeps BeforeShow from restarting the game when the screen is shown again, for example on
    /// returning from pause; this instance never clears it.
    /// </summary>
    private bool roundStarted;
    /// <summary>
    /// Limits fast-forward to one request per screen instance.
    /// </summary>
    private bool fastForwardStarted;

    public override void BeforeShow()
    {
        base.BeforeShow();
        this.RefreshTutorials();
        // BeforeShow runs on every show, so the game is started and the weapon loader handed to
        // the player only the first time.
        if (!this.roundStarted)
        {
            GameManager.Instance.StartGame();
            Player.Instance.PrepareForRound(this.WeaponLoader);
            this.roundStarted = true;
        }
        this.StatsBar.Refresh();
        // When CheckAmmo returns true the SuicideBtn group is deactivated; OnNoAmmoLeft is what
        // brings it back.
        if (Player.Instance.CheckAmmo())
        {
            this.SuicideBtn.gameObject.SetActive(false);
        }
        // Rain is switched on for scene variant 2 here and off again for the same variant in Hide,
        // so the two checks must stay paired.
        if (Player.Instance.LastSceneVariant == 2)
        {
            AudioManager.Instance.Rain(true);
        }
        // Any rate other than 30 or 45, including Unity's default of -1, is shown as 60.
        this.Limit30Status.text = Application.targetFrameRate == 30 ? "30" : Application.targetFrameRate == 45 ? "45" : "60";
    }

    /// <summary>
    /// Starts the aim-and-shoot tutorial on day 0 and the weapon-switch tutorial once both weapon
    /// ids are 0 or above, each only while its progress is still 0. TutorialShown is checked once,
    /// before both.
    /// </summary>
    private void RefreshTutorials()
    {
        if (!TutorialSystem.Instance.TutorialShown)
        {
            if (Player.Instance.Day == 0)
            {
                int aimAndShootProgress = Player.Instance.TutorialProgress[(int)TutorialSystem.TutorialType.AimAndShoot];
                if (aimAndShootProgress == 0)
                {
                    TutorialSystem.Instance.InitTutorial(TutorialSystem.TutorialType.AimAndShoot, null);
                }
            }
            if (Player.Instance.Weapon0Id >= 0 && Player.Instance.Weapon1Id >= 0)
            {
                int weaponSwitchProgress = Player.Instance.TutorialProgress[(int)TutorialSystem.TutorialType.WeaponSwitch];
                if (weaponSwitchProgress == 0)
                {
                    TutorialSystem.Instance.InitTutorial(TutorialSystem.TutorialType.WeaponSwitch, null);
                }
            }
        }
    }

    public override void Hide(int nextScreenId, bool insta = false)
    {
        base.Hide(nextScreenId, insta);
        if (Player.Instance.LastSceneVariant == 2)
        {
            AudioManager.Instance.Rain(false);
        }
    }

    public void OnBackBtn()
    {
        // Back does nothing once the game is no longer in progress, so Escape after the round ends
        // does not open screen 3.
        if (!GameManager.Instance.IsGameInProgress)
        {
            return;
        }
        UISystem.Instance.SwitchTo(3);
        AudioManager.Instance.PlayClickSound(-1);
    }

    public void Start()
    {
        // The quality names are cached here for the arrow handlers, and their length gives the top
        // level. For example, with six levels, level 5 disables the right arrow and level 0 the
        // left one.
        this.qualityNames = QualitySettings.names;
        int qualityLevel = QualitySettings.GetQualityLevel();
        this.QualityLevel.text = this.qualityNames[qualityLevel];
        if (qualityLevel == 0)
        {
            this.QualityLeftButton.interactable = false;
        } else {
            this.QualityLeftButton.interactable = true;
        }
        if (qualityLevel == this.qualityNames.Length - 1)
        {
            this.QualityRightButton.interactable = false;
        } else {
            this.QualityRightButton.interactable = true;
        }
        this.colorGrading = Settings.Instance.ColorGrading;
        this.ColorGradingStatus.text = this.colorGrading == 0 ? "Off" : "On";
        this.distortion = Settings.Instance.Distortion;
        // "Off+" means distortion is switched on but not rendered because color grading is off;
        // the effect is only enabled when both are on, as in the SetDistortion calls below.
        this.DistortionStatus.text = !this.distortion ? "Off" : this.colorGrading > 0 ? "On" : "Off+";
        // masterTextureLimit drops that many top mip levels from every texture (0 is full size, 1
        // is half); the arrows keep it within 0 to 3.
        int masterTextureLimit = QualitySettings.masterTextureLimit;
        this.TextureSizeLabel.text = "Mip limit:" + masterTextureLimit;
        if (masterTextureLimit <= 0)
        {
            this.TextureSizeLeftBtn.interactable = false;
        } else {
            this.TextureSizeLeftBtn.interactable = true;
        }
        if (masterTextureLimit >= 3)
        {
            this.TextureSizeRightBtn.interactable = false;
        } else {
            this.TextureSizeRightBtn.interactable = true;
        }
        System.GC.Collect();
    }

    protected override void Update()
    {
        base.Update();
        // Escape is ignored while a critical tutorial is up, so it cannot leave the screen through
        // one.
        if (!TutorialSystem.Instance.TutorialShownCritical && Input.GetKeyDown(KeyCode.Escape))
        {
            this.OnBackBtn();
        }
    }

    public void OnQualityLeft()
    {
        // DecreaseLevel leaves level 0 unchanged, so the level is read back rather than assumed.
        QualitySettings.DecreaseLevel();
        int qualityLevel = QualitySettings.GetQualityLevel();
        this.QualityLevel.text = this.qualityNames[qualityLevel];
        if (qualityLevel == 0)
        {
            this.QualityLeftButton.interactable = false;
        } else {
            this.QualityLeftButton.interactable = true;
        }
        if (qualityLevel == this.qualityNames.Length - 1)
        {
            this.QualityRightButton.interactable = false;
        } else {
            this.QualityRightButton.interactable = true;
        }
        // The new level is stored after the label and arrows are updated; the arrow rules are the
        // same as in Start.
        Settings.Instance.SetQuality(qualityLevel);
        AudioManager.Instance.PlayClickSound(-1);
    }

    /// <summary>
    /// Same as OnQualityLeft but one level up; at the top level IncreaseLevel leaves the level
    /// unchanged.
    /// </summary>
    public void OnQUalityRight()
    {
        QualitySettings.IncreaseLevel();
        int qualityLevel = QualitySettings.GetQualityLevel();
        this.QualityLevel.text = this.qualityNames[qualityLevel];
        if (qualityLevel == 0)
        {
            this.QualityLeftButton.interactable = false;
        } else {
            this.QualityLeftButton.interactable = true;
        }
        if (qualityLevel == this.qualityNames.Length - 1)
        {
            this.QualityRightButton.interactable = false;
        } else {
            this.QualityRightButton.interactable = true;
        }
        Settings.Instance.SetQuality(qualityLevel);
        AudioManager.Instance.PlayClickSound(-1);
    }

    public void OnColorGrading()
    {
        // Flips between 0 and 1: from 0 the increment gives 1, and from 1 it gives 2 % 2 = 0.
        this.colorGrading = ++this.colorGrading % 2;
        Settings.Instance.SetColorGrading(this.colorGrading);
        PlayerController.Instance.SetColorCorrection(this.colorGrading);
        // Distortion only renders while color grading is on, so it is reapplied from the stored
        // settings whenever grading changes.
        PlayerController.Instance.SetDistortion(Settings.Instance.Distortion && Settings.Instance.ColorGrading > 0);
        AudioManager.Instance.PlayClickSound(-1);
        this.ColorGradingStatus.text = this.colorGrading == 0 ? "Off" : "On";
        this.DistortionStatus.text = !this.distortion ? "Off" : this.colorGrading > 0 ? "On" : "Off+";
    }

    public void OnDistortion()
    {
        // The toggled value is stored first; UpdateDistortion then reads it back from Settings,
        // applies it and plays the click.
        this.distortion = !this.distortion;
        Settings.Instance.SetDistortion(this.distortion);
        this.UpdateDistortion();
    }

    /// <summary>
    /// Can also be called on its own to bring the label and effect back in line with what Settings
    /// currently holds.
    /// </summary>
    public void UpdateDistortion()
    {
        this.distortion = Settings.Instance.Distortion;
        PlayerController.Instance.SetDistortion(Settings.Instance.Distortion && Settings.Instance.ColorGrading > 0);
        AudioManager.Instance.PlayClickSound(-1);
        this.DistortionStatus.text = !this.distortion ? "Off" : this.colorGrading > 0 ? "On" : "Off+";
    }

    public void OnTimeScale(bool value)
    {
        if (value)
        {
            // Slows the game to one eighth speed while the toggle is on; turning it off restores
            // normal speed.
            Time.timeScale = 0.125f;
        } else {
            Time.timeScale = 1f;
        }
    }

    public void OnLimit30()
    {
        // Toggles between 30 and 60 only, so a 45 cap goes to 30 on the first press, and this
        // label never shows 45.
        if (Application.targetFrameRate == 30)
        {
            Application.targetFrameRate = 60;
        } else {
            Application.targetFrameRate = 30;
        }
        this.Limit30Status.text = Application.targetFrameRate == 30 ? "30" : "60";
    }

    public void OnTextureSizeLimitLeft()
    {
        int masterTextureLimit = QualitySettings.masterTextureLimit;
        // This guard matches the disabled left arrow at 0, so the limit never goes below 0 even
        // when the method is called directly.
        if (masterTextureLimit > 0)
        {
            masterTextureLimit--;
            QualitySettings.masterTextureLimit = masterTextureLimit;
            this.TextureSizeLabel.text = "Mip limit:" + masterTextureLimit;
            if (masterTextureLimit <= 0)
            {
                this.TextureSizeLeftBtn.interactable = false;
            } else {
                this.TextureSizeLeftBtn.interactable = true;
            }
            if (masterTextureLimit >= 3)
            {
                this.TextureSizeRightBtn.interactable = false;
            } else {
                this.TextureSizeRightBtn.interactable = true;
            }
        }
    }

    public void OnTextureSizeLimitRight()
    {
        int masterTextureLimit = QualitySettings.masterTextureLimit;
        // The upper bound of 3 matches the disabled right arrow; each step halves texture size
        // again, so 3 means one eighth.
        if (masterTextureLimit < 3)
        {
            masterTextureLimit++;
            QualitySettings.masterTextureLimit = masterTextureLimit;
            this.TextureSizeLabel.text = "Mip limit:" + masterTextureLimit;
            if (masterTextureLimit <= 0)
            {
                this.TextureSizeLeftBtn.interactable = false;
            } else {
                this.TextureSizeLeftBtn.interactable = true;
            }
            if (masterTextureLimit >= 3)
            {
                this.TextureSizeRightBtn.interactable = false;
            } else {
                this.TextureSizeRightBtn.interactable = true;
            }
        }
    }

    /// <summary>
    /// Screenshot helpers below: each call flips one piece of the scene or HUD on or off.
    /// </summary>
    public void ToggleUI()
    {
        this.UILayerForScreenshot.enabled = !this.UILayerForScreenshot.enabled;
    }

    public void ToggleSoloUI()
    {
        this.GameLayerForScreenshot.SetActive(!this.GameLayerForScreenshot.activeSelf);
    }

    public void ToggleBlood()
    {
        // The loader lookup waits until first needed and is then cached; the null check skips the
        // toggle when the scene has none.
        if (this.areaSceneLoader == null)
        {
            this.areaSceneLoader = FindObjectOfType<AreaSceneLoader>();
        }
        if (this.areaSceneLoader != null)
        {
            this.areaSceneLoader.EffectsSystem.ToggleBloodEffects();
        }
    }

    public void ToggleBlitting()
    {
        Settings.Instance.Blitting = !Settings.Instance.Blitting;
    }

    public void ToggleMuzzleFlash()
    {
        Settings.Instance.MuzzleFlash = !Settings.Instance.MuzzleFlash;
    }

    public void ToggleGore()
    {
        if (this.areaSceneLoader == null)
        {
            this.areaSceneLoader = FindObjectOfType<AreaSceneLoader>();
        }
        if (this.areaSceneLoader != null)
        {
            this.areaSceneLoader.EffectsSystem.GoreLayer.enabled = !this.areaSceneLoader.EffectsSystem.GoreLayer.enabled;
        }
    }

    public void ToggleWeapon()
    {
        this.weaponLayerEnabled++;
        this.weaponLayerEnabled %= 3;
        // Captures the camera's configured mask before any mode replaces it.
        if (this.weaponLayerLayerMask < 0)
        {
            this.weaponLayerLayerMask = this.WeaponLayerForScreenshot.cullingMask;
        }
        if (this.weaponLayerEnabled == 0)
        {
            this.WeaponLayerForScreenshot.cullingMask = this.weaponLayerLayerMask;
        } else if (this.weaponLayerEnabled == 1)
        {
            // Weapon camera shows only the Crates layer.
            this.WeaponLayerForScreenshot.cullingMask = LayerMask.GetMask(new string[] {
                    "Crates"
                });
        } else {
            // Weapon camera shows only the Player and MuzzleFlash layers.
            this.WeaponLayerForScreenshot.cullingMask = LayerMask.GetMask(new string[] {
                    "Player",
                    "MuzzleFlash"
                });
        }
    }

    public void ToggleCrosshair()
    {
        this.crosshairEnabled = !this.crosshairEnabled;
        this.CrosshairContainer.SetActive(this.crosshairEnabled);
    }

    public void ToggleBackground()
    {
        if (this.areaSceneLoader == null)
        {
            this.areaSceneLoader = FindObjectOfType<AreaSceneLoader>();
        }
        if (this.areaSceneLoader != null)
        {
            this.areaSceneLoader.Background.enabled = !this.areaSceneLoader.Background.enabled;
        }
    }

    public void OnNoAmmoLeft(bool value = true)
    {
        // Both showing and hiding are ignored once the game is no longer in progress.
        if (GameManager.Instance.IsGameInProgress)
        {
            if (value)
            {
                this.SuicideBtn.gameObject.SetActive(true);
                // Alpha is reset to 0 before the 0.25 s fade so the button always fades in from
                // invisible, even if a fade-out was still running.
                this.SuicideBtn.alpha = 0f;
                this.SuicideBtn.DOFade(1f, 0.25f);
                int ranOutOfAmmoProgress = Player.Instance.TutorialProgress[(int)TutorialSystem.TutorialType.RanOutOfAmmo];
                // The out-of-ammo tutorial starts only while its progress is 0.
                if (ranOutOfAmmoProgress == 0)
                {
                    TutorialSystem.Instance.InitTutorial(TutorialSystem.TutorialType.RanOutOfAmmo, null);
                }
            } else {
                // The object is deactivated only when the fade completes, so it stays visible
                // while fading out.
                this.SuicideBtn.DOFade(0f, 0.25f).OnComplete(() => {
                    this.SuicideBtn.gameObject.SetActive(false);
                });
            }
        }
    }

    public void OnFastForward()
    {
        // Fast-forward is requested at most once per screen, and the click sound plays only on
        // that first request.
        if (!this.fastForwardStarted)
        {
            if (GameManager.Instance.IsGameInProgress)
            {
                AudioManager.Instance.PlayClickSound(-1);
                Player.Instance.EnemyManager2D.FastForward();
                this.fastForwardStarted = true;
            }
        }
        // The out-of-ammo tutorial step is completed on every press, whether or not fast-forward
        // started.
        if (TutorialSystem.Instance.TutorialShown)
        {
            if (TutorialSystem.Instance.CurTutorial == TutorialSystem.TutorialType.RanOutOfAmmo)
            {
                TutorialSystem.Instance.CompleteTutorialStep(true);
            }
        }
    }

    public void OnAimButton()
    {
        if (TutorialSystem.Instance.TutorialShown)
        {
            if (TutorialSystem.Instance.CurTutorial == TutorialSystem.TutorialType.AimAndShoot)
            {
                // Pressing aim skips steps 0 to 2 of aim-and-shoot and completes step 3; later
                // steps are left alone.
                if (TutorialSystem.Instance.CurStep < 3)
                {
                    TutorialSystem.Instance.SkipTutorialStep();
                } else if (TutorialSystem.Instance.CurStep == 3)
                {
                    TutorialSystem.Instance.CompleteTutorialStep(false);
                }
            }
        }
    }

    public void GameEnded()
    {
        // Ending the game skips any tutorial still on screen.
        if (TutorialSystem.Instance.TutorialShown)
        {
            TutorialSystem.Instance.SkipTutorial();
        }
    }

    public static void CheatCompleteLevel()
    {
        int realEnemyCount = Player.Instance.EnemyManager2D.RealEnemyCount;
        // Splits the kills 75/25. For example, with 10 enemies, 8 count as headshots and the
        // remaining 2 do not.
        int headshotCount = Mathf.RoundToInt(realEnemyCount * 0.75f);
        // Both kill batches are added before CompleteLevel, so completion runs with the kills
        // already counted.
        Player.Instance.AddKills(realEnemyCount - headshotCount, false, true);
        Player.Instance.AddKills(headshotCount, true, true);
        GameManager.Instance.CompleteLevel();
    }

    public static void CheatFailMission()
    {
        GameManager.Instance.FailLevel();
    }
}
