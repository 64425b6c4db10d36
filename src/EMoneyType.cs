/// <summary>
/// Money types of the analytics money flow, the values of DlogIMoneyType.
/// </summary>
public enum EMoneyType
{
    Diamond = 1,
    Coin = 2,
}
