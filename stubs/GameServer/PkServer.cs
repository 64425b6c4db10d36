// The game server stand-in: the PK socket server, a plain stand-in for the real-time race server, on 127.0.0.1 at
// a free port that /pk/pk_signup hands out. It speaks the client's frames (total length, msgID, index, body; little-
// endian; a string is a byte count and UTF-8, an array a count and its items) with the bodies of the client's message
// classes, field by field. It logs players in, puts them in rooms by type and level (PK_ROOM_SIZE a room), starts a
// full room when its members confirm (or the confirm countdown ends), starts the race when they have loaded (or the
// start countdown ends), relays the members' car status to each of them every server frame, and sends each member the
// result in finishing order when they complete or leave. Rooms stay in ServerState for the settlement endpoints.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public static partial class GameServer
{
    public const int PK_PING = 10000, PK_LOGIN = 10001, PK_RELOGIN = 10003, PK_JOINROOM = 20001, PK_UPDATEROOM = 20002,
        PK_CONFIRMROOM = 20003, PK_STARTGAME = 20004, PK_COMMITCARSTATUS = 20006, PK_UPDATECARSTATUS = 20007,
        PK_COMPLETEGAME = 20008, PK_EXITROOM = 20009, PK_GAMERESULT = 20010;

    /// <summary>Socket errCodes (0 is success): not logged in, no race to rejoin.</summary>
    public const int ERR_PK_NOT_LOGGED_IN = 1, ERR_PK_NO_RACE = 2;

    public const int PK_ROOM_SIZE = 2;
    /// <summary>The server frame (ms): car status is relayed once a frame; LoginDown tells the client.</summary>
    public const int PK_FRAME_MS = 30;
    public static readonly TimeSpan PkConfirmTime = TimeSpan.FromSeconds(15), PkStartTime = TimeSpan.FromSeconds(30);
    /// <summary>CompleteGameUp.reason of a member who crossed the line (PKCompleteReason.Finish).</summary>
    private const byte PK_REASON_FINISH = 1;

    private static TcpListener s_pkListener;
    private static readonly List<PkSession> s_pkSessions = new List<PkSession>();

    public static int PkPort { get; private set; }

    public enum PkPhase { Waiting, Confirming, Loading, Racing }

    public class PkRoom
    {
        public int id, type, level, raceId;
        public PkPhase phase;
        public DateTime deadline;
        public readonly List<PkMember> members = new List<PkMember>();
        /// <summary>Those who crossed the line, in finishing order; the first is the winner.</summary>
        public readonly List<long> finished = new List<long>();
    }

    public partial class PkMember
    {
        public long userId;
        public string name, avatar, carId;
        public PkSession session;
        public bool confirmed, loaded, completed, settled;
        public int speed, travelled, lateral;
    }

    public class PkSession
    {
        public TcpClient client;
        public NetworkStream stream;
        public long userId;
        public string name, avatar, carId;
        public PkRoom room;
    }

    public partial class ServerState
    {
        public readonly Dictionary<int, PkRoom> PkRooms = new Dictionary<int, PkRoom>();
        public int PkLastRoomId;
    }

    private static void StartPk()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        s_pkListener = listener;
        PkPort = ((IPEndPoint)listener.LocalEndpoint).Port;
        new Thread(() => PkAccept(listener)) { IsBackground = true, Name = "PkServer" }.Start();
        new Thread(() => PkFrames(listener)) { IsBackground = true, Name = "PkFrames" }.Start();
    }

    private static void StopPk()
    {
        TcpListener listener = s_pkListener;
        s_pkListener = null;
        if (listener != null) listener.Stop();
        lock (s_pkSessions) foreach (PkSession s in s_pkSessions) s.client.Close();
    }

    private static void PkAccept(TcpListener listener)
    {
        while (true)
        {
            TcpClient client;
            try { client = listener.AcceptTcpClient(); }
            catch (Exception) { return; }
            PkSession s = new PkSession { client = client, stream = client.GetStream() };
            lock (s_pkSessions) s_pkSessions.Add(s);
            new Thread(() => PkServe(s)) { IsBackground = true, Name = "PkSession" }.Start();
        }
    }

    private static void PkServe(PkSession s)
    {
        try
        {
            BinaryReader head = new BinaryReader(s.stream);
            while (true)
            {
                int length = head.ReadInt32();
                if (length < 12 || length > 10240) throw new InvalidDataException("bad frame length " + length);
                BinaryReader r = new BinaryReader(new MemoryStream(head.ReadBytes(length - 4)));
                int msgID = r.ReadInt32(), index = r.ReadInt32();
                lock (s_state.Lock) PkHandle(s, msgID, index, r);
            }
        }
        catch (Exception) { }
        lock (s_state.Lock) PkLeave(s, false);
        lock (s_pkSessions) s_pkSessions.Remove(s);
        s.client.Close();
    }

    private static void PkHandle(PkSession s, int msgID, int index, BinaryReader r)
    {
        PkMember m = s.room == null ? null : s.room.members.Find(it => it.userId == s.userId);
        switch (msgID)
        {
            case PK_PING:
                PkSend(s, PK_PING, index, w => { });
                break;
            case PK_LOGIN:
                s.userId = r.ReadInt64();
                s.name = PkString(r);
                s.avatar = PkString(r);
                s.carId = PkString(r);
                PkSend(s, PK_LOGIN, index, w => { w.Write(0); w.Write(PK_FRAME_MS); });
                break;
            case PK_RELOGIN:
                PkRelogin(s, r.ReadInt64(), index);
                break;
            case PK_JOINROOM:
                r.ReadInt64();
                int type = r.ReadByte();
                r.ReadInt32();
                r.ReadInt32();
                PkJoin(s, type, r.ReadInt32(), index);
                break;
            case PK_CONFIRMROOM:
                if (m == null || s.room.phase != PkPhase.Confirming) break;
                m.confirmed = true;
                if (s.room.members.All(it => it.confirmed)) PkStartLoading(s.room);
                break;
            case PK_STARTGAME:
                if (m == null || s.room.phase != PkPhase.Loading) break;
                m.loaded = true;
                if (s.room.members.All(it => it.loaded)) PkStartRace(s.room);
                break;
            case PK_COMMITCARSTATUS:
                r.ReadInt64();
                if (m == null || s.room.phase != PkPhase.Racing) break;
                m.speed = r.ReadInt32();
                m.travelled = r.ReadInt32();
                m.lateral = r.ReadInt32();
                break;
            case PK_COMPLETEGAME:
                r.ReadInt64();
                if (m != null && s.room.phase == PkPhase.Racing) PkComplete(s.room, m, r.ReadByte() == PK_REASON_FINISH, index);
                break;
            case PK_EXITROOM:
                PkLeave(s, true);
                break;
        }
    }

    private static void PkRelogin(PkSession s, long userId, int index)
    {
        foreach (PkRoom room in s_state.PkRooms.Values)
        {
            PkMember m = room.members.Find(it => it.userId == userId);
            if (m == null || m.completed || room.phase < PkPhase.Loading) continue;
            s.userId = userId;
            s.name = m.name;
            s.avatar = m.avatar;
            s.carId = m.carId;
            s.room = room;
            m.session = s;
            PkSend(s, PK_RELOGIN, index, w => w.Write(0));
            return;
        }
        PkSend(s, PK_RELOGIN, index, w => w.Write(ERR_PK_NO_RACE));
    }

    /// <summary>Puts the player in the open room of that type and level, or a new one; a full room starts its confirm countdown.</summary>
    private static void PkJoin(PkSession s, int type, int level, int index)
    {
        if (s.userId == 0)
        {
            PkSend(s, PK_JOINROOM, index, w => { w.Write(ERR_PK_NOT_LOGGED_IN); w.Write(0); });
            return;
        }
        PkLeave(s, true);
        PkRoom room = s_state.PkRooms.Values.FirstOrDefault(it => it.phase == PkPhase.Waiting && it.type == type && it.level == level);
        if (room == null)
        {
            room = new PkRoom { id = ++s_state.PkLastRoomId, type = type, level = level };
            s_state.PkRooms.Add(room.id, room);
        }
        room.members.Add(new PkMember { userId = s.userId, name = s.name, avatar = s.avatar, carId = s.carId, session = s });
        s.room = room;
        PkSend(s, PK_JOINROOM, index, w => { w.Write(0); w.Write(room.id); });
        if (room.members.Count >= PK_ROOM_SIZE)
        {
            room.phase = PkPhase.Confirming;
            room.deadline = DateTime.UtcNow + PkConfirmTime;
        }
        PkUpdateRoom(room);
    }

    /// <summary>The roster to every member, in joining order.</summary>
    private static void PkUpdateRoom(PkRoom room)
    {
        foreach (PkMember to in room.members)
            PkSend(to.session, PK_UPDATEROOM, 0, w =>
            {
                w.Write(room.members.Count);
                foreach (PkMember m in room.members)
                {
                    // The login tells no car level, so none is sent; no teams.
                    w.Write(m.userId); PkWrite(w, m.name); PkWrite(w, m.carId); w.Write(0); PkWrite(w, m.avatar); w.Write(0);
                }
            });
    }

    /// <summary>Those who confirmed go on to load the race; the others are dropped from the room.</summary>
    private static void PkStartLoading(PkRoom room)
    {
        foreach (PkMember m in room.members.Where(it => !it.confirmed).ToList()) PkRemove(room, m);
        if (room.members.Count == 0) return;
        room.phase = PkPhase.Loading;
        room.deadline = DateTime.UtcNow + PkStartTime;
        foreach (PkMember m in room.members) PkSend(m.session, PK_CONFIRMROOM, 0, w => { });
    }

    private static void PkStartRace(PkRoom room)
    {
        room.phase = PkPhase.Racing;
        foreach (PkMember m in room.members) PkSend(m.session, PK_STARTGAME, 0, w => { });
    }

    /// <summary>The member's race is over; sends them the result: finishers in order (the first wins), then the rest.</summary>
    private static void PkComplete(PkRoom room, PkMember m, bool finished, int index)
    {
        if (m.completed) return;
        m.completed = true;
        if (finished) room.finished.Add(m.userId);
        List<PkMember> order = room.members.OrderBy(it => room.finished.Contains(it.userId) ? room.finished.IndexOf(it.userId) : int.MaxValue).ToList();
        PkSend(m.session, PK_GAMERESULT, index, w =>
        {
            w.Write(order.Count);
            foreach (PkMember it in order)
            {
                w.Write(it.userId);
                w.Write(room.finished.Count > 0 && room.finished[0] == it.userId ? 1 : 0);
            }
        });
    }

    /// <summary>
    /// Takes the session out of its room: before the race it leaves the roster (exit or drop); in the race an exit
    /// completes it without finishing, while a drop keeps its place for a relogin.
    /// </summary>
    private static void PkLeave(PkSession s, bool exit)
    {
        PkRoom room = s.room;
        PkMember m = room == null ? null : room.members.Find(it => it.userId == s.userId && it.session == s);
        s.room = exit ? null : s.room;
        if (m == null) return;
        if (room.phase >= PkPhase.Loading)
        {
            if (exit) PkComplete(room, m, false, 0);
            else m.session = null;
            return;
        }
        PkRemove(room, m);
        room.phase = PkPhase.Waiting;
        foreach (PkMember other in room.members) other.confirmed = false;
        PkUpdateRoom(room);
    }

    private static void PkRemove(PkRoom room, PkMember m)
    {
        room.members.Remove(m);
        if (m.session != null && m.session.room == room) m.session.room = null;
        if (room.members.Count == 0) s_state.PkRooms.Remove(room.id);
    }

    /// <summary>Each server frame: ends countdowns and relays the car status of a racing room's members.</summary>
    private static void PkFrames(TcpListener listener)
    {
        while (s_pkListener == listener)
        {
            Thread.Sleep(PK_FRAME_MS);
            lock (s_state.Lock)
                foreach (PkRoom room in s_state.PkRooms.Values.ToList())
                {
                    if (room.phase == PkPhase.Confirming && DateTime.UtcNow > room.deadline) PkStartLoading(room);
                    else if (room.phase == PkPhase.Loading && DateTime.UtcNow > room.deadline) PkStartRace(room);
                    else if (room.phase == PkPhase.Racing) PkRelay(room);
                }
        }
    }

    /// <summary>Every member in the race gets every member's latest car status (all zero before the first one).</summary>
    private static void PkRelay(PkRoom room)
    {
        foreach (PkMember to in room.members)
            PkSend(to.session, PK_UPDATECARSTATUS, 0, w =>
            {
                w.Write(room.members.Count);
                foreach (PkMember m in room.members) { w.Write(m.userId); w.Write(m.speed); w.Write(m.travelled); w.Write(m.lateral); }
            });
    }

    /// <summary>Writes one frame to the session; a session that is gone or fails is skipped (its reader drops it).</summary>
    private static void PkSend(PkSession s, int msgID, int index, Action<BinaryWriter> body)
    {
        if (s == null) return;
        MemoryStream frame = new MemoryStream();
        BinaryWriter w = new BinaryWriter(frame);
        w.Write(0);
        w.Write(msgID);
        w.Write(index);
        body(w);
        w.Flush();
        byte[] bytes = frame.ToArray();
        BitConverter.GetBytes(bytes.Length).CopyTo(bytes, 0);
        try { s.stream.Write(bytes, 0, bytes.Length); }
        catch (Exception) { }
    }

    private static string PkString(BinaryReader r)
    {
        return Encoding.UTF8.GetString(r.ReadBytes(r.ReadInt32()));
    }

    private static void PkWrite(BinaryWriter w, string value)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(value ?? "");
        w.Write(bytes.Length);
        w.Write(bytes);
    }
}
