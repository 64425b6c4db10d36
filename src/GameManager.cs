using System;
using System.Collections.Generic;
using UnityEngine;
using com.branevia.platform;
using com.branevia.retroracers.model.item.game.race;
using com.branevia.retroracers.model.item.player.race;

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
    // The race was given up (GiveUp): its laps are no race time.
    private bool m_hasGivenUp;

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
    /// The player's car of the scene gets the chosen car (StaticData.CarId), the trial car or the buff's
    /// car, with the upgrades of its level, and takes the grid place behind the opponents.
    /// </summary>
    public void InitializePlayerCar()
    {
        RRApplication app = RRApplication.Instance;
        TotalLaps = app.RaceDataManager.Data.NumberOfLaps;
        PlayerCarTrackView view = FindObjectOfType<PlayerCarTrackView>();
        CurvePosition evaluator = view.GetComponent<CurvePosition>();
        // A trial car, else a car buff's car, drives at its top level; else the chosen car at the player's level.
        string carId = StaticData.CarId;
        int level = CarUpgradeManager.Instance.GetPlayerCarLevel(carId);
        if (StaticData.IsTrialCar || (CurrentGameBuff != null && CurrentGameBuff.Type == BuffType.Car))
        {
            carId = CarConfigManager.Instance.GetStrId(StaticData.IsTrialCar ? StaticData.TrialCarID : (int)CurrentGameBuff.Value);
            level = CarUpgradeManager.Instance.GetUpgradeConfig(carId, 1).MaxLevel;
        }
        CarModel model = app.Resources.CarModelList.GetNamedModel(carId);
        PlayerCar = new PlayerCar(evaluator);
        PlayerCar.SetBaseData(app.Resources.BasePlayerData);
        PlayerCar.View = view;
        PlayerCar.SetCarLevel(level);
        PlayerCar.PropertyManager.SetUpgradeValues(CarUpgradeManager.Instance.GetCarUpgradeProperty(carId, level));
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
        // An online race counts down once the PK server has every member loaded (StartPVPGame).
        if (StaticData.RaceType == RaceType.PVP)
            HNetGameManager.Instance.ReqStartGame();
        else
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

    private void BeginRace()
    {
        TimeManager.Reset();
        HasGameStarted = true;
        PlayerCar.IsActive = true;
        UserProfilePersistence.Instance.RegisterRaceStarted();
        onGameStart.SafeCall();
    }

    /// <summary>   An online race counts down once the PK server has every member loaded.   **/
    public void StartPVPGame()
    {
        StartCoroutine(CountdownCR());
    }

    public void RegisterCollectedCoin()
    {
        NumberOfCoinsCollected++;
        if (StaticData.Race != null && NumberOfCoinsCollected == StaticData.Race.NumberOfCoins)
            OnAllCoinCollect.SafeCall();
    }

    /// <summary>   The timed gift picked up on the track: kept for the results (GotGift), and its CD restarts.   **/
    public void RegisterCollectedGift()
    {
        GotGift = RandomGiftManager.Instance.GetCurrentGift();
        if (GotGift != null)
        {
            RandomGiftManager.Instance.CollectRandomGift(GotGift.Id);
        }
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
    /// The race ends when the player completes the last lap (the endless race has no last lap), or
    /// stands still with an empty tank (a career race then ends unfinished).
    /// </summary>
    private void Update()
    {
        if (!HasGameStarted || HasGameFinished || PlayerCar == null)
            return;
        if (StaticData.RaceType != RaceType.Endless && PlayerCar.Evaluator.CurrentLap >= TotalLaps)
            FinishGame();
        else if (PlayerCar.CarEngine.OutOfFuel && PlayerCar.CurrentSpeed <= 0f && StaticData.RaceType == RaceType.Normal)
            EndOutOfFuel();
        else if (PlayerCar.CarEngine.OutOfFuel && PlayerCar.CurrentSpeed <= 0f)
            FinishGame();
    }

    /// <summary>
    /// A career race that ends on an empty tank is not finished: no place prize, record or rank; the
    /// HUD offers its retry.
    /// </summary>
    private void EndOutOfFuel()
    {
        HasGameFinished = true;
        PlayerCar.IsActive = false;
        RRApplication.Instance.UI.HUD.ShowRaceOver();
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
        if (StaticData.RaceType == RaceType.Normal)
            GiveRaceRewards();
        RRApplication.Instance.UI.HUD.Hide();
        if (StaticData.RaceType == RaceType.Endless)
        {
            FinishEndless();
            return;
        }
        // An online race's results come with the PK server's GameResult (PKNetResultHelper).
        if (StaticData.RaceType == RaceType.PVP)
        {
            HNetGameManager.Instance.ReqCompleteGame(PlayerCar.CarEngine.OutOfFuel ? PKCompleteReason.OutOfFuel : PKCompleteReason.Finish);
            return;
        }
        int timeMs = (int)(PlayerCar.LapTimes.TotalTime * 1000f);
        if (StaticData.RaceType == RaceType.Arena)
            EndArena(timeMs);
        else if (StaticData.RaceType == RaceType.Ladder)
            EndLadder(timeMs);
        else
        {
            if (StaticData.RaceType == RaceType.Rally)
                EndRally(timeMs);
            RRApplication.Instance.UI.ResultsRewards.Show();
        }
    }

    /// <summary>
    /// The endless run's score becomes the profile's best score when it beats it, the run pays its
    /// coins and exp (ComputeRaceRewards) and the boxes picked up give their awards, and the profile is
    /// saved; the result view reports the best score to the server.
    /// </summary>
    private void FinishEndless()
    {
        ComputeRaceRewards();
        FreeGiftResource awards = CommonAwardManager.Instance.CombineFreeGiftResource(EndlessProcess.instance.DropedBoxAwards);
        awards.coin += CoinDiff + CoinAddtionDiff;
        awards.exp += ExpDiff + ExpAddtionDiff;
        ItemManager.Instance.AddItems(awards, DlogMoneyFlowReason.InGame, DlogItemFlowReason.None, false);
        UserProfile profile = UserProfilePersistence.Instance.UserProfile;
        HasNewScoreRecord = EndlessProcess.instance.Score > profile.EndlessBestScore;
        if (HasNewScoreRecord)
            profile.EndlessBestScore = EndlessProcess.instance.Score;
        UserProfilePersistence.Instance.CommitProfile();
        HUIManager.Instance.ShowEndlessResultView(HasNewScoreRecord);
    }

    /// <summary>
    /// The arena round: the entry fee is paid unless the stage's free entry has come back (which restarts its
    /// cooldown), the winner of the duel takes the stage's prize, and the time is committed to the week rank (a given-up
    /// duel's none). A lost duel shows the loss (time or empty tank) before its result.
    /// </summary>
    private void EndArena(int p_timeMs)
    {
        RallyConfig config = ArenaManager.Instance.GetConfig(StaticData.RallyId);
        bool isFree = ArenaManager.Instance.GetFreeTimeSeconds(config.RallyId) <= 0;
        ArenaPlayerCarId = StaticData.CarId;
        ArenaEnemyCarId = ArenaManager.Instance.CurrentAiCarId;
        bool win = EndPlayerPosition == 1;
        CurrencyManager.Instance.AddCoin((win ? config.MaxCoins : 0) - (isFree ? 0 : config.EntryCoins), false);
        CurrencyManager.Instance.AddDiamond((win ? config.MaxDiamonds : 0) - (isFree ? 0 : config.EntryDiamonds), false);
        ArenaManager.Instance.SaveArenaInfo(config.RallyId, isFree);
        if (win)
            ArenaManager.Instance.SaveArenaWin(config.RallyId);
        if (!m_hasGivenUp)
            ArenaManager.Instance.SendEndArena(p_timeMs);
        if (win)
            HUIManager.Instance.ShowPanel<ArenaResultView>("ArenaResultPanel").Init(true);
        else
            HUIManager.Instance.ShowPanel<ArenaLoseView>("ArenaLosePanel").Init(PlayerCar.CarEngine.OutOfFuel);
    }

    /// <summary>
    /// The ladder duel: its loss was taken when the match started, so only a win is sent, and the result
    /// shows once the server has answered; a loss shows as in the arena.
    /// </summary>
    private void EndLadder(int p_timeMs)
    {
        LadderPlayerCarId = StaticData.CarId;
        LadderEnemyCarId = LadderManager.Instance.CurrentAiCarId;
        if (EndPlayerPosition != 1)
        {
            HUIManager.Instance.ShowPanel<ArenaLoseView>("ArenaLosePanel").Init(PlayerCar.CarEngine.OutOfFuel);
            return;
        }
        LadderManager.Instance.SendEndGame(p_timeMs, (success, code) => HUIManager.Instance.ShowPanel<LadderResultView>("LadderResultPanel").Init(success));
    }

    /// <summary>
    /// The rally race: every car's place (the rivals are the rally's players) scores in the rally's local
    /// standings, and the player's result is committed with the race's coins and exp (ComputeRaceRewards),
    /// which the rally's award pays.
    /// </summary>
    private void EndRally(int p_timeMs)
    {
        ComputeRaceRewards();
        List<PlayerBaceInfo> players = RallyManager.Instance.RallyPlayers[StaticData.RallyId];
        List<RallyPlayerInfo> results = new List<RallyPlayerInfo>();
        // The cars in race order, the player at the place the race ended with (the last when given up).
        List<BaseCar> cars = new List<BaseCar>(m_cars);
        cars.Remove(PlayerCar);
        cars.Insert(EndPlayerPosition - 1, PlayerCar);
        for (int i = 0; i < cars.Count; i++)
        {
            BaseCar car = cars[i];
            PlayerBaceInfo info = players.Find(p => p.userId == car.UserID);
            if (info != null)
                results.Add(new RallyPlayerInfo(info, i + 1, car.LapTimes.TotalTime, RallyManager.Instance.GetRallyScore(i + 1), car == PlayerCar ? StaticData.CarId : string.Empty));
        }
        results.Sort((a, b) => a.Positon.CompareTo(b.Positon));
        RallyManager.Instance.CurrentRallyRaceResult = results;
        RallyManager.Instance.SaveRallyResultToUserProfile(StaticData.RallyId, StaticData.RallyRaceId, results);
        RallyRaceInfo mine = new RallyRaceInfo { raceId = StaticData.RallyRaceId, carId = CarConfigManager.Instance.GetIntId(StaticData.CarId), position = EndPlayerPosition, time = p_timeMs, score = RallyManager.Instance.GetRallyScore(EndPlayerPosition),
            exp = ExpDiff, gameCoin = CoinDiff, coinLevel = CoinLevelAddtion, coinWish = CoinBuffAddtion, expWish = ExpBuffAddtion,
            fuelCoin = RemainingFuel, tokenCoin = NumberOfCoinsCollected, positionCoin = PrizeEarnedByPosition };
        RallyManager.Instance.SendEndRally(mine, null);
    }

    /// <summary>
    /// A normal race's rewards (ComputeRaceRewards) and record. The race keeps its best result, the
    /// next races and cities unlock, a finished cup queues its congratulations.
    /// </summary>
    private void GiveRaceRewards()
    {
        Race race = StaticData.Race;
        int score = ComputeRaceRewards();
        BeforLevel = ExpManager.Instance.GetPlayerLevel();
        ItemManager.Instance.AddItems(new FreeGiftResource { coin = CoinDiff + CoinAddtionDiff, exp = ExpDiff + ExpAddtionDiff }, DlogMoneyFlowReason.InGame, DlogItemFlowReason.None, false);
        AfterLevel = ExpManager.Instance.GetPlayerLevel();

        int tokensBefore = PlayerItemValidator.GetUpdatedNumberOfTokens();
        PlayerRace playerRace = PlayerItemContainer.Instance.GetPlayerItemByTypeId<PlayerRace>(race.ItemId);
        if (playerRace == null)
        {
            playerRace = new PlayerRace(race);
            UserProfilePersistence.Instance.AddPlayerRaceToUserProfile(playerRace, false);
        }
        double time = PlayerCar.LapTimes.TotalTime;
        HasNewTimeRecord = playerRace.BestTime <= 0 || time < playerRace.BestTime;
        HasNewScoreRecord = score > playerRace.Score;
        playerRace.MinCollisionCount = playerRace.isPlayed ? Mathf.Min(playerRace.MinCollisionCount, PlayerCar.CarCollisionCount) : PlayerCar.CarCollisionCount;
        playerRace.isPlayed = true;
        if (playerRace.BestPosition == 0 || EndPlayerPosition < playerRace.BestPosition)
            playerRace.BestPosition = EndPlayerPosition;
        if (HasNewTimeRecord)
            playerRace.BestTime = time;
        playerRace.Score = Mathf.Max(playerRace.Score, score);
        playerRace.TokensCollected = Mathf.Max(playerRace.TokensCollected, PrizeEarnedByPosition);
        playerRace.CoinsCollected = Mathf.Max(playerRace.CoinsCollected, NumberOfCoinsCollected);
        playerRace.FuelRemaining = Mathf.Max(playerRace.FuelRemaining, RemainingFuel);
        PlayerItemContainer.Instance.UpdateContainer();
        PlayerItemValidator.ValidateProScore(race, EndPlayerPosition, PrizeEarnedByPosition, NumberOfCoinsCollected);
        PlayerItemValidator.Validate();
        PointsDiff = PlayerItemValidator.GetUpdatedNumberOfTokens() - tokensBefore;

        UserProfilePersistence.Instance.UpdateCongratulations(race.CupId);
        // After the congratulations, which tell a first bonus finish by its car not owned yet.
        var city = GameItemContainer.Instance.GetGameItem<com.branevia.retroracers.model.item.game.city.City>(race.CityId);
        if (city != null && city.IsBonus)
            RaceManager.instance.GiveBonus(city, EndPlayerPosition);
        TaskManager.instance.SubmitTask(TaskSubType.PassRace, race.ItemId, EndPlayerPosition.ToString(), 1, false);
        TaskManager.instance.SubmitTask(TaskSubType.FinishRace, race.ItemId, string.Empty, 1, false);
        UserProfilePersistence.Instance.CommitProfile(false);
    }

    /// <summary>
    /// A race's coins and exp (normal, endless and rally races alike). The race's score is its place
    /// prize (the token prize, less a fifth of it a place behind the first), the coins picked up and
    /// the fuel left; it makes as many coins (CurrencyManager.SCORECHANGECOIN each) and as much exp,
    /// plus the level's coin addition and the race buff's, each rounded up (as RallyManager pays a rally race's).
    /// </summary>
    private int ComputeRaceRewards()
    {
        Race race = StaticData.Race;
        PrizeEarnedByPosition = PlayerItemValidator.GetTokensCollected(race.ItemId, EndPlayerPosition);
        int score = PrizeEarnedByPosition + NumberOfCoinsCollected + RemainingFuel;
        CoinDiff = (int)(score * CurrencyManager.SCORECHANGECOIN);
        ExpDiff = score;
        CoinLevelAddtion = ExpManager.Instance.GetCoinAddtion();
        CoinLevelAddtionDiff = Mathf.CeilToInt(CoinDiff * CoinLevelAddtion);
        CoinBuffAddtion = CurrentGameBuff != null && CurrentGameBuff.Type == BuffType.Coin ? CurrentGameBuff.Value : 0f;
        CoinBuffAddtionDiff = Mathf.CeilToInt(CoinDiff * CoinBuffAddtion);
        CoinAddtionDiff = CoinLevelAddtionDiff + CoinBuffAddtionDiff;
        ExpBuffAddtion = CurrentGameBuff != null && CurrentGameBuff.Type == BuffType.Exp ? CurrentGameBuff.Value : 0f;
        ExpBuffAddtionDiff = Mathf.CeilToInt(ExpDiff * ExpBuffAddtion);
        ExpAddtionDiff = ExpBuffAddtionDiff;
        return score;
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
        m_hasGivenUp = true;
        FinishGame();
    }
}
