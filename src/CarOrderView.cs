/*
 * Shows a rally standings strip of up to six cars around the player. In a rally, Start shows the
 * panel, subscribes InitData to the game's position-change event and builds a
 * user-id-to-shortened-nickname map. OnDestroy removes the subscription under the same checks.
 * Each position change picks a six-place window from the player's index, fills the matching item
 * components and hides the rest.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class CarOrderView : MonoBehaviour
{
    [SerializeField]
    private CarOrderItemComponent[] m_items;

    [SerializeField]
    private GameObject m_listPanel;

    private BaseCar m_voiceCar;

    /// <summary>
    /// Maps user id to a display name truncated by GetStr; when an id repeats, the first entry is
    /// kept.
    /// </summary>
    Dictionary<string, string> m_playerInfo = new Dictionary<string, string>();

    void Start()
    {
        if (StaticData.RaceType == RaceType.Rally)
        {
            if (RRApplication.Instance != null)
            {
                RRApplication.Instance.Game.onCarChangePosition += InitData;
                m_listPanel.gameObject.SetActive(true);
            }

            m_playerInfo.Clear();
            if (RallyManager.Instance.RallyPlayers != null
                && RallyManager.Instance.RallyPlayers.ContainsKey(StaticData.RallyId))
            {
                for (int i = 0; i < RallyManager.Instance.RallyPlayers[StaticData.RallyId].Count; i++)
                {
                    var nickName = RallyManager.Instance.RallyPlayers[StaticData.RallyId][i].nickname;
                    var nameStr = GetStr(nickName,16,"...");
                    if (!m_playerInfo.ContainsKey(RallyManager.Instance.RallyPlayers[StaticData.RallyId][i].userId))
                    {
                        m_playerInfo.Add(RallyManager.Instance.RallyPlayers[StaticData.RallyId][i].userId, nameStr);
                    }
                }
            }
        }
        else
        {
            m_listPanel.gameObject.SetActive(false);
        }
    }

    void OnDestroy()
    {
        if (StaticData.RaceType == RaceType.Rally && RRApplication.Instance != null)
        {
            RRApplication.Instance.Game.onCarChangePosition -= InitData;
        }
    }

    void OnPlayerVoiceStart()
    {
        m_voiceCar = RRApplication.Instance.Game.PlayerCar;
    }
    void OnPlayerVoiceEnd()
    {
        m_voiceCar = null;
    }

    void OnOtherVoiceStart(BaseCar car)
    {
        m_voiceCar = car;
    }
    void OnOtherVoiceEnd(BaseCar car)
    {
        m_voiceCar = null;
    }

    /// <summary>
    /// p_cars is taken in race order, with playerPosIndex being the player's index in it. m_items
    /// needs at least as many entries as cars shown.
    /// </summary>
    void InitData(List<BaseCar> p_cars,int playerPosIndex)
    {
        List<BaseCar> showCars = new List<BaseCar>();

        int startIndex = GetStartIndex(playerPosIndex);

        int arrayCount = 6;
        // Clamps the window at the end of the list; e.g. 12 cars with start 9 shows 3 cars
        // (indices 9 to 11).
        if(startIndex + arrayCount > p_cars.Count)
        {
            arrayCount = p_cars.Count - startIndex;
        }
        showCars.AddRange(p_cars.GetRange(startIndex, arrayCount));

        for (int i = 0; i < showCars.Count; i++)
        {
            string nickName = string.Empty;
            if (m_playerInfo.ContainsKey(showCars[i].UserID))
            {
                nickName = m_playerInfo[showCars[i].UserID];
            }

            bool isVoice = false;
            if (m_voiceCar != null)
            {
                isVoice = m_voiceCar.RacePosition == showCars[i].RacePosition;
            }
            if (!m_items[i].gameObject.activeSelf)
            {
                m_items[i].gameObject.SetActive(true);
            }

            // The highlight compares the car reference with m_voiceCar, which the voice callbacks
            // set and clear.
            m_items[i].SetData(nickName, showCars[i].RacePosition, showCars[i].UserID == HAccountManager.Instance.UserId, m_voiceCar == showCars[i]);
        }

        for (int i = showCars.Count; i < m_items.Length; i++)
        {
            if (m_items[i].gameObject.activeSelf)
            {
                m_items[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Windows cover indices 0 to 5, 4 to 9, 9 to 14 or 14 to 19, so they overlap; e.g. player
    /// index 12 gives start 9.
    /// </summary>
    int GetStartIndex(int playerIndex)
    {
        int result = 0;
        if(playerIndex >= 15)
        {
            result = 14;
        }
        else if(playerIndex >= 10)
        {
            result = 9;
        }
        else if (playerIndex >= 5)
        {
            result = 4;
        }
        else
        {
            result = 0;
        }

        return result;
    }

    /// <summary>
    /// Truncates a name to a width of l units. Characters that ASCII encoding turns into '?' count
    /// 2, as does a literal '?', and others count 1. A name that fits is returned whole. Otherwise
    /// characters are kept while the width stays within l minus the suffix length, then the suffix
    /// is added. E.g. a 20-letter ASCII name with l = 16 and "..." keeps 13 letters plus "...".
    /// </summary>
    string GetStr(string s, int l,string endStr)
    {
        // Looking at l + 1 characters is enough to tell whether the name overflows.
        string rstr = s.Substring(0, s.Length < (l + 1) ? s.Length : (l + 1));
        System.Byte[] bytes = System.Text.Encoding.ASCII.GetBytes(rstr);
        string result = string.Empty;

        int count = 0;

        for (int i = 0; i < rstr.Length; i++)
        {
            if (bytes[i] == '?')
                count += 2;
            else
                count += 1;

            if (count <= l - endStr.Length)
            {
                result += rstr.Substring(i, 1);
            }
            else if (count > l)
            {
                break;
            }
        }

        if (count <= l)
        {
            result = rstr;
            endStr = string.Empty;
        }

        result += endStr;
        return result;
    }
}
