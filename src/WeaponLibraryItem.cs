using UnityEngine;

/// <summary>
/// One weapon's balance. Each *Upgrade array holds the value of one upgrade step, then what the
/// weapon level-up adds; accuracy is a dispersion and reload speed a time, so lower is better.
/// </summary>
[System.Serializable]
public class WeaponLibraryItem
{
    public int Id;
    public string Name;
    public Sprite Portrait;

    public float BaseDamage0;
    public float BaseDamage1;
    public float BaseHeadshotDamage0;
    public float BaseHeadshotDamage1;
    public float BaseAccuracy0;
    public float BaseAccuracy1;
    public float BaseReloadSpeed;
    public int BaseTotalAmmo;

    public float[] DamageUpgrade;
    public float[] AccuracyUpgrade;
    public float[] ReloadSpeedUpgrade;
    public int[] TotalAmmoUpgrade;

    public float BaseCritMultiplier;
    public float BaseCritChance;
    // 100 or more: no assisted reload.
    public float BaseAssistedReloadSpeed;
    public int BaseMagazineSize;

    public float[] CritMultiplierUpgrade;
    public float[] CritChanceUpgrade;
    public float[] AssistedReloadSpeedUpgrade;
    // A negative first value: the magazine can't be upgraded.
    public int[] MagazineSizeUpgrade;

    public float Recoil;
    public float RecoilCompensation;
}
