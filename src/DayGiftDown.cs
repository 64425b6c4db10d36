/// <summary>
/// One day of the daily sign-in gift, from /activity/get_dayGift.
/// </summary>
public class DayGiftDown
{
    public int day;

    public GiftStatus status;
}
