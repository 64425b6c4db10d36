using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The locked-cup popup of the world map: the unlock conditions of a cup, or the ignored-cup text.
/// </summary>
public class CupLockComponent : MonoBehaviour
{
    [SerializeField]
    private Text m_txtTitle;
    [SerializeField]
    private Text m_txtCupName;
    [SerializeField]
    private Text m_txtConditions;
    [SerializeField]
    private GameObject m_unlockButton;

    private void Start()
    {
        // The locked cup can be bought open while the channel allows it (UnlockManager.IsOpenUnlockFunction).
        UIEventListener.Get(m_unlockButton).onClick = go => HUIManager.Instance.ShowPanel("UnlockCupPanel");
    }

    /// <summary>
    /// One line a condition: its description, then the text of each of its icon rows (text, atlas,
    /// sprite), e.g. "Win gold in California  x3".
    /// </summary>
    public void SetInfo(Dictionary<string, List<List<string>>> p_conditions, string p_cupName, bool p_isIgnored = false)
    {
        m_txtCupName.text = TextLocalization.Localize(GameItemContainer.Instance.GetCupName(p_cupName));
        StringBuilder text = new StringBuilder();
        foreach (KeyValuePair<string, List<List<string>>> condition in p_conditions)
        {
            text.Append(condition.Key);
            for (int i = 0; i < condition.Value.Count; i++)
            {
                text.Append(" ").Append(condition.Value[i][0]);
            }
            text.Append("\n");
        }
        m_txtConditions.text = text.ToString().TrimEnd('\n');
        m_unlockButton.SetActive(!p_isIgnored && UnlockManager.Instance.IsOpenUnlockFunction());
    }

    public void SetTitleState(bool p_isIgnored)
    {
        m_txtTitle.text = TextLocalization.Localize(p_isIgnored ? "cup_locked_ignore_title" : "cup_locked_title");
    }
}
