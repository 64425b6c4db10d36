/// <summary>
/// Pay types of a commodity, the values of CommodityPayType.
/// </summary>
public enum PayType
{
    Diamond = 2,
    RMB = 3,
}
