using System;
using UnityEngine;

/// <summary>
/// Fits the add-fuel effect of the HUD to the number of fuel units shown.
/// </summary>
public class FuelFxAutoFitComponent : MonoBehaviour
{
    public void UpdateContent(int p_fuelUnits)
    {
        throw new NotImplementedException();
    }
}
