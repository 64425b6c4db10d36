/*
 * Sends plain GET requests through its own persistent HClientSender, created when the static
 * instance is built, with maxRetryTimes set to 0 and a 15-second default timeout.
 */
using System;
using UnityEngine;

public class HWWWManager
{
    public const float TIME_SYNC_INTERVAL = 600;

    private HClientSender _sender;

    private static HWWWManager _instance = new HWWWManager();

    public HWWWManager()
    {
        if (_instance != null)
        {
            HDebug.LogError("Please Call instance to get HWWWManager");

            return;
        }

        // Init runs during static initialization, so the sender exists before instance is first
        // returned.
        Init();
    }

    public static HWWWManager instance
    {
        get { return _instance; }
    }

    private void Init()
    {
        _sender = new GameObject("WWWClientSender").AddComponent<HClientSender>();
        _sender.maxRetryTimes = 0;
        UnityEngine.Object.DontDestroyOnLoad(_sender.gameObject);
    }

    public void Send(string url, Action<HTTP.Response> handler, float timeout = 15f)
    {
        HDebug.Log("获取：" + url);
        HTTP.Request request = new HTTP.Request("GET", url);

        _sender.Send(request, handler, timeout);
    }
}
