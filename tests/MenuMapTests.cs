/*
 * Drives the game's menu through the test host and checks the map, tabs, windows and saved values
 * that result. Most tests start the game through Returning, which seeds PlayerPrefs and starts the
 * program again with them. Each test then sends text commands to Program.Execute: "press
 * Type.Method args" presses the handler of that name with those arguments, and a leading object
 * path picks one named object. "key" sends a key, and "wait" lets game seconds pass so fades and
 * screen changes can finish. Results are read back from the game's singletons and PlayerPrefs, and
 * most tests end by requiring Engine.Exceptions to be empty.
 */
using System;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The menu's base screen and map (issue 9): tabs, picking and starting an area, locked locations'
// goals, unlocks, the location under attack, the windows after a mission, the stats bar's info,
// settings and quitting.
public class MenuMapTests : EngineTest
{
    /// <summary>
    /// The map is the first of BaseScreen's tabs, and the cast throws if tab 0 is ever anything
    /// other than a MissionContent.
    /// </summary>
    static MissionContent Map => (MissionContent)BaseScreen.Instance.Tabs[0];

    // A returning player launched to the menu with these saved values.
    void Returning(params (string key, object value)[] prefs)
    {
        // The values are written after ToMenu and saved before Start, so the run that Start begins
        // finds them, whatever the first launch stored.
        Play.ToMenu(DataPath, returning: true);
        foreach ((string key, object value) in prefs)
        {
            // Each value's runtime type picks the setter: an int goes to SetInt and a float to
            // SetFloat, as with 150f or 1e6f. Anything else is cast to string, so a double or long
            // would throw InvalidCastException.
            if (value is int i) PlayerPrefs.SetInt(key, i);
            else if (value is float f) PlayerPrefs.SetFloat(key, f);
            else PlayerPrefs.SetString(key, (string)value);
        }
        PlayerPrefs.Save();
        Program.Start(DataPath);
        Program.Execute("wait 1");
    }

    /// <summary>
    /// Builds forty comma-separated values, the first area's level followed by 39 copies of rest.
    /// Levels(7) gives "7,0,0,…,0" and Levels(10, 10) gives forty 10s, the form stored under
    /// areaLevels.
    /// </summary>
    static string Levels(int first, int rest = 0)
    {
        return first + string.Concat(Enumerable.Repeat("," + rest, 39));
    }

    /// <summary>
    /// Ends the running mission and returns to the menu. A win comes from Play.WinMission, while a
    /// loss is waited for in 5-second steps until the debriefing screen is current, at most 30
    /// steps (150 s of game time). Continue is pressed once, and a second time after a win, with
    /// waits between so each screen change can end.
    /// </summary>
    static void BackToMenu(bool won)
    {
        if (won) Play.WinMission();
        else for (int i = 0; i < 30 && !(UISystem.Instance.CurScreen is DebriefingScreen); i++) Program.Execute("wait 5");
        Program.Execute("wait 3");
        Program.Execute("press DebriefingScreen.OnContinueBtn");
        Program.Execute("wait 3");
        if (won) Program.Execute("press DebriefingScreen.OnContinueBtn");
        Program.Execute("wait 2");
    }

    static bool[] TabButtons()
    {
        // Gives whether each of BaseScreen's tab buttons is active, in their order. The tests
        // compare this with five flags, where index 4 is the settings tab.
        return BaseScreen.Instance.TabButtons.Select(b => b.gameObject.activeSelf).ToArray();
    }

