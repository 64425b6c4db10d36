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

    public void InitializeModel(GameObject p_modelPrefab)
    {
        throw new NotImplementedException();
    }

    public void ApplyLateralImpact(float p_force, float p_sign)
    {
        throw new NotImplementedException();
    }

    public void SetTurningDirection(float p_direction)
    {
        throw new NotImplementedException();
    }

    public void SetBrakeLightOn(bool p_on)
    {
        throw new NotImplementedException();
    }

    public void SetNitroOn(bool p_on)
    {
        throw new NotImplementedException();
    }

    public void PlayNitroSmoke()
    {
        throw new NotImplementedException();
    }

    public void DisableColliders()
    {
        throw new NotImplementedException();
    }

    public void SetVerticalOffset(float p_offset)
    {
        throw new NotImplementedException();
    }

    public void ResetPosition(float p_time)
    {
        throw new NotImplementedException();
    }

    public void PlayBlink(float p_time)
    {
        throw new NotImplementedException();
    }

    public void StopBlink()
    {
        throw new NotImplementedException();
    }
}
