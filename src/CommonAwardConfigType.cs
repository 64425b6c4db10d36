/// <summary>
/// Award kinds in the Type field of the common award table (same numbers as CommodityType).
/// </summary>
public enum CommonAwardConfigType
{
    Coin = 1,
    Diamond = 2,
    Strength = 3,
    Items = 6,
    Exp = 7,
    Honor = 8,
    CarType = 90
}
