using System;
using UnityEngine;

/// <summary>
/// Scene component holding the shared assets and prefabs of the map and race scenes.
/// </summary>
public class ResourceMapper : MonoBehaviour
{
    private static ResourceMapper m_instance;

    /// <summary>The scene's mapper, set in Awake; null when the scene has none.</summary>
    public static ResourceMapper Instance
    {
        get { return m_instance; }
    }

    [Header("Cars")]
    public CarModelDataList CarModelList;
    public CarData BasePlayerData;
    public NitroEngineData BaseNitroData;
    public SlopeEngineData BaseSlopeEngineData;
    public DriftFrictionData DriftFrictionData;
    public CarMotorSoundsDataList MotorSoundsData;

    [Header("Prefabs")]
    public Transform EnemyCarPrefab;
    public GameObject EnemyDebugInfoPrefab;
    public MinimapPrefabList MinimapPrefabs;
    public ParticleList Particles;

    private void Awake()
    {
        m_instance = this;
    }

    private void OnDestroy()
    {
        if (m_instance == this)
            m_instance = null;
    }

    [Serializable]
    public class MinimapPrefabList
    {
        public GameObject EnemyPrefab;
        public GameObject FirstPlacePrefab;
    }

    [Serializable]
    public class ParticleList
    {
        public ParticlePrefab FrontalCollisionParticle;
        public ParticlePrefab LateralCollisionParticle;
    }

    [Serializable]
    public class ParticlePrefab
    {
        public GameObject Prefab;

        /// <summary>
        /// A new copy of the prefab under p_parent at the world position p_position. The caller
        /// activates it.
        /// </summary>
        public GameObject Spawn(Transform p_parent, Vector3 p_position)
        {
            GameObject go = UnityEngine.Object.Instantiate(Prefab, p_position, Quaternion.identity);
            go.transform.SetParent(p_parent, true);
            return go;
        }
    }
}
