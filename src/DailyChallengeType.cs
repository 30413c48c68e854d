/// <summary>
/// What a daily challenge counts. The weapon kinds count only with the row's weapon; the
/// ChallengeLibrary asset keeps them after the other kinds.
/// </summary>
public enum DailyChallengeType
{
    Kills,
    Headshots,
    OpenCrates,
    WeaponKills,
    WeaponHeadshots,
}
