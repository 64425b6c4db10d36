/// <summary>
/// One item or car of a reward: its id and how many.
/// </summary>
public class FreeGiftItem
{
    public int id;

    public int num;
}
