using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The garage and the car economy, through the Player's map scene as the player meets them.
public class GarageTests : IDisposable
{
    const string Garage = "Map/UICanvas/WorldMap/CarSelection";

    // Boots with a profile past the tutorials (the buy-car and upgrade steps too) and runs to the map.
    static void StartAtMap(string profile)
    {
        PlayerPrefs.SetInt("CacheVersionCode", 37);
        PlayerPrefs.SetString("user_profile", "{\"UserProfileVersion\":5,\"RevisionNumber\":1,\"CompleteTutorials\":[101,102,131,141,142]," + profile + "}");
        Program.StartServer();
        Scenes.RegisterAll();
        SceneManager.LoadSceneAsync(Program.FirstScene, LoadSceneMode.Single);
        EngineHost.Run(30);
        Assert.Equal("map", SceneManager.GetActiveScene().name);
    }

    public void Dispose()
    {
        GameServer.Stop();
        EngineHost.Reset();
    }

    static void Click(string path)
    {
        var go = GameObject.Find(path);
        if (go.GetComponent<Button>() is Button button) button.onClick.Invoke();
        else go.GetComponent<UnityEngine.EventSystems.EventTrigger>().OnPointerClick(null);
        EngineHost.Run(5);
    }

    static string Shown(string path) { return GameObject.Find(path).GetComponent<Text>().text; }

    [Fact]
    public void SecondCarIsBoughtWithCoinsAndTheNextOneRefusedWithTooFew()
    {
        StartAtMap("\"Coin\":350");
        Click("Map/UICanvas/WorldMap/Garage");
        Click(Garage + "/ArrowRight");
        Assert.Equal("Falcon", Shown(Garage + "/Title/Name"));
        Assert.Equal("300", Shown(Garage + "/Buy/imagePanel/image/text"));

        Click(Garage + "/Buy");
        Assert.True(CarConfigManager.Instance.HasCar(10020));
        Assert.Equal(50, CurrencyManager.Instance.GetCoin());
        Assert.Equal("50", Shown("Map/UICanvas/WorldMap/m_coinCount"));
        Assert.Equal("falcon", UserProfilePersistence.Instance.GetLastChosenCar());
        Assert.False(GameObject.Find(Garage + "/Buy") != null);

        Click(Garage + "/ArrowRight");
        Click(Garage + "/Buy");
        Assert.False(CarConfigManager.Instance.HasCar(10120));
        Assert.Equal(50, CurrencyManager.Instance.GetCoin());
    }

    [Fact]
    public void UpgradeRaisesTheLevelAndTheShownTopSpeed()
    {
        StartAtMap("\"Coin\":250");
        Click("Map/UICanvas/WorldMap/Garage");
        string speed = Garage + "/m_carStatsComponent/m_maxSpeedElement/m_txtInfo";
        Assert.Equal(" Lv1", Shown(Garage + "/Title/Level"));
        Assert.Equal("172 km/h", Shown(speed));

        Click(Garage + "/Upgrade/Button");
        Assert.Equal(2, CarUpgradeManager.Instance.GetPlayerCarLevel("legend"));
        Assert.Equal(150, CurrencyManager.Instance.GetCoin());
        Assert.Equal(" Lv2", Shown(Garage + "/Title/Level"));
        Assert.Equal("178 km/h", Shown(speed));
    }
}
