/*
 * Runs the client side of a networked race. It connects to a game server, logs in, joins and
 * confirms a room, exchanges car status and collects results. Each Req method builds a protocol
 * object stamped with the account's user id and sends it through HMessageManager. Replies come
 * back to the Rsp handlers that ConnectServer registers, and ConnectServer also subscribes to the
 * connect, error and disconnect events. The callback fields each hold one pending continuation for
 * one kind of request, which the matching reply runs and then clears. _isGameStarted, set when the
 * room is confirmed, changes a disconnect from a reported connect failure into a reconnect plus
 * relogin, and Clear undoes registration, connection and the player list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using System.Linq.Expressions;

using Protocols;

public class HNetGameManager
{
	private static HNetGameManager m_instance = new HNetGameManager ();
	
	/// <summary>
	/// The room roster, rebuilt on every room update. It stays null until the first update with
	/// members.
	/// </summary>
	private HNetPlayerData[] m_players;

    /// <summary>
    /// Floats travel as integers scaled by this factor, so speed 12.5 is sent as 12500000 and 0.25
    /// as 250000. The int cast cuts off any fraction below one millionth, and magnitudes above
    /// about 2147 exceed the int range.
    /// </summary>
    const float SCALE_FACTOR = 1e6f;
    
    private int m_roomID;

    private PKCompleteReason m_completeReason;

    private bool m_isWin;
    private Protocols.MembersResult[] m_playersResult;

    /// <summary>
    /// Set when the room is confirmed and reset by Clear. It decides how sendWatcher_onDisconnected
    /// reacts.
    /// </summary>
    private bool _isGameStarted;

    /// <summary>
    /// The connect callback is shared by success, connect error and a disconnect before the race
    /// starts. It is cleared once the room is confirmed.
    /// </summary>
    private System.Action<bool> _onConnectComplete;
    private System.Action<bool> m_loginComplete;
	private System.Action<bool> m_joinRoomComplete;
	private System.Action m_updateRoomDelegate;
	private System.Action<bool> m_confirmRoomComplete;

    /// <summary>
    /// Default endpoint. ConnectServer overwrites it, and reconnects reuse whatever it last set.
    /// </summary>
    private string m_ip = "192.168.4.155";
    private int m_port = 5000;

    /// <summary>
    /// Seconds between server frames. It stays at 0.03 until the login reply supplies the server's
    /// value.
    /// </summary>
    private float m_serverFrameDelta = 0.03f;
    
	public HNetGameManager ()
	{
		if (m_instance != null) {
			HDebug.LogError ("Please use HNetGameManager.Instance to get HNetGameManager.");
			return;
		}
	}
	
	public static HNetGameManager Instance {
		get { return m_instance; }
	}

    public HNetPlayerData[] Players
    {
        get { return m_players; }
    }

    public int RoomID
    {
        get { return m_roomID; }
    }

    public PKCompleteReason CompleteReason
    {
        get { return m_completeReason; }
    }

    public float ServerFrameDelta
    {
        get { return m_serverFrameDelta; }
    }
    public bool IsWin
    {
        get { return m_isWin; }
    }
    public Protocols.MembersResult[] PlayersResult
    {
        get { return m_playersResult; }
    }

    /// <summary>
    /// Every package type is paired with its handler here. RemoveCommand lists the same pairs so
    /// that Clear unregisters all of them.
    /// </summary>
    private void RegisterCommand () {

		HMessageManager.Instance.RegisterCommand(PackageType.LOGIN, RspLogin);
        HMessageManager.Instance.RegisterCommand(PackageType.RELOGIN, RspRelogin);
        HMessageManager.Instance.RegisterCommand(PackageType.JOINROOM, RspJoinRoom);
        HMessageManager.Instance.RegisterCommand(PackageType.UPDATEROOM, RspUpdateRoom);
        HMessageManager.Instance.RegisterCommand(PackageType.COMFIRMROOM, RspConfirmRoom);
        HMessageManager.Instance.RegisterCommand(PackageType.STARTGAME, RspStartGame);
        HMessageManager.Instance.RegisterCommand(PackageType.UPDATESTARTGAME, RspUpdateStartGame);
        HMessageManager.Instance.RegisterCommand(PackageType.UPDATECARSTATUS, RspUpdateCarStatus);
        HMessageManager.Instance.RegisterCommand(PackageType.GAMERESULT, RspGameResult);
	}

	private void RemoveCommand () {
        HMessageManager.Instance.RemoveCommand(PackageType.LOGIN, RspLogin);
        HMessageManager.Instance.RemoveCommand(PackageType.RELOGIN, RspRelogin);
        HMessageManager.Instance.RemoveCommand(PackageType.JOINROOM, RspJoinRoom);
        HMessageManager.Instance.RemoveCommand(PackageType.UPDATEROOM, RspUpdateRoom);
        HMessageManager.Instance.RemoveCommand(PackageType.COMFIRMROOM, RspConfirmRoom);
        HMessageManager.Instance.RemoveCommand(PackageType.STARTGAME, RspStartGame);
        HMessageManager.Instance.RemoveCommand(PackageType.UPDATESTARTGAME, RspUpdateStartGame);
        HMessageManager.Instance.RemoveCommand(PackageType.UPDATECARSTATUS, RspUpdateCarStatus);
        HMessageManager.Instance.RemoveCommand(PackageType.GAMERESULT, RspGameResult);
    }

    /// <summary>
    /// Only one login callback is kept; sending another login before the reply arrives replaces the
    /// first.
    /// </summary>
    public void ReqLogin (System.Action<bool> loginComplete) {
        m_loginComplete = loginComplete;

        LoginUp login = new LoginUp();
        // long.Parse throws a FormatException if the account id is not a decimal number. The same
        // holds for every request below.
        login.userID = long.Parse(HAccountManager.Instance.UserId);
        login.avatar = HAccountManager.Instance.Avatar;
        login.name = HAccountManager.Instance.Nickname;
        login.carID = StaticData.CarId;
        
        HMessageManager.Instance.SendMessage(login);
    }

    public void ReqRelogin () {
        ReloginUp relogin = new ReloginUp();
        relogin.userID = long.Parse(HAccountManager.Instance.UserId);

        HMessageManager.Instance.SendMessage(relogin);
    }

	public void ReqJoinRoom (int roomID, byte type, int pointLevel, System.Action<bool> joinRoomComplete = null) {

		m_joinRoomComplete = joinRoomComplete;

        JoinRoomUp join = new JoinRoomUp();
        join.userID = long.Parse(HAccountManager.Instance.UserId);
        join.type = type;
		// Ladder level and matchmaking rating are read from the PK status at send time, not passed
		// in.
		join.starLevel = HPKManager.instance.pkStatus.ladderLevel;
        join.rank = HPKManager.instance.pkStatus.mmr;
        join.pointLevel = pointLevel;

        HMessageManager.Instance.SendMessage(join);
	}

	/// <summary>
	/// This only stores the delegate. It then runs on every room update until the room is
	/// confirmed.
	/// </summary>
	public void CheckUpdateRoom (System.Action updateRoomDelegate) {
		
		m_updateRoomDelegate = updateRoomDelegate;
	}

	public void ReqConfirmRoom (System.Action<bool> confirmRoomComplete) {

		m_confirmRoomComplete = confirmRoomComplete;
        
		ComfirmRoomUp confirm = new ComfirmRoomUp();
        confirm.userID = long.Parse(HAccountManager.Instance.UserId);
        
        HMessageManager.Instance.SendMessage(confirm);
	}

	public void ReqStartGame () {
        StartGameUp start = new StartGameUp();
        start.userID = long.Parse(HAccountManager.Instance.UserId);
        
        HMessageManager.Instance.SendMessage(start);
	}

    public void ReqCarStatus (float speed, float percentageTravelled, float lateralOffset) {
        CommitCarStatusUp status = new CommitCarStatusUp();
        status.userID = long.Parse(HAccountManager.Instance.UserId);
        // The three values are scaled to integers here and scaled back by the same factor in
        // RspUpdateCarStatus.
        status.speed = (int)(speed * SCALE_FACTOR);
        status.percentageTravelled = (int)(percentageTravelled * SCALE_FACTOR);
        status.lateralOffset = (int)(lateralOffset * SCALE_FACTOR);

        HMessageManager.Instance.SendMessage(status);
    }

    public void ReqCompleteGame(PKCompleteReason reason)
    {
        // The reason is kept locally before sending so CompleteReason can report it without a
        // reply. It is sent as a single byte.
        m_completeReason = reason;

        CompleteGameUp complete = new CompleteGameUp();
        complete.userID = long.Parse(HAccountManager.Instance.UserId);
        complete.reason = (byte)reason;

        HMessageManager.Instance.SendMessage(complete);
    }

    public void ReqExitRoom()
    {
        ExitRoomUp exit = new ExitRoomUp();
        exit.userID = long.Parse(HAccountManager.Instance.UserId);

        HMessageManager.Instance.SendMessage(exit);
    }
    
    private void RspLogin (HProtocol data)
    {
        LoginDown login = data as LoginDown;
		if (login != null) 
        {
            UnityEngine.Debug.Log("server frame delta: " + login.frameDelta);

            // The server sends milliseconds, so 30 becomes 0.03 seconds.
            m_serverFrameDelta = login.frameDelta / 1000.0f;
			
			// An error code of zero or below counts as success.
			m_loginComplete.SafeCall( login.errCode <= 0 );
			m_loginComplete = null;
		}
	}

    private void RspRelogin(HProtocol data)
    {
        ReloginDown relogin = data as ReloginDown;
        if (relogin != null) 
        {
            // A rejected relogin tears down the whole network session and returns to the map
            // scene.
            if (relogin.errCode > 0)
            {
                Clear();

                LoadingManager.LoadScene(EProjectScene.Map, 0f);
            }
        }
    }

	private void RspJoinRoom (HProtocol data) {

		JoinRoomDown join = data as JoinRoomDown;
		if (join != null) {

            // The room id is stored even when errCode reports a failure.
            m_roomID = join.roomID;
			
			m_joinRoomComplete.SafeCall( join.errCode <= 0 );
			m_joinRoomComplete = null;
		}
	}

	private void RspUpdateRoom (HProtocol data) {

		UpdateRoomDown update = data as UpdateRoomDown;
		if (update != null) {
            
			if (m_players != null) 
            {
                // The old array is emptied and dropped before the new roster is built.
                System.Array.Clear(m_players, 0, m_players.Length);
				m_players = null;
			}

            // If an update has no members, m_players stays null, but the room delegate still runs.
            if (update.members != null && update.members.Length > 0)
            {
                m_players = new HNetPlayerData [update.members.Length];

                for (int i = 0; i < update.members.Length; ++i) {
                    HNetPlayerData player = new HNetPlayerData();
                    player.userID = update.members[i].userID.ToString();
                    player.userName = update.members[i].name;
                    player.carID = update.members[i].carID;
                    player.carLevel = update.members[i].carLevel;
                    player.avatar = update.members[i].avatar;
                    // Any positive value counts as a teammate.
                    player.isTeamer = update.members[i].isTeamer > 0;
                    // Indexes are 1-based and follow the server's member order, so three members
                    // get 1, 2 and 3.
                    player.index = i + 1;
                    m_players[i] = player;
                }
            }

            m_updateRoomDelegate.SafeCall();
		}
	}

	/// <summary>
	/// Any confirm reply is taken as success, because the payload is not checked. From here on the
	/// race counts as started, so the connect and room callbacks are cleared and ping is stopped.
	/// gameClient_onConnectSuccess starts ping again after a reconnect.
	/// </summary>
	private void RspConfirmRoom (HProtocol data) {

        _onConnectComplete = null;

		m_updateRoomDelegate = null;
        
		m_confirmRoomComplete.SafeCall( true );
		m_confirmRoomComplete = null;

        _isGameStarted = true;

        HMessageManager.Instance.ping.StopPing();
        HMessageManager.Instance.sendWatcher.enabled = false;
	}

	private void RspStartGame (HProtocol data) {

        StartGameDown start = data as StartGameDown;
        if (start != null) {
            RRApplication.Instance.Game.StartPVPGame();
        }
	}

	private void RspUpdateStartGame (HProtocol data) {
	}

    private void RspUpdateCarStatus(HProtocol data) {
        // Status updates are ignored until the local race has started.
        if (RRApplication.Instance == null || !RRApplication.Instance.Game.HasGameStarted)
        {
            return;
        }

        UpdateCarStatusDown status = data as UpdateCarStatusDown;
        if (status != null && status.membersCarStatus != null)
        {
            for (int i = 0; i < status.membersCarStatus.Length; ++i)
            {
                Protocols.MembersCarStatus memberCarStatus = status.membersCarStatus[i];

                // The local player's own car is driven locally, so its echoed status is skipped.
                if (IsMe(memberCarStatus.userID.ToString()))
                {
                    continue;
                }

                // A status that is all zeros carries no position, so it is skipped rather than
                // snapping the car back to the start.
                if (memberCarStatus.speed == 0 && memberCarStatus.percentageTravelled == 0 && memberCarStatus.lateralOffset == 0)
                {
                    continue;
                }

                HNetPlayerData player = GetPlayerData(memberCarStatus.userID.ToString());
                if (player != null)
                {
                    // The scaling is reversed, so 12500000 becomes 12.5.
                    player.speed = memberCarStatus.speed / SCALE_FACTOR;
                    player.percentageTravelled = memberCarStatus.percentageTravelled / SCALE_FACTOR;
                    player.lateralOffset = memberCarStatus.lateralOffset / SCALE_FACTOR;

                    // Only mirror cars are moved; any other car type just has its stored values
                    // updated.
                    MirrorCar car = GetPlayerCar(player.userID) as MirrorCar;
                    if (car != null)
                    {
                        car.ForceLateralOffset(player.lateralOffset);
                        car.Evaluator.ForceMirrorTravelled(player.percentageTravelled);
                    }
                }
            }
        }
    }

    private void RspGameResult(HProtocol data)
    {
        GameResultDown result = data as GameResultDown;
        if (result != null)
        {
            // The result array is stored even when it is null, and GetPlayerResult then reads it.
            m_playersResult = result.membersResult;
            if (result.membersResult != null)
            {
                for (int i = 0; i < result.membersResult.Length; ++i)
                {
                    if (result.membersResult[i].userID.ToString() == HAccountManager.Instance.UserId)
                    {
                        // A result above zero is a win. The result helper component is added only
                        // when the local user's entry is found.
                        m_isWin = result.membersResult[i].result > 0;
                        RRApplication.Instance.Game.gameObject.AddComponent<PKNetResultHelper>();
						break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each call adds command registrations and event subscriptions, so run Clear before calling it
    /// again to avoid duplicate handlers.
    /// </summary>
    public void ConnectServer(Action<bool> onConnectComplete, string ip, int port)
    {
        _onConnectComplete = onConnectComplete;

        m_ip = ip;
        m_port = port;

        RegisterCommand();

        HMessageManager.Instance.gameClient.onConnectSuccess += gameClient_onConnectSuccess;
        HMessageManager.Instance.socketWatcher.onConnectError += socketWatcher_onConnectError;
        HMessageManager.Instance.sendWatcher.onDisconnected += sendWatcher_onDisconnected;

        HMessageManager.Instance.Connect(m_ip, m_port);
    }

    void sendWatcher_onDisconnected()
    {
        HDebug.Log("socket disconnect");

        // Before the room is confirmed, a dropped socket counts as a failed connection and the
        // link is torn down.
        if (!_isGameStarted)
        {
            _onConnectComplete.SafeCall(false);
            Disconnect();
        }
        else
        {
            // 战斗没有结束，则断线重连
            if (RRApplication.Instance != null && !RRApplication.Instance.Game.HasGameFinished)
            {
                // During an unfinished race, the client reconnects to the same endpoint, and a
                // successful connect then sends a relogin.
                HMessageManager.Instance.Connect(m_ip, m_port);
            }
            else
            {   
                // 战斗结束，无需重连
            }
        }
    }

    void gameClient_onConnectSuccess()
    {
        // This runs on every successful connect. After the room is confirmed, the callback has
        // been cleared, so only the relogin and ping matter.
        _onConnectComplete.SafeCall(true);

        if (_isGameStarted)
        {
            // After a reconnect mid-race, the client identifies itself again with a RELOGIN
            // request, whose failure is handled in RspRelogin.
            ReqRelogin();
        }

        HMessageManager.Instance.ping.StartPing();
    }

    void socketWatcher_onConnectError()
    {
        HDebug.Log("socket connect error");
        // A connect error reports failure but leaves the subscriptions in place. Disconnect or
        // Clear removes them.
        _onConnectComplete.SafeCall(false);
    }

    /// <summary>
    /// Disconnect removes the event subscriptions but keeps the command registrations. Clear
    /// removes both.
    /// </summary>
    public void Disconnect()
    {
        _onConnectComplete = null;
        HMessageManager.Instance.Disconnect();

        HMessageManager.Instance.gameClient.onConnectSuccess -= gameClient_onConnectSuccess;
        HMessageManager.Instance.socketWatcher.onConnectError -= socketWatcher_onConnectError;
        HMessageManager.Instance.sendWatcher.onDisconnected -= sendWatcher_onDisconnected;
    }

    public void Clear()
    {
        // The started flag is reset, so a later disconnect is again treated as a failed connection
        // and not as a reason to reconnect.
        _isGameStarted = false;

        HMessageManager.Instance.ping.StopPing();
        RemoveCommand();
        Disconnect();

        if (m_players != null)
        {
            System.Array.Clear(m_players, 0, m_players.Length);
            m_players = null;
        }
    }

    public BaseCar GetPlayerCar(string userID)
    {
        // The local user maps to the game's player car; anyone else is looked up among the other
        // cars.
        if (IsMe(userID))
        {
            return RRApplication.Instance.Game.PlayerCar;
        }
        else
        {
            return RRApplication.Instance.OtherCars.GetPlayerCar(userID);
        }
    }

    public HNetPlayerData GetPlayerData(string userID)
    {
        if (m_players != null)
        {
            // Returns null when no roster entry has this id.
            return Array.Find(m_players, it => it.userID == userID);
        }

        return null;
    }

    public bool IsMe(string userID)
    {
        return userID == HAccountManager.Instance.UserId;
    }

    public HNetPlayerData GetMyPlayerData()
    {
        return GetPlayerData(HAccountManager.Instance.UserId);
    }

    public HNetPlayerData[] GetOtherPlayerDatas()
    {
        if (m_players != null)
        {
            // Returns every roster entry except the local user's, or null when there is no roster.
            return Array.FindAll(m_players, it => !IsMe(it.userID));
        }

        return null;
    }

    public int GetLine(int index)
    {
        return RRApplication.Instance.Game.GetLine(index);
    }

    public int GetLane(int index)
    {
        // Lane placement uses the roster size, so a roster must exist before this is called.
        return RRApplication.Instance.Game.GetLane(index, Players.Length);
    }

    public int GetPlayerResult(string userID)
    {
        // This reads the results stored by RspGameResult and returns 0 when the id is not among
        // them.
        for (int i = 0; i < m_playersResult.Length; ++i)
        {
            if (m_playersResult[i].userID.ToString() == userID)
            {
                return m_playersResult[i].result;
            }
        }

        return 0;
    }

    public void Editor_Simulate(string userID)
    {
        List<PlayerCarModel> cars = com.branevia.platform.PlayerItemContainer.Instance.GetPlayerItemsByType<PlayerCarModel>();
        // At least one owned car is required, because the integer Random.Range picks an index from
        // 0 to cars.Count - 1.
        int rand = UnityEngine.Random.Range(0, cars.Count);
        // Builds a two-player roster without a server. The local user gets index 1 and is a
        // teammate; the given id gets index 2 and a random owned car.
        m_players = new HNetPlayerData[]
        {
            new HNetPlayerData()
            {
                userID = HAccountManager.Instance.UserId,
                carID = StaticData.CarId,
                carLevel = 1,
                index = 1,
                isTeamer = true,
            },
            new HNetPlayerData()
            {
                userID = userID,
                carID = cars[rand].BaseGameItemId,
                carLevel = 1,
                index = 2,
                isTeamer = false,
            },
        };
    }
}
