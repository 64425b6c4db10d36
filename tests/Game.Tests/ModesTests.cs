using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Arena, ladder (and its honor shop) and rally, each through the game's own managers and views after the
// Player's start has reached the map, against the game server stand-in.
[Collection("Player")]
public class ModesTests : IDisposable
{
    // Past the tutorial race and the steps these modes would show, level 3 (ladder), 25 honor not yet synced.
    private const string PROFILE = "{\"UserProfileVersion\":5,\"RevisionNumber\":1,\"CompleteTutorials\":[101,102,103,104,105,116],"
        + "\"Coin\":5000,\"Diamond\":50,\"Exp\":700,\"HonorData\":{\"MaxVersion\":2,\"data\":[{\"version\":2,\"value\":25}]}}";

    public ModesTests()
    {
        if (!Isolated.InChild) return;
        Isolated.StartAtMap(PROFILE);
    }

    public void Dispose()
    {
        if (!Isolated.InChild) return;
        EngineHost.Run(2);
        GameServer.Stop();
        EngineHost.Reset();
    }

    // A callback reference held by a live object (one with no live owner is dropped, as the game does).
    private static HDelegateReference Ref<T>(Action<T> callback)
    {
        return HDelegateReference.Build(callback, GameObject.Find("HTimeManager").GetComponent<HTimeManager>());
    }

    private static HDelegateReference Ref(Action callback)
    {
        return HDelegateReference.Build(callback, GameObject.Find("HTimeManager").GetComponent<HTimeManager>());
    }

    private static GameServer.Account Account()
    {
        lock (GameServer.State.Lock) return GameServer.State.Accounts.Values.Single();
    }

