using UnityEngine;

/// <summary>
/// Runs a named UI call ("_call_lastlap_positive", "_call_results_after_share", ...) under a root
/// object: every Animation below the root that holds a clip of that name plays it.
/// </summary>
public class CallManager
{
    private GameObject m_root;

    public CallManager(GameObject p_root)
    {
        m_root = p_root;
    }

    public void Call(string p_callName)
    {
        foreach (Animation animation in m_root.GetComponentsInChildren<Animation>(true))
        {
            if (animation[p_callName] != null)
            {
                animation.Play(p_callName);
            }
        }
    }
}
