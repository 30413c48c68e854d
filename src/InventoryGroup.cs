/// <summary>
/// Loot types of CrateLootItem.type; the same numbers as the StatsUpdateEffectSystem types.
/// </summary>
public enum InventoryGroup
{
    Scrap = 0,
    Gear = 1,
    Consumable = 2,
}