    private static void Click(string path)
    {
        var go = GameObject.Find(path);
        Assert.True(go != null, path);
        if (go.GetComponent<UnityEngine.UI.Button>() is UnityEngine.UI.Button button) button.onClick.Invoke();
        else go.GetComponent<UnityEngine.EventSystems.EventTrigger>().OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));
        EngineHost.Run(2);
    }

    // The map's ladder button opens the ladder (the profile's honor synced first, a row named by each phase),
    // its shop sells for honor as long as the server holds enough, and refuses once it is short.
    [Fact]
    public void HonorShopSellsForHonorAndRefusesWhenShort()
    {
        if (Isolated.Elsewhere(this)) return;
        Click("Map/UICanvas/_mainmap/m_ladder_button");
        Transform rows = GameObject.Find("Map/UICanvas/LadderPanel/Awards").transform;
        Assert.Equal(new[] { "Bronze", "Silver", "Gold" }, Enumerable.Range(0, rows.childCount)
            .Select(i => rows.GetChild(i).Find("m_txtPhase").GetComponent<UnityEngine.UI.Text>().text));
        Click("Map/UICanvas/LadderPanel/m_shopButton");
        const string item = "Map/UICanvas/UI_LadderShop/Honor/Item(Clone)";
        Assert.Equal("25", GameObject.Find("Map/UICanvas/UI_LadderShop/m_honorCount").GetComponent<UnityEngine.UI.Text>().text);
        for (int i = 0; i < 3; i++)
        {
            Click(item + "/m_buyBtn");
            Click("Map/UICanvas/UI_ConfirmBuyLadderShop/m_confirmBtn");
        }
        Assert.Equal(5, Account().honor);
        Assert.Equal(5, LadderManager.Instance.MyInfo.honor);
        Assert.Equal(6000, CurrencyManager.Instance.GetCoin());
        Assert.Empty(UserProfilePersistence.Instance.UserProfile.HonorData.data);
    }

    // A ladder duel from its match view: the server's start takes the loss's stakes at once, the race is run,
    // and a win sent at the round end takes the loss back and adds the win's integral and honor (the server's
    // honor, the shop's balance).
    [Fact]
    public void LadderDuelResultChangesIntegralAndHonor()
    {
        if (Isolated.Elsewhere(this)) return;
        bool ok = false;
        LadderManager.Instance.SendGetInfo(s => ok = s);
        EngineHost.Run(2);
        Assert.True(ok);
        Assert.Equal((1, 0, 25), (LadderManager.Instance.MyInfo.phase, LadderManager.Instance.MyInfo.integral, LadderManager.Instance.MyInfo.honor));
        StaticData.RaceType = RaceType.Ladder;
        StaticData.CarId = "legend";
        UserProfilePersistence.Instance.UserProfile.InputType = EInputType.AutoAccelerate1;

        HUIManager.Instance.ShowPanel<LadderMatchView>("LadderMatchPanel").Init();
        EngineHost.Run(20);
        LadderStartDown start = LadderManager.Instance.StartInfo;
        Assert.Equal((20, 0), (start.aiIntegralChange, start.userIntegralChange));
        Assert.NotEmpty(LadderManager.Instance.GetLadderAiCarId(start.aiId));
        Assert.Equal(RaceManager.instance.GetRaceByID(start.raceId), StaticData.Race);
        GameManager game = RaceToTheEnd();
        bool win = game.EndPlayerPosition == 1;
        Assert.Equal(win ? (20, 35, 10) : (0, 25, 0), (LadderManager.Instance.MyInfo.integral, LadderManager.Instance.MyInfo.honor, LadderManager.Instance.MyInfo.weekHonor));
        Assert.Equal(LadderManager.Instance.MyInfo.honor, Account().honor);
        Assert.True(GameObject.Find("IngameUI/LadderResultPanel") != null);

        // A won match is over; a lost one stays started (its loss already taken) until the next start.
        LadderManager.Instance.SendEndGame(60000, (s, code) => ok = s);
        EngineHost.Run(2);
        Assert.Equal(!win, ok);
    }

    // A duel lost in the top phase (Gold, 305 points): the start's 15-point loss demotes the player, and the
    // loss's result counts the points down and ends on the lower phase's bar.
    [Fact]
    public void LadderDuelLostInTopPhaseShowsTheDemotion()
    {
        if (Isolated.Elsewhere(this)) return;
        lock (GameServer.State.Lock) Account().ladderIntegral = 305;
        bool ok = false;
        LadderManager.Instance.SendGetInfo(s => ok = s);
        EngineHost.Run(2);
        Assert.True(ok);
        StaticData.RaceType = RaceType.Ladder;
        StaticData.CarId = "legend";
        HUIManager.Instance.ShowPanel<LadderMatchView>("LadderMatchPanel").Init();
        EngineHost.Run(20);
        Assert.Equal((-15, 290), (LadderManager.Instance.StartInfo.userIntegralChange, LadderManager.Instance.MyInfo.integral));
        HUIManager.Instance.ShowPanel<ArenaLoseView>("ArenaLosePanel").Init(false);
        EngineHost.Run(10);
        Assert.Equal("290/300", GameObject.Find("IngameUI/LadderResultPanel/m_progress1").GetComponent<UnityEngine.UI.Text>().text);
    }

    // Runs the race the match view loaded to its end (the duel's or the rally's round end runs there).
    private static GameManager RaceToTheEnd()
    {
        Assert.Equal(StaticData.Race.ItemId, SceneManager.GetActiveScene().name);
        GameManager game = RRApplication.Instance.Game;
        for (int i = 0; i < 40 && !game.HasGameFinished; i++) EngineHost.Run(10);
        Assert.True(game.HasGameFinished);
        EngineHost.Run(3);
        return game;
    }

    // An arena duel from its match view: the opponent drawn by the server, the race against it, and at the
    // round end the entry paid (the stage's free entry was used), the time committed to the stage's week rank,
    // which lists the player, and the result shown.
    [Fact]
    public void ArenaDuelIsPaidRacedAndRanksThePlayer()
    {
        if (Isolated.Elsewhere(this)) return;
        bool ok = false;
        ArenaManager.Instance.SendGetAllInfo(Ref<bool>(s => ok = s));
        EngineHost.Run(2);
        Assert.True(ok);
        Assert.Equal(new[] { 2001, 2002 }, ArenaManager.Instance.GetConfigAll().Select(c => c.RallyId));
        UserProfilePersistence.Instance.UserProfile.PlayerArenaInfo.Add(new PlayerArena { rallyId = 2001, lastFreeTime = HTimeManager.instance.nativeNow });
        EnterArenaDuel(20);
        Assert.False(string.IsNullOrEmpty(ArenaManager.Instance.GetCurrentAi().nickname));
        GameManager game = RaceToTheEnd();
        Assert.Equal(2, game.CarCount);
        bool win = game.EndPlayerPosition == 1;
        Assert.Equal(5000 - 100 + (win ? 180 : 0), CurrencyManager.Instance.GetCoin());
        Assert.Equal(win, ArenaManager.Instance.HasArenaWin(2001));
        Assert.True(GameObject.Find("IngameUI/ArenaResultPanel") != null);

        RankInfo rank = null;
        ArenaManager.Instance.SendGetArenaRank(2001, Ref<RankInfo>(r => rank = r));
        EngineHost.Run(2);
        Assert.Equal(1, rank.myRank);
        Assert.Equal((int)(game.PlayerCar.LapTimes.TotalTime * 1000f), rank.myTotalTime);
        Assert.Equal(HAccountManager.Instance.UserId, rank.rankList.Single().userId);
    }

    // The first stage's duel with the legend, matched and run for the given seconds.
    private static void EnterArenaDuel(float seconds)
    {
        StaticData.RaceType = RaceType.Arena;
        StaticData.RallyId = 2001;
        StaticData.RallyRaceId = ArenaManager.Instance.GetConfig(2001).RacesIntIds[0];
        StaticData.Race = GameItemContainer.Instance.GetGameItem<com.branevia.retroracers.model.item.game.race.Race>(ArenaManager.Instance.GetRallyRaceStrId(StaticData.RallyRaceId));
        StaticData.CarId = "legend";
        UserProfilePersistence.Instance.UserProfile.InputType = EInputType.AutoAccelerate1;
        HUIManager.Instance.ShowPanel<ArenaMatchView>("ArenaMatchPanel").Init(false);
        EngineHost.Run(seconds);
    }

    // Giving up a duel from the race HUD (its quit button, then yes in QuitGamePanel) ends it in last place: lost,
    // no prize (the free first round costs nothing), the loss shown, and its laps (on lap 2) no time of the week rank.
    [Fact]
    public void ArenaGiveUpEndsTheDuelLost()
    {
        if (Isolated.Elsewhere(this)) return;
        ArenaManager.Instance.SendGetAllInfo(Ref<bool>(s => { }));
        EngineHost.Run(2);
        EnterArenaDuel(100);
        GameManager game = RRApplication.Instance.Game;
        Click("IngameUI/HUD/m_arenaQuitBtn");
        Click("IngameUI/QuitGamePanel/m_button_yes");
        Assert.True(game.HasGameFinished);
        Assert.Equal(2, game.EndPlayerPosition);
        Assert.False(ArenaManager.Instance.HasArenaWin(2001));
        Assert.Equal(5000, CurrencyManager.Instance.GetCoin());
        Assert.True(GameObject.Find("IngameUI/ArenaLosePanel") != null);
        Assert.True(game.PlayerCar.LapTimes.TotalTime > 0);
        Assert.Empty(Account().ArenaBest);
    }

    // Free entry: a stage never entered for free is free; a free entry restarts its FreeTime cooldown, a paid
    // one does not; the stage is started this week either way.
    [Fact]
    public void ArenaFreeEntryComesBackEveryFreeTime()
    {
        if (Isolated.Elsewhere(this)) return;
        Assert.True(ArenaManager.Instance.HasFreeCount());
        Assert.Equal(0, ArenaManager.Instance.GetFreeTimeSeconds(2001));
        ArenaManager.Instance.SaveArenaInfo(2001, true);
        ArenaManager.Instance.SaveArenaInfo(2002, false);
        Assert.InRange(ArenaManager.Instance.GetFreeTimeSeconds(2001), 3599, 3600);
        Assert.Equal(0, ArenaManager.Instance.GetFreeTimeSeconds(2002));
        Assert.True(ArenaManager.Instance.IsStartArena(2002));
        UserProfilePersistence.Instance.UserProfile.PlayerArenaInfo.ForEach(a => a.lastFreeTime -= 3600);
        Assert.Equal(0, ArenaManager.Instance.GetMinFreeTimeSeconds());
        ArenaManager.Instance.SaveArenaWin(2001);
        Assert.True(ArenaManager.Instance.HasArenaWin(2001));
    }

    // A league bought and its 19 rivals drawn; its race started from the map's race button and raced: every
    // car's place scores in the league's standings, which RallyScoreRankView lists, and the player's result is
    // committed (the week rank sums it). The run's award is taken once. In another league a race started and
    // left is closed last, with no score, its 19 rivals placed 1 to 19.
    [Fact]
    public void RallyRaceScoresAndTheAwardIsTakenOnce()
    {
        if (Isolated.Elsewhere(this)) return;
        bool ok = false;
        RallyManager.Instance.SendGetRally(() => ok = true, null, false);
        EngineHost.Run(2);
        Assert.True(ok);
        Assert.False(RallyManager.Instance.CheckRallyHasBuy(3001));
        foreach (int id in new[] { 3001, 3002 })
        {
            RallyManager.Instance.SendBuyRally(id, Ref(() => { }));
            RallyManager.Instance.SendGetAIRally(id, s => ok = s);
            EngineHost.Run(2);
            Assert.True(ok && RallyManager.Instance.CheckRallyHasBuy(id));
            Assert.Equal(20, RallyManager.Instance.RallyPlayers[id].Select(p => p.userId).Distinct().Count());
        }

        StaticData.RaceType = RaceType.Rally;
        StaticData.RallyId = 3002;
        StaticData.RallyRaceId = RallyManager.Instance.GetFirstRaceId(3002);
        StaticData.CarId = "legend";
        RallyManager.Instance.SendStartRally(Ref(() => { }));
        EngineHost.Run(2);
        RallyManager.Instance.EndRallyLocal(3002, StaticData.RallyRaceId);
        RallyRaceInfo left = RallyManager.Instance.GetRaceInfo(3002, StaticData.RallyRaceId);
        Assert.Equal((true, 20, 0), (left.state, left.position, left.score));
        RallyLocalRank closed = RallyManager.Instance.GetResultInfo(3002);
        Assert.Equal((1, 20, 39), (closed.EndCount, closed.PlayerList.Count, closed.PlayerList.Sum(p => p.TotalScore)));
        Assert.Equal(0, closed.PlayerList.Single(p => p.BaseInfo.userId == HAccountManager.Instance.UserId).TotalScore);

        StaticData.RallyId = 3001;
        StaticData.RallyRaceId = RallyManager.Instance.GetFirstRaceId(3001);
        StaticData.Race = RaceManager.instance.GetRaceByID(StaticData.RallyRaceId);
        UserProfilePersistence.Instance.UserProfile.InputType = EInputType.AutoAccelerate1;
        UserProfilePersistence.Instance.SetLastChosenCar("legend");
        RRMap.Instance.WorldMap.OnRaceClick();
        EngineHost.Run(10);
        GameManager game = RaceToTheEnd();
        int score = RallyManager.Instance.GetRallyScore(game.EndPlayerPosition);
        Assert.True(RallyManager.Instance.CheckRallyHasFinished(3001));
        RallyLocalRank standings = RallyManager.Instance.GetResultInfo(3001);
        Assert.Equal(game.CarCount, standings.PlayerList.Count);
        Assert.Equal(score, standings.PlayerList.Single(p => p.BaseInfo.userId == HAccountManager.Instance.UserId).TotalScore);

        // The results list the race's standings; their award button opens the league's score ranking.
        Assert.Equal(game.CarCount, GameObject.Find("IngameUI/ResultsAndRewards/Results/Ranks/List").transform.childCount);
        Click("IngameUI/ResultsAndRewards/Results/RallyAward");
        int mine = standings.PlayerList.FindIndex(p => p.BaseInfo.userId == HAccountManager.Instance.UserId);
        Transform row = GameObject.Find("IngameUI/ResultsAndRewards/RallyScore/Scores/Items").transform.GetChild(mine);
        Assert.Equal(score.ToString(), row.Find("m_txtTotal").GetComponent<UnityEngine.UI.Text>().text);
        // The award of the place (diamonds for 1 to 3, coins below) with the race's coins shown in its results,
        // once: asking again changes nothing, and the league is offered again, bought without quitting.
        Assert.True(game.CoinDiff > 0);
        (int, int) before = (CurrencyManager.Instance.GetCoin() + game.CoinDiff + game.CoinAddtionDiff, CurrencyManager.Instance.GetDiamond());
        Click("IngameUI/ResultsAndRewards/RallyScore/m_awardButton");
        (int, int) awarded = (CurrencyManager.Instance.GetCoin(), CurrencyManager.Instance.GetDiamond());
        Assert.Equal(game.EndPlayerPosition <= 3 ? (before.Item1, before.Item2 + 5) : (before.Item1 + 200, before.Item2), awarded);
        RallyManager.Instance.SendGetRallyAward(3001, mine + 1, Ref(() => { }), Ref(() => { }));
        EngineHost.Run(2);
        Assert.Equal(awarded, (CurrencyManager.Instance.GetCoin(), CurrencyManager.Instance.GetDiamond()));
        Assert.False(RallyManager.Instance.CheckRallyHasBuy(3001));
        RallyManager.Instance.SendBuyRally(3001, Ref(() => { }));
        EngineHost.Run(2);
        Assert.True(RallyManager.Instance.CheckRallyHasBuy(3001) && !RallyManager.Instance.CheckRallyHasFinished(3001));
        RankInfo rank = null;
        RallyManager.Instance.SendGetRallyRank(3001, r => rank = r);
        EngineHost.Run(2);
        Assert.Equal(score, rank.myTotalTime);
    }

    // Points by place: 10, 8, 6, 5, 4, 3, 2, 1 for the first eight, none below; scores compare by their best
    // places first, and weigh by their squares.
    [Fact]
    public void RallyScoringRules()
    {
        if (Isolated.Elsewhere(this)) return;
        Assert.Equal(new[] { 10, 8, 6, 5, 4, 3, 2, 1, 0, 0 }, Enumerable.Range(1, 10).Select(RallyManager.Instance.GetRallyScore));
        Assert.Equal(0, RallyManager.Instance.GetRallyScore(20));
        Assert.True(RallyManager.Instance.CompareScore("10,1", "8,8") < 0);
        Assert.True(RallyManager.Instance.CompareScore("8,8", "10") > 0);
        Assert.Equal(165, RallyManager.Instance.GetRallyScoreQuadraticSum("10,8,1"));
    }
}
