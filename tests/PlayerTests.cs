using System;
using System.Collections.Generic;
using StandIn;
using UnityEngine;
using Xunit;

// The player's persistent state as the menu, the missions and the saves use it. First run: 100 soft
// currency, nothing else; the balance values are those of src/Resources/ProgressionBalance.json.
public class PlayerTests : EngineTest
{
    readonly List<string> shown = new List<string>();

    Player Start()
    {
        Resources.Load<ProgressionBalance>("ProgressionBalance");
        Resources.Load<WeaponLibrary>("WeaponLibrary");
        Resources.Load<ChallengeLibrary>("ChallengeLibrary");
        Player p = Player.Instance;
        p.OnSoftCurrencyChangedCallback += v => shown.Add("SC " + v);
        p.OnHardCurrencyChangedCallback += v => shown.Add("HC " + v);
        p.OnPremiumCurrencyChangedCallback += v => shown.Add("PC " + v);
        p.OnLevelChangedCallback += v => shown.Add("level +" + v);
        return p;
    }

    // An ad's reward, shown at once.
    static void Reward(Player p, int sc, int hc, float xp)
    {
        p.GetReward(sc, hc, xp, AdManager.RewardedPlacement.FreeCrate);
    }

    // The audio manager (CompleteLevel and the landing icons play sounds; disabled: it wakes but starts no
    // music) and, for the menu, the effect system whose icons fly to the stats bar.
    static void AddSceneObjects(bool effects)
    {
        GameObject go = new GameObject("Menu");
        go.SetActive(false);
        AudioManager audio = go.AddComponent<AudioManager>();
        audio.enabled = false;
        audio.ShopSounds = audio.PaperSounds = new AudioClip[1];
        if (effects)
        {
            StatsUpdateEffectSystem system = go.AddComponent<StatsUpdateEffectSystem>();
            system.Items = new GameObject[4];
            system.ToPos = new Transform[4];
            for (int type = 0; type < 4; type++)
            {
                system.Items[type] = new GameObject("StatsUpdateItem" + type);
                system.Items[type].AddComponent<CanvasGroup>();
                system.Items[type].AddComponent<StatsUpdateEffectItem>().StatType = type;
                system.ToPos[type] = new GameObject("Counter" + type).transform;
            }
        }
        Scenes.Wire();
        go.SetActive(true);
    }

    [Fact]
    public void BuyingAWeaponAndItsUpgradesPaysFromTheRightCurrenciesAndShowsEachChange()
    {
        Player p = Start();
        Reward(p, 3000, 10, 0);
        p.PurchasePremiumCurrency(0);
        p.VisualChangePremiumCurrency();
        Assert.Equal((3100, 10, 100), (p.SoftCurrency, p.HardCurrency, p.PremiumCurrency));

        // In the armory: weapon 1 costs 15, the 10 hard currency held and the rest in premium
        // (WeaponPurchase). Paid at once, shown when the icons land.
        AddSceneObjects(true);
        shown.Clear();
        p.UnlockWeaponAnimated(1, 10, 5, Vector3.zero);
        Assert.Equal((0, 95), (p.HardCurrency, p.PremiumCurrency));
        Assert.Equal((1, 2, 2), (p.CheckWeapon(1), p.TotalWeaponsUnlocked, p.FindNextNeapon()));
        Assert.Empty(shown);
        Engine.Run(0.6f);
        Assert.Equal(new[] { "HC -10", "PC -5" }, shown);

        // Five damage steps, then the level-up: 115 + 100 XP reach level 1 (200).
        shown.Clear();
        int[] cost = ProgressionBalance.Instance.WeaponUpgradeCost[0].IntStat;
        for (int level = 0; level < 5; level++)
        {
            p.UnlockWeaponUpgradeAnimated(0, 0, cost[level], Vector3.zero);
            Engine.Run(0.6f);
        }
        Assert.Equal((5, false, 0), (p.CheckWeaponUpgrade(0, 0), p.CheckWeaponLevel(0), p.CurLevel));
        p.UnlockWeaponLevelAnimated(0, cost[5], Vector3.zero);
        Assert.Equal((true, 215f, 1, 3100 - 2150), (p.CheckWeaponLevel(0), p.CurXP, p.CurLevel, p.SoftCurrency));
        Engine.Run(0.6f);
        Assert.Equal(new[] { "SC -100", "level +0", "SC -150", "level +0", "SC -200", "level +0", "SC -300", "level +0",
            "SC -400", "level +0", "SC -1000", "level +1" }, shown);
        Assert.Empty(Engine.Exceptions);
    }

