using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One slot of the turntable, showing its award; the car slot is highlighted.
/// </summary>
public class TurntableSlotComponent : MonoBehaviour
{
    [SerializeField]
    private Text m_name;

    [SerializeField]
    private Text m_num;

    [SerializeField]
    private GameObject m_carLight;

    private TurntableAward m_award;

    public void Init(int slotIndex, int carIndex, TurntableAward award)
    {
        m_award = award;
        m_name.text = award.goodsName;
        m_num.text = "x" + award.goodsNum;
        m_carLight.SetActive(slotIndex == carIndex);
    }

    /// <summary>   Whether this slot holds the goods a spin returned.   **/
    public bool IsSelectedSlot(int goodsId, int goodsType, string goodsName)
    {
        return m_award != null && m_award.goodsId == goodsId && m_award.goodsType == goodsType && m_award.goodsName == goodsName;
    }
}
