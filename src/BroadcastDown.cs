using System.Collections.Generic;

/// <summary>
/// One marquee event from /radio/get_data: the BroadcastType and its parameters, keyed by
/// BroadcastManager.GetBroadcastParameterStr (values as the posting player's client wrote them).
/// </summary>
public class BroadcastDown
{
    public int type;

    public Dictionary<string, string> parameters;
}
