/*
 * Game data for a city: its cup, bonus flag and race ids, counted by NumberOfRaces.
 */
using System.Collections.Generic;

namespace com.branevia.retroracers.model.item.game.city
{
    public class City : GameItem
    {
        public string CupId;
        public bool IsBonus;
        public List<string> RacesIds;

        public int NumberOfRaces
        {
            get { return RacesIds.Count; }
        }
    }
}
