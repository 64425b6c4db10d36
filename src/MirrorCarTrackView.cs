/*
 * Places a mirror car on the track in the same way as the opponent view. The model is built under
 * a "model" child and shifted to the player's local position less the controller's evaluated
 * distance, and each frame the car sits at a z derived from its normalized distance to the player.
 * Unlike the opponent view it has no driver, rigidbody or activation delay, it writes the
 * transform directly, and hiding it leaves its collider on. The MirrorCar controller must be
 * assigned before InitializeModel, which reads it for the model offset, the collision owner and
 * the wheels.
 */
using UnityEngine;

[SelectionBase]
public class MirrorCarTrackView : TrackObjectPositioner, ICarTrackView
{
    /// <summary>
    /// Reading returns the controller's offset and writing goes through ForceLateralOffset;
    /// SetPosition adds this value to x.
    /// </summary>
    public float LateralOffset
    {
        get { return m_controller.LateralOffset; }
        set { m_controller.ForceLateralOffset(value); }
    }
    public Vector3 Position { get { return m_transform.position; } }
    /// <summary>
    /// True only between Appeared and Vanished; the field starts false.
    /// </summary>
    public bool IsInSight { get { return m_shouldUpdate; } }
    public float Length { get { return m_collider.bounds.size.z; } }
    public float Width { get { return m_collider.bounds.size.x; } }

    /// <summary>
    /// Set at the end of every LateUpdate, whether the car is in sight or not.
    /// </summary>
    public Vector3 LastFramePosition { get; private set; }
    public Bounds LastFrameBounds { get; private set; }

    public float DistanceToPlayer { get; private set; }
    public WheelSpinner Wheels { get; private set; }

    public CarAnimationController AnimController
    {
        get;
        private set;
    }
    public string CarModelId
    {
        get;
        private set;
    }
    public CarCollidable ModelCollidable
    {
        get;
        private set;
    }
    public TireBoundsListener TireListener
    {
        get;
        private set;
    }

    public Transform CarTransform { get { return m_transform; } }
    public Bounds Bounds { get { return m_collider.bounds; } }

    public Transform ModelTransform
    {
        get { return m_modelInstanceTransform; }
    }

    public ModifyMaxSppedBuff ModifyMaxSpeedBuff
    {
        get { return null; }
    }
    public InvincibleBuff InvincibleBuff
    {
        get { return null; }
    }
    
    public MagnetBuff MagnetBuff
    {
        get { return null; }
    }
    
    private Transform m_model;
    private Transform m_modelInstanceTransform;
    private Collider m_collider;
    private GameObject m_brakeLightGO;
    private bool m_shouldUpdate;
    private NitroAnimationController m_nitroAnimation;
    private MirrorCar m_controller;

    public BaseCar Controller
    {
        get { return m_controller; }
        set
        {
            // A controller of another type is logged and leaves m_controller null.
            m_controller = value as MirrorCar;

            if (m_controller == null)
            {
                HDebug.LogError("MirrorCarTrackView received an invalid controller (not an MirrorCar)");
            }
        }
    }

    private Vector3 m_targetPosition;

    public void InitializeModel(GameObject p_modelPrefab)
    {
        CarModelId = p_modelPrefab.name;

        m_model = transform.Find("model");

        // Only the first existing child is destroyed before the new model is added.
        if (m_model.childCount > 0)
        {
            GameObject.Destroy(m_model.GetChild(0).gameObject);
        }

        GameObject myModel = GameObject.Instantiate(p_modelPrefab) as GameObject;
        TransformUtils.SetParent(myModel.transform, m_model);
        m_modelInstanceTransform = myModel.transform;

        // The model is always shifted to the player's local position, pulled back along z by the
        // controller's evaluated distance at the reference node percentage, with no race type
        // check.
        Vector3 playerPosition = RRApplication.Instance.Game.PlayerCar.View.CarTransform.localPosition;
        playerPosition.z -= m_controller.Evaluator.DistanceInMeters(RRApplication.Instance.Track.ReferenceSampler.ReferenceNodePercentage);
        m_modelInstanceTransform.localPosition = playerPosition;

        AnimController = myModel.AddComponent<CarAnimationController>();

        Transform brakeLightTransform = myModel.transform.Find("root/sub_root/brake_lights");

        if (brakeLightTransform != null)
        {
            m_brakeLightGO = brakeLightTransform.gameObject;
        }

        m_nitroAnimation = new NitroAnimationController();
        m_nitroAnimation.InitNitroAnimation(myModel.transform, true);

        InitModelCollisions(myModel.transform);

        TireListener = gameObject.GetComponent<TireBoundsListener>();
        TireListener.Initialize();

        Wheels = GetComponent<WheelSpinner>();

        // An existing WheelSpinner is kept as is; only a newly added one is bound to this model
        // and controller.
        if (Wheels == null)
        {
            Wheels = gameObject.AddComponent<WheelSpinner>();
            Wheels.Initialize(myModel.transform, m_controller);
        }


        if (RRApplication.Instance.Configuration.ShowEnemyDebug)
        {
            GameObject debug = GameObject.Instantiate(RRApplication.Instance.Resources.EnemyDebugInfoPrefab) as GameObject;
            Vector3 localPosition = debug.transform.localPosition;
            // Assigning parent alone keeps the world position, so the prefab's own local position
            // is restored afterwards.
            debug.transform.parent = transform;
            debug.transform.localPosition = localPosition;
        }
    }

