/*
 * Drives the networked opponents in a race. InitSplineCars replaces any spline controllers already
 * in the scene with one new controller per other player, and Start allocates the lookup tables.
 * Initialize then pairs each controller by index with a player record and builds a MirrorCar with
 * its own track view. After Initialize sets the active flag, Update ticks every MirrorCar each
 * frame, and the game-start event switches the cars on. GetCarsInSight takes the viewer's spline
 * percent, flips the per-controller visibility flags, fires Appeared or Vanished on the paired
 * view, and passes positions to the views still in sight.
 */
using System.Collections.Generic;
using UnityEngine;

public class HNetOtherCarManager : MonoBehaviour
{
    /// <summary>
    /// Spline controllers for the other players, index-aligned with GetOtherPlayerDatas; they are
    /// also the keys of m_visibilityMap and m_controllerMap.
    /// </summary>
    private List<EnemyCarSplineController> m_otherCars;

    /// <summary>
    /// Controllers currently within view distance; GetCarsInSight returns this same list, so
    /// callers see it change on the next query.
    /// </summary>
    private List<EnemyCarSplineController> m_carsInSight;
    /// <summary>
    /// Last known visibility per controller; RefreshCarsInSight acts only when this flag changes,
    /// so Appeared and Vanished fire once per transition.
    /// </summary>
    private Dictionary<EnemyCarSplineController, bool> m_visibilityMap;

    private Dictionary<EnemyCarSplineController, MirrorCarTrackView> m_controllerMap;

    public Dictionary<EnemyCarSplineController, bool> VisibilityMap { get { return m_visibilityMap; } }

    private Dictionary<string, MirrorCar> _carDictionary;
	private List<MirrorCar> m_cars;
    public List<MirrorCar> OtherCars { get { return m_cars; } }

    /// <summary>
    /// Other players' cars plus the local player car, sorted ascending by spline percent.
    /// </summary>
    private List<BaseCar> m_orderedCars;

    private bool m_active;

    void Start ()
    {
        // InitSplineCars must fill m_otherCars before Start runs, because its Count sizes this
        // list and a null list throws here.
        m_carsInSight = new List<EnemyCarSplineController>(this.m_otherCars.Count);
        m_visibilityMap = new Dictionary<EnemyCarSplineController, bool>();
        m_controllerMap = new Dictionary<EnemyCarSplineController, MirrorCarTrackView>();
        _carDictionary = new Dictionary<string, MirrorCar>();
        m_cars = new List<MirrorCar>();
        m_orderedCars = new List<BaseCar>();

        // Activate unsubscribes itself, so the cars are switched on at the first game start only.
        RRApplication.Instance.Game.onGameStart += Activate;
    }

    public void Initialize()
    {
        HNetPlayerData[] playerDatas = HNetGameManager.Instance.GetOtherPlayerDatas();

        // Index i pairs a controller with playerDatas[i]; a player list shorter than m_otherCars
        // throws IndexOutOfRangeException.
        for (int i = 0; i < this.m_otherCars.Count; i++)
        {
            HNetPlayerData playerData = playerDatas[i];
            EnemyCarSplineController splineController = this.m_otherCars[i];

            CurveSampler sceneSampler = RRApplication.Instance.Track.ReferenceSampler;

            int playerLine = HNetGameManager.Instance.GetLine(playerData.index);
            int playerLane = HNetGameManager.Instance.GetLane(playerData.index);

            CurvePosition curvePosition = splineController.GetComponent<CurvePosition>();
            // Each car starts at the spline percent of its grid line, at offset 0.
            curvePosition.Initialize(RRApplication.Instance.GridPositioner.GetSplinePercentageForPosition(playerLine, 0.0f),
                RRApplication.Instance.Resources.MinimapPrefabs.EnemyPrefab);

            CarModel playerModel = GameItemContainer.Instance.GetGameItem<CarModel>(playerData.carID);
            CarMotorSoundsDataList motorSoundsDataList = RRApplication.Instance.Resources.MotorSoundsData;
            CarMotorSoundsDataList.MotorSoundData cachedMotorSoundsData = motorSoundsDataList.GetMotorSoundsForMotorType(playerModel.MotorType);

            // Instantiate clones the shared default car data, so this car's copy can change
            // without altering the asset.
            CarData carData = GameObject.Instantiate(RRApplication.Instance.EnemyCars.DefaultData);

            EnemyDriverData driverData = GameObject.Instantiate(RRApplication.Instance.EnemyCars.DriverData);

            MirrorCar mirrorCar = new MirrorCar(curvePosition, carData);
            mirrorCar.UserID = playerData.userID;

            mirrorCar.SetBaseData(carData);

            mirrorCar.View = this.CreateCarForTrack(playerData.userID);

            mirrorCar.InitializeEngine();
            mirrorCar.InitializeModel(playerModel.ModelPrefab);

            // Appends the 1-based index, so the third car's transform name ends in "_3".
            mirrorCar.View.CarTransform.name = mirrorCar.View.CarTransform.name + "_" + (i + 1);

            mirrorCar.ForceLateralOffset(RRApplication.Instance.GridPositioner.GetLateralOffsetForPosition(playerLane));

            // Both maps throw on a duplicate key, so Initialize must run once per set of
            // controllers; _carDictionary likewise throws on a repeated userID.
            this.m_visibilityMap.Add(splineController, false);
            m_controllerMap.Add(splineController, mirrorCar.MirrorView);

            _carDictionary.Add(playerData.userID, mirrorCar);
            m_cars.Add(mirrorCar);
            m_orderedCars.Add(mirrorCar);
        }

        // The local player car joins the ordering list only after all the mirror cars.
        m_orderedCars.Add(RRApplication.Instance.Game.PlayerCar);
        SortCarsBySplinePosition(m_orderedCars);

        m_active = true;
    }

