/// <summary>
/// A row of the car table (Data/CarConfig): ids, price and how the car is obtained.
/// </summary>
public class CarConfig
{
    public int IntID;               // numeric car id
    public string StringID;         // string car id, the CarModel ItemId
    public int Coin;                // price in coins
    public int Diamond;             // price in diamonds
    public bool CanBuy;
    public CarFrom From;            // where the car is obtained
    public int pieceID;             // item id of the car's pieces
    public int pieceCount;          // pieces needed for the car
    public int Order;               // position in the car selection
    public int SkillId;             // the car's skill (Data/SkillConfig), 0 for none
}
