using System;
using UnityEngine;

/// <summary>
/// Sends HTTP requests for HClientManager and HWWWManager. A request that gets no response (network
/// error or timeout) is sent again up to maxRetryTimes times; the handler then gets the response,
/// or null. It runs on the main thread.
/// </summary>
public class HClientSender : MonoBehaviour
{
    public int maxRetryTimes = 2;

    public void Send(HTTP.Request request, Action<HTTP.Response> handler, float timeout)
    {
        Send(request, handler, timeout, 0);
    }

    private void Send(HTTP.Request request, Action<HTTP.Response> handler, float timeout, int retriedTimes)
    {
        request.timeout = timeout;
        request.Send(delegate (HTTP.Request r)
        {
            if (r.response == null && retriedTimes < maxRetryTimes)
            {
                HDebug.Log("request retry: " + r.uri);
                Send(request, handler, timeout, retriedTimes + 1);
                return;
            }
            if (r.response == null && r.exception != null)
            {
                HDebug.Log("request failed: " + r.uri + " " + r.exception.Message);
            }
            if (handler != null)
            {
                handler(r.response);
            }
        });
    }
}
