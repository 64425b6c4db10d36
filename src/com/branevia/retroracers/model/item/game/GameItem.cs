using UnityEngine;

namespace com.branevia.retroracers.model.item.game
{
    /// <summary>
    /// Base of the game data assets (races, cities, cups, upgrades, cars). ItemId is unique across
    /// every kind, since GameItemContainer keeps them in one dictionary.
    /// </summary>
    public class GameItem : ScriptableObject
    {
        public string ItemId;
        public string ItemName;
    }
}
