/*
 * Profile record of an owned city, adding the bonus popup flag to PlayerItem's fields.
 */
using System;
using com.branevia.retroracers.model.item.game.city;

namespace com.branevia.retroracers.model.item.player.city
{
    [Serializable]
    public class PlayerCity : PlayerItem
    {
        /// <summary>Set once the player has seen the popup for this bonus city.</summary>
        public bool IsBonusAndSeenPopup;

        public PlayerCity()
        {
        }

        public PlayerCity(City p_city) : base(p_city)
        {
        }

        /// <summary>
        /// The base fields are copied first; the popup flag is copied only when p_other is a
        /// PlayerCity, otherwise it keeps its value.
        /// </summary>
        public override void Update(PlayerItem p_other)
        {
            base.Update(p_other);
            PlayerCity other = p_other as PlayerCity;
            if (other == null) return;
            IsBonusAndSeenPopup = other.IsBonusAndSeenPopup;
        }
    }
}
