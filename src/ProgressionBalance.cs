using UnityEngine;

/// <summary>
/// The economy. The 40-long tables are indexed by area id, the 20-long ones by weapon id.
/// </summary>
public class ProgressionBalance : ScriptableObject
{
    private static ProgressionBalance instance;
    public static ProgressionBalance Instance
    {
        get { return instance; }
    }

    public string BalanceDataVersion;

    /// <summary>
    /// XP each player level needs.
    /// </summary>
    public float[] LevelXP;

    public float[] MissionXPGain;
    public float[] LootCrateXPGain;
    public float[] FreeCrateXPGain;
    public float[] LocationUnderAttackXPGain;
    public float[] OldLocationXPGain;

    public int[] LootCrateHCGain;
    public int[] FreeCrateHCGain;

    public int[] MissionSCGain;
    public int[] LootCrateSCGain;
    public int[] FreeCrateSCGain;
    public int[] LocationUnderAttackSCGain;

    /// <summary>
    /// IntStat[0..4]: the price of the next upgrade step of a stat at that level; [5]: the level-up.
    /// </summary>
    public ProgressionWeaponStat[] WeaponUpgradeCost;
    public ProgressionWeaponStat[] WeaponUpgradeXPGain;

    /// <summary>
    /// Weapon 0 is free.
    /// </summary>
    public int[] WeaponPurchaseCost;

    public float[] StartingXP;
    public int[] StartingHC;
    public int[] StartingSC;

    /// <summary>
    /// The area id a weapon is sold from.
    /// </summary>
    public int[] WeaponUnlockLocations;

    // Shop tiers: soft currency packs, premium currency packs, special offers.
    public IAPTier[] SCTiers;
    public IAPTier[] PCTiers;
    public SOTier[] SOTiers;

    void OnEnable()
    {
        instance = this;
    }

    /// <summary>
    /// The last soft currency tier whose starting area is reached (tier 0 before any).
    /// </summary>
    public int GetCurTier(int reachedAreaId)
    {
        return TierId(SCTiers, reachedAreaId);
    }

    public IAPTier GetCurSCTier(int reachedAreaId)
    {
        return SCTiers[GetCurTier(reachedAreaId)];
    }

    /// <summary>
    /// The premium currency tier.
    /// </summary>
    public IAPTier GetCurHCTier(int reachedAreaId)
    {
        return PCTiers[TierId(PCTiers, reachedAreaId)];
    }

    /// <summary>
    /// Special offer tiers start where the soft currency tiers start.
    /// </summary>
    public SOTier GetCurSOTier(int reachedAreaId)
    {
        return SOTiers[GetCurTier(reachedAreaId)];
    }

    private static int TierId(IAPTier[] tiers, int reachedAreaId)
    {
        int tierId = 0;
        for (int i = 1; i < tiers.Length; i++)
        {
            if (tiers[i].StartingLocation <= reachedAreaId)
            {
                tierId = i;
            }
        }
        return tierId;
    }
}
