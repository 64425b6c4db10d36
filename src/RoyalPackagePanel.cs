/*
 * Shows a package for sale, commodity 89010007, whose first reward car is drawn by its own camera
 * into a render texture on a RawImage, above a looping marquee of localized text. A free button,
 * shown only while the invite-give-car activity exists, opens that activity instead. Show calls
 * UpdateAward, which caches the redeems and spawns the model. A successful purchase hides the buy
 * and free buttons, shows the drawn indicator, broadcasts the car and requests activity award 31.
 * OnDestroy releases the texture.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RoyalPackagePanel : ActivityPanelBase
{
	[SerializeField]
	private GameObject m_btnFree;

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
	/// Cached by UpdateAward; BuyCompleteHandler takes the broadcast car from it and skips the
	/// broadcast and award request when it is null.
	/// </summary>
	private FreeGiftResource m_awardInfo;

	void Start()
	{
		UIEventListener.Get(m_buyBtn).onClick = BuyHandler;
		UIEventListener.Get(m_btnFree).onClick = OnClickBtnFree;

		// Visibility is decided once in Start, so an activity that starts or ends later does not
		// show here.
		m_btnFree.SetActive(ActivityManager.instance.HasActivity(ActivityID.InviteGiveCar));
	}

	private void OnClickBtnFree(GameObject go)
	{
		HUIManager.Instance.ShowActivityView(ActivityID.InviteGiveCar, null);
	}

	private const int ROLL_COUNT = 2;

	private int m_rollIndex;

	void Update()
	{
		var localPos = m_content.transform.localPosition;
		// With a mask 600 wide and text 300 wide, maxWidth is 300 + 150 = 450; at 80 units per
		// second the text wraps after passing x = -450 and restarts at +450.
		localPos.x -= (Time.deltaTime*80);

		float maxWidth = m_contentMask.rect.width/2 + m_content.preferredWidth/2;
		if(localPos.x <= -maxWidth)
		{
			++m_rollIndex;
			// The index cycles 0, 1, 0 and the key suffix is index + 1, so the first wrap loads
			// text 2 because the index starts at 0.
			if (m_rollIndex >= ROLL_COUNT)
				m_rollIndex = 0;
			m_content.text = TextLocalization.Localize("royal_package_roll_content" + (m_rollIndex + 1));
			maxWidth = m_contentMask.rect.width / 2 + m_content.preferredWidth / 2;
			localPos.x = maxWidth;
		}

		m_content.transform.localPosition = localPos;
	}

	void OnEnable()
	{
		// Re-centres the marquee on each enable without resetting the index or text.
		m_content.transform.localPosition = Vector3.zero;
	}

	public override void Show(bool fromGarage = false)
	{
		UpdateAward();
	}

	private void UpdateAward()
	{
		const int ITEMID = 89010007;
		CommodityConfig config = CommodityManager.Instance.GetCommodity(ITEMID);
		// config is used without a check, so commodity 89010007 must exist.
		m_awardInfo = CommodityManager.Instance.GetRedeems(config.ItemID);
		if (m_awardInfo != null)
		{
			if (m_awardInfo.cars != null && m_awardInfo.cars.Length > 0)
			{
				string strID = CarConfigManager.Instance.GetStrId(m_awardInfo.cars[0].id);
				m_carName.text = TextLocalization.Localize(strID + "_name");
				// With no matching model the car name is still set, but nothing is rendered.
				CarModel carData = m_carModelDataList.CarModels.Find((model) => { return model.ItemId == strID; });
				if (carData != null)
				{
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
					int layer = m_carPos.gameObject.layer;
					CommonFunction.SetLayer(m_carModel.transform, layer);
				}
			}
		}

		m_buyBtnText.text = TextLocalization.Localize("royal_package_buy_btn");
	}

	private void BuyHandler(GameObject go)
	{
		const int ITEMID = 89010007;
		HSDKManager.DlogCustomEventFlow("royal_package_buy_btn", string.Empty, string.Empty, string.Empty);
		CommodityManager.Instance.BuyUrgentCommodity(ITEMID, BuyCompleteHandler);
	}

	private void BuyCompleteHandler(bool success)
	{
		if(success)
		{
			HSDKManager.DlogCustomEventFlow("royal_package_buy_success", string.Empty, string.Empty, string.Empty);
			if (m_buyBtn != null)
			{
				m_buyBtn.SetActive(false);
			}

			// The free route is hidden as well once the package is owned.
			if (m_btnFree != null)
			{
				m_btnFree.SetActive(false);
			}

			if(m_hasDrawBtn != null)
			{
				m_hasDrawBtn.SetActive(true);
			}

			if(m_awardInfo != null)
			{
				CarUpgradeConfig carUpgradeConfig = CarUpgradeManager.Instance.GetUpgradeConfig(m_awardInfo.cars[0].id);
				CarConfig carConfig = CarConfigManager.Instance.GetCarConfig(m_awardInfo.cars[0].id);
				// Dictionary.Add throws if two broadcast parameter names are equal.
				Dictionary<string, string> paramDict = new Dictionary<string, string>();
				paramDict.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Player), HAccountManager.Instance.Nickname);
				paramDict.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Get_Car_Way), BroadcastManager.Instance.GetBroadcastGetCarWayStr(BroadcastGetCarWay.RoyalPackage));
				paramDict.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Car_Star), carUpgradeConfig.Star.ToString());
				paramDict.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Car_Name), TextLocalization.Localize(string.Format("{0}_name", carConfig.StringID)));
				BroadcastManager.Instance.SendBroadcastSetData(BroadcastType.Get_Car, paramDict);

                ActivityManager.instance.SendGetActivityAward(null, 31, 0);
			}
		}
	}

	void OnDestroy()
	{
		if (null != m_carRT)
		{
			// Detach before release so the camera stops targeting the texture.
			m_carCamera.targetTexture = null;
			m_carRT.Release();
			DestroyImmediate(m_carRT);
			m_carRT = null;
		}
	}
}
