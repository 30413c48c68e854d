/// <summary>
/// What a general (tiered) challenge counts; the same kinds as DailyChallengeType.
/// </summary>
public enum GeneralChallengeType
{
    Kills,
    Headshots,
    OpenCrates,
    WeaponKills,
    WeaponHeadshots,
}
