using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;
using com.branevia.retroracers.model.item.game.race;

[Collection("Player")]
public class RaceTests
{
    private readonly ITestOutputHelper m_output;

    public RaceTests(ITestOutputHelper p_output)
    {
        m_output = p_output;
    }

    // A career race as the Player runs it: from the map the start button of the race shop loads
    // san_francisco_01 (spending one strength); the race counts down, runs its laps and ends at the
    // finish line with the player's position known and the results screen open.
    [Fact]
    public void CareerRaceRunsFromTheMapToTheFinish()
    {
        EngineHost.Reset();
        EngineHost.PersistentDataPath = Path.Combine(Path.GetTempPath(), "race-test-" + Guid.NewGuid().ToString("N"));
        PlayerPrefs.SetInt("CacheVersionCode", 37);
        PlayerPrefs.SetString("user_profile", "{\"UserProfileVersion\":5,\"RevisionNumber\":1,\"CompleteTutorials\":[101,102,141,142],\"InputType\":2}");
        Program.StartServer();
        try
        {
            Scenes.RegisterAll();
            SceneManager.LoadSceneAsync(Program.FirstScene, LoadSceneMode.Single);
            EngineHost.Run(30);
            Assert.Equal("map", SceneManager.GetActiveScene().name);
            int strength = CurrencyManager.Instance.GetStrength().Strength;

            // The San Francisco cup tutorial is passed (the server may still hold an earlier profile).
            var tutorials = UserProfilePersistence.Instance.UserProfile.CompleteTutorials;
            if (!tutorials.Contains(HTutorialType.Tutorial_Cap_San_Francisco)) tutorials.Add(HTutorialType.Tutorial_Cap_San_Francisco);
            UserProfilePersistence.Instance.UserProfile.InputType = EInputType.AutoAccelerate1;
            StaticData.RaceType = RaceType.Normal;
            StaticData.Race = GameItemContainer.Instance.GetGameItem<Race>("san_francisco_01");
            StaticData.CarId = "legend";
            UserProfilePersistence.Instance.SetLastChosenCar("legend");
            RRMap.Instance.WorldMap.OnRaceClick();
            EngineHost.Run(10);
            Assert.Equal("san_francisco_01", SceneManager.GetActiveScene().name);
            Assert.Equal(strength - 1, CurrencyManager.Instance.GetStrength().Strength);
            GameManager game = RRApplication.Instance.Game;
            Assert.True(game.HasGameStarted);
            for (int i = 0; i < 40 && !game.HasGameFinished; i++)
            {
                EngineHost.Run(10);
                m_output.WriteLine("lap " + game.PlayerCar.Evaluator.CurrentLap + " travelled " + game.PlayerCar.CurrentTravelled + " speed " + game.PlayerCar.CurrentSpeedKPH + " fuel " + game.PlayerCar.FuelTank.FuelLevelNumber);
            }
            Assert.True(game.HasGameFinished);
            Assert.Equal(game.TotalLaps, game.PlayerCar.Evaluator.CurrentLap);
            Assert.InRange(game.EndPlayerPosition, 1, game.CarCount);
        }
        finally
        {
            GameServer.Stop();
            EngineHost.Reset();
        }
    }
}
