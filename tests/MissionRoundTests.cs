/*
 * Each test launches a returning player to the map through ToMap, starts a mission with
 * StartMission's button presses, drives the round with host commands, and then checks the screens,
 * the player's saved state and the calls IronSource recorded. Debriefing casts whatever screen is
 * current, so it is read only after a round has ended. Every test finishes by asserting that the
 * engine logged no exceptions.
 */
using System;
using System.IO;
using System.Reflection;
using StandIn;
using UnityEngine;
using Xunit;

// The round's end and its screens: win and the debriefing, the rewarded ad, lose, give up, the
// interstitial before the menu, the gore kept between missions, pause and the game screen's toggles.
public class MissionRoundTests : EngineTest
{
    // A returning player on the map; setUp changes the save (weaponUpgrades: that pref, if given)
    // and the game is launched again with it.
    void ToMap(Action<Player> setUp = null, string weaponUpgrades = null)
    {
        // Launches once, advances the day and launches again, so the save already marks a
        // returning player.
        Play.ToMenu(DataPath, returning: true);
        // With no setUp, the launch just made is the one the test plays.
        if (setUp == null) return;
        setUp(Player.Instance);
        // The save has to come before the relaunch, because Play.ToMenu loads the player again
        // from DataPath and would drop unsaved changes.
        Player.Instance.Save();
        if (weaponUpgrades != null) PlayerPrefs.SetString("weaponUpgrades", weaponUpgrades);
        PlayerPrefs.Save();
        // No returning flag is needed here: the saved day already makes the player a returning
        // one.
        Play.ToMenu(DataPath);
    }

    static void StartMission()
    {
        Program.Execute("press MissionButton.ToggleSelect");
        Program.Execute("press MissionContent.OnPlayBtn");
        // Two seconds for the mission scene to load and the game screen to show.
        Program.Execute("wait 2");
    }

    /// <summary>
    /// The cast throws InvalidCastException if any other screen is current.
    /// </summary>
    static DebriefingScreen Debriefing { get { return (DebriefingScreen)UISystem.Instance.CurScreen; } }

