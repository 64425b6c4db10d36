using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using com.branevia.platform;
using com.branevia.retroracers.model.item.game.race;
using com.branevia.retroracers.model.item.player.race;

public class AfterRaceTests
{
    // Runs the Player in its own process (nothing of another test's game state in it) with a seeded
    // profile; returns what it printed and the profile it saved.
    private static (string output, JObject profile) RunPlayer(string p_profile, params string[] p_commands)
    {
        string dir = Path.Combine(Path.GetTempPath(), "after-race-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "PlayerPrefs.json"), new JObject { ["CacheVersionCode"] = 37, ["user_profile"] = p_profile }.ToString());
        var start = new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, "Player")) { RedirectStandardInput = true, RedirectStandardOutput = true };
        start.Environment["GAME_PERSISTENT_DATA_PATH"] = dir;
        using (Process player = Process.Start(start))
        {
            player.StandardInput.Write(string.Join("\n", p_commands) + "\nquit\n");
            player.StandardInput.Close();
            string output = player.StandardOutput.ReadToEnd();
            player.WaitForExit();
            JObject prefs = JObject.Parse(File.ReadAllText(Path.Combine(dir, "PlayerPrefs.json")));
            return (output, JObject.Parse((string)prefs["user_profile"]));
        }
    }

    private static string Shown(string p_output, string p_name)
    {
        string line = p_output.Split('\n').Last(l => l.TrimStart().StartsWith(p_name + " \""));
        return line.Substring(line.IndexOf('"')).Trim().Trim('"');
    }

    // A new player's first run: the start forces the tutorial race with the car legend; its results
    // pay the race's score, the next-race step passes the cap tutorial, and the rewards' next button
    // leads to the map (not back into the tutorial), with the first career race unlocked.
    [Fact]
    public void FirstRunPlaysTheTutorialRaceThenTheMapWithTheTutorialPassed()
    {
        var (output, profile) = RunPlayer("{\"UserProfileVersion\":5,\"RevisionNumber\":1,\"InputType\":2}",
            "wait 200", "tree IngameUI/ResultsAndRewards/Rewards/m_text_coin",
            "click IngameUI/ResultsAndRewards/Results/Next", "wait 5",
            "click IngameUI/ResultsAndRewards/Rewards/Next", "wait 30", "tree Map/UICanvas/_mainmap/m_coinCount");

        int earned = int.Parse(Shown(output, "m_text_coin"));
        Assert.Equal((100 + earned).ToString(), Shown(output, "m_coinCount"));
        Assert.Contains((int)HTutorialType.Tutorial_Cap, profile["CompleteTutorials"].Values<int>());
        JToken[] races = profile["Races"].ToArray();
        Assert.True((int)races.Single(r => (string)r["ItemId"] == "tutorial")["BestPosition"] > 0);
        Assert.Contains(races, r => (string)r["ItemId"] == "san_francisco_01");
    }

    // A career race won with a strong car, from the map through the Player: the results list the race's
    // leaderboard from the server, the map's coins grow by the score the rewards show, and the rewards'
    // next button opens the shop of the next race, which its start button runs.
    [Fact]
    public void WonCareerRacePaysItsScoreAndOpensTheNextRace()
    {
        const string W = "Map/UICanvas/_mainmap", R = "IngameUI/ResultsAndRewards";
        var (output, profile) = RunPlayer("{\"UserProfileVersion\":5,\"RevisionNumber\":1,\"InputType\":2,\"CompleteTutorials\":[101,102,141,142],"
            + "\"Cars\":[{\"ItemId\":\"royal\",\"BaseGameItemId\":\"royal\"}],\"LastChosenCar\":\"royal\"}",
            "wait 30", "click Map/UICanvas/UI_CoinPackage/m_closeBtn", "tree " + W + "/m_coinCount",
            "click " + W + "/map_scroll_rect/map/points/01_california/01_san_francisco/city_button/_button_3_races", "wait 1", "click " + W + "/select_track/Next", "wait 1",
            "click " + W + "/select_car/Next", "wait 1", "click " + W + "/RaceShop/m_button_normal_race", "wait 200",
            "tree " + R + "/Results/Ranks", "click " + R + "/Results/Next", "wait 5", "tree " + R + "/Rewards", "click " + R + "/Rewards/Next", "wait 30",
            "tree " + W + "/m_coinCount", "click " + W + "/RaceShop/m_button_normal_race", "wait 200", "tree " + R + "/Results/m_leaderboardHeader");

        Assert.Equal("1st", Shown(output, "m_txtPosition"));
        Assert.Contains("m_txtName \"Road Hawk\"", output);
        int earned = int.Parse(Shown(output, "m_text_coin"));
        Assert.Equal(PlayerItemValidator.GetTokensCollected("san_francisco_01", 1), int.Parse(output.Split('\n').First(l => l.Contains("m_txtEarnedAmount")).Split('"')[1]));
        Assert.Contains("m_coinCount \"" + (100 + earned) + "\"", output);
        Assert.Equal("California - San Francisco 2", Shown(output, "m_leaderboardHeader"));
        Assert.Equal(1, (int)profile["Races"].Single(r => (string)r["ItemId"] == "san_francisco_01")["BestPosition"]);
    }

    // The locked second cup (switch Buy_Unlock_Cup on in the server's seed): its lock shows the condition,
    // its unlock button opens the offer, buying one cup (86010005, 50 diamonds) force-finishes it and the
    // first cup, and the confirmation reloads the map on the unlocked cup.
    [Fact]
    public void BuyingTheLockedCupUnlocksItOnTheMap()
    {
        const string W = "Map/UICanvas/_mainmap";
        var (output, profile) = RunPlayer("{\"UserProfileVersion\":5,\"RevisionNumber\":1,\"CompleteTutorials\":[101,102,141,142],\"Diamond\":60}",
            "wait 30", "click Map/UICanvas/UI_CoinPackage/m_closeBtn", "click " + W + "/NextCup", "wait 8", "tree " + W + "/PopUpBlocked",
            "click " + W + "/PopUpBlocked/m_unlockButton", "wait 2", "click Map/UICanvas/UnlockCupPanel/m_buyOneBtn", "wait 3",
            "click Map/UICanvas/ConfirmPanel/m_button_no", "wait 30", "tree " + W + "/m_title", "tree " + W + "/m_diamondsCount");

        Assert.Equal("Gold trophies in California  x3", Shown(output, "m_txtConditions"));
        Assert.Equal("Nevada", Shown(output, "m_title"));
        Assert.Equal("10", Shown(output, "m_diamondsCount"));
        Assert.Equal(new[] { "02_nevada", "01_california" }, profile["ForceFinishedCupIds"].Values<string>());
    }

    // The bonus city's race won: its view shows the race's car (switch bonus_award_car) and the finish gives it,
    // once; the next bonus car's view leads to the cup's congratulations; the showcase cars touch no race car.
    [Fact]
    public void WonBonusRaceGivesTheCarItShows()
    {
        const string W = "Map/UICanvas/_mainmap", I = "IngameUI";
        var (output, profile) = RunPlayer("{\"UserProfileVersion\":5,\"RevisionNumber\":1,\"InputType\":2,\"CompleteTutorials\":[101,102,141,142],\"Races\":["
            + Passed("san_francisco_01", 1) + "," + Passed("san_francisco_02", 1) + "," + Passed("san_francisco_03", 1)
            + "],\"Cars\":[{\"ItemId\":\"royal\",\"BaseGameItemId\":\"royal\"}],\"LastChosenCar\":\"royal\"}",
            "wait 30", "click Map/UICanvas/ModalView(Clone)/OkTrigger", "click Map/UICanvas/UI_CoinPackage/m_closeBtn",
            "click " + W + "/map_scroll_rect/map/points/01_california/02_los_angeles/city_button/_button_3_races", "wait 1", "click " + W + "/select_track/Next", "wait 1",
            "click " + W + "/select_car/Next", "wait 1", "click " + W + "/RaceShop/m_button_normal_race", "wait 200", "click " + I + "/ResultsAndRewards/Results/Next", "wait 5",
            "tree " + I + "/CongratulationsBonus", "click " + I + "/ShareGetCarPanel/m_button_yes", "click " + I + "/CongratulationsBonus/m_next_button", "wait 2",
            "click " + I + "/UI_BonusCar/m_nextBtn", "wait 30", "tree Congratulations/Finished");

        Assert.Equal("Falcon", Shown(output, "m_carName"));
        Assert.Single(profile["Cars"], c => (string)c["ItemId"] == "falcon");
        Assert.Equal("You finished the cup!", Shown(output, "CupDescription"));
        Assert.DoesNotContain("Exception", output);
    }

    private static string Passed(string p_race, int p_position)
    {
        return "{\"ItemId\":\"" + p_race + "\",\"BaseGameItemId\":\"" + p_race + "\",\"BestPosition\":" + p_position + ",\"isPlayed\":true}";
    }

    // The cup's last race, as the Player runs it from the map: the finish pays the race's score in
    // coins and exp (with the level's coin addition), keeps the result, and the rewards' next button
    // reaches the cup's congratulations scene. The race's leaderboard keeps each player's best time.
    [Fact]
    public void LastRaceOfTheCupPaysItsRewardsAndReachesTheCongratulations()
    {
        if (Isolated.Elsewhere(this)) return;
        Isolated.StartAtMap("{\"UserProfileVersion\":5,\"RevisionNumber\":1,\"InputType\":2,\"CompleteTutorials\":[101,102,171,175],"
            + "\"Races\":[" + Passed("san_francisco_01", 1) + "," + Passed("san_francisco_02", 2) + "," + Passed("los_angeles_01", 3) + "]}");
        try
        {
            Assert.True(UnlockManager.Instance.CheckRaceHasUnlock("san_francisco_03"));
            Assert.False(UserProfilePersistence.Instance.ShouldLoadCongratsScene());
            int coins = CurrencyManager.Instance.GetCoin(), exp = UserProfilePersistence.Instance.UserProfile.Exp;

            StaticData.RaceType = RaceType.Normal;
            StaticData.Race = GameItemContainer.Instance.GetGameItem<Race>("san_francisco_03");
            StaticData.CarId = "legend";
            UserProfilePersistence.Instance.SetLastChosenCar("legend");
            RRMap.Instance.WorldMap.OnRaceClick();
            EngineHost.Run(10);
            GameManager game = RRApplication.Instance.Game;
            // An empty tank offers the relive package, which the player closes, then fuel (switch can_buy_fuel_in_game):
            // the player watches the video for it.
            for (int i = 0; i < 40 && !game.HasGameFinished; i++)
            {
                EngineHost.Run(10);
                if (GameObject.Find("IngameUI/UI_InGameRelivePackage/m_closeBtn") is GameObject close) UIEventListener.Get(close).onClick(close);
                if (game.PlayerCar.FuelTank.CurrentTotalFuelLevel < 1) UnityEngine.Object.FindObjectOfType<OutOfFuelBuyPanel>()?.Watch();
            }
            Assert.True(game.HasGameFinished);
            EngineHost.Run(20);

            Assert.Equal(PlayerItemValidator.GetTokensCollected("san_francisco_03", game.EndPlayerPosition), game.PrizeEarnedByPosition);
            Assert.Equal(game.PrizeEarnedByPosition + game.NumberOfCoinsCollected + game.RemainingFuel, game.CoinDiff);
            Assert.Equal(game.CoinDiff, game.ExpDiff);
            Assert.Equal(Mathf.CeilToInt(game.CoinDiff * ExpManager.Instance.GetConfig(game.BeforLevel).CoinAddition), game.CoinAddtionDiff);
            Assert.Equal(coins + game.CoinDiff + game.CoinAddtionDiff, CurrencyManager.Instance.GetCoin());
            Assert.Equal(exp + game.ExpDiff, UserProfilePersistence.Instance.UserProfile.Exp);
            PlayerRace record = PlayerItemContainer.Instance.GetPlayerItemByTypeId<PlayerRace>("san_francisco_03");
            Assert.Equal(game.EndPlayerPosition, record.BestPosition);
            Assert.True(game.EndPlayerPosition <= 5, "the race is passed at fifth place or better");
            Assert.True(UserProfilePersistence.Instance.ShouldLoadCongratsScene());

            RankInfo ranks = null;
            int raceId = RaceManager.instance.GetIDByName("san_francisco_03");
            foreach (int time in new[] { 90000, 80000, 95000 })
            {
                RaceManager.instance.SendCommitPVEData(raceId, time, HDelegateReference.Build<Action<RankInfo, bool>>((r, ok) => ranks = r, RRApplication.Instance));
                EngineHost.Run(1);
            }
            Assert.Equal((1, 80000, 1), (ranks.myRank, ranks.myTotalTime, ranks.rankList.Count));

            GameObject.Find("IngameUI/ResultsAndRewards/Results/Next").GetComponent<Button>().onClick.Invoke();
            EngineHost.Run(5);
            GameObject.Find("IngameUI/ResultsAndRewards/Rewards/Next").GetComponent<Button>().onClick.Invoke();
            EngineHost.Run(20);
            Assert.Equal("01_congratulations_california", SceneManager.GetActiveScene().name);
            Assert.Equal("3", GameObject.Find("Congratulations/Trophies/Total").GetComponent<Text>().text.TrimStart('/'));
            Assert.False(UserProfilePersistence.Instance.ShouldLoadCongratsScene());
        }
        finally
        {
            GameServer.Stop();
            EngineHost.Reset();
        }
    }
}
