/*
 * Displays one payment-method option in the shop and animates its selection. A click asks the view
 * to select this slot's index. SetSelected, given the chosen index, recolours the slot and sets a
 * flag that makes Update slide the select panel in or out.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopCommodityChannelPaySlotComponent : MonoBehaviour 
{
    [SerializeField]
    GameObject m_light_frame;
    [SerializeField]
    GameObject m_button;
    [SerializeField]
    Text m_text_methodName;
    [SerializeField]
    Text m_text_discount;
    [SerializeField]
    Image m_image_icon;
    [SerializeField]
    GameObject m_selectPanel;

    ShopCommodityView m_view;
    public ChannelPayConfig_Method Method;

    bool m_moveFlag = false;
    const int MOVE_DIS = 31;

    bool m_selected = false;
    int m_index;

    public bool Selected
    {
        get
        {
            return m_selected;
        }
    }

    public void Init(ShopCommodityView view,int index,ChannelPayConfig_Method method)
    {
        UIEventListener.Get(m_button.gameObject).onClick = OnButtonClick;
        m_view = view;
        Method = method;
        m_index = index;
        if (method.Discount > 0 && method.Discount < 1)
        {
            m_text_discount.transform.parent.gameObject.SetActive(true);
            m_text_discount.text = string.Format(TextLocalization.Localize("channel_pay_discount"), method.Discount * 10);
        }
        else
        {
            m_text_discount.transform.parent.gameObject.SetActive(false);
        }
        // An empty name leaves whatever text the Text component already holds.
        if (!string.IsNullOrEmpty(method.Name))
        {
            m_text_methodName.text = method.Name;
        }
        m_image_icon.sprite = SpriteHelper.LoadSprite("shop",CommodityManager.Instance.GetIconByChannelPayMethod(method.Method,true)); 
    }

    void OnButtonClick(GameObject go)
    {
        // Clicking the slot that is already the view's selected index does nothing.
        if(m_view.ChannelPayIndex == m_index)
        {
            return;
        }
        m_view.OnClickChannelPaySlot(m_index);
    }

    public void SetSelected(int p_index)
    {
        m_selected = m_index == p_index;
        m_light_frame.SetActive(m_selected);
        var image = m_image_icon;
        // The selected slot is drawn in full white and the others in 204/255 grey, for both the
        // name and the icon.
        Color color = (m_selected ? new Color32(255, 255, 255, 255) : new Color32(204, 204, 204, 255));
        m_text_methodName.color = color;
        image.color = color;
        m_moveFlag = true;
    }

    void Update()
    {
        if(m_moveFlag)
        {
            // The panel moves 31 units per 0.15 s, so a full slide between x = 0 and x = 31 takes
            // about 0.15 s; the clamp keeps x inside that range.
            float speed = Time.deltaTime / 0.15f * MOVE_DIS;
            speed = m_selected ? speed : speed * -1;
            Vector3 pos = m_selectPanel.transform.localPosition;
            pos.x = Mathf.Clamp(pos.x + speed, 0, MOVE_DIS);
            m_selectPanel.transform.localPosition = pos;
            // The flag clears at the end stop, so Update leaves the panel alone until the next
            // SetSelected.
            if((m_selected && pos.x >= MOVE_DIS) || (!m_selected && pos.x <= 0))
            {
                m_moveFlag = false;
            }
        }
    }
}
