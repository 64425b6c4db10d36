/*
 * Retries a failed connection. Connect starts the client connecting and, after CONNECT_RETRY_DELAY
 * seconds, checks whether it connected. If it has not, it closes and reconnects, up to
 * CONNECT_RETRY_TIMES extra attempts, then raises onConnectError. A successful connect resets the
 * retry count.
 */
using System;
using System.Collections;
using UnityEngine;
using Protocols;

public class HSocketWatcher : MonoBehaviour
{
    public const int CONNECT_RETRY_TIMES = 3;
    public const float CONNECT_RETRY_DELAY = 3;

    private int _connectedTimes;
    private string _ip;
    private int _port;

    public event Action onConnectError;

    void Awake()
    {
        HMessageManager.Instance.gameClient.onConnectError += gameClient_onConnectError;
        HMessageManager.Instance.gameClient.onConnectSuccess += gameClient_onConnectSuccess;
        HMessageManager.Instance.gameClient.onConnectClose += gameClient_onConnectClose;
    }

    void gameClient_onConnectClose()
    {
        
    }

    void gameClient_onConnectSuccess()
    {
        Clear();
    }

    void gameClient_onConnectError()
    {
        
    }

    public void Clear()
    {        
        _connectedTimes = 0;
    }

    public void Connect(string ip, int port)
    {
        _ip = ip;
        _port = port;
        HMessageManager.Instance.gameClient.Connect(ip, port);
        StartCoroutine(WaitRetry());
    }

    IEnumerator WaitRetry()
    {
        yield return new WaitForSeconds(CONNECT_RETRY_DELAY);
        // With the defaults, attempts start at 0, 3, 6 and 9 s, and onConnectError fires at about
        // 12 s if the client is still down.
        if (HMessageManager.Instance.gameClient.IsConnected == false && _connectedTimes < CONNECT_RETRY_TIMES)
        {
            _connectedTimes += 1;
            HDebug.Log("socket retry connect");
            HMessageManager.Instance.gameClient.Close();
            // Connect starts a fresh WaitRetry, so the chain continues one coroutine per attempt.
            Connect(_ip, _port);
        }
        else
        {            
            // Also reached on success, where it only resets the count.
            Clear();
            if (HMessageManager.Instance.gameClient.IsConnected == false && onConnectError != null)
            {
                onConnectError();
            }
        }        
    }

    void OnDestroy()
    {
        HMessageManager.Instance.gameClient.onConnectError -= gameClient_onConnectError;
        HMessageManager.Instance.gameClient.onConnectSuccess -= gameClient_onConnectSuccess;
        HMessageManager.Instance.gameClient.onConnectClose -= gameClient_onConnectClose;
    }
}
