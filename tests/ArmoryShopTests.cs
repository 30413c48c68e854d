using System;
using System.Reflection;
using System.Threading;
using StandIn;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// The armory (weapons browsed, bought, equipped, upgraded, levelled up) and the shop (currency packs and the
// special offer through the stand-in store, which answers unpaid; nothing is ever credited).
public class ArmoryShopTests : EngineTest
{
    // Done tutorials (progress at their last step) and every tab shown.
    const string Grown = "tutorialProgress=9,9,9,9,9,9,9,9,9 tutorialTabState=2 ";

    // A returning player whose save holds the given keys (key=value, space-separated), launched to the base
    // screen; knobs set the stand-ins before the menu loads.
    void ToMenu(string saved, Action knobs = null)
    {
        Play.ToMenu(DataPath, returning: true);
        foreach (string pair in saved.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            string[] kv = pair.Split('=');
            if (int.TryParse(kv[1], out int value)) PlayerPrefs.SetInt(kv[0], value);
            else PlayerPrefs.SetString(kv[0], kv[1]);
        }
        PlayerPrefs.Save();
        // A new process: no store initialized yet (the Purchaser keeps it in static fields).
        foreach (string name in new[] { "storeController", "storeExtensionProvider" })
        {
            typeof(Purchaser).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }
        Program.Start(DataPath);
        knobs?.Invoke();
        Program.Execute("wait 1");
    }

    // Plays the area's mission from the map, wins it and goes back to the menu: a new Menu scene.
    static void WinMission(int areaId)
    {
        foreach (string step in new[] { "press MissionButton" + areaId + "/MissionButton.ToggleSelect", "wait 1", "press MissionContent.OnPlayBtn", "wait 2" }) Program.Execute(step);
        Play.WinMission();
        foreach (string step in new[] { "press DebriefingScreen.OnContinueBtn", "wait 3", "press DebriefingScreen.OnContinueBtn", "wait 2" }) Program.Execute(step);
    }

    static T Tab<T>(BaseScreenTabs tab) where T : UIScreenContent
    {
        Program.Execute("press BaseScreen.OnTabBtn " + (int)tab);
        Program.Execute("wait 1");
        return (T)BaseScreen.Instance.Tabs[(int)tab];
    }

    // The armory (J19-J21): the next button browses to weapon 1, bought with all the hard currency and the
    // premium for the rest, equipped to slot 1; weapon 3 (not the next) bought all in premium.
    [Fact]
    public void ArmoryBrowsesBuysTheNextWeaponWithHardCurrencyAnotherWithPremiumAndEquipsIt()
    {
        ToMenu(Grown + "hardCurrency=10 premiumCurrency=60 reachedAreaId=2 areaLevels=10,0 lastAccessedWeapon=0");
        ArmoryContent armory = Tab<ArmoryContent>(BaseScreenTabs.Armory);
        Assert.Equal("Pistol", armory.WeaponName.text);

        Program.Execute("press ArmoryContent.NextWeapon");
        Program.Execute("wait 1");
        Assert.Equal(WeaponLibrary.Instance[1].Name, armory.WeaponName.text);
        Assert.True(armory.BuyHCBtn.gameObject.activeInHierarchy && armory.BuyHCBtn.interactable);
        Program.Execute("press ArmoryContent.BuyWeapon false");
        Program.Execute("press WeaponPurchase.OnBuyBtn");
        Program.Execute("wait 3");
        Assert.Equal((1, 0, 60 - 5), (Player.Instance.CheckWeapon(1), Player.Instance.HardCurrency, Player.Instance.PremiumCurrency));
        Assert.True(armory.EquipBtn.gameObject.activeInHierarchy);
        Program.Execute("press ArmoryContent.ShowEquip");
        Program.Execute("press ArmoryContent.Equip 1");

        foreach (string step in new[] { "press ArmoryContent.NextWeapon", "wait 1", "press ArmoryContent.NextWeapon", "wait 1" }) Program.Execute(step);
        Assert.False(armory.BuyHCBtn.interactable);
        Program.Execute("press ArmoryContent.BuyWeapon true");
        Program.Execute("press WeaponPurchase.OnBuyBtn");
        Program.Execute("wait 3");
        Assert.Equal((1, 55 - 45), (Player.Instance.CheckWeapon(3), Player.Instance.PremiumCurrency));
        Assert.Equal("1,1,0,1", PlayerPrefs.GetString("weapons").Substring(0, 7));
        Assert.Equal(1, PlayerPrefs.GetInt("weapon1Id"));
        Assert.Empty(Engine.Exceptions);
    }

