using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Protocols;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class PkRaceTests
{
    // A second member of the room: its own socket, speaking the game's message classes.
    private class Member : IDisposable
    {
        private readonly TcpClient m_client = new TcpClient();
        private readonly BlockingCollection<HProtocol> m_got = new BlockingCollection<HProtocol>();

        public Member(int port)
        {
            m_client.Connect("127.0.0.1", port);
            var process = new ProcessCommand(frame =>
            {
                var buffer = new ByteBuffer(frame);
                buffer.ReadInt();
                int msgID = buffer.ReadInt(), index = buffer.ReadInt();
                var message = (HProtocol)PackageConverter.PackageToObject(buffer, PackageUtil.GetDownType(msgID));
                message.msgID = msgID;
                message.index = index;
                m_got.Add(message);
            });
            new Thread(() =>
            {
                var bytes = new byte[4096];
                int count;
                try { while ((count = m_client.GetStream().Read(bytes, 0, bytes.Length)) > 0) process.IncomingData(bytes, count); }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }

        public void Send(HProtocol message)
        {
            byte[] frame = new GamePacketData.PacketBuilder().Build(message);
            m_client.GetStream().Write(frame, 0, frame.Length);
        }

        // The next message of that class, while the game's frames run.
        public T Next<T>() where T : HProtocol
        {
            for (int i = 0; i < 3000; i++)
            {
                HProtocol message;
                while (m_got.TryTake(out message)) if (message is T found) return found;
                Frame();
            }
            throw new TimeoutException(typeof(T).Name);
        }

        public void Dispose() { m_client.Close(); }
    }

    // One game frame, with a little real time for the sockets.
    private static void Frame()
    {
        EngineHost.Step();
        Thread.Sleep(1);
    }

    private static void RunUntil(Func<bool> done)
    {
        for (int i = 0; i < 3000 && !done(); i++) Frame();
        Assert.True(done());
    }

    // A player logged in to the game server through the game's own login (the device answers to HUnityCallbacks).
    private static void StartLoggedIn()
    {
        NewProcess("pk-test");
        Program.StartServer();
        new GameObject("HUnityCallbacks").AddComponent<HUnityCallbacks>();
        HClientManager.instance.Init();
        bool? loggedIn = null;
        HAccountManager.Instance.Authenticate(ok => loggedIn = ok);
        RunUntil(() => loggedIn == true);
    }

    // Each test runs in a process of its own (Isolated), with its own data folder.
    private static void NewProcess(string name)
    {
        EngineHost.Reset();
        EngineHost.PersistentDataPath = Path.Combine(Path.GetTempPath(), name + "-" + Guid.NewGuid().ToString("N"));
    }

    // The server stops; the next start finds a new process.
    private static void Stop()
    {
        GameServer.Stop();
        NewProcess("pk-after");
    }

    // The PK dialog's status read, then the PK room's chain (PKRoomView): sign-up, connect, login, join; the
    // callbacks' answers in order.
    private static List<bool> SignupAndJoin(PKType type, int level)
    {
        var net = HNetGameManager.Instance;
        var answers = new List<bool>();
        bool statusRead = false;
        HPKManager.instance.GetPKStatus(() => statusRead = true, null);
        RunUntil(() => statusRead);
        HPKManager.instance.PHP_Signup(type, level, (ip, port) => net.ConnectServer(connected =>
        {
            answers.Add(connected);
            if (connected) net.ReqLogin(ok => { answers.Add(ok); net.ReqJoinRoom(0, (byte)type, level, answers.Add); });
        }, ip, port), () => answers.Add(false));
        RunUntil(() => answers.Count == 3);
        return answers;
    }

    // The game's HNetGameManager/GameClient and a second member against the PK server: both log in and share one
    // room, confirm and start, each one's car status reaches the other, and the first to finish wins; the ladder
    // settlement gives the winner a star.
    [Fact]
    public void TwoMembersAreRoomedRaceRelayTheirCarsAndGetResultsAndSettlement()
    {
        if (Isolated.Elsewhere(this)) return;
        StartLoggedIn();
        try
        {
            var net = HNetGameManager.Instance;
            long me = long.Parse(HAccountManager.Instance.UserId), other = me + 1;
            new HttpClient().PostAsync("http://127.0.0.1:" + GameServer.Port + "/user/login", new FormUrlEncodedContent(new Dictionary<string, string> { { "userId", other.ToString() } })).Wait();
            var seen = new List<HProtocol>();
            HMessageManager.Instance.RegisterCommand(PackageType.STARTGAME, seen.Add);
            HMessageManager.Instance.RegisterCommand(PackageType.UPDATECARSTATUS, seen.Add);
            Assert.Equal(new[] { true, true, true }, SignupAndJoin(PKType.Ladder, 1));
            using var member = new Member(GameServer.PkPort);
            member.Send(new LoginUp { userID = other, name = "B", carID = "car_b" });
            Assert.Equal(0, member.Next<LoginDown>().errCode);
            member.Send(new JoinRoomUp { userID = other, type = (byte)PKType.Ladder, pointLevel = 1 });
            Assert.Equal(net.RoomID, member.Next<JoinRoomDown>().roomID);
            RunUntil(() => net.Players != null && net.Players.Length == 2);
            Assert.Equal(new[] { me.ToString(), other.ToString() }, net.Players.Select(p => p.userID));
            Assert.Equal("car_b", net.Players[1].carID);

            int raceId = 0;
            bool? confirmed = null;
            HPKManager.instance.PHP_StartGame(PKType.Ladder, 1, net.RoomID, id => { raceId = id; net.ReqConfirmRoom(ok => confirmed = ok); }, null);
            RunUntil(() => raceId > 0);
            member.Send(new ComfirmRoomUp { userID = other });
            RunUntil(() => confirmed == true);
            net.ReqStartGame();
            member.Send(new StartGameUp { userID = other });
            member.Next<StartGameDown>();
            RunUntil(() => seen.OfType<StartGameDown>().Any());

            net.ReqCarStatus(30f, 0.25f, -0.5f);
            MembersCarStatus mine = null;
            while (mine == null || mine.speed == 0) mine = member.Next<UpdateCarStatusDown>().membersCarStatus.Single(s => s.userID == me);
            Assert.Equal((30000000, 250000, -500000), (mine.speed, mine.percentageTravelled, mine.lateralOffset));
            member.Send(new CommitCarStatusUp { userID = other, speed = 1, percentageTravelled = 2, lateralOffset = 3 });
            RunUntil(() => seen.OfType<UpdateCarStatusDown>().Any(u => u.membersCarStatus.Any(s => s.userID == other && s.percentageTravelled == 2)));

            MembersResult[] earlier = net.PlayersResult;
            net.ReqCompleteGame(PKCompleteReason.Finish);
            RunUntil(() => net.PlayersResult != earlier);
            Assert.True(net.IsWin);
            member.Send(new CompleteGameUp { userID = other, reason = (byte)PKCompleteReason.Finish });
            var theirs = member.Next<GameResultDown>().membersResult;
            Assert.Equal(new[] { (me, 1), (other, 0) }, theirs.Select(r => (r.userID, r.result)));

            bool? settled = null;
            HPKManager.instance.PHP_LadderSettlement(net.RoomID, () => settled = true, () => settled = false);
            RunUntil(() => settled != null);
            var result = HPKManager.instance.pkLadderResult;
            Assert.Equal(1, result.type);
            Assert.Equal(new[] { (me.ToString(), 1, 1), (other.ToString(), 0, 0) }, result.data.Select(r => (r.userId, r.star, r.newStar)));
            net.Clear();
        }
        finally
        {
            Stop();
        }
    }

    // The server goes away while the player waits in a room: HSendWatcher's receive timeout (7 s) ends the match
    // with the game's failure answer; a new connection then fails only after HSocketWatcher's three retries (12 s).
    [Fact]
    public void DroppedConnectionEndsTheMatchAndReconnectsFailAfterTheWatcherRetries()
    {
        if (Isolated.Elsewhere(this)) return;
        StartLoggedIn();
        try
        {
            var net = HNetGameManager.Instance;
            var answers = SignupAndJoin(PKType.Gamble, 1);
            Assert.Equal(new[] { true, true, true }, answers);
            int port = GameServer.PkPort;

            GameServer.Stop();
            EngineHost.Run(5);
            Assert.Equal(3, answers.Count);
            EngineHost.Run(3);
            Assert.Equal(new[] { true, true, true, false }, answers);
            net.Clear();

            var reconnects = new List<bool>();
            net.ConnectServer(reconnects.Add, "127.0.0.1", port);
            for (int i = 0; i < 11 / EngineHost.FrameTime; i++) Frame();
            Assert.Empty(reconnects);
            EngineHost.Run(2);
            Assert.Equal(new[] { false }, reconnects);
            net.Clear();
        }
        finally
        {
            Stop();
        }
    }

    // The room as the game enters it (the race shop's PK button opens UI_PKRoom on the map): it signs up, joins and
    // meets the second member, gets the room's race from the server, confirms, and loads that race as an online race
    // with the other member's mirror car; at the finish the server's result brings the ladder settlement, the win view
    // and the result list.
    [Fact]
    public void PkRoomMeetsTheSecondMemberLoadsTheRaceAndShowsTheSettledResult()
    {
        if (Isolated.Elsewhere(this)) return;
        Isolated.StartAtMap("{\"UserProfileVersion\":5,\"RevisionNumber\":1,\"CompleteTutorials\":[101,102,141,142],\"InputType\":2}");
        try
        {
            var net = HNetGameManager.Instance;
            MembersResult[] earlier = net.PlayersResult;
            bool statusRead = false;
            HPKManager.instance.GetPKStatus(() => statusRead = true, null);
            RunUntil(() => statusRead);
            StaticData.RaceType = RaceType.PVP;
            StaticData.PKType = PKType.Ladder;
            StaticData.PKLevel = 1;
            StaticData.CarId = "legend";
            GameObject room = HUIManager.Instance.ShowPanel("UI_PKRoom");
            RunUntil(() => net.Players != null);
            string Shown(string path) => room.transform.Find(path).GetComponent<UnityEngine.UI.Text>().text;
            Assert.Equal("00:30", Shown("m_cdText"));

            using var member = new Member(GameServer.PkPort);
            long other = long.Parse(HAccountManager.Instance.UserId) + 1;
            new HttpClient().PostAsync("http://127.0.0.1:" + GameServer.Port + "/user/login", new FormUrlEncodedContent(new Dictionary<string, string> { { "userId", other.ToString() } })).Wait();
            member.Send(new LoginUp { userID = other, name = "B", carID = "legend" });
            member.Next<LoginDown>();
            member.Send(new JoinRoomUp { userID = other, type = (byte)PKType.Ladder, pointLevel = 1 });
            member.Next<JoinRoomDown>();
            RunUntil(() => room.transform.Find("m_race").gameObject.activeSelf);
            int raceId = GameServer.State.PkRooms[net.RoomID].raceId;
            Assert.Equal(RaceManager.instance.GetNameByID(raceId), StaticData.Race.ItemId);
            Assert.Equal(TextLocalization.Localize(StaticData.Race.ItemName), Shown("m_race/m_raceName"));
            Assert.False(room.transform.Find("m_cdText").gameObject.activeSelf);
            member.Send(new ComfirmRoomUp { userID = other });
            member.Next<HProtocol>();
            RunUntil(() => SceneManager.GetActiveScene().name == StaticData.Race.ItemId);
            Assert.Equal(RaceType.PVP, StaticData.RaceType);
            Assert.NotNull(RRApplication.Instance.OtherCars);

            // The race scene puts the other member on the grid as a mirror car and asks the server to start; the
            // race counts down once both have loaded. The other member's relayed car status moves its mirror car.
            member.Send(new StartGameUp { userID = other });
            member.Next<StartGameDown>();
            GameManager game = RRApplication.Instance.Game;
            RunUntil(() => game.HasGameStarted);
            MirrorCar mirror = RRApplication.Instance.OtherCars.GetPlayerCar(other.ToString());
            member.Send(new CommitCarStatusUp { userID = other, speed = 1000000, percentageTravelled = 250000, lateralOffset = 0 });
            RunUntil(() => Math.Abs(mirror.Evaluator.TravelledPercentage - 0.25f) < 0.001f);
            for (int i = 1; i < 400 && !game.HasGameFinished; i++)
            {
                member.Send(new CommitCarStatusUp { userID = other, speed = 1000000, percentageTravelled = 250000 + i, lateralOffset = 0 });
                for (int f = 0; f < 30; f++) Frame();
            }
            Assert.Equal(PKCompleteReason.Finish, net.CompleteReason);
            RunUntil(() => net.PlayersResult != earlier);
            member.Send(new CompleteGameUp { userID = other, reason = (byte)PKCompleteReason.Finish });
            member.Next<GameResultDown>();
            RunUntil(() => UnityEngine.Object.FindObjectOfType<PKWinView>() != null);
            RunUntil(() => UnityEngine.Object.FindObjectOfType<PKResultRank>() != null);
            Frame();
            var rows = UnityEngine.Object.FindObjectOfType<PKResultRank>().GetComponentsInChildren<PKResultPlayerItem>();
            Assert.Equal(new[] { ("1", HAccountManager.Instance.Nickname), ("2", "") },
                rows.Select(r => (r.transform.Find("m_rank").GetComponent<UnityEngine.UI.Text>().text, r.transform.Find("m_name").GetComponent<UnityEngine.UI.Text>().text)));
            Assert.Equal((1, 1), (HPKManager.instance.pkLadderResult.data[0].star, HPKManager.instance.pkLadderResult.data[0].newStar));
            net.Clear();
        }
        finally
        {
            Stop();
        }
    }
}
