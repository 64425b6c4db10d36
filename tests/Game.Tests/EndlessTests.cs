using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[Collection("Player")]
public class EndlessTests
{
    private static GameServer.Account Account(string userId)
    {
        lock (GameServer.State.Lock) return GameServer.State.Accounts[userId];
    }

    // The endless race from the map's endless garage: the score counts meters (one point a meter in the
    // first 30 s, more later), the boss car gives boxes, the run ends when the tank is empty, the score becomes the profile's best and
    // the server's, and the result view lists the ranks (a second account's lower score below the player's).
    // A second, shorter run (quit early) leaves the best score as it was, and its pay is saved.
    [Fact]
    public void EndlessRunEndsOnAnEmptyTankWithItsScoreRanked()
    {
        if (Isolated.Elsewhere(this)) return;
        Isolated.StartAtMap("{\"UserProfileVersion\":5,\"RevisionNumber\":1,\"CompleteTutorials\":[101,102,141,142],\"InputType\":2}");
        try
        {
            lock (GameServer.State.Lock)
                GameServer.State.Accounts["rival"] = new GameServer.Account { userId = "rival", nickname = "Rival", endlessBest = 5000 };

            int coins = CurrencyManager.Instance.GetCoin();
            RRMap.Instance.WorldMap.OnShowEndlessGarage();
            EngineHost.Run(1);
            RRMap.Instance.WorldMap.OnRaceClick();
            EngineHost.Run(25);
            Assert.Equal("endless_01", SceneManager.GetActiveScene().name);
            GameManager game = RRApplication.Instance.Game;
            Assert.True(game.HasGameStarted);
            Assert.Equal(Mathf.CeilToInt(EndlessProcess.instance.GetMeters()), EndlessProcess.instance.Score);
            Assert.True(EndlessProcess.instance.Score > 0);
            // Past 30 s of racing (within the first lap) a meter counts more than a point.
            EngineHost.Run(30);
            Assert.True(EndlessProcess.instance.Score > Mathf.CeilToInt(EndlessProcess.instance.GetMeters()));
            // The empty tank offers the relive package, then fuel (switch can_buy_fuel_in_game); the player declines both.
            for (int i = 0; i < 60 && !game.HasGameFinished; i++)
            {
                EngineHost.Run(10);
                if (GameObject.Find("IngameUI/UI_InGameRelivePackage/m_closeBtn") is GameObject close) UIEventListener.Get(close).onClick(close);
                if (game.PlayerCar.FuelTank.CurrentTotalFuelLevel < 1) UnityEngine.Object.FindObjectOfType<OutOfFuelBuyPanel>()?.Close();
            }
            Assert.True(game.HasGameFinished);
            Assert.True(game.PlayerCar.CarEngine.OutOfFuel);
            int score = EndlessProcess.instance.Score;
            Assert.True(score > EndlessProcess.instance.GetMeters());
            Assert.True(game.HasNewScoreRecord);
            Assert.NotEmpty(EndlessProcess.instance.DropedBoxAwards); // the boss car's boxes
            Assert.Equal(score, UserProfilePersistence.Instance.UserProfile.EndlessBestScore);
            // The run pays the coins picked up (and any fuel left) as a race does, with the boxes' coins.
            Assert.True(game.NumberOfCoinsCollected > 0);
            Assert.Equal(game.NumberOfCoinsCollected + game.RemainingFuel, game.CoinDiff);
            int boxCoins = CommonAwardManager.Instance.CombineFreeGiftResource(EndlessProcess.instance.DropedBoxAwards).coin;
            Assert.Equal(coins + game.CoinDiff + game.CoinAddtionDiff + boxCoins, CurrencyManager.Instance.GetCoin());
            EngineHost.Run(5);
            Assert.Equal(game.CoinDiff.ToString(), GameObject.Find("IngameUI/UI_EndlessResult/m_txtCoin").GetComponent<Text>().text);
            Assert.Equal(score, Account(HAccountManager.Instance.UserId).endlessBest);

            var rows = GameObject.Find("IngameUI/UI_EndlessResult/Ranks").GetComponentsInChildren<EndlessRankItemComponent>()
                .Select(r => r.transform.Find("m_txtRank").GetComponent<Text>().text + " " + r.transform.Find("m_txtScore").GetComponent<Text>().text).ToList();
            Assert.Equal(new List<string> { "1 " + score, "2 5000" }, rows);

            // A second run, quit after a few seconds: its lower score leaves the best as it was.
            RRApplication.Instance.RetryGame(false);
            EngineHost.Run(15);
            Assert.Equal("endless_01", SceneManager.GetActiveScene().name);
            RRApplication.Instance.QuitGame();
            EngineHost.Run(5);
            Assert.InRange(EndlessProcess.instance.Score, 1, score - 1);
            Assert.False(RRApplication.Instance.Game.HasNewScoreRecord);
            Assert.Equal(score, UserProfilePersistence.Instance.UserProfile.EndlessBestScore);
            Assert.Equal(score, Account(HAccountManager.Instance.UserId).endlessBest);
            Assert.True(RRApplication.Instance.Game.CoinDiff > 0);
            Assert.Contains("\"Coin\":" + CurrencyManager.Instance.GetCoin() + ",", PlayerPrefs.GetString("user_profile"));
        }
        finally
        {
            GameServer.Stop();
            EngineHost.Reset();
        }
    }

