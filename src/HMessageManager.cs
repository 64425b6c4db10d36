/*
 * A lazily created singleton that owns the networking pieces and routes decoded packets to
 * listeners. The first access to Instance builds a persistent GameObject carrying GameClient,
 * HSocketWatcher, HSendWatcher and HPing, along with the packet builder and parser. Connect,
 * disconnect and send calls are forwarded to those components. Dispatch delivers each packet first
 * to every command registered for its message ID, then to the single receive handler.
 */
using GamePacketData;
using Protocols;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HMessageManager
{
    /// <summary>
    /// Logs an error but still constructs when an instance already exists; the object made here is
    /// never stored in m_instance.
    /// </summary>
    public HMessageManager() 
    {
        if (m_instance != null) 
        {
            HDebug.LogError("Please use HMessageManager.Instance to get HMesssageManager.");
            return;
        }
    }
    
    private GamePacketData.PacketBuilder _packetBuilder;
    public GamePacketData.PacketBuilder PacketBuilder
    {
        get
        {
            return _packetBuilder;
        }
    }

    private GamePacketData.PacketParser _packetParser;
    public GamePacketData.PacketParser PacketParser
    {
        get
        {
            return _packetParser;
        }
    }

    private GameClient _gameClient;
    public GameClient gameClient
    {
        get
        {
            return _gameClient;
        }
    }

    private HSocketWatcher _socketWatcher;
    public HSocketWatcher socketWatcher
    {
        get
        {
            return _socketWatcher;
        }
    }

    private HSendWatcher _sendWatcher;
    public HSendWatcher sendWatcher
    {
        get
        {
            return _sendWatcher;
        }
    }

    private HPing _ping;
    public HPing ping { get { return _ping; } }

    #region Singleton
    private static HMessageManager m_instance = null;
    public static HMessageManager Instance
    {
        get
        {
            if (m_instance == null)
            {
                // m_instance is assigned before Init, so the components' Awake methods, which call
                // Instance during AddComponent, get this object rather than starting another
                // construction.
                m_instance = new HMessageManager();
                m_instance.Init();
            }
            return m_instance;
        }
    }
    #endregion

    public void Init()
    {
        _packetBuilder = new GamePacketData.PacketBuilder();
        _packetParser = new GamePacketData.PacketParser();

        // DontDestroyOnLoad keeps the client and watchers alive across scene loads.
        GameObject gameClientGo = new GameObject("GameClient");
        GameObject.DontDestroyOnLoad(gameClientGo);
        _gameClient = gameClientGo.AddComponent<GameClient>();
        // _gameClient must be set and initialised before the watchers are added, because
        // HSocketWatcher.Awake subscribes to its events at once.
        _gameClient.InitClient();
        _socketWatcher = gameClientGo.AddComponent<HSocketWatcher>();
        _sendWatcher = gameClientGo.AddComponent<HSendWatcher>();
        _ping = gameClientGo.AddComponent<HPing>();

        PackageUtil.Init();
    }

    public void Dispatch(Protocols.HProtocol msgData)
    {
        try
        {
            // Handlers run in registration order. An exception in one is caught below and skips
            // the remaining handlers and the receive handler for this packet.
            if (msgData != null && m_messages.ContainsKey(msgData.msgID))
            {
                List<MessageCommand> commandHandlers = m_messages[msgData.msgID];
                for (int i = 0; i < commandHandlers.Count; i++)
                {
                    commandHandlers[i](msgData);
                }
            }
            // The receive handler sees every non-null packet, whether or not any command is
            // registered for its ID.
            if (msgData != null && _receiveHandler != null)
            {
                _receiveHandler(msgData);
            }
        }
        catch (Exception e)
        {
            HDebug.LogError(e.ToString());
        }
    }

    private Dictionary<int, List<MessageCommand>> m_messages = new Dictionary<int, List<MessageCommand>>();
    public delegate void MessageCommand(Protocols.HProtocol data);

    /// <summary>
    /// Adding the same delegate twice makes it run twice per packet; RemoveCommand takes out one
    /// occurrence.
    /// </summary>
    public void RegisterCommand(int msgID, MessageCommand command)
    {
        if (m_messages.ContainsKey(msgID) == false)
        {
            m_messages.Add(msgID, new List<MessageCommand>());
        }
        m_messages[msgID].Add(command);
    }

    public void RemoveCommand(int msgID, MessageCommand command)
    {
        if (m_messages.ContainsKey(msgID))
        {
            m_messages[msgID].Remove(command);
        }
    }

    private MessageCommand _receiveHandler;
    /// <summary>
    /// Holds a single handler, so a later call replaces the earlier one. HSendWatcher.Awake
    /// installs its own handler here.
    /// </summary>
    public void RegisterReceiveHandler(MessageCommand command)
    {
        _receiveHandler = command;
    }

    public void Connect(string ip, int port)
    {
        _socketWatcher.Connect(ip, port);
    }

    /// <summary>
    /// Besides closing the socket, this resets the reconnect counter and the send watcher's timers
    /// and retry queue.
    /// </summary>
    public void Disconnect()
    {
        _gameClient.Close();
        _socketWatcher.Clear();
        _sendWatcher.Disconnect();
    }

    public void SendMessage(Protocols.HProtocol data, int retryTimes = 0)
    {
        _sendWatcher.SendMessage(data, retryTimes);
    }
}
