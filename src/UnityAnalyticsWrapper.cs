/*
 * Reports gameplay, purchase, ad, offer and onboarding events to Unity Analytics through static
 * methods that any code can call without a reference to this component. Each method that carries
 * data packs its arguments into a new string-keyed dictionary, then either sends it with
 * AnalyticsEvent.Custom under a fixed event name or, when IsEnabled is false, prints a
 * comma-separated line to the Unity console instead. Methods without data send only the event
 * name. The static flag is the only shared state, so changing it switches every later call at
 * once.
 */
using System;
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;

public class UnityAnalyticsWrapper : MonoBehaviour
{
    /// <summary>
    /// Read on every call and never cached; true sends events, false sends nothing and prints each
    /// one to the console instead. Starts true, and since it is public and static any code can
    /// change it at any time.
    /// </summary>
    public static bool IsEnabled = true;

    /// <summary>
    /// Keeps the host GameObject alive across scene loads; none of the static methods read this
    /// instance, so they work whether or not it exists.
    /// </summary>
    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    #region Analytics

    /// <summary>
    /// Sends "PlayedMission" with ten fields whose keys match the parameter names in PascalCase.
    /// The dictionary is built before the flag is checked, so it is created even when nothing is
    /// sent. The float counts go into the payload unrounded.
    /// </summary>
    public static void LogPlayedMission(int missionNumber, int xpLevel, bool success, string primaryWeaponUsed, string secondaryWeaponUsed, float zombiesKilled, float headshots, float killedWithScope, int timesPlayed, bool payer)
    {
        var Params = new Dictionary<string, object>();
        Params.Add("MissionNumber", missionNumber);
        Params.Add("XPLevel", xpLevel);
        Params.Add("Success", success);
        Params.Add("PrimaryWeaponUsed", primaryWeaponUsed);
        Params.Add("SecondaryWeaponUsed", secondaryWeaponUsed);
        Params.Add("ZombiesKilled", zombiesKilled);
        Params.Add("Headshots", headshots);
        Params.Add("KilledWithScope", killedWithScope);
        Params.Add("TimesPlayed", timesPlayed);
        Params.Add("Payer", payer);

        // In the console line, "F2" formats headshots 3.456 as "3.46" and killedWithScope 0.5 as
        // "0.50", using the current culture's decimal separator, while zombiesKilled uses default
        // float formatting, so 12 prints as "12".
        if (IsEnabled)
            AnalyticsEvent.Custom("PlayedMission", Params);
        else
            print("Unity PlayedMission:" + missionNumber + ", " + xpLevel + ", " + success + ", " + primaryWeaponUsed + ", " + secondaryWeaponUsed + ", " + zombiesKilled + ", " + headshots.ToString("F2") + ", " + killedWithScope.ToString("F2") + ", " + timesPlayed + ", " + payer);
    }

    /// <summary>
    /// The event is named "UnlockedLevel", not "UnlockedLocation", so reports must query that name;
    /// the location goes under the key "Location". Nothing here checks how the four XPGenerated
    /// values relate to xpOverall; all five are sent as given.
    /// </summary>
    public static void LogUnlockedLocation(int location, int xpLevel, float xpOverall, float xpGeneratedMissions, float xpGeneratedCrates, float xpGeneratedUpgrades, float xpGeneratedChallenges, int totalMissionsPlayed, bool payer)
    {
        var Params = new Dictionary<string, object>();
        Params.Add("Location", location);
        Params.Add("XPLevel", xpLevel);
        Params.Add("XPOverall", xpOverall);
        Params.Add("XPGeneratedMissions", xpGeneratedMissions);
        Params.Add("XPGeneratedCrates", xpGeneratedCrates);
        Params.Add("XPGeneratedUpgrades", xpGeneratedUpgrades);
        Params.Add("XPGeneratedChallenges", xpGeneratedChallenges);
        Params.Add("TotalMissionsPlayed", totalMissionsPlayed);
        Params.Add("Payer", payer);

        if (IsEnabled)
            AnalyticsEvent.Custom("UnlockedLevel", Params);
        else
            print("Unity UnlockedLevel:" + location + ", " + xpLevel + ", " + xpOverall + ", "+ xpGeneratedMissions + ", " + xpGeneratedCrates + ", " + xpGeneratedUpgrades + ", " + xpGeneratedChallenges + ", " + totalMissionsPlayed + ", "  + payer);
    }

