using System;
using UnityEngine;

/// <summary>
/// View of the player's car on the track: the car model under the camera rig, its collider, tire
/// listener, buffs and animations.
/// </summary>
public class PlayerCarTrackView : MonoBehaviour, ICarTrackView
{
    private BaseCar m_controller;
    private Collider m_collider;
    private Transform m_modelInstanceTransform;

    public BaseCar Controller
    {
        get { return m_controller; }
        set { m_controller = value; }
    }

    public string CarModelId { get; private set; }
    public CarAnimationController AnimController { get; private set; }
    public CarCollidable ModelCollidable { get; private set; }
    public TireBoundsListener TireListener { get; private set; }
    public ModifyMaxSppedBuff ModifyMaxSpeedBuff { get; private set; }
    public InvincibleBuff InvincibleBuff { get; private set; }
    public MagnetBuff MagnetBuff { get; private set; }

    public Vector3 LastFramePosition { get; private set; }
    public Bounds LastFrameBounds { get; private set; }

    public Transform CarTransform { get { return transform; } }
    public Transform ModelTransform { get { return m_modelInstanceTransform; } }

    public float Width { get { return m_collider.bounds.size.x; } }
    public float Length { get { return m_collider.bounds.size.z; } }
    public Bounds Bounds { get { return m_collider.bounds; } }

    public float LateralOffset
    {
        get { return m_controller.LateralOffset; }
        set { m_controller.ForceLateralOffset(value); }
    }

    public float TurningDirection { get; private set; }
    public bool IsBrakeLightOn { get; private set; }
    public bool IsNitroOn { get; private set; }
    public bool IsBlinking { get; private set; }
    public float VerticalOffset { get; private set; }

    private void Awake()
    {
        AnimController = GetComponent<CarAnimationController>();
        TireListener = GetComponent<TireBoundsListener>();
        // The pickups find these buffs on the view and restart them.
        ModifyMaxSpeedBuff = GetComponent<ModifyMaxSppedBuff>() ?? gameObject.AddComponent<ModifyMaxSppedBuff>();
        InvincibleBuff = GetComponent<InvincibleBuff>() ?? gameObject.AddComponent<InvincibleBuff>();
        MagnetBuff = GetComponent<MagnetBuff>() ?? gameObject.AddComponent<MagnetBuff>();
    }

    /// <summary>
    /// The car's model goes under this object; its collider is the car's, and its contacts go to
    /// the player's car.
    /// </summary>
    public void InitializeModel(GameObject p_modelPrefab)
    {
        CarModelId = StaticData.CarId;
        m_modelInstanceTransform = Instantiate(p_modelPrefab, transform).transform;
        m_collider = m_modelInstanceTransform.GetComponentInChildren<Collider>();
        ModelCollidable = m_modelInstanceTransform.GetComponent<CarCollidable>();
        ModelCollidable.Initialize(this);
        CollisionDetector detector = m_collider.gameObject.GetComponent<CollisionDetector>() ?? m_collider.gameObject.AddComponent<CollisionDetector>();
        detector.Owner = m_controller;
        detector.onTriggerEnter += m_controller.Collided;
        detector.onTriggerStay += m_controller.CollidedStay;
        detector.onTriggerExit += m_controller.CollidedExit;
        TireListener.Initialize();
    }

    public void ApplyLateralImpact(float p_force, float p_sign)
    {
        m_controller.ApplyLateralImpact(p_force, p_sign);
    }

    public void SetTurningDirection(float p_direction)
    {
        TurningDirection = p_direction;
    }

    public void SetBrakeLightOn(bool p_on)
    {
        IsBrakeLightOn = p_on;
    }

    public void SetNitroOn(bool p_on)
    {
        IsNitroOn = p_on;
    }

    /// <summary>   Nitro pressed with none left: a puff of smoke, no boost.   **/
    public void PlayNitroSmoke()
    {
        AnimController.OverridePlay(ECarAnimation.ShakeWeak);
    }

    public void DisableColliders()
    {
        ModelCollidable.SetColliderState(false);
    }

    public void SetVerticalOffset(float p_offset)
    {
        VerticalOffset = p_offset;
    }

    /// <summary>   Puts the car back in the middle of the road after p_time seconds.   **/
    public void ResetPosition(float p_time)
    {
        StartCoroutine(ResetPositionCR(p_time));
    }

    private System.Collections.IEnumerator ResetPositionCR(float p_time)
    {
        if (p_time > 0f)
            yield return new WaitForSeconds(p_time);
        m_controller.ForceLateralOffset(0f);
    }

    /// <summary>   The car blinks for p_time seconds, or until StopBlink when p_time is 0.   **/
    public void PlayBlink(float p_time)
    {
        IsBlinking = true;
        if (p_time > 0f)
            Invoke("StopBlink", p_time);
    }

    public void StopBlink()
    {
        IsBlinking = false;
    }

    /// <summary>
    /// Drives the player car each frame and places the view at the near end of the road, moved
    /// sideways by the lateral offset (the road scrolls past it); the tires follow the offset to
    /// tell grass from road.
    /// </summary>
    private void Update()
    {
        if (m_controller == null)
            return;
        LastFramePosition = transform.position;
        LastFrameBounds = m_collider.bounds;
        m_controller.Update();
        transform.localPosition = new Vector3(m_controller.LateralOffset, VerticalOffset, 0f);
        TireListener.LeftTireNotifier.Offset = m_controller.LateralOffset - Width * 0.5f;
        TireListener.RightTireNotifier.Offset = m_controller.LateralOffset + Width * 0.5f;
    }

    private void LateUpdate()
    {
        if (m_controller != null)
            m_controller.LateUpdate();
    }
}
