/*
 * Spawns, places and drives the AI opponents on the spline track, then keeps each one pointed at a
 * car ahead of it. Start allocates the shared maps and lists and hooks Activate to game start.
 * InitSplineCars, when it runs, must come before Initialize, because Initialize places exactly the
 * controllers left in m_enemyCars. For each controller, Initialize picks a speed, builds the car,
 * driver, track view and model, and records the car in the maps. Update then ticks every car while
 * m_active is set, and on a timer re-sorts enemies plus the player by spline percent to assign
 * each enemy a CarInFront. GetCarsInSight tracks which controllers are within view distance and
 * sends Appeared/Vanished to their track views.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EnemyCarManager : MonoBehaviour
{
  /// <summary>
  /// Serialized controllers. CreateSplineCars replaces them with prefab instances unless
  /// preexisting cars are forced or there are no enemy infos.
  /// </summary>
  [SerializeField]
  private List<EnemyCarSplineController> m_enemyCars;

  /// <summary>
  /// Seconds between CalculateClosestCars runs. A negative value disables it (see Start); zero
  /// makes it run every active frame, since the timer is reset to zero.
  /// </summary>
  [SerializeField]
  private float m_nextCarCalcInterval = 0.5f;

  /// <summary>
  /// Template cloned per enemy by BuildCarData. When null, CreateCar builds cars without any
  /// CarData.
  /// </summary>
  [SerializeField]
  private CarData m_enemyData;

  /// <summary>
  /// Template driver data, always cloned per car so the asset itself is never edited.
  /// </summary>
  [SerializeField]
  private EnemyDriverData m_driverData;

  [SerializeField]
  private GameObject m_defaultEnemySplineCar;

  [SerializeField]
  private bool m_forcePreexistingEnemyCars;

  [EnumFlags(EnumFlagAttributeOption.Vertical), Space(10)]
  public EnemyDebugInfo.DebugAttribute DebugAttributes = (EnemyDebugInfo.DebugAttribute.CurrentSpeed | EnemyDebugInfo.DebugAttribute.MaxSpeed | EnemyDebugInfo.DebugAttribute.HoverFactor | EnemyDebugInfo.DebugAttribute.DriverState);

  /// <summary>
  /// Set by CreateSplineCars when it keeps the scene's own controllers instead of spawning new
  /// ones.
  /// </summary>
  private bool m_isUsingPreexistingCars;

  /// <summary>
  /// Gates Update. Initialize sets it for every race type except Endless, which waits for
  /// ActiveEnemyCars.
  /// </summary>
  private bool m_active;

  /// <summary>
  /// Last in-sight result per controller, starting false, so a change can be detected and reported
  /// only once per transition.
  /// </summary>
  private Dictionary<EnemyCarSplineController, bool> m_visibilityMap;

  /// <summary>
  /// Routes visibility and position updates from a spline controller to its EnemyCarTrackView.
  /// </summary>
  private Dictionary<EnemyCarSplineController, EnemyCarTrackView> m_controllerMap;

  private List<EnemyCar> m_cars;

  /// <summary>
  /// Every enemy plus the player car, kept in ascending order of spline percent for the CarInFront
  /// search.
  /// </summary>
  private List<BaseCar> m_orderedCars;

  private bool m_calculateNextCar;

  private float m_nextCarCalcTimer;

  /// <summary>
  /// The same list instance is returned by GetCarsInSight, so callers see it change on later
  /// refreshes.
  /// </summary>
  private List<EnemyCarSplineController> m_carsInSight;

  public EnemyDriverData DriverData => m_driverData;

  public CarData DefaultData => m_enemyData;

  public int EnemyCarCount => m_enemyCars.Count;

  public List<EnemyCar> EnemyCars => m_cars;

  public bool IsUsingPreexistingCars => m_isUsingPreexistingCars;

  public Dictionary<EnemyCarSplineController, bool> VisibilityMap => m_visibilityMap;

  public GameObject SplineCarPrefab => m_defaultEnemySplineCar;

  private void Start()
  {
    // Capacity comes from the serialized count; InitSplineCars may later change how many
    // controllers there are.
    m_carsInSight = new List<EnemyCarSplineController>(m_enemyCars.Count);
    m_visibilityMap = new Dictionary<EnemyCarSplineController, bool>();
    m_controllerMap = new Dictionary<EnemyCarSplineController, EnemyCarTrackView>();
    m_cars = new List<EnemyCar>();
    m_orderedCars = new List<BaseCar>();
    // Activate removes this subscription itself, so the cars are switched on only once.
    RRApplication.Instance.Game.onGameStart += Activate;
    m_calculateNextCar = (m_nextCarCalcInterval >= 0f);
    m_nextCarCalcTimer = m_nextCarCalcInterval;
  }

  /// <summary>
  /// With enemy cars disabled or credits loading, this activates with empty lists, so Update and
  /// the closest-car search do nothing.
  /// </summary>
  public void Initialize()
  {
    if (RRApplication.Instance.Configuration.NoEnemyCars || StaticData.IsLoadingCredits)
    {
      m_active = true;
      return;
    }
    List<SplineEnemyInfo> enemyInfos = RRApplication.Instance.RaceDataManager.Data.EnemyInfos;
    // A speed is picked once per info so sorting and BuildCarData use the same value. For example,
    // Speed 100 and Speed2 120 give a random float in [100,120]; if Speed2 is not greater, Speed
    // is used as is. Dictionary.Add throws if the same info object appears twice.
    Dictionary<SplineEnemyInfo, float> infoSpeeds = new Dictionary<SplineEnemyInfo, float>();
    for (int i = 0; i < enemyInfos.Count; i++)
    {
      if (enemyInfos[i].Speed2 > enemyInfos[i].Speed)
      {
        infoSpeeds.Add(enemyInfos[i], UnityEngine.Random.Range(enemyInfos[i].Speed, enemyInfos[i].Speed2));
      }
      else
      {
        infoSpeeds.Add(enemyInfos[i], enemyInfos[i].Speed);
      }
    }
    // Sorts the infos in descending order of expected progress, so info j ends up on car j and
    // grid position j+1.
    if (StaticData.RaceType == RaceType.Rally)
    {
      SortEnemyListRally(enemyInfos, infoSpeeds);
    }
    else
    {
      SortEnemyList(enemyInfos, infoSpeeds);
    }
    // Rally only: indices from four RallyManager ranges (0-3, 3-6, 6-10, 10-19) are concatenated.
    // list[j] then chooses which rally player's user id car j gets.
    List<int> list = new List<int>();
    if (StaticData.RaceType == RaceType.Rally)
    {
      List<int> collection = RallyManager.Instance.GetRandomList(0, 3);
      List<int> collection2 = RallyManager.Instance.GetRandomList(3, 6);
      List<int> collection3 = RallyManager.Instance.GetRandomList(6, 10);
      List<int> collection4 = RallyManager.Instance.GetRandomList(10, 19);
      list.AddRange(collection);
      list.AddRange(collection2);
      list.AddRange(collection3);
      list.AddRange(collection4);
    }
    // Fetched once and reused by every car's rally model choice below.
    List<string> garageCarStrIds = CarConfigManager.Instance.GetGarageCarStrIds();
    for (int j = 0; j < m_enemyCars.Count; j++)
    {
      EnemyCarSplineController enemyCarSplineController = m_enemyCars[j];
      CurvePosition component = enemyCarSplineController.GetComponent<CurvePosition>();
      // Arena and Ladder map the car to a grid line via Game.GetLine. Endless offsets the grid
      // slot by a fraction of the curve length: 30 units for the first 20 cars and -5 after them.
      // For example, a length of 3000 gives 0.01 and about -0.00167.
      if (StaticData.RaceType == RaceType.Arena || StaticData.RaceType == RaceType.Ladder)
      {
        int line = RRApplication.Instance.Game.GetLine(j + 1);
        component.Initialize(RRApplication.Instance.GridPositioner.GetSplinePercentageForPosition(line), RRApplication.Instance.Resources.MinimapPrefabs.EnemyPrefab);
      }
      else if (StaticData.RaceType == RaceType.Endless)
      {
        if (j < 20)
        {
          component.Initialize(RRApplication.Instance.GridPositioner.GetSplinePercentageForPosition(j + 1, 30f / RRApplication.Instance.Spline.LastBakedCurve.CalculateLinearLength()), RRApplication.Instance.Resources.MinimapPrefabs.EnemyPrefab);
        }
        else
        {
          component.Initialize(RRApplication.Instance.GridPositioner.GetSplinePercentageForPosition(j + 1, -5f / RRApplication.Instance.Spline.LastBakedCurve.CalculateLinearLength()), RRApplication.Instance.Resources.MinimapPrefabs.EnemyPrefab);
        }
      }
      else
      {
        component.Initialize(RRApplication.Instance.GridPositioner.GetSplinePercentageForPosition(j + 1), RRApplication.Instance.Resources.MinimapPrefabs.EnemyPrefab);
      }
      // Uses enemyInfos[j] after the sort, so speed order and grid order line up.
      EnemyCar enemyCar = CreateCar(component, enemyInfos, infoSpeeds, j);
      if (StaticData.RaceType == RaceType.Rally)
      {
        if (RallyManager.Instance.RallyPlayers != null && RallyManager.Instance.RallyPlayers.ContainsKey(StaticData.RallyId))
        {
          int count = RallyManager.Instance.RallyPlayers[StaticData.RallyId].Count;
          // A user id is only assigned when the rally has exactly 20 players; otherwise UserID is
          // left as CreateCar made it.
          if (j < count && 20 == count)
          {
            int index = list[j];
            enemyCar.UserID = RallyManager.Instance.RallyPlayers[StaticData.RallyId][index].userId;
          }
        }
        // Runs on every rally iteration, setting the player's id from the account.
        RRApplication.Instance.Game.PlayerCar.UserID = HAccountManager.Instance.UserId;
      }
      enemyCar.SplineController = enemyCarSplineController;
      enemyCar.DriverData = CreateDriver(enemyInfos, j);
      enemyCar.View = CreateCarForTrack(j);
      // Called after car data, driver data and view are all assigned to the car.
      enemyCar.InitializeEngine();
      GameObject gameObject;
      if (StaticData.RaceType == RaceType.Rally)
      {
        CarModelDataList carModelList = RRApplication.Instance.Resources.CarModelList;
        List<CarModel> list2 = new List<CarModel>();
        // Leaves out garage cars this AI user has already used. If that leaves none, it falls back
        // to the whole garage list, then keeps only models whose ItemId is in the result.
        List<string> aiUsedCarIds = RallyManager.Instance.GetAiUsedCarIds(StaticData.RallyId, enemyCar.UserID);
        List<string> list3 = new List<string>();
        for (int k = 0; k < garageCarStrIds.Count; k++)
        {
          if (!aiUsedCarIds.Contains(garageCarStrIds[k]))
          {
            list3.Add(garageCarStrIds[k]);
          }
        }
        if (list3.Count == 0)
        {
          list3 = garageCarStrIds;
        }
        for (int l = 0; l < carModelList.CarModels.Count; l++)
        {
          if (list3.Contains(carModelList.CarModels[l].ItemId))
          {
            list2.Add(carModelList.CarModels[l]);
          }
        }
        // The integer Random.Range upper bound is exclusive, so any index in list2 can be chosen.
        int index2 = UnityEngine.Random.Range(0, list2.Count);
        gameObject = list2[index2].ModelPrefab;
      }
      else if (StaticData.RaceType == RaceType.Arena)
      {
        CarModelDataList carModelList2 = RRApplication.Instance.Resources.CarModelList;
        // Uses the arena's current AI car, falling back to the player's own StaticData.CarId
        // model.
        CarModel carModel = carModelList2.CarModels.Find((CarModel m) => m.ItemId == ArenaManager.Instance.CurrentAiCarId);
        if (carModel == null)
        {
          carModel = carModelList2.CarModels.Find((CarModel m) => m.ItemId == StaticData.CarId);
        }
        gameObject = carModel.ModelPrefab;
      }
      else if (StaticData.RaceType == RaceType.Ladder)
      {
        CarModelDataList carModelList3 = RRApplication.Instance.Resources.CarModelList;
        // Same lookup as Arena, but keyed by the ladder's current AI car.
        CarModel carModel2 = carModelList3.CarModels.Find((CarModel m) => m.ItemId == LadderManager.Instance.CurrentAiCarId);
        if (carModel2 == null)
        {
          carModel2 = carModelList3.CarModels.Find((CarModel m) => m.ItemId == StaticData.CarId);
        }
        gameObject = carModel2.ModelPrefab;
      }
      else if (enemyInfos != null && enemyInfos.Count > 0 && j < enemyInfos.Count)
      {
        SplineEnemyInfo splineEnemyInfo = enemyInfos[j];
        if (splineEnemyInfo.CustomModel != null)
        {
          gameObject = splineEnemyInfo.CustomModel;
        }
        else if (splineEnemyInfo.CustomModelRange != null && splineEnemyInfo.CustomModelRange.Length > 0)
        {
          string text = null;
          // Weighted pick, used only if there is at least one weight per model name. With weights
          // {1,3} the total is 4 and the roll is 0..3. Roll 0 goes below zero on the first entry;
          // rolls 1-3 go below zero on the second, giving a 1/4 and 3/4 split.
          if (splineEnemyInfo.CustomModelRangeWeight != null && splineEnemyInfo.CustomModelRangeWeight.Length >= splineEnemyInfo.CustomModelRange.Length)
          {
            int totalWeight = 0;
            for (int m = 0; m < splineEnemyInfo.CustomModelRange.Length; m++)
            {
              totalWeight += splineEnemyInfo.CustomModelRangeWeight[m];
            }
            int roll = UnityEngine.Random.Range(0, totalWeight);
            for (int n = 0; n < splineEnemyInfo.CustomModelRange.Length; n++)
            {
              roll -= splineEnemyInfo.CustomModelRangeWeight[n];
              if (roll < 0)
              {
                text = splineEnemyInfo.CustomModelRange[n];
                break;
              }
            }
          }
          // Uniform fallback when weights are missing or too short, or when none was picked, as
          // when all weights are zero: the roll is 0 and never drops below zero.
          if (string.IsNullOrEmpty(text))
          {
            text = splineEnemyInfo.CustomModelRange[UnityEngine.Random.Range(0, splineEnemyInfo.CustomModelRange.Length)];
          }
          CarModelDataList carModelList4 = RRApplication.Instance.Resources.CarModelList;
          CarModel namedModel = carModelList4.GetNamedModel(text);
          gameObject = namedModel.ModelPrefab;
        }
        else
        {
          gameObject = RRApplication.Instance.CarModelManager.GetRandomModel().ModelPrefab;
        }
      }
      else
      {
        gameObject = RRApplication.Instance.CarModelManager.GetRandomModel().ModelPrefab;
      }
      enemyCar.InitializeModel(gameObject);
      enemyCar.EnemyView.CreateDriver(enemyCar);
      // Appends the 1-based index, so views are told apart as e.g. name1, name2.
      enemyCar.View.CarTransform.name = enemyCar.View.CarTransform.name + (j + 1);
      enemyCar.DebugId = j;
      if (StaticData.RaceType == RaceType.Arena || StaticData.RaceType == RaceType.Ladder)
      {
        // Arena and Ladder take the lane from Game.GetLane, using a count that includes the
        // player; other modes use the grid slot j+1 directly.
        int lane = RRApplication.Instance.Game.GetLane(j + 1, m_enemyCars.Count + 1);
        enemyCar.ForceLateralOffset(RRApplication.Instance.GridPositioner.GetLateralOffsetForPosition(lane));
      }
      else
      {
        enemyCar.ForceLateralOffset(RRApplication.Instance.GridPositioner.GetLateralOffsetForPosition(j + 1));
      }
      // Dictionary.Add throws if a controller appears twice in m_enemyCars.
      m_visibilityMap.Add(enemyCarSplineController, false);
      m_controllerMap.Add(enemyCarSplineController, enemyCar.EnemyView);
      m_cars.Add(enemyCar);
      m_orderedCars.Add(enemyCar);
    }
    // The player joins after all enemies so the sort spans the whole field.
    m_orderedCars.Add(RRApplication.Instance.Game.PlayerCar);
    SortCarsBySplinePosition(m_orderedCars);
    // Endless cars stay inactive until ActiveEnemyCars is called.
    if (StaticData.RaceType != RaceType.Endless)
    {
      m_active = true;
    }
  }

  public void ActiveEnemyCars()
  {
    m_active = true;
  }

  /// <summary>
  /// Replaces the serialized list with every EnemyCarSplineController found in the scene before
  /// deciding whether to respawn them.
  /// </summary>
  public void InitSplineCars()
  {
    if (!RRApplication.Instance.Configuration.NoEnemyCars && !StaticData.IsLoadingCredits)
    {
      List<SplineEnemyInfo> enemyInfos = RRApplication.Instance.RaceDataManager.Data.EnemyInfos;
      m_enemyCars = new List<EnemyCarSplineController>(UnityEngine.Object.FindObjectsOfType<EnemyCarSplineController>());
      CreateSplineCars(enemyInfos);
    }
  }

  /// <summary>
  /// Either keeps the current controllers and flags that, or destroys them all and instantiates one
  /// prefab per info, named with a 1-based suffix.
  /// </summary>
  private void CreateSplineCars(List<SplineEnemyInfo> p_infos)
  {
    if (m_forcePreexistingEnemyCars || p_infos == null || p_infos.Count == 0)
    {
      m_isUsingPreexistingCars = true;
      return;
    }
    for (int i = 0; i < m_enemyCars.Count; i++)
    {
      UnityEngine.Object.Destroy(m_enemyCars[i].gameObject);
    }
    m_enemyCars.Clear();
    for (int j = 0; j < p_infos.Count; j++)
    {
      GameObject gameObject = UnityEngine.Object.Instantiate(m_defaultEnemySplineCar);
      gameObject.name = m_defaultEnemySplineCar.name + " " + (j + 1);
      gameObject.transform.localPosition = Vector3.zero;
      gameObject.transform.localRotation = Quaternion.identity;
      m_enemyCars.Add(gameObject.GetComponent<EnemyCarSplineController>());
      if (StaticData.RaceType == RaceType.Endless)
      {
        // Endless hides the first renderer found on the spawned controller, leaving the controller
        // itself in use.
        gameObject.GetComponentInChildren<Renderer>().enabled = false;
      }
    }
  }

  /// <summary>
  /// Without template data the car gets no CarData. Otherwise info i, with its picked speed,
  /// customizes a clone, or the template is used as is when i has no info. The chosen data is also
  /// stored as base data.
  /// </summary>
  private EnemyCar CreateCar(CurvePosition p_evaluator, List<SplineEnemyInfo> p_infos, Dictionary<SplineEnemyInfo, float> infoSpeeds, int i)
  {
    EnemyCar enemyCar = null;
    if (m_enemyData == null)
    {
      enemyCar = new EnemyCar(p_evaluator);
    }
    else
    {
      CarData carData = null;
      if (p_infos != null && p_infos.Count > 0 && i < p_infos.Count)
      {
        carData = BuildCarData(m_enemyData, p_infos[i], infoSpeeds[p_infos[i]]);
        enemyCar = new EnemyCar(p_evaluator, carData);
      }
      else
      {
        carData = m_enemyData;
        enemyCar = new EnemyCar(p_evaluator, m_enemyData);
      }
      enemyCar.SetBaseData(carData);
    }
    return enemyCar;
  }

  /// <summary>
  /// Builds driver data from info i when one exists, or falls back to a plain copy of the template.
  /// </summary>
  private EnemyDriverData CreateDriver(List<SplineEnemyInfo> p_infos, int i)
  {
    EnemyDriverData result;
    if (p_infos != null && p_infos.Count >= 0 && i < p_infos.Count)
    {
      result = BuildDriverData(m_driverData, p_infos[i]);
    }
    else
    {
      result = UnityEngine.Object.Instantiate(m_driverData);
    }
    return result;
  }

  /// <summary>
  /// Runs on game start to switch every created car on.
  /// </summary>
  private void Activate()
  {
    for (int i = 0; i < m_cars.Count; i++)
    {
      m_cars[i].IsActive = true;
    }
    RRApplication.Instance.Game.onGameStart -= Activate;
  }

  /// <summary>
  /// Cars are ticked only after m_active is set. The closest-car search runs on its own interval
  /// timer driven by TimeManager.deltaTime.
  /// </summary>
  private void Update()
  {
    if (m_active)
    {
      if (m_calculateNextCar)
      {
        m_nextCarCalcTimer -= TimeManager.deltaTime;
        if (m_nextCarCalcTimer <= 0f)
        {
          m_nextCarCalcTimer = m_nextCarCalcInterval;
          CalculateClosestCars();
        }
      }
      for (int i = 0; i < m_cars.Count; i++)
      {
        m_cars[i].Update();
      }
    }
  }

  /// <summary>
  /// p_percent is the viewer's spline position, and p_viewDistance is in the units LoopDistance
  /// returns.
  /// </summary>
  public List<EnemyCarSplineController> GetCarsInSight(float p_percent, float p_viewDistance)
  {
    RefreshCarsInSight(p_percent, p_viewDistance);
    return m_carsInSight;
  }

  /// <summary>
  /// Appeared/Vanished fire only when a controller's stored visibility flips, so each transition is
  /// reported once. Positions are then refreshed for all cars now in sight.
  /// </summary>
  private void RefreshCarsInSight(float p_percent, float p_viewDistance)
  {
    for (int i = 0; i < m_enemyCars.Count; i++)
    {
      bool inSight = IsCarInSight(m_enemyCars[i], p_percent, p_viewDistance);
      if (m_visibilityMap[m_enemyCars[i]] != inSight)
      {
        m_visibilityMap[m_enemyCars[i]] = inSight;
        if (m_carsInSight.Contains(m_enemyCars[i]))
        {
          if (!inSight)
          {
            m_carsInSight.Remove(m_enemyCars[i]);
            m_controllerMap[m_enemyCars[i]].Vanished();
          }
        }
        else if (inSight)
        {
          m_carsInSight.Add(m_enemyCars[i]);
          m_controllerMap[m_enemyCars[i]].Appeared();
        }
      }
    }
    UpdateTrackCarPositions(p_percent, p_viewDistance);
  }

  private void UpdateTrackCarPositions(float p_percent, float p_viewDistance)
  {
    for (int i = 0; i < m_carsInSight.Count; i++)
    {
      m_controllerMap[m_carsInSight[i]].SetPositionInfo(p_percent, p_viewDistance, m_carsInSight[i].GetCarPercent());
    }
  }

  /// <summary>
  /// Each track view starts far from the track at a distinct spot, e.g. index 2 gives
  /// (-900,-900,-900). Any existing EnemyCarTrackView on the prefab is reused rather than added.
  /// </summary>
  private EnemyCarTrackView CreateCarForTrack(int index)
  {
    Transform transform = UnityEngine.Object.Instantiate(RRApplication.Instance.Resources.EnemyCarPrefab);
    transform.name = "EnemyCar";
    transform.transform.position = new Vector3(-1000f + (float)index * 50f, -1000f + (float)index * 50f, -1000f + (float)index * 50f);
    if (transform.GetComponent<EnemyCarTrackView>() == null)
    {
      return transform.gameObject.AddComponent<EnemyCarTrackView>();
    }
    return transform.gameObject.GetComponent<EnemyCarTrackView>();
  }

  /// <summary>
  /// The comparison is strict, so a car exactly at view distance counts as out of sight.
  /// </summary>
  public bool IsCarInSight(EnemyCarSplineController p_car, float p_percent, float p_viewDistance)
  {
    return CurvePosition.LoopDistance(p_percent, p_car.GetCarPercent()) < p_viewDistance;
  }

  /// <summary>
  /// Counts as the same lane when the lateral gap is under the player's view width.
  /// </summary>
  internal bool IsPlayerOnMyLane(BaseCar m_car)
  {
    PlayerCar playerCar = RRApplication.Instance.Game.PlayerCar;
    float lateralGap = Mathf.Abs(m_car.LateralOffset - playerCar.LateralOffset);
    return lateralGap < playerCar.PlayerView.Width;
  }

  /// <summary>
  /// Clones the template so per-enemy changes never touch the shared asset. The picked speed goes
  /// through RubberBandingManager before becoming MaxSpeedInKPH.
  /// </summary>
  private static CarData BuildCarData(CarData p_baseCarData, SplineEnemyInfo p_info, float speed)
  {
    CarData carData = UnityEngine.Object.Instantiate(p_baseCarData);
    carData.MaxSpeedInKPH = RubberBandingManager.GetEnemyMaxSpeedKPH(speed);
    carData.ZeroToMaxSpeedInSeconds = p_info.Acceleration;
    carData.GroupName = p_info.GroupName;
    carData.GroupColor = p_info.GroupColor;
    carData.CarId = p_info.CarId;
    return carData;
  }

  private static EnemyDriverData BuildDriverData(EnemyDriverData p_baseDriverData, SplineEnemyInfo p_info)
  {
    EnemyDriverData enemyDriverData = UnityEngine.Object.Instantiate(p_baseDriverData);
    enemyDriverData.HoverOverTrack = (p_info.HoverFactor != 0f);
    enemyDriverData.TryToBlockPlayer = (p_info.ObstructPassage != 0f);
    enemyDriverData.AvoidCollisionWhenPassing = p_info.AvoidFrontalCollision;
    enemyDriverData.FactorWhenHovering = p_info.HoverFactor;
    enemyDriverData.FactorWhenBlocking = p_info.ObstructPassage;
    enemyDriverData.NumberOfLaneBlocks = p_info.NumberOfLaneOccupations;
    enemyDriverData.NumberOfNitros = p_info.NumberOfNitros;
    enemyDriverData.ActivateTrackBalance = p_info.ActivateTrackBalance;
    enemyDriverData.TrackBalanceBuffFactor = p_info.TrackBalanceBuffFactor;
    // The second buff factor and distance fall back to the first when not positive; for example,
    // TrackBalanceDistance2 of 0 copies TrackBalanceDistance.
    enemyDriverData.TrackBalanceBuffFactor2 = ((!(p_info.TrackBalanceBuffFactor2 > 0f)) ? p_info.TrackBalanceBuffFactor : p_info.TrackBalanceBuffFactor2);
    enemyDriverData.TrackBalanceDistance = p_info.TrackBalanceDistance;
    enemyDriverData.TrackBalanceDistance2 = ((!(p_info.TrackBalanceDistance2 > 0f)) ? p_info.TrackBalanceDistance : p_info.TrackBalanceDistance2);
    enemyDriverData.ActivateLapBalance = p_info.ActivateLapBalance;
    enemyDriverData.BalancedLapCount = p_info.BalancedLapCount;
    enemyDriverData.LapBalanceBuffFactor = p_info.LapBalanceBuffFactor;
    return enemyDriverData;
  }

  /// <summary>
  /// Orders infos by estimated position after 7 seconds, greatest first. Every estimate shares the
  /// same multiplier, so this amounts to ordering by speed divided by acceleration.
  /// </summary>
  private void SortEnemyList(List<SplineEnemyInfo> p_list, Dictionary<SplineEnemyInfo, float> infoSpeeds)
  {
    int timeToConsider = 7;
    p_list.Sort((SplineEnemyInfo p_info1, SplineEnemyInfo p_info2) => CalculateEnemyPositionAfterSeconds(infoSpeeds[p_info2], p_info2.Acceleration, timeToConsider).CompareTo(CalculateEnemyPositionAfterSeconds(infoSpeeds[p_info1], p_info1.Acceleration, timeToConsider)));
  }

  private void SortEnemyListRally(List<SplineEnemyInfo> p_list, Dictionary<SplineEnemyInfo, float> infoSpeeds)
  {
    // Orders by picked speed, fastest first.
    p_list.Sort((SplineEnemyInfo p1, SplineEnemyInfo p2) => infoSpeeds[p2].CompareTo(infoSpeeds[p1]));
  }

  private void SortCarsBySplinePosition(List<BaseCar> p_list)
  {
    // Ascending spline percent; CarInFront is then taken from entries after index i.
    p_list.Sort((BaseCar p_car1, BaseCar p_car2) => p_car1.Evaluator.CurrentPercent.CompareTo(p_car2.Evaluator.CurrentPercent));
  }

  /// <summary>
  /// Sums ratio*i for i = 1..p_seconds, which equals ratio times p_seconds(p_seconds+1)/2. For
  /// speed 100 and acceleration 5, the ratio is 20 and 7 seconds gives 20*28 = 560.
  /// </summary>
  private float CalculateEnemyPositionAfterSeconds(float speed, float acceleration, int p_seconds)
  {
    if (p_seconds < 1)
    {
      throw new ArgumentOutOfRangeException("p_seconds", "Cannot be zero or negative.");
    }
    float ratio = speed / acceleration;
    float position = 0f;
    for (int i = 1; i <= p_seconds; i++)
    {
      position += ratio * (float)i;
    }
    return position;
  }

  /// <summary>
  /// Re-sorts first because cars swap places between runs.
  /// </summary>
  private void CalculateClosestCars()
  {
    SortCarsBySplinePosition(m_orderedCars);
    int maxLookAhead = 3;
    for (int i = 0; i < m_orderedCars.Count; i++)
    {
      int targetOffset = 1;
      float closestSqrDistance = float.MaxValue;
      EnemyCar enemyCar = m_orderedCars[i] as EnemyCar;
      if (enemyCar != null)
      {
        if (enemyCar.IsInSight)
        {
          // A car in sight simply follows the next car in order.
          enemyCar.EnemyView.Driver.CarInFront = ListUtils.GetNext(i, m_orderedCars);
        }
        else
        {
          // Out of sight, it scans up to 3 cars ahead, stopping at the first one not in sight, and
          // keeps the nearest in-sight car by world distance. For example, offsets 1 and 2 in
          // sight at squared distances 100 and 25, with 3 out of sight, select offset 2. If offset
          // 1 is already out of sight, offset 1 is used.
          for (int j = 1; j <= maxLookAhead; j++)
          {
            BaseCar relativePosition = ListUtils.GetRelativePosition(i, j, m_orderedCars);
            if (relativePosition.IsInSight)
            {
              float sqrDistance = Vector3.SqrMagnitude(relativePosition.View.CarTransform.position - enemyCar.View.CarTransform.position);
              if (sqrDistance < closestSqrDistance)
              {
                closestSqrDistance = sqrDistance;
                targetOffset = j;
              }
            }
            else
            {
              if (closestSqrDistance >= float.MaxValue)
              {
                targetOffset = j;
                break;
              }
              break;
            }
          }
          enemyCar.EnemyView.Driver.CarInFront = ListUtils.GetRelativePosition(i, targetOffset, m_orderedCars);
        }
      }
    }
  }
}
