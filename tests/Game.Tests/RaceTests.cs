using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using com.branevia.retroracers.model.item.game.race;

[Collection("Player")]
public class RaceTests : IDisposable
{
    private int m_strengthBefore;

    // From the map (a profile past the tutorial, auto-accelerate input) the race shop's start
    // handler loads san_francisco_01, spending one strength.
    private GameManager StartRace()
    {
        Isolated.StartAtMap("{\"UserProfileVersion\":5,\"RevisionNumber\":1,\"CompleteTutorials\":[101,102,141,142]}");
        UserProfilePersistence.Instance.UserProfile.InputType = EInputType.AutoAccelerate1;
        m_strengthBefore = CurrencyManager.Instance.GetStrength().Strength;
        StaticData.RaceType = RaceType.Normal;
        StaticData.Race = GameItemContainer.Instance.GetGameItem<Race>("san_francisco_01");
        StaticData.CarId = "legend";
        UserProfilePersistence.Instance.SetLastChosenCar("legend");
        RRMap.Instance.WorldMap.OnRaceClick();
        EngineHost.Run(3);
        Assert.Equal("san_francisco_01", SceneManager.GetActiveScene().name);
        return RRApplication.Instance.Game;
    }

    public void Dispose()
    {
        if (!Isolated.InChild) return;
        GameServer.Stop();
        EngineHost.Reset();
    }

    // The race runs its laps to the finish line (paused on the way by the Escape key, the
    // Gameplay context's cancel, where the sound is turned off); the player's place is known and the results screen is open.
    [Fact]
    public void CareerRaceRunsFromTheMapToTheFinish()
    {
        if (Isolated.Elsewhere(this)) return;
        GameManager game = StartRace();
        Assert.Equal(m_strengthBefore - 1, CurrencyManager.Instance.GetStrength().Strength);
        EngineHost.Run(10);
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.Step();
        Assert.True(TimeManager.isPaused);
        Assert.NotNull(GameObject.Find("IngameUI/Pause"));
        // The pause's sound off button turns the music off in the profile (saved with the race's end).
        GameObject.Find("IngameUI/Pause/Sound/Off").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Assert.False(UserProfilePersistence.Instance.UserProfile.MusicOn);
        RRApplication.Instance.UI.HUD.OnResumeClick(0f);
        for (int i = 0; i < 40 && !game.HasGameFinished; i++) EngineHost.Run(10);
        Assert.True(game.HasGameFinished);
        Assert.Equal(game.TotalLaps, game.PlayerCar.Evaluator.CurrentLap);
        Assert.InRange(game.EndPlayerPosition, 1, game.CarCount);
        Assert.NotNull(GameObject.Find("IngameUI/ResultsAndRewards"));
        Assert.Contains("\"MusicOn\":false", PlayerPrefs.GetString("user_profile"));
    }

    // The countdown holds the cars; then the race order follows the distance driven, the lap is
    // the number of finish-line crossings, the tank empties by the distance driven, the coins the
    // car drives through are collected and the rubber bands follow the player's place.
    [Fact]
    public void RaceOrderLapsAndFuelFollowTheDistanceDriven()
    {
        if (Isolated.Elsewhere(this)) return;
        GameManager game = StartRace();
        Assert.False(game.HasGameStarted);
        Assert.True(game.Countdown > 0);
        EngineHost.Run(3);
        Assert.True(game.HasGameStarted);

        // A point of fuel every 80 m and two for each car hit (the gauge counts units of 10 points).
        float fuel = game.PlayerCar.FuelTank.FuelLevelNumber;
        float travelled = game.PlayerCar.Evaluator.TravelledPercentage;
        int hits = game.PlayerCar.CarCollisionCount;
        EngineHost.Run(10);
        float meters = game.PlayerCar.Evaluator.DistanceInMeters(game.PlayerCar.Evaluator.TravelledPercentage - travelled);
        Assert.Equal(fuel - (meters / 80f + (game.PlayerCar.CarCollisionCount - hits) * 2f) / 10f, game.PlayerCar.FuelTank.FuelLevelNumber, 1);
        EngineHost.Run(30);
        Assert.Equal(Mathf.FloorToInt(game.PlayerCar.Evaluator.TravelledPercentage), game.PlayerCar.Evaluator.CurrentLap);
        Assert.True(game.NumberOfCoinsCollected > 0);

        for (int i = 0; i < game.CarCount; i++)
        {
            Assert.Equal(i, game.GetCarAtPosition(i).RacePosition);
            if (i > 0) Assert.True(game.GetCarAtPosition(i - 1).CurrentTravelled >= game.GetCarAtPosition(i).CurrentTravelled);
        }
        Assert.Equal(game.PlayerCar.RacePosition + 1, game.PlayerPosition);
        // Rubber banding: opponents slow down while the player is behind its expected place, and
        // speed up while it is ahead.
        RubberBandingManager bands = RRApplication.Instance.RubberBanding;
        float bonus = bands.GetPositionRubberBandBonus(RRApplication.Instance.EnemyCars.EnemyCars[0]);
        Assert.Equal(Math.Sign(bands.PlayerExpectedPosition - bands.PlayerPosition), Math.Sign(bonus));
        Assert.Equal(game.PlayerPosition.ToString(), GameObject.Find("IngameUI/HUD/Position").GetComponent<UnityEngine.UI.Text>().text);
    }

