/// <summary>
/// One slot of the treasure hunt board; status 3 means it has been won.
/// </summary>
public class TreasureHuntAward
{
    public int place;

    public int status;

    public FreeGiftResource resources;
}
