using System;
using System.Collections.Generic;

namespace com.branevia.retroracers.model.item.game.upgrade
{
    public class Upgrade : GameItem
    {
        /// <summary>The bit this upgrade sets in UpgradeManager's active-upgrades mask.</summary>
        public int BitMaskValue;
        public List<UpgradeValues> UpgradeNumbers;

        /// <summary>A stat bonus: Value is added to the car's bonus for Type.</summary>
        [Serializable]
        public class UpgradeValues
        {
            public UpgradeType Type;
            public float Value;
        }
    }
}
