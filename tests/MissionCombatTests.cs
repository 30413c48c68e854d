/*
 * Drives a whole mission through the program's command host and checks its combat. ToMission
 * relaunches as a returning player, runs a test's data changes, seeds the random generator and
 * presses into area 0. The helpers then find a hittable enemy, drag the crosshair onto its head,
 * pull the trigger, and read the ammo texts and fire selector off the HUD. Every test ends by
 * asserting that the engine recorded no exception.
 */
using System;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The mission's combat: entering it, aiming, shooting, reloading, switching weapon and fire mode, the
// iron sight, and the enemies walking in. A returning player who has done the tutorials, with the
// pistol (weapon 0) and the submachine gun (weapon 1) equipped, plays area 0.
public class MissionCombatTests : EngineTest
{
    static void ToMission(string dataPath, int areaLevel = 1, Action data = null)
    {
        Play.ToMenu(dataPath, returning: true);
        TutorialSystem.Instance.SkipAllTutorials();
        // Puts weapon 1 in slot 1 alongside the pistol of slot 0, which is the one in hand when
        // the round starts.
        Player.Instance.EquipWeapon(1, 1);
        Player.Instance.AreaLevels[0] = areaLevel;
        // Runs after the player is set up and before the mission loads, so a test's edits to the
        // libraries or the player take effect in the round.
        if (data != null) data();
        // A fixed seed makes the random draws repeat from run to run, so each test sees the same
        // round.
        UnityEngine.Random.InitState(7);
        Program.Execute("press MissionButton.ToggleSelect");
        Program.Execute("press MissionContent.OnPlayBtn");
        // Two seconds let the scene load and the round start before the test acts.
        Program.Execute("wait 2");
    }

    static Enemy2D WaitForEnemy()
    {
        // At most 40 polls half a second apart, twenty seconds of game time; null if no enemy
        // became hittable by then.
        for (int i = 0; i < 40; i++)
        {
            Enemy2D e = Object.FindObjectsOfType<Enemy2D>().FirstOrDefault(x => x.CanBeHitChecked);
            if (e != null) return e;
            Program.Execute("wait 0.5");
        }
        return null;
    }

    // Drags the crosshair onto the enemy's head (the top of its sprite).
    static void AimAtHead(Enemy2D e)
    {
        // The second pass re-reads the sprite bounds and the crosshair, correcting for the enemy
        // walking on and the view scrolling during the first drag.
        for (int i = 0; i < 2; i++)
        {
            Bounds b = e.SpriteRenderer.bounds;
            // The target sits at 90% of the sprite's height above its bottom edge; subtracting the
            // crosshair gives the world offset still to cover.
            Vector2 offset = new Vector2(b.center.x, b.min.y + b.size.y * 0.9f) - Aim();
            // Pixels per world unit of crosshair travel, as the drag test measures: 174 pixels
            // move the open aim 2 units, and 140 move the sighted aim 1 unit.
            float pixels = Player.Instance.CurWeapon.IsIronSighted1 ? 140f : 87f;
            // Invariant formatting keeps the decimal point a dot, so the command reads the same in
            // every culture.
            Program.Execute(FormattableString.Invariant($"drag {offset.x * pixels} {offset.y * pixels}"));
            Program.Execute("wait 0.1");
        }
    }

    static Vector2 Aim()
    {
        return PlayerController.Instance.Crosshair.transform.position;
    }

    static void Fire(float wait = 0.5f)
    {
        // A press of pull then release is one trigger pull; the wait lets the shot finish before
        // the caller reads the HUD.
        Program.Execute("press PlayerController.PullTrigger");
        Program.Execute("press PlayerController.ReleaseTrigger");
        Program.Execute(FormattableString.Invariant($"wait {wait}"));
    }

    static WeaponLoader Hud()
    {
        return Object.FindObjectOfType<WeaponLoader>();
    }

    // Which fire modes the selector shows (dots) and which one is current: "F.S/S" = full and single, single on.
    static string Selector()
    {
        FireSelector s = Hud().FireSelector;
        // Position i stands for full, burst and single in that order, and an inactive dot prints
        // '.', so "..S/S" is a weapon offering single fire only.
        string modes = "FBS", dots = "", cur = "";
        for (int i = 0; i < 3; i++)
        {
            dots += s.Dots[i].gameObject.activeSelf ? modes[i] : '.';
            if (s.Images[i].activeSelf) cur += modes[i];
        }
        return dots + "/" + cur;
    }