    /// <summary>
    /// CreditzUsed and GoldUsed are sent as independent flags; nothing here stops both from being
    /// true or both false.
    /// </summary>
    public static void LogUnlockedWeapon(string weapon, int totalWeaponsUnlocked, int xpLevel, int totalMissionsPlayed, bool creditzUsed, bool goldUsed, bool payer)
    {
        var Params = new Dictionary<string, object>();
        Params.Add("Weapon", weapon);
        Params.Add("TotalWeaponsUnlocked", totalWeaponsUnlocked);
        Params.Add("XPLevel", xpLevel);
        Params.Add("TotalMissionsPlayed", totalMissionsPlayed);
        Params.Add("CreditzUsed", creditzUsed);
        Params.Add("GoldUsed", goldUsed);
        Params.Add("Payer", payer);

        if (IsEnabled)
            AnalyticsEvent.Custom("UnlockedWeapon", Params);
        else
            print("Unity UnlockedWeapon:" + weapon + ", " + xpLevel + ", " + totalMissionsPlayed + ", " + payer);
    }

    /// <summary>
    /// The smallest per-weapon payload: the weapon string plus XP level, missions played and the
    /// payer flag, each under its own key.
    /// </summary>
    public static void LogWeaponLevelUp(string weapon, int xpLevel, int totalMissionsPlayed, bool payer)
    {
        var Params = new Dictionary<string, object>();
        Params.Add("Weapon", weapon);
        Params.Add("XPLevel", xpLevel);
        Params.Add("TotalMissionsPlayed", totalMissionsPlayed);
        Params.Add("Payer", payer);

        if (IsEnabled)
            AnalyticsEvent.Custom("WeaponLevelUp", Params);
        else
            print("Unity WeaponLevelUp:" + weapon + ", " + xpLevel + ", " + totalMissionsPlayed + ", " + payer);
    }

    /// <summary>
    /// The level goes under the key "Level" rather than the "XPLevel" key used by the other events,
    /// so any query that groups events by XPLevel must treat this one separately.
    /// </summary>
    public static void LogXPLevelUp(int level, int totalMissionsPlayed, float xpGeneratedMissions, float xpGeneratedCrates, float xpGeneratedUpgrades, float xpGeneratedChallenges, bool payer)
    {
        var Params = new Dictionary<string, object>();
        Params.Add("Level", level);
        Params.Add("TotalMissionsPlayed", totalMissionsPlayed);
        Params.Add("XPGeneratedMissions", xpGeneratedMissions);
        Params.Add("XPGeneratedCrates", xpGeneratedCrates);
        Params.Add("XPGeneratedUpgrades", xpGeneratedUpgrades);
        Params.Add("XPGeneratedChallenges", xpGeneratedChallenges);
        Params.Add("Payer", payer);

        if (IsEnabled)
            AnalyticsEvent.Custom("XPLevelUp", Params);
        else
            print("Unity XPLevelUp:" + level + ", " + totalMissionsPlayed + ", " + xpGeneratedMissions + ", " + xpGeneratedCrates + ", " + xpGeneratedUpgrades + ", " + xpGeneratedChallenges + ", " + payer);
    }

    /// <summary>
    /// Events with no data pass no dictionary to AnalyticsEvent.Custom, so this code records
    /// nothing but the event name.
    /// </summary>
    public static void LogOpenedNormalCrate()
    {
        if (IsEnabled)
            AnalyticsEvent.Custom("OpenedNormalCrate");
        else
            print("Unity OpenedNormalCrate");
    }

    public static void LogOpenedAdditionalCrate()
    {
        if (IsEnabled)
            AnalyticsEvent.Custom("OpenedAdditionalCrate");
        else
            print("Unity OpenedAdditionalCrate");
    }

    /// <summary>
    /// Displayed and played over-run missions are separate event names, so their counts can be
    /// compared only across the two events.
    /// </summary>
    public static void LogDisplayedOverRunMission()
    {
        if (IsEnabled)
            AnalyticsEvent.Custom("DisplayedOverRunMission");
        else
            print("Unity DisplayedOverRunMission");
    }

    public static void LogPlayedOverRunMission()
    {
        if (IsEnabled)
            AnalyticsEvent.Custom("PlayedOverRunMission");
        else
            print("Unity PlayedOverRunMission");
    }

    public static void LogNotificationsShown()
    {
        if (IsEnabled)
            AnalyticsEvent.Custom("NotificationsShown");
        else
            print("Unity NotificationsShown");
    }

