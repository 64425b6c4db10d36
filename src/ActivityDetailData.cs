/// <summary>
/// One entry of an activity from /activity/get_activity_data (a sign-in day, a package, a rebate
/// row...), and the reply of /activity/set_activity_award (place is the treasure hunt slot won).
/// Status 1 means claimable, 2 not reachable yet (or share first), 3 claimed.
/// </summary>
public class ActivityDetailData
{
    public int day;

    public int status;

    public int itemId;

    public int price;

    public int num;

    public int inviteMax;

    public int rallyId;

    public string doubleType;

    public string specialType;

    public string icon;

    public string iconBtn;

    public string msg;

    public string msgTitle;

    public string msgContent;

    public int place;

    public FreeGiftResource resources;

    public TreasureHuntAward[] content;

    public TreasureHuntCost[] expend;
}
