using System.Collections.Generic;
using com.branevia.platform;
using com.branevia.retroracers.model.item.game.upgrade;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Results panel part that shows the upgrades the race unlocked.
/// </summary>
public class UpgradeRewardsComponent : MonoBehaviour
{
    [SerializeField]
    private Text m_txtTitle;
    [SerializeField]
    private Text m_txtUpgrades;
    [SerializeField]
    private GameObject m_goShowRewardsButton;

    public void SetTitle(string title)
    {
        m_txtTitle.text = TextLocalization.Localize(title);
    }

    /// <summary>   Lists the upgrades the player has not installed yet; the view's animation brings the panel in.   **/
    public void SetUpgrades(Animation animation)
    {
        List<string> names = new List<string>();
        List<Upgrade> upgrades = GameItemContainer.Instance.GetItemsOfType<Upgrade>();
        for (int i = 0; i < upgrades.Count; i++)
        {
            if (!PlayerItemContainer.Instance.HasPlayerItem(upgrades[i].ItemId))
            {
                names.Add(TextLocalization.Localize(upgrades[i].ItemName));
            }
        }
        m_txtUpgrades.text = string.Join("\n", names.ToArray());
        gameObject.SetActive(true);
        animation.Play();
    }

    public void SetShowRewards(bool showRewards)
    {
        m_goShowRewardsButton.SetActive(showRewards);
    }
}
