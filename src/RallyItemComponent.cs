using System;
using UnityEngine;

/// <summary>
/// One rally card of the rally selection view.
/// </summary>
public class RallyItemComponent : MonoBehaviour
{
    public void SetRallyInfo(RallyConfig p_config, Transform p_owner, int p_index)
    {
        throw new NotImplementedException();
    }
}
