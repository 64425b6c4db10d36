/// <summary>
/// Resource kinds in the Type field of the commodity and redeem tables (same numbers as
/// CommodityType).
/// </summary>
public enum GameResourceEnum
{
    Coin = 1,
    Diamond = 2,
    Strength = 3,
    Item = 6,
    Honor = 8,
    Activity = 87,
    Member = 86
}
