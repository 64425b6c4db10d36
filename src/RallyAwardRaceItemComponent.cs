using System;
using UnityEngine;

/// <summary>
/// One race row of the rally award detail panel.
/// </summary>
public class RallyAwardRaceItemComponent : MonoBehaviour
{
    public void Init(RallyRaceInfo raceInfo)
    {
        throw new NotImplementedException();
    }
}