    // Mission 1 of area 0 ends with 30 in kill rewards; a win adds MissionSCGain[0] 50 and MissionXPGain[0] 25.
    [Theory]
    [InlineData(true, 80, 25f, 1)]
    [InlineData(false, 30, 0f, 0)]
    public void TheEndOfAMissionCreditsTheRoundAndSavesIt(bool won, int roundSC, float roundXP, int wins)
    {
        Player p = Start();
        AddSceneObjects(false);
        p.LastAreaId = 0;
        p.AddScore(30);
        if (won) GameManager.Instance.CompleteLevel(); else GameManager.Instance.FailLevel();
        Assert.Equal(new[] { "SC " + roundSC, "level +0" }, shown);

        p.Load();
        Assert.Equal((roundSC, roundXP), (p.RoundSoftCurrency, p.RoundXP));
        Assert.Equal((100 + roundSC, roundXP), (p.SoftCurrency, p.CurXP));
        Assert.Equal((1, 1, 1), (p.Day, p.TotalMissionsPlayed, PlayerPrefs.GetInt("totalMissionsPlayed")));
        Assert.Equal((wins, wins), (p.AreaLevels[0], p.NextCrateMissionCount));
    }

    [Fact]
    public void WinningBackAnAttackedAreaPaysTheOldAreaAndDefenceRewardsAndLiftsTheAttack()
    {
        Player p = Start();
        AddSceneObjects(false);
        p.IncreaseAreaProgress();
        p.LastAreaId = p.AttackLocation();
        Assert.Equal(0, p.LastAreaId);

        GameManager.Instance.CompleteLevel();
        Assert.Equal((50 + 250, 10f + 60f), (p.RoundSoftCurrency, p.RoundXP));
        Assert.Equal((-1, 1), (p.LocationUnderAttack, p.AreaLevels[0]));
    }

    [Fact]
    public void ASavedStateComesBackOnLoadAndAtTheNextStartAndAnUnsavedChangeIsDroppedByLoadButKeptByAQuit()
    {
        Player p = Start();
        Reward(p, 500, 30, 250);
        p.UnlockWeaponAnimated(1, 15, 0, Vector3.zero);
        p.UnlockWeaponUpgradeAnimated(1, 2, 150, Vector3.zero);
        p.EquipWeapon(1, 1);
        p.IncreaseAreaProgress();
        p.AttackLocation();
        p.CrateRewardList.RemoveAt(0);
        p.TutorialProgress[(int)TutorialSystem.TutorialType.WeaponUpgrade] = 3;
        p.TutorialTabState = 2;
        p.Notifications[1] = 1;
        p.FreeCrateTime = new DateTime(2030, 1, 2, 3, 4, 5);
        p.IsPayer = true;
        p.Save();
        string saved = State(p);

        p.EquipWeapon(0, 1);
        p.IsPayer = false;
        p.Load();
        Assert.Equal(saved, State(p));

        // A quit saves what changed since (a tutorial finished with its Continue button).
        p.TutorialProgress[(int)TutorialSystem.TutorialType.Challenges] = 2;
        saved = State(p);
        Application.Quit();
        Engine.Reset(DataPath);
        Assert.Equal(saved, State(p = Start()));

        // While a mission is played (its enemy manager set, not ended) a quit keeps nothing of it.
        p.EnemyManager2D = new GameObject("Game").AddComponent<EnemyManager2D>();
        p.IsPayer = !p.IsPayer;
        Application.Quit();
        Engine.Reset(DataPath);
        Assert.Equal(saved, State(Start()));
    }

    static string State(Player p)
    {
        return string.Join(" ", p.SoftCurrency, p.HardCurrency, p.PremiumCurrency, p.CurXP, p.CurLevel, p.CheckWeapon(1),
            p.CheckWeaponUpgrade(1, 2), p.CheckWeaponLevel(1), p.Weapon0Id, p.Weapon1Id, p.ReachedAreaId, p.LocationUnderAttack,
            p.LocationUnderAttackTime, string.Join(",", p.CrateRewardList), string.Join(",", p.TutorialProgress), p.TutorialTabState,
            string.Join(",", p.Notifications), p.FreeCrateTime, p.IsPayer, p.InstallDate, p.Day);
    }

    [Fact]
    public void TheLevelCountsTheXPThresholdsReachedAndStaysBelowTheCappedArea()
    {
        Player p = Start();
        Reward(p, 0, 0, 199);
        Assert.Equal((0, 200f, 0f), (p.CurLevel, p.GetNextXPRequirement(0), p.GetNextXPRequirement(-1)));
        Reward(p, 0, 0, 1);
        Assert.Equal((1, 440f, 200f), (p.CurLevel, p.GetNextXPRequirement(0), p.GetNextXPRequirement(-1)));
        Assert.Equal(new[] { "level +0", "level +1" }, shown);

        // Areas from 3 on are not out yet: the level stops at 2, the XP goes on (the "XP capped" checks).
        p.CappedAreaId = 3;
        Reward(p, 0, 0, 5000);
        Assert.Equal((2, 5200f), (p.CurLevel, p.CurXP));
        Assert.True(p.CurXP >= p.GetNextXPRequirement(0));
    }
}
