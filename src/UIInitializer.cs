/*
 * Activates the listed objects in Start, waits FramesUntilDeactivation frames, then deactivates
 * them. After one more frame it reports done to the RRMap and RRApplication helpers it registered
 * with. Those helpers can then tell when every such initializer has finished its one-time
 * activation pass.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class UIInitializer : MonoBehaviour
{
    public int FramesUntilDeactivation = 1;
    public List<GameObject> ObjectsToActivate;

    void Start()
    {
        for (int i = 0; i < ObjectsToActivate.Count; i++)
        {
            var go = ObjectsToActivate[i];

            if (go != null)
                go.SetActive(true);
        }

        // Each increment here is balanced by the report at the end of the coroutine, but only if
        // the same instances exist at both times.
        if(RRMap.Instance != null)
            RRMap.Instance.UIInitHelper.IncrementInitializerCount();

        if(RRApplication.Instance != null)
            RRApplication.Instance.UIInitHelper.IncrementInitializerCount();

        this.StartCoroutine(ActivationCoroutine());
    }

    IEnumerator ActivationCoroutine()
    {
        // With 0 or a negative value, deactivation happens in the same frame as Start.
        for (int i = 0; i < FramesUntilDeactivation; i++)
            yield return null;
        for (int i = 0; i < ObjectsToActivate.Count; i++)
        {
            var go = ObjectsToActivate[i];

            if (go != null)
                go.SetActive(false);
        }

        yield return null;

        if (RRMap.Instance != null)
            RRMap.Instance.UIInitHelper.ReportInitializerDone();

        if (RRApplication.Instance != null)
            RRApplication.Instance.UIInitHelper.ReportInitializerDone();
    }
}
