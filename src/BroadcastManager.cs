using System;
using System.Collections.Generic;

/// <summary>
/// The marquee of player news ("X got car Y"): posts events through /radio/set_data and queues the
/// texts fetched through /radio/get_data for BroadcastView.
/// </summary>
public class BroadcastManager
{
    private static BroadcastManager m_instance = new BroadcastManager();

    public static BroadcastManager Instance
    {
        get { return m_instance; }
    }

    /// <summary>   Raised when new texts have been queued.   **/
    public event Action OnGetBroadcast;

    public void SendBroadcastGetData()
    {
        throw new NotImplementedException();
    }

    public void SendBroadcastSetData(BroadcastType type, Dictionary<string, string> parameters)
    {
        throw new NotImplementedException();
    }

    /// <summary>   The next queued text, or null when the queue is empty.   **/
    public string TryPopLstBroadcast()
    {
        throw new NotImplementedException();
    }

    public string GetBroadcastParameterStr(BroadcastParameter parameter)
    {
        throw new NotImplementedException();
    }

    public string GetBroadcastGetCarWayStr(BroadcastGetCarWay way)
    {
        throw new NotImplementedException();
    }
}
