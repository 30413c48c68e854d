/// <summary>
/// The enemies of one area over its ten missions.
/// </summary>
[System.Serializable]
public class EnemyAreaSpawn
{
    /// <summary>
    /// Enemies over the area's missions, shared out by EnemyLibrary.LocalDifficulty.
    /// </summary>
    public float TargetCount;

    public int[] EnemyId;

    /// <summary>
    /// Per EnemyId entry: the stronger, the rarer and the later it comes.
    /// </summary>
    public float[] EnemyPower;

    /// <summary>
    /// Per mission 0..9: the enemies' life factor, and the time in seconds they spawn over.
    /// </summary>
    public float[] MissionDifficulty;
    public float[] MissionTime;

    public EnemyAreaSpawn()
    {
    }

    public EnemyAreaSpawn(float maxPatrol, float[] patrolGroup, int[] groups, float[] percentages, float[] levelRange)
    {
        TargetCount = maxPatrol;
        MissionTime = patrolGroup;
        EnemyId = groups;
        EnemyPower = percentages;
        MissionDifficulty = levelRange;
    }
}