    /// <summary>
    /// The source string goes into the payload as given; if it is null, the dictionary still
    /// accepts it and the console line shows an empty value, because C# string concatenation treats
    /// null as empty.
    /// </summary>
    public static void LogNotificationsEnabled(string source)
    {
        var Params = new Dictionary<string, object>();
        Params.Add("Source", source);

        if (IsEnabled)
            AnalyticsEvent.Custom("NotificationsEnabled", Params);
        else
            print("Unity NotificationsEnabled:" + source);
    }

    /// <summary>
    /// Carries only level and payer, with nothing that identifies which challenge was reset.
    /// </summary>
    public static void LogDailyChallengeReset(int xpLevel, bool payer)
    {
        var Params = new Dictionary<string, object>();
        Params.Add("XPLevel", xpLevel);
        Params.Add("Payer", payer);

        if (IsEnabled)
            AnalyticsEvent.Custom("DailyChallengeReset", Params);
        else
            print("Unity DailyChallengeReset:" + xpLevel + ", " + payer);
    }

    /// <summary>
    /// Both challengeNumber and the running total come from the caller; this class keeps no count
    /// of its own, so a wrong total passed in is sent as is.
    /// </summary>
    public static void LogDailyChallengeCompleted(int challengeNumber, int totalDailyChallengesCompleted, int xpLevel, bool payer)
    {
        var Params = new Dictionary<string, object>();
        Params.Add("ChallengeNumber", challengeNumber);
        Params.Add("TotalDailyChallengesCompleted", totalDailyChallengesCompleted);
        Params.Add("XPLevel", xpLevel);
        Params.Add("Payer", payer);

        if (IsEnabled)
            AnalyticsEvent.Custom("DailyChallengeCompleted", Params);
        else
            print("Unity DailyChallengeCompleted:" + challengeNumber + ", " + totalDailyChallengesCompleted + ", " + xpLevel + ", " + payer);
    }

    /// <summary>
    /// Identifies the challenge by name and tier rather than by number, under "ChallengeName" and
    /// "ChallengeTier", alongside the caller's running total of general completions.
    /// </summary>
    public static void LogGeneralChallengeCompleted(string challengeName, int challengeTier, int totalGeneralChallengesCompleted, int xpLevel, bool payer)
    {
        var Params = new Dictionary<string, object>();
        Params.Add("ChallengeName", challengeName);
        Params.Add("ChallengeTier", challengeTier);
        Params.Add("TotalGeneralChallengesCompleted", totalGeneralChallengesCompleted);
        Params.Add("XPLevel", xpLevel);
        Params.Add("Payer", payer);

        if (IsEnabled)
            AnalyticsEvent.Custom("GeneralChallengeCompleted", Params);
        else
            print("Unity GeneralChallengeCompleted:" + challengeName + ", " + challengeTier + ", " + totalGeneralChallengesCompleted + ", " + xpLevel + ", " + payer);
    }

    /// <summary>
    /// Paired with DailyCrateOpened below; the two are separate event names with no shared key
    /// linking one crate's availability to its opening.
    /// </summary>
    public static void LogDailyCrateAvailable()
    {
        if (IsEnabled)
            AnalyticsEvent.Custom("DailyCrateAvailable");
        else
            print("Unity DailyCrateAvailable");
    }

    public static void LogDailyCrateOpened()
    {
        if (IsEnabled)
            AnalyticsEvent.Custom("DailyCrateOpened");
        else
            print("Unity DailyCrateOpened");
    }

    /// <summary>
    /// Sends the version under "Version" on every call; nothing here records that it was already
    /// sent, so callers decide when it counts as first.
    /// </summary>
    public static void LogFirstVersionTag(string version)
    {
        var Params = new Dictionary<string, object>();
        Params.Add("Version", version);

        if (IsEnabled)
            AnalyticsEvent.Custom("FirstVersionTag", Params);
        else
            print("Unity FirstVersionTag:" + version);
    }

    #endregion

    #region IAP

    /// <summary>
    /// Both the coinz and gold initiation events store the pack under the key "ID", so only the
    /// event name tells the two currencies apart.
    /// </summary>
    public static void LogInitiatedCoinz(string coinzPack)
    {
        var Params = new Dictionary<string, object>();
        Params.Add("ID", coinzPack);

        if (IsEnabled)
            AnalyticsEvent.Custom("InitiatedCoinz", Params);
        else
            print("Unity InitiatedCoinz:" + coinzPack);
    }

