/// <summary>
/// A product of the payment service's list (MainCamera._products): its id and its price in the
/// store's currency.
/// </summary>
public class Product
{
    public string id;
    public string currencyId;
    public string price;
}
