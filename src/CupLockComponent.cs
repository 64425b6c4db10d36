using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The locked-cup popup of the world map: the unlock conditions of a cup, or the ignored-cup text.
/// </summary>
public class CupLockComponent : MonoBehaviour
{
    public void SetInfo(Dictionary<string, List<List<string>>> p_conditions, string p_cupName, bool p_isIgnored = false)
    {
        throw new NotImplementedException();
    }

    public void SetTitleState(bool p_isIgnored)
    {
        throw new NotImplementedException();
    }
}
