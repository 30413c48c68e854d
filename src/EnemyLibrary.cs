using UnityEngine;

public class EnemyLibrary : ScriptableObject
{
    private static EnemyLibrary instance;
    public static EnemyLibrary Instance
    {
        get { return instance; }
    }

    public string BalanceDataVersion;

    /// <summary>
    /// Indexed by enemy id, the same id as EnemyManager.EnemyPrefabs.
    /// </summary>
    public EnemyLibraryEnemyStats[] Stats;

    /// <summary>
    /// Indexed by area id.
    /// </summary>
    public EnemyAreaSpawn[] Spawns;

    /// <summary>
    /// Mission weights: ten for area 0, then ten for every other area.
    /// </summary>
    public float[] LocalDifficulty;

    // Damage factor ranges per body part (the callers spell them so).
    public float EnemyLHelmetMulitplier0;
    public float EnemyLHelmetMulitplier1;
    public float EnemyHHelmetMulitplier0;
    public float EnemyHHelmetMulitplier1;
    public float EnemyArmorMulitplier0;
    public float EnemyArmorMulitplier1;
    public float EnemyLegMulitplier0;
    public float EnemyLegMulitplier1;
    public float EnemyArmMulitplier0;
    public float EnemyArmMulitplier1;

    void OnEnable()
    {
        instance = this;
    }
}
