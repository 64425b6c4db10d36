/*
 * Fills one payment-method slot with a discount badge, name and icon, and hands the method back to
 * the view when its button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectChannelPaySlotComponent : MonoBehaviour 
{
    [SerializeField]
    Text m_text_discount;
    [SerializeField]
    Image m_image_icon;
    [SerializeField]
    Text m_text_methodName;

    [SerializeField]
    GameObject m_button;

    SelectChannelPayView m_view;
    ChannelPayConfig_Method m_method;

    public void Init(SelectChannelPayView p_view,ChannelPayConfig_Method p_method)
    {
        m_view = p_view;
        m_method = p_method;
        // The badge shows only for a discount strictly between 0 and 1, and the format receives
        // Discount × 10, so 0.8 gives 8; 0 or 1 hides the badge's parent object.
        if (p_method.Discount > 0 && p_method.Discount < 1)
        {
            m_text_discount.transform.parent.gameObject.SetActive(true);
            m_text_discount.text = string.Format(TextLocalization.Localize("channel_pay_discount"), p_method.Discount*10);
        }
        else
        {
            m_text_discount.transform.parent.gameObject.SetActive(false);
        }
        m_text_methodName.text = p_method.Name;
        m_image_icon.sprite = SpriteHelper.LoadSprite("shop",CommodityManager.Instance.GetIconByChannelPayMethod(p_method.Method,false));
        UIEventListener.Get(m_button).onClick = OnClickButton;
    }

    void OnClickButton(GameObject go)
    {
        m_view.OnChannelButtonClick(m_method);
    }
}
