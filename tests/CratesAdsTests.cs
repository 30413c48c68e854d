using System;
using System.Linq;
using PartaGames.Android;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The crates (the loot crate every three won missions, the free crate), the rewarded ads that add to
// them, the reminders the free crate schedules, and the day/night crate scene.
public class CratesAdsTests : EngineTest
{
    static Player Player => Player.Instance;

    // A returning player whose saved state set changed, launched to the menu.
    void Returning(Action<Player> set)
    {
        Program.Start(DataPath);
        Player.IncreaseDay(true);
        set(Player);
        Player.Save();
        Program.Start(DataPath);
        Program.Execute("wait 1");
    }

    // Past the menu's tutorials, at area 0's sixth mission: the free crate shows on the map.
    void FreeCrateDue(DateTime freeCrateTime, bool notificationsSuggested)
    {
        Returning(p =>
        {
            p.AreaLevels[0] = 6;
            Array.Fill(p.TutorialProgress, 20);
            p.FreeCrateTime = freeCrateTime;
            p.DeviceNotificationsSuggested = notificationsSuggested;
        });
    }

    // Opens the free crate from the map and reveals its loot; returns the screen.
    static FreeCrateScreen OpenFreeCrate()
    {
        Program.Execute("press MissionContent.OpenFreeCrate");
        Program.Execute("wait 1");
        Program.Execute("press FreeCrateScreen.OnMainBtn");
        Program.Execute("wait 3");
        for (int i = 0; i < 3; i++) Program.Execute("press FreeCrateScreen.OnMainBtn");
        Program.Execute("wait 1");
        return (FreeCrateScreen)UISystem.Instance.CurScreen;
    }

    static string CratesScene()
    {
        return SceneManager.GetSceneAt(SceneManager.sceneCount - 1).name;
    }

