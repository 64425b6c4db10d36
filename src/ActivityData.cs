using System;

/// <summary>
/// One activity from /activity/get_activity_data. templateId is an ActivityID; status 1 means
/// claimable (or on sale), 3 claimed. startTime and endTime are in HTimeManager.NativeNow's unit.
/// </summary>
public class ActivityData
{
    public int templateId;

    public int status;

    public long startTime;

    public long endTime;

    public ActivityDetailData[] data;

    /// <summary>
    /// The sign-in gift has a red point while one of its days is claimable; any other activity
    /// while it is claimable itself.
    /// </summary>
    public bool HasRedPoint()
    {
        if (templateId == (int)ActivityID.DayGift)
        {
            return data != null && Array.Exists(data, it => it != null && it.status == 1);
        }
        return status == 1;
    }
}
