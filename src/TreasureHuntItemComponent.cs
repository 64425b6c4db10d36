/*
 * Shows one treasure-hunt reward slot: which reward it holds, whether it is highlighted, and
 * whether it has already been taken. SetLight and SetDraw only toggle the highlight and the got
 * mask, leaving the reward display alone.
 */
using UnityEngine;
using UnityEngine.UI;

public class TreasureHuntItemComponent:MonoBehaviour
{
    [SerializeField] private Image m_Icon;
    [SerializeField] private RawImage m_carIcon;
    [SerializeField] private Text m_count;
    [SerializeField] private GameObject m_lightBg;
    [SerializeField] private GameObject m_GotMask;
    

    public void UpdateData(TreasureHuntAward info)
    {
        // Only status 3 shows the got mask; every other status hides it.
        if (info.status == 3)
        {
            m_GotMask.SetActive(true);
        }
        else
        {
            m_GotMask.SetActive(false);
        }
        

        // Resets to the icon-and-count layout first, since a reused slot may have been switched to
        // the car image before.
        m_carIcon.gameObject.SetActive(false);
        m_Icon.gameObject.SetActive(true);
        m_count.gameObject.SetActive(true);
        
        FreeGiftResource resource = info.resources;
        // Only one reward kind is shown, picked in this order: coin, diamond, honor, first item,
        // first car. A resource with none of these keeps the previous sprite and count.
        if (resource.coin > 0)
        {
            m_Icon.sprite = SpriteHelper.LoadSprite("common", "ICON_COIN_BIG");
            m_count.text = "x" + resource.coin.ToString();
        }
        else if (resource.diamond > 0)
        {
            m_Icon.sprite = SpriteHelper.LoadSprite("common", "ICON_DIAMOND_BIG");
            m_count.text = "x" + resource.diamond.ToString();
        }
        else if (resource.honor > 0)
        {
            m_Icon.sprite = SpriteHelper.GetHonorSprite();
            m_count.text = "x" + resource.honor.ToString();
		}
		else if (resource.items != null && resource.items.Length > 0)
		{
			m_Icon.sprite = SpriteHelper.GetItemSprite(resource.items[0].id);
			m_count.text = "x" + resource.items[0].num.ToString();
			            
		}
		else if (resource.cars != null && resource.cars.Length > 0)
		{
			// Cars use the RawImage instead, and the count text is hidden.
			m_carIcon.gameObject.SetActive(true);
			m_Icon.gameObject.SetActive(false);
			m_count.gameObject.SetActive(false);

			m_carIcon.texture = SpriteHelper.GetCarSprite(resource.cars[0].id);
		}

        // Runs on every path, including the car path, where the icon is hidden.
        m_Icon.SetNativeSize();
    }

    public void SetLight(bool isLight)
    {
        m_lightBg.SetActive(isLight);
    }

    /// <summary>
    /// Marks the slot as taken: the highlight turns off and the got mask turns on, without changing
    /// the reward shown.
    /// </summary>
    public void SetDraw()
    {
        m_lightBg.SetActive(false);
        m_GotMask.SetActive(true);
    }

}