    // The carousel (J19): one weapon below area level 3, all once the level is past 4 with no new Menu scene
    // (a cloud save loaded, say); a drag released while paused (time scale 0) ends, and snaps on when time
    // runs again; a limit set before the carousel's Awake waits for it.
    [Fact]
    public void CarouselFollowsTheAreaLevelAndSnapsOnAfterADragReleasedWhilePaused()
    {
        ToMenu(Grown + "areaLevels=2 lastAccessedWeapon=0");
        ArmoryContent armory = Tab<ArmoryContent>(BaseScreenTabs.Armory);
        Assert.False(armory.NextWeaponButton.interactable);
        Tab<MissionContent>(BaseScreenTabs.Mission);
        Player.Instance.AreaLevels[0] = 5;
        Tab<ArmoryContent>(BaseScreenTabs.Armory);
        Assert.True(armory.NextWeaponButton.interactable);

        ScrollRectSnapping carousel = armory.WeaponScroll;
        Time.timeScale = 0f;
        Program.Execute("wait 0.1");
        carousel.OnBeginDrag(null);
        carousel.ScrollRect.velocity = new Vector2(-1500f, 0f);
        Thread release = new Thread(() => carousel.OnEndDrag(null)) { IsBackground = true };
        release.Start();
        Assert.True(release.Join(TimeSpan.FromSeconds(10)), "the release never ends");
        Time.timeScale = 1f;
        Program.Execute("wait 2");
        Assert.NotEqual("Pistol", armory.WeaponName.text);

        GameObject inactive = new GameObject("Carousel");
        inactive.SetActive(false);
        inactive.AddComponent<ScrollRectSnapping>().ItemCountOverride = 1;
        Assert.Empty(Engine.Exceptions);
    }

    // The armory (J22-J24): the last damage step bought with soft currency fills every stat, the level-up
    // follows, and the mastery window tells of each state.
    [Fact]
    public void ArmoryUpgradesAStatWithSoftCurrencyThenLevelsTheWeaponUpToMastery()
    {
        ToMenu(Grown + "softCurrency=1400 weaponUpgrades=4,5,5,5 lastAccessedWeapon=0");
        ArmoryContent armory = Tab<ArmoryContent>(BaseScreenTabs.Armory);
        Program.Execute("press ArmoryContent.ShowUpgradeWeapon");
        Program.Execute("press ArmoryContent.UpgradeWeapon 0");
        Program.Execute("press WeaponUpgrade.OnBuyBtn");
        Assert.Equal((5, 1400 - 400), (Player.Instance.CheckWeaponUpgrade(0, 0), Player.Instance.SoftCurrency));
        Program.Execute("press ArmoryContent.OnWeaponLevelUpWindow");
        Assert.StartsWith("<b>Level-Up</b>", armory.WeaponLevelUpInfoWindow.DescriptionLabel.text);

        foreach (string step in new[] { "key Escape", "wait 1", "press ArmoryContent.HideUpgradeWeapon", "wait 1" }) Program.Execute(step);
        Assert.True(armory.LevelUpBtn.gameObject.activeInHierarchy);
        Program.Execute("press ArmoryContent.LevelUp");
        Program.Execute("press WeaponLevelUp.OnBuyBtn");
        Program.Execute("wait 4");
        Assert.Equal((true, 0), (Player.Instance.CheckWeaponLevel(0), PlayerPrefs.GetInt("softCurrency")));
        Program.Execute("press ArmoryContent.OnWeaponLevelUpWindow");
        Assert.Equal("You've upgraded this weapon to the Mastery level", armory.WeaponLevelUpInfoWindow.DescriptionLabel.text);
        Assert.Empty(Engine.Exceptions);
    }

