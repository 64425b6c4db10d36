/*
 * A purchase prompt for a player short of coins or diamonds. SetData shows the needed amount and a
 * commodity offer, and SetPackage adds a bundle offer from activity 11 (coins) or 12 (diamonds)
 * when that activity has data. Start wires the three buttons and plays the intro animation. A
 * click records the choice in m_checkStep, unhooks the buttons and plays the animation backwards.
 * When it stops, the coroutine buys the chosen commodity or reports false to the callback, then
 * destroys the root.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;


public class PackageAndCommodityView : MonoBehaviour {


	const string ANIM_IN = "panel_in_2";
	[SerializeField] private GameObject m_root;
	[SerializeField] private Text m_text_context;
	[SerializeField] private Text m_text_title;
	[SerializeField] private Text m_text_acount;

	[SerializeField] private Image m_image_commodity;
	[SerializeField] private Image m_image_type;

	[SerializeField] private Animation   m_animation;

	[SerializeField] private GameObject   m_button_commodity;
	[SerializeField] private GameObject   m_button_no;

	[SerializeField] private Text m_text_context_package;
	[SerializeField] private Text m_text_acount_package;
	[SerializeField] private Text m_text_name_package;
	[SerializeField] private Image m_image_package;
	[SerializeField] private Image m_image_type_package;
	[SerializeField] private GameObject   m_button_package;


	ActivityDetailData 	m_activityData;

	System.Action<bool>		m_callback;
	CommodityConfig 		m_commodity;
	CommodityConfig 		m_packageCommodity;
	/// <summary>
	/// 0 means decline, 1 the single commodity and 2 the bundle; HideModalCR acts on it.
	/// </summary>
	int 					m_checkStep = 0;
	/// <summary>
	/// Set in SetData before SetPackage, and selects both the activity and the bundle commodity.
	/// </summary>
	bool 					m_isCoin;

	void Start(){

		AddTrigger();
		ShowPanel();

	}
	/// <summary>
	/// A null commodity destroys the view before the callback is stored. Type 2 is treated as
	/// diamonds and anything else as coins; pay type 3 tints the currency icon with the price text
	/// colour.
	/// </summary>
	public void SetData(double needNumber, CommodityConfig commodity, System.Action<bool> callback) {

		m_checkStep = 0;
		if(commodity == null){
			DestroyView ();
			return ;
		}
		m_callback = callback;
		m_commodity = commodity;
		if(commodity.Paytype == 3) {

			m_image_type.color = m_text_acount.color;

		} else {

			m_image_type.color = Color.white;

		}
		if (commodity.Type == 2) {

			m_text_title.text = string.Format(TextLocalization.Localize("title_need_diamond"), needNumber);

		} else {

			m_text_title.text = string.Format(TextLocalization.Localize("title_need_coin"), needNumber);

		}
		m_image_type.sprite = CurrencyManager.Instance.GetSpriteByPayType(m_commodity.Paytype);
		m_text_acount.text = CurrencyManager.Instance.GetAccountByPayType(m_commodity.Paytype, m_commodity.Price);
		m_image_commodity.sprite = SpriteHelper.LoadSprite("shop", CommodityManager.Instance.GetCommodityIcon(commodity));
		m_image_commodity.SetNativeSize();
		string t_commodityName = string.Empty;
		if (commodity.Type == 2) {

			m_isCoin = false;
			t_commodityName = TextLocalization.Localize("diamond");

		} else {

			m_isCoin = true;
			t_commodityName = TextLocalization.Localize("coin");

		}
		// SetPackage hides the bundle button when no activity data exists, and the rest of this
		// method still runs on the same frame.
		SetPackage ();
		m_text_context.text = string.Format ("{0} {1}", commodity.Amount, t_commodityName);

	}

	void SetPackage(){

		ActivityData t_data;
		if (m_isCoin) {

			t_data = ActivityManager.instance.GetActivityData (11);

		} else {

			t_data = ActivityManager.instance.GetActivityData (12);

		}
		// Only the first activity entry is used for the bundle.
		if(t_data != null && t_data.data != null && t_data.data.Length > 0) {
			m_activityData = t_data.data [0];
		} else {

			m_button_package.SetActive (false);
			return ;

		}
		if (m_image_package != null) {

			m_image_package.gameObject.SetActive (true);
			string iconName = m_isCoin ? "ICON_COINS_8" : "ICON_DIAMONDS_8";
			m_image_package.sprite = SpriteHelper.LoadSprite("shop", iconName);
			m_image_package.SetNativeSize ();
			SpriteHelper.SetImagePivot(m_image_package, m_image_package.sprite);

		}

		if (m_isCoin) {

			// Each currency has one fixed bundle commodity id.
			m_packageCommodity = CommodityManager.Instance.GetCommodity (89010010);
			m_text_context_package.text = m_activityData.resources.coin + " " + TextLocalization.Localize("coin");

		} else {

			m_packageCommodity = CommodityManager.Instance.GetCommodity (89010011);
			m_text_context_package.text = m_activityData.resources.diamond + " " + TextLocalization.Localize("diamond");

		}
		m_text_acount_package.text = m_packageCommodity.Price.ToString();
		m_text_name_package.text = m_packageCommodity.Name;
		m_image_type_package.sprite = CurrencyManager.Instance.GetSpriteByPayType(m_packageCommodity.Paytype);
		if(m_packageCommodity.Paytype == 3) {

			m_image_type_package.color = m_text_acount.color;

		} else {

			m_image_type_package.color = Color.white;

		}

	}
	/// <summary>
	/// Runs before hiding, so a second click during the out animation cannot change m_checkStep or
	/// start another coroutine.
	/// </summary>
	void ClearTriggers() {
		
		UIEventListener.Get(m_button_no.gameObject).onClick 	-= OnNoClick;
		UIEventListener.Get(m_button_commodity).onClick 	-= OnCommodityClick;
		UIEventListener.Get(m_button_package).onClick 		-= OnPackageClick;

	}
	void AddTrigger() {
		
		UIEventListener.Get(m_button_no.gameObject).onClick 	+= OnNoClick;
		UIEventListener.Get(m_button_commodity).onClick 		+= OnCommodityClick;
		UIEventListener.Get(m_button_package).onClick 			+= OnPackageClick;

	}

	void OnCommodityClick(GameObject go){

		Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_entermenu");
		m_checkStep = 1;
		ClearTriggers ();
		HidePanel ();

	}

	void OnPackageClick(GameObject go){

		Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_entermenu");
		m_checkStep = 2;
		ClearTriggers ();
		HidePanel ();

	}
	void OnNoClick(GameObject go){
		
		m_checkStep = 0;
		ClearTriggers ();
		HidePanel ();

	}
	/// <summary>
	/// Rewinds and plays the intro from its start at normal speed.
	/// </summary>
	void ShowPanel() {

		// ANIM Panel
		m_animation[ANIM_IN].speed = 1;
		m_animation.Rewind(ANIM_IN);
		m_animation.Play(ANIM_IN);
		Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_buttonupgrades");

	}

	void HidePanel() {

		// ANIM Panel
		m_animation[ANIM_IN].normalizedTime = 1;
		m_animation[ANIM_IN].speed = -1;
		m_animation.Play(ANIM_IN);

		StartCoroutine(HideModalCR());

	}
	IEnumerator HideModalCR() {
		
		// Wait for animation to come to the first keyframe
		while(m_animation.IsPlaying(ANIM_IN))
			yield return null;

		if (m_checkStep == 1) {
			CommodityManager.Instance.BuyCommodity(m_commodity, true, true, m_callback);
		} else if (m_checkStep == 2) {
			CommodityManager.Instance.BuyCommodity(m_packageCommodity, true, true, m_callback);
		} else {
			// Declining reports false through the callback.
			m_callback.SafeCall(false);
		}

		// Destroy the dialog
		DestroyView();
	}
	void DestroyView() {
		Destroy(m_root);
	}
}
