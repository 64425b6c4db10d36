/*
 * Bootstraps a race scene. The first instance becomes the static Instance, creates the managers as
 * components on its own transform, prepares opponents for the current race type, and waits for the
 * spline bake to finish setup. After the bake it settles buffs and the refeed-fuel item,
 * initializes the player and opponents, starts the game and fires onInitializationComplete once.
 * Retry and quit requests route through OnConfirmationClick, which reloads the game scene or
 * returns to the map.
 */
using System;
using UnityEngine;
using LanlaLin;

/// <summary>
/// Main RR object. Acts as a central point to access all the other managers
/// </summary>
[ExecuteInEditMode]
public class RRApplication : MonoBehaviour {

    /// <summary>
    /// Invoked at the end of InitializeAfterBake and then cleared.
    /// </summary>
    public Action onInitializationComplete;
    public static RRApplication Instance;
    /// <summary>
    /// Passed as is to Application.targetFrameRate in Awake.
    /// </summary>
    public int TargetFrameRate = -1;

    public GridPositioningCalulator GridPositioner { get; private set; }
    public RubberBandingManager RubberBanding { get; private set; }
    public GlobalConfiguration Configuration { get; private set; }
    public CarModelManager CarModelManager { get; private set; }
    public RaceDataManager RaceDataManager { get; private set; }
    public EnvironmentManager Environment { get; private set; }
    public EnemyCarManager EnemyCars { get; private set; }
	public HNetOtherCarManager OtherCars { get; private set; }
    public ResourceMapper Resources { get; private set; }
    public UpgradeManager Upgrades { get; private set; }
    public SplineManager Spline { get; private set; }
    public ObjectPool PropPool { get; private set; }
    public AudioManager Audio { get; private set; }
    public InputHandler Input { get; private set; }
    public LevelManager Level { get; private set; }
    public TrackManager Track { get; private set; }
    public GameManager Game { get; private set; }
    public UIManager UI { get; private set; }
    public UIInitializationHelper UIInitHelper { get; private set; }
    public CameraModeController CameraMode { get; private set; }
    public bool Initialized { get; private set; }

    private void Awake () {
        // A second instance destroys only this component, and the first stays as Instance.
        if (RRApplication.Instance != null) {
            Destroy(this);
            return;
        }
        Instance = this;
        CreateManagers();
        Application.targetFrameRate = TargetFrameRate;
    }

    private void OnDestroy () {
        // Cleared only when this object is the registered instance, so a discarded duplicate does
        // not null out the live one.
        if (Instance == this) {
            Instance = null;
        }
    }

    private void CreateManagers () {
        // Reuses an existing AudioManager instance when there is one.
        Audio = AudioManager.Instance ?? ComponentFactory<AudioManager>.Get(transform);
        Game = ComponentFactory<GameManager>.Get(transform);
        PropPool = ComponentFactory<ObjectPool>.Get(transform);
        Track = ComponentFactory<TrackManager>.Get(transform);
        UI = ComponentFactory<UIManager>.Get(transform);
        EnemyCars = ComponentFactory<EnemyCarManager>.Get(transform);
		// OtherCars is created only for PVP races and stays null otherwise; the later PVP branches
		// depend on this.
		if (StaticData.RaceType == RaceType.PVP)
			OtherCars = ComponentFactory<HNetOtherCarManager>.Get (transform);
        Spline = ComponentFactory<SplineManager>.Get(transform);
        Input = ComponentFactory<InputHandler>.Get(transform);
        Configuration = ComponentFactory<GlobalConfiguration>.Get(transform);
        RaceDataManager = ComponentFactory<RaceDataManager>.Get(transform);
        CarModelManager = ComponentFactory<CarModelManager>.Get(transform);
        RubberBanding = ComponentFactory<RubberBandingManager>.Get(transform);
        Level = ComponentFactory<LevelManager>.Get(transform);
        Environment = ComponentFactory<EnvironmentManager>.Get(transform);
        Upgrades = ComponentFactory<UpgradeManager>.Get(transform);
        Resources = ComponentFactory<ResourceMapper>.Get(transform);
        CameraMode = ComponentFactory<CameraModeController>.Get(transform);
        UIInitHelper = ComponentFactory<UIInitializationHelper>.Get(transform);
        GridPositioner = new GridPositioningCalulator();

        //如果是天梯模式直接使用返回的对象赋值
        if (StaticData.RaceType == RaceType.Ladder && LadderManager.Instance.StartInfo != null)
        {
            // Ladder races take enemy info from the ladder start info's AI id, set before the cars
            // are prepared below.
            RaceDataManager.Data.EnemyInfos = LadderManager.Instance.GetEnemyInfos(LadderManager.Instance.StartInfo.aiId);
        }

        // ExecuteInEditMode also runs Awake in the editor; cars are prepared only in play mode.
        if (Application.isPlaying)
        {
            if (StaticData.RaceType == RaceType.PVP)
            {
                OtherCars.InitSplineCars();
            }
            else
            {
                EnemyCars.InitSplineCars();
            }
                
        }
        // Subscribed last, after every manager above exists.
        Spline.onCurveFinishedBaking += InitializeAfterBake;
    }

