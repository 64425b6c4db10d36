/// <summary>
/// The hunt points the num-th treasure hunt costs.
/// </summary>
public class TreasureHuntCost
{
    public int num;

    public int expend;
}
