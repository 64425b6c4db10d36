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
        m_collider = GetComponent<Collider>();
        AnimController = GetComponent<CarAnimationController>();
        ModelCollidable = GetComponent<CarCollidable>();
        TireListener = GetComponent<TireBoundsListener>();
    }

    /// <summary>
    /// The car's model goes under this object (a car without art has none); the collidable is told
    /// whose car it is.
    /// </summary>
    public void InitializeModel(GameObject p_modelPrefab)
    {
        CarModelId = StaticData.CarId;
        if (p_modelPrefab != null)
        {
            m_modelInstanceTransform = Instantiate(p_modelPrefab, transform).transform;
        }
        ModelCollidable.Initialize(this);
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
    /// Drives the player car each frame and places the view: on the curve, moved sideways by the
    /// lateral offset; the tires follow the offset to tell grass from road.
    /// </summary>
    private void Update()
    {
        if (m_controller == null)
            return;
        LastFramePosition = transform.position;
        LastFrameBounds = m_collider.bounds;
        m_controller.Update();
        if (m_modelInstanceTransform != null)
            m_modelInstanceTransform.localPosition = new Vector3(m_controller.LateralOffset, VerticalOffset, 0f);
        TireListener.LeftTireNotifier.Offset = m_controller.LateralOffset - Width * 0.5f;
        TireListener.RightTireNotifier.Offset = m_controller.LateralOffset + Width * 0.5f;
    }

    private void LateUpdate()
    {
        if (m_controller != null)
            m_controller.LateUpdate();
    }
}
