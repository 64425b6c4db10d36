/*
 * Game data for one race: its cup and city, lap, coin and token counts, distance, finish line and
 * minimap layout.
 */
using System.Collections.Generic;
using UnityEngine;

namespace com.branevia.retroracers.model.item.game.race
{
    public class Race : GameItem
    {
        public string CupId;
        public string CityId;
        public int NumberOfLaps;
        public int NumberOfCoins;
        public int TokenPrize;
        public float RaceDistance;
        public float FinishLinePercentage;
        public float MinimapRotation;
        public List<Vector3> MinimapPoints;
    }
}
