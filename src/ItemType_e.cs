/// <summary>
/// Commodity Type values the urgent-commodity view tells apart (same numbers as CommodityType).
/// </summary>
public enum ItemType_e
{
    DIAMOND = 2
}
