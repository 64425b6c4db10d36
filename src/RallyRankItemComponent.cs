/*
 * Fills one leaderboard row from a RankItem: avatar, name, a highlight for the signed-in user, a
 * trophy for ranks 1 to 3, the position and time text, and a VIP badge. SetAwardInfo reuses the
 * position text to label a reward band. SetAward turns an award string into one or two counted
 * award icons.
 */
using UnityEngine;
using UnityEngine.UI;

public class RallyRankItemComponent : MonoBehaviour {

    [SerializeField]
    private Text m_txtPos;
    [SerializeField]
    private Text m_txtName;
    [SerializeField]
    public RawImage m_imgAvatar;
    [SerializeField]
    private Text m_txtTime;
    [SerializeField]
    private GameObject m_bgImage;
    [SerializeField]
    private Texture m_defaultTexture;
    [SerializeField]
    private Image m_posIcon;

    [SerializeField]
    private GameObject m_award1;

    [SerializeField]
    private GameObject m_award2;

    [SerializeField]
    private GameObject m_vipIcon;

    public void SetItemInfo(RankItem p_Player, bool setAvatar = false) {
        if(setAvatar)
            SpriteHelper.SetPhoto(m_imgAvatar, p_Player.avatar, true);
        else
            m_imgAvatar.texture = m_defaultTexture;

        // The background highlight appears only on the row whose userId matches the signed-in
        // account.
        m_bgImage.SetActive(HAccountManager.Instance.UserId.Equals(p_Player.userId));
        m_txtName.text = p_Player.nickname;
        // The trophy is visible only for ranks 1 to 3, and the sprite below is chosen for exactly
        // those ranks.
        m_posIcon.gameObject.SetActive(p_Player.rank <= 3 && p_Player.rank > 0);
        if (p_Player.rank <= 3) {
            if (p_Player.rank == 1) {
                m_posIcon.sprite = SpriteHelper.LoadSprite("general_atlas", "trophy_gold_no_border");
            }
            if (p_Player.rank == 2) {
                m_posIcon.sprite = SpriteHelper.LoadSprite("general_atlas", "trophy_silver_no_border");
            }
            if (p_Player.rank == 3) {
                m_posIcon.sprite = SpriteHelper.LoadSprite("general_atlas", "trophy_bronze_no_border");
            }
        }

        // Rank 0 gets placeholder position and score text, but a positive total time still
        // replaces the score placeholder.
        if (p_Player.rank == 0) {
            m_txtPos.text = TextLocalization.Localize("rally_rank_no_pos");
            m_txtTime.text = TextLocalization.Localize("rally_rank_no_score");
            if (p_Player.totalTime > 0) {
                System.TimeSpan t = System.TimeSpan.FromMilliseconds(p_Player.totalTime);
                // Only the minutes part of the TimeSpan is used, and milliseconds are cut to
                // hundredths. For example, 83456 ms gives "1'23''45", while 3700000 ms (1 h 1 min
                // 40 s) gives "1'40''00".
                m_txtTime.text = string.Format("{0}'{1:00}''{2:00}", t.Minutes, t.Seconds, t.Milliseconds / 10);//计时格式
            }

        }
        else {
            m_txtPos.text = p_Player.rank.ToString();
            System.TimeSpan t = System.TimeSpan.FromMilliseconds(p_Player.totalTime);
            m_txtTime.text = string.Format("{0}'{1:00}''{2:00}", t.Minutes, t.Seconds, t.Milliseconds / 10);//计时格式
        }
        if (m_vipIcon != null) {
            m_vipIcon.SetActive(p_Player.IsVip > 0);
        }


    }

    public void SetAwardInfo(int p_index, RallyAwardConfig config) {
        // The position label comes from the config's reward band rather than from a player's rank.
        m_txtPos.text = string.Format(TextLocalization.Localize("rally_rank_week_award_rank_pos"), GetPosString(config.PosMin, config.PosMax));
    }

    /// <summary>
    /// Equal bounds give a single number, such as "1". Different bounds give a range, such as
    /// "5-10000".
    /// </summary>
    private string GetPosString(int p_min, int p_max) {
        // 1 or 5-10000
        string str;
        if (p_min == p_max) {
            str = p_min.ToString();
        }
        else {
            str = p_min + "-" + p_max;
        }
        return str;
    }
    // Awards string: "1,2000;3,5" means 2000 coins and 5 power ups
    private void SetAward(string p_awards) {
        // One entry selects the single-award layout, and two or more select the double layout,
        // where only the first two entries are read. Each count is the text after the first comma,
        // so "1,2000" shows 2000. An entry without a comma, including an empty string, makes the
        // [1] index throw.
        string[] awardArr = p_awards.Split(new char[] { ';' });
        if (awardArr.Length == 1) {
            m_award1.gameObject.SetActive(true);
            m_award2.gameObject.SetActive(false);
            // The count Text is expected on the first grandchild of each award object.
            Text txtCount = m_award1.transform.GetChild(0).GetChild(0).GetComponent<Text>();
            txtCount.text = awardArr[0].Split(new char[] { ',' })[1];
        }
        else if (awardArr.Length >= 2) {
            m_award1.gameObject.SetActive(false);
            m_award2.gameObject.SetActive(true);
            Text txtCount = m_award2.transform.GetChild(0).GetChild(0).GetComponent<Text>();
            txtCount.text = awardArr[0].Split(new char[] { ',' })[1];
            Text txtPUCount = m_award2.transform.GetChild(1).GetChild(0).GetComponent<Text>();
            txtPUCount.text = awardArr[1].Split(new char[] { ',' })[1];
        }
    }

    void Start() {
    }

    // Update is called once per frame
    void Update() {
    }

    private void OnToggle(bool p_toggle) {
        if (p_toggle) {
        }
    }

}
