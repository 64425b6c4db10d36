/// <summary>
/// A reward as the server and the local tables give it: currencies, items and cars.
/// extendDiamond is the charge rebate added to a diamond purchase.
/// </summary>
public class FreeGiftResource
{
    public int coin;

    public int diamond;

    public int extendDiamond;

    public int power;

    public int point;

    public int buff;

    public int exp;

    public int honor;

    public FreeGiftItem[] items;

    public FreeGiftItem[] cars;

    /// <summary>   Adds another reward into this one (items and cars merged by id).   **/
    public void Add(FreeGiftResource other)
    {
        CommonAwardManager.Instance.CombineFreeGiftResource(this, other);
    }
}
