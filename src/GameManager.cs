using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Race flow of the race scene: start, positions, collected coins and gifts, results and quitting.
/// </summary>
public class GameManager : MonoBehaviour
{
    public Action onGameStart;
    public Action onResultsShown;
    public Action<int> onPlayerChangePosition;
    public Action<List<BaseCar>, int> onCarChangePosition;
    public Action<BaseCar> OnOvertake;
    public Action<BaseCar> OnOvertakeByOther;
    public Action<BaseCar> OnEnemyNitro;
    public Action<BaseCar> OnEnemyFirstPlace;
    public Action OnAllCoinCollect;

    // Cars in race order, first place at index 0.
    private List<BaseCar> m_cars = new List<BaseCar>();

    public PlayerCar PlayerCar { get; private set; }
    public Camera PlayerCarCamera { get; private set; }
    public int TotalLaps { get; private set; }
    public int CarCount { get { return m_cars.Count; } }

    public bool HasGameStarted { get; private set; }
    public bool HasGameFinished { get; private set; }
    public bool HasResultShown { get; private set; }
    public bool HasNewTimeRecord { get; private set; }
    public bool HasNewScoreRecord { get; private set; }
    public bool HasClickDoubleCoin { get; private set; }
    public bool IsQuiting { get; set; }
    public bool IsShowBonusCongratulation { get; set; }
    public bool HasRefeedFuelBuff { get; set; }
    public BuffConfig CurrentGameBuff { get; set; }
    public RandomGiftConfig GotGift { get; set; }

    public int PlayerPosition { get; private set; }
    public int EndPlayerPosition { get; private set; }
    public int NumberOfCoinsCollected { get; private set; }
    public int RemainingFuel { get; private set; }
    public int PrizeEarnedByPosition { get; private set; }
    public int PointsDiff { get; private set; }
    public int BuyFuelTimes { get; set; }
    public int ShowBuyFuelTimes { get; set; }
    public int BuyNitroTimes { get; set; }

    public string LastCarUnlockedId { get; private set; }
    public string ArenaPlayerCarId { get; private set; }
    public string ArenaEnemyCarId { get; private set; }
    public string LadderPlayerCarId { get; private set; }
    public string LadderEnemyCarId { get; private set; }

    // Race rewards: base values and the additions from level, buff and activity.
    public int CoinDiff { get; private set; }
    public int CoinAddtionDiff { get; private set; }
    public float CoinLevelAddtion { get; private set; }
    public int CoinLevelAddtionDiff { get; private set; }
    public float CoinBuffAddtion { get; private set; }
    public int CoinBuffAddtionDiff { get; private set; }
    public int CoinActivityAddtionDiff { get; private set; }
    public int ExpDiff { get; private set; }
    public int ExpAddtionDiff { get; private set; }
    public float ExpBuffAddtion { get; private set; }
    public int ExpBuffAddtionDiff { get; private set; }
    public int ExpActivityAddtionDiff { get; private set; }
    public int BeforLevel { get; private set; }
    public int AfterLevel { get; private set; }

    public BaseCar GetCarAtPosition(int p_position)
    {
        return m_cars[p_position];
    }

    public void SwitchCarPosition(BaseCar p_car, BaseCar p_other)
    {
        throw new NotImplementedException();
    }

    public int GetLine(int p_gridPosition)
    {
        throw new NotImplementedException();
    }

    public int GetLane(int p_gridPosition, int p_carCount)
    {
        throw new NotImplementedException();
    }

    public void InitializePlayerCar()
    {
        throw new NotImplementedException();
    }

    public void StartGame()
    {
        throw new NotImplementedException();
    }

    public void StartPVPGame()
    {
        throw new NotImplementedException();
    }

    public void RegisterCollectedCoin()
    {
        throw new NotImplementedException();
    }

    public void RegisterCollectedGift()
    {
        throw new NotImplementedException();
    }

    public int AwardDoubleCoin()
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Called by the results view once it is on screen.
    /// </summary>
    public void NotifyResultsShown()
    {
        HasResultShown = true;
        onResultsShown.SafeCall();
    }

    public void RetryGame()
    {
        throw new NotImplementedException();
    }

    public void QuitGame()
    {
        throw new NotImplementedException();
    }

    public void EndlessQuitGame()
    {
        throw new NotImplementedException();
    }

    public void RallyQuitGame()
    {
        throw new NotImplementedException();
    }

    public void ArenaQuitGame()
    {
        throw new NotImplementedException();
    }
}