    // A track whose one prop lies inside the road in view: the race goes on and the prop is
    // placed once while it stays in view.
    [Fact]
    public void OnePropInViewIsPlacedOnce()
    {
        if (Isolated.Elsewhere(this)) return;
        StartRace();
        RaceDataManager data = RRApplication.Instance.RaceDataManager;
        var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
        float start = (float)typeof(RaceDataManager).GetField("m_currentStartPercent", flags).GetValue(data);
        float end = (float)typeof(RaceDataManager).GetField("m_currentEndPercent", flags).GetValue(data);
        var prefab = new GameObject("one_prop");
        data.Data.PropData = new System.Collections.Generic.List<PropData> { new PropData { Prefab = prefab, SplinePercentage = Mathf.Repeat(start + (end - start + (end < start ? 1f : 0f)) * 0.9f, 1f) } };
        typeof(RaceDataManager).GetField("m_nextPropIndex", flags).SetValue(data, 0);
        Assert.True(System.Threading.Tasks.Task.Run(() => EngineHost.Run(1)).Wait(TimeSpan.FromSeconds(60)));
        int placed = 0;
        foreach (Transform prop in RRApplication.Instance.Track.transform) if (prop.name.StartsWith("one_prop")) placed++;
        Assert.Equal(1, placed);
    }

    // Collisions cost fuel; an empty tank takes the extra units (buff units first) before the car
    // runs out, with one low-fuel and one out-of-fuel warning; a pickup fills the tank again.
    [Fact]
    public void FuelTankUsesExtraUnitsBeforeRunningOut()
    {
        if (Isolated.Elsewhere(this)) return;
        var tank = new CarFuelTank(100f);
        tank.SetExtraFuel(1, 1);
        int low = 0, outOfFuel = 0;
        tank.OnFuelLow += () => low++;
        tank.OnOutOfFuel += () => outOfFuel++;

        tank.LoseCarCollisionFuel();
        Assert.Equal(9.8f, tank.FuelLevelNumber, 3);
        tank.EndlessLoseDistanceFuel(100f / EndlessConfig.MeterFuelLoss);
        Assert.Equal((0.8f, 1), (tank.FuelLevelNumber, tank.ExtraFuelLevelNumber));
        Assert.Equal(0, low);
        tank.EndlessLoseDistanceFuel(10f / EndlessConfig.MeterFuelLoss);
        Assert.Equal((0.8f, 0, 1), (tank.FuelLevelNumber, tank.ExtraFuelLevelNumber, low));
        tank.LosePropCollisionFuel();
        tank.LosePropCollisionFuel();
        tank.LoseCarCollisionFuel();
        Assert.Equal((0, 1), (tank.CurrentTotalFuelLevel, outOfFuel));

        tank.RegainFuel();
        Assert.Equal(10f, tank.FuelLevelNumber);
    }
}