    internal void InitializeAfterBake( BakedCurve p_curve ) {
        // The game copies the current buff before BuffManager may clear it below.
        Game.CurrentGameBuff = BuffManager.Instance.CurrentBuff;
        // Uses up one refeed-fuel item when the player owns one, except in endless races and in
        // normal races whose city id contains "francisco".
        if (ItemManager.Instance.GetItemCount(ItemManager.Instance.RefeedFuelId) > 0
                    && StaticData.RaceType != RaceType.Endless && (StaticData.RaceType != RaceType.Normal || !StaticData.Race.CityId.Contains("francisco")))
        {
            Game.HasRefeedFuelBuff = true;
            ItemManager.Instance.ChangeItemCount(ItemManager.Instance.RefeedFuelId, -1, false);
        }
        else
        {
            Game.HasRefeedFuelBuff = false;
        }
        //检测体验赛车buff
        if (StaticData.IsTrialCar && BuffManager.Instance.CurrentBuff != null && BuffManager.Instance.CurrentBuff.Type == BuffType.Car)
        {
            //do nothing
        }
        else
        {
            // Arena and ladder races keep a coin or exp buff; every other case not kept above
            // falls through to the clear.
            if ((StaticData.RaceType == RaceType.Arena || StaticData.RaceType == RaceType.Ladder) && BuffManager.Instance.CurrentBuff != null && (BuffManager.Instance.CurrentBuff.Type == BuffType.Coin || BuffManager.Instance.CurrentBuff.Type == BuffType.Exp))
            {
                // 竞技场模式或天梯模式支持金币，经验buff
                // do nothing
            }
            else
            {
                // Clearing here limits the buff to this race, while Game keeps its own copy.
                BuffManager.Instance.CurrentBuff = null;
            }
        }
        
        // The profile's buff id is reset whichever branch ran.
        UserProfilePersistence.Instance.UserProfile.BuffID = 0;
        GridPositioner.Initialize();
        Game.InitializePlayerCar();
		// Opponents are initialized after the player car.
		if (StaticData.RaceType == RaceType.PVP)
				OtherCars.Initialize();
		else
            EnemyCars.Initialize();
        Game.StartGame();
        UI.Speech.Initialize();
        if (onInitializationComplete != null) {
            onInitializationComplete();
        }
        // Cleared after the call, so a later bake does not run the same handlers again.
        onInitializationComplete = null;
        Initialized = true;
    }

    public void RetryGame(bool isNeedCheckTrial = false) {
        OnConfirmationClick(ConfirmationType.Retry, isNeedCheckTrial);
    }

    public void QuitGame(){
        OnConfirmationClick(ConfirmationType.Quit);
    }

    /// <summary>
    /// Offers a trial car before retrying when the normal trial step is NotTrigger or NeedTrail.
    /// The retry then runs from the panel's callback, which advances the step to NeedShowBuy. When
    /// no car id above 0 comes back, or the step is anything else, it retries directly.
    /// </summary>
    private void CheckNeedTrailCar()
    {
        if(ActivityManager.instance.TrialCar_step_normal == TrialCarStep.NotTrigger || ActivityManager.instance.TrialCar_step_normal == TrialCarStep.NeedTrail)
        {
            ActivityManager.instance.TrialCar_step_normal = TrialCarStep.NeedTrail;
            int bestCarId = ActivityManager.instance.GetTrialCar(TrialCarPlace.Normal);
            if (bestCarId > 0)
            {
                //retry时关闭摇奖机header
                UI.ResultsRewards.SetRewardsFlagActive(false);
                var trial = HUIManager.Instance.ShowPanel<TrailCarView>("UI_TrailCar", true);
                if (trial != null)
                {
                    trial.Inti(bestCarId, () =>
                    {
                        ActivityManager.instance.TrialCar_step_normal = TrialCarStep.NeedShowBuy;
                        DoRetryGame();
                    });
                }
            }
            else
            {
                DoRetryGame();
            }
        }
        else
        {
            DoRetryGame();
        }
    }

    void DoRetryGame()
    {
        // Time is reset before the game retries and the scene reloads.
        TimeManager.Reset();
        Game.RetryGame();
        LoadingManager.LoadScene(EProjectScene.Game);
    }
    
    internal void OnConfirmationClick(ConfirmationType p_type, bool isNeedCheckTrial = false) {
        switch (p_type) {
            case ConfirmationType.Retry:
                // The retry runs only inside ContuseStrength's callback.
                CurrencyManager.Instance.ContuseStrength(()=>
                {
                    if (isNeedCheckTrial == true)
                    {
                        CheckNeedTrailCar();  
                    }else
                    {
                        DoRetryGame();
                    }
                });
                break;
            case ConfirmationType.Quit:
                // Endless races quit in place after hiding the confirmation and pause panels;
                // other modes reset time and load the map scene.
                if (StaticData.RaceType == RaceType.Endless) {
                    UI.Confirmation.Hide();
                    UI.Pause.Hide();
                    Game.EndlessQuitGame();
                } else {
                    TimeManager.Reset();
                    Game.QuitGame();
                    LoadingManager.LoadScene(EProjectScene.Map);
                }
                break;
        }
    }

    void OnApplicationPause( bool isPause )
    {
        // Only the pause transition is logged; resuming is ignored.
        if (isPause)
        {
            DlogPauseCollectionHelper.OnApplicationPause();
        }
    }
}
