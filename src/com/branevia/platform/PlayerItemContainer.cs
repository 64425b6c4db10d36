/*
 * Keeps a lazily created single index of the player's items, keyed by ItemId, built from the cups,
 * cities, races, cars and upgrades lists of the current user profile. Lookups go by ItemId
 * directly, by runtime type, or by BaseGameItemId through a scan. The index holds the item objects
 * read at build time, so after the profile lists change UpdateContainer must run again for
 * additions or removals to show.
 */
using System.Collections.Generic;
using com.branevia.retroracers.model.item.player;
using UnityEngine;
using System.Linq;

namespace com.branevia.platform
{
    public class PlayerItemContainer
    {
        static private PlayerItemContainer m_instance;
        private Dictionary<string, PlayerItem> m_dictionary; 

        public static PlayerItemContainer Instance 
        {
            get 
            {  
                // The first access builds the index from whatever profile UserProfilePersistence
                // holds at that moment.
                if (m_instance == null) 
                {
                    m_instance = new PlayerItemContainer ();                    
                    m_instance.Initialize();
                }  
                return m_instance;
            }
        }

        private void Initialize()
        {
            m_dictionary = new Dictionary<string, PlayerItem>();
            UpdateContainer();
        }

        public void UpdateContainer()
        {
            // Clearing first makes each call a full rebuild, so items dropped from the profile
            // also leave the index.
            m_dictionary.Clear();
            for (int i = 0; i < UserProfilePersistence.Instance.UserProfile.Cups.Count; i++)
            {
                // Add throws on a duplicate key, so ItemIds must be unique across all five lists;
                // a throw leaves the index partly filled.
                m_dictionary.Add(UserProfilePersistence.Instance.UserProfile.Cups[i].ItemId, UserProfilePersistence.Instance.UserProfile.Cups[i]);
            }
            for (int i = 0; i < UserProfilePersistence.Instance.UserProfile.Cities.Count; i++)
            {
                m_dictionary.Add(UserProfilePersistence.Instance.UserProfile.Cities[i].ItemId, UserProfilePersistence.Instance.UserProfile.Cities[i]);
            }
            for (int i = 0; i < UserProfilePersistence.Instance.UserProfile.Races.Count; i++)
            {
                m_dictionary.Add(UserProfilePersistence.Instance.UserProfile.Races[i].ItemId, UserProfilePersistence.Instance.UserProfile.Races[i]);
            }
            for (int i = 0; i < UserProfilePersistence.Instance.UserProfile.Cars.Count; i++)
            {
                m_dictionary.Add(UserProfilePersistence.Instance.UserProfile.Cars[i].ItemId, UserProfilePersistence.Instance.UserProfile.Cars[i]);
            }
            for (int i = 0; i < UserProfilePersistence.Instance.UserProfile.Upgrades.Count; i++)
            {
                m_dictionary.Add(UserProfilePersistence.Instance.UserProfile.Upgrades[i].ItemId, UserProfilePersistence.Instance.UserProfile.Upgrades[i]);
            }
        }

        private void UpdatePlayerItem(PlayerItem item)
        {
            if (!m_dictionary.ContainsKey(item.ItemId))
            {
                m_dictionary.Add(item.ItemId, item); 
            }
            else
            {
                // Existing entries are updated through the stored object's Update instead of being
                // replaced, so references handed out earlier keep pointing at the live entry.
                m_dictionary[item.ItemId].Update(item);
            }
        }

        private void RemoveItemById(string itemId)
        {
            if (m_dictionary.ContainsKey(itemId))
            {
                m_dictionary.Remove(itemId);
            }
        }

        public PlayerItem GetPlayerItem(string itemId)
        {
            // The indexer throws KeyNotFoundException for an unknown ItemId; no fallback is
            // returned.
            return m_dictionary[itemId];
        }

        public List<T> GetPlayerItemsByType<T>() where T : PlayerItem
        {
            // OfType matches by runtime type, subclasses included, and returns a new list each
            // call.
            return m_dictionary.Values.OfType<T>().ToList();
        }

        public T GetPlayerItemByTypeId<T>(string p_gameItemId) where T : PlayerItem
        {
            // Linear scan matching BaseGameItemId, not ItemId, so several items can share one base
            // id and the first found in dictionary order wins.
            foreach (var t_item in m_dictionary) 
            {
                if (t_item.Value is T && t_item.Value.BaseGameItemId.Equals(p_gameItemId)) 
                {
                    return t_item.Value as T;
                }
            }
            // Returns null when no item of type T has that base id.
            return default(T);
        }

        public bool HasPlayerItem(string p_gameItemId)
        {
            foreach (var t_item in m_dictionary) 
            {
                // Any item type counts here, unlike the typed lookup above.
                if (t_item.Value.BaseGameItemId.Equals(p_gameItemId)) 
                {
                    return true;
                }
            }
            return false;
        }
    }
}