    public static void LogInitiatedGold(string goldPack)
    {
        var Params = new Dictionary<string, object>();
        Params.Add("ID", goldPack);

        if (IsEnabled)
            AnalyticsEvent.Custom("InitiatedGold", Params);
        else
            print("Unity InitiatedGold:" + goldPack);
    }

    /// <summary>
    /// PurchasedIAP, PurchasedCoinz and PurchasedGold build the same six-key payload and differ
    /// only in event name, so keeping their keys in step keeps the three events comparable.
    /// </summary>
    public static void LogPurchasedIAP(string packPurchased, int xpLevel, int daysSinceInstall, int totalWeaponsUnlocked, int totalMissionsPlayed, int totalPurchases)
    {
        var Params = new Dictionary<string, object>();
        Params.Add("ID", packPurchased);
        Params.Add("XPLevel", xpLevel);
        Params.Add("DaysSinceInstall", daysSinceInstall);
        Params.Add("TotalWeaponsUnlocked", totalWeaponsUnlocked);
        Params.Add("TotalMissionsPlayed", totalMissionsPlayed);
        Params.Add("TotalPurchases", totalPurchases);

        if (IsEnabled)
            AnalyticsEvent.Custom("PurchasedIAP", Params);
        else
            print("Unity PurchasedIAP:" + packPurchased + ", " + xpLevel + ", " + daysSinceInstall + ", " + totalMissionsPlayed);
    }

    public static void LogPurchasedCoinz(string packPurchased, int xpLevel, int daysSinceInstall, int totalWeaponsUnlocked, int totalMissionsPlayed, int totalPurchases)
    {
        var Params = new Dictionary<string, object>();
        Params.Add("ID", packPurchased);
        Params.Add("XPLevel", xpLevel);
        Params.Add("DaysSinceInstall", daysSinceInstall);
        Params.Add("TotalWeaponsUnlocked", totalWeaponsUnlocked);
        Params.Add("TotalMissionsPlayed", totalMissionsPlayed);
        Params.Add("TotalPurchases", totalPurchases);

        if (IsEnabled)
            AnalyticsEvent.Custom("PurchasedCoinz", Params);
        else
            print("Unity PurchasedCoinz:" + packPurchased + ", " + xpLevel + ", " + daysSinceInstall + ", " + totalMissionsPlayed);
    }

    public static void LogPurchasedGold(string packPurchased, int xpLevel, int daysSinceInstall, int totalWeaponsUnlocked, int totalMissionsPlayed, int totalPurchases)
    {
        var Params = new Dictionary<string, object>();
        Params.Add("ID", packPurchased);
        Params.Add("XPLevel", xpLevel);
        Params.Add("DaysSinceInstall", daysSinceInstall);
        Params.Add("TotalWeaponsUnlocked", totalWeaponsUnlocked);
        Params.Add("TotalMissionsPlayed", totalMissionsPlayed);
        Params.Add("TotalPurchases", totalPurchases);

        // With pack "p1", level 5, 2 days, 3 weapons, 40 missions and 1 purchase, the console
        // prints "Unity PurchasedGold:p1, 5, 2, 3, 40, 1".
        if (IsEnabled)
            AnalyticsEvent.Custom("PurchasedGold", Params);
        else
            print("Unity PurchasedGold:" + packPurchased + ", " + xpLevel + ", " + daysSinceInstall + ", " + totalWeaponsUnlocked + ", " + totalMissionsPlayed + ", " + totalPurchases);
    }

    /// <summary>
    /// The error text goes under "Error" exactly as given, so every distinct message wording
    /// becomes its own value in reports.
    /// </summary>
    public static void LogErrorIAP(string packPurchased, string error)
    {
        var Params = new Dictionary<string, object>();
        Params.Add("ID", packPurchased);
        Params.Add("Error", error);

        if (IsEnabled)
            AnalyticsEvent.Custom("ErrorIAP", Params);
        else
            print("Unity ErrorIAP:" + packPurchased + ", " + error);
    }

    #endregion

    #region AdX

    public static void LogViewedInterstitialAd()
    {
        if (IsEnabled)
            AnalyticsEvent.Custom("ViewedInterstitialAd");
        else
            print("Unity ViewedInterstitialAd");
    }

