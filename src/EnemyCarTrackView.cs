/*
 * Drives the on-track view of an opponent car. It builds the visual model under a "model" child
 * and wires the model's collider, tires, wheels, nitro and brake lights. Each frame it places the
 * car along the track from its normalized distance to the player. The controller must be assigned
 * through Controller or SetController before InitializeModel, which reads it for the model offset,
 * the collision owner and the wheels. CreateDriver leaves the driver disabled, and
 * ActivateCollisionsAfterDelay later subscribes the trigger handlers and, after a random delay,
 * enables the driver and steering. Vanished and Appeared toggle m_shouldUpdate, which gates
 * positioning and rotation and the tire, collider and animation components.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

[SelectionBase]
public class EnemyCarTrackView : TrackObjectPositioner, ICarTrackView
{
    /// <summary>
    /// Reading returns the controller's offset and writing goes through ForceLateralOffset, so the
    /// value lives on the controller; SetPosition adds it to x.
    /// </summary>
    public float LateralOffset
    {
        get { return m_controller.LateralOffset; }
        set { m_controller.ForceLateralOffset(value); }
    }
    public EnemyDriver Driver { get { return m_driver; } }
    public Vector3 Position { get { return m_transform.position; } }
    /// <summary>
    /// True only between Appeared and Vanished; the field starts false, so the car counts as out of
    /// sight until Appeared is first called.
    /// </summary>
    public bool IsInSight { get { return m_shouldUpdate; } }
    public float Length { get { return m_collider.bounds.size.z; } }
    public float Width { get { return m_collider.bounds.size.x; } }

    /// <summary>
    /// Captured at the end of every LateUpdate, whether the car is in sight or not.
    /// </summary>
    public Vector3 LastFramePosition { get; private set; }
    public Bounds LastFrameBounds { get; private set; }

    /// <summary>
    /// The loop distance to the player divided by the player's view distance, as computed in
    /// SetPositionInfo.
    /// </summary>
    public float DistanceToPlayer { get; private set; }

    public float CollisionActivationDelay { get { return m_collisionActivationDelay; } }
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

    [SerializeField]
    private float m_xAngleMultiplier;

    private Rigidbody m_rigidBody;
    private Transform m_model;
    private Transform m_modelInstanceTransform;
    private Collider m_collider;
    private EnemyDriver m_driver;
    private GameObject m_brakeLightGO;
    private bool m_shouldUpdate;
    private NitroAnimationController m_nitroAnimation;
    private EnemyCar m_controller;
    /// <summary>
    /// Used only until InitModelCollisions replaces it with a random value from the configured
    /// range.
    /// </summary>
    private float m_collisionActivationDelay = 2;
    private bool m_playerHitDuring;
    private bool m_playerHitSpeedup;

    public BaseCar Controller
    {
        get { return m_controller; }
        set
        {
            // A controller that is not an EnemyCar is logged and leaves m_controller null, after
            // which the trigger and impact forwards do nothing.
            m_controller = value as EnemyCar;

            if (m_controller == null)
            {
                HDebug.LogError("EnemyCarTrackView received an invalid controller (not an EnemyCar)");
            }
        }
    }

    public bool PlayerHitDuring { get { return m_playerHitDuring; } }
    public bool PlayerHitSpeedup { get { return m_playerHitSpeedup; } }

    /// <summary>
    /// Last position sent to the transform or rigidbody by SetPosition; Setup seeds it with the
    /// position the car spawned at.
    /// </summary>
    private Vector3 m_targetPosition;

    public void InitializeModel(GameObject p_modelPrefab)
    {
        CarModelId = p_modelPrefab.name;

        m_model = transform.Find("model");

        // Only the first existing child is destroyed, so a re-initialized car drops its previous
        // model; Destroy takes effect at the end of the frame.
        if (m_model.childCount > 0)
        {
            GameObject.Destroy(m_model.GetChild(0).gameObject);
        }

        GameObject myModel = GameObject.Instantiate(p_modelPrefab) as GameObject;
        TransformUtils.SetParent(myModel.transform, m_model);
        m_modelInstanceTransform = myModel.transform;

        // In Arena and Ladder races the model is moved inside its parent to the player's local
        // position, pulled back along z by the controller's evaluated distance at the track's
        // reference node percentage.
        if(StaticData.RaceType == RaceType.Arena || StaticData.RaceType == RaceType.Ladder)
        {
            Vector3 playerPosition = RRApplication.Instance.Game.PlayerCar.View.CarTransform.localPosition;
            playerPosition.z -= m_controller.Evaluator.DistanceInMeters(RRApplication.Instance.Track.ReferenceSampler.ReferenceNodePercentage);
            m_modelInstanceTransform.localPosition = playerPosition;
        }

        AnimController = myModel.AddComponent<CarAnimationController>();

        Transform brakeLightTransform = myModel.transform.Find("root/sub_root/brake_lights");

        if (brakeLightTransform != null)
        {
            m_brakeLightGO = brakeLightTransform.gameObject;
        }

        m_nitroAnimation = new NitroAnimationController();
        m_nitroAnimation.InitNitroAnimation(myModel.transform, true);

        // Sets m_collider, which LateUpdate, Length, Width and Bounds read.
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
            // is restored after reparenting.
            debug.transform.parent = transform;
            debug.transform.localPosition = localPosition;
        }
    }

    private void InitModelCollisions(Transform p_model)
    {
        // The first collider found in the model hierarchy supplies the bounds and the trigger
        // events.
        m_collider = p_model.GetComponentInChildren<Collider>();

        ModelCollidable = p_model.GetComponent<CarCollidable>();
        ModelCollidable.Initialize(this);

        CollisionDetector collisionDetector = m_collider.gameObject.GetComponent<CollisionDetector>();

        if (collisionDetector == null)
        {
            collisionDetector = m_collider.gameObject.AddComponent<CollisionDetector>();
        }

        Vector2 collisionDelay = RRApplication.Instance.Configuration.EnemyActivationDelay;

        collisionDetector.Owner = m_controller;
        m_rigidBody = GetComponent<Rigidbody>();

        // The float overload of Random.Range includes both ends, so a configured range of (1, 3)
        // can yield, for example, 2.4 seconds.
        m_collisionActivationDelay = Random.Range(collisionDelay.x, collisionDelay.y);


    }

    /// <summary>
    /// Calling this again adds the handlers to the detector a second time and starts a second
    /// timer.
    /// </summary>
    public void ActivateCollisionsAfterDelay()
    {
        CollisionDetector collisionDetector = m_collider.gameObject.GetComponent<CollisionDetector>();

        collisionDetector.onTriggerEnter += OnTriggerEnter;
        collisionDetector.onTriggerStay += OnTriggerStay;
        collisionDetector.onTriggerExit += OnTriggerExit;

        StartCoroutine(ActivateCollisionCoroutine(m_collisionActivationDelay));
    }

    private IEnumerator ActivateCollisionCoroutine(float p_delay)
    {
        // Driver must exist by the time the delay ends, because it is enabled here; CreateDriver
        // leaves it disabled so the car does not drive before then.
        yield return new WaitForSeconds(p_delay);

        Driver.enabled = true;
        Driver.RecalculateHoverTimer();
        m_controller.ShouldSteer = true;
    }

    public void JustCollided()
    {
        m_controller.SetSteeringFactor(1);
    }

    public void SetTurningDirection(float p_direction)
    {

    }

    public void SetBrakeLightOn(bool p_on)
    {
        // Changes are ignored while the game is paused and for models without a
        // root/sub_root/brake_lights node.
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

    public void SetController(EnemyCar p_car)
    {
        m_controller = p_car;
    }

    public void CreateDriver(EnemyCar p_car)
    {
        // Reuses an EnemyDriver already on this object or adds one, then rebinds it to the given
        // car and its driver data.
        if (m_driver == null)
        {
            if (gameObject.GetComponent<EnemyDriver>() != null)
            {
                m_driver = gameObject.GetComponent<EnemyDriver>();
            }
            else
            {
                m_driver = gameObject.AddComponent<EnemyDriver>();
            }
        }

        m_driver.SetController(p_car);
        m_driver.SetData(p_car.DriverData);
        m_driver.enabled = false;

        // The property manager is read from m_controller rather than from p_car.
        EnemyCarPropertyManager epm = m_controller.PropertyManager as EnemyCarPropertyManager;
        epm.Driver = m_driver;
    }


    protected override void LateUpdate()
    {
        // Only while in sight does the base positioner run and the model turn to face along the
        // segment from node 1 to node 2.
        if (m_shouldUpdate)
        {
            base.LateUpdate();

            if (m_model != null)
            {
                Quaternion rotation = Quaternion.LookRotation(m_node2Transform.position - m_node1Transform.position);
                m_model.localRotation = rotation;
            }
        }

        // Recorded on every frame, including while hidden, when the position is the parked point
        // set by Vanished.
        LastFramePosition = transform.position;
        LastFrameBounds = m_collider.bounds;
    }

    public void SetPositionInfo(float p_playerPercent, float p_playerViewDistance, float p_enemyPositionPercent)
    {
        float distance = CurvePosition.LoopDistance(p_playerPercent, p_enemyPositionPercent);
        // Example: a loop distance of 0.05 with a view distance of 0.2 gives 0.25, which becomes
        // both the positioner's last offset and DistanceToPlayer.
        distance /= p_playerViewDistance;
        m_lastOffset = distance;

        DistanceToPlayer = distance;
    }

    public void SetAngle(Vector3 p_angle)
    {
        // Builds Euler angles in degrees from the normalized node direction: x is scaled by
        // m_xAngleMultiplier, y is taken from p_angle, and z keeps the direction's z component.
        Vector3 direction = (m_node2Transform.position - m_node1Transform.position).normalized;
        direction.x *= m_xAngleMultiplier;
        direction.y = p_angle.y;
        // Using deltaTime as the Lerp factor moves only a fraction of the remaining way per call,
        // about 1/60 of it at 60 fps.
        m_transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.Euler(direction), TimeManager.deltaTime);
    }

    protected override void Setup()
    {
        m_transform = transform;

        m_targetPosition = transform.position;

        // Outside Endless races the car starts at the last path node; the node indexes are set up
        // only after this start position is chosen.
        if (StaticData.RaceType != RaceType.Endless)
        {
            m_transform.position = RRApplication.Instance.Track.GetLastPathNodeTransform().position;
        }
        else
        {

        }

        StartNodeIndexes();
        UpdateNodePositions();
    }

    protected override void SetPosition(float p_offset, bool p_shouldLerp = false)
    {
        // Hidden cars are not moved, so they stay at the point where Vanished parked them.
        if (!m_shouldUpdate)
        {
            return;
        }

        // The offset is scaled by 250 into z; for example, an offset of 0.4 gives z = 100, and the
        // track position at that z supplies x and y.
        float z = p_offset * 250;

        Vector3 pos = GetObjectPosition(z);

        pos.z = z;
        pos.x += LateralOffset;

        m_targetPosition.z = pos.z;
        m_targetPosition.x = pos.x;
        m_targetPosition.y = pos.y;

        // With a rigidbody the move goes through MovePosition so the physics step carries it;
        // without one the transform is set directly.
        if (m_rigidBody == null)
        {
            m_transform.position = m_targetPosition;
        }
        else
        {
            m_rigidBody.MovePosition(m_targetPosition);
        }
    }

    public void Vanished()
    {
        m_shouldUpdate = false;
        // Parks the car far off the track at a point that depends on DebugId; for example, DebugId
        // 2 gives (-900, -900, -900).
        m_transform.position = Vector3.one * (-1000f + m_controller.DebugId * 50f);
        EnableTires(false);
        ModelCollidable.SetColliderState(false);

        AnimController.Disable();
    }

    public void Appeared()
    {
        m_shouldUpdate = true;
        EnableTires(true);
        ModelCollidable.SetColliderState(true);

        AnimController.Enable(true);
    }

    private void EnableTires(bool p_value)
    {
        // Both tire notifiers, the tire listener and the wheel spinner are switched together.
        TireListener.LeftTireNotifier.enabled = p_value;
        TireListener.RightTireNotifier.enabled = p_value;
        TireListener.enabled = p_value;
        Wheels.enabled = p_value;
    }

    /// <summary>
    /// Each trigger callback is forwarded only while a controller is set.
    /// </summary>
    void OnTriggerExit(Collider p_other)
    {
        if (m_controller != null)
        {
            m_controller.CollidedExit(p_other);
        }
    }

    void OnTriggerStay(Collider p_other)
    {
        if (m_controller != null)
        {
            m_controller.CollidedStay(p_other);
        }
    }

    void OnTriggerEnter(Collider p_other)
    {
        if (m_controller != null)
        {
            m_controller.Collided(p_other);
        }
    }

    public void ApplyLateralImpact(float p_force, float p_sign)
    {
        if (m_controller != null)
        {
            m_controller.ApplyLateralImpact(p_force, p_sign);
        }
    }

    public void ApplyBackwardsImpact(float p_force)
    {
        if (m_controller != null)
        {
            // A backward impact reaches the controller as a speed boost of p_force, with false as
            // the second argument.
            m_controller.ApplySpeedBoost(p_force, false);
        }
    }

    public void DoBackCollisionByPlayer()
    {
        // PlayerHitDuring clears after 3 seconds and PlayerHitSpeedup after 0.4 seconds. A
        // repeated hit does not stop the earlier timers, so an earlier timer can clear a flag
        // before the new hit's full window ends.
        m_playerHitDuring = true;
        m_playerHitSpeedup = true;

        StartCoroutine(PlayerHitDuringCR());
        StartCoroutine(PlayerHitSpeedupCR());
    }

    IEnumerator PlayerHitDuringCR()
    {
        yield return new WaitForSeconds(3);
        m_playerHitDuring = false;
    }

    IEnumerator PlayerHitSpeedupCR()
    {
        yield return new WaitForSeconds(0.4f);
        m_playerHitSpeedup = false;
    }
}
