using System;
using UnityEngine;

/// <summary>
/// Fits the add-fuel effect of the HUD to the number of fuel units shown.
/// </summary>
public class FuelFxAutoFitComponent : MonoBehaviour
{
    public int FuelUnits { get; private set; }

    /// <summary>   The refuel effect spans as many gauge units as the tank shows.   **/
    public void UpdateContent(int p_fuelUnits)
    {
        FuelUnits = p_fuelUnits;
    }
}
