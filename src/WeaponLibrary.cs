using UnityEngine;

public class WeaponLibrary : ScriptableObject
{
    private static WeaponLibrary instance;
    public static WeaponLibrary Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// "YYMMDD" and a source tag; BalanceLoader compares the first word with a sheet's version.
    /// </summary>
    public string BalanceDataVersion;

    /// <summary>
    /// Indexed by weapon id, the same id as the ProgressionBalance weapon tables.
    /// </summary>
    public WeaponLibraryItem[] Weapons;

    /// <summary>
    /// Weapon id to prefab, model and sprite index.
    /// </summary>
    public int[] Order;

    public int[] UpgradeCost;

    void OnEnable()
    {
        instance = this;
    }

    public WeaponLibraryItem this[int id]
    {
        get { return Weapons[id]; }
    }

    public WeaponLibraryItem GetWeapon(int id)
    {
        return Weapons[id];
    }

    /// <summary>
    /// The value shown for stat 0 damage, 1 accuracy, 2 reload speed or 3 total ammo at upgrade
    /// level 0..5, with the upgrades applied as Weapon.StartRound applies them. Higher is better:
    /// accuracy shows 100 minus the aimed dispersion in hundredths, reload speed shows reloads per
    /// minute.
    /// </summary>
    public float CalculateVisStat(int weaponId, int statId, int level, bool leveled = false)
    {
        WeaponLibraryItem item = Weapons[weaponId];
        switch (statId)
        {
            case 0:
                return (item.BaseDamage0 + item.BaseDamage1) / 2f + Upgrade(item.DamageUpgrade, level, leveled);
            case 1:
                return 100f - 100f * (item.BaseAccuracy0 + Upgrade(item.AccuracyUpgrade, level, leveled));
            case 2:
                return 60f / (item.BaseReloadSpeed + Upgrade(item.ReloadSpeedUpgrade, level, leveled));
            default:
                return item.BaseTotalAmmo + (leveled ? 5 * item.TotalAmmoUpgrade[0] + item.TotalAmmoUpgrade[1] : level * item.TotalAmmoUpgrade[0]);
        }
    }

    /// <summary>
    /// What the next upgrade step adds to the shown value; at level 5 it is what the weapon
    /// level-up adds, and once levelled nothing.
    /// </summary>
    public float NextUpgradeValue(int weaponId, int statId, int level, bool leveled = false)
    {
        if (leveled)
        {
            return 0f;
        }
        if (level >= 5)
        {
            return CalculateVisStat(weaponId, statId, 5, true) - CalculateVisStat(weaponId, statId, 5);
        }
        return CalculateVisStat(weaponId, statId, level + 1) - CalculateVisStat(weaponId, statId, level);
    }

    /// <summary>
    /// The perk of stat statId as text: 0 crit damage, 1 crit chance, 2 assisted reload (its time
    /// in seconds), 3 magazine capacity. A perk grows at stat level 5 and again with the level-up.
    /// </summary>
    public string CurPerkValue(int weaponId, int statId, int level, bool leveled)
    {
        WeaponLibraryItem item = Weapons[weaponId];
        switch (statId)
        {
            case 0:
                return "x" + (item.BaseCritMultiplier + Perk(item.CritMultiplierUpgrade, level, leveled)).ToString("0.##");
            case 1:
                return (100f * (item.BaseCritChance + Perk(item.CritChanceUpgrade, level, leveled))).ToString("0.#") + "%";
            case 2:
                // 100 or more turns the assistant off; below, it scales the reload time.
                float assisted = item.BaseAssistedReloadSpeed + Perk(item.AssistedReloadSpeedUpgrade, level, leveled);
                if (assisted >= 100f)
                {
                    return "off";
                }
                return ((item.BaseReloadSpeed + Upgrade(item.ReloadSpeedUpgrade, level, leveled)) * assisted).ToString("0.#") + " s";
            default:
                int magazineSize = item.BaseMagazineSize;
                if (item.MagazineSizeUpgrade[0] >= 0)
                {
                    magazineSize += leveled ? item.MagazineSizeUpgrade[0] + item.MagazineSizeUpgrade[1] : (level >= 5 ? item.MagazineSizeUpgrade[0] : 0);
                }
                return magazineSize + " rounds";
        }
    }

    private static float Upgrade(float[] upgrade, int level, bool leveled)
    {
        return leveled ? 5f * upgrade[0] + upgrade[1] : level * upgrade[0];
    }

    private static float Perk(float[] perk, int level, bool leveled)
    {
        return leveled ? perk[0] + perk[1] : (level >= 5 ? perk[0] : 0f);
    }
}