    private void InitModelCollisions(Transform p_model)
    {
        // The first collider in the model hierarchy supplies the bounds read by LateUpdate,
        // Length, Width and Bounds.
        m_collider = p_model.GetComponentInChildren<Collider>();

        ModelCollidable = p_model.GetComponent<CarCollidable>();
        ModelCollidable.Initialize(this);

        CollisionDetector collisionDetector = m_collider.gameObject.GetComponent<CollisionDetector>();

        if (collisionDetector == null)
        {
            collisionDetector = m_collider.gameObject.AddComponent<CollisionDetector>();
        }

        // No trigger handlers are subscribed here; the detector only gets the mirror car as its
        // Owner.
        collisionDetector.Owner = m_controller;
    }

    public void SetTurningDirection(float p_direction)
    {

    }

    public void SetBrakeLightOn(bool p_on)
    {
        // Ignored while the game is paused or when the model has no brake_lights node.
        if (m_brakeLightGO != null && !TimeManager.isPaused)
        {
            m_brakeLightGO.SetActive(p_on);
        }
    }

    public void SetNitroOn(bool p_on)
    {
        m_nitroAnimation.SetNitroOn(p_on);
    }

    public void PlayNitroSmoke()
    {
       
    }


    protected override void LateUpdate()
    {
        // Only while in sight does the base positioner run and the model turn to face from node 1
        // toward node 2.
        if (m_shouldUpdate)
        {
            base.LateUpdate();

            if (m_model != null)
            {
                Quaternion rotation = Quaternion.LookRotation(m_node2Transform.position - m_node1Transform.position);
                m_model.localRotation = rotation;
            }
        }

        LastFramePosition = transform.position;
        LastFrameBounds = m_collider.bounds;
    }

    public void SetPositionInfo(float p_playerPercent, float p_playerViewDistance, float p_enemyPositionPercent)
    {
        // Example: a loop distance of 0.05 with a view distance of 0.2 gives 0.25, which is stored
        // as both the last offset and DistanceToPlayer.
        float distance = CurvePosition.LoopDistance(p_playerPercent, p_enemyPositionPercent);
        distance /= p_playerViewDistance;
        m_lastOffset = distance;

        DistanceToPlayer = distance;
    }

    protected override void Setup()
    {
        m_transform = transform;
        // The car starts at the world origin before its node indexes and node positions are set
        // up.
        m_transform.position = Vector3.zero;

        StartNodeIndexes();
        UpdateNodePositions();
    }

    protected override void SetPosition(float p_offset, bool p_shouldLerp = false)
    {
        // Hidden cars keep their parked position.
        if (!m_shouldUpdate)
        {
            return;
        }

        // For example, an offset of -0.2 gives z = -50, and the track position at that z supplies
        // x and y.
        float z = p_offset * 250;

        Vector3 pos = GetObjectPosition(z);

        pos.z = z;
        pos.x += LateralOffset;

        // Without a rigidbody, the position is written straight to the transform.
        m_transform.position = pos;
    }

    public void Vanished()
    {
        m_shouldUpdate = false;
        // Every mirror car parks at the same point, (-1000, -1000, -1000); unlike the opponent
        // view, its collider is not switched off here.
        m_transform.position = Vector3.one * -1000;
        EnableTires(false);

        AnimController.Disable();
    }

    public void Appeared()
    {
        m_shouldUpdate = true;
        EnableTires(true);

        AnimController.Enable(true);
    }

    private void EnableTires(bool p_value)
    {
        // The tire notifiers, the listener and the wheel spinner are switched together.
        TireListener.LeftTireNotifier.enabled = p_value;
        TireListener.RightTireNotifier.enabled = p_value;
        TireListener.enabled = p_value;
        Wheels.enabled = p_value;
    }

    /// <summary>
    /// Lateral impacts have no effect on a mirror car.
    /// </summary>
    public void ApplyLateralImpact(float p_force, float p_sign)
    {
        
    }

}
