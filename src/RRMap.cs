/*
 * Gives the scene one access point for the map. The first instance to wake becomes the static
 * Instance. It then creates the world map view, resource mapper, configuration, camera mode
 * controller, UI helper and special events manager through ComponentFactory and exposes them as
 * read-only properties. Start requests the weather, and pausing the application notifies
 * DlogPauseCollectionHelper.
 */
using com.branevia.retroracers.model.item.game.race.ui;
using UnityEngine;

public class RRMap : MonoBehaviour
{
    private static RRMap m_instance = null;
    public static RRMap Instance
    {
        get
        {
            return m_instance;
        }
    }

    public WorldMapView WorldMap
    {
        get;
        private set;
    }

    public ResourceMapper Resources
    {
        get;
        private set;
    }

    public GlobalConfiguration Configuration
    {
        get;
        private set;
    }

    public CameraModeController CameraMode
    {
        get;
        private set;
    }

    public UIInitializationHelper UIInitHelper
    {
        get;
        private set;
    }

    internal SpecialEventsManager SpecialEvents
    {
        get;
        private set;
    }

    public static RaceUIData GetCachedUIData(string p_raceId)
    {
        RaceUIData data = HCacheManager.Instance.GetCachedUIData(p_raceId);
        // A missing cache entry is logged and null is returned, so callers must handle null.
        if (data == null)
        {
            HDebug.LogError("[RRMap] Cached RaceUIData for race '" + p_raceId + "' not present. Check 'RaceUIDataCache' list in HCacheManager.");
            return null;
        }
        return data;
    }

    #region Lifetime events.
    private void Awake()
    {
        if (Instance != null)
        {
            // Destroy(this) removes only this component and leaves its GameObject; the first
            // instance keeps the singleton.
            Destroy(this);
            return;
        }

        m_instance = this;

        Initialize();
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            m_instance = null;
        }
    }

    private void Initialize()
    {
        // The world map view is requested with null where the others pass this transform.
        WorldMap = ComponentFactory<WorldMapView>.Get(null);
        Resources = ComponentFactory<ResourceMapper>.Get(transform);
        Configuration = ComponentFactory<GlobalConfiguration>.Get(transform);
        CameraMode = ComponentFactory<CameraModeController>.Get(transform);
        UIInitHelper = ComponentFactory<UIInitializationHelper>.Get(transform);
        SpecialEvents = ComponentFactory<SpecialEventsManager>.Get(transform);
    }
    #endregion

    void Start()
    {
        HCacheManager.Instance.GetWeather(null);
    }

    private void OnApplicationPause(bool isPause)
    {
        if (isPause)
        {
            DlogPauseCollectionHelper.OnApplicationPause();
        }
    }
}
