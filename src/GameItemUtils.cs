/*
 * Collects the races of a cup by walking its CityIds in order and then each city's RacesIds.
 * Cities whose id contains "tutorial" are skipped. A race id missing from the container's lookup
 * adds a null to the list rather than being skipped.
 */
using System.Collections.Generic;
using UnityEngine;

using com.branevia.retroracers.model.item.game;
using com.branevia.retroracers.model.item.game.cup;
using com.branevia.retroracers.model.item.game.city;
using com.branevia.retroracers.model.item.game.race;

public static class GameItemUtils 
{
    public static List<Race> GetAllRacesInCup(Cup p_cup)
    {
        List<Race> races = new List<Race>();
        for (int cupIt = 0; cupIt < p_cup.CityIds.Count; cupIt++)
        {
            City city = GameItemContainer.Instance.GetGameItem<City>(p_cup.CityIds[cupIt]);
            if (city.ItemId.Contains("tutorial"))
                continue;
            for (int raceIt = 0; raceIt < city.RacesIds.Count; raceIt++)
            {
                races.Add(GameItemContainer.Instance.GetGameItem<Race>(city.RacesIds[raceIt]));
            }
        }
        return races;
    }
}
