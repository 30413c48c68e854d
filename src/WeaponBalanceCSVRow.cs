/// <summary>
/// One row of the weapons sheet, its columns in the order of these fields; an array column holds
/// its values separated by '|'.
/// </summary>
public class WeaponBalanceCSVRow
{
    public float[] Damage;
    public float[] HeadDamage;
    public float Accuracy;
    public float ReloadSpeed;
    public int TotalAmmo;
    public float[] DamageUpgrade;
    public float[] AccuracyUpgrade;
    public float[] ReloadSpeedUpgrade;
    public int[] TotalAmmoUpgrade;
    public float CritMultiplier;
    public float CritChance;
    public float AssistedReload;
    public int MagazineSize;
    public float[] CritMultiplierUpgrade;
    public float[] CritChanceUpgrade;
    public float[] AssistedReloadUpgrade;
    public int[] MagazineSizeUpgrade;
    public float Recoil;
    public float RecoilCompensation;
}
