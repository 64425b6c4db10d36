/*
 * Tracks outgoing messages: it stamps each with a rising index, resends those given retries until
 * a matching reply arrives, and disconnects when nothing has been received for CONNECT_TIMEOUT
 * seconds. It enables itself on the first send while connected, and Update then checks every
 * CHECK_INTERVAL. Incoming packets reach _OnReceiveData through the manager's receive handler,
 * which refreshes the timeout and drops the matching retry entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Protocols;

public class HSendWatcher : MonoBehaviour
{
    public const float CONNECT_TIMEOUT = 7;
    public const float RETRY_INTERVAL = 2;
    public const float CHECK_INTERVAL = 0.2f;

    private int _packetIndex = 0;
    private float _time = 0;
    private float _lastReceiveDataTime = 0;

    public event Action onDisconnected;

    class HCommandData
    {
        public HProtocol data;
        public float time;
        public int retryTimes;
        public int retriedTimes;
    }

    private List<HCommandData> _shouldRetryProtocols = new List<HCommandData>();

    void Awake()
    {
        HMessageManager.Instance.RegisterReceiveHandler(_OnReceiveData);
        enabled = false;
    }

    void Update()
    {
        _time += Time.deltaTime;
        if (_time < CHECK_INTERVAL)
        {
            return;
        }
        _time -= CHECK_INTERVAL;

        // While the client is not connected, neither the timeout nor the retries advance.
        if (HMessageManager.Instance.gameClient.IsConnected == false)
        {
            return;
        }
        
        // For example, with the last packet at 10.0 s and a check at 17.2 s, 7.2 > 7, so the
        // connection is dropped.
        if (Time.realtimeSinceStartup - _lastReceiveDataTime > CONNECT_TIMEOUT)
        {
            HDebug.Log("socket msg receive timeout");
            HMessageManager.Instance.Disconnect();
            onDisconnected.SafeCall();
            return;
        }

        // The loop runs backwards so RemoveAt leaves the indices still to visit valid.
        for (int i = _shouldRetryProtocols.Count - 1; i >= 0; i--)
        {
            if (_shouldRetryProtocols[i].time + RETRY_INTERVAL < Time.realtimeSinceStartup)
            {
                if (_shouldRetryProtocols[i].retriedTimes < _shouldRetryProtocols[i].retryTimes)
                {
                    _shouldRetryProtocols[i].time = Time.realtimeSinceStartup;
                    _shouldRetryProtocols[i].retriedTimes += 1;
                    // Resent with no retries of its own, so it is not queued twice. SendMessage
                    // gives data a new index, and the entry holds the same object, so a reply to
                    // the resend still clears it. With retryTimes 2, sends happen at about 0, 2
                    // and 4 s, and the entry is dropped after about 6 s.
                    HMessageManager.Instance.SendMessage(_shouldRetryProtocols[i].data);
                }
                else
                {
                    _shouldRetryProtocols.RemoveAt(i);
                }
            }
        }
    }

    public void Disconnect()
    {
        enabled = false;
        _time = 0;
        _lastReceiveDataTime = 0;
        _shouldRetryProtocols.Clear();
    }

    public void SendMessage(HProtocol data, int retryTimes = 0)
    {
        if (HMessageManager.Instance.gameClient.IsConnected == false)
        {
            HDebug.Log("The Internet is disconnect when you try to send message.");
            return;
        }

        // The first send after Disconnect restarts timing. The receive clock is set to now so the
        // timeout counts from this send.
        if (enabled == false )
        {
            enabled = true;
            _time = 0;
            _lastReceiveDataTime = Time.realtimeSinceStartup;
            _shouldRetryProtocols.Clear();            
        }
        
        _packetIndex += 1;
        data.index = _packetIndex;

        if (retryTimes > 0)
        {
            _shouldRetryProtocols.Add(new HCommandData() { data = data, time = Time.realtimeSinceStartup, retryTimes = retryTimes, retriedTimes = 0 });
        }

        HMessageManager.Instance.gameClient.SendMessage(data);
    }

    void _OnReceiveData(HProtocol data)
    {
        _lastReceiveDataTime = Time.realtimeSinceStartup;
        // Only the first entry with a matching index is removed.
        for (int i = 0; i < _shouldRetryProtocols.Count; i++)
        {
            if (_shouldRetryProtocols[i].data.index == data.index)
            {
                _shouldRetryProtocols.RemoveAt(i);
                break;
            }
        }
    }
}
