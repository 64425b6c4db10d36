/*
 * Profile record of an owned upgrade; it adds no fields, so PlayerItem's equality and Update apply
 * as they are.
 */
using System;
using com.branevia.retroracers.model.item.game.upgrade;

namespace com.branevia.retroracers.model.item.player.upgrade
{
    [Serializable]
    public class PlayerUpgrade : PlayerItem
    {
        public PlayerUpgrade()
        {
        }

        public PlayerUpgrade(Upgrade p_upgrade) : base(p_upgrade)
        {
        }
    }
}
