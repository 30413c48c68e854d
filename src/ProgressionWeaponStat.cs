/// <summary>
/// One weapon's six values: five upgrade steps, then the level-up. Prices are read as IntStat,
/// XP gains as FloatStat.
/// </summary>
[System.Serializable]
public class ProgressionWeaponStat
{
    public int[] IntStat;
    public float[] FloatStat;
}
