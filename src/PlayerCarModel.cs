using System;
using com.branevia.retroracers.model.item.player;

/// <summary>
/// A car the player owns.
/// </summary>
[Serializable]
public class PlayerCarModel : PlayerItem
{
    public PlayerCarModel()
    {
    }

    public PlayerCarModel(CarModel p_carModel) : base(p_carModel)
    {
    }
}
