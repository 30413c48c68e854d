using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player: the persistent state (currencies, XP and level, weapons, areas, offers,
/// notifications, tutorials) and the round being played. Created on first use, it loads the saved
/// state at once and lives across scene loads. Save writes the persistent part to PlayerPrefs.
/// </summary>
public class Player : MonoBehaviour
{
    static Player instance;

    /// <summary>
    /// Lazily creates the host object, so the saved state is loaded before anything reads it.
    /// </summary>
    public static Player Instance {
        get {
            if (instance == null)
            {
                GameObject gameObject = new GameObject("Player");

                instance = gameObject.AddComponent<Player>();
            }

            return instance;
        }
    }

    /// <summary>
    /// value is the signed change; the new value is already stored when it is called.
    /// </summary>
    public delegate void ValueChangedCallback(int value);

    public event ValueChangedCallback OnSoftCurrencyChangedCallback;
    public event ValueChangedCallback OnHardCurrencyChangedCallback;
    public event ValueChangedCallback OnPremiumCurrencyChangedCallback;
    public event ValueChangedCallback OnLifeChangedCallback;
    /// <summary>
    /// value is the number of levels gained, 0 when only the XP changed.
    /// </summary>
    public event ValueChangedCallback OnLevelChangedCallback;

    // The last of the 40 areas (8 locations of 5 areas).
    public int MaxAreaId = 39;
    // Areas from this id on are not out yet; -1 means no cap.
    public int CappedAreaId = -1;
    // Weapons from this id on are not out yet; -1 means no cap.
    public int CappedWeaponCount = -1;

    // Every per-weapon balance table holds 20 weapons; 4 upgrades each, of 5 steps.
    const int WeaponCount = 20;
    const int UpgradeCount = 4;
    const int MaxUpgradeLevel = 5;

    const int StartLife = 100;

    const int DailyChallengeCount = 4;

    // The XP sources the analytics events report.
    const int XPFromMissions = 0;
    const int XPFromCrates = 1;
    const int XPFromUpgrades = 2;
    const int XPFromChallenges = 3;

    // StatsUpdateEffectSystem types.
    const int StatSoftCurrency = 0;
    const int StatHardCurrency = 1;
    const int StatXP = 2;
    const int StatPremiumCurrency = 3;

    // Persistent state
    int softCurrency;
    int hardCurrency;
    int premiumCurrency;
    float curXP;
    int curLevel;
    float[] xpBySource;

    int[] weapons;
    int[] weaponLevels;
    int[] weaponUpgrades;
    int weapon0Id;
    int weapon1Id;
    int lastAccessedWeapon;

    int reachedAreaId;
    int[] areaLevels;
    int day;
    int totalMissionsPlayed;
    int nextCrateMissionCount;
    List<int> crateRewardList;
    int locationUnderAttack;
    DateTime locationUnderAttackTime;
    int cappedAreaNotificationShown;
    DateTime freeCrateTime;
    bool freeCrateReportedToAnalytics;

    int specialOfferShown;
    int specialOfferId;
    DateTime specialOfferTime;
    bool specialOfferPurchased;
    float specialOfferDiscount;
    bool isPayer;
    DateTime lastPurchaseTime;
    int totalPurchases;
    DateTime installDate;

    int[] notifications;
    bool deviceNotificationsSuggested;
    int deviceNotificationsDenied;
    int debugLocalNotificationStep;

    int[] tutorialProgress;
    int tutorialTabState;

    // Changes credited now and shown when the flying icon lands (VisualChange*).
    int pendingSoftCurrency;
    int pendingHardCurrency;
    int pendingPremiumCurrency;
    int pendingLevels;

    // The round
    int selectedAreaId = -1;
    int lastAreaId;
    int lastSceneVariant;
    bool defenseFailed;
    float roundXP;
    int roundSoftCurrency;
    int roundPotentialKills;
    int kills;
    int headshots;
    int scopeKills;
    int life = StartLife;
    float debugTimeInMissions;

    Weapon weapon0;
    Weapon weapon1;
    Weapon curWeapon;
    Weapon nextWeapon;
    EnemyManager2D enemyManager2D;
    FireSelector fireSelector;

    // The four daily challenges (library id, weapon or -1, count; a negative count is collected)
    // and when they were chosen; each general challenge's count over all its tiers and its tier.
    int[] dailyChallengeIds;
    int[] dailyChallengeWeapons;
    int[] dailyChallengeCounts;
    DateTime dailyChallengeTime;
    int[] generalChallengeCounts;
    int[] generalChallengeTiers;
    int dailyChallengesCompleted;
    int generalChallengesCompleted;

    // Public accessors
    public int SoftCurrency { get { return softCurrency; } }
    public int HardCurrency { get { return hardCurrency; } }
    public int PremiumCurrency { get { return premiumCurrency; } }
    public float CurXP { get { return curXP; } }
    public int CurLevel { get { return curLevel; } }
    public float RoundXP { get { return roundXP; } }
    public int RoundSoftCurrency { get { return roundSoftCurrency; } }

    public int Weapon0Id { get { return weapon0Id; } }
    public int Weapon1Id { get { return weapon1Id; } }
    public int LastAccessedWeapon { get { return lastAccessedWeapon; } set { lastAccessedWeapon = value; } }
    public int TotalWeaponsUnlocked {
        get {
            int count = 0;
            for (int i = 0; i < WeaponCount; i++)
            {
                count += weapons[i];
            }
            return count;
        }
    }
    public WeaponLibrary WeaponLibrary { get { return WeaponLibrary.Instance; } }
    public LocationLibrary LocationLibrary { get { return LocationLibrary.Instance; } }

    public int ReachedAreaId { get { return reachedAreaId; } }
    /// <summary>
    /// ReachedAreaId is MaxAreaId + 1 once the extraction point is reached; this stays a valid
    /// area id.
    /// </summary>
    public int ReachedAreaIdSafe { get { return Mathf.Min(reachedAreaId, MaxAreaId); } }
    public int[] AreaLevels { get { return areaLevels; } }
    public int Day { get { return day; } }
    public int TotalMissionsPlayed { get { return totalMissionsPlayed; } }
    public int NextCrateMissionCount { get { return nextCrateMissionCount; } set { nextCrateMissionCount = value; } }
    public List<int> CrateRewardList { get { return crateRewardList; } }
    public int LocationUnderAttack { get { return locationUnderAttack; } }
    public DateTime LocationUnderAttackTime { get { return locationUnderAttackTime; } }
    public int CappedAreaNotificationShown { get { return cappedAreaNotificationShown; } set { cappedAreaNotificationShown = value; } }
    public DateTime FreeCrateTime { get { return freeCrateTime; } set { freeCrateTime = value; } }
    public bool FreeCrateReportedToAnalytics { get { return freeCrateReportedToAnalytics; } set { freeCrateReportedToAnalytics = value; } }

    public int SpecialOfferShown { get { return specialOfferShown; } set { specialOfferShown = value; } }
    public int SpecialOfferId { get { return specialOfferId; } set { specialOfferId = value; } }
    public DateTime SpecialOfferTime { get { return specialOfferTime; } set { specialOfferTime = value; } }
    public bool SpecialOfferPurchased { get { return specialOfferPurchased; } set { specialOfferPurchased = value; } }
    public float SpecialOfferDiscount { get { return specialOfferDiscount; } set { specialOfferDiscount = value; } }
    public bool IsPayer { get { return isPayer; } set { isPayer = value; } }
    public DateTime LastPurchaseTime { get { return lastPurchaseTime; } set { lastPurchaseTime = value; } }
    public int TotalPurchases { get { return totalPurchases; } set { totalPurchases = value; } }
    public DateTime InstallDate { get { return installDate; } }

    public int[] Notifications { get { return notifications; } }
    public bool DeviceNotificationsSuggested { get { return deviceNotificationsSuggested; } set { deviceNotificationsSuggested = value; } }
    /// <summary>
    /// -1 unknown, 0 enabled, 1 denied.
    /// </summary>
    public int DeviceNotificationsDenied { get { return deviceNotificationsDenied; } set { deviceNotificationsDenied = value; } }
    public int DebugLocalNotificationStep { get { return debugLocalNotificationStep; } set { debugLocalNotificationStep = value; } }

    /// <summary>
    /// Steps done per tutorial, indexed by (int)TutorialSystem.TutorialType.
    /// </summary>
    public int[] TutorialProgress { get { return tutorialProgress; } }
    public int TutorialTabState { get { return tutorialTabState; } set { tutorialTabState = value; } }

    public int[] DailyChallengeIds { get { return dailyChallengeIds; } }
    public int[] DailyChallengeWeapons { get { return dailyChallengeWeapons; } }
    public int[] DailyChallengeCounts { get { return dailyChallengeCounts; } }
    public DateTime DailyChallengeTime { get { return dailyChallengeTime; } set { dailyChallengeTime = value; } }
    public int[] GeneralChallengeCounts { get { return generalChallengeCounts; } }
    public int[] GeneralChallengeTiers { get { return generalChallengeTiers; } }
    public int DailyChallengesCompleted { get { return dailyChallengesCompleted; } set { dailyChallengesCompleted = value; } }
    public int GeneralChallengesCompleted { get { return generalChallengesCompleted; } set { generalChallengesCompleted = value; } }

    public int SelectedAreaId { get { return selectedAreaId; } set { selectedAreaId = value; } }
    public int LastAreaId { get { return lastAreaId; } set { lastAreaId = value; } }
    public int LastSceneVariant { get { return lastSceneVariant; } set { lastSceneVariant = value; } }
    public bool DefenseFailed { get { return defenseFailed; } set { defenseFailed = value; } }
    public int RoundPotentialKills { get { return roundPotentialKills; } set { roundPotentialKills = value; } }
    public float DebugTimeInMissions { get { return debugTimeInMissions; } set { debugTimeInMissions = value; } }
    public string LifeString { get { return life.ToString(); } }

    public Weapon Weapon0 { get { return weapon0; } set { weapon0 = value; } }
    public Weapon Weapon1 { get { return weapon1; } set { weapon1 = value; } }
    public Weapon CurWeapon { get { return curWeapon; } }
    public EnemyManager2D EnemyManager2D { get { return enemyManager2D; } set { enemyManager2D = value; } }

    private void Awake()
    {
        // A duplicate destroys itself, and the first instance lives on across loads.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            DontDestroyOnLoad(gameObject);
            instance = this;

            Load();
        }
    }

    // What changed since the last save (a tutorial finished with its Continue button) is kept when
    // the app leaves; a mission being played is saved by its end instead, so nothing of it is kept.
    private void OnApplicationPause(bool paused)
    {
        if (paused && !InMission)
        {
            Save();
        }
    }

    private void OnApplicationQuit()
    {
        if (!InMission)
        {
            Save();
        }
    }

    // The mission's scene is loaded (its enemy manager set) and it has not ended.
    bool InMission { get { return enemyManager2D != null && GameManager.Instance.IsGameInProgress; } }

    #region Saving

    /// <summary>
    /// The playerExists flag marks that Save has run at least once; without it the player starts
    /// with the first-run values.
    /// </summary>
    public void Load()
    {
        pendingSoftCurrency = 0;
        pendingHardCurrency = 0;
        pendingPremiumCurrency = 0;
        pendingLevels = 0;

        if (!PlayerPrefsX.GetBool("playerExists", false))
        {
            SetStartingValues();
            return;
        }

        softCurrency = PlayerPrefs.GetInt("softCurrency", 0);
        hardCurrency = PlayerPrefs.GetInt("hardCurrency", 0);
        premiumCurrency = PlayerPrefs.GetInt("premiumCurrency", 0);
        curXP = PlayerPrefs.GetFloat("curXP", 0f);
        curLevel = LevelForXP(curXP);
        xpBySource = new float[4];
        xpBySource[XPFromMissions] = PlayerPrefs.GetFloat("xpFromMissions", 0f);
        xpBySource[XPFromCrates] = PlayerPrefs.GetFloat("xpFromCrates", 0f);
        xpBySource[XPFromUpgrades] = PlayerPrefs.GetFloat("xpFromUpgrades", 0f);
        xpBySource[XPFromChallenges] = PlayerPrefs.GetFloat("xpFromChallenges", 0f);

        weapons = LoadInts("weapons", WeaponCount);
        weaponLevels = LoadInts("weaponLevels", WeaponCount);
        weaponUpgrades = LoadInts("weaponUpgrades", WeaponCount * UpgradeCount);
        weapon0Id = PlayerPrefs.GetInt("weapon0Id", 0);
        weapon1Id = PlayerPrefs.GetInt("weapon1Id", -1);
        lastAccessedWeapon = PlayerPrefs.GetInt("lastAccessedWeapon", -1);

        reachedAreaId = PlayerPrefs.GetInt("reachedAreaId", 0);
        areaLevels = LoadInts("areaLevels", MaxAreaId + 1);
        day = PlayerPrefs.GetInt("day", 0);
        totalMissionsPlayed = PlayerPrefs.GetInt("totalMissionsPlayed", 0);
        nextCrateMissionCount = PlayerPrefs.GetInt("nextCrateMissionCount", 0);
        crateRewardList = ParseInts(PlayerPrefs.GetString("crateRewardList", "1,0,2"));
        locationUnderAttack = PlayerPrefs.GetInt("locationUnderAttack", -1);
        locationUnderAttackTime = LoadDate("locationUnderAttackTime");
        cappedAreaNotificationShown = PlayerPrefs.GetInt("cappedAreaNotificationShown", -1);
        freeCrateTime = LoadDate("freeCrateTime");
        freeCrateReportedToAnalytics = PlayerPrefsX.GetBool("freeCrateReportedToAnalytics", false);

        specialOfferShown = PlayerPrefs.GetInt("specialOfferShown", 0);
        specialOfferId = PlayerPrefs.GetInt("specialOfferId", 0);
        specialOfferTime = LoadDate("specialOfferTime");
        specialOfferPurchased = PlayerPrefsX.GetBool("specialOfferPurchased", false);
        specialOfferDiscount = PlayerPrefs.GetFloat("specialOfferDiscount", 0f);
        isPayer = PlayerPrefsX.GetBool("isPayer", false);
        lastPurchaseTime = LoadDate("lastPurchaseTime");
        totalPurchases = PlayerPrefs.GetInt("totalPurchases", 0);
        installDate = LoadDate("installDate");

        notifications = LoadInts("notifications", Enum.GetNames(typeof(BaseScreenTabs)).Length);
        deviceNotificationsSuggested = PlayerPrefsX.GetBool("deviceNotificationsSuggested", false);
        deviceNotificationsDenied = PlayerPrefs.GetInt("deviceNotificationsDenied", -1);
        debugLocalNotificationStep = PlayerPrefs.GetInt("debugLocalNotificationStep", 0);

        tutorialProgress = LoadInts("tutorialProgress", Enum.GetNames(typeof(TutorialSystem.TutorialType)).Length);
        tutorialTabState = PlayerPrefs.GetInt("tutorialTabState", 0);

        dailyChallengeIds = LoadInts("dailyChallengeIds", DailyChallengeCount);
        dailyChallengeWeapons = LoadInts("dailyChallengeWeapons", DailyChallengeCount);
        dailyChallengeCounts = LoadInts("dailyChallengeCounts", DailyChallengeCount);
        dailyChallengeTime = LoadDate("dailyChallengeTime");
        generalChallengeCounts = LoadInts("generalChallengeCounts", ChallengeLibrary.Instance.General.Length);
        generalChallengeTiers = LoadInts("generalChallengeTiers", ChallengeLibrary.Instance.General.Length);
        dailyChallengesCompleted = PlayerPrefs.GetInt("dailyChallengesCompleted", 0);
        generalChallengesCompleted = PlayerPrefs.GetInt("generalChallengesCompleted", 0);
    }

    public void Save()
    {
        PlayerPrefsX.SetBool("playerExists", true);

        PlayerPrefs.SetInt("softCurrency", softCurrency);
        PlayerPrefs.SetInt("hardCurrency", hardCurrency);
        PlayerPrefs.SetInt("premiumCurrency", premiumCurrency);
        PlayerPrefs.SetFloat("curXP", curXP);
        PlayerPrefs.SetFloat("xpFromMissions", xpBySource[XPFromMissions]);
        PlayerPrefs.SetFloat("xpFromCrates", xpBySource[XPFromCrates]);
        PlayerPrefs.SetFloat("xpFromUpgrades", xpBySource[XPFromUpgrades]);
        PlayerPrefs.SetFloat("xpFromChallenges", xpBySource[XPFromChallenges]);

        PlayerPrefs.SetString("weapons", string.Join(",", weapons));
        PlayerPrefs.SetString("weaponLevels", string.Join(",", weaponLevels));
        PlayerPrefs.SetString("weaponUpgrades", string.Join(",", weaponUpgrades));
        PlayerPrefs.SetInt("weapon0Id", weapon0Id);
        PlayerPrefs.SetInt("weapon1Id", weapon1Id);
        PlayerPrefs.SetInt("lastAccessedWeapon", lastAccessedWeapon);

        PlayerPrefs.SetInt("reachedAreaId", reachedAreaId);
        PlayerPrefs.SetString("areaLevels", string.Join(",", areaLevels));
        PlayerPrefs.SetInt("day", day);
        // Intro and InitScene read this key to tell a new player.
        PlayerPrefs.SetInt("totalMissionsPlayed", totalMissionsPlayed);
        PlayerPrefs.SetInt("nextCrateMissionCount", nextCrateMissionCount);
        PlayerPrefs.SetString("crateRewardList", string.Join(",", crateRewardList));
        PlayerPrefs.SetInt("locationUnderAttack", locationUnderAttack);
        SaveDate("locationUnderAttackTime", locationUnderAttackTime);
        PlayerPrefs.SetInt("cappedAreaNotificationShown", cappedAreaNotificationShown);
        SaveDate("freeCrateTime", freeCrateTime);
        PlayerPrefsX.SetBool("freeCrateReportedToAnalytics", freeCrateReportedToAnalytics);

        PlayerPrefs.SetInt("specialOfferShown", specialOfferShown);
        PlayerPrefs.SetInt("specialOfferId", specialOfferId);
        SaveDate("specialOfferTime", specialOfferTime);
        PlayerPrefsX.SetBool("specialOfferPurchased", specialOfferPurchased);
        PlayerPrefs.SetFloat("specialOfferDiscount", specialOfferDiscount);
        PlayerPrefsX.SetBool("isPayer", isPayer);
        SaveDate("lastPurchaseTime", lastPurchaseTime);
        PlayerPrefs.SetInt("totalPurchases", totalPurchases);
        SaveDate("installDate", installDate);

        PlayerPrefs.SetString("notifications", string.Join(",", notifications));
        PlayerPrefsX.SetBool("deviceNotificationsSuggested", deviceNotificationsSuggested);
        PlayerPrefs.SetInt("deviceNotificationsDenied", deviceNotificationsDenied);
        PlayerPrefs.SetInt("debugLocalNotificationStep", debugLocalNotificationStep);

        PlayerPrefs.SetString("tutorialProgress", string.Join(",", tutorialProgress));
        PlayerPrefs.SetInt("tutorialTabState", tutorialTabState);
        // Cloud save compares saves by this date.
        SaveDate("saveDate", DateTime.Now);

        PlayerPrefs.SetString("dailyChallengeIds", string.Join(",", dailyChallengeIds));
        PlayerPrefs.SetString("dailyChallengeWeapons", string.Join(",", dailyChallengeWeapons));
        PlayerPrefs.SetString("dailyChallengeCounts", string.Join(",", dailyChallengeCounts));
        SaveDate("dailyChallengeTime", dailyChallengeTime);
        PlayerPrefs.SetString("generalChallengeCounts", string.Join(",", generalChallengeCounts));
        PlayerPrefs.SetString("generalChallengeTiers", string.Join(",", generalChallengeTiers));
        PlayerPrefs.SetInt("dailyChallengesCompleted", dailyChallengesCompleted);
        PlayerPrefs.SetInt("generalChallengesCompleted", generalChallengesCompleted);

        PlayerPrefs.Save();
        PlayFabWrapper.Upload();
    }

    /// <summary>
    /// First run: the starting currencies and XP of the first area, weapon 0 owned and in slot 0.
    /// </summary>
    void SetStartingValues()
    {
        ProgressionBalance balance = ProgressionBalance.Instance;

        softCurrency = balance.StartingSC[0];
        hardCurrency = balance.StartingHC[0];
        premiumCurrency = 0;
        curXP = balance.StartingXP[0];
        curLevel = LevelForXP(curXP);
        xpBySource = new float[4];

        weapons = new int[WeaponCount];
        weaponLevels = new int[WeaponCount];
        weaponUpgrades = new int[WeaponCount * UpgradeCount];
        weapons[0] = 1;
        weapon0Id = 0;
        weapon1Id = -1;
        lastAccessedWeapon = -1;

        reachedAreaId = 0;
        areaLevels = new int[MaxAreaId + 1];
        day = 0;
        totalMissionsPlayed = 0;
        nextCrateMissionCount = 0;
        crateRewardList = new List<int> { 1, 0, 2 };
        locationUnderAttack = -1;
        locationUnderAttackTime = DateTime.Now;
        cappedAreaNotificationShown = -1;
        freeCrateTime = DateTime.MinValue;
        freeCrateReportedToAnalytics = false;

        specialOfferShown = 0;
        specialOfferId = 0;
        specialOfferTime = DateTime.MinValue;
        specialOfferPurchased = false;
        specialOfferDiscount = 0f;
        isPayer = false;
        lastPurchaseTime = DateTime.MinValue;
        totalPurchases = 0;
        installDate = DateTime.Now;

        notifications = new int[Enum.GetNames(typeof(BaseScreenTabs)).Length];
        deviceNotificationsSuggested = false;
        deviceNotificationsDenied = -1;
        debugLocalNotificationStep = 0;

        tutorialProgress = new int[Enum.GetNames(typeof(TutorialSystem.TutorialType)).Length];
        tutorialTabState = 0;

        // No daily set yet: ChallengesContent chooses the first one.
        dailyChallengeIds = new int[DailyChallengeCount];
        dailyChallengeWeapons = new int[DailyChallengeCount];
        dailyChallengeCounts = new int[DailyChallengeCount];
        dailyChallengeTime = DateTime.MinValue;
        generalChallengeCounts = new int[ChallengeLibrary.Instance.General.Length];
        generalChallengeTiers = new int[ChallengeLibrary.Instance.General.Length];
        dailyChallengesCompleted = 0;
        generalChallengesCompleted = 0;

        FlurryWrapper.LogFirstVersionTag(Application.version);
        UnityAnalyticsWrapper.LogFirstVersionTag(Application.version);

        Save();
    }

    /// <summary>
    /// Arrays are stored as comma-separated ints. A stored array of another length is fitted to
    /// the length asked for.
    /// </summary>
    static int[] LoadInts(string key, int length)
    {
        int[] values = new int[length];
        List<int> stored = ParseInts(PlayerPrefs.GetString(key, string.Empty));
        for (int i = 0; i < length && i < stored.Count; i++)
        {
            values[i] = stored[i];
        }
        return values;
    }

    static List<int> ParseInts(string text)
    {
        List<int> values = new List<int>();
        foreach (string part in text.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
        {
            values.Add(int.Parse(part));
        }
        return values;
    }

    static DateTime LoadDate(string key)
    {
        return DateTime.FromBinary(long.Parse(PlayerPrefs.GetString(key, "0")));
    }

    static void SaveDate(string key, DateTime value)
    {
        PlayerPrefs.SetString(key, value.ToBinary().ToString());
    }

    #endregion

    #region Currencies and XP

    // Each change stores the new value first. A change shown now fires its callback at once; one
    // that a flying icon shows is kept until the matching VisualChange call.
    void AddSoftCurrency(int value, bool showLater)
    {
        softCurrency += value;
        if (showLater)
        {
            pendingSoftCurrency += value;
        }
        else if (value != 0 && OnSoftCurrencyChangedCallback != null)
        {
            OnSoftCurrencyChangedCallback(value);
        }
    }

    void AddHardCurrency(int value, bool showLater)
    {
        hardCurrency += value;
        if (showLater)
        {
            pendingHardCurrency += value;
        }
        else if (value != 0 && OnHardCurrencyChangedCallback != null)
        {
            OnHardCurrencyChangedCallback(value);
        }
    }

    void AddPremiumCurrency(int value, bool showLater)
    {
        premiumCurrency += value;
        if (showLater)
        {
            pendingPremiumCurrency += value;
        }
        else if (value != 0 && OnPremiumCurrencyChangedCallback != null)
        {
            OnPremiumCurrencyChangedCallback(value);
        }
    }

    void AddXP(float value, int source, bool showLater)
    {
        curXP += value;
        xpBySource[source] += value;

        int levels = 0;
        int newLevel = LevelForXP(curXP);
        while (curLevel < newLevel)
        {
            curLevel++;
            levels++;

            FlurryWrapper.LogXPLevelUp(curLevel, totalMissionsPlayed, xpBySource[XPFromMissions], xpBySource[XPFromCrates], xpBySource[XPFromUpgrades], xpBySource[XPFromChallenges], isPayer);
            UnityAnalyticsWrapper.LogXPLevelUp(curLevel, totalMissionsPlayed, xpBySource[XPFromMissions], xpBySource[XPFromCrates], xpBySource[XPFromUpgrades], xpBySource[XPFromChallenges], isPayer);
            AppsFlyerWrapper.LogLevelAchieved();
        }

        if (showLater)
        {
            pendingLevels += levels;
        }
        else if (OnLevelChangedCallback != null)
        {
            OnLevelChangedCallback(levels);
        }
    }

    /// <summary>
    /// The level is the number of LevelXP thresholds reached; LevelXP[k] is the total XP of level
    /// k + 1. Level L opens area L, so a cap keeps the level below CappedAreaId while XP goes on
    /// adding up.
    /// </summary>
    int LevelForXP(float xp)
    {
        float[] levelXP = ProgressionBalance.Instance.LevelXP;
        int level = 0;
        while (level < levelXP.Length && xp >= levelXP[level])
        {
            level++;
        }
        if (CappedAreaId >= 0 && level > CappedAreaId - 1)
        {
            level = Mathf.Max(CappedAreaId - 1, 0);
        }
        return level;
    }

    /// <summary>
    /// The total XP of level + 1; 0 for level -1, the last threshold past the table.
    /// </summary>
    public float GetXPRequirementForLevel(int level)
    {
        if (level < 0)
        {
            return 0f;
        }
        float[] levelXP = ProgressionBalance.Instance.LevelXP;
        return levelXP[Mathf.Min(level, levelXP.Length - 1)];
    }

    /// <summary>
    /// 0 gives the XP of the next level, -1 that of the current one.
    /// </summary>
    public float GetNextXPRequirement(int offset = 0)
    {
        return GetXPRequirementForLevel(curLevel + offset);
    }

    public void VisualChangeSoftCurrency()
    {
        int value = pendingSoftCurrency;
        pendingSoftCurrency = 0;
        if (value != 0 && OnSoftCurrencyChangedCallback != null)
        {
            OnSoftCurrencyChangedCallback(value);
        }
    }

    public void VisualChangeHardCurrency()
    {
        int value = pendingHardCurrency;
        pendingHardCurrency = 0;
        if (value != 0 && OnHardCurrencyChangedCallback != null)
        {
            OnHardCurrencyChangedCallback(value);
        }
    }

    public void VisualChangePremiumCurrency()
    {
        int value = pendingPremiumCurrency;
        pendingPremiumCurrency = 0;
        if (value != 0 && OnPremiumCurrencyChangedCallback != null)
        {
            OnPremiumCurrencyChangedCallback(value);
        }
    }

    /// <summary>
    /// Always refreshes the XP bar; the level flashes only when levels were gained.
    /// </summary>
    public void VisualChangeXP()
    {
        int value = pendingLevels;
        pendingLevels = 0;
        if (OnLevelChangedCallback != null)
        {
            OnLevelChangedCallback(value);
        }
    }

    /// <summary>
    /// Flies an icon from fromPosition to its counter; the counter is updated when it lands. With
    /// no effect system in the scene the counter is updated at once.
    /// </summary>
    void ShowStatsUpdate(int statType, Vector3 fromPosition)
    {
        if (StatsUpdateEffectSystem.Instance != null)
        {
            StatsUpdateEffectSystem.Instance.Add(statType, fromPosition);
        }
        else if (statType == StatSoftCurrency)
        {
            VisualChangeSoftCurrency();
        }
        else if (statType == StatHardCurrency)
        {
            VisualChangeHardCurrency();
        }
        else if (statType == StatXP)
        {
            VisualChangeXP();
        }
        else
        {
            VisualChangePremiumCurrency();
        }
    }

    /// <summary>
    /// A challenge's reward: RewardType 0 soft currency, 1 hard currency, anything else XP. The
    /// caller saves.
    /// </summary>
    public void GetChallengeRewardAnimated(int rewardType, int amount, Vector3 fromPosition)
    {
        if (rewardType == 0)
        {
            AddSoftCurrency(amount, true);
        }
        else if (rewardType == 1)
        {
            AddHardCurrency(amount, true);
        }
        else
        {
            AddXP(amount, XPFromChallenges, true);
        }

        ShowStatsUpdate(Mathf.Min(rewardType, StatXP), fromPosition);
    }

    /// <summary>
    /// An ad's reward, shown at once: no icon flies for it (the callers refresh their bars). The
    /// caller saves it.
    /// </summary>
    public void GetReward(int softCurrency, int hardCurrency, float xp, AdManager.RewardedPlacement source)
    {
        AddSoftCurrency(softCurrency, false);
        AddHardCurrency(hardCurrency, false);
        AddXP(xp, source == AdManager.RewardedPlacement.Mission ? XPFromMissions : XPFromCrates, false);
    }

    /// <summary>
    /// A crate's loot: type 0 soft currency, 1 hard currency, 2 XP. additional marks the ad-paid
    /// second loot crate, lootCrate the loot crate as against the free crate. The callers show and
    /// save it.
    /// </summary>
    public void GetLoot(CrateLoot loot, bool additional = false, bool lootCrate = false)
    {
        foreach (CrateLootItem item in loot.Loot)
        {
            if (item.type == 0)
            {
                AddSoftCurrency(item.value, true);
            }
            else if (item.type == 1)
            {
                AddHardCurrency(item.value, true);
            }
            else if (item.type == 2)
            {
                AddXP(item.floatValue, XPFromCrates, true);
            }
        }

        if (!lootCrate)
        {
            FlurryWrapper.LogDailyCrateOpened();
            UnityAnalyticsWrapper.LogDailyCrateOpened();
        }
        else if (!additional)
        {
            FlurryWrapper.LogOpenedNormalCrate();
            UnityAnalyticsWrapper.LogOpenedNormalCrate();
        }
    }

    // The store purchases pay the amounts of the current shop tier. The caller marks the payer,
    // counts the purchase and saves.
    public void PurchaseSoftCurrency(int id)
    {
        AddSoftCurrency(ProgressionBalance.Instance.GetCurSCTier(reachedAreaId).Amount[id], true);
    }

    public void PurchasePremiumCurrency(int id)
    {
        AddPremiumCurrency(ProgressionBalance.Instance.GetCurHCTier(reachedAreaId).Amount[id], true);
    }

    public void PurchaseStarterPack(int id)
    {
        SOTier tier = ProgressionBalance.Instance.GetCurSOTier(reachedAreaId);
        AddSoftCurrency(tier.SCAmount, true);
        AddPremiumCurrency(tier.PCAmount, true);
    }

    /// <summary>
    /// Returns the offer shown, the tier the display event logged.
    /// </summary>
    public int PurchaseTimeLimitedPack(int id)
    {
        SOTier tier = ProgressionBalance.Instance.GetCurSOTier(reachedAreaId);
        AddSoftCurrency(tier.SCAmount, true);
        AddPremiumCurrency(tier.PCAmount, true);
        return specialOfferShown;
    }

    #endregion

    #region Weapons

    /// <summary>
    /// Greater than 0 when the weapon is owned.
    /// </summary>
    public int CheckWeapon(int weaponId)
    {
        return weapons[weaponId];
    }

    public bool CheckWeaponLevel(int weaponId)
    {
        return weaponLevels[weaponId] > 0;
    }

    /// <summary>
    /// Upgrade 0 damage, 1 accuracy, 2 reload speed, 3 total ammo; level 0..5.
    /// </summary>
    public int CheckWeaponUpgrade(int weaponId, int upgradeId)
    {
        return weaponUpgrades[weaponId * UpgradeCount + upgradeId];
    }

    /// <summary>
    /// The weapon hard currency may buy: the first one not owned, or -1.
    /// </summary>
    public int FindNextNeapon()
    {
        int count = CappedWeaponCount >= 0 ? Mathf.Min(CappedWeaponCount, WeaponCount) : WeaponCount;
        for (int i = 0; i < count; i++)
        {
            if (weapons[i] == 0)
            {
                return i;
            }
        }
        return -1;
    }

    public void EquipWeapon(int weaponId, int slotId)
    {
        if (slotId == 0)
        {
            weapon0Id = weaponId;
        }
        else
        {
            weapon1Id = weaponId;
        }
    }

    /// <summary>
    /// Pays hardCurrencyPrice in hard and premiumCurrencyPrice in premium currency. The caller
    /// saves.
    /// </summary>
    public void UnlockWeaponAnimated(int weaponId, int hardCurrencyPrice, int premiumCurrencyPrice, Vector3 fromPosition)
    {
        AddHardCurrency(-hardCurrencyPrice, true);
        AddPremiumCurrency(-premiumCurrencyPrice, true);
        weapons[weaponId] = 1;

        if (hardCurrencyPrice > 0)
        {
            ShowStatsUpdate(StatHardCurrency, fromPosition);
        }
        if (premiumCurrencyPrice > 0)
        {
            ShowStatsUpdate(StatPremiumCurrency, fromPosition);
        }

        string weaponName = WeaponLibrary.Instance[weaponId].Name;
        FlurryWrapper.LogUnlockedWeapon(weaponName, TotalWeaponsUnlocked, curLevel, totalMissionsPlayed, hardCurrencyPrice > 0, premiumCurrencyPrice > 0, isPayer);
        UnityAnalyticsWrapper.LogUnlockedWeapon(weaponName, TotalWeaponsUnlocked, curLevel, totalMissionsPlayed, hardCurrencyPrice > 0, premiumCurrencyPrice > 0, isPayer);
    }

    /// <summary>
    /// The level-up after the four upgrades, paid in soft currency; it earns the level-up XP of
    /// the weapon. The caller saves.
    /// </summary>
    public void UnlockWeaponLevelAnimated(int weaponId, int softCurrencyPrice, Vector3 fromPosition)
    {
        AddSoftCurrency(-softCurrencyPrice, true);
        weaponLevels[weaponId] = 1;
        AddXP(ProgressionBalance.Instance.WeaponUpgradeXPGain[weaponId].FloatStat[MaxUpgradeLevel], XPFromUpgrades, true);

        ShowStatsUpdate(StatSoftCurrency, fromPosition);
        ShowStatsUpdate(StatXP, fromPosition);

        string weaponName = WeaponLibrary.Instance[weaponId].Name;
        FlurryWrapper.LogWeaponLevelUp(weaponName, curLevel, totalMissionsPlayed, isPayer);
        UnityAnalyticsWrapper.LogWeaponLevelUp(weaponName, curLevel, totalMissionsPlayed, isPayer);
    }

    /// <summary>
    /// One step of an upgrade, paid in soft currency; it earns the XP of that step. The caller
    /// saves.
    /// </summary>
    public void UnlockWeaponUpgradeAnimated(int weaponId, int upgradeId, int softCurrencyPrice, Vector3 fromPosition)
    {
        int level = CheckWeaponUpgrade(weaponId, upgradeId);
        if (level >= MaxUpgradeLevel)
        {
            return;
        }

        AddSoftCurrency(-softCurrencyPrice, true);
        weaponUpgrades[weaponId * UpgradeCount + upgradeId] = level + 1;
        AddXP(ProgressionBalance.Instance.WeaponUpgradeXPGain[weaponId].FloatStat[level], XPFromUpgrades, true);

        ShowStatsUpdate(StatSoftCurrency, fromPosition);
        ShowStatsUpdate(StatXP, fromPosition);
    }

    #endregion

    #region Areas and missions

    public int GetAreaLevel(int areaId)
    {
        return areaId >= 0 && areaId < areaLevels.Length ? areaLevels[areaId] : 0;
    }

    /// <summary>
    /// Opens the next area, or the extraction point after the last one.
    /// </summary>
    public void IncreaseAreaProgress()
    {
        if (reachedAreaId <= MaxAreaId)
        {
            reachedAreaId++;
        }

        FlurryWrapper.LogUnlockedLocation(reachedAreaId, curLevel, curXP, xpBySource[XPFromMissions], xpBySource[XPFromCrates], xpBySource[XPFromUpgrades], xpBySource[XPFromChallenges], totalMissionsPlayed, isPayer);
        UnityAnalyticsWrapper.LogUnlockedLocation(reachedAreaId, curLevel, curXP, xpBySource[XPFromMissions], xpBySource[XPFromCrates], xpBySource[XPFromUpgrades], xpBySource[XPFromChallenges], totalMissionsPlayed, isPayer);

        Save();
    }

    /// <summary>
    /// Puts an owned area under attack and restarts the attack timer. Returns the area, or -1
    /// when no area is owned or one is already under attack.
    /// </summary>
    public int AttackLocation()
    {
        if (locationUnderAttack >= 0 || reachedAreaId < 1)
        {
            return -1;
        }

        locationUnderAttack = UnityEngine.Random.Range(0, reachedAreaId);
        locationUnderAttackTime = DateTime.Now;

        FlurryWrapper.LogDisplayedOverRunMission();
        UnityAnalyticsWrapper.LogDisplayedOverRunMission();

        Save();

        return locationUnderAttack;
    }

    /// <summary>
    /// The end of a mission, won or lost: a new day, the round's soft currency and XP credited
    /// (on a win with the mission's reward and a defended area's bonus added), then saved.
    /// </summary>
    public void IncreaseDay(bool success)
    {
        day++;
        totalMissionsPlayed++;

        ProgressionBalance balance = ProgressionBalance.Instance;
        if (success)
        {
            // An area already passed pays the smaller XP of an old location.
            roundXP += lastAreaId < reachedAreaId ? balance.OldLocationXPGain[lastAreaId] : balance.MissionXPGain[lastAreaId];
            roundSoftCurrency += balance.MissionSCGain[lastAreaId];

            if (lastAreaId == locationUnderAttack)
            {
                roundXP += balance.LocationUnderAttackXPGain[ReachedAreaIdSafe];
                roundSoftCurrency += balance.LocationUnderAttackSCGain[ReachedAreaIdSafe];
            }
        }

        AddSoftCurrency(roundSoftCurrency, false);
        AddXP(roundXP, XPFromMissions, false);

        string primaryWeapon = WeaponName(weapon0Id);
        string secondaryWeapon = WeaponName(weapon1Id);
        // The first missions, up to the end of the tutorials (area 0 at level 6, when the ads
        // begin), are logged as FTUE plays.
        if (areaLevels[0] < 6)
        {
            FlurryWrapper.LogFTUEPlay(lastAreaId, curLevel, success, primaryWeapon, secondaryWeapon, kills, headshots, scopeKills, totalMissionsPlayed, isPayer);
            UnityAnalyticsWrapper.LogFTUEPlay(lastAreaId, curLevel, success, primaryWeapon, secondaryWeapon, kills, headshots, scopeKills, totalMissionsPlayed, isPayer);
        }
        else
        {
            FlurryWrapper.LogPlayedMission(lastAreaId, curLevel, success, primaryWeapon, secondaryWeapon, kills, headshots, scopeKills, totalMissionsPlayed, isPayer);
            UnityAnalyticsWrapper.LogPlayedMission(lastAreaId, curLevel, success, primaryWeapon, secondaryWeapon, kills, headshots, scopeKills, totalMissionsPlayed, isPayer);
        }

        Save();
    }

    /// <summary>
    /// A won mission: the area's level and the loot crate count go up, and a defended area is
    /// safe again until the attack timer runs out anew.
    /// </summary>
    public void IncreaseMissionProgress()
    {
        areaLevels[lastAreaId]++;
        nextCrateMissionCount++;

        if (lastAreaId == locationUnderAttack)
        {
            locationUnderAttack = -1;
            locationUnderAttackTime = DateTime.Now;

            FlurryWrapper.LogPlayedOverRunMission();
            UnityAnalyticsWrapper.LogPlayedOverRunMission();
        }

        Save();
    }

    /// <summary>
    /// A lost mission moves no progress; IncreaseDay(false) has already credited the round.
    /// </summary>
    public void MissionFail()
    {
    }

    string WeaponName(int weaponId)
    {
        return weaponId >= 0 ? WeaponLibrary.Instance[weaponId].Name : "None";
    }

    #endregion

    #region The round

    /// <summary>
    /// Drops the previous scene's weapons and enemy manager.
    /// </summary>
    public void ClearReferences()
    {
        weapon0 = null;
        weapon1 = null;
        curWeapon = null;
        nextWeapon = null;
        enemyManager2D = null;
    }

    /// <summary>
    /// Starts the round: counts and life reset, both loaded weapons set up with their upgrades,
    /// the first one taken out, the enemies started.
    /// </summary>
    public void PrepareForRound(WeaponLoader weaponLoader)
    {
        roundXP = 0f;
        roundSoftCurrency = 0;
        roundPotentialKills = 0;
        kills = 0;
        headshots = 0;
        scopeKills = 0;
        life = StartLife;

        StartRound(weapon0);
        StartRound(weapon1);

        nextWeapon = null;
        curWeapon = weapon0 != null ? weapon0 : weapon1;
        fireSelector = weaponLoader.FireSelector;
        TakeOut(curWeapon);

        enemyManager2D.StartRound();
    }

    void StartRound(Weapon weapon)
    {
        if (weapon != null)
        {
            weapon.StartRound(CheckWeaponLevel(weapon.Id), CheckWeaponUpgrade(weapon.Id, 0), CheckWeaponUpgrade(weapon.Id, 1), CheckWeaponUpgrade(weapon.Id, 2), CheckWeaponUpgrade(weapon.Id, 3));
        }
    }

    /// <summary>
    /// WeaponLoader leaves the weapons inactive; the one in hand is the active one, and the fire
    /// selector shows its modes.
    /// </summary>
    void TakeOut(Weapon weapon)
    {
        weapon.gameObject.SetActive(true);
        weapon.TakeOut();
        fireSelector.Refresh(weapon.StatFireModeFull, weapon.StatFireModeBurst, weapon.StatFireModeSingle, weapon.CurFireMode);
    }

    public void PullTrigger()
    {
        curWeapon.PullTrigger();
    }

    public void ReleaseTrigger()
    {
        curWeapon.ReleaseTrigger();
    }

    public void Reload()
    {
        curWeapon.Reload();
    }

    public void SwitchFireMode()
    {
        curWeapon.SwitchFireMode();
        fireSelector.Refresh(curWeapon.CurFireMode);
    }

    public void ToggleIronSight()
    {
        curWeapon.ToggleIronSight();
    }

    /// <summary>
    /// slotId -1 switches to the other weapon. The weapon in hand is put away and the other one is
    /// taken out when that has finished (OnWeaponEvent). Returns whether the weapon that will be
    /// in hand is iron-sighted.
    /// </summary>
    public bool SwapWeapons(int slotId)
    {
        Weapon other;
        if (slotId < 0)
        {
            other = curWeapon == weapon0 ? weapon1 : weapon0;
        }
        else
        {
            other = slotId == 0 ? weapon0 : weapon1;
        }

        if (other == null || other == curWeapon || !curWeapon.CanBeSwapped || !curWeapon.PutAway())
        {
            return curWeapon.IsIronSighted1;
        }

        nextWeapon = other;
        return other.IsIronSighted1;
    }

    public void OnWeaponEvent(Weapon weapon, int eventId)
    {
        if (eventId == Weapon.PUT_AWAY && weapon == curWeapon && nextWeapon != null)
        {
            weapon.gameObject.SetActive(false);
            curWeapon = nextWeapon;
            nextWeapon = null;
            TakeOut(curWeapon);
        }
    }

    /// <summary>
    /// True while a loaded weapon has ammo left.
    /// </summary>
    public bool CheckAmmo()
    {
        return (weapon0 != null && weapon0.TotalAmmoLeft > 0) || (weapon1 != null && weapon1.TotalAmmoLeft > 0);
    }

    /// <summary>
    /// Called after a shot that emptied the firing weapon; with no ammo left at all the give-up
    /// button is shown.
    /// </summary>
    public void RanOutOfAmmo()
    {
        if (!CheckAmmo())
        {
            GameScreen gs = UISystem.Instance.CurScreen as GameScreen;
            if (gs != null) gs.OnNoAmmoLeft();
        }
    }

    /// <summary>
    /// An enemy broke through; the mission fails when life runs out.
    /// </summary>
    public void TakeDamage(Enemy enemy, int damage)
    {
        life = Mathf.Max(life - damage, 0);

        if (OnLifeChangedCallback != null)
        {
            OnLifeChangedCallback(-damage);
        }

        if (life <= 0)
        {
            GameManager.Instance.FailLevel();
        }
    }

    /// <summary>
    /// Whether that much damage would end the player's life; nothing is taken.
    /// </summary>
    public bool CheckDamage(int damage)
    {
        return damage >= life;
    }

    /// <summary>
    /// An enemy's reward, credited with the round in IncreaseDay.
    /// </summary>
    public void AddScore(int reward)
    {
        roundSoftCurrency += reward;
    }

    public void AddKills(int count, bool headshot, bool scoped)
    {
        kills += count;
        if (headshot)
        {
            headshots += count;
        }
        if (scoped)
        {
            scopeKills += count;
        }
    }

    public void ChallengeAddKill(int count, int weaponId)
    {
        ChallengeAdd(count, weaponId, (int)DailyChallengeType.Kills, (int)DailyChallengeType.WeaponKills);
    }

    public void ChallengeAddHeadshot(int count, int weaponId)
    {
        ChallengeAdd(count, weaponId, (int)DailyChallengeType.Headshots, (int)DailyChallengeType.WeaponHeadshots);
    }

    public void ChallengeAddOpenCrate(int count)
    {
        ChallengeAdd(count, -1, (int)DailyChallengeType.OpenCrates, -1);
    }

    /// <summary>
    /// Counts for every daily and general challenge not yet collected that counts kind, or
    /// weaponKind with weaponId. The daily and general kinds share their values.
    /// </summary>
    void ChallengeAdd(int count, int weaponId, int kind, int weaponKind)
    {
        ChallengeLibrary library = ChallengeLibrary.Instance;
        for (int i = 0; i < DailyChallengeCount; i++)
        {
            int type = (int)library.Daily[dailyChallengeIds[i]].Type;
            if (dailyChallengeCounts[i] >= 0 && (type == kind || (type == weaponKind && dailyChallengeWeapons[i] == weaponId)))
            {
                dailyChallengeCounts[i] += count;
            }
        }
        for (int i = 0; i < generalChallengeCounts.Length; i++)
        {
            int type = (int)library.General[i].Type;
            if (generalChallengeCounts[i] >= 0 && (type == kind || (type == weaponKind && library.GeneralChallengeWeapon(i) == weaponId)))
            {
                generalChallengeCounts[i] += count;
            }
        }
    }

    #endregion
}
