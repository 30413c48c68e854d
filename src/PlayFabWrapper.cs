using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Cloud save: signs in with Facebook, syncs Player's saved keys with the PlayFab save of that user (a
/// conflict is left to the player), and once that is settled stores the token under "facebookToken".
/// </summary>
public class PlayFabWrapper : MonoBehaviour
{
    public CloudSaveUI CloudSaveUI;

    // Whether this run's login has settled (the cloud had no save, the saves were equal, or the player
    // chose); until then no save is uploaded, even with a stored token.
    static bool settled;

    // The keys Player.Save writes, by PlayerPrefs type (PlayerPrefsX bools are ints).
    static readonly string[] IntKeys = { "playerExists", "softCurrency", "hardCurrency", "premiumCurrency", "weapon0Id", "weapon1Id",
        "lastAccessedWeapon", "reachedAreaId", "day", "totalMissionsPlayed", "nextCrateMissionCount", "locationUnderAttack",
        "cappedAreaNotificationShown", "freeCrateReportedToAnalytics", "specialOfferShown", "specialOfferId", "specialOfferPurchased",
        "isPayer", "totalPurchases", "deviceNotificationsSuggested", "deviceNotificationsDenied", "debugLocalNotificationStep", "tutorialTabState",
        "dailyChallengesCompleted", "generalChallengesCompleted" };
    static readonly string[] FloatKeys = { "curXP", "xpFromMissions", "xpFromCrates", "xpFromUpgrades", "xpFromChallenges", "specialOfferDiscount" };
    static readonly string[] StringKeys = { "weapons", "weaponLevels", "weaponUpgrades", "areaLevels", "crateRewardList", "locationUnderAttackTime",
        "freeCrateTime", "specialOfferTime", "lastPurchaseTime", "installDate", "notifications", "tutorialProgress", "saveDate",
        "dailyChallengeIds", "dailyChallengeWeapons", "dailyChallengeCounts", "dailyChallengeTime", "generalChallengeCounts", "generalChallengeTiers" };

    /// <summary>
    /// onDone gets whether the save was taken from the cloud; after an error it comes when the
    /// error window closes.
    /// </summary>
    public void Login(Action<bool> onDone)
    {
        Action<bool> done = fromCloud => { this.CloudSaveUI.HideLoadingWindow(); onDone(fromCloud); };
        Action<string> fail = error => { this.CloudSaveUI.HideLoadingWindow(); this.CloudSaveUI.ShowErrorWindow(0, "Cloud Save", error, () => onDone(false)); };
        settled = false;
        this.CloudSaveUI.ShowLoadingWindow("Please wait...");
        FacebookLogin.LogIn(token =>
        {
            Action settle = () => { PlayerPrefs.SetString("facebookToken", token); settled = true; };
            PlayFab.GetSave(token, cloudSave =>
            {
                Dictionary<string, string> localSave = LocalSave();
                Action useLocal = () => PlayFab.SetSave(token, localSave, () => { settle(); done(false); }, fail);
                if (cloudSave == null)
                {
                    useLocal();
                    return;
                }
                CloudSaveConflictData local = Summary(localSave), cloud = Summary(cloudSave);
                if (local.date == cloud.date && local.totalMissionsPlayed == cloud.totalMissionsPlayed
                    && local.locationsUnlocked == cloud.locationsUnlocked && local.weaponsUnlocked == cloud.weaponsUnlocked)
                {
                    settle();
                    done(false);
                    return;
                }
                this.CloudSaveUI.HideLoadingWindow();
                this.CloudSaveUI.ShowConflictWindow(local, cloud,
                    () => { this.CloudSaveUI.HideConflictWindow(); this.CloudSaveUI.ShowLoadingWindow("Please wait..."); useLocal(); },
                    () => { this.CloudSaveUI.HideConflictWindow(); settle(); LoadSave(cloudSave); onDone(true); });
            }, fail);
        }, fail);
    }

    /// <summary>
    /// While a token is stored and this run's login has settled, the cloud gets each local save
    /// (Player.Save calls it).
    /// </summary>
    public static void Upload()
    {
        if (settled && PlayerPrefs.HasKey("facebookToken"))
        {
            PlayFab.SetSave(PlayerPrefs.GetString("facebookToken"), LocalSave(), () => { }, error => Debug.Log(error));
        }
    }

    static Dictionary<string, string> LocalSave()
    {
        Dictionary<string, string> save = new Dictionary<string, string>();
        foreach (string key in IntKeys) save[key] = PlayerPrefs.GetInt(key).ToString();
        foreach (string key in FloatKeys) save[key] = PlayerPrefs.GetFloat(key).ToString(CultureInfo.InvariantCulture);
        foreach (string key in StringKeys) save[key] = PlayerPrefs.GetString(key, "0");
        return save;
    }

    static void LoadSave(Dictionary<string, string> save)
    {
        foreach (string key in IntKeys) PlayerPrefs.SetInt(key, int.Parse(save[key]));
        foreach (string key in FloatKeys) PlayerPrefs.SetFloat(key, float.Parse(save[key], CultureInfo.InvariantCulture));
        foreach (string key in StringKeys) PlayerPrefs.SetString(key, save[key]);
        PlayerPrefs.Save();
        Player.Instance.Load();
    }

    // Locations are the areas reached; weapons are owned when their flag is 1.
    static CloudSaveConflictData Summary(Dictionary<string, string> save)
    {
        CloudSaveConflictData data = new CloudSaveConflictData();
        data.date = DateTime.FromBinary(long.Parse(save["saveDate"]));
        data.totalMissionsPlayed = int.Parse(save["totalMissionsPlayed"]);
        data.locationsUnlocked = int.Parse(save["reachedAreaId"]) + 1;
        data.weaponsUnlocked = Array.FindAll(save["weapons"].Split(','), w => w == "1").Length;
        return data;
    }
}
