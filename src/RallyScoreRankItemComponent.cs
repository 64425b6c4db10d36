/*
 * Fills one row of a score ranking from a RallyLocalRankItem: position, trophy, avatar, name,
 * total score, a per-race score string padded to the race count, a highlight for the signed-in
 * user and a VIP badge. For the signed-in user's row, the VIP flag is first refreshed from the
 * local profile.
 */
using UnityEngine;
using UnityEngine.UI;
using com.branevia.retroracers.model.item.game.race;

public class RallyScoreRankItemComponent : MonoBehaviour {
    [SerializeField]
    private Image m_imgPosIcon;
    [SerializeField]
    private Text m_txtPos;
    [SerializeField]
    private RawImage m_imgAvatar;
    [SerializeField]
    private Text m_txtName;
    [SerializeField]
    private Text m_txtScore;
    [SerializeField]
    private Text m_txtTotal;
    [SerializeField]
    private GameObject m_bgImage;

    [SerializeField]
    private GameObject m_vipIcon;

    public void SetItemInfo(int p_pos, RallyLocalRankItem p_Player, int raceCount) {
        m_txtPos.text = p_pos.ToString();
        SpriteHelper.SetPhoto(m_imgAvatar, p_Player.BaseInfo.avatar, true);
        // Any position below 4 shows the icon, but a sprite is assigned only for positions 1, 2
        // and 3.
        if (p_pos < 4) {
            m_imgPosIcon.gameObject.SetActive(true);
            if (p_pos == 1) {
                m_imgPosIcon.sprite = SpriteHelper.LoadSprite("general_atlas", "trophy_gold_no_border");
            }
            if (p_pos == 2) {
                m_imgPosIcon.sprite = SpriteHelper.LoadSprite("general_atlas", "trophy_silver_no_border");
            }
            if (p_pos == 3) {
                m_imgPosIcon.sprite = SpriteHelper.LoadSprite("general_atlas", "trophy_bronze_no_border");
            }
        }
        else {
            m_imgPosIcon.gameObject.SetActive(false);
        }

        m_txtName.text = p_Player.BaseInfo.nickname;
        m_txtTotal.text = p_Player.TotalScore.ToString();

        m_bgImage.SetActive(HAccountManager.Instance.UserId.Equals(p_Player.BaseInfo.userId.ToString()));
        m_txtScore.text = FormatScorStr(p_Player.ScoreStr, raceCount);


        // The local profile's VIP value is written back into the passed item, so the caller's data
        // changes too.
        if (p_Player.BaseInfo.userId == HAccountManager.Instance.UserId) {
            p_Player.BaseInfo.IsVip = (int)UserProfilePersistence.Instance.UserProfile.IsVip;
        }
        if (m_vipIcon != null) {
            m_vipIcon.SetActive(p_Player.BaseInfo.IsVip > 0);
        }

    }

    /// <summary>
    /// Strips leading and trailing commas, counts the entries and appends ",_" until there are
    /// raceCount entries. For example, "120,95," with 4 races becomes "120,95,_,_". An empty string
    /// counts as one entry, so with 3 races it becomes ",_,_".
    /// </summary>
    private string FormatScorStr(string orgScoreStr, int raceCount) {
        string curstr = orgScoreStr.Trim(new char[] { ',' });
        int curCount = curstr.Split(',').Length;
        if (curCount < raceCount) {
            for (int i = curCount; i < raceCount; i++) {
                curstr = curstr + ",_";
            }
        }
        return curstr;
    }

    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }
}
