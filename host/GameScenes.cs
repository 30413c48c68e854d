// A mission: the "Area2D" scene (the area, its effects and enemies), then "Game" added on top (the
// player's weapons, aim and HUD, the mission's screens).
using StandIn;
using UnityEngine;
using UnityEngine.UI;

public static partial class Program
{
    /// <summary>
    /// Creates each component and fills its fields right away, then calls Scenes.Wire and Finish
    /// only after every object below exists.
    /// </summary>
    static void BuildArea2D()
    {
        AreaSceneLoader loader = Add<AreaSceneLoader>("AreaSceneLoader");
        // Only the length of four is set here; the slots of a new array start null and nothing in
        // this method fills them.
        loader.PostProcessingProfile = new UnityEngine.PostProcessing.PostProcessingProfile[4];
        loader.Background = Add<MeshRenderer>("Background", loader);
        loader.RainParticles = Add<Transform>("RainParticles", loader).gameObject;
        // Switched off as soon as it is made, like the defense container and both dust objects
        // below.
        loader.RainParticles.SetActive(false);

        EffectsSystem effects = Add<EffectsSystem>("EffectsSystem");
        effects.BloodParticles = Many<ParticleSystem>("BloodParticles", effects, 2);
        effects.GroundParticles = Many<ParticleSystem>("GroundParticles", effects, 4);
        // The last argument of Blank and Many is a count: here four blood, four bullet-hole and
        // two explosion entries.
        effects.BloodSprites = Blank<Sprite>("Blood", 4);
        effects.BulletHoleSprites = Blank<Sprite>("BulletHole", 4);
        effects.ExplosionSprites = Blank<Sprite>("Explosion", 2);
        effects.GoreLayer = Add<MeshRenderer>("GoreLayer", effects);
        effects.DamageLayer = Add<MeshRenderer>("DamageLayer", effects);
        // No reference to this pool is kept, and nothing here sets its fields.
        Add<PathologicalGames.SpawnPool>("Particles");

        // The enemies walk inside the area's four corners, which the loader places.
        EnemyManager2D enemies = Add<EnemyManager2D>("EnemyManager2D");
        // The chained assignment stores one array in both fields, so the loader and the enemy
        // manager share the same four corner transforms.
        loader.Corners = enemies.ActiveAreaCorners = Many<Transform>("Corner", enemies, 4);
        // Sized from EnemyLibrary.Instance, which must exist before this runs; three stat entries
        // would give three slots.
        enemies.EnemyPrefabs = new Enemy[EnemyLibrary.Instance.Stats.Length];
        // Slot i loads the resource Enemies/i, so three slots load Enemies/0 to Enemies/2. A
        // missing resource makes Resources.Load return null and leaves that slot null.
        for (int i = 0; i < enemies.EnemyPrefabs.Length; i++) enemies.EnemyPrefabs[i] = Resources.Load<Enemy2D>("Enemies/" + i);
        Add<EnemyAmbiance>("EnemyAmbiance");
        BulletImpactSoundSystem impacts = Add<BulletImpactSoundSystem>("BulletImpactSoundSystem");
        impacts.GroundImpactSounds = Blank<AudioClip>("Ground", 3);
        impacts.BodyImpactSounds = Blank<AudioClip>("Body", 3);
        impacts.ArmorImpactSounds = Blank<AudioClip>("Armor", 3);
        DefenseMissionEffects defense = Add<DefenseMissionEffects>("DefenseMissionEffects");
        defense.Container = Add<Transform>("Container", defense).gameObject;
        defense.Container.SetActive(false);
        FullScreenDustInGame dust = Add<FullScreenDustInGame>("FullScreenDustInGame");
        dust.DayParticles = Add<Transform>("DayParticles", dust).gameObject;
        dust.NightParticles = Add<Transform>("NightParticles", dust).gameObject;
        dust.DayParticles.SetActive(false);
        dust.NightParticles.SetActive(false);
        Scenes.Wire();
        Finish();
    }

