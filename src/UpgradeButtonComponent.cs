using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using com.branevia.retroracers.model.item.game.upgrade;

/// <summary>
/// One upgrade button of the upgrade view: the upgrade at its place among the ones the player can
/// still get.
/// </summary>
public class UpgradeButtonComponent : MonoBehaviour
{
    [SerializeField]
    private int m_index;
    [SerializeField]
    private Image m_icon;
    [SerializeField]
    private Text m_name;

    private Upgrade m_upgrade;

    /// <summary>
    /// Shows the upgrade of this place; without p_refresh a button that already shows one keeps it.
    /// The button hides when there is none for its place.
    /// </summary>
    public void SetUpgrade(bool p_refresh)
    {
        if (!p_refresh && m_upgrade != null)
        {
            return;
        }
        List<Upgrade> l_upgrades = UpgradeManager.Instance.GetAvailableUpgrades();
        m_upgrade = m_index < l_upgrades.Count ? l_upgrades[m_index] : null;
        gameObject.SetActive(m_upgrade != null);
        if (m_upgrade != null)
        {
            m_icon.sprite = UpgradeView.Instance.GetUpgradeSprite(m_upgrade.ItemId);
            m_name.text = TextLocalization.Localize(m_upgrade.ItemName);
        }
    }
}
