using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One reward slot: a sprite or an award name with a count, or a car.
/// </summary>
public class ItemRewardsSlotComponent : MonoBehaviour
{
    [SerializeField]
    private Image m_icon;
    [SerializeField]
    private Text m_txtName;
    [SerializeField]
    private Text m_txtCount;
    [SerializeField]
    private RawImage m_carImage;

    /// <summary>   The count reads "x10", or "x10+5" with an extra amount.   **/
    public void SetData(Sprite sprite, int count, int extra)
    {
        m_icon.gameObject.SetActive(true);
        m_icon.sprite = sprite;
        m_txtName.text = string.Empty;
        SetCount(count, extra);
    }

    public void SetData(string awardName, int count, int extra)
    {
        m_icon.gameObject.SetActive(false);
        m_txtName.text = awardName;
        SetCount(count, extra);
    }

    public void SetData(int carId)
    {
        m_icon.gameObject.SetActive(false);
        m_carImage.gameObject.SetActive(true);
        m_carImage.texture = SpriteHelper.GetCarSprite(carId);
        m_txtName.text = TextLocalization.Localize(CarConfigManager.Instance.GetStrId(carId) + "_name");
        m_txtCount.text = string.Empty;
    }

    private void SetCount(int count, int extra)
    {
        m_carImage.gameObject.SetActive(false);
        m_txtCount.text = extra > 0 ? string.Format("x{0}+{1}", count, extra) : "x" + count;
    }
}
