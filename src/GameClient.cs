using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;
using Protocols;

/// <summary>
/// TCP client of the PK socket server. Connecting and reading run off the main thread; the
/// connection events and the received bytes are handed to the main thread in Update, where
/// ProcessCommand cuts them into frames for HMessageManager's PacketParser. A connection that the
/// server drops raises onConnectClose and still counts as connected until Close: HSendWatcher's
/// receive timeout notices the silence and hands it to the game.
/// </summary>
public class GameClient : MonoBehaviour
{
    private const int READ_BUFFER_SIZE = 4096;

    public Action onConnectSuccess;
    public Action onConnectError;
    public Action onConnectClose;

    private readonly object m_lock = new object();
    private readonly Queue<KeyValuePair<int, Action>> m_pending = new Queue<KeyValuePair<int, Action>>();
    private ProcessCommand m_processCommand;
    private TcpClient m_client;
    private NetworkStream m_stream;
    private volatile bool m_isConnected;
    private bool m_isLost;
    // Bumped by Close, so that what an old connection still reports is dropped.
    private int m_session;

    public bool IsConnected
    {
        get { return m_isConnected; }
    }

    public void InitClient()
    {
        m_processCommand = new ProcessCommand(OnReceiveFrame);
    }

    public void Connect(string ip, int port)
    {
        Close();
        m_processCommand = new ProcessCommand(OnReceiveFrame);
        TcpClient client = new TcpClient();
        int session;
        lock (m_lock)
        {
            m_client = client;
            session = m_session;
        }
        Task.Run(async () =>
        {
            try
            {
                await client.ConnectAsync(ip, port);
            }
            catch (Exception e)
            {
                HDebug.Log("socket connect failed: " + e.Message);
                client.Close();
                Post(session, () => { if (onConnectError != null) onConnectError(); });
                return;
            }
            NetworkStream stream;
            lock (m_lock)
            {
                if (session != m_session)
                {
                    client.Close();
                    return;
                }
                stream = client.GetStream();
                m_stream = stream;
                m_isConnected = true;
                m_isLost = false;
            }
            Post(session, () => { if (onConnectSuccess != null) onConnectSuccess(); });
            ReadLoop(stream, session);
        });
    }

    private void ReadLoop(NetworkStream stream, int session)
    {
        byte[] buffer = new byte[READ_BUFFER_SIZE];
        while (true)
        {
            int count;
            try
            {
                count = stream.Read(buffer, 0, buffer.Length);
            }
            catch (Exception)
            {
                count = 0;
            }
            if (count <= 0)
            {
                break;
            }
            byte[] data = new byte[count];
            Array.Copy(buffer, data, count);
            Post(session, () => Receive(data, session));
        }
        Lost(session);
    }

    private void Receive(byte[] data, int session)
    {
        try
        {
            m_processCommand.IncomingData(data, data.Length);
        }
        catch (Exception e)
        {
            HDebug.LogError("socket data error: " + e.Message);
            Lost(session);
        }
    }

    private void OnReceiveFrame(byte[] data)
    {
        HMessageManager.Instance.PacketParser.Parse(data);
    }

    /// <summary>
    /// Frames the message with HMessageManager's PacketBuilder and writes it; does nothing when not
    /// connected.
    /// </summary>
    public void SendMessage(HProtocol data)
    {
        NetworkStream stream;
        int session;
        lock (m_lock)
        {
            stream = m_isLost ? null : m_stream;
            session = m_session;
        }
        if (!m_isConnected || stream == null)
        {
            return;
        }
        byte[] bytes = HMessageManager.Instance.PacketBuilder.Build(data);
        if (bytes == null)
        {
            return;
        }
        try
        {
            stream.Write(bytes, 0, bytes.Length);
        }
        catch (Exception e)
        {
            HDebug.LogError("socket send error: " + e.Message);
            Lost(session);
        }
    }

    private void Lost(int session)
    {
        lock (m_lock)
        {
            if (session != m_session || !m_isConnected || m_isLost)
            {
                return;
            }
            m_isLost = true;
            m_stream.Close();
        }
        Post(session, () => { if (onConnectClose != null) onConnectClose(); });
    }

    /// <summary>
    /// Drops the connection (or the pending attempt) without raising any event.
    /// </summary>
    public void Close()
    {
        lock (m_lock)
        {
            m_session++;
            m_isConnected = false;
            if (m_stream != null) m_stream.Close();
            if (m_client != null) m_client.Close();
            m_stream = null;
            m_client = null;
            m_pending.Clear();
        }
    }

    private void Post(int session, Action action)
    {
        lock (m_lock)
        {
            m_pending.Enqueue(new KeyValuePair<int, Action>(session, action));
        }
    }

    void Update()
    {
        while (true)
        {
            KeyValuePair<int, Action> item;
            lock (m_lock)
            {
                if (m_pending.Count == 0)
                {
                    return;
                }
                item = m_pending.Dequeue();
                if (item.Key != m_session)
                {
                    continue;
                }
            }
            item.Value();
        }
    }

    void OnDestroy()
    {
        Close();
    }
}