    [Fact]
    public void WonMissionShowsItsRewardsAndLevelBarAndTheRewardedAdAddsHalfTheRound()
    {
        // Weapon 0 fully upgraded and the second slot empty: the upgrade panel shows weapon 0.
        ToMap(p =>
        {
            p.TutorialProgress[(int)TutorialSystem.TutorialType.WeaponUpgrade] = 1;
            p.TutorialProgress[(int)TutorialSystem.TutorialType.FreeCrate] = 1;
        }, "5,5,5,5");
        StartMission();
        Play.WinMission();
        // Gives the debriefing time to finish counting up before its labels and bar are read.
        Program.Execute("wait 8");

        DebriefingScreen debriefing = Debriefing;
        // Both values are read after the count-up, so the ad's reward is measured from here.
        int round = Player.Instance.RoundSoftCurrency, softCurrency = Player.Instance.SoftCurrency;
        Assert.Equal("Mission Completed!", debriefing.Title.text);
        Assert.Contains("> " + round + ",", debriefing.MissionCompletionLabel.text);
        Assert.True(debriefing.NextLevelBar.GetValues() > 0f);
        Sprite weapon0 = debriefing.WeaponSprites[WeaponLibrary.Instance.Order[0]];
        Assert.Same(weapon0, debriefing.WeaponSlot.sprite);

        // Clearing the sprite lets the later Assert.Same show that the screen sets it again after
        // the ad.
        debriefing.WeaponSlot.sprite = null;
        Program.Execute("press DebriefingScreen.OnWatchAd");
        // Back while the ad's "please wait" window shows stays on the screen, so the reward comes.
        Program.Execute("key Escape");
        Program.Execute("wait 8");
        // The reward is half the round, rounded: a round of 80 adds 40.
        Assert.Equal(softCurrency + Mathf.RoundToInt(round * 0.5f), Player.Instance.SoftCurrency);
        Assert.Contains("+ 50%", debriefing.MissionCompletionLabel.text);
        Assert.Same(weapon0, debriefing.WeaponSlot.sprite);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void LifeGoneFailsTheMissionAndTheInterstitialDueShowsBeforeTheMenu()
    {
        // Area 0 at level 6: enough enemies to kill, and the interstitial schedule runs from launch.
        ToMap(p => p.AreaLevels[0] = 6);
        StartMission();
        // The private field is reached by reflection; if the name matched nothing, GetField would
        // return null and SetValue would throw.
        FieldInfo due = typeof(AdManager).GetField("nextInterstitalTime", BindingFlags.NonPublic | BindingFlags.Instance);
        // Sixty seconds ahead, so no interstitial is due while the mission plays.
        due.SetValue(AdManager.Instance, DateTime.Now.AddSeconds(60));
        // The first load finds no ad; the schedule asks again.
        IronSource.InterstitialLoadFails = true;
        // One and a half seconds with failing loads; loads succeed after that.
        Program.Execute("wait 1.5");
        IronSource.InterstitialLoadFails = false;
        int day = Player.Instance.Day;
        // At most 12 waits of 10 seconds (120 seconds of game time), stopping as soon as the round
        // ends.
        for (int i = 0; i < 12 && GameManager.Instance.IsGameInProgress; i++) Program.Execute("wait 10");
        Program.Execute("wait 2");

        Assert.Equal("0", Player.Instance.LifeString);
        Assert.Equal("Mission Failed", Debriefing.Title.text);
        // A lost round still advances the day by one.
        Assert.Equal(day + 1, Player.Instance.Day);
        Assert.Contains("loadInterstitial", IronSource.Calls);

        // Moving the due time into the past makes the interstitial due when the player continues.
        due.SetValue(AdManager.Instance, DateTime.Now.AddSeconds(-1));
        Program.Execute("wait 8");
        Program.Execute("press DebriefingScreen.OnContinueBtn");
        Program.Execute("wait 3");
        Assert.Contains("showInterstitial", IronSource.Calls);
        Assert.IsType<BaseScreen>(UISystem.Instance.CurScreen);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void OutOfAmmoGivingUpWithDamageThatKillsFailsAndTheGoreIsDrawnAgainNextTime()
    {
        ToMap(p => p.AreaLevels[0] = 6);
        StartMission();
        GameScreen game = (GameScreen)UISystem.Instance.CurScreen;
        // Aimed at the top left corner, away from the enemies, the magazines are fired empty.
        Program.Execute("drag -3000 2000");
        // Up to 400 trigger pulls, stopping once the suicide button appears.
        for (int i = 0; i < 400 && !game.SuicideBtn.gameObject.activeSelf; i++)
        {
            Program.Execute("press PlayerController.PullTrigger");
            Program.Execute("press PlayerController.ReleaseTrigger");
            Program.Execute("wait 0.25");
        }
        Assert.False(Player.Instance.CheckAmmo());
        Assert.True(game.SuicideBtn.gameObject.activeSelf);
        // What the blit camera would have stamped into the gore.
        Color32 blood = new Color32(120, 0, 0, 255);
        // Pixel 100 is written straight into the gore texture; the last assert checks that it
        // comes back.
        EffectsSystem.Instance.RTGore.Pixels[100] = blood;

        // The RanOutOfAmmo tutorial shows and points at the button.
        Program.Execute("wait 1");
        Assert.True(GameManager.Instance.IsGameInProgress);
        // The fast-forward press then ends the round as a loss.
        Program.Execute("press GameScreen.OnFastForward");
        Program.Execute("wait 8");
        Assert.Equal("Mission Failed", Debriefing.Title.text);
        Program.Execute("press DebriefingScreen.OnContinueBtn");
        Program.Execute("wait 2");
        // Leaving the debriefing writes the gore to Gore00.png in the data folder.
        Assert.True(File.Exists(Path.Combine(DataPath, "Gore00.png")));

        StartMission();
        // The next mission loads the saved gore, so the stamped pixel is there again.
        Assert.Equal(blood, EffectsSystem.Instance.RTGore.Pixels[100]);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void PauseResumesOpensSettingsAndQuitsWithoutKeepingTheRound()
    {
        ToMap();
        int day = Player.Instance.Day;
        StartMission();

        Program.Execute("key Escape");
        Program.Execute("wait 0.5");
        Assert.IsType<PauseScreen>(UISystem.Instance.CurScreen);
        // Pausing stops game time, and resuming sets it back to 1.
        Assert.Equal(0f, Time.timeScale);
        Program.Execute("key Escape");
        Program.Execute("wait 0.5");
        Assert.IsType<GameScreen>(UISystem.Instance.CurScreen);
        Assert.Equal(1f, Time.timeScale);

        Program.Execute("key Escape");
        Program.Execute("wait 0.5");
        Program.Execute("press PauseScreen.SettingsBtn");
        Program.Execute("wait 0.5");
        // The cloud save login button stays hidden when settings are opened from the pause screen.
        Assert.False(Assert.IsType<SettingsScreen>(UISystem.Instance.CurScreen).CloudSaveLoginBtn.gameObject.activeSelf);
        Program.Execute("key Escape");
        Program.Execute("wait 0.5");
        Assert.IsType<PauseScreen>(UISystem.Instance.CurScreen);

        Program.Execute("press PauseScreen.QuitBtn");
        Program.Execute("wait 2");
        Assert.IsType<BaseScreen>(UISystem.Instance.CurScreen);
        // Quitting from pause neither advances the day nor writes a gore file.
        Assert.Equal(day, Player.Instance.Day);
        Assert.False(File.Exists(Path.Combine(DataPath, "Gore00.png")));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void GameScreenTogglesSetQualityColourGradingDistortionAndWhatIsShown()
    {
        ToMap();
        StartMission();
        GameScreen game = (GameScreen)UISystem.Instance.CurScreen;
        // quality - 1 is used as an index into QualitySettings.names, so the starting level must
        // be above 0.
        int quality = QualitySettings.GetQualityLevel();

        Program.Execute("press GameScreen.OnQualityLeft");
        Assert.Equal(quality - 1, Settings.Instance.Quality);
        Assert.Equal(QualitySettings.names[quality - 1], game.QualityLevel.text);
        Program.Execute("press GameScreen.OnColorGrading");
        Assert.Equal(0, Settings.Instance.ColorGrading);
        Assert.False(PlayerController.Instance.WeaponCamera.GetComponent<UnityEngine.PostProcessing.PostProcessingBehaviour>().enabled);
        // Turning colour grading off changes the distortion label to "Off+".
        Assert.Equal("Off+", game.DistortionStatus.text);
        Program.Execute("press GameScreen.OnDistortion");
        Assert.False(Settings.Instance.Distortion);
        Program.Execute("press GameScreen.OnTextureSizeLimitRight");
        // Expects the texture limit to start at 0, so one step right gives 1.
        Assert.Equal(1, QualitySettings.masterTextureLimit);
        Program.Execute("press GameScreen.ToggleCrosshair");
        Program.Execute("press GameScreen.ToggleGore");
        Assert.False(game.CrosshairContainer.activeSelf);
        Assert.False(EffectsSystem.Instance.GoreLayer.enabled);
        // The weapon screenshot toggle: Crates, Player and MuzzleFlash, then the camera's own mask again.
        int mask = game.WeaponLayerForScreenshot.cullingMask;
        // Three presses pass through the three layers and bring the camera's culling mask back to
        // where it started.
        for (int i = 0; i < 3; i++) Program.Execute("press GameScreen.ToggleWeapon");
        Assert.Equal(mask, game.WeaponLayerForScreenshot.cullingMask);
        Assert.Empty(Engine.Exceptions);
    }
}
