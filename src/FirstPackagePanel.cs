/*
 * Presents a package bought once, whose content comes from a fixed commodity. UpdateAward reads
 * that commodity's redeem resources. If they include a car with a model in m_carModelDataList, it
 * renders that model through m_carCamera into a RenderTexture shown on m_carImage. Update runs a
 * marquee of two localized lines, and BuyHandler buys the same commodity; success swaps the
 * buttons, broadcasts the car acquisition and requests activity award 9. OnDestroy releases the
 * render texture.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FirstPackagePanel : ActivityPanelBase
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

	private GameObject m_carModel;

	private RenderTexture m_carRT;

	private FreeGiftResource m_awardInfo;

	private const int ROLL_COUNT = 2;

	private int m_rollIndex;

	private void Start()
	{
		UIEventListener.Get(m_buyBtn).onClick = BuyHandler;
	}

	private void Update()
	{
		Vector3 localPosition = m_content.transform.localPosition;
		localPosition.x -= Time.deltaTime * 80f;
		// Same wrap rule as DayGiftPanel: half the mask width plus half the text width, recomputed
		// after the text changes because widths differ.
		float num = m_contentMask.rect.width / 2f + m_content.preferredWidth / 2f;
		if (localPosition.x <= 0f - num)
		{
			m_rollIndex++;
			if (m_rollIndex >= 2)
			{
				m_rollIndex = 0;
			}
			m_content.text = TextLocalization.Localize("first_package_roll_content" + (m_rollIndex + 1));
			num = m_contentMask.rect.width / 2f + m_content.preferredWidth / 2f;
			localPosition.x = num;
		}
		m_content.transform.localPosition = localPosition;
	}

	private void OnEnable()
	{
		m_content.transform.localPosition = Vector3.zero;
	}

	public override void Show(bool fromGarage = false)
	{
		UpdateAward();
	}

	private void UpdateAward()
	{
		// Must match the ID used in BuyHandler, so the shown reward is the one bought.
		int commodityId = 89010005;
		CommodityConfig commodity = CommodityManager.Instance.GetCommodity(commodityId);
		m_awardInfo = CommodityManager.Instance.GetRedeems(commodity.ItemID);
		if (m_awardInfo != null && m_awardInfo.cars != null && m_awardInfo.cars.Length > 0)
		{
			string strId = CarConfigManager.Instance.GetStrId(m_awardInfo.cars[0].id);
			m_carName.text = TextLocalization.Localize(strId + "_name");
			// The model entry is matched by the car's string ID from CarConfigManager.
			CarModel carModel = m_carModelDataList.CarModels.Find((CarModel model) => model.ItemId == strId);
			if (carModel != null)
			{
				// A clear camera background with a transparent masked material makes only the car
				// show over the UI.
				m_carCamera.backgroundColor = Color.clear;
				m_carImage.material = new Material(Shader.Find("Unlit/Transparent Masked"));
				m_carImage.gameObject.SetActive(value: true);
				// The camera draws into this texture and the RawImage displays it; OnDestroy
				// detaches and frees it.
				m_carRT = new RenderTexture(850, 540, 30, RenderTextureFormat.ARGB32);
				m_carRT.Create();
				m_carCamera.targetTexture = m_carRT;
				m_carImage.texture = m_carRT;
				m_carModel = UnityEngine.Object.Instantiate(carModel.ModelPrefab, Vector3.zero, Quaternion.identity);
				m_carModel.transform.SetParent(m_carPos.transform, worldPositionStays: false);
				// A child named "shadow" is hidden when present.
				Transform transform = m_carModel.transform.Find("shadow");
				if (transform != null)
				{
					transform.gameObject.SetActive(value: false);
				}
				// The model takes its mount point's layer across its hierarchy.
				int layer = m_carPos.gameObject.layer;
				CommonFunction.SetLayer(m_carModel.transform, layer);
			}
		}
		m_buyBtnText.text = TextLocalization.Localize("first_package_buy_btn");
	}

	private void BuyHandler(GameObject go)
	{
		int commodityId = 89010005;
		HSDKManager.DlogCustomEventFlow("first_package_buy_btn", string.Empty, string.Empty);
		CommodityManager.Instance.BuyUrgentCommodity(commodityId, BuyCompleteHandler);
	}

	private void BuyCompleteHandler(bool success)
	{
		if (!success)
		{
			return;
		}
		HSDKManager.DlogCustomEventFlow("first_package_buy_success", string.Empty, string.Empty);
		if (m_buyBtn != null)
		{
			m_buyBtn.SetActive(value: false);
		}
		if (m_hasDrawBtn != null)
		{
			m_hasDrawBtn.SetActive(value: true);
		}
		// The broadcast carries the player nickname, the acquisition way, the car's star and its
		// localized name.
		if (m_awardInfo != null)
		{
			CarUpgradeConfig upgradeConfig = CarUpgradeManager.Instance.GetUpgradeConfig(m_awardInfo.cars[0].id);
			CarConfig carConfig = CarConfigManager.Instance.GetCarConfig(m_awardInfo.cars[0].id);
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Player), HAccountManager.Instance.Nickname);
			dictionary.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Get_Car_Way), BroadcastManager.Instance.GetBroadcastGetCarWayStr(BroadcastGetCarWay.FirstCharge));
			dictionary.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Car_Star), upgradeConfig.Star.ToString());
			dictionary.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Car_Name), TextLocalization.Localize($"{carConfig.StringID}_name"));
			BroadcastManager.Instance.SendBroadcastSetData(BroadcastType.Get_Car, dictionary);
			ActivityManager.instance.SendGetActivityAward(null, 9);
		}
	}

	private void OnDestroy()
	{
		if ((bool)m_carRT)
		{
			// The camera is detached before the texture is released and destroyed; the bool check
			// uses Unity's object test, so a destroyed texture counts as missing.
			m_carCamera.targetTexture = null;
			m_carRT.Release();
			UnityEngine.Object.DestroyImmediate(m_carRT);
			m_carRT = null;
		}
	}
}