    void SortCarsBySplinePosition(List<BaseCar> p_list)
    {
        // Sorts ascending by current percent: cars at 0.7, 0.2 and 0.5 end up ordered 0.2, 0.5,
        // 0.7.
        p_list.Sort((BaseCar p_car1, BaseCar p_car2) => { return p_car1.Evaluator.CurrentPercent.CompareTo(p_car2.Evaluator.CurrentPercent); });
    }

    MirrorCarTrackView CreateCarForTrack(string userID)
    {
        Transform otherCarPrefab = GameObject.Instantiate(RRApplication.Instance.Resources.EnemyCarPrefab) as Transform;
        otherCarPrefab.name= userID;
        // Parks the new car far off at (1000, 1000, 1000) until its position is set.
        otherCarPrefab.transform.position = Vector3.one * 1000.0f;
        // Reuses a MirrorCarTrackView already on the prefab, otherwise adds one.
        if (otherCarPrefab.GetComponent<MirrorCarTrackView>() == null)
            return otherCarPrefab.gameObject.AddComponent<MirrorCarTrackView>();
        else
            return otherCarPrefab.gameObject.GetComponent<MirrorCarTrackView>();
    }

    private void Activate()
    {
        for (int i = 0; i < m_cars.Count; i++)
        {
            m_cars[i].IsActive = true;
        }

        RRApplication.Instance.Game.onGameStart -= Activate;
    }

    public void InitSplineCars()
    {
        // FindObjectsOfType collects the active controllers already in the scene. CreateSplineCars
        // destroys them at the end of the frame but clears the list at once, so only the new
        // controllers are tracked.
        m_otherCars = new List<EnemyCarSplineController>(FindObjectsOfType<EnemyCarSplineController>());

        CreateSplineCars();
    }

    void CreateSplineCars()
    {
        for (int i = 0; i < this.m_otherCars.Count; i++)
        {
            GameObject.Destroy(this.m_otherCars[i].gameObject);
        }
        this.m_otherCars.Clear();

        HNetPlayerData[] playerDatas = HNetGameManager.Instance.GetOtherPlayerDatas();

        // Creates one controller per other player, so m_otherCars.Count matches the player list
        // that Initialize reads.
        for (int i = 0; i < playerDatas.Length; i++)
        {
            GameObject prefabCar = GameObject.Instantiate(RRApplication.Instance.EnemyCars.SplineCarPrefab);
            prefabCar.name = RRApplication.Instance.EnemyCars.SplineCarPrefab.name + " " + (i + 1);

            prefabCar.transform.localPosition = Vector3.zero;
            prefabCar.transform.localRotation = Quaternion.identity;

            this.m_otherCars.Add(prefabCar.GetComponent<EnemyCarSplineController>());
        }
    }

    void Update()
    {
        // Stays false until Initialize finishes, so no car updates before setup.
        if (this.m_active)
        {
            for (int i = 0; i < m_cars.Count; i++)
            {
                m_cars[i].Update();
            }
        }
    }

    public List<EnemyCarSplineController> GetCarsInSight(float p_percent, float p_viewDistance)
    {
        // Refreshes on every call, then returns the shared m_carsInSight list.
        RefreshCarsInSight(p_percent, p_viewDistance);

        return this.m_carsInSight;
    }

    private void RefreshCarsInSight(float p_percent, float p_viewDistance)
    {
        for (int i = 0; i < this.m_otherCars.Count; i++)
        {
            bool carVisible = IsCarInSight(this.m_otherCars[i], p_percent, p_viewDistance);

            // Indexing needs Initialize to have added every controller to the map; an unknown
            // controller throws KeyNotFoundException.
            if (this.m_visibilityMap[this.m_otherCars[i]] != carVisible)
            {
                this.m_visibilityMap[this.m_otherCars[i]] = carVisible;
                if (this.m_carsInSight.Contains(this.m_otherCars[i]))
                {
                    if (!carVisible)
                    {
                        this.m_carsInSight.Remove(this.m_otherCars[i]);
                        m_controllerMap[this.m_otherCars[i]].Vanished();
                    }
                }
                else
                {
                    if (carVisible)
                    {
                        this.m_carsInSight.Add(this.m_otherCars[i]);
                        m_controllerMap[this.m_otherCars[i]].Appeared();
                    }
                }
            }
        }

        // Runs after the visibility changes, so only cars still in sight get new positions.
        UpdateTrackCarPositions(p_percent, p_viewDistance);
    }

    void UpdateTrackCarPositions(float p_percent, float p_viewDistance)
    {
        for (int i = 0; i < this.m_carsInSight.Count; i++)
        {
            m_controllerMap[m_carsInSight[i]].SetPositionInfo(p_percent, p_viewDistance, m_carsInSight[i].GetCarPercent());
        }
    }

    public bool IsCarInSight(EnemyCarSplineController p_car, float p_percent, float p_viewDistance)
    {
        // The comparison is strict: a car exactly at the view distance counts as out of sight.
        return CurvePosition.LoopDistance(p_percent, p_car.GetCarPercent()) < p_viewDistance;
    }

    private float LoopDistance(float p1, float p2)
    {
        float dist = Mathf.Abs(p2 - p1);
        if (dist > 0.01f)
            dist = 1.0f - dist;

        return dist;
    }

    public MirrorCar GetPlayerCar(string userID)
    {
        MirrorCar result = null;

        // A missing userID leaves result null.
        _carDictionary.TryGetValue(userID, out result);

        return result;
    }
}
