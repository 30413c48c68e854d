// The "Menu" scene: UISystem with its five screens, the base screen's tabs, the windows, and the
// menu's singletons; and the crate scenes added to it.
using System;
using System.Linq;
using DG.Tweening;
using StandIn;
using UnityEngine;
using UnityEngine.UI;

public static partial class Program
{
    static void BuildMenu()
    {
        Add<Purchaser>("Purchaser");
        Add<LocalNotifications>("LocalNotifications");
        Add<BalanceLoader>("BalanceLoader");

        Canvas ui = UI("Canvas");
        UISystem system = Add<UISystem>("UISystem", ui);
        system.FadeToBlackSprites = Blank<Sprite>("Loading", 3);
        system.StartingScreen = 1;
        system.IsMenu = true;
        system.Screens = Panels<UIScreen>(Add<RectTransform>("Screens", ui, typeof(SafeAreaCorrection)), typeof(SplashScreen), typeof(BaseScreen), typeof(SettingsScreen), typeof(FreeCrateScreen), typeof(CrateUnlockScreen));
        SplashScreen splash = (SplashScreen)system.Screens[0];
        BaseScreen baseScreen = (BaseScreen)system.Screens[1];
        SettingsScreen settings = (SettingsScreen)system.Screens[2];
        FreeCrateScreen freeCrate = (FreeCrateScreen)system.Screens[3];
        CrateUnlockScreen crateUnlock = (CrateUnlockScreen)system.Screens[4];
        splash.FirstTimeConfirmation = Hidden(Add<CanvasGroup>("FirstTimeConfirmation", splash));
        // Opened from the menu, the settings screen has no player to set.
        Scenes.LeaveEmpty(settings, nameof(settings.PlayerController));

        // The tabs in the order of BaseScreenTabs, with their buttons and icons.
        baseScreen.Tabs = Panels<UIScreenContent>(baseScreen, typeof(MissionContent), typeof(ArmoryContent), typeof(ChallengesContent), typeof(ShopContent), typeof(SettingsContent));
        MissionContent mission = (MissionContent)baseScreen.Tabs[0];
        ArmoryContent armory = (ArmoryContent)baseScreen.Tabs[1];
        ChallengesContent challenges = (ChallengesContent)baseScreen.Tabs[2];
        ShopContent shop = (ShopContent)baseScreen.Tabs[3];
        string[] tabs = Enum.GetNames(typeof(BaseScreenTabs));
        baseScreen.TabButtons = new Button[tabs.Length];
        baseScreen.TabImagesTransform = new RectTransform[tabs.Length];
        RectTransform tabBar = Add<RectTransform>("TabBar", baseScreen);
        for (int i = 0; i < tabs.Length; i++)
        {
            baseScreen.TabButtons[i] = Add<Button>(tabs[i] + "TabBtn", tabBar, typeof(Image));
            baseScreen.TabImagesTransform[i] = Add<Image>("Icon", baseScreen.TabButtons[i]).rectTransform;
        }

        // The map: one button for each area (its area id is its sibling index) and the last for the
        // extraction point (MissionButtons[MaxAreaId + 1]), the legend, the windows.
        mission.MissionButtons = Many<MissionButton>("MissionButton", Add<RectTransform>("Areas", mission), 41);
        mission.LocationPortraits = Blank<Sprite>("Location", 40);
        mission.LegendGroup = Add<RectTransform>("LegendGroup", mission, typeof(CanvasGroup));
        mission.AreaGroup = Add<RectTransform>("AreaGroup", mission, typeof(RectMask2D));
        Own(mission, nameof(mission.DefenseFailed), nameof(mission.ProgressionWindow), nameof(mission.NewLocationInfo),
            nameof(mission.LegendMissionGoalProgressBar), nameof(mission.LootCrateProgressBar));
        mission.ProgressionWindow.LocationImages = Blank<Sprite>("Location", 40);
        mission.ProgressionWindow.CrateImage = Add<RawImage>("ProgressionCrateImage", mission.ProgressionWindow);
        Own(mission.ProgressionWindow, nameof(ProgressionWindow.MissionProgress), nameof(ProgressionWindow.CrateProgress), nameof(ProgressionWindow.XPProgress));
        Own(mission.NewLocationInfo, nameof(NewLocationInfo.Goal0Stat), nameof(NewLocationInfo.Goal1Stat));
        Segments(MissionContent.MissionsToComplete, mission.ProgressionWindow.MissionProgress, mission.LegendMissionGoalProgressBar, mission.NewLocationInfo.Goal0Stat);
        Segments(3, mission.ProgressionWindow.CrateProgress, mission.LootCrateProgressBar);
        mission.NewLocationInfo.PortraitSprites = Blank<Sprite>("Location", 40);
        mission.NewLocationInfo.Goal0StatDots = Array.ConvertAll(Many<RectTransform>("Dot", mission.NewLocationInfo, 10), d => d.gameObject);

        // The armory: the weapon carousel (a model for each weapon, in the library's order), a bar for
        // each stat, and the weapon windows.
        armory.WeaponScroll = Add<ScrollRectSnapping>("WeaponScroll", armory);
        armory.WeaponModel = armory.WeaponScroll.WeaponContainer = Add<RectTransform>("WeaponModel", armory.WeaponScroll);
        Many<DOTweenAnimation>("Weapon", armory.WeaponModel, 20);
        Own(armory, "UpgradeBar0", "UpgradeBar1", "UpgradeBar2", "UpgradeBar3", "UpgradePerk0", "UpgradePerk1", "UpgradePerk2", "UpgradePerk3",
            nameof(armory.WeaponStars2), nameof(armory.WeaponUpgradeWindow), nameof(armory.WeaponPurchase), nameof(armory.WeaponLevelUpInfoWindow));
        Own(armory.WeaponLevelUpInfoWindow, nameof(WeaponLevelUpInfo.WeaponStars));
        Segments(1, armory.WeaponStars2, armory.WeaponLevelUpInfoWindow.WeaponStars);
        Segments(2, armory.UpgradePerk0, armory.UpgradePerk1, armory.UpgradePerk2, armory.UpgradePerk3);
        armory.WeaponUpgradesGroup = Add<RectTransform>("WeaponUpgradesGroup", armory, typeof(CanvasGroup));
        armory.WeaponUpgradeWindow.Portraits = Blank<Sprite>("Upgrade", 4);
        Own(armory.WeaponUpgradeWindow, nameof(WeaponUpgrade.StatBar), nameof(WeaponUpgrade.PerkBar), nameof(WeaponUpgrade.StatBarPerkBar));
        armory.WeaponUpgradeWindow.BuyBtn = Add<Button>("UpgradeBuyBtn", armory.WeaponUpgradeWindow, typeof(CanvasGroup));
        armory.WeaponPurchase.BuyBtn = Add<Button>("PurchaseBuyBtn", armory.WeaponPurchase);
        // The level-up window: a line for each stat and its perk, and the magazine perk's two stars.
        WeaponLevelUp levelUp = armory.WeaponLevelUpWindow = Add<WeaponLevelUp>("WeaponLevelUpWindow", armory);
        levelUp.StatBarText = Many<TMPro.TextMeshProUGUI>("StatBarText", levelUp, 4);
        levelUp.PerkDescriptionLabel = Many<TMPro.TextMeshProUGUI>("PerkDescriptionLabel", levelUp, 4);
        levelUp.MagazineSizePerkStars = Many<Image>("MagazineSizePerkStar", levelUp, 2);

        // The challenges: the four daily rows and one for each general challenge, each row with its bar.
        challenges.DailyChallenges = Many<ChallengeUI>("DailyChallenge", challenges, 4, typeof(CanvasGroup));
        challenges.GeneralChallenges = Many<ChallengeUI>("GeneralChallenge", challenges, ChallengeLibrary.Instance.General.Length, typeof(CanvasGroup));
        foreach (ChallengeUI row in challenges.GetComponentsInChildren<ChallengeUI>(true)) Own(row, nameof(row.ProgressBar));

        // The shop: four soft and three premium currency packs, and the offer.
        shop.SoftCurrencyIAP = Many<IAP>("SoftCurrencyIAP", shop, 4);
        shop.PremiumCurrencyIAP = Many<IAP>("PremiumCurrencyIAP", shop, 3);
        foreach (IAP pack in shop.SoftCurrencyIAP.Concat(shop.PremiumCurrencyIAP)) pack.PortraitSprites = Blank<Sprite>("Pack", 4);
        // The offer (starter pack or limited-time offer) in the shop, its window and its widget on the map.
        shop.SpecialOfferIAP = Add<SOIAP>("SpecialOfferIAP", shop);
        Own(mission, nameof(mission.SpecialOfferWindow), nameof(mission.SpecialOfferWidget));
        shop.SpecialOfferIAP.PortraitSprites = mission.SpecialOfferWindow.PortraitSprites = mission.SpecialOfferWidget.PortraitSprites = Blank<Sprite>("Offer", 2);

        // The crate screens: three crates to pick from, the loot of each type and its lines.
        Own(freeCrate, nameof(freeCrate.Crate), nameof(freeCrate.NotifyMeInstructionsPopup), nameof(freeCrate.WatchAdPopup), nameof(freeCrate.NotifyMePopup));
        freeCrate.LootItems = Many<CrateLootUI>("Loot", freeCrate, 4);
        freeCrate.LineItems = Many<Transform>("Line", freeCrate, 4);
        freeCrate.LootBackgrounds = Many<CanvasGroup>("LootBackground", freeCrate, 4);
        freeCrate.LootBackgroundTransforms = Array.ConvertAll(freeCrate.LootBackgrounds, g => (RectTransform)g.transform);
        freeCrate.BottomTipColors = crateUnlock.BottomTipColors = new[] { Color.white, Color.white };
        freeCrate.DayNightPostProcessingProfiles = crateUnlock.DayNightPostProcessingProfiles = new UnityEngine.PostProcessing.PostProcessingProfile[2];
        Own(crateUnlock, nameof(crateUnlock.WatchAdPopup));
        crateUnlock.Crates = Many<Crate3D>("Crate", crateUnlock, 3);
        crateUnlock.CrateButtons = Array.ConvertAll(Many<Button>("CrateBtn", crateUnlock, 3), b => b.gameObject);
        crateUnlock.LootItems = Many<CrateLootUI>("Loot", crateUnlock, 4);
        crateUnlock.LineItems = Many<Transform>("Line", crateUnlock, 4);

        // A stats bar on each screen that shows one.
        foreach (UIScreen screen in new UIScreen[] { baseScreen, freeCrate, crateUnlock })
        {
            StatsBar bar = Add<StatsBar>("StatsBar", screen);
            screen.GetType().GetField("StatsBar").SetValue(screen, bar);
            Own(bar, nameof(bar.LevelBar));
        }

        // The windows several screens share, above the screens.
        RectTransform windows = Add<RectTransform>("Windows", ui);
        Shared(windows, typeof(ConfirmationWindow), typeof(FAQWindow), typeof(CloudSaveUI), typeof(PurchaseInitiated), typeof(ShopOffline),
            typeof(WaitingForAdReward), typeof(CloudSaveLoading), typeof(HealthMoraleMoneyInfo), typeof(NotEnoughMoney));
        CloudSaveUI cloudSave = windows.GetComponentInChildren<CloudSaveUI>();
        Own(cloudSave, nameof(cloudSave.LoginWindow), nameof(cloudSave.PromptWindow), nameof(cloudSave.ConflictWindow), nameof(cloudSave.ErrorWindow), nameof(cloudSave.LogoutWindow));
        Own(cloudSave.ConflictWindow, nameof(CloudSaveConflict.ConfirmationWindow));
        Own(windows.GetComponentInChildren<HealthMoraleMoneyInfo>(), nameof(HealthMoraleMoneyInfo.LevelBar));

        Tutorial(ui, false);

        StatsUpdateEffectSystem stats = Add<StatsUpdateEffectSystem>("StatsUpdateEffectSystem", ui);
        stats.Items = new GameObject[4];
        for (int i = 0; i < 4; i++) stats.Items[i] = Resources.Load<StatsUpdateEffectItem>("Pools/StatsUpdateItem" + i).gameObject;
        stats.ToPos = Many<RectTransform>("ToPos", stats, 4);
        Add<PathologicalGames.SpawnPool>("StatsUpdateItems", ui);

        Scenes.Wire();
        // The free crate's button shows only when the crate is ready.
        mission.FreeCrateBtn.SetActive(false);
        foreach (Button b in new[] { armory.SelectSlot0Button, armory.SelectSlot1Button, armory.UpgradeButton0, armory.UpgradeButton1, armory.UpgradeButton2, armory.UpgradeButton3, armory.UpgradeBtn })
        {
            With(b, typeof(CanvasGroup));
        }
        Finish();
        // The carousel's scroll tells the armory which weapon it shows.
        armory.WeaponScroll.GetComponent<ScrollRect>().onValueChanged.AddListener(v => armory.OnScrollValueChanged());
    }

    // "CratesDay" and "CratesNight", added to the menu: the crate room's own dust and light (no
    // script looks anything up in them).
    static void BuildCrates()
    {
        Add<FullScreenDust>("FullScreenDust");
        Add<AnimLight>("AnimLight", null, typeof(Light)).Target = Add<Transform>("Lid");
        Scenes.Wire();
    }
}
