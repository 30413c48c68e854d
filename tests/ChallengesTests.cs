using System;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;
using Object = UnityEngine.Object;

// The jobs of the Challenges tab, from the Menu scene builder: kills, headshots and crates count for the
// challenges that name them; a completed one is claimed once; a general one moves through its tiers;
// the daily set is replaced after a day. The first daily set is ids 0 to 3 of ChallengeLibrary.json.
public class ChallengesTests : EngineTest
{
    Player p;
    int softCurrency;

    // A returning player in the menu; the tab is opened after setup (its rows are drawn on show).
    ChallengesContent OpenTab(Action setup = null)
    {
        Play.ToMenu(DataPath, returning: true);
        p = Player.Instance;
        softCurrency = p.SoftCurrency;
        setup?.Invoke();
        Program.Execute("press BaseScreen.OnTabBtn 2");
        Program.Execute("wait 1");
        return Object.FindObjectOfType<ChallengesContent>();
    }

    static int Events(string name)
    {
        return AnalyticsEvent.Events.Count(e => e.Name == name);
    }

    [Fact]
    public void KillsWithAWeaponAdvanceTheMatchingDailyAndGeneralChallenges()
    {
        ChallengesContent tab = OpenTab(() =>
        {
            // Daily rows: kills with weapon 1 (id 5 + 2w), any headshots, headshots with weapon 1, any kills.
            p.DailyChallengeIds[0] = 7; p.DailyChallengeWeapons[0] = 1;
            p.DailyChallengeIds[2] = 8; p.DailyChallengeWeapons[2] = 1;
            p.ChallengeAddKill(1, 1);
            p.ChallengeAddKill(1, 0);
            p.ChallengeAddHeadshot(1, 1);
        });

        Assert.Equal(new[] { 1, 1, 1, 2 }, p.DailyChallengeCounts);
        // General: kills, headshots, crates, then kills/headshots pairs from weapon 0 on.
        Assert.Equal(new[] { 2, 1, 0, 1, 0, 1, 1, 0 }, p.GeneralChallengeCounts[..8]);
        Assert.Equal("1/15", tab.DailyChallenges[0].ProgressBar.Label.text);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ClaimingADailyRewardCreditsItOnceMarksTheRowAndEndsTheTutorial()
    {
        ChallengesContent tab = OpenTab(() =>
        {
            p.ChallengeAddKill(30, 0);
            TutorialSystem.Instance.InitTutorial(TutorialSystem.TutorialType.Challenges);
            Program.Execute("wait 1");
        });
        ChallengeUI row = tab.DailyChallenges[0];
        Assert.Equal(1, TutorialSystem.Instance.CurStep);
        Assert.True(row.ClaimBtn.interactable);

        row.Claim();
        row.Claim();
        Program.Execute("wait 2");

        // "Kill 30 zombies" pays 50 soft currency.
        Assert.Equal(softCurrency + 50, p.SoftCurrency);
        Assert.True(row.CheckIfCollected() && !row.ClaimBtn.interactable);
        Assert.StartsWith("-1,", PlayerPrefs.GetString("dailyChallengeCounts"));
        Assert.Equal(1, Events("DailyChallengeCompleted"));
        Assert.False(TutorialSystem.Instance.TutorialShown);
        Assert.Equal(2, p.TutorialProgress[(int)TutorialSystem.TutorialType.Challenges]);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AGeneralChallengeMovesToItsNextTierWhenTheTierCountIsReachedPastTheEarlierTiers()
    {
        // "Kill XXX zombies": tiers of 100, 500 and 2000 kills, paying 100, 300 and 1000 soft currency.
        ChallengeUI row = OpenTab(() => p.ChallengeAddKill(100, 0)).GeneralChallenges[0];
        row.Claim();
        Assert.Equal("0/500 ( Tier2)", row.ProgressBar.Label.text);

        // 500 kills in all are not yet the second tier's 500 more: its claim waits for 100 more.
        foreach (int kills in new[] { 400, 100 })
        {
            p.ChallengeAddKill(kills, 0);
            foreach (string command in new[] { "press BaseScreen.OnTabBtn 0", "wait 0.5", "press BaseScreen.OnTabBtn 2", "wait 0.5" })
            {
                Program.Execute(command);
            }
            row.Claim();
            Assert.Equal(kills == 400 ? 1 : 2, p.GeneralChallengeTiers[0]);
        }
        Program.Execute("wait 2");

        Assert.Equal(softCurrency + 400, p.SoftCurrency);
        Assert.Equal(2, Events("GeneralChallengeCompleted"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheDailySetIsReplacedAfterADay()
    {
        ChallengesContent tab = OpenTab(() => p.ChallengeAddKill(5, 0));
        Assert.Equal(new[] { 0, 1, 2, 3 }, p.DailyChallengeIds);

        p.DailyChallengeTime = DateTime.Now.AddHours(-23);
        Program.Execute("wait 2");
        Assert.Equal(5, p.DailyChallengeCounts[0]);

        p.DailyChallengeTime = DateTime.Now.AddDays(-1);
        Program.Execute("wait 2");
        Assert.Equal(new[] { 0, 0, 0, 0 }, p.DailyChallengeCounts);
        Assert.True(DateTime.Now - p.DailyChallengeTime < TimeSpan.FromMinutes(1));
        Assert.StartsWith("0/", tab.DailyChallenges[0].ProgressBar.Label.text);
        Assert.Equal(2, Events("DailyChallengeReset"));

        // With the Pistol and weapon 5 owned, weapon 1 is the first not owned: the Pistol alone is drawn.
        p.UnlockWeaponAnimated(5, 0, 0, Vector3.zero);
        for (int i = 0; i < 10; i++)
        {
            p.DailyChallengeTime = DateTime.Now.AddDays(-1);
            Program.Execute("wait 1");
            Assert.All(p.DailyChallengeWeapons, weapon => Assert.True(weapon <= 0));
        }
        Assert.Empty(Engine.Exceptions);
    }
}
