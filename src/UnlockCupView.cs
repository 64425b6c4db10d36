/*
 * Shows a confirmation modal offering to unlock one cup or all cups, each with its currency icon
 * and price. Start attaches the button handlers, plays the open animation with a sound and fills
 * the prices through Init. Any button detaches all handlers, records the choice and plays the clip
 * backwards. When the clip stops, HideModalCR buys the chosen commodity, if there is one, and
 * destroys the root object.
 */
using UnityEngine;
using System.Collections;

public class UnlockCupView : MonoBehaviour
{
	private const string MODAL_ANIM = "panel_in_2";

	[SerializeField]
	private GameObject m_root;
	
	[SerializeField]
	private UnityEngine.UI.Text m_text_account;
	[SerializeField]
	private UnityEngine.UI.Image m_image_paytype;
    [SerializeField]
    private UnityEngine.UI.Text m_text_account_right;
    [SerializeField]
    private UnityEngine.UI.Image m_image_paytype_right;
	[SerializeField]
	private Animation m_animation;

	[SerializeField]
	private GameObject m_button_no;
	[SerializeField]
	private GameObject m_button_all;
	[SerializeField]
	private GameObject m_button_one;

	/// <summary>
	/// These hold the player's choice, which is read once the hide animation ends. Both stay false
	/// when No is pressed.
	/// </summary>
	private bool m_all_Click;
    private bool m_one_Click;

    [SerializeField]
    private Color m_color_black = Color.black;

	private void Awake()
	{
	}
	
	private void Start()
	{
		AddTrigger();
		
		ShowModal();

        Init();
	}

	private void ClearTriggers()
	{
        UIEventListener.Get(m_button_all).onClick -= OnUnlockAllClick;
        UIEventListener.Get(m_button_no).onClick -= OnNoClick;
        UIEventListener.Get(m_button_one).onClick -= OnUnlockOneClick;
	}

	private void AddTrigger()
	{
        UIEventListener.Get(m_button_all).onClick += OnUnlockAllClick;
        UIEventListener.Get(m_button_one).onClick += OnUnlockOneClick;
        UIEventListener.Get(m_button_no).onClick += OnNoClick;
	}

    public void Init()
    {
        // 86010005 is the unlock-one commodity and 86010006 the unlock-all one, matching the
        // purchases in HideModalCR. The left widgets show the first and the right widgets the
        // second.
        CommodityConfig commodity = CommodityManager.Instance.GetCommodity(86010005);
        CommodityConfig commodity2 = CommodityManager.Instance.GetCommodity(86010006);
        m_image_paytype.sprite = CurrencyManager.Instance.GetSpriteByPayType(commodity.Paytype);

        // Icons for the RMB pay type are tinted with m_color_black, while other icons use white so
        // the sprite shows its own colors.
        if (commodity.Paytype == (int)CurrencyType_e.RMB)
        {
            m_image_paytype.color = m_color_black;
        }
        else
        {
            m_image_paytype.color = Color.white;
        }
        m_text_account.text = commodity.Price.ToString();
        
        m_image_paytype_right.sprite = CurrencyManager.Instance.GetSpriteByPayType(commodity2.Paytype);

        if (commodity2.Paytype == (int)CurrencyType_e.RMB)
        {
            m_image_paytype_right.color = m_color_black;
        }
        else
        {
            m_image_paytype_right.color = Color.white;
        }
        m_text_account_right.text = commodity2.Price.ToString();
    }

    private void OnUnlockAllClick(GameObject go)
	{
		// Handlers are removed first, so a second click during the closing animation can't start
		// another hide or change the choice.
		ClearTriggers();
        m_all_Click = true;
		HideModal();
	}
	
	private void OnNoClick(GameObject go)
	{
		ClearTriggers();
        m_all_Click = false;
        m_one_Click = false;
		HideModal();
    }

    private void OnUnlockOneClick(GameObject go)
    {
        ClearTriggers();
        m_one_Click = true;
        HideModal();
    }
	
	private void ShowModal()
	{
		m_animation[MODAL_ANIM].speed = 1;
		m_animation.Rewind(MODAL_ANIM);
		m_animation.Play(MODAL_ANIM);
		
		Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_buttonupgrades", false);
	}
	
	private void HideModal()
	{
		// Closing runs panel_in_2 backwards from its end, while ShowModal runs it forwards.
		m_animation[MODAL_ANIM].normalizedTime = 1;
		m_animation[MODAL_ANIM].speed = -1;
		m_animation.Play(MODAL_ANIM);
		
		StartCoroutine(HideModalCR());
	}
	
	private IEnumerator HideModalCR()
	{
		while (m_animation.IsPlaying(MODAL_ANIM))
		{
			yield return null;
		}

		// Unlock-all is checked before unlock-one. Each click clears every trigger, so at most one
		// flag is set.
		if (m_all_Click == true)
        {
            CommodityConfig commodity = CommodityManager.Instance.GetCommodity(86010006);
            // The failure callback uses only global managers, because DestroyView runs right after
            // the purchase is started.
            CommodityManager.Instance.BuyUrgentCommodity(commodity.CommodityID, delegate(bool isOk)
            {
                if (isOk == false)
                {
                    HUIManager.Instance.NormalConfirmation(TextLocalization.Localize("tips"), TextLocalization.Localize("unlock_cup_fail"), () => {});
                }
            });
        }
        else if (m_one_Click == true)
        {
            CommodityConfig commodity = CommodityManager.Instance.GetCommodity(86010005);
            CommodityManager.Instance.BuyUrgentCommodity(commodity.CommodityID, delegate(bool isOk)
            {
                if (isOk == false)
                {
                    HUIManager.Instance.NormalConfirmation(TextLocalization.Localize("tips"), TextLocalization.Localize("unlock_cup_fail"), () => { });
                }
            });
        }
        DestroyView();
    }
	
	private void DestroyView()
	{
		Destroy(m_root);
	}
}