    [Fact]
    public void TabsSwitchByButtonSwipeAndEscapeAndTheTutorialStateShowsThem()
    {
        Returning();
        // With no tutorial state saved, only the map tab and the settings tab are shown. Saved
        // states 1 and 2, further down, reveal the second tab and then all five.
        Assert.Equal(new[] { true, false, false, false, true }, TabButtons());
        Program.Execute("press BaseScreen.OnTabBtn 4");
        Program.Execute("wait 0.5");
        Assert.IsType<SettingsContent>(BaseScreen.Instance.CurTab);
        Assert.True(BaseScreen.Instance.CurTab.gameObject.activeSelf);
        // Escape from another tab returns to the map.
        Program.Execute("key Escape");
        Program.Execute("wait 0.5");
        Assert.IsType<MissionContent>(BaseScreen.Instance.CurTab);

        // A swipe up on the map goes to the next tab shown, past the hidden ones.
        Input.SetTouches(new Touch { position = new Vector2(900, 500), phase = TouchPhase.Began });
        // Each touch phase gets its own frame through Engine.Step, with the finger moving up 200
        // pixels from y 500 to 700. The empty SetTouches then lifts the finger.
        Engine.Step();
        Input.SetTouches(new Touch { position = new Vector2(900, 700), phase = TouchPhase.Moved });
        Engine.Step();
        Input.SetTouches();
        Program.Execute("wait 0.5");
        Assert.IsType<SettingsContent>(BaseScreen.Instance.CurTab);

        // A tab shown again while it fades out stays shown.
        UIScreenContent tab = BaseScreen.Instance.CurTab;
        // Show(true) comes 0.1 s after Hide(true) has started, and the tab must still end both
        // shown and active.
        tab.Hide(true);
        Program.Execute("wait 0.1");
        tab.Show(true);
        Program.Execute("wait 0.5");
        Assert.True(tab.gameObject.activeSelf && tab.IsShown);

        Returning(("tutorialTabState", 1));
        Assert.Equal(new[] { true, true, false, false, true }, TabButtons());
        Returning(("tutorialTabState", 2));
        Assert.All(TabButtons(), Assert.True);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void PickingAnAreaShowsItsLegendAndPlayStartsItsMission()
    {
        // Area 0 at level 7 appears in the legend as "Mission 8", and the unqualified ToggleSelect
        // here selects area 0.
        Returning(("areaLevels", Levels(7)));
        Program.Execute("press MissionButton.ToggleSelect");
        Program.Execute("wait 0.5");
        Assert.Equal(0, Player.Instance.SelectedAreaId);
        Assert.Equal("Mission 8", Map.LegendMissionHeader1.text);
        Assert.Equal(LocationLibrary.Instance[0].Name, Map.LegendMissionHeader0.text);

        // Back clears the selection to -1, so the area is picked again before Play.
        Program.Execute("press MissionContent.BackBtn");
        Assert.Equal(-1, Player.Instance.SelectedAreaId);
        Program.Execute("press MissionButton.ToggleSelect");
        Program.Execute("press MissionContent.OnPlayBtn");
        Program.Execute("wait 1");
        // Play loads Area2D as the first scene and records area 0 with scene variant 1.
        Assert.Equal("Area2D", SceneManager.GetSceneAt(0).name);
        Assert.IsType<GameScreen>(UISystem.Instance.CurScreen);
        Assert.Equal(0, Player.Instance.LastAreaId);
        Assert.Equal(1, Player.Instance.LastSceneVariant);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ALockedLocationShowsItsGoals()
    {
        // With area 0 at level 3 and 150 XP, locked area 1 shows its goals against these values:
        // three regular steps on one bar and 150 of 200 XP on the other.
        Returning(("areaLevels", Levels(3)), ("curXP", 150f));
        // A bad argument and Player are refused (the host prints them and goes on); a named button is tapped.
        Assert.Throws<ArgumentException>(() => Program.Execute("press MissionContent.OnMapScrolled 1"));
        Assert.Throws<ArgumentException>(() => Program.Execute("press Player.PurchasePremiumCurrency 2"));
        // The path form names the object MissionButton1, so area 1 is picked rather than area 0.
        Program.Execute("press MissionButton1/MissionButton.ToggleSelect");
        Program.Execute("wait 0.5");
        NewLocationInfo info = Map.NewLocationInfo;
        Assert.True(info.Visible);
        Assert.Equal("This location is locked", info.TitleLabel.text);
        Assert.Equal(3, info.Goal0Stat.RegularCount);
        Assert.Equal("150/200", info.Goal1Stat.Label.text);
        // Filled from the right, a bar's labels start there too, as its items do.
        ProgressBar bar = info.Goal0Stat;
        bar.DirectionRight = false;
        // One new label is made per item, so the label count matches the bar's items.
        bar.Labels = bar.Items.Select(item => new GameObject("Label").AddComponent<TMPro.TextMeshProUGUI>()).ToArray();
        bar.SetLabels(new[] { "1", "2" });
        Assert.Equal(("1", "2"), (bar.Labels[^1].text, bar.Labels[^2].text));
        Program.Execute("key Escape");
        Program.Execute("wait 0.5");
        Assert.False(info.Visible);
    }

    [Fact]
    public void TheNextLocationAndTheExtractionPointUnlockWhenTheirGoalsAreMet()
    {
        // Level 10 on area 0 with 300 XP meets the next location's goals, so the unlock window is
        // up at start. Unlocking sets reachedAreaId to 1 and area 1's button to type 2.
        Returning(("areaLevels", Levels(10)), ("curXP", 300f));
        Assert.True(Map.UnlockNewLocation.Visible);
        Program.Execute("press UnlockNewLocation.UnlockNow");
        Program.Execute("wait 0.5");
        Assert.False(Map.UnlockNewLocation.Visible);
        Assert.Equal(1, PlayerPrefs.GetInt("reachedAreaId"));
        Assert.Equal(2, Map.MissionButtons[1].MissionType);
        // The current area marked finished (a positive value) is no longer pulsing and clickable.
        Map.MissionButtons[1].ChangeType(1, 2, 1);
        Assert.False(Map.MissionButtons[1].GetComponent<UnityEngine.UI.Button>().interactable);

        // The last button stands for the extraction point, after the last area.
        Returning(("reachedAreaId", 39), ("areaLevels", Levels(10, 10)), ("curXP", 1e6f), ("locationUnderAttackTime", DateTime.Now.ToBinary().ToString()));
        // With all 40 areas at level 10, area 39 reached and ample XP, button 40 (one past the
        // last area index, 39) starts as type 4. It becomes type 2 once unlocked, and
        // reachedAreaId becomes 40.
        Assert.Equal(4, Map.MissionButtons[40].MissionType);
        Assert.True(Map.UnlockExtractionPoint.Visible);
        Program.Execute("press UnlockExtractionPoint.UnlockNow");
        Program.Execute("wait 0.5");
        Assert.Equal(40, PlayerPrefs.GetInt("reachedAreaId"));
        Assert.Equal(2, Map.MissionButtons[40].MissionType);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ALocationUnderAttackIsAnnouncedAndAWonMissionThereDefendsIt()
    {
        // Area 2 reached with an attack time of "0" leads to an attack at start. The attacked area
        // is read rather than fixed, and only its range of 0 to 1 is checked.
        Returning(("reachedAreaId", 2), ("locationUnderAttackTime", "0"));
        int attacked = Player.Instance.LocationUnderAttack;
        Assert.InRange(attacked, 0, 1);
        Assert.True(Map.LocationUnderAttack.Visible);
        Assert.Equal(LocationLibrary.Instance[attacked].Name + " is being overrun", Map.LocationUnderAttack.TitleLabel.text);
        Assert.Equal(1, Map.MissionButtons[attacked].UnderAttack);

        // Closing the notice selects the attacked area, whose legend tells of the attack.
        Program.Execute("key Escape");
        Program.Execute("wait 0.5");
        Assert.Equal(attacked, Player.Instance.SelectedAreaId);
        Assert.True(Map.LegendOwnedUnderAttack.activeSelf);

        // Escape again during the notice's fade-out closes it no second time.
        int hidden = 0;
        // Re-initialized with a counting callback, the notice must report exactly one closing
        // across both Escapes.
        Map.LocationUnderAttack.Init(attacked, () => hidden++);
        Program.Execute("wait 1");
        Program.Execute("key Escape");
        Program.Execute("wait 0.1");
        Program.Execute("key Escape");
        Program.Execute("wait 0.5");
        Assert.Equal(1, hidden);
        Program.Execute("press MissionContent.OnPlayBtn");
        Program.Execute("wait 1");
        // Winning on the attacked area clears the saved attack to -1 and removes the button's
        // attack mark.
        BackToMenu(won: true);
        Assert.Equal(-1, PlayerPrefs.GetInt("locationUnderAttack"));
        Assert.Equal(0, Map.MissionButtons[attacked].UnderAttack);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AfterAWonMissionTheProgressionWindowThenTheCappedLocationNotice()
    {
        // Area 0 at level 9 with 190 XP, so the win lifts its level to 10, which the progression
        // window's bar then shows.
        Returning(("areaLevels", Levels(9)), ("curXP", 190f));
        // The build's cap: area 1 is not out yet.
        Player.Instance.CappedAreaId = 1;
        Program.Execute("press MissionButton.ToggleSelect");
        Program.Execute("press MissionContent.OnPlayBtn");
        Program.Execute("wait 1");
        BackToMenu(won: true);
        Assert.True(Map.ProgressionWindow.Visible);
        Assert.False(Map.CappedLocationNext.Visible);
        Assert.Equal(10, Map.ProgressionWindow.MissionProgress.RegularCount);

        // The capped notice appears only after the progression window closes, and it records its
        // showing in cappedAreaNotificationShown.
        Program.Execute("press ProgressionWindow.OnContinueBtn");
        Program.Execute("wait 1");
        Assert.True(Map.CappedLocationNext.Visible);
        Assert.Equal(1, PlayerPrefs.GetInt("cappedAreaNotificationShown"));
        Program.Execute("key Escape");
        Program.Execute("wait 0.5");
        // Area 1, past the cap, now reads as coming soon rather than locked.
        Program.Execute("press MissionButton1/MissionButton.ToggleSelect");
        Program.Execute("wait 0.5");
        Assert.Equal("This location is coming soon", Map.NewLocationInfo.TitleLabel.text);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AfterALostMissionTheFailedWindow()
    {
        Returning(("reachedAreaId", 15), ("locationUnderAttackTime", DateTime.Now.ToBinary().ToString()));
        // Area 15 is picked and played without a wait, because BackToMenu's loop waits for the
        // loss to reach the debriefing screen.
        Program.Execute("press MissionButton15/MissionButton.ToggleSelect");
        Program.Execute("press MissionContent.OnPlayBtn");
        BackToMenu(won: false);
        Assert.IsType<BaseScreen>(UISystem.Instance.CurScreen);
        // The loss leaves the defense-failed window up and no progression window. Player's
        // DefenseFailed flag ends cleared and area 15 stays at level 0.
        Assert.True(Map.DefenseFailed.Visible);
        Assert.False(Map.ProgressionWindow.Visible);
        Assert.False(Player.Instance.DefenseFailed);
        Assert.Equal(0, Player.Instance.AreaLevels[15]);
    }

    [Fact]
    public void StatsBarInfoWindowsLeadToTheShopOnceItIsShown()
    {
        Returning();
        HealthMoraleMoneyInfo info = BaseScreen.Instance.StatsBar.HealthMoraleMoneyInfo;
        // InitInfo 2 opens the soft-currency info with the player's balance, and with the default
        // tutorial state its buy button stays hidden.
        Program.Execute("press StatsBar.InitInfo 2");
        Assert.True(info.SoftCurrency.activeSelf);
        Assert.Equal(Player.Instance.SoftCurrency.ToString(), info.SoftCurrencyLabel.text);
        Assert.False(info.BuySoftCurrencyBtn.activeSelf);

        Returning(("tutorialTabState", 2));
        // Read again after Returning, since the earlier reference belongs to the run before it.
        info = BaseScreen.Instance.StatsBar.HealthMoraleMoneyInfo;
        // InitInfo 4 opens the premium-currency info, whose buy button leads to the shop tab.
        Program.Execute("press StatsBar.InitInfo 4");
        Program.Execute("wait 0.5");
        Assert.True(info.Visible && info.BuyPremiumCurrencyBtn.activeSelf);
        Program.Execute("press HealthMoraleMoneyInfo.BuyPremiumCurrency");
        Program.Execute("wait 0.5");
        Assert.IsType<ShopContent>(BaseScreen.Instance.CurTab);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SettingsScreenSavesAndAppliesItsValuesAndTheFaqMailsSupport()
    {
        // Starts at the splash screen rather than as a returning player.
        Play.ToMenu(DataPath);
        Program.Execute("press SplashScreen.SettingsBtn");
        Program.Execute("wait 0.5");
        Program.Execute("press SettingsScreen.MasterVolumeChanged 0.5");
        Program.Execute("press SettingsScreen.MusicVolumeChanged 0.25");
        Program.Execute("press SettingsScreen.TouchSensitivityChanged 0.8");
        Program.Execute("press SettingsScreen.ISTouchSensitivityChanged 0.3");
        Program.Execute("press SettingsScreen.ColorGradingChanged 2");
        Program.Execute("press SettingsScreen.OnFAQ");
        Program.Execute("press FAQWindow.OnContactSupport");
        // Contacting support shows up only as an "OpenURL: mailto:" line in Engine.Log.
        Assert.Contains(Engine.Log, l => l.StartsWith("OpenURL: mailto:"));
        Program.Execute("press SettingsScreen.BackBtn");
        Program.Execute("wait 1");

        Assert.IsType<SplashScreen>(UISystem.Instance.CurScreen);
        // Each slider is saved under its own key, with colorGrading stored as an int.
        Assert.Equal((0.5f, 0.25f, 0.8f, 0.3f, 2), (PlayerPrefs.GetFloat("soundVolume"), PlayerPrefs.GetFloat("musicVolume"),
            PlayerPrefs.GetFloat("touchSensitivity"), PlayerPrefs.GetFloat("isTouchSensitivity"), PlayerPrefs.GetInt("colorGrading")));
        // The expected mixer value is the square of master times music, in decibels. Here 0.5 ×
        // 0.25 = 0.125, squared that is 0.015625, and 20·log10 of that is about −36.12 dB, checked
        // to two decimals.
        AudioManager.Instance.Mixer.GetFloat("MusicVolume", out float db);
        Assert.Equal(20 * Mathf.Log10(0.125f * 0.125f), db, 2);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SettingsTabSavesWhenLeftAndResetMakesANewPlayer()
    {
        Returning();
        Program.Execute("press BaseScreen.OnTabBtn 4");
        Program.Execute("wait 0.5");
        // Music is set before the reset and must still be saved when Escape leaves the tab.
        Program.Execute("press SettingsContent.MusicVolumeChanged 0.3");
        Program.Execute("press SettingsContent.ResetPlayerData");
        Program.Execute("key Escape");
        Program.Execute("wait 0.5");
        Assert.Equal(0.3f, PlayerPrefs.GetFloat("musicVolume"));

        // A fresh start after the reset opens on the splash screen with day 0, as for a new
        // player.
        Program.Start(DataPath);
        Program.Execute("wait 1");
        Assert.IsType<SplashScreen>(UISystem.Instance.CurScreen);
        Assert.Equal(0, Player.Instance.Day);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void EscapeOnTheSplashOrTheMapAsksBeforeQuitting()
    {
        Play.ToMenu(DataPath);
        // The first Escape on the splash screen opens its quit dialog.
        Program.Execute("key Escape");
        Program.Execute("wait 0.5");
        // Escape on the dialog is its No; it hides after its fade.
        Program.Execute("key Escape");
        Program.Execute("wait 0.5");
        Assert.False(Engine.QuitRequested);
        Assert.False(((SplashScreen)UISystem.Instance.CurScreen).QuitWindow.Visible);
        // Escape opens the dialog again, and OK confirms it, setting QuitRequested.
        Program.Execute("key Escape");
        Program.Execute("press ConfirmationWindow.OnOkBtn");
        Assert.True(Engine.QuitRequested);

        // On the map, Escape first drops the selection.
        Returning();
        Program.Execute("press MissionButton.ToggleSelect");
        // This Escape only clears the selection to -1; after the wait, a second Escape opens the
        // quit dialog.
        Program.Execute("key Escape");
        Assert.Equal(-1, Player.Instance.SelectedAreaId);
        Program.Execute("wait 0.5");
        Program.Execute("key Escape");
        Program.Execute("press ConfirmationWindow.OnOkBtn");
        Assert.True(Engine.QuitRequested);
    }
}