    public static void LogViewedRewardedAd()
    {
        if (IsEnabled)
            AnalyticsEvent.Custom("ViewedRewardedAd");
        else
            print("Unity ViewedRewardedAd");
    }

    /// <summary>
    /// Mission, crate and daily crate ads each have a Displayed and a Viewed event with no data, so
    /// each pair is linked only by its event names.
    /// </summary>
    public static void LogDisplayedMissionAd()
    {
        if (IsEnabled)
            AnalyticsEvent.Custom("DisplayedMissionAd");
        else
            print("Unity DisplayedMissionAd");
    }

    public static void LogViewedMissionAd()
    {
        if (IsEnabled)
            AnalyticsEvent.Custom("ViewedMissionAd");
        else
            print("Unity ViewedMissionAd");
    }

    public static void LogDisplayedCrateAd()
    {
        if (IsEnabled)
            AnalyticsEvent.Custom("DisplayedCrateAd");
        else
            print("Unity DisplayedCrateAd");
    }

    public static void LogViewedCrateAd()
    {
        if (IsEnabled)
            AnalyticsEvent.Custom("ViewedCrateAd");
        else
            print("Unity ViewedCrateAd");
    }

    public static void LogDisplayedDailyCrateAd()
    {
        if (IsEnabled)
            AnalyticsEvent.Custom("DisplayedDailyCrateAd");
        else
            print("Unity DisplayedDailyCrateAd");
    }

    public static void LogViewedDailyCrateAd()
    {
        if (IsEnabled)
            AnalyticsEvent.Custom("ViewedDailyCrateAd");
        else
            print("Unity ViewedDailyCrateAd");
    }

    #endregion

    #region New Offer Analytics

    /// <summary>
    /// String here is System.String, the same type as string; a null source prints as empty in the
    /// console line.
    /// </summary>
    public static void LogViewedShop(String source)
    {
        var Params = new Dictionary<string, object>();
        Params.Add("Source", source);

        if (IsEnabled)
            AnalyticsEvent.Custom("ViewedShop", Params);
        else
            print("Unity ViewedShop: " + source);
    }

    /// <summary>
    /// Uses the same six keys as the purchase events, so displayed and purchased starter pack
    /// events can be compared key by key.
    /// </summary>
    public static void LogDisplayedStarterPack(string id, int xpLevel, int daysSinceInstall, int totalWeaponsUnlocked, int totalMissionsPlayed, int totalPurchases)
    {
        var Params = new Dictionary<string, object>();
        Params.Add("ID", id);
        Params.Add("XPLevel", xpLevel);
        Params.Add("DaysSinceInstall", daysSinceInstall);
        Params.Add("TotalWeaponsUnlocked", totalWeaponsUnlocked);
        Params.Add("TotalMissionsPlayed", totalMissionsPlayed);
        Params.Add("TotalPurchases", totalPurchases);

        if (IsEnabled)
            AnalyticsEvent.Custom("DisplayedStarterPack", Params);
        else
            print("Unity DisplayedStarterPack:" + id + ", " + xpLevel + ", " + daysSinceInstall + ", " + totalMissionsPlayed);
    }

    public static void LogPurchasedStarterPack(string id, int xpLevel, int daysSinceInstall, int totalWeaponsUnlocked, int totalMissionsPlayed, int totalPurchases)
    {
        var Params = new Dictionary<string, object>();
        Params.Add("ID", id);
        Params.Add("XPLevel", xpLevel);
        Params.Add("DaysSinceInstall", daysSinceInstall);
        Params.Add("TotalWeaponsUnlocked", totalWeaponsUnlocked);
        Params.Add("TotalMissionsPlayed", totalMissionsPlayed);
        Params.Add("TotalPurchases", totalPurchases);

        if (IsEnabled)
            AnalyticsEvent.Custom("PurchasedStarterPack", Params);
        else
            print("Unity PurchasedStarterPack:" + id + ", " + xpLevel + ", " + daysSinceInstall + ", " + totalMissionsPlayed);
    }

