/// <summary>
/// Type ids for StatsUpdateEffectSystem.Add: 0 soft, 1 hard currency.
/// </summary>
public static class StatsUpdateEffectType
{
    public const int Currency_Soft = 0;
    public const int Currency_Hard = 1;
}
