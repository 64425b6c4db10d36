using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Results panel part that shows a car unlocked by the race, or the bonus race reward.
/// </summary>
public class CarRewardsComponent : MonoBehaviour
{
    [SerializeField]
    private Text m_txtTitle;
    [SerializeField]
    private GameObject m_goNextButton;
    [SerializeField]
    private GameObject m_goNextButtonUpgrade;
    [SerializeField]
    private GameObject m_goBackToRewardsButton;
    [SerializeField]
    private ItemRewardsSlotComponent m_carSlot;
    [SerializeField]
    private ItemRewardsSlotComponent m_diamondSlot;
    [SerializeField]
    private ItemRewardsSlotComponent m_itemSlot;

    public void SetTitle(string title)
    {
        m_txtTitle.text = TextLocalization.Localize(title);
    }

    /// <summary>   A pending upgrade panel comes next before the map; the rewards panel can be gone back to.   **/
    public void SetNextButton(bool hasUpgrade, bool hasRewards)
    {
        m_goNextButtonUpgrade.SetActive(hasUpgrade);
        m_goNextButton.SetActive(!hasUpgrade);
        m_goBackToRewardsButton.SetActive(hasRewards);
    }

    public void SetCar(string carId)
    {
        m_diamondSlot.gameObject.SetActive(false);
        m_itemSlot.gameObject.SetActive(false);
        m_carSlot.gameObject.SetActive(true);
        m_carSlot.SetData(CarConfigManager.Instance.GetIntId(carId));
    }

    /// <summary>   The bonus city's prize: its first car, its diamonds and its first item (nitro).   **/
    public void SetBonusRace(FreeGiftResource bonus)
    {
        bool hasCar = bonus.cars != null && bonus.cars.Length > 0;
        m_carSlot.gameObject.SetActive(hasCar);
        if (hasCar)
        {
            m_carSlot.SetData(bonus.cars[0].id);
        }
        m_diamondSlot.gameObject.SetActive(bonus.diamond > 0);
        m_diamondSlot.SetData(SpriteHelper.GetDiamondSprite(), bonus.diamond, 0);
        bool hasItem = bonus.items != null && bonus.items.Length > 0;
        m_itemSlot.gameObject.SetActive(hasItem);
        if (hasItem)
        {
            m_itemSlot.SetData(SpriteHelper.GetItemSprite(bonus.items[0].id), bonus.items[0].num, 0);
        }
    }
}