    // Endless fuel: distance burns EndlessConfig's fuel a meter, each kind of collision its own amount, and
    // the tank runs out once (raising OnOutOfFuel) when the extra fuel units are used up too.
    [Fact]
    public void EndlessFuelIsLostByDistanceAndCollisionsAsConfigured()
    {
        var tank = new CarFuelTank(100f);
        tank.EndlessLoseDistanceFuel(1000f);
        Assert.Equal(100f - 1000f * EndlessConfig.MeterFuelLoss, tank.FuelLevelNumber * 10f, 3);
        float before = tank.FuelLevelNumber * 10f;
        tank.EndlessLoseCarFrontCollisionFuel();
        tank.EndlessLoseCarTowardCollisionFuel();
        tank.EndlessLoseCarBackCollisionFuel();
        tank.EndlessLoseCarLateralCollisionFuel();
        tank.EndlessLosePropCollisionFuel();
        float lost = EndlessConfig.CarFrontCollisionFuelLoss + EndlessConfig.CarTowardCollisionFuelLoss + EndlessConfig.CarBackCollisionFuelLoss
            + EndlessConfig.CarLateralCollisionFuelLoss + EndlessConfig.PropCollisionFuelLoss;
        Assert.Equal(before - lost, tank.FuelLevelNumber * 10f, 3);

        int outOfFuel = 0;
        tank.OnOutOfFuel += () => outOfFuel++;
        tank.SetExtraFuel(1, 0);
        tank.EndlessLoseDistanceFuel(10000f);
        Assert.Equal(0, outOfFuel);
        Assert.Equal(0, tank.ExtraFuelLevelNumber);
        tank.EndlessLoseDistanceFuel(10000f);
        tank.EndlessLoseDistanceFuel(10000f);
        Assert.Equal(1, outOfFuel);
        Assert.Equal(0, tank.CurrentTotalFuelLevel);
    }

    private static EndlessLap Lap(params float[] props)
    {
        var lap = new EndlessLap();
        lap.TextureInfos = new List<SplineTextureInfo> { new SplineTextureInfo { SplinePosition = 0.5f } };
        lap.PropData = props.Select(p => new PropData { SplinePercentage = p }).ToList();
        lap.OtherPropData = new List<OtherPropData>();
        lap.GroupSpawner = new List<EndlessPropGroupSpawner> { new EndlessPropGroupSpawner { SplinePercentage = 0.25f } };
        lap.OtherSpawner = new List<EndlessPropGroupSpawner>();
        return lap;
    }

    // The lap maintainer indexes the current lap's entries, then the next lap's; the current lap ends where the
    // lap count stands, so its entries lie one lap before it and the next lap's from it on.
    [Fact]
    public void EndlessLapEntriesSpanTheCurrentAndTheNextLap()
    {
        var maintainer = new EndlessLapMaintainer { currentLap = Lap(0.1f, 0.6f), nextLap = Lap(0.3f), currentLapCount = 3f };
        Assert.Equal(3, maintainer.GetCurrentPropCount());
        Assert.Equal(new[] { 2.1f, 2.6f, 3.3f }, Enumerable.Range(0, 3).Select(i => maintainer.GetPropDataPercentage(i)).ToArray());
        Assert.Same(maintainer.nextLap.PropData[0], maintainer.GetPropData(2));
        Assert.Equal((2, 2.5f, 3.5f), (maintainer.GetCurrentTextureCount(), maintainer.GetTextureInfoPercentage(0), maintainer.GetTextureInfoPercentage(1)));
        Assert.Equal((2, 3.25f), (maintainer.GetCurrentGroupSpawnerCount(), maintainer.GetGroupSpawnerPercentage(1)));
        Assert.Equal(0, maintainer.GetCurrentOtherPropCount() + maintainer.GetCurrentOtherSpawnerCount());
    }
}
