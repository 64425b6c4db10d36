/*
 * Fills one row of the PK result list from a player's result data and the row's position in the
 * sorted list. The row highlights the current user, puts a gold cup on the first row and shows a
 * 1-based rank. Gamble mode shows the signed point change only for players with a positive race
 * result. Ladder mode shows either the rank with an arrow (result type 2) or one star icon per
 * star gained or lost.
 */
using UnityEngine;
using UnityEngine.UI;
using JsonFx.Json;

public class PKResultPlayerItem : MonoBehaviour
{
    [SerializeField] private Image m_bg;
    [SerializeField] private Image m_goldCup;
    [SerializeField] private Text m_rank;
    [SerializeField] private Text m_name;
    [SerializeField] private RawImage m_avatar;

    [SerializeField] private GameObject m_gamble;
    [SerializeField] private GambleResult m_gambleResult;

    [SerializeField] private GameObject m_ladder;
    [SerializeField] private LadderResult m_ladderResult;
    [SerializeField] private GameObject m_ladderRank;
    [SerializeField] private GameObject m_ladderStar;

    private PKPlayerResultData m_playerInfo;

    /// <summary>
    /// Groups the gamble texts so they can be set as one field in the inspector.
    /// </summary>
    [System.Serializable]
    public struct GambleResult
    {
        public Text changeText;
        public Text coinText;
    }

    /// <summary>
    /// Ladder row widgets; only the rank fields and the star fields are used, depending on the
    /// result type.
    /// </summary>
    [System.Serializable]
    public struct LadderResult
    {
        public Text rankText;
        public Text rankChange;
        public Text changeText;
        public GameObject starGroup;
        public GameObject starItem;
    }

    public void UpdatePlayerInfo(PKPlayerResultData playerInfo, int index)
    {
        m_playerInfo = playerInfo;
        // The current user's row gets the lighter teal; every other row gets the darker one.
        m_bg.color = m_playerInfo.userId == HAccountManager.Instance.UserId ? new Color32(82, 190, 206, 255) : new Color32(86, 119, 124, 255);
        m_goldCup.gameObject.SetActive(index == 0);
        // Index 0 is shown as rank 1.
        m_rank.text = (index + 1).ToString();
        SpriteHelper.SetPhoto(m_avatar, m_playerInfo.avatar, true);
        m_name.text = m_playerInfo.nickname;

        if (StaticData.PKType == PKType.Gamble)
        {
            // Players whose race result is 0 or below keep the gamble panel hidden.
            if (HNetGameManager.Instance.GetPlayerResult(m_playerInfo.userId) > 0)
            {
                m_gamble.SetActive(true);
                // Zero points shows as "-" followed by 0; -30 shows "-" and "30".
                m_gambleResult.changeText.text = m_playerInfo.pkPoint > 0 ? "+" : "-";
                m_gambleResult.coinText.text = Mathf.Abs(m_playerInfo.pkPoint).ToString();
            }
        }
        else
        {
            m_ladder.SetActive(true);
            if (HPKManager.instance.pkLadderResult.type == 2)
            {
                m_ladderRank.SetActive(true);
                m_ladderResult.rankText.text = m_playerInfo.rank.ToString();
                // The arrow depends only on row position: the first row gets a green up arrow,
                // every other row a red down arrow.
                m_ladderResult.rankChange.text = index <= 0 ? "↑" : "↓";
                m_ladderResult.rankChange.color = index <= 0 ? Color.green : Color.red;
            }
            else 
            {
                m_ladderStar.SetActive(true);
                // A star change of 0 shows "-" and creates no icons.
                m_ladderResult.changeText.text = m_playerInfo.star > 0 ? "+" : "-";
                // One icon per star changed: +2 gives "+" and two icons in the prefab's colour,
                // and -2 gives "-" and two gray icons.
                for (int i = 0; i < Mathf.Abs(m_playerInfo.star); i++)
                {
                    GameObject starItem = GameObject.Instantiate(m_ladderResult.starItem);
                    starItem.SetActive(true);
                    TransformUtils.SetParent(starItem.transform, m_ladderResult.starGroup.transform);
                    if (m_playerInfo.star < 0)
                    {
                        Image starImage = starItem.transform.Find("star").GetComponent<Image>();
                        starImage.color = Color.gray;
                    }
                }
                
            }
        }
    }
}
