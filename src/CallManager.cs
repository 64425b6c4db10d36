using System;
using UnityEngine;

/// <summary>
/// Runs a named UI call ("_call_lastlap_positive", "_call_results_after_share", ...) under a root
/// object.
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
        throw new NotImplementedException();
    }
}
