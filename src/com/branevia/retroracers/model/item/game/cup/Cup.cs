using System.Collections.Generic;

namespace com.branevia.retroracers.model.item.game.cup
{
    public class Cup : GameItem
    {
        public List<string> CityIds;
        /// <summary>Id of the car the cup awards; empty when it awards none.</summary>
        public string PrizeCar;
    }
}