    [Fact]
    public void TheThirdWonMissionOpensALootCrateAndOnlyTheAdOpensASecondAtHalfValue()
    {
        Play.ToMenu(DataPath);
        string scene = CratesScene();
        Player.NextCrateMissionCount = 2;
        Program.Execute("press SplashScreen.PlayBtn");
        Program.Execute("press SplashScreen.ConfirmFirstTime");
        Program.Execute("wait 1");
        Play.WinMission();
        Program.Execute("press DebriefingScreen.OnContinueBtn");
        Program.Execute("wait 3");
        Program.Execute("press DebriefingScreen.OnContinueBtn");
        Program.Execute("wait 2");
        // The crate scene alternates between day and night at each load of the menu.
        Assert.Equal(scene == "CratesDay" ? "CratesNight" : "CratesDay", CratesScene());

        // After the progression window and its tutorial, the crate screen: the first crate holds
        // hard currency (7-9 before the shop's tutorial).
        Program.Execute("press ProgressionWindow.OnContinueBtn");
        Program.Execute("wait 1");
        for (int i = 0; i < 10 && TutorialSystem.Instance.TutorialShown; i++)
        {
            Program.Execute("press TutorialSystem.CompleteTutorialStep");
            Program.Execute("wait 1");
        }
        CrateUnlockScreen screen = Assert.IsType<CrateUnlockScreen>(UISystem.Instance.CurScreen);
        Assert.Equal(CratesScene() == "CratesNight", screen.NightLights.activeSelf);
        Program.Execute("press CrateUnlockScreen.OpenCrate 0");
        Program.Execute("wait 2");
        Assert.InRange(PlayerPrefs.GetInt("hardCurrency"), 7, 9);

        // Closed, an ad is offered; no other crate can be tapped until it has paid.
        int softCurrency = Player.SoftCurrency;
        Program.Execute("press CrateUnlockScreen.OnNextLoot");
        Program.Execute("wait 2");
        Assert.True(screen.WatchAdPopup.Visible);
        Assert.DoesNotContain(screen.CrateButtons, b => b.activeSelf);
        Program.Execute("press CrateUnlockScreen.ShowAd");
        Program.Execute("wait 1");
        Assert.Equal(new[] { false, true, true }, screen.CrateButtons.Select(b => b.activeSelf));

        Program.Execute("press CrateUnlockScreen.OpenCrate 1");
        Program.Execute("wait 2");
        Program.Execute("press CrateUnlockScreen.OnNextLoot");
        Program.Execute("wait 2");
        int gain = ProgressionBalance.Instance.LootCrateSCGain[0];
        Assert.InRange(PlayerPrefs.GetInt("softCurrency") - softCurrency, gain * 0.44f, gain * 0.56f);
        Assert.IsType<BaseScreen>(UISystem.Instance.CurScreen);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AnAdNoLongerReadyWhenTappedEndsTheLootCrateScreen()
    {
        Returning(p => p.NextCrateMissionCount = 3);
        Program.Execute("press CrateUnlockScreen.OpenCrate 2");
        Program.Execute("wait 2");
        Program.Execute("press CrateUnlockScreen.OnNextLoot");
        Program.Execute("wait 2");
        IronSource.RewardedVideoAvailable = false;
        Program.Execute("press CrateUnlockScreen.ShowAd");
        Program.Execute("wait 1");
        Assert.IsType<BaseScreen>(UISystem.Instance.CurScreen);
        Assert.DoesNotContain("showRewardedVideo LootCrate", IronSource.Calls);
    }

    [Fact]
    public void TheFreeCrateIsCreditedItsCountdownRestartsAndItsNotifyMePopupSchedulesTheReminders()
    {
        FreeCrateDue(DateTime.Now.AddHours(-7), false);
        MissionContent map = UnityEngine.Object.FindObjectOfType<MissionContent>();
        Assert.True(map.FreeCrateBtn.activeSelf);
        Assert.Contains("DailyCrateAvailable", TORVONO.FlurryAnalytics.Events.Select(e => e.Name));
        int softCurrency = Player.SoftCurrency;
        FreeCrateScreen screen = OpenFreeCrate();
        Assert.InRange(PlayerPrefs.GetInt("softCurrency") - softCurrency, 1, 2 * ProgressionBalance.Instance.FreeCrateSCGain[0]);
        Assert.True(PlayerPrefs.GetInt("hardCurrency") > 0);

        // The first crate asks to turn the reminders on.
        Assert.True(screen.NotifyMePopup.Visible);
        Program.Execute("press FreeCrateScreen.NotifyMe");
        Program.Execute("wait 1");
        Assert.True(screen.NotifyMeEnabledGroup.activeSelf);
        Assert.Equal(new[] { 1, 2, 3, 4, 101 }, LocalNotificationUnity.Pending.Keys);
        Assert.Equal(Player.FreeCrateTime.AddHours(6), LocalNotificationUnity.Pending[1].Time);

        // Back again once the crate has closed, while the screen fades out, opens no second crate.
        softCurrency = Player.SoftCurrency;
        Program.Execute("key Escape");
        for (int i = 0; i < 300 && UISystem.Instance.CurScreen == screen; i++) Engine.Step();
        Program.Execute("key Escape");
        Program.Execute("wait 2");
        Assert.Equal(softCurrency, Player.SoftCurrency);
        Assert.IsType<BaseScreen>(UISystem.Instance.CurScreen);
        Assert.False(map.FreeCrateBtn.activeSelf);
        Assert.StartsWith("05:59:5", map.FreeCrateDescription2.text);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void RemindersTurnedOnFromTheMapSkipThePastLeaveTheNightAndMoveWithTheNextClaim()
    {
        DateTime claimed = DateTime.Now.Date.AddDays(-4).AddHours(23.5);
        FreeCrateDue(claimed, false);
        Program.Execute("press MissionContent.NotifyMe");
        Program.Execute("press TurnOnNotifications.OnNotifyMe");
        Program.Execute("wait 1");
        Assert.True(UnityEngine.Object.FindObjectOfType<TurnOnNotifications>().NotifyMeEnabledText.activeSelf);
        // 6 h, 24 h and 48 h after the claim are past; 120 h and 288 h fall at 23:30, moved to 08:00.
        Assert.Equal(new[] { 3, 4 }, LocalNotificationUnity.Pending.Keys);
        Assert.Equal(claimed.Date.AddDays(6).AddHours(8), LocalNotificationUnity.Pending[3].Time);

        // The next claim cancels them and schedules all from its own time.
        OpenFreeCrate();
        Assert.Equal(new[] { 1, 2, 3, 4, 101 }, LocalNotificationUnity.Pending.Keys);
        Assert.Equal(Player.FreeCrateTime.AddHours(6), LocalNotificationUnity.Pending[1].Time);
    }

    [Fact]
    public void TheFreeCrateAdPaysHalfTheLootOnceWithTheSoundMutedWhileItPlays()
    {
        FreeCrateDue(DateTime.Now.AddHours(-7), true);
        int softCurrency = Player.SoftCurrency, hardCurrency = Player.HardCurrency;
        FreeCrateScreen screen = OpenFreeCrate();
        int loot = Player.SoftCurrency - softCurrency, gear = Player.HardCurrency - hardCurrency;
        Assert.True(screen.WatchAdPopup.Visible);

        AudioManager.Instance.Mixer.GetFloat("SoundVolume", out float volume);
        Program.Execute("press FreeCrateScreen.ShowAd");
        Assert.True(screen.WaitingForAdRewardWindow.Visible);
        AudioManager.Instance.Mixer.GetFloat("SoundVolume", out float muting);
        Assert.True(muting < volume);
        Program.Execute("wait 1.5");

        int bonus = Mathf.RoundToInt(loot * 0.5f);
        Assert.Equal(softCurrency + loot + bonus, PlayerPrefs.GetInt("softCurrency"));
        Assert.Equal(hardCurrency + gear + Mathf.RoundToInt(gear * 0.5f), PlayerPrefs.GetInt("hardCurrency"));
        Assert.False(screen.WaitingForAdRewardWindow.Visible);
        // Shown at once on the stats bar.
        Assert.EndsWith(" " + bonus, screen.StatsBar.SoftCurrencyHighlight.text);
        AudioManager.Instance.Mixer.GetFloat("SoundVolume", out float after);
        Assert.Equal(volume, after);

        Program.Execute("key Escape");
        Program.Execute("wait 10");
        Assert.IsType<BaseScreen>(UISystem.Instance.CurScreen);
        Assert.Equal(softCurrency + loot + bonus, Player.SoftCurrency);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AnAdThatFailsToShowShowsTheErrorAndTheCrateClosesUnpaid()
    {
        FreeCrateDue(DateTime.Now.AddHours(-7), true);
        FreeCrateScreen screen = OpenFreeCrate();
        int softCurrency = Player.SoftCurrency;
        IronSource.FailNextAd = true;
        Program.Execute("press FreeCrateScreen.ShowAd");
        Program.Execute("wait 1");
        Assert.Equal("Ad failed to show", screen.WaitingForAdRewardWindow.ErrorWindow.Title.text);
        Assert.False(screen.WaitingForAdRewardWindow.WaitingWindow.Visible);

        // Escape on a one-button dialog is its button.
        Program.Execute("key Escape");
        Program.Execute("wait 2");
        Assert.IsType<BaseScreen>(UISystem.Instance.CurScreen);
        Assert.Equal(softCurrency, Player.SoftCurrency);
    }

    [Fact]
    public void ARewardLateBeyondFiveSecondsShowsTheErrorAndIsPaidWhenItComes()
    {
        FreeCrateDue(DateTime.Now.AddHours(-7), true);
        FreeCrateScreen screen = OpenFreeCrate();
        int softCurrency = Player.SoftCurrency;
        IronSource.RewardFrames = 60 * 10;
        Program.Execute("press FreeCrateScreen.ShowAd");
        Program.Execute("wait 6");
        Assert.True(screen.WaitingForAdRewardWindow.ErrorWindow.Visible);
        Assert.Equal("Ad failed to complete", screen.WaitingForAdRewardWindow.ErrorWindow.Title.text);

        // Left unpaid; the reward kept for it is paid when the late event comes.
        Program.Execute("press ConfirmationWindow.OnOkBtn");
        Program.Execute("wait 2");
        Assert.IsType<BaseScreen>(UISystem.Instance.CurScreen);
        Assert.Equal(softCurrency, Player.SoftCurrency);
        Program.Execute("wait 3");
        Assert.True(Player.SoftCurrency > softCurrency);
    }
}
