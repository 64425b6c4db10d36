/*
 * Fills one row of the charge-rebate table: the commodity's diamond amount next to the rebate
 * diamonds, on an alternating background.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChargeRebateComponent:MonoBehaviour
{
    [SerializeField] private Text m_diamondCount;
    [SerializeField] private Text m_rebateCount;
    [SerializeField] private Image m_bg;
    


    public void UpdateRebateInfo(ActivityDetailData rebateInfo,int index)
    {
        CommodityConfig commodity = CommodityManager.Instance.GetCommodity(rebateInfo.itemId);
        // If the commodity is not found, both texts keep their previous values. The rebate text is
        // also skipped when resources is null.
        if (commodity != null)
        {
            m_diamondCount.text =  commodity.Amount.ToString();
            if (rebateInfo.resources != null)
            {
                m_rebateCount.text = rebateInfo.resources.diamond.ToString();
            }
        }

		//设置背景颜色
		
		m_bg.color = index%2==0?new Color32(43, 44, 47, 200):new Color32(35, 36, 39, 200);
    }
}
