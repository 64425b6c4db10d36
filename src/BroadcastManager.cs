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

    private readonly List<string> m_lstBroadcast = new List<string>();

    /// <summary>
    /// Fetches the events other players posted since the last fetch. Each becomes the text
    /// "broadcast_&lt;type&gt;" with its "{parameter}" marks replaced; a type without a text is dropped.
    /// </summary>
    public void SendBroadcastGetData()
    {
        CmdUp up = new CmdUp(true);

        HClientManager.instance.SendByAuthenticate<BroadcastDown[]>(HClientManager.URL_BROADCAST_GETDATA, up,
            (isSuccess, data) =>
            {
                if (!isSuccess || data.code != 0 || data.data == null)
                {
                    HDebug.Log("----SendBroadcastGetData Fail----------");
                    return;
                }
                int count = m_lstBroadcast.Count;
                foreach (BroadcastDown broadcast in data.data)
                {
                    string text = GetBroadcastText(broadcast);
                    if (text != null)
                        m_lstBroadcast.Add(text);
                }
                if (m_lstBroadcast.Count > count && OnGetBroadcast != null)
                    OnGetBroadcast();
            });
    }

    /// <summary>   The parameters go as the JSON object "data", keyed by GetBroadcastParameterStr.   **/
    public void SendBroadcastSetData(BroadcastType type, Dictionary<string, string> parameters)
    {
        CmdUp up = new CmdUp(true);
        up.Add("type", (int)type);
        up.isSerializable = true;
        up.data = parameters;

        HClientManager.instance.SendByAuthenticate<object>(HClientManager.URL_BROADCAST_SETDATA, up,
            (isSuccess, data) =>
            {
                if (!isSuccess || data.code != 0)
                    HDebug.Log("----SendBroadcastSetData Fail----------");
            });
    }

    /// <summary>   The next queued text, or null when the queue is empty.   **/
    public string TryPopLstBroadcast()
    {
        if (m_lstBroadcast.Count == 0)
            return null;
        string text = m_lstBroadcast[0];
        m_lstBroadcast.RemoveAt(0);
        return text;
    }

    /// <summary>   The key of a parameter, and its mark "{key}" in the texts: Car_Name gives "car_name".   **/
    public string GetBroadcastParameterStr(BroadcastParameter parameter)
    {
        return parameter.ToString().ToLower();
    }

    public string GetBroadcastGetCarWayStr(BroadcastGetCarWay way)
    {
        return TextLocalization.Localize("broadcast_way_" + way.ToString().ToLower());
    }

    private string GetBroadcastText(BroadcastDown broadcast)
    {
        if (!Enum.IsDefined(typeof(BroadcastType), broadcast.type))
            return null;
        string key = "broadcast_" + ((BroadcastType)broadcast.type).ToString().ToLower();
        string text = TextLocalization.Localize(key);
        if (text == key)
            return null;
        if (broadcast.parameters != null)
        {
            foreach (KeyValuePair<string, string> parameter in broadcast.parameters)
                text = text.Replace("{" + parameter.Key + "}", parameter.Value ?? string.Empty);
        }
        return text;
    }
}
