/// <summary>
/// Pay types of a commodity, the values of CommodityPayType.
/// </summary>
public enum CurrencyType_e
{
    RMB = 3,
}
