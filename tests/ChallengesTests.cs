using UnityEngine;
using Xunit;

// The jobs: kills, headshots and crates count for the challenges that name them; the Challenges tab
// credits a completed challenge once, moves a general one to its next tier, and replaces the daily
// set after a day.
public class ChallengesTests : EngineTest
{
    [Fact]
    public void KillsWithAWeaponAdvanceTheMatchingDailyAndGeneralChallenges()
    {
        Program.Start(DataPath);
        Player p = Player.Instance;
        // Daily rows: kills with weapon 1 (id 5 + 2w), any kills (0), headshots with weapon 1, crates (2).
        p.DailyChallengeIds[0] = 7; p.DailyChallengeWeapons[0] = 1;
        p.DailyChallengeIds[1] = 0; p.DailyChallengeWeapons[1] = -1;
        p.DailyChallengeIds[2] = 8; p.DailyChallengeWeapons[2] = 1;
        p.DailyChallengeIds[3] = 2; p.DailyChallengeWeapons[3] = -1;

        p.ChallengeAddKill(1, 1);
        p.ChallengeAddKill(1, 0);
        p.ChallengeAddHeadshot(1, 1);

        Assert.Equal(new[] { 1, 2, 1, 0 }, p.DailyChallengeCounts);
        // General: kills, headshots, crates, then kills/headshots pairs from weapon 0 on.
        Assert.Equal(new[] { 2, 1, 0, 1, 0, 1, 1, 0 }, p.GeneralChallengeCounts[..8]);
    }
}