    // Not enough soft currency for an upgrade: the notice, whose button leads to the shop.
    [Fact]
    public void UpgradeWithoutEnoughMoneyShowsTheNoticeThatLeadsToTheShop()
    {
        ToMenu(Grown + "softCurrency=10 lastAccessedWeapon=0");
        Tab<ArmoryContent>(BaseScreenTabs.Armory);
        Program.Execute("press ArmoryContent.ShowUpgradeWeapon");
        Program.Execute("press ArmoryContent.UpgradeWeapon 1");
        Program.Execute("press WeaponUpgrade.OnBuyBtn");
        NotEnoughMoney notice = BaseScreen.Instance.NotEnoughMoney;
        Assert.True(notice.gameObject.activeSelf);
        Assert.Equal((0, 10), (Player.Instance.CheckWeaponUpgrade(0, 1), Player.Instance.SoftCurrency));

        Program.Execute("press NotEnoughMoney.OnBtn");
        Program.Execute("wait 1");
        Assert.IsType<ShopContent>(BaseScreen.Instance.CurTab);
        Assert.False(notice.gameObject.activeSelf || ((ArmoryContent)BaseScreen.Instance.Tabs[1]).WeaponUpgradeWindow.Visible);
        Assert.Contains("Flurry event ViewedShop {Source=WeaponUpgradeScreen}", Engine.Log);
        Assert.Empty(Engine.Exceptions);
    }

    // The shop (J18): the packs of the player's tier at the store's prices; a pack the store answers unpaid
    // shows its error, and one it is made to pay fails receipt validation: neither credits anything.
    [Fact]
    public void ShopShowsTheTiersPacksAndCreditsNothingUnpaidNorPaidWithAnUnverifiedReceipt()
    {
        ToMenu(Grown + "reachedAreaId=5 premiumCurrency=7");
        int softCurrency = Player.Instance.SoftCurrency;
        ShopContent shop = Tab<ShopContent>(BaseScreenTabs.Shop);
        Assert.Equal(ProgressionBalance.Instance.SCTiers[1].Value[3], shop.SoftCurrencyIAP[3].Value.text);
        Assert.Equal(ProgressionBalance.Instance.PCTiers[1].Value[2], shop.PremiumCurrencyIAP[2].Value.text);
        Assert.Equal("$0.99", shop.PremiumCurrencyIAP[2].Price.text);

        Program.Execute("press ShopContent.OnSoftCurrencyBtn SoftCurrencyIAP0");
        Assert.True(shop.PurchaseInitiated.Visible);
        Program.Execute("wait 1");
        Assert.False(shop.PurchaseInitiated.Visible);
        Assert.Equal((true, "Payment was declined."), (shop.ShopOffline.Visible, shop.ShopOffline.Label.text));
        Program.Execute("key Escape");
        Program.Execute("wait 1");

        UnityPurchasing.PayNextPurchase = true;
        Program.Execute("press ShopContent.OnPremiumCurrencyBtn PremiumCurrencyIAP2");
        Program.Execute("wait 1");
        Assert.Equal((true, "Receipt validation failed."), (shop.ShopOffline.Visible, shop.ShopOffline.Label.text));
        Assert.Equal(new[] { Purchaser.CoinzPacks[0], Purchaser.GoldPacks[2] }, UnityPurchasing.InitiatedPurchases);
        Assert.Equal((softCurrency, 7, false), (PlayerPrefs.GetInt("softCurrency"), PlayerPrefs.GetInt("premiumCurrency"), Player.Instance.IsPayer));
        Assert.Empty(Engine.Exceptions);
    }

