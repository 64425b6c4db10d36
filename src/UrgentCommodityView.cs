/*
 * Shows a confirm panel offering a coin or diamond commodity under a title that states a needed
 * amount, then reports the player's answer. SetData fills the texts and icons and stores the
 * callback. Start attaches the Yes and No handlers and plays the open animation. Either button
 * detaches both handlers and plays the clip backwards. Once the clip stops, the callback receives
 * true for Yes or false for No, and the root is destroyed.
 */
using UnityEngine;
using System;
using System.Collections;


public class UrgentCommodityView : MonoBehaviour 
{
	private const string ANIM_IN = "panel_in_2";
	
	[SerializeField]
	private GameObject m_root;
	[SerializeField]
	private UnityEngine.UI.Text m_text_context;
	[SerializeField]
	private UnityEngine.UI.Text m_text_title;
	[SerializeField]
	private UnityEngine.UI.Text m_text_acount;
	[SerializeField]
	private UnityEngine.UI.Image m_image_commodity;
	[SerializeField]
	private UnityEngine.UI.Image m_image_type;
	[SerializeField]
	private UnityEngine.UI.Text m_text_type;
	[SerializeField]
	private Animation m_animation;
	[SerializeField]
	private GameObject m_button_yes;
	[SerializeField]
	private GameObject m_button_no;

	
	private Action<bool> m_callback;
	private CommodityConfig	m_commodity;
	
	/// <summary>
	/// This is true only after Yes. SetData resets it, and its value is what the callback receives.
	/// </summary>
	private bool m_isCheck;
	
	
	private void Awake()
	{
	}
	
	private void Start()
	{
		AddTrigger();
		ShowPanel();
	}
	
	private void ClearTriggers()
	{
		UIEventListener.Get(m_button_yes).onClick -= OnYesClick;
		UIEventListener.Get(m_button_no).onClick -= OnNoClick;
	}

	private void AddTrigger()
	{
		UIEventListener.Get(m_button_yes.gameObject).onClick += OnYesClick;
		UIEventListener.Get(m_button_no.gameObject).onClick += OnNoClick;
	}
	
	public void SetData(double needNumber, CommodityConfig commodity, Action<bool> callback)
	{
		m_isCheck = false;
		// A null commodity returns before the callback or the commodity is stored, leaving every
		// widget as it was.
		if (commodity == null)
		{
			return;
		}
		m_callback = callback;
		m_commodity = commodity;

		if (commodity.Paytype == (int)CurrencyType_e.RMB)
		{
			// For RMB the icon takes the amount text's color, and other pay types keep a white
			// tint.
			m_image_type.color = m_text_acount.color;
		}
		else
		{
			m_image_type.color = Color.white;
		}
		if (commodity.Type == (int)ItemType_e.DIAMOND)
		{
			m_text_title.text = string.Format(TextLocalization.Localize("title_need_diamond"), needNumber);
		}
		else
		{
			m_text_title.text = string.Format(TextLocalization.Localize("title_need_coin"), needNumber);
		}
		
		// Non-RMB prices show a currency icon plus an amount from CurrencyManager. RMB prices show
		// the store's currency code and price as text, or a no-network message when ProductIdInfo
		// has no product for the id.
		if (m_commodity.Paytype != (int)CurrencyType_e.RMB)
		{
			m_image_type.gameObject.SetActive(true);
			m_text_type.gameObject.SetActive(false);
			m_image_type.sprite = CurrencyManager.Instance.GetSpriteByPayType(m_commodity.Paytype);
			m_text_acount.text = CurrencyManager.Instance.GetAccountByPayType(m_commodity.Paytype, m_commodity.Price);
		}
		else
		{
			m_text_type.gameObject.SetActive(true);
			m_image_type.gameObject.SetActive(false);
			m_text_type.text = string.Empty;
            Product product = ProductIdInfo.Instance.GetCurrencySymbol(m_commodity.CommodityID.ToString());
            if (product != null)
			{
				m_text_type.text = product.currencyId;
				m_text_acount.text = product.price;
			}
            else
            {
                m_text_acount.text = "NO NETWORK";
            }
        }

        m_image_commodity.sprite = SpriteHelper.LoadSprite("shop", CommodityManager.Instance.GetCommodityIcon(commodity));
		// The image is sized to the loaded sprite rather than to the layout box.
		m_image_commodity.SetNativeSize();
		string itemTypeName = string.Empty;
		if (commodity.Type == (int)ItemType_e.DIAMOND)
		{
			itemTypeName = TextLocalization.Localize("diamond");
		}
		else
		{
			itemTypeName = TextLocalization.Localize("coin");
		}
		// For example, an Amount of 500 on a coin commodity gives "500 " followed by the localized
		// coin word.
		m_text_context.text = string.Format("{0} {1}", commodity.Amount, itemTypeName);
	}

	private void OnYesClick(GameObject go)
	{
		m_isCheck = true;
		ClearTriggers();
		HidePanel();
	}

	private void OnNoClick(GameObject go)
	{
		ClearTriggers();
		HidePanel();
	}

	private void ShowPanel()
	{
		m_animation[ANIM_IN].speed = 1;
		m_animation.Rewind(ANIM_IN);
		m_animation.Play(ANIM_IN);
		
		Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_buttonupgrades", false);
	}
	
	private void HidePanel()
	{
		m_animation[ANIM_IN].normalizedTime = 1;
		m_animation[ANIM_IN].speed = -1;
		m_animation.Play(ANIM_IN);
		
		StartCoroutine(HideModalCR());
	}
	
	private IEnumerator HideModalCR()
	{
		while (m_animation.IsPlaying(ANIM_IN))
		{
			yield return null;
		}

		// This runs only after the reverse animation has ended, so the caller learns the answer
		// once the panel has closed.
		m_callback.SafeCall(m_isCheck);
		DestroyView();	
	}

	private void DestroyView()
	{
		Destroy(m_root);
	}
}