    /// <summary>
    /// The tierId argument is stored under the key "LTOAreaIdentification", not under a tier name,
    /// so queries must use that key to split offers by tier.
    /// </summary>
    public static void LogDisplayedLimitedTimeOffer(string id, int tierId, int xpLevel, int daysSinceInstall, int totalWeaponsUnlocked, int totalMissionsPlayed, int totalPurchases)
    {
        var Params = new Dictionary<string, object>();
        Params.Add("ID", id);
        Params.Add("LTOAreaIdentification", tierId);
        Params.Add("XPLevel", xpLevel);
        Params.Add("DaysSinceInstall", daysSinceInstall);
        Params.Add("TotalWeaponsUnlocked", totalWeaponsUnlocked);
        Params.Add("TotalMissionsPlayed", totalMissionsPlayed);
        Params.Add("TotalPurchases", totalPurchases);

        if (IsEnabled)
            AnalyticsEvent.Custom("DisplayedLimitedTimeOffer", Params);
        else
            print("Unity DisplayedLimitedTimeOffer:" + id + ", " + tierId + ", " + xpLevel + ", " + daysSinceInstall + ", " + totalMissionsPlayed);
    }

    /// <summary>
    /// Mirrors the displayed offer payload key for key, including "LTOAreaIdentification", so each
    /// displayed offer can be matched to purchases by ID and that key.
    /// </summary>
    public static void LogPurchasedLimitedTimeOffer(string id, int tierId, int xpLevel, int daysSinceInstall, int totalWeaponsUnlocked, int totalMissionsPlayed, int totalPurchases)
    {
        var Params = new Dictionary<string, object>();
        Params.Add("ID", id);
        Params.Add("LTOAreaIdentification", tierId);
        Params.Add("XPLevel", xpLevel);
        Params.Add("DaysSinceInstall", daysSinceInstall);
        Params.Add("TotalWeaponsUnlocked", totalWeaponsUnlocked);
        Params.Add("TotalMissionsPlayed", totalMissionsPlayed);
        Params.Add("TotalPurchases", totalPurchases);

        if (IsEnabled)
            AnalyticsEvent.Custom("PurchasedLimitedTimeOffer", Params);
        else
            print("Unity PurchasedLimitedTimeOffer:" + id + ", " + tierId + ", " + xpLevel + ", " + daysSinceInstall + ", " + totalMissionsPlayed);
    }

    /// <summary>
    /// Same ten-key shape as LogPlayedMission except that "FTUENumber" replaces "TimesPlayed"; the
    /// separate "FTUEPlay" event name keeps these plays out of PlayedMission counts, and the
    /// console line rounds the same two floats with "F2".
    /// </summary>
    public static void LogFTUEPlay(int missionNumber, int xpLevel, bool success, string primaryWeaponUsed, string secondaryWeaponUsed, float zombiesKilled, float headshots, float killedWithScope, int FTUENumber, bool payer)
    {
        var Params = new Dictionary<string, object>();
        Params.Add("MissionNumber", missionNumber);
        Params.Add("XPLevel", xpLevel);
        Params.Add("Success", success);
        Params.Add("PrimaryWeaponUsed", primaryWeaponUsed);
        Params.Add("SecondaryWeaponUsed", secondaryWeaponUsed);
        Params.Add("ZombiesKilled", zombiesKilled);
        Params.Add("Headshots", headshots);
        Params.Add("KilledWithScope", killedWithScope);
        Params.Add("FTUENumber", FTUENumber);
        Params.Add("Payer", payer);

        if (IsEnabled)
            AnalyticsEvent.Custom("FTUEPlay", Params);
        else
            print("Unity FTUEPlay:" + missionNumber + ", " + xpLevel + ", " + success + ", " + primaryWeaponUsed + ", " + secondaryWeaponUsed + ", " + zombiesKilled + ", " + headshots.ToString("F2") + ", " + killedWithScope.ToString("F2") + ", " + FTUENumber + ", " + payer);
    }

    #endregion

    #region Challenge Messages

    /// <summary>
    /// Shown and continue presses for the OBB message are separate event names, giving one count
    /// for each with no key linking them.
    /// </summary>
    public static void LogOBBMessageShown()
    {
        if (IsEnabled)
            AnalyticsEvent.Custom("OBBMessageShown");
        else
            print("Unity OBBMessageShown");
    }

    public static void LogOBBContinueButton()
    {
        if (IsEnabled)
            AnalyticsEvent.Custom("OBBContinueButton");
        else
            print("Unity OBBContinueButton");
    }

    /// <summary>
    /// Like every method here, it checks IsEnabled at call time, so the flag's value at that moment
    /// decides whether this event is sent or printed.
    /// </summary>
    public static void LogInitialPlayButton()
    {
        if (IsEnabled)
            AnalyticsEvent.Custom("InitialPlayButton");
        else
            print("Unity InitialPlayButton");
    }

    #endregion
}
