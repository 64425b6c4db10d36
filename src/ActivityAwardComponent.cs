/*
 * Shows one reward's icon and count, fitting each sprite into the image's original rect size,
 * which is captured once, on the first SetData call.
 */
using UnityEngine;
using UnityEngine.UI;

public class ActivityAwardComponent:MonoBehaviour
{
    [SerializeField] private Image m_image_item;
    [SerializeField] private Text m_text_count;
    private Vector2 m_rawVec_image;
    private bool m_isInit = false;

    public ActivityAwardComponent()
    {
    }

    public void Init()
    {
        // Read before any sprite is applied, so every later resize scales against the layout size
        // and not a size left by an earlier reward.
        m_rawVec_image = m_image_item.rectTransform.rect.size;
    }

    public void SetData(int itemID,Sprite sprite,int count)
    {
        if (!m_isInit)
        {
            Init();
            m_isInit = true;
        }
        
        m_image_item.sprite = sprite;
        SpriteHelper.SetImageRawRate(m_rawVec_image,m_image_item,sprite);
        m_text_count.text = count.ToString();
        SpriteHelper.SetImageRawRate(m_rawVec_image,m_image_item,sprite);
        if (itemID == 40050001) //钻石图片特别些
        {
            // Only this one item ID is enlarged. Every other ID resets the scale to 1, so a reused
            // cell does not keep the 1.5x from a previous reward.
            m_image_item.transform.localScale = Vector3.one * 1.5f;
        }
        else
        {
            m_image_item.transform.localScale = Vector3.one;
        }
    }
}
