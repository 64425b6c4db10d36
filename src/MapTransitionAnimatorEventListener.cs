/*
 * Relays FinishedTransition calls to the OnFinishedTransition callback through SafeCall.
 */
using UnityEngine;

public class MapTransitionAnimatorEventListener : MonoBehaviour
{
    public UnityEngine.Events.UnityAction OnFinishedTransition;

    public void FinishedTransition()
    {
        OnFinishedTransition.SafeCall();
    }
}
