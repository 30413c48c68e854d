/// <summary>
/// Type ids for StatsUpdateEffectSystem.Add, named for the shop purchases.
/// </summary>
public static class StatsUpdateEffect
{
    public static class Types
    {
        public const int CoinzPurchase = 0;
        public const int GoldPurchase = 3;
    }
}
