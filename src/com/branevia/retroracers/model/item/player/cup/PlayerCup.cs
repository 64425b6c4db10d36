/*
 * Profile record of an owned cup, with how often it was raced and the summed race time.
 */
using System;
using com.branevia.retroracers.model.item.game.cup;

namespace com.branevia.retroracers.model.item.player.cup
{
    [Serializable]
    public class PlayerCup : PlayerItem
    {
        public int TimesRaced;
        public float TotalCupRaceTime;

        public PlayerCup()
        {
        }

        public PlayerCup(Cup p_cup) : base(p_cup)
        {
        }

        /// <summary>
        /// Copies the base fields, then the race count and total time only when p_other is a
        /// PlayerCup.
        /// </summary>
        public override void Update(PlayerItem p_other)
        {
            base.Update(p_other);
            PlayerCup other = p_other as PlayerCup;
            if (other == null) return;
            TimesRaced = other.TimesRaced;
            TotalCupRaceTime = other.TotalCupRaceTime;
        }
    }
}