    [Fact]
    public void EnteringAStormyMissionShowsItsLightRainAndNightDustWithBothWeaponsLoadedAndTheRoundStarted()
    {
        // Area level 2 gives scene variant 2, whose rain, light and night dust the asserts below
        // check.
        ToMission(DataPath, areaLevel: 2);

        Assert.Equal(2, Player.Instance.LastSceneVariant);
        AreaSceneLoader area = Object.FindObjectOfType<AreaSceneLoader>();
        Assert.Equal(LocationLibrary.Instance.CurrentLocation.LightColor[3], area.DirectionalLight.color);
        Assert.True(area.RainParticles.activeSelf);
        Assert.True(Object.FindObjectOfType<FullScreenDustInGame>().NightParticles.activeSelf);
        Assert.True(Player.Instance.Weapon0.gameObject.activeSelf);
        Assert.False(Player.Instance.Weapon1.gameObject.activeSelf);
        // Each text is the magazine, then the reserve: the pistol holds 15 and 75, the submachine
        // gun 30 and 150, both full.
        Assert.Equal("15 - 75", Hud().AmmoText0.text);
        Assert.Equal("30 - 150", Hud().AmmoText1.text);
        Assert.Equal("..S/S", Selector());
        Assert.True(GameManager.Instance.IsGameInProgress);
        Assert.True(EnemyManager.Enemies2DPlanned > 0);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ADragAimsAndScrollsTheViewAndTheIronSightHidesTheCrosshairAndSlowsTheAim()
    {
        ToMission(DataPath);
        Transform camera = PlayerController.Instance.MainCamera.transform;
        Vector2 from = Aim();
        // A drag of 174 pixels right and 87 down moves the aim by (2, -1), which is 87 pixels a
        // unit, and the camera scrolls the same way.
        Program.Execute("drag 174 -87");
        Program.Execute("wait 0.2");
        Assert.Equal(2f, Aim().x - from.x, 1);
        Assert.Equal(-1f, Aim().y - from.y, 1);
        Assert.True(camera.localPosition.x > 0f && camera.localPosition.y < 0f);

        // With the sight on, the crosshair fades out and 140 pixels move the aim one unit, so a
        // drag of -140 gives -1.
        Program.Execute("press PlayerController.ToggleIronSight");
        Program.Execute("wait 0.5");
        Assert.Equal(0f, PlayerController.Instance.Crosshair.Visibility);
        from = Aim();
        Program.Execute("drag -140 0");
        Program.Execute("wait 0.2");
        Assert.Equal(-1f, Aim().x - from.x, 1);

        // A screen that reports no dpi aims as one of 96 dpi.
        ToMission(DataPath, data: () => Screen.s_Dpi = 0f);
        from = Aim();
        Program.Execute("drag 29 0");
        Program.Execute("wait 0.2");
        // The expected move is 29/87 of a unit times 326/96, about 1.13 units, with no vertical
        // move.
        Assert.Equal(29 / 87f * 326 / 96f, Aim().x - from.x, 1);
        Assert.Equal(0f, Aim().y - from.y, 1);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SightedHeadshotsKillAnEnemyShowingCritsAndTheHeadshotAndPayTwiceItsLibraryReward()
    {
        ToMission(DataPath, data: () =>
        {
            // Every enemy rewards 50 and weapon 0 always crits, so each hit must show a crit
            // notice and the kill must pay 100.
            foreach (EnemyLibraryEnemyStats stats in EnemyLibrary.Instance.Stats) stats.Reward = 50;
            WeaponLibrary.Instance[0].BaseCritChance = 1f;
        });
        Enemy2D enemy = WaitForEnemy();
        Program.Execute("press PlayerController.ToggleIronSight");
        int shots = 0;
        // Bounded at ten shots; each pass re-aims because the enemy keeps moving.
        while (enemy.CanBeHitChecked && shots < 10)
        {
            AimAtHead(enemy);
            Fire(0.3f);
            shots++;
            Assert.Contains(Object.FindObjectsOfType<CriticalHitNotificationItem>(), c => c.gameObject.activeSelf);
        }
        // Each shot took one round from the pistol's magazine of 15 and none from the reserve.
        Assert.Equal((15 - shots) + " - 75", Hud().AmmoText0.text);
        Assert.Contains(Object.FindObjectsOfType<ScoreNotificationItem>(), n => n.Message.text == "Headshot");
        // 100 is twice the reward of 50 set above.
        Assert.Equal(100, Player.Instance.RoundSoftCurrency);
        Program.Execute("wait 1");
        Assert.Equal(1, EnemyManager.Enemies2DDied);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void EachHitZoneOfTheMaskScalesTheShotByItsMultipliersFromTheEnemyLibrary()
    {
        ToMission(DataPath);
        Enemy2D enemy = Object.FindObjectOfType<Enemy2D>();
        Projectile shot = new Projectile(Player.Instance.CurWeapon, false, 1f, 2f, Vector3.zero);
        var zones = new (Color colour, float min, float max)[]
        {
            (Color.red, 2f, 2f), (Color.magenta, 0.6f, 1f), (new Color(1f, 1f, 0f), 1f, 1.4f), (Color.cyan, 0.8f, 1f),
            (Color.white, 1f, 1f), (Color.green, 0.7f, 0.9f), (Color.blue, 0.6f, 0.8f), (Color.gray, 0f, 0f),
        };
        foreach (var zone in zones)
        {
            // The value returned for each colour must lie in that zone's range, with 1e-4 of slack
            // for float rounding; red always gives 2 and gray 0.
            Assert.InRange(enemy.TakeDamage(zone.colour, enemy.transform.position, shot), zone.min - 1e-4f, zone.max + 1e-4f);
        }
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ReloadByKeyByTwoPullsOnAnEmptyMagazineAndInTheBackgroundForALeveledWeaponPutAway()
    {
        ToMission(DataPath, data: () => Player.Instance.UnlockWeaponLevelAnimated(1, 0, Vector3.zero));
        Fire();
        Assert.Equal("14 - 75", Hud().AmmoText0.text);
        // Key R reloads the one spent round, so the magazine is back at 15 and the reserve drops
        // from 75 to 74.
        Program.Execute("key R");
        Program.Execute("wait 3");
        Assert.Equal("15 - 74", Hud().AmmoText0.text);

        for (int i = 0; i < 15; i++) Fire(0.3f);
        Assert.Equal("0 - 74", Hud().AmmoText0.text);
        Fire(0.1f); // two pulls on the empty magazine start the reload
        // The three-second wait covers the reload: 15 rounds move from the reserve, which falls
        // from 74 to 59.
        Fire(3f);
        Assert.Equal("15 - 59", Hud().AmmoText0.text);

        Program.Execute("press PlayerController.SwapWeapons");
        Program.Execute("wait 2");
        string full = Hud().AmmoText1.text;
        // One shot, then a swap back, so weapon 1 is put away with a round missing.
        Fire(0.3f);
        Program.Execute("press PlayerController.SwapWeapons");
        Program.Execute("wait 1");
        Assert.NotEqual(full, Hud().AmmoText1.text);
        // Three seconds with weapon 0 in hand reload weapon 1 in the background; its reserve has
        // paid for the round, so only the magazine part before " - " is compared.
        Program.Execute("wait 3");
        Assert.Same(Player.Instance.Weapon0, Player.Instance.CurWeapon);
        Assert.StartsWith(full.Split(' ')[0] + " - ", Hud().AmmoText1.text);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SwitchingWeaponAndFireModeShowsTheModesOfTheWeaponInHandOnTheSelector()
    {
        // The machine pistol (weapon 6) in the first slot: burst and single, a pull fires a burst of three.
        ToMission(DataPath, data: () => Player.Instance.EquipWeapon(6, 0));
        Assert.Equal(".BS/B", Selector());
        int loaded = int.Parse(Hud().AmmoText0.text.Split(' ')[0]);
        Fire(1f);
        // One pull in burst mode spends three rounds.
        Assert.Equal(loaded - 3, int.Parse(Hud().AmmoText0.text.Split(' ')[0]));

        Program.Execute("press PlayerController.SwapWeapons");
        Program.Execute("wait 2");
        Assert.Same(Player.Instance.Weapon1, Player.Instance.CurWeapon);
        Assert.False(Player.Instance.Weapon0.gameObject.activeSelf);
        Assert.Equal("F.S/F", Selector());
        // Holding the trigger half a second in full auto fires several rounds; fullAuto counts
        // them from the magazine of 30.
        Program.Execute("press PlayerController.PullTrigger");
        Program.Execute("wait 0.5");
        Program.Execute("press PlayerController.ReleaseTrigger");
        Program.Execute("wait 0.2");
        int fullAuto = 30 - int.Parse(Hud().AmmoText1.text.Split(' ')[0]);

        Program.Execute("press PlayerController.SwitchFireMode");
        Assert.Equal("F.S/S", Selector());
        // Holding just as long in single fire spends one round, so the magazine shows 29 -
        // fullAuto and the reserve of 150 is untouched.
        Program.Execute("press PlayerController.PullTrigger");
        Program.Execute("wait 0.5");
        Program.Execute("press PlayerController.ReleaseTrigger");
        Assert.True(fullAuto > 4);
        Assert.Equal((29 - fullAuto) + " - 150", Hud().AmmoText1.text);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void EnemiesOfTheAreasTableSpawnWalkDownAndBreakThroughForDamage()
    {
        ToMission(DataPath);
        // An enemy's name up to '(' is its id, and every id must be listed in area 0's spawn
        // table.
        Assert.All(Object.FindObjectsOfType<Enemy2D>(), e => Assert.Contains(int.Parse(e.name.Split('(')[0]), EnemyLibrary.Instance.Spawns[0].EnemyId));
        Enemy2D enemy = WaitForEnemy();
        float y = enemy.transform.position.y;
        Program.Execute("wait 1");
        // A falling y shows the enemy walking down the screen.
        Assert.True(enemy.transform.position.y < y);
        Assert.True(Object.FindObjectOfType<EnemySpawnProgress>().Bar.rectTransform.anchorMax.x > 0.01f);

        // Waits up to 30 seconds, firing nothing, until an enemy is counted as died, here by
        // breaking through.
        for (int i = 0; i < 60 && EnemyManager.Enemies2DDied == 0; i++) Program.Execute("wait 0.5");
        Assert.Equal(1, EnemyManager.Enemies2DDied);
        // The break-through cost life but left the player alive, between 1 and 99.
        Assert.InRange(int.Parse(Player.Instance.LifeString), 1, 99);
        Assert.EndsWith(" " + Player.Instance.LifeString, Object.FindObjectOfType<StatsBar>().LifeLabel.text);
        Assert.Empty(Engine.Exceptions);
    }
}
