/*
 * Defines the daily and general challenge tables and picks the day's daily challenges.
 * ChooseDailyChallenges draws four ids and turns the two weapon placeholders into per-weapon ids.
 * The two private builders cut the weapon entries off the end of each table and regenerate
 * kills/headshots pairs for 20 weapons from WeaponMultiplier. GeneralChallengeWeapon maps a
 * general id back to its weapon using that same pair layout.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ChallengeLibraryItem
{
    public string Name;
    public string Description;
    public int Count;
    public int Reward;
    public int[] Counts;
    public int[] Rewards;
    public int RewardType;
}

[System.Serializable]
public class DailyChallengeLibraryItem : ChallengeLibraryItem
{
    public DailyChallengeType Type;
}

[System.Serializable]
public class GeneralChallengeLibraryItem : ChallengeLibraryItem
{
    public GeneralChallengeType Type;
}

public class ChallengeLibrary : ScriptableObject
{
    private static ChallengeLibrary instance;
	public static ChallengeLibrary Instance
	{
		get { return instance; }
	}

    public DailyChallengeLibraryItem[] Daily;
    public GeneralChallengeLibraryItem[] General;

    /// <summary>
    /// Base value per weapon index 0..19; the builders scale it into the counts and rewards of that
    /// weapon's kills and headshots challenges.
    /// </summary>
    private int[] WeaponMultiplier = new int[20]
    {
        90,
        30,
        75,
        32,
        48,
        190,
        200,
        50,
        200,
        60,
        50,
        60,
        60,
        225,
        225,
        225,
        200,
        250,
        250,
        300,
    };

    void OnEnable()
    {
        instance = this;
    }

    /// <summary>
    /// Returns two List&lt;int&gt; in an object[]: the four chosen challenge ids, and for each slot
    /// the weapon index or -1.
    /// </summary>
    public object[] ChooseDailyChallenges(int latestWeaponId, bool ftue = false)
    {
        List<int> challengeIds = new List<int>();

        if (!ftue)
        {
            int count = 7;
            for (int i = 0; i < count; i++)
            {
                challengeIds.Add(i);
            }

            // Removing random entries until four remain keeps the survivors in ascending order;
            // the first-time path always uses 0..3, so no weapon placeholder appears there.
            while (challengeIds.Count > 4)
            {
                challengeIds.RemoveAt(UnityEngine.Random.Range(0, challengeIds.Count));
            }
        }
        else
        {
            challengeIds.Add(0);
            challengeIds.Add(1);
            challengeIds.Add(2);
            challengeIds.Add(3);
        }

        List<int> latestWeaponChallengeIds = new List<int>();
        
        // Ids 5 and 6 are placeholders for a weapon kills or headshots challenge. They become 5 +
        // 2w and 6 + 2w, which address weapon w's pair when the weapon pairs start at index 5. The
        // weapon is drawn from 0..latestWeaponId-1. For example, weapon 2 turns id 5 into 9.
        for (int i = 0; i < 4; i++)
        {
            if (challengeIds[i] == 5)
            {
                int weaponIndex = UnityEngine.Random.Range(0, latestWeaponId);
                challengeIds[i] = 5 + weaponIndex * 2;
                latestWeaponChallengeIds.Add(weaponIndex);
            }
            else if (challengeIds[i] == 6)
            {
                int weaponIndex = UnityEngine.Random.Range(0, latestWeaponId);
                challengeIds[i] = 6 + weaponIndex * 2;
                latestWeaponChallengeIds.Add(weaponIndex);
            }
            else
            {
                // -1 indicates that the challenge has no weapon id
                latestWeaponChallengeIds.Add(-1);
            }
        }

        return new object[2] { challengeIds, latestWeaponChallengeIds };
    }

    /// <summary>
    /// The weapon a general challenge names, or -1: the kills/headshots pairs follow the other
    /// kinds, weapon by weapon, as AddGeneralWeaponChallengesToTheList appends them.
    /// </summary>
    public int GeneralChallengeWeapon(int id)
    {
        int startingId = System.Array.FindIndex(General, item => item.Type == GeneralChallengeType.WeaponKills);
        // Kills and headshots of one weapon share a weapon index; e.g. with pairs starting at 8,
        // ids 12 and 13 both give (id - 8) / 2 = 2.
        return startingId >= 0 && id >= startingId ? (id - startingId) / 2 : -1;
    }

    /// <summary>
    /// Everything from the first WeaponKills entry to the end is dropped before the 20 pairs are
    /// appended, so rebuilding replaces the weapon entries instead of duplicating them. Each pair
    /// is ordered kills first, then headshots.
    /// </summary>
    private void AddDailyWeaponChallengesToTheList()
    {
        List<DailyChallengeLibraryItem> list = new List<DailyChallengeLibraryItem>(Daily);

        int startingId = -1;
        int count = list.Count;
        for (int i = 0; i < count; i++)
        {
            if (list[i].Type == DailyChallengeType.WeaponKills)
            {
                startingId = i;
                break;
            }
        }
        if (startingId >= 0)
        {
            list.RemoveRange(startingId, count - startingId);
        }

        for (int i = 0; i < 20; i++)
        {
            DailyChallengeLibraryItem item = new DailyChallengeLibraryItem();
            item.Type = DailyChallengeType.WeaponKills;
            item.RewardType = 0;
            // RoundToInt rounds halves to even. With multiplier 90, kills gives count 45 and
            // reward 4.5 → 4, plus 15 = 19. Headshots gives count 22.5 → 22 and reward 1.8 → 2,
            // plus 4 = 6.
            item.Count = Mathf.RoundToInt(WeaponMultiplier[i] / 2f);
            item.Reward = Mathf.RoundToInt((WeaponMultiplier[i] / 10f) / 2f) + 15;
            item.Name = "Kill " + item.Count + " zombies with YYY";
            item.Description = "Kill " + item.Count + " zombies with YYY";
            list.Add(item);

            DailyChallengeLibraryItem item2 = new DailyChallengeLibraryItem();
            item2.Type = DailyChallengeType.WeaponHeadshots;
            item2.RewardType = 1;
            item2.Count = Mathf.RoundToInt(WeaponMultiplier[i] / 4f);
            item2.Reward = Mathf.RoundToInt((WeaponMultiplier[i] / 10f) / 5f) + 4;
            item2.Name = "Execute " + item2.Count + " headshots with YYY";
            item2.Description = "Execute " + item2.Count + " headshots with YYY";
            list.Add(item2);
        }

        Daily = list.ToArray();
    }   

    private void AddGeneralWeaponChallengesToTheList()
    {
        List<GeneralChallengeLibraryItem> list = new List<GeneralChallengeLibraryItem>(General);

        int startingId = -1;
        int count = list.Count;
        for (int i = 0; i < count; i++)
        {
            if (list[i].Type == GeneralChallengeType.WeaponKills)
            {
                startingId = i;
                break;
            }
        }
        if (startingId >= 0)
        {
            list.RemoveRange(startingId, count - startingId);
        }

        for (int i = 0; i < 20; i++)
        {
            GeneralChallengeLibraryItem item = new GeneralChallengeLibraryItem();
            item.Type = GeneralChallengeType.WeaponKills;
            item.Name = "Kill XXX zombies with YYY";
            item.Description = "Kill XXX zombies with YYY";
            item.RewardType = 0;
            // Three tiers use integer division. With multiplier 90, kills counts are 225, 450 and
            // 900, and rewards are 37, 45 and 60. Headshots counts are 112, 225 and 450, and
            // rewards are 6, 7 and 8.
            item.Counts = new int[3] { WeaponMultiplier[i] * 10 / 4, WeaponMultiplier[i] * 10 / 2, WeaponMultiplier[i] * 10 };
            item.Rewards = new int[3] { WeaponMultiplier[i] / 4 + 15, WeaponMultiplier[i] / 3 + 15, WeaponMultiplier[i] / 2 + 15 };
            list.Add(item);

            GeneralChallengeLibraryItem item2 = new GeneralChallengeLibraryItem();
            item2.Type = GeneralChallengeType.WeaponHeadshots;
            item2.Name = "Execute XXX headshots with YYY";
            item2.Description = "Execute XXX headshots with YYY";
            item2.RewardType = 1;
            item2.Counts = new int[3] { WeaponMultiplier[i] * 5 / 4, WeaponMultiplier[i] * 5 / 2, WeaponMultiplier[i] * 5 };
            item2.Rewards = new int[3] { WeaponMultiplier[i] / 10 / 4 + 4, WeaponMultiplier[i] / 10 / 3 + 4, WeaponMultiplier[i] / 10 / 2 + 4 };
            list.Add(item2);
        }

        General = list.ToArray();
    }
}
