using System;
using UnityEngine;

/// <summary>
/// One award row of the rally, arena and PVE rank panels.
/// </summary>
public class RallyAwardItemComponent : MonoBehaviour
{
    public void SetItemInfo(int index, RallyAwardConfig award)
    {
        throw new NotImplementedException();
    }

    public void SetAward(RallyAwardConfig award)
    {
        throw new NotImplementedException();
    }
}
