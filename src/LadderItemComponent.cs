/*
 * Fills one ladder tier row from a LadderConfig: the tier icon at its sprite's native size, the
 * tier name, the integral value and the award list, with the background highlight shown only for
 * the row flagged isMe.
 */
using UnityEngine;
using UnityEngine.UI;

public class LadderItemComponent : MonoBehaviour
{
    [SerializeField] private Image m_itemBg;
    [SerializeField] private Image m_icon;
    [SerializeField] private Text m_txtPhase;
    [SerializeField] private Text m_txtIntegral;
    [SerializeField] private AwardListComponent m_awardPanel;

    public void SetItemInfo(LadderConfig config, bool isMe)
    {
        m_itemBg.gameObject.SetActive(isMe);
        m_icon.sprite = SpriteHelper.LoadSprite("ladder", "phase_icon_" + config.phase);
        m_icon.SetNativeSize();
        m_txtPhase.text = config.phase_name;
        m_txtIntegral.text = config.integral.ToString();
        m_awardPanel.Init(config.awardId);
    }
}
