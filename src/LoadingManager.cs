/*
 * Routes scene changes through one persistent component: the static entry points find or create
 * the instance, and InternalLoadScene picks the real target. That target can be congratulations,
 * the map with a race highlighted, a tutorial race, a race scene, or Title as a fallback.
 * Coroutines then play the loading overlay, pass through the Loading scene and load the target.
 * m_loadCoroutine doubles as a busy flag, so requests made while a load runs are dropped, not
 * queued. Start and finish listeners fire around each transition.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using com.branevia.retroracers.model.item.game.race;
using UnityEngine.SceneManagement;

public class LoadingManager : MonoBehaviour
{
    /// <summary>
    /// Set by Awake and cleared in OnDestroy; the static methods reach the live component only
    /// through it.
    /// </summary>
    private static LoadingManager m_instance { get; set; }

    /// <summary>
    /// Without an instance this is guessed from the active scene name. Otherwise it is the scene
    /// last requested, which is set when a load starts, not when it completes.
    /// </summary>
    public static EProjectScene LoadedScene
    {
        get
        {
            if (m_instance == null)
            {
                return ProjectSceneExtensionMethods.GetCurrentScene();
            }
            return m_instance.m_loadedScene;
        }
    }

    [SerializeField]
    private Animator m_loadingAnimator;

    [SerializeField]
    private Canvas m_loadingCanvas;

    [SerializeField]
    private Camera m_loadingCamera;

    private EProjectScene m_loadedScene;

    private UnityAction m_onStartLoadEvent;
    private UnityAction m_onFinishLoadEvent;
    
    /// <summary>
    /// Seconds waited after each overlay trigger before the transition continues or the overlay is
    /// hidden.
    /// </summary>
    private const float c_loadAnimationDuration = 0.2f;

    /// <summary>
    /// Non-null while a load runs. Each load coroutine resets it to null at its end, and
    /// InternalLoadScene refuses new loads until then.
    /// </summary>
    private Coroutine m_loadCoroutine;

    /// <summary>
    /// Set true only when a race in a scene whose name contains death_valley ends with no next race
    /// in its cup; LoadSceneCR resets it after each load.
    /// </summary>
    bool m_showF2PPopup = false;

    /// <summary>
    /// Creates the component from the Resources prefab "~LoadingManager" when none exists. It
    /// returns false only when that prefab cannot be loaded, and then LoadScene, AddListener and
    /// RemoveListener do nothing.
    /// </summary>
    private static bool HasInstance()
    {
        // Checking instance presence
        if (m_instance == null)
        {
            // If the instance doesn't exists, we try to create an instance from resources
            HDebug.LogWarning("[LoadingManager::Load] No LoadingManager instance found. Please make sure you have one on your scene. We'll try to load one from Resources.");

            Object prefab = Resources.Load("~LoadingManager");
            if (prefab == null)
            {
                HDebug.LogError("[LoadingManager::Load] Failed to find a LoadingManager from Resources. Aborting load.");

                return false;
            }

            // Setup the instance
            GameObject loadingManagerObj = Instantiate(prefab) as GameObject;
            LoadingManager loadingManagerComp = loadingManagerObj.GetComponent<LoadingManager>();

            // Awake assigns m_instance, which the next statement dereferences.
            loadingManagerComp.Awake(); // Again this is an ugly way to intanciate and assign the new loadingManager

            // Store the load scene
            m_instance.m_loadedScene = ProjectSceneExtensionMethods.GetCurrentScene();
        }

        return true;
    }

    /// <summary>
    /// Delay is the number of seconds waited before the overlay appears. ShowNextRace is stored in
    /// TutorialManager and also steers where a map load goes.
    /// </summary>
    public static void LoadScene(EProjectScene Scene, float Delay = 0f, bool ShowNextRace = false)
    {
        if (HasInstance())
        {
            m_instance.InternalLoadScene(Scene, Delay, ShowNextRace);
        }
    }

    /// <summary>
    /// Null delegates are skipped, so only one side can be registered. Calling this may create the
    /// instance.
    /// </summary>
    public static void AddListener(UnityAction OnLoadStart, UnityAction OnLoadFinish)
    {
        if (HasInstance())
        {
            if (OnLoadStart != null)
            {
                m_instance.m_onStartLoadEvent += OnLoadStart;
            }

            if (OnLoadFinish != null)
            {
                m_instance.m_onFinishLoadEvent += OnLoadFinish;
            }
        }
    }

    public static void RemoveListener(UnityAction OnLoadStart, UnityAction OnLoadFinish)
    {
        if (HasInstance())
        {
            if (OnLoadStart != null)
            {
                m_instance.m_onStartLoadEvent -= OnLoadStart;
            }

            if (OnLoadFinish != null)
            {
                m_instance.m_onFinishLoadEvent -= OnLoadFinish;
            }
        }
    }

    /// <summary>
    /// A second copy destroys its own GameObject, so only the first survives. The survivor persists
    /// across scene loads and starts with its overlay canvas hidden.
    /// </summary>
    private void Awake()
    {
        // Basic singleton
        if ( m_instance != null && m_instance != this )
        {
            Destroy( this.gameObject );
            return;
        }

        m_instance = this;
        DontDestroyOnLoad( this.gameObject );

        m_loadingCanvas.gameObject.SetActive( false );
    }

    /// <summary>
    /// Clearing the static reference lets HasInstance rebuild one from Resources later.
    /// </summary>
    private void OnDestroy()
    {
        if ( m_instance == this )
        {
            m_instance = null;
        }
    }

    void InternalLoadScene(EProjectScene p_scene, float p_delay, bool p_showNextRace)
    {
        if (m_loadCoroutine != null)
        {
            HDebug.Log("[LoadingManager::InstanceLoadScene] Trying to load a scene before another call has finished. We will ignore further attempts. Please check where this is happening to avoid errors.");
            return;
        }

        // Register if the next race should be shown in the next scene.
        TutorialManager.Instance.HasNextRace = p_showNextRace;
        // This runs for every accepted request, including those that end in the congratulations or
        // tutorial path, because it comes before the switch.
        TimeManager.Reset();

        // Check scene to load and modify it accordingly.
        switch (p_scene)
        {
            // Map requests try the congratulations scene first, then the post-race routing in
            // LoadMapAfterRace. The plain map is loaded only when both decline.
            case EProjectScene.Map:
                {
                    // Check if we have a cup to congratulate.
                    if (UserProfilePersistence.Instance.ShouldLoadCongratsScene())
                    {
                        LoadCongratulationsScene(p_delay);
                        break;
                    }

                    // A true return means a coroutine or a nested LoadScene has already started,
                    // so falling through would start a second one.
                    if (LoadMapAfterRace(p_delay, p_showNextRace))
                    {
                        break;
                    }

                    // Load scene
                    m_loadedScene = p_scene;

                    m_loadCoroutine = StartCoroutine(LoadSceneCR(p_scene, p_delay));
                }
                break;

            case EProjectScene.Congratulations:
                {
                    LoadCongratulationsScene(p_delay);
                }
                break;

            case EProjectScene.Game:
                {
                    // A null race is still loaded; LoadRaceCR then reloads whichever scene was
                    // active.
                    if (StaticData.Race == null)
                    {
                        HDebug.LogWarning("[LoadingManager::SetupRace] StaticData.Race is null. Current scene will be reloaded.");
                    }

                    // Configure the scene
                    m_loadedScene = EProjectScene.Game;

                    m_loadCoroutine = StartCoroutine(LoadRaceCR(StaticData.Race, p_delay));
                }
                break;

            // Loading is only the intermediate scene that each load coroutine passes through, so a
            // direct request for it is redirected to Title.
            case EProjectScene.Loading:
                {
                    HDebug.LogError("[LoadingManager::LoadScene] LoadScene( ProjectScene.Loading ) is an invalid call. Please correct.\nLoading ProjectScene.Title instead.");
                    p_scene = EProjectScene.Title;
                    // Load scene
                    m_loadedScene = p_scene;

                    m_loadCoroutine = StartCoroutine(LoadSceneCR(p_scene, p_delay));
                }
                break;

            case EProjectScene.InvalidScene:
                {
                    HDebug.LogWarning("[LoadingManager::LoadScene] Trying to load ProjectScene.InvalidScene. Going back to title.");
                    p_scene = EProjectScene.Title;
                    // Load scene
                    m_loadedScene = p_scene;

                    m_loadCoroutine = StartCoroutine(LoadSceneCR(p_scene, p_delay));
                }
                break;
                    
            default:
                {
                    // Load scene
                    m_loadedScene = p_scene;

                    m_loadCoroutine = StartCoroutine(LoadSceneCR(p_scene, p_delay));
                }
                break;
        }
    }

    /// <summary>
    /// Takes the pending cup from the profile. With none it falls back to Title; otherwise it
    /// records the cup for the congratulations scene and builds the scene name from it.
    /// </summary>
    void LoadCongratulationsScene(float p_delay)
    {
        string cupName = UserProfilePersistence.Instance.GetPendingCongrats();
        if (string.IsNullOrEmpty(cupName))
        {
            HDebug.LogError("[LoadingManager::LoadScene] No pending congratulations. Going back to Title scene.");
            m_loadedScene = EProjectScene.Title;

            m_loadCoroutine = StartCoroutine(LoadSceneCR(EProjectScene.Title, p_delay));
        }
        else
        {
            StaticData.CongratulationsCupId = cupName;
            // Configure the scene name for the load.
            string sceneName = cupName.Insert(cupName.IndexOf("_"), "_congratulations");

            m_loadedScene = EProjectScene.Congratulations;
            m_loadCoroutine = StartCoroutine(LoadSceneCR(sceneName, p_delay));
        }
    }

    // Returns true when a load was started, false when the plain map scene should be loaded.
    bool LoadMapAfterRace(float p_delay, bool p_showNextRace)
    {
        Race nextRace;

        // Rally: without the next-race flag the plain map loads. A RallyId of 0 shows the map with
        // no race, a finished rally race advances to the rally's next race, and an unfinished one
        // is shown again.
        if (StaticData.RaceType == RaceType.Rally)
        {
            if (!p_showNextRace)
            {
                return false;
            }

            if (StaticData.RallyId == 0)
            {
                nextRace = null;
            }
            else if (RallyManager.Instance.CheckRallyRaceFinished(StaticData.RallyId, StaticData.RallyRaceId))
            {
                nextRace = RallyManager.Instance.GetNextRallyRace(StaticData.RallyId, StaticData.RallyRaceId);
            }
            else
            {
                nextRace = StaticData.Race;
            }

            LoadMapWithRace(nextRace, p_delay);
            return true;
        }

        // PVP always shows the same race on the map, whatever p_showNextRace is.
        if (StaticData.RaceType == RaceType.PVP)
        {
            LoadMapWithRace(StaticData.Race, p_delay);
            return true;
        }

        // For Arena and Ladder both branches require p_showNextRace. With the flag set the same
        // race is shown; with it clear the plain map loads.
        if (StaticData.RaceType == RaceType.Arena || StaticData.RaceType == RaceType.Ladder)
        {
            if (TaskManager.instance.NeedShowTaskPanel && p_showNextRace)
            {
                LoadMapWithRace(StaticData.Race, p_delay);
                return true;
            }

            if (p_showNextRace)
            {
                LoadMapWithRace(StaticData.Race, p_delay);
                return true;
            }

            return false;
        }

        // Other race types reach these checks in order: car upgrade, task panel, unfinished cap
        // tutorial, then the next race in the cup. The first check that applies wins.
        if (ActivityManager.instance.NeedUpgradeCar && p_showNextRace)
        {
            LoadMapWithRace(StaticData.Race, p_delay);
            return true;
        }

        if (TaskManager.instance.NeedShowTaskPanel && p_showNextRace)
        {
            LoadMapWithRace(StaticData.Race, p_delay);
            return true;
        }

        // The tutorial race starts regardless of p_showNextRace.
        if (!TutorialManager.Instance.IsTutorialPassed(HTutorialType.Tutorial_Cap))
        {
            TutorialManager.Instance.Is_Tutorial_Cap = true;
            // This nested LoadScene passes the busy check because no coroutine has started yet in
            // this request. It starts LoadRaceCR, and returning true keeps the caller from
            // starting another coroutine.
            GoToTutorialRace();
            return true;
        }

        // The next race is shown only once the profile has seen the unlock animation; otherwise
        // control falls through to the plain map.
        nextRace = GameItemContainer.Instance.GetNextRaceInCup(StaticData.Race);
        if (p_showNextRace && nextRace != null && UserProfilePersistence.Instance.UserProfile.HasSeenUnlockAnimation)
        {
            RaceManager.instance.RecordRaceJumpState(RaceJumpState.GameToRace);
            LoadMapWithRace(nextRace, p_delay);
            return true;
        }

        // Application.loadedLevelName still names the race scene here, because the map has not
        // been loaded yet.
        if (p_showNextRace && nextRace == null && Application.loadedLevelName.Contains("death_valley"))
        {
            m_showF2PPopup = true;
        }

        RaceManager.instance.RecordRaceJumpState(RaceJumpState.GameToMap);
        return false;
    }

    /// <summary>
    /// p_race can be null from the rally branch and is passed on unchanged.
    /// </summary>
    void LoadMapWithRace(Race p_race, float p_delay)
    {
        m_loadedScene = EProjectScene.Map;
        m_loadCoroutine = StartCoroutine(LoadMapWithRaceCR(p_race, p_delay));
    }

    /// <summary>
    /// Sets a fixed car and the tutorial race as a Normal race, clearing trial-car state, before
    /// loading the Game scene.
    /// </summary>
    void GoToTutorialRace()
    {
        StaticData.CarId = "legend";
        StaticData.IsTrialCar = false;
        StaticData.TrialCarID = 0;
        StaticData.Race = GameItemContainer.Instance.GetGameItem<Race>("tutorial");
        StaticData.RaceType = RaceType.Normal;
        CurrencyManager.Instance.ContuseStrength(null);
        RRAudio.PlayRaceOrTotalScoreSound();
        LoadScene(EProjectScene.Game);
    }

    /// <summary>
    /// The overlay comes in first, then the small Loading scene replaces the old one so that
    /// UnloadUnusedAssets can free the old assets before the target loads. Each bare null yield
    /// waits one frame.
    /// </summary>
    IEnumerator LoadSceneCR(string p_sceneName, float p_delay)
    {
        yield return new WaitForSeconds(p_delay);

        yield return StartCoroutine(ShowLoadingAnimationAndCallEvent());

        AsyncOperation loadingOp = Application.LoadLevelAsync(EProjectScene.Loading.GetSceneName());

        yield return loadingOp;

        yield return Resources.UnloadUnusedAssets();

        yield return null;

        AsyncOperation actualLevelOp = Application.LoadLevelAsync(p_sceneName);

        yield return actualLevelOp;

        yield return null;

        yield return StartCoroutine(CallEventAndHideLoadingAnimation());

        // Clearing m_loadCoroutine last is what opens InternalLoadScene to new requests again.
        m_showF2PPopup = false;
        m_loadCoroutine = null;
    }

    /// <summary>
    /// Converts the enum through GetSceneName, whose dictionary indexer throws for a value missing
    /// from its table.
    /// </summary>
    IEnumerator LoadSceneCR(EProjectScene p_scene, float p_delay)
    {
        yield return StartCoroutine(LoadSceneCR(p_scene.GetSceneName(), p_delay));
    }

    IEnumerator LoadRaceCR(Race p_race, float p_delay)
    {
        // Must be read before the Loading scene becomes active, or this would be "loading".
        string currentSceneName = SceneManager.GetActiveScene().name;

        yield return new WaitForSeconds(p_delay);

        yield return StartCoroutine(ShowLoadingAnimationAndCallEvent());

        AsyncOperation loadingOp = SceneManager.LoadSceneAsync(EProjectScene.Loading.GetSceneName());

        yield return loadingOp;

        yield return null;

        // With a null race, the scene that was active when this load started is reloaded.
        string raceScene = (p_race == null)
                            ? currentSceneName
                            : p_race.ItemId;

        // Race scenes are named by the race's ItemId.
        AsyncOperation actualLevelOp = SceneManager.LoadSceneAsync(raceScene);

        yield return actualLevelOp;

        yield return null;

        yield return new WaitForEndOfFrame();

        // The overlay stays up until RRApplication reports initialization. m_loadCoroutine remains
        // set until then, so new loads are refused meanwhile.
        if (RRApplication.Instance.Initialized)
        {
            OnFinishLoadingRace();
        }
        else
        {
            RRApplication.Instance.onInitializationComplete += OnFinishLoadingRace;
        }
    }

    void OnFinishLoadingRace()
    {
        // Unsubscribing first makes sure the handler runs only once even when it was added to
        // onInitializationComplete.
        RRApplication.Instance.onInitializationComplete -= OnFinishLoadingRace;
        StartCoroutine(EndLoadRaceCR());
    }

    IEnumerator EndLoadRaceCR()
    {
        yield return StartCoroutine(CallEventAndHideLoadingAnimation());

        m_loadCoroutine = null;
    }

    /// <summary>
    /// Loads the map, shows a loading mask for 0.75 s, asks the scene's WorldMapView to show
    /// p_race, then waits 1 s before hiding the overlay. The map scene must contain a WorldMapView,
    /// since the result of FindObjectOfType is used directly.
    /// </summary>
    IEnumerator LoadMapWithRaceCR(Race p_race, float p_delay)
    {
        yield return new WaitForSeconds(p_delay);

        yield return StartCoroutine(ShowLoadingAnimationAndCallEvent());

        AsyncOperation loadingOp = SceneManager.LoadSceneAsync(EProjectScene.Loading.GetSceneName());

        yield return loadingOp;

        yield return null;

        AsyncOperation actualLevelOp = SceneManager.LoadSceneAsync(EProjectScene.Map.GetSceneName());

        yield return actualLevelOp;

        HUIManager.Instance.ShowLoadingMask(true, false);
        yield return new WaitForSeconds(0.75f);
        HUIManager.Instance.ShowLoadingMask(false, true);

        WorldMapView worldView = FindObjectOfType<WorldMapView>();
        worldView.ShowRace(p_race);
        yield return new WaitForSeconds(1f);

        yield return StartCoroutine(CallEventAndHideLoadingAnimation());

        m_loadCoroutine = null;

    }

    /// <summary>
    /// Start listeners run before the overlay camera and canvas switch on. The animator plays at
    /// 1.3 speed while the coroutine waits c_loadAnimationDuration.
    /// </summary>
    IEnumerator ShowLoadingAnimationAndCallEvent()
    {
        m_onStartLoadEvent.SafeCall(); // OnStart
        
        m_loadingCamera.gameObject.SetActive(true);
        m_loadingCanvas.gameObject.SetActive(true);
        m_loadingAnimator.SetTrigger("load_in");
        m_loadingAnimator.speed = 1.3f;
        
        yield return new WaitForSeconds(c_loadAnimationDuration);
    }

    /// <summary>
    /// Finish listeners run first, then the out animation plays. The camera and canvas are switched
    /// off only after the wait, so the animation stays visible.
    /// </summary>
    IEnumerator CallEventAndHideLoadingAnimation()
    {
        m_onFinishLoadEvent.SafeCall();
        
        m_loadingAnimator.SetTrigger("load_out");
        m_loadingAnimator.speed = 1.3f;

        yield return new WaitForSeconds(c_loadAnimationDuration);

        m_loadingCanvas.gameObject.SetActive(false);
        m_loadingCamera.gameObject.SetActive(false);
    }
}
