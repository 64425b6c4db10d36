using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One award row of the rally, arena and PVE rank panels: the places it covers, its coins and diamonds, and
/// the common award it adds.
/// </summary>
public class RallyAwardItemComponent : MonoBehaviour
{
    [SerializeField] private Text m_txtPos;
    [SerializeField] private Image m_posIcon;
    [SerializeField] private GameObject m_bgImage;
    [SerializeField] private Text m_txtCoins;
    [SerializeField] private Text m_txtDiamonds;
    [SerializeField] private AwardListComponent m_awardList;

    /// <summary>
    /// Rows are striped by index; the first three tiers get the trophy of their place.
    /// </summary>
    public void SetItemInfo(int index, RallyAwardConfig award)
    {
        m_bgImage.SetActive(index % 2 == 0);
        m_posIcon.gameObject.SetActive(index < 3);
        if (index < 3)
        {
            string[] trophies = { "trophy_gold_no_border", "trophy_silver_no_border", "trophy_bronze_no_border" };
            m_posIcon.sprite = SpriteHelper.LoadSprite("general_atlas", trophies[index]);
        }
        SetAward(award);
    }

    /// <summary>
    /// One place shows alone ("3"), a range as "4-10"; a zero amount hides its line.
    /// </summary>
    public void SetAward(RallyAwardConfig award)
    {
        m_txtPos.text = award.PosMin == award.PosMax ? award.PosMin.ToString() : award.PosMin + "-" + award.PosMax;
        m_txtCoins.transform.parent.gameObject.SetActive(award.Coins > 0);
        m_txtCoins.text = award.Coins.ToString();
        m_txtDiamonds.transform.parent.gameObject.SetActive(award.Diamonds > 0);
        m_txtDiamonds.text = award.Diamonds.ToString();
        m_awardList.Init(award.AwardId);
    }
}
