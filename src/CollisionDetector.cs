using System;
using UnityEngine;

/// <summary>
/// Sits on a car's collider and passes its trigger events on to whoever listens.
/// </summary>
public class CollisionDetector : MonoBehaviour
{
    public BaseCar Owner { get; set; }

    public Action<Collider> onTriggerEnter;
    public Action<Collider> onTriggerStay;
    public Action<Collider> onTriggerExit;

    private void OnTriggerEnter(Collider p_other)
    {
        onTriggerEnter.SafeCall(p_other);
    }

    private void OnTriggerStay(Collider p_other)
    {
        onTriggerStay.SafeCall(p_other);
    }

    private void OnTriggerExit(Collider p_other)
    {
        onTriggerExit.SafeCall(p_other);
    }
}
