/*
 * Shows a package for sale whose first reward car is drawn live by its own camera into a render
 * texture on a RawImage, above a looping marquee of localized text. Show calls UpdateAward, which
 * caches the redeems of commodity 89010014 and, when a matching car model exists, builds the
 * texture and spawns the model under m_carPos. A successful purchase swaps the buttons, broadcasts
 * that a car was obtained and requests activity award 17. OnDestroy releases the texture that
 * UpdateAward created.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FuryPackagePanel : ActivityPanelBase
{
	[SerializeField]
	private GameObject m_buyBtn;
	[SerializeField]
	private Text m_buyBtnText;
	[SerializeField]
	private GameObject m_hasDrawBtn;
	[SerializeField]
	private Text m_carName;
	[SerializeField]
	private CarModelDataList m_carModelDataList;
	[SerializeField]
	private RawImage m_carImage;
	[SerializeField]
	private Camera m_carCamera;
	[SerializeField]
	private Transform m_carPos;
	[SerializeField]
	private RectTransform m_contentMask;
	[SerializeField]
	private Text m_content;

	// car
	private GameObject m_carModel;
	private RenderTexture m_carRT;

	/// <summary>
	/// Redeem contents cached by UpdateAward; BuyCompleteHandler reads its first car for the
	/// broadcast, so this stays null if Show never ran or nothing is redeemable.
	/// </summary>
	private FreeGiftResource m_awardInfo;

	void Start()
	{
		UIEventListener.Get(m_buyBtn).onClick = BuyHandler;
	}

	/// <summary>
	/// Number of marquee texts; their localization keys end in 1 through ROLL_COUNT.
	/// </summary>
	private const int ROLL_COUNT = 2;

	private int m_rollIndex;

	void Update()
	{
		// Scrolls the text left at 80 units per second. maxWidth is the offset at which the text
		// has fully left the mask: a mask 400 wide and text 200 wide give 200 + 100 = 300, so at x
		// <= -300 the next text loads and is placed at +maxWidth, just past the right edge.
		var localPos = m_content.transform.localPosition;
		localPos.x -= (Time.deltaTime * 80);

		float maxWidth = m_contentMask.rect.width / 2 + m_content.preferredWidth / 2;
		if(localPos.x <= -maxWidth)
		{
			++m_rollIndex;
			if (m_rollIndex >= ROLL_COUNT)
				m_rollIndex = 0;
			m_content.text = TextLocalization.Localize("royal_package_roll_content" + (m_rollIndex + 1));
			// Recomputed because the new text has its own preferred width.
			maxWidth = m_contentMask.rect.width / 2 + m_content.preferredWidth / 2;
			localPos.x = maxWidth;
		}

		m_content.transform.localPosition = localPos;
	}

	void OnEnable()
	{
		// Re-centres the marquee on each enable; m_rollIndex and the current text are kept.
		m_content.transform.localPosition = Vector3.zero;
	}

	public override void Show(bool fromGarage = false)
	{
		UpdateAward();
	}

	private void UpdateAward()
	{
		const int ITEMID = 89010014;
		CommodityConfig config = CommodityManager.Instance.GetCommodity(ITEMID);
		m_awardInfo = CommodityManager.Instance.GetRedeems(config.ItemID);
		if (m_awardInfo != null)
		{
			if (m_awardInfo.cars != null && m_awardInfo.cars.Length > 0)
			{
				string strID = CarConfigManager.Instance.GetStrId(m_awardInfo.cars[0].id);
				m_carName.text = TextLocalization.Localize(strID + "_name");
				CarModel carData = m_carModelDataList.CarModels.Find((model) => { return model.ItemId == strID; });
				if (carData != null)
				{
					// The clear background and transparent material let the car appear over the
					// panel without a backdrop.
					m_carCamera.backgroundColor = Color.clear;
					m_carImage.material = new Material(Shader.Find("Unlit/Transparent Masked"));
					m_carImage.gameObject.SetActive(true);
					m_carRT = new RenderTexture(850, 540, 30, RenderTextureFormat.ARGB32);
					m_carRT.Create();
					m_carCamera.targetTexture = m_carRT;
					m_carImage.texture = m_carRT;
					m_carModel = (GameObject)Instantiate(carData.ModelPrefab, Vector3.zero, Quaternion.identity);
					m_carModel.transform.SetParent(m_carPos.transform, false);
					Transform shadow = m_carModel.transform.Find("shadow");
					if (shadow != null)
					{
						shadow.gameObject.SetActive(false);
					}
					// Puts the spawned model on the same layer as its anchor m_carPos.
					int layer = m_carPos.gameObject.layer;
					CommonFunction.SetLayer(m_carModel.transform, layer);
				}
			}
		}

		m_buyBtnText.text = TextLocalization.Localize("fury_package_buy_btn");
	}

	private void BuyHandler(GameObject go)
	{
		HSDKManager.DlogCustomEventFlow("fury_package_buy_btn", string.Empty, string.Empty, string.Empty);
		CommodityManager.Instance.BuyUrgentCommodity(89010014, BuyCompleteHandler);
	}

	private void BuyCompleteHandler(bool success)
	{
		if(success)
		{
			HSDKManager.DlogCustomEventFlow("fury_package_buy_success", string.Empty, string.Empty, string.Empty);
			if (m_buyBtn != null)
			{
				m_buyBtn.SetActive(false);
			}

			if(m_hasDrawBtn != null)
			{
				m_hasDrawBtn.SetActive(true);
			}

			if (m_awardInfo != null)
			{
				CarUpgradeConfig carUpgradeConfig = CarUpgradeManager.Instance.GetUpgradeConfig(m_awardInfo.cars[0].id);
				CarConfig carConfig = CarConfigManager.Instance.GetCarConfig(m_awardInfo.cars[0].id);
				// Four entries keyed by broadcast parameter names; Dictionary.Add throws if two of
				// those names are equal.
				Dictionary<string, string> paramDict = new Dictionary<string, string>();
				paramDict.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Player), HAccountManager.Instance.Nickname);
				paramDict.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Get_Car_Way), BroadcastManager.Instance.GetBroadcastGetCarWayStr(BroadcastGetCarWay.FuryPackage));
				paramDict.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Car_Star), carUpgradeConfig.Star.ToString());
				paramDict.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Car_Name), TextLocalization.Localize(string.Format("{0}_name", carConfig.StringID)));
				BroadcastManager.Instance.SendBroadcastSetData(BroadcastType.Get_Car, paramDict);

                ActivityManager.instance.SendGetActivityAward(null, 17, 0);
			}
		}
	}

	void OnDestroy()
	{
		if (null != m_carRT)
		{
			// The texture is detached from the camera before it is released, so the camera never
			// targets a destroyed texture.
			m_carCamera.targetTexture = null;
			m_carRT.Release();
			DestroyImmediate(m_carRT);
			m_carRT = null;
		}
	}
}
