using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the endless-mode rank list: rank, nickname, score, VIP mark, avatar; the player's
/// own row is highlighted.
/// </summary>
public class EndlessRankItemComponent : MonoBehaviour
{
    [SerializeField]
    private Text m_txtRank;
    [SerializeField]
    private Text m_txtName;
    [SerializeField]
    private Text m_txtScore;
    [SerializeField]
    private RawImage m_imgAvatar;
    [SerializeField]
    private GameObject m_vipIcon;
    [SerializeField]
    private GameObject m_selfBg;

    public void Init(EndlessRankData p_data)
    {
        // Rank 0 means not ranked.
        m_txtRank.text = p_data.rank > 0 ? p_data.rank.ToString() : "--";
        m_txtName.text = p_data.nickname;
        m_txtScore.text = p_data.integral.ToString();
        m_vipIcon.SetActive(p_data.IsVip > 0);
        m_selfBg.SetActive(HAccountManager.Instance.UserId == p_data.userId);
        SpriteHelper.SetPhoto(m_imgAvatar, p_data.avatar, true);
    }
}
