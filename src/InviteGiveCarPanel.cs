/*
 * Runs an invite-for-a-car activity panel. Start wires the share and draw buttons and renders car
 * 10180 through its own camera into a render texture. m_activityInfo.status drives UpdateContent:
 * status 2 shows share, 1 shows draw and 3 shows already drawn, and invite counts come from
 * data[0]. A successful share refreshes the content. A draw requests the award; on success it sets
 * status 3, adds the items and then either closes toward the garage unlock animation or opens a
 * reward panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class InviteGiveCarPanel : ActivityPanelBase
{
	[SerializeField]
	private GameObject m_shareBtn;
	[SerializeField]
	private GameObject m_drawBtn;
	[SerializeField]
	private GameObject m_hasDrawBtn;

	[SerializeField]
	private Text _txtInvited;

	[SerializeField]
	private Text _txtDetail;

    [SerializeField]
    private RawImage m_carImage;
    [SerializeField]
    private Camera m_carCamera;
    [SerializeField]
    private Transform m_carPos;
    private RenderTexture m_carRT;

	/// <summary>
	/// Set by Show; DrawAwardSucceed uses it to choose between closing for the garage and opening a
	/// reward panel.
	/// </summary>
	private bool m_fromGarage = false;

	// Use this for initialization
	void Start ()
	{
		UIEventListener.Get(m_shareBtn).onClick = ShareHandler;
		UIEventListener.Get(m_drawBtn).onClick = DrawAwardHandler;

		// Built once here rather than in Show, so repeated Show calls create no extra textures or
		// models.
		_UpdateCar();
	}

	private void _UpdateCar()
	{
		var strId = CarConfigManager.Instance.GetStrId(10180);
		CarModel carModel = GameItemContainer.Instance.GetGameItem<CarModel>(strId);
		if (carModel != null)
		{
			m_carCamera.backgroundColor = Color.clear;
			m_carImage.material = new Material (Shader.Find ("Unlit/Transparent Masked"));
			m_carImage.gameObject.SetActive (true);

			m_carRT = new RenderTexture (850, 540, 30, RenderTextureFormat.ARGB32);
			m_carRT.Create ();
			m_carCamera.targetTexture = m_carRT;
			m_carImage.texture = m_carRT;
			
			GameObject obj = (GameObject)Instantiate (carModel.ModelPrefab, Vector3.zero, Quaternion.identity);
			obj.transform.SetParent (m_carPos, false);
			Transform shadow = obj.transform.Find("shadow");
			if(shadow != null)
			{
				shadow.gameObject.SetActive(false);
			}
			int layer = m_carPos.gameObject.layer;
			CommonFunction.SetLayer (obj.transform, layer);
		}
	}

	public override void Show(bool fromGarage = false)
	{
		m_fromGarage = fromGarage;
		UpdateContent();
	}

	private void ShareHandler(GameObject go)
	{
		HUIManager.Instance.ShowSharePanel(ShareUIType.ShareHappyTime, SendMsg, null);
	}

	void SendMsg(bool isSuceess)
	{
		// Only the share flag is set and the content redrawn; status itself is not changed here.
		if (isSuceess == true)
		{
			CurrencyManager.Instance.SetShare();
			// 更新 p1.9
			UpdateContent();
			// 红点
			UpdateRedPoint();
		}
	}

	void DrawAwardHandler(GameObject go)
	{
		// Ignores clicks unless the award is ready to draw.
		if (m_activityInfo.status != 1)
		{
			return;
		}

		ActivityManager.instance.SendGetActivityAward(HDelegateReference.Build(DrawAwardSucceed), m_activityInfo.templateId);
	}

	void DrawAwardSucceed()
	{
		// Status is set locally before any panel opens, so the buttons already show the drawn
		// state.
		m_activityInfo.status = 3;
		// 更新 p1.9
		UpdateContent();
		// 红点
		UpdateRedPoint();

		if (m_activityInfo.data != null && m_activityInfo.data.Length > 0)
		{
			ItemManager.Instance.AddItems(m_activityInfo.data[0].resources);
			if (m_activityInfo.data[0].resources.cars != null && m_activityInfo.data[0].resources.cars.Length > 0)
			{
				if (m_fromGarage)
				{
					CarConfigManager.Instance.unlockAnimCarId = CarConfigManager.Instance.GetStrId(m_activityInfo.data[0].resources.cars[0].id);
					CloseWindow();
				}
				else
				{  
                    // When sharing a won car is enabled, the share-get-car panel replaces the
                    // plain reward list.
                    if (ShareManager.I.IsShareGetCar())
                    {
                        HUIManager.Instance.ShowShareGetCarPanel(m_activityInfo.data[0].resources.cars[0].id, null);
						return;
                    }
					HUIManager.Instance.ShowItemRewardsPanel(m_activityInfo.data[0].resources);    // p1.9
				}
			}
			else
			{
				HUIManager.Instance.ShowItemRewardsPanel(m_activityInfo.data[0].resources);    // p1.9
			}
		}
	}

	void UpdateContent()
	{
		m_shareBtn.SetActive(m_activityInfo.status == 2);
		m_drawBtn.SetActive(m_activityInfo.status == 1);
		m_hasDrawBtn.SetActive(m_activityInfo.status == 3);
		if (m_activityInfo.data != null && m_activityInfo.data.Length > 0)
		{
			_txtInvited.text = string.Format(TextLocalization.Localize("invite_give_car_invited"), m_activityInfo.data[0].num, m_activityInfo.data[0].inviteMax);    // p1.9
			_txtDetail.text = string.Format(TextLocalization.Localize("invite_give_car_detail"), m_activityInfo.data[0].inviteMax);
		}
		else
		{
			// Without data the text falls back to 0 invited out of 5.
			_txtInvited.text = string.Format(TextLocalization.Localize("invite_give_car_invited"), 0, 5);
			_txtDetail.text = string.Format(TextLocalization.Localize("invite_give_car_detail"), 5);
		}
	}

	void OnDestroy()
	{
        if (null != m_carRT)
        {
            m_carCamera.targetTexture = null;
            m_carRT.Release();
            DestroyImmediate(m_carRT);
            m_carRT = null;
        }
	}
}
