using UnityEngine;

/// <summary>
/// Something a car can hit. The fields tell the player car how a prop hit changes its speed and
/// pushes it sideways.
/// </summary>
public abstract class Collidable : MonoBehaviour
{
    public enum Type
    {
        Car,
        Prop,
        PropCar
    }

    public float SpeedBoost;
    public bool OverrideSpeed;
    public bool LateralImpact;
    public float LateralForce;

    public Transform Transform { get; private set; }

    public abstract Type type { get; }

    protected virtual void Awake()
    {
        Transform = transform;
    }

    /// <summary>
    /// Called on every contact with a car; subclasses react to it.
    /// </summary>
    public virtual void Collided()
    {
    }
}
