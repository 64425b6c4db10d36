using System;
using com.branevia.retroracers.model.item.game;

namespace com.branevia.retroracers.model.item.player
{
    /// <summary>
    /// What the profile keeps of a game item the player owns. Serialized with the profile (binary
    /// and JSON), so the state lives in public fields. Two player items of the same type and ItemId
    /// are equal, so lists from two profiles can be merged by item.
    /// </summary>
    [Serializable]
    public class PlayerItem
    {
        public string ItemId;
        public string ItemName;
        public string BaseGameItemId;

        public PlayerItem()
        {
        }

        public PlayerItem(GameItem p_gameItem)
        {
            ItemId = p_gameItem.ItemId;
            ItemName = p_gameItem.ItemName;
            BaseGameItemId = p_gameItem.ItemId;
        }

        /// <summary>Copies the other item's state into this one.</summary>
        public virtual void Update(PlayerItem p_other)
        {
            ItemId = p_other.ItemId;
            ItemName = p_other.ItemName;
            BaseGameItemId = p_other.BaseGameItemId;
        }

        public override bool Equals(object obj)
        {
            PlayerItem other = obj as PlayerItem;
            return other != null && other.GetType() == GetType() && other.ItemId == ItemId;
        }

        public override int GetHashCode()
        {
            return ItemId == null ? 0 : ItemId.GetHashCode();
        }
    }
}