    /// <summary>
    /// Builds the canvas and its screens first, then the HUD, weapon, player, rendering and pooled
    /// notification systems. Hidden is called only after Scenes.Wire, and Finish runs last.
    /// </summary>
    static void BuildGame()
    {
        Canvas ui = UI("Canvas");
        UISystem system = Add<UISystem>("UISystem", ui);
        system.FadeToBlackSprites = Blank<Sprite>("Loading", 3);
        // Panels receives the screen types in this order, so Game is at index 0, Settings at 1,
        // Debriefing at 2 and Pause at 3. The casts below rely on these positions.
        system.Screens = Panels<UIScreen>(Add<RectTransform>("Screens", ui, typeof(SafeAreaCorrection)), typeof(GameScreen), typeof(SettingsScreen), typeof(DebriefingScreen), typeof(PauseScreen));
        GameScreen game = (GameScreen)system.Screens[0];
        // The cast succeeds only if (int)UIState.MissionCompleted equals 2, the Debriefing
        // screen's place in the list; any other value fails on the cast or the index.
        DebriefingScreen debriefing = (DebriefingScreen)system.Screens[(int)UIState.MissionCompleted];
        debriefing.WeaponSprites = Blank<Sprite>("Weapon", 20);
        debriefing.ProgressBar = Add<ProgressBarContinuous>("ProgressBar", debriefing, typeof(CanvasGroup));
        Own(debriefing, nameof(debriefing.NextLevelBar), nameof(debriefing.WeaponUpgradeBar), nameof(debriefing.WatchAdBtn), nameof(debriefing.WaitingForAdRewardWindow));
        // Reads WaitingForAdRewardWindow after the call above names it, so these two calls must
        // keep this order. The stats bar's two Own calls below depend on each other in the same
        // way.
        Own(debriefing.WaitingForAdRewardWindow, nameof(WaitingForAdReward.WaitingWindow), nameof(WaitingForAdReward.ErrorWindow));
        // The game's settings have no cloud save (its buttons are hidden below).
        SettingsScreen settings = (SettingsScreen)system.Screens[1];
        Scenes.LeaveEmpty(settings, nameof(settings.CloudSaveUI));
        game.StatsBar = Add<StatsBar>("StatsBar", game);
        Own(game.StatsBar, nameof(StatsBar.LevelBar), nameof(StatsBar.HealthMoraleMoneyInfo));
        Own(game.StatsBar.HealthMoraleMoneyInfo, nameof(HealthMoraleMoneyInfo.LevelBar));
        game.StatsBar.GameScreen = true;

        // The HUD: the aim pad and the buttons the tutorials point at.
        MyTouchPad pad = Add<MyTouchPad>("TouchPad", game, typeof(Image));
        ((RectTransform)pad.transform).sizeDelta = new Vector2(1920f, 1080f);
        RectTransform buttons = Add<RectTransform>("ButtonLayout", game);
        RectTransform shoot = Add<RectTransform>("ShootBtn", buttons);
        Add<RectTransform>("AimBtn", buttons);
        game.SuicideBtn = Add<CanvasGroup>("SuicideBtn", buttons);

        WeaponLoader weapons = Add<WeaponLoader>("WeaponLoader");
        weapons.WeaponSprites = Blank<Sprite>("Weapon", 20);
        weapons.ShootButtonShootGroup = Add<CanvasGroup>("ShootGroup", shoot);
        weapons.ShootButtonReloadGroup = Add<CanvasGroup>("ReloadGroup", shoot);
        weapons.WeaponSwitchButton = Add<RectTransform>("SwapBtn", buttons).gameObject;
        weapons.FireSelector = Add<FireSelector>("FireSelector", buttons);
        weapons.FireSelector.Dots = Many<Image>("Dot", weapons.FireSelector, 3);
        // The Dot entries stay Image components, while ConvertAll keeps only the GameObject of
        // each of the three Mode images.
        weapons.FireSelector.Images = System.Array.ConvertAll(Many<Image>("Mode", weapons.FireSelector, 3), i => i.gameObject);
        weapons.CharacterController = Add<Animator>("Character", weapons);
        weapons.CharacterContainer = weapons.CharacterController.transform;

        PlayerController player = Add<PlayerController>("PlayerController");
        // This is the same layout object that holds the shoot, aim, swap and suicide buttons and
        // the fire selector.
        player.ButtonLayout = buttons;
        player.MainCamera = Add<Camera>("MainCamera", player);
        // An orthographic size is half the view's height, so the main camera shows 7.68 world
        // units from top to bottom.
        player.MainCamera.orthographicSize = 3.84f;
        player.AimingOrigin = Add<Transform>("AimingOrigin", player);
        player.Crosshair = Add<Crosshair>("Crosshair", player.AimingOrigin, typeof(MeshRenderer), typeof(Animation));
        // The weapon camera draws the weapon's layers; the game screen's screenshot toggle switches them.
        game.WeaponLayerForScreenshot = Add<Camera>("WeaponCamera", player, typeof(UnityEngine.PostProcessing.PostProcessingBehaviour));
        game.WeaponLayerForScreenshot.cullingMask = LayerMask.GetMask("Player", "MuzzleFlash");
        // The player and the game screen point at one camera: the player through its transform,
        // the game screen through the component.
        player.WeaponCamera = game.WeaponLayerForScreenshot.transform;

        BackgroundRendering background = Add<BackgroundRendering>("BackgroundCamera", null, typeof(Camera));
        background.UICanvas = background.UICanvas2 = ui;
        background.Quad = Add<MeshRenderer>("Quad", background).transform;
        background.FinalQuad = Add<MeshRenderer>("FinalQuad", background).transform;
        WeaponRendering weaponRendering = Add<WeaponRendering>("WeaponRendering");
        weaponRendering.Quad = Add<MeshRenderer>("Quad", weaponRendering).transform;

        ScoreNotificationSystem score = Add<ScoreNotificationSystem>("ScoreNotificationSystem", ui);
        // A missing resource makes Resources.Load return null and the .transform read throw, which
        // stops the build; the same holds for the other Pools loads below.
        score.itemPrefab = Resources.Load<ScoreNotificationItem>("Pools/ScoreNotificationItem").transform;
        CriticalHitNotificationSystem crit = Add<CriticalHitNotificationSystem>("CriticalHitNotificationSystem");
        crit.itemPrefab = Resources.Load<CriticalHitNotificationItem>("Pools/CriticalHitNotificationItem").transform;
        ShootingEffectsSystem shooting = Add<ShootingEffectsSystem>("ShootingEffectsSystem");
        shooting.Cartridges = new[] { Resources.Load<Shell>("Pools/Shell").transform };
        shooting.CartridgeSounds = Many<RandomSound>("CartridgeSound", shooting, 1, typeof(AudioSource));
        Add<PathologicalGames.SpawnPool>("ScoreNotification", ui);
        Add<PathologicalGames.SpawnPool>("CriticalHitNotification");
        Add<PathologicalGames.SpawnPool>("ShootingEffects");
        Add<EnemySpawnProgress>("EnemySpawnProgress", game);

        Tutorial(ui, true);
        Scenes.Wire();
        // These reads of the settings screen's fields come after Scenes.Wire, so they see whatever
        // the wiring left there.
        Hidden(settings.CloudSaveLoginBtn);
        Hidden(settings.CloudSaveLogoutBtn);
        Finish();
    }
}
