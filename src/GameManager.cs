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

    // Seconds of the countdown before the start.
    private const int COUNTDOWN_SECONDS = 3;

    /// <summary>   The countdown's number on screen (3, 2, 1), 0 once the race runs.   **/
    public int Countdown { get; private set; }

    public BaseCar GetCarAtPosition(int p_position)
    {
        return m_cars[p_position];
    }

    /// <summary>
    /// A car passed the one ahead of it: they trade places in the race order. The player hears of
    /// its new position and of each overtake, given or taken.
    /// </summary>
    public void SwitchCarPosition(BaseCar p_car, BaseCar p_other)
    {
        int carPosition = p_car.RacePosition;
        p_car.RacePosition = p_other.RacePosition;
        p_other.RacePosition = carPosition;
        m_cars[p_car.RacePosition] = p_car;
        m_cars[p_other.RacePosition] = p_other;
        p_car.OnPositionChange.SafeCall(p_car.RacePosition);
        p_other.OnPositionChange.SafeCall(p_other.RacePosition);
        onCarChangePosition.SafeCall(m_cars, p_car.RacePosition);
        if (p_car.IsPlayer)
            OnOvertake.SafeCall(p_other);
        else if (p_other.IsPlayer)
            OnOvertakeByOther.SafeCall(p_car);
        if (p_car.RacePosition == 0 && !p_car.IsPlayer)
            OnEnemyFirstPlace.SafeCall(p_car);
        if (p_car.IsPlayer || p_other.IsPlayer)
        {
            PlayerPosition = PlayerCar.RacePosition + 1;
            onPlayerChangePosition.SafeCall(PlayerPosition);
        }
    }

    /// <summary>   The grid row (from 1) of a grid position, two cars a row.   **/
    public int GetLine(int p_gridPosition)
    {
        return (p_gridPosition + 1) / 2;
    }

    /// <summary>   The lane of a grid position when p_carCount cars share the rows: odd positions left, even right.   **/
    public int GetLane(int p_gridPosition, int p_carCount)
    {
        return p_carCount <= 1 ? 1 : (p_gridPosition - 1) % 2 + 1;
    }

    /// <summary>
    /// The player's car of the scene gets the chosen car (StaticData.CarId) and takes the grid
    /// place behind the opponents.
    /// </summary>
    public void InitializePlayerCar()
    {
        RRApplication app = RRApplication.Instance;
        TotalLaps = app.RaceDataManager.Data.NumberOfLaps;
        PlayerCarTrackView view = FindObjectOfType<PlayerCarTrackView>();
        CurvePosition evaluator = view.GetComponent<CurvePosition>();
        CarModel model = app.Resources.CarModelList.GetNamedModel(StaticData.CarId);
        PlayerCar = new PlayerCar(evaluator);
        PlayerCar.SetBaseData(app.Resources.BasePlayerData);
        PlayerCar.View = view;
        PlayerCar.SetCarModel(model);
        PlayerCar.InitializeEngine();
        PlayerCar.InitializeModel(model.ModelPrefab);
        int gridPosition = app.EnemyCars.EnemyCarCount + 1;
        evaluator.Initialize(app.GridPositioner.GetSplinePercentageForPosition(gridPosition), app.Resources.MinimapPrefabs.EnemyPrefab);
        PlayerCar.ForceLateralOffset(app.GridPositioner.GetLateralOffsetForPosition(gridPosition));
        PlayerCar.InitHUDValues();
        PlayerCarCamera = view.GetComponentInChildren<Camera>();
    }

    /// <summary>
    /// Orders the cars by how far they have come (the player last on the grid), then counts down
    /// and starts the race.
    /// </summary>
    public void StartGame()
    {
        m_cars = new List<BaseCar>();
        if (RRApplication.Instance.EnemyCars.EnemyCars != null)
            m_cars.AddRange(RRApplication.Instance.EnemyCars.EnemyCars.ConvertAll(c => (BaseCar)c));
        m_cars.Add(PlayerCar);
        m_cars.Sort((a, b) => b.CurrentTravelled.CompareTo(a.CurrentTravelled));
        for (int i = 0; i < m_cars.Count; i++)
            m_cars[i].RacePosition = i;
        PlayerPosition = PlayerCar.RacePosition + 1;
        // An online race starts when the server says so (StartPVPGame).
        if (StaticData.RaceType != RaceType.PVP)
            StartCoroutine(CountdownCR());
    }

    private System.Collections.IEnumerator CountdownCR()
    {
        for (Countdown = COUNTDOWN_SECONDS; Countdown > 0; Countdown--)
        {
            yield return new WaitForSeconds(1f);
        }
        BeginRace();
    }

    /// <summary>   The online race starts at the server's signal, without a countdown of its own.   **/
    public void StartPVPGame()
    {
        if (!HasGameStarted)
            BeginRace();
    }

    private void BeginRace()
    {
        TimeManager.Reset();
        HasGameStarted = true;
        PlayerCar.IsActive = true;
        UserProfilePersistence.Instance.RegisterRaceStarted();
        onGameStart.SafeCall();
    }

    public void RegisterCollectedCoin()
    {
        NumberOfCoinsCollected++;
        if (StaticData.Race != null && NumberOfCoinsCollected == StaticData.Race.NumberOfCoins)
            OnAllCoinCollect.SafeCall();
    }

    public void RegisterCollectedGift()
    {
        PlayerCar.OnGiftCollect.SafeCall();
    }

    /// <summary>   The rewarded video doubles the race's coins, once: they are paid again.   **/
    public int AwardDoubleCoin()
    {
        if (HasClickDoubleCoin)
            return 0;
        HasClickDoubleCoin = true;
        int coin = CoinDiff + CoinAddtionDiff;
        CurrencyManager.Instance.AddCoin(coin);
        return coin;
    }

    /// <summary>
    /// The race ends when the player completes the last lap, or stands still with an empty tank.
    /// </summary>
    private void Update()
    {
        if (!HasGameStarted || HasGameFinished || PlayerCar == null)
            return;
        if (PlayerCar.Evaluator.CurrentLap >= TotalLaps)
            FinishGame();
        else if (PlayerCar.CarEngine.OutOfFuel && PlayerCar.CurrentSpeed <= 0f)
            FinishGame();
    }

    /// <summary>
    /// The player's place is kept and the car stops being driven; the results screen opens.
    /// </summary>
    private void FinishGame()
    {
        HasGameFinished = true;
        EndPlayerPosition = PlayerPosition;
        RemainingFuel = PlayerCar.FuelTank.CurrentTotalFuelLevel;
        PlayerCar.IsActive = false;
        UserProfilePersistence.Instance.RegisterRaceFinishedTime(PlayerCar.LapTimes.CurrentTime);
        UserProfilePersistence.Instance.SetHasFinishedFirstRace(true);
        RRApplication.Instance.UI.HUD.Hide();
        RRApplication.Instance.UI.ResultsRewards.Show();
    }

    /// <summary>
    /// Called by the results view once it is on screen.
    /// </summary>
    public void NotifyResultsShown()
    {
        HasResultShown = true;
        onResultsShown.SafeCall();
    }

    /// <summary>   The race is left unfinished for a new start: the player no longer drives it.   **/
    public void RetryGame()
    {
        LeaveRace();
    }

    /// <summary>   The player leaves the race for the map.   **/
    public void QuitGame()
    {
        LeaveRace();
    }

    private void LeaveRace()
    {
        IsQuiting = true;
        if (PlayerCar != null)
            PlayerCar.IsActive = false;
    }

    /// <summary>   Quitting an endless race ends it where the car is.   **/
    public void EndlessQuitGame()
    {
        if (!HasGameFinished)
            FinishGame();
    }

    /// <summary>   Giving up a rally race ends it in last place.   **/
    public void RallyQuitGame()
    {
        GiveUp();
    }

    /// <summary>   Admitting defeat in an arena or ladder race ends it in last place.   **/
    public void ArenaQuitGame()
    {
        GiveUp();
    }

    private void GiveUp()
    {
        if (HasGameFinished)
            return;
        PlayerPosition = m_cars.Count;
        FinishGame();
    }
}
