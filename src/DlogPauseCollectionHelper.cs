using System.Collections.Generic;

/// <summary>
/// The screens that are open now, each under the event name to log when the application is sent
/// to the background on it: Register when the screen opens, Delete when it closes.
/// </summary>
public static class DlogPauseCollectionHelper
{
    private static readonly List<string> s_events = new List<string>();

    public static void Register(string eventId)
    {
        if (!string.IsNullOrEmpty(eventId) && !s_events.Contains(eventId))
            s_events.Add(eventId);
    }

    public static void Delete(string eventId)
    {
        s_events.Remove(eventId);
    }

    public static void OnApplicationPause()
    {
        for (int i = 0; i < s_events.Count; i++)
            HSDKManager.DlogCustomEventFlow(s_events[i], string.Empty, string.Empty, string.Empty);
    }
}
