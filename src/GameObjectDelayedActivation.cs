/*
 * Activates TargetObject ActivationDelay seconds after this component starts, waiting in scaled
 * time through WaitForSeconds.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameObjectDelayedActivation : MonoBehaviour
{
    public GameObject TargetObject;
    public float ActivationDelay = 1.0f;

    private void Start()
    {
        StartCoroutine(ActivateWithDelay(ActivationDelay));
    }

    private System.Collections.IEnumerator ActivateWithDelay(float p_delay)
    {
        // If this object is deactivated before the wait ends, the coroutine stops and the target
        // is not activated.
        yield return new WaitForSeconds(p_delay);
        TargetObject.SetActive(true);
    }
}
