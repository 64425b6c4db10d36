using UnityEngine;

/// <summary>
/// Measures how long the player stays on a screen: RecordTime marks the start, ReportStayTime logs
/// the custom event with the seconds since that mark (eventParam "time") and clears the mark. A
/// report without a mark logs nothing.
/// </summary>
public static class DlogStayTimeHelper
{
    private static float s_recordTime = -1f;

    public static void RecordTime()
    {
        s_recordTime = Time.realtimeSinceStartup;
    }

    public static void ReportStayTime(string eventId)
    {
        if (s_recordTime < 0f)
            return;
        int seconds = Mathf.RoundToInt(Time.realtimeSinceStartup - s_recordTime);
        s_recordTime = -1f;
        HSDKManager.DlogCustomEventFlow(eventId, "time", seconds.ToString(), string.Empty);
    }
}