    // The store keeps answering the Purchaser it was initialized with, that of the first Menu scene: a
    // purchase made in the Menu built again after a mission still closes that shop's spinner with the error.
    [Fact]
    public void PackBoughtAfterAMissionStillClosesTheCurrentShopsSpinnerWithTheError()
    {
        ToMenu(Grown + "areaLevels=10");
        WinMission(0);
        Program.Execute("press ProgressionWindow.OnContinueBtn");
        ShopContent shop = Tab<ShopContent>(BaseScreenTabs.Shop);
        Program.Execute("press ShopContent.OnPremiumCurrencyBtn PremiumCurrencyIAP0");
        Program.Execute("wait 1");
        Assert.False(shop.PurchaseInitiated.Visible);
        Assert.Equal((true, "Payment was declined."), (shop.ShopOffline.Visible, shop.ShopOffline.Label.text));
        Assert.Empty(Engine.Exceptions);
    }

    // The store offline: the shop shows its own titles (the limited-time offer's tile its own) and a
    // purchase the offline notice, starting none.
    [Fact]
    public void OfflineShopShowsItsOwnTitlesAndTheOfflineNoticeInsteadOfBuying()
    {
        ToMenu(Grown + "specialOfferShown=2 specialOfferId=1 specialOfferTime=" + DateTime.Now.ToBinary(), () => UnityPurchasing.Offline = true);
        ShopContent shop = Tab<ShopContent>(BaseScreenTabs.Shop);
        Assert.Equal(("Small Pack", "Limited Time Pack"), (shop.SoftCurrencyIAP[0].Name.text, shop.SpecialOfferIAP.Name.text));

        Program.Execute("press ShopContent.OnSoftCurrencyBtn SoftCurrencyIAP0");
        Program.Execute("press ShopContent.OnSpecialOfferPackBtn SpecialOfferIAP");
        Assert.Equal(("Shop Offline", "Please connect to the Internet to make a purchase."), (shop.ShopOffline.Title.text, shop.ShopOffline.Label.text));
        Assert.False(shop.PurchaseInitiated.Visible);
        Assert.Empty(UnityPurchasing.InitiatedPurchases);
    }

    // The special offer (J17): the first won mission in area 1 brings it to a non-payer, in its window and
    // the map's widget, counting down from 48 hours; its purchase is refused unpaid; past its time it expires.
    [Fact]
    public void SpecialOfferAppearsAfterItsMissionCountsDownIsRefusedUnpaidAndExpires()
    {
        ToMenu(Grown + "reachedAreaId=1 areaLevels=10,0 premiumCurrency=5");
        WinMission(1);
        Program.Execute("press ProgressionWindow.OnContinueBtn");
        Program.Execute("wait 1");
        MissionContent map = (MissionContent)BaseScreen.Instance.Tabs[0];
        SpecialOfferWindow window = map.SpecialOfferWindow;
        Assert.True(window.Visible && map.SpecialOfferWidget.gameObject.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("specialOfferShown"));
        Assert.StartsWith("47:59:5", window.TimerLabel.text);
        Assert.StartsWith("47:59:5", map.SpecialOfferWidget.TimerLabel.text);

        Program.Execute("press SpecialOfferWindow.OnBuy");
        Program.Execute("wait 1");
        Assert.False(window.PurchaseInitiated.Visible);
        Assert.Equal("Payment was declined.", window.ShopOffline.Label.text);
        Assert.Equal((1, false, 5), (Player.Instance.SpecialOfferShown, Player.Instance.SpecialOfferPurchased, Player.Instance.PremiumCurrency));

        Player.Instance.SpecialOfferTime = DateTime.Now.AddHours(-49);
        Program.Execute("wait 1.5");
        Assert.Equal(("Expired", "Expired"), (window.BuyBtnLabel.text, map.SpecialOfferWidget.TimerLabel.text));
        Assert.Equal(-1, PlayerPrefs.GetInt("specialOfferShown"));
        Assert.Empty(Engine.Exceptions);
    }
}
