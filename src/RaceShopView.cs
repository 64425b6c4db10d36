/*
 * Runs the pre-race shop panel. Each time the panel is enabled it builds or resets the shop slots,
 * shows either the buffed car or StaticData.CarId, and shows only the start button that matches
 * StaticData.RaceType. Slots are built once and reused on later enables. The car is drawn by its
 * own camera into a render texture that a RawImage displays. Once the panel-in clip finishes, a
 * coroutine runs the tutorial checks and attaches the click handlers; OnDisable detaches them, so
 * each showing subscribes them once. A rewarded video, arena entry costs and stamina checks decide
 * what happens before match panels open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RaceShopView : MonoBehaviour
{
	/// <summary>
	/// Both clips live on m_animation; PanelIn and PanelOut rewind and play them, and the finish
	/// coroutines poll IsPlaying on the same names.
	/// </summary>
	private const string ANIM_IN = "raceShop_in";

	private const string ANIM_OUT = "raceShop_out";

	[SerializeField]
	private Animation m_animation;

	[SerializeField]
	private GameObject m_slot;

	[SerializeField]
	private GameObject m_button_back;

	[SerializeField]
	private GameObject m_button_pvp_race;

	[SerializeField]
	private GameObject m_button_normal_race;

	[SerializeField]
	private Image m_image_payType;

	[SerializeField]
	private Text m_text_acount;

	[SerializeField]
	private GameObjectEnabler m_gameObjectEnabler;

	[SerializeField]
	private GameObject m_button_arena_race;

	[SerializeField]
	private GameObject m_button_ladder_race;

	[SerializeField]
	private Image m_image_arena_payType;

	[SerializeField]
	private Text m_text_arena_acount;

	[SerializeField]
	private Text m_text_arena_acount_free;

	[SerializeField]
	private GameObject m_btnWatch;

	[SerializeField]
	private CarModelDataList m_carModelDataList;

	[SerializeField]
	private Text m_text_car_name;

	[SerializeField]
	private Text m_text_car_desc;

	[SerializeField]
	private Text m_text_car_level;

	[SerializeField]
	private Transform m_car_pos;

	[SerializeField]
	private GameObject m_star;

	[SerializeField]
	private Camera m_car_camera;

	[SerializeField]
	private RawImage m_carImage;

	[SerializeField]
	private CarSelectionView m_carSelectionView;

	[SerializeField]
	private RawImage m_popUp_rawImage;

	/// <summary>
	/// Not serialized: OnEnable takes it as the parent object of m_popUp_rawImage, so the icon
	/// image must sit directly under the popup button.
	/// </summary>
	private GameObject m_popUp_button;

	[SerializeField]
	private float m_car_size_rate = 0.575f;

	/// <summary>
	/// Bounding box that the loaded popup icon is fitted into by SpriteHelper.GetImageFitRate
	/// before the result becomes its sizeDelta.
	/// </summary>
	[SerializeField]
	private Vector2 m_popUp_rawImage_size = new Vector2(200f, 200f);

	[SerializeField]
	private Transform m_mainSpace;

	/// <summary>
	/// Priced slots, one per race-shop commodity in commodity order; entry i was initialised with i
	/// + 1. The buff slot, initialised with 0, is kept apart in m_buffSlotComponent.
	/// </summary>
	private List<RaceShopSlotComponent> m_lstSlotComponent = new List<RaceShopSlotComponent>();

	/// <summary>
	/// Star pool that starts with the template m_star and only grows; SetStar hides surplus stars
	/// instead of destroying them.
	/// </summary>
	private List<GameObject> m_lstStar = new List<GameObject>();

	private PackagePopupInfo m_packagePopupInfo;

	private RenderTexture m_carRT;

	/// <summary>
	/// Makes InitSlot run on the first SetData only; later enables reset the existing slots instead
	/// of cloning new ones.
	/// </summary>
	private bool isInitSlot;

	private RaceShopSlotComponent m_buffSlotComponent;

	private GameObject m_carModel;

	/// <summary>
	/// SetCar compares the chosen car id with this to decide whether the 3D model must be rebuilt.
	/// OnEnable clears it.
	/// </summary>
	private string m_lastCarId;

	private int m_waitFrameNumber = 2;

	/// <summary>
	/// Starts at -1. OnEnable sets it to 0..commodity count when a RaceShopGift video can be shown;
	/// otherwise it keeps its earlier value.
	/// </summary>
	public int VideoIndex = -1;

	private void Awake()
	{
		// A clear camera background plus the transparent masked material lets the RawImage show
		// the car without a backdrop.
		m_car_camera.backgroundColor = Color.clear;
		m_carImage.material = new Material(Shader.Find("Unlit/Transparent Masked"));

		if (HResolutionUtil.IsWiderResolution())
		{
			m_mainSpace.localScale = new Vector3(0.9f, 0.9f, 0.9f);
		}
		else
		{
			m_mainSpace.localScale = Vector3.one;
		}
	}

	private void OnEnable()
	{
		// Random.Range with int arguments excludes the maximum, so with 4 commodities the value is
		// 0..4.
		if (AdvertisementManager.instance.CanShowVideo(VideoIdentifier.RaceShopGift))
		{
			VideoIndex = UnityEngine.Random.Range(0, 1 + CommodityManager.Instance.GetRaceShopItemCommoditys().Count);
		}

		m_lastCarId = string.Empty;

		m_waitFrameNumber = 3;
		SetData();
		// The popup button starts hidden on each enable; only a successful icon load in
		// CheckPackagePopUpInfo's callback shows it.
		m_popUp_button = m_popUp_rawImage.transform.parent.gameObject;
		m_popUp_button.SetActive(false);
		CheckPackagePopUpInfo();
		if (StaticData.RaceType == RaceType.Normal)
		{
			// This pause key is registered only for Normal races and deleted in OnDisable only for
			// Normal, so the pair matches only if StaticData.RaceType does not change while the
			// panel is open.
			DlogPauseCollectionHelper.Register("race_shop_pause");
			HSDKManager.DlogCustomEventFlow("normal_car_next_btn", string.Empty, string.Empty, string.Empty);
		}
		else if (StaticData.RaceType == RaceType.Arena)
		{
			HSDKManager.DlogCustomEventFlow("arena_car_next_btn", string.Empty, string.Empty, string.Empty);
		}
		else if (StaticData.RaceType == RaceType.Ladder)
		{
			HSDKManager.DlogCustomEventFlow("ladder_car_next_btn", string.Empty, string.Empty, string.Empty);
		}

		ActivityManager.instance.CheckPackagePopup(PackagePopupPlace.RaceShop, null);
		// The start time recorded here is reported in OnDisable under a stay-time name chosen by
		// race type.
		DlogStayTimeHelper.RecordTime();

		m_btnWatch.SetActive(false);
	}

	/// <summary>
	/// Plays the RaceShopGift video. On success it picks one outcome out of Count + 1: index 0
	/// grants a random buff, and any other index grants one unit of the matching slot's commodity
	/// for free. Either way the panel refreshes, and an effect plays on the slot concerned.
	/// </summary>
	public void WatchAds()
	{
		if (AdvertisementManager.instance.CanShowVideo(VideoIdentifier.RaceShopGift))
		{
			AdvertisementManager.instance.WatchVideo(VideoIdentifier.RaceShopGift, (bool suceess, FreeGiftResource reward) =>
			{
				if (suceess)
				{
					m_btnWatch.SetActive(false);
					// Worked example with 3 slots: Range(0, 4) yields 0..3; 0 chooses the buff,
					// and 2 maps to m_lstSlotComponent[1].
					int randomIndex = UnityEngine.Random.Range(0, 1 + m_lstSlotComponent.Count);
					if (randomIndex == 0)
					{
						BuffManager.Instance.SetRandomBuff();
						ModalManager.AddModal(TextLocalization.Localize("tips"), TextLocalization.Localize("vedio_get_buff"), delegate
						{
							// ResetData runs first so the buffed car and the slot states are
							// current before the effect lands on the buff slot.
							ResetData();

							HUIManager.Instance.LoadEffect("buy_UiEffect2", m_buffSlotComponent.transform);
						});
					}
					else if (randomIndex < m_lstSlotComponent.Count + 1)
					{
						var commondityConfig = m_lstSlotComponent[randomIndex - 1].GetCommodityConfig();
						// When the conversion returns null, nothing is granted and the panel is
						// not refreshed.
						var freeGift = CommodityManager.Instance.CommodityToFreeGiftResource(commondityConfig, 1);
						if (freeGift != null)
						{
							ItemManager.Instance.AddItems(freeGift, DlogMoneyFlowReason.Ads, DlogItemFlowReason.Ads);
							HUIManager.Instance.ShowItemRewardsPanel(freeGift, () =>
							{
								ResetData();
								HUIManager.Instance.LoadEffect("buy_UiEffect", m_lstSlotComponent[randomIndex - 1].transform);
							});
						}
					}
				}
			});
		}
		else
		{
			HHintPanel.Show(TextLocalization.Localize("wait_vedio_ads"));
		}
	}

	private void OnDisable()
	{
		if (StaticData.RaceType == RaceType.Normal)
		{
			DlogPauseCollectionHelper.Delete("race_shop_pause");
			HSDKManager.DlogCustomEventFlow("normal_race_shop_back_btn", string.Empty, string.Empty, string.Empty);
			DlogStayTimeHelper.ReportStayTime("normal_race_shop_stay");
		}
		else if (StaticData.RaceType == RaceType.Arena)
		{
			HSDKManager.DlogCustomEventFlow("arena_race_shop_back_btn", string.Empty, string.Empty, string.Empty);
			DlogStayTimeHelper.ReportStayTime("arena_race_shop_stay");
		}
		else if (StaticData.RaceType == RaceType.Rally)
		{
			DlogStayTimeHelper.ReportStayTime("rally_race_shop_stay");
		}
		else if (StaticData.RaceType == RaceType.Ladder)
		{
			HSDKManager.DlogCustomEventFlow("ladder_race_shop_back_btn", string.Empty, string.Empty, string.Empty);
			DlogStayTimeHelper.ReportStayTime("ladder_race_shop_stay");
		}

		// Detaches the handlers added by AddTrigger so that the next enable does not subscribe
		// them a second time.
		ClearTriggers();
	}

	private void CheckPackagePopUpInfo()
	{
		// A null result means there is no gift popup for the race shop, and the button stays
		// hidden.
		m_packagePopupInfo = ActivityManager.instance.GetPopupButtonInfo(PackagePopupPlace.RaceShop);
		if (m_packagePopupInfo != null)
		{
			// The load is asynchronous; OnLoadPopUpIconFinish receives the texture, or null when
			// the load fails.
			SpriteHelper.LoadPhoto(HDelegateReference.Build<Texture>(OnLoadPopUpIconFinish, null), HClientManager.URL_ACTIVITY_Picture + m_packagePopupInfo.GiftBagIcon);
		}
	}

	private void OnLoadPopUpIconFinish(Texture texture)
	{
		// A null texture hides the button, so a failed download leaves nothing clickable.
		if (m_popUp_rawImage != null && texture != null)
		{
			Vector2 size = SpriteHelper.GetImageFitRate(m_popUp_rawImage_size, new Vector2(texture.width, texture.height));
			m_popUp_rawImage.rectTransform.sizeDelta = size;
			m_popUp_rawImage.texture = texture;
			if (m_popUp_button != null)
			{
				m_popUp_button.SetActive(true);
			}
		}
		else
		{
			if (m_popUp_button != null)
			{
				m_popUp_button.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Finds the model entry for carId and swaps in a fresh render texture and a freshly
	/// instantiated model under m_car_pos. It also strips children whose names contain "_bright".
	/// An unknown id changes nothing, so the previous texture stays in place.
	/// </summary>
	private void CreateCarModal(string carId)
	{
		CarModel tmpModel = m_carModelDataList.CarModels.Find((model) => { return model.ItemId == carId; });
		if (tmpModel != null)
		{
			// A new render texture is made on every car change; the previous one is released first
			// and the last one is released in OnDestroy.
			if (m_carRT != null)
			{
				m_car_camera.targetTexture = null;
				m_carRT.Release();
				Destroy(m_carRT);
			}
			m_carRT = new RenderTexture(850, 540, 24);
			m_carRT.Create();
			m_car_camera.targetTexture = m_carRT;
			m_carImage.texture = m_carRT;
			// SetParent with worldPositionStays false keeps the prefab's local placement relative
			// to m_car_pos.
			m_carModel = GameObject.Instantiate(tmpModel.ModelPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			m_carModel.transform.SetParent(m_car_pos.transform, false);
			Transform shadow = m_carModel.transform.Find("shadow");
			if (shadow != null)
			{
				shadow.gameObject.SetActive(false);
			}

			var posLayer = m_car_pos.gameObject.layer;

			CarConfigManager.Instance.AddCarEffect(carId, m_carModel, m_car_size_rate);

			// The layer is applied after AddCarEffect has run on the model.
			CommonFunction.SetLayer(m_carModel.transform, posLayer);

			Animation anim = m_carModel.GetComponent<Animation>();
			if (anim != null)
			{
				anim.Play("select_car");
			}

			Transform tra = m_carModel.transform;
			if (tra != null)
			{
				// Only direct children are checked; a "_bright" object nested deeper is kept.
				List<GameObject> lstDestory = new List<GameObject>();
				for (int i = 0; i < tra.childCount; i++)
				{
					GameObject tmpObj = tra.GetChild(i).gameObject;
					if (tmpObj.name.Contains("_bright"))
					{
						lstDestory.Add(tmpObj);
					}
				}

				for (int i = 0; i < lstDestory.Count; i++)
				{
					GameObject.Destroy(lstDestory[i]);
				}
			}
		}
	}

	/// <summary>
	/// Toggles the grandparent of m_car_pos, but only while a model reference is present.
	/// </summary>
	public void SetCarParentActive(bool isActive)
	{
		if (m_carModel != null)
		{
			m_car_pos.parent.parent.gameObject.SetActive(isActive);
		}
	}

	/// <summary>
	/// Destroy takes effect at the end of the frame; the field is not cleared, but Unity's null
	/// check reports true once the object is gone.
	/// </summary>
	private void DestroyCarModel()
	{
		if (m_carModel != null)
		{
			GameObject.Destroy(m_carModel);
		}
	}

	/// <summary>
	/// Maps the screen aspect, clamped to the range 4:3 to 16:9, linearly onto a field of view from
	/// 40 down to 30. Example: at 3:2, (16/9 − 1.5) / (16/9 − 4/3) = 0.625, giving 30 + 0.625 × 10
	/// = 36.25.
	/// </summary>
	private void SetCarCamera()
	{
		int FOV_BEST = 30;
		int FOV_WORST = 40;
		float BEST_WIDER_THAN_SCREEN_RATIO = 16.0f / 9.0f;
		float BEST_SCREEN_RATIO = 4.0f / 3.0f;
		float w = Screen.width * 1.0f;
		float h = Screen.height * 1.0f;
		float ratio = w / h;
		ratio = Mathf.Clamp(ratio, BEST_SCREEN_RATIO, BEST_WIDER_THAN_SCREEN_RATIO);
		m_car_camera.fieldOfView = FOV_BEST - (BEST_WIDER_THAN_SCREEN_RATIO - ratio) * (FOV_BEST - FOV_WORST) / (BEST_WIDER_THAN_SCREEN_RATIO - BEST_SCREEN_RATIO);
	}

	private void SetCar()
	{
		string carId;
		int carLevel;
		// When a buff car exists, its id and level come from BuffManager; otherwise the selected
		// car and its own upgrade level are used.
		bool isCarLevelUp = BuffManager.Instance.GetBuffCar(out carId, out carLevel);
		CarUpgradeConfig upgradeData;
		if (isCarLevelUp)
		{
			upgradeData = CarUpgradeManager.Instance.GetUpgradeConfig(carId, carLevel);
		}
		else
		{
			carId = StaticData.CarId;
			upgradeData = CarUpgradeManager.Instance.GetUpgradeConfig(carId);
			carLevel = upgradeData.Level;
		}

		// Rebuilding only on a change keeps the same model and render texture across ResetData
		// calls.
		if (!m_lastCarId.Equals(carId))
		{
			DestroyCarModel();
			CreateCarModal(carId);
		}
		m_lastCarId = carId;

		m_text_car_level.text = string.Format(TextLocalization.Localize("level_number"), carLevel);
		SetStar(upgradeData.Star);

		m_text_car_name.text = TextLocalization.Localize(string.Format("{0}_name", carId));
		m_text_car_desc.text = TextLocalization.Localize(string.Format("{0}_description", carId));
	}

	/// <summary>
	/// Builds the slots on the first call and resets them on later calls. It then starts the
	/// panel-in, shows the car, and activates exactly one start button by race type. Any type not
	/// named here, Rally included, gets the normal button.
	/// </summary>
	private void SetData()
	{
		if (!isInitSlot)
		{
			isInitSlot = true;
			InitSlot();
			m_lstStar.Add(m_star);
		}
		else
		{
			for (int i = 0; i < m_lstSlotComponent.Count; i++)
			{
				m_lstSlotComponent[i].ResetData();
			}
			m_buffSlotComponent.ResetData();
		}

		// PanelIn only starts the clip; handlers are attached later, when OnPanelInFinish sees the
		// clip end.
		PanelIn();

		SetCar();

		if (StaticData.RaceType == RaceType.PVP)
		{
			m_button_normal_race.SetActive(false);
			m_button_pvp_race.SetActive(true);
			m_button_arena_race.SetActive(false);
			m_button_ladder_race.SetActive(false);
		}
		else if (StaticData.RaceType == RaceType.Arena)
		{
			m_button_arena_race.SetActive(true);
			m_button_normal_race.SetActive(false);
			m_button_pvp_race.SetActive(false);
			m_button_ladder_race.SetActive(false);

			RallyConfig nextRallyConfig = ArenaManager.Instance.GetConfig(StaticData.RallyId);
			long freeTimeRestSeconds = ArenaManager.Instance.GetFreeTimeSeconds(nextRallyConfig.RallyId);
			// A positive value shows the entry price; zero or less shows the free label.
			// OnArenaRaceButtonClick applies the same test.
			if (freeTimeRestSeconds > 0)
			{
				m_text_arena_acount.gameObject.SetActive(true);
				m_text_arena_acount_free.gameObject.SetActive(false);
				// When the diamond fee is positive it is shown instead of coins, even if a coin
				// fee is also set.
				if (nextRallyConfig.EntryDiamonds > 0)
				{
					m_image_arena_payType.sprite = SpriteHelper.GetDiamondSprite();
					m_text_arena_acount.text = nextRallyConfig.EntryDiamonds.ToString();
				}
				else
				{
					m_image_arena_payType.sprite = SpriteHelper.GetCoinSprite();
					m_text_arena_acount.text = nextRallyConfig.EntryCoins.ToString();
				}
			}
			else
			{
				m_text_arena_acount.gameObject.SetActive(false);
				m_text_arena_acount_free.gameObject.SetActive(true);
				m_text_arena_acount_free.text = TextLocalization.Localize("arena_free_title");
			}
		}
		else if (StaticData.RaceType == RaceType.Ladder)
		{
			m_button_arena_race.SetActive(false);
			m_button_normal_race.SetActive(false);
			m_button_pvp_race.SetActive(false);
			m_button_ladder_race.SetActive(true);
		}
		else
		{
			m_button_normal_race.SetActive(true);
			m_button_pvp_race.SetActive(false);
			m_button_arena_race.SetActive(false);
			m_button_ladder_race.SetActive(false);
		}
	}

	/// <summary>
	/// Example: with a pool of 1 and number 3, two clones are added and all three are shown. With
	/// number 0, every star is hidden, including the template.
	/// </summary>
	private void SetStar(int number)
	{
		for (int i = m_lstStar.Count; i < number; i++)
		{
			GameObject newStar = GameObject.Instantiate(m_star) as GameObject;
			newStar.transform.SetParent(m_star.transform.parent);
			newStar.transform.localScale = Vector3.one;
			newStar.transform.localRotation = Quaternion.identity;
			newStar.transform.localPosition = Vector3.zero;
			m_lstStar.Add(newStar);
		}

		for (int i = 0; i < m_lstStar.Count; i++)
		{
			m_lstStar[i].SetActive(i < number);
		}
	}

	/// <summary>
	/// Clones m_slot once per commodity under the same parent. The template itself then becomes the
	/// buff slot with index 0, which is why priced slots start at 1.
	/// </summary>
	private void InitSlot()
	{
		m_lstSlotComponent.Clear();

		var commodityConfigs = CommodityManager.Instance.GetRaceShopItemCommoditys();
		for (int i = 0; i < commodityConfigs.Count; i++)
		{
			GameObject tmpSlot = GameObject.Instantiate(m_slot) as GameObject;
			tmpSlot.name = string.Format("slot{0}", i);
			tmpSlot.transform.SetParent(m_slot.transform.parent);
			tmpSlot.transform.localScale = Vector3.one;
			tmpSlot.transform.localRotation = Quaternion.identity;
			tmpSlot.transform.localPosition = Vector3.zero;
			var raceShopSlot = tmpSlot.GetComponent<RaceShopSlotComponent>();
			raceShopSlot.Init(i + 1);
			raceShopSlot.SetCommodityConfig(commodityConfigs[i]);
			raceShopSlot.ResetData();
			m_lstSlotComponent.Add(raceShopSlot);
		}

		m_buffSlotComponent = m_slot.GetComponent<RaceShopSlotComponent>();
		m_buffSlotComponent.Init(0);
		m_buffSlotComponent.ResetData();
	}

	private void PanelIn()
	{
		// Setting speed to 1 and rewinding makes the clip replay from its start, even if it last
		// played part-way.
		m_animation[ANIM_IN].speed = 1.0f;
		m_animation.Rewind(ANIM_IN);
		m_animation.Play(ANIM_IN);
		StartCoroutine(OnPanelInFinish());
	}

	public void PanelOut()
	{
		m_animation[ANIM_OUT].speed = 1.0f;
		m_animation.Rewind(ANIM_OUT);
		m_animation.Play(ANIM_OUT);
		StartCoroutine(OnClosePanelFinish());
		// The car selection is set up as soon as the out clip starts, not after it ends.
		m_carSelectionView.SetupCars(StaticData.CarId);
	}

	private void OnClosePanel(GameObject go)
	{
		PanelOut();
	}

	private IEnumerator OnPanelInFinish()
	{
		while (m_animation.IsPlaying(ANIM_IN))
		{
			yield return null;
		}

		CheckTutorial();

		AddTrigger();
	}

	private IEnumerator OnClosePanelFinish()
	{
		while (m_animation.IsPlaying(ANIM_OUT))
		{
			yield return null;
		}
		// Deactivating the object triggers OnDisable, which reports the analytics and detaches the
		// handlers.
		m_gameObjectEnabler.enabled = false;
		DestroyCarModel();
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Before the first SetData no buff slot exists, so only the car is refreshed.
	/// </summary>
	public void ResetData()
	{
		SetCar();

		if (m_buffSlotComponent != null)
		{
			m_buffSlotComponent.ResetData();
			for (int i = 0; i < m_lstSlotComponent.Count; i++)
			{
				m_lstSlotComponent[i].ResetData();
			}
		}
	}

	private void OnPvpRaceButtonClick(GameObject go)
	{
		gameObject.SetActive(false);
		HUIManager.Instance.ShowPanel("UI_PKRoom");

		// Deactivation has already run OnDisable; removing handlers again is harmless, because -=
		// on an absent delegate does nothing.
		ClearTriggers();
	}

	/// <summary>
	/// When there are no free seconds left, entry goes straight on; otherwise both fees must be
	/// covered. A top-up request is made for the exact shortfall, and the flow continues only if
	/// the top-up callback reports success.
	/// </summary>
	private void OnArenaRaceButtonClick(GameObject go)
	{
		RallyConfig nextRallyConfig = ArenaManager.Instance.GetConfig(StaticData.RallyId);
		long freeTimeRestSeconds = ArenaManager.Instance.GetFreeTimeSeconds(nextRallyConfig.RallyId);
		if (freeTimeRestSeconds <= 0)
		{
			GoArenaMatchPanel();
		}
		else
		{
			var coin = CurrencyManager.Instance.GetCoin();
			var diamond = CurrencyManager.Instance.GetDiamond();
			// Both currencies are checked, yet only one is offered for top-up: coins when
			// they fall short, diamonds otherwise.
			if (coin >= nextRallyConfig.EntryCoins && diamond >= nextRallyConfig.EntryDiamonds)
			{
				GoArenaMatchPanel();
			}
			else
			{
				if (coin < nextRallyConfig.EntryCoins)
				{
					// Example: with a 500-coin fee and 320 coins held, 180 coins are requested.
					CurrencyManager.Instance.NotEnoughCoin(nextRallyConfig.EntryCoins - coin, (success) =>
					{
						if (success)
						{
							GoArenaMatchPanel();
						}
					});
				}
				else
				{
					CurrencyManager.Instance.NotEnoughDiamond(nextRallyConfig.EntryDiamonds - diamond, (success) =>
					{
						if (success)
						{
							GoArenaMatchPanel();
						}
					});
				}
			}
		}
	}

	/// <summary>
	/// The trial-car panel appears only while the arena step is NeedTrail and a positive trial car
	/// id exists. The step moves to NeedShowBuy only from that panel's callback; every other path
	/// opens the match panel directly.
	/// </summary>
	private void CheckNeedTrailCar()
	{
		//尝试添加体验车
		if (ActivityManager.instance.TrialCar_step_arena == TrialCarStep.NeedTrail)
		{
			var carId = ActivityManager.instance.GetTrialCar(TrialCarPlace.Arena);
			if (carId > 0)
			{
				var panel = HUIManager.Instance.ShowPanel<TrailCarView>("UI_TrailCar");
				panel.Inti(carId, () =>
				{
					ActivityManager.instance.TrialCar_step_arena = TrialCarStep.NeedShowBuy;
					DoGoArenaMatchPanel();
				});
			}
			else
			{
				DoGoArenaMatchPanel();
			}
		}
		else
		{
			DoGoArenaMatchPanel();
		}
	}

	private void DoGoArenaMatchPanel()
	{
		ArenaMatchView arenaPkPanel = HUIManager.Instance.ShowPanel<ArenaMatchView>("ArenaMatchPanel");
		arenaPkPanel.Init(false);
		UIAnimationComponent uianimation = arenaPkPanel.GetComponent<UIAnimationComponent>();
		uianimation.PlayForward1x("select_panel_in");

		HSDKManager.DlogCustomEventFlow("arena_match_start", StaticData.RallyId.ToString(), string.Empty, string.Empty);

	}

	private void GoArenaMatchPanel()
	{
		// The stamina check comes before hiding the shop, so a lack of stamina leaves the panel
		// open behind the add-strength panel.
		if (CurrencyManager.Instance.GetStrength().Strength < 1)//1格体力
		{
			HUIManager.Instance.ShowAddStrengthPanel();
			return;
		}

		gameObject.SetActive(false);
		RRMap.Instance.WorldMap.SetTitleActive(false);
		CheckNeedTrailCar();
	}

	private void OnLadderRaceButtonClick(GameObject go)
	{
		DoGoLadderMatchPanel();

	}

	private void DoGoLadderMatchPanel()
	{
		if (CurrencyManager.Instance.GetStrength().Strength < 1)//1格体力
		{
			HUIManager.Instance.ShowAddStrengthPanel();
			return;
		}

		gameObject.SetActive(false);
		RRMap.Instance.WorldMap.SetTitleActive(false);
		var pkPanel = HUIManager.Instance.ShowPanel<LadderMatchView>("LadderMatchPanel");
		pkPanel.Init();
		UIAnimationComponent uianimation = pkPanel.GetComponent<UIAnimationComponent>();
		uianimation.PlayForward1x("select_panel_in");
		HSDKManager.DlogCustomEventFlow("ladder_match_start", string.Empty, string.Empty, string.Empty);
	}

	/// <summary>
	/// Tries the nitro tutorial, then the one-time fuel tutorial, then the next-step tutorial. The
	/// fuel step runs only when the pref equals 1 and RaceShop_Next has been passed, and writing 2
	/// stops it from repeating.
	/// </summary>
	private void CheckTutorial()
	{
		if (StaticData.RaceType == RaceType.Normal)
		{
			TutorialManager.Instance.TryShowTutorial(HTutorialType.RaceShop_BuyNitro);
		}
		else if (StaticData.RaceType == RaceType.Arena)
		{
			TutorialManager.Instance.TryShowTutorial(HTutorialType.RaceShop_BuyNitro_Arena);
		}

		if (PlayerPrefs.HasKey("ShowTutorialBuyFuel") && PlayerPrefs.GetInt("ShowTutorialBuyFuel") == 1)
		{
			if (TutorialManager.Instance.IsTutorialPassed(HTutorialType.RaceShop_Next))
			{
				PlayerPrefs.SetInt("ShowTutorialBuyFuel", 2);
				TutorialManager.Instance.TryShowTutorial(HTutorialType.RaceShop_BuyFuel);
			}
		}

		if (StaticData.RaceType == RaceType.Normal)
		{
			TutorialManager.Instance.TryShowTutorial(HTutorialType.RaceShop_Next);
		}
		else if (StaticData.RaceType == RaceType.Arena)
		{
			TutorialManager.Instance.TryShowTutorial(HTutorialType.RaceShop_Next_Arena);
		}
	}

	/// <summary>
	/// Hooked to OnTutorialOver in AddTrigger, so the next-step tutorial is retried whenever any
	/// tutorial ends while the panel is shown.
	/// </summary>
	private void CheckTutorial_Next()
	{
		if (StaticData.RaceType == RaceType.Normal)
		{
			TutorialManager.Instance.TryShowTutorial(HTutorialType.RaceShop_Next);
		}
		else if (StaticData.RaceType == RaceType.Arena)
		{
			TutorialManager.Instance.TryShowTutorial(HTutorialType.RaceShop_Next_Arena);
		}
	}

	private void OnShowPackagePopupViewFinish()
	{
		// m_packagePopupInfo is non-null here, because the button is only shown after
		// CheckPackagePopUpInfo found info and loaded its icon.
		if (ActivityManager.instance.CheckPopupEnable(m_packagePopupInfo.GiftType))
		{
			m_popUp_button.SetActive(true);
		}
		else
		{
			m_popUp_button.SetActive(false);
		}
	}

	private void OnPopUpButtonClick(GameObject go)
	{
		ActivityManager.instance.ShowPackagePopupView(m_packagePopupInfo.GiftType, OnShowPackagePopupViewFinish);
	}

	private void ClearTriggers()
	{
		if (m_button_pvp_race != null)
		{
			UIEventListener.Get(m_button_pvp_race).onClick -= OnPvpRaceButtonClick;
		}
		if (m_button_arena_race != null)
		{
			UIEventListener.Get(m_button_arena_race).onClick -= OnArenaRaceButtonClick;
		}
		if (m_button_ladder_race != null)
		{
			UIEventListener.Get(m_button_ladder_race).onClick -= OnLadderRaceButtonClick;
		}

		TutorialManager.Instance.OnTutorialOver -= CheckTutorial_Next;

		if (m_popUp_button != null)
		{
			UIEventListener.Get(m_popUp_button).onClick -= OnPopUpButtonClick;
		}
	}

	/// <summary>
	/// Called once each time the panel-in clip ends; each += here is paired with a -= in
	/// ClearTriggers.
	/// </summary>
	private void AddTrigger()
	{
		if (m_button_pvp_race != null)
		{
			UIEventListener.Get(m_button_pvp_race).onClick += OnPvpRaceButtonClick;
		}
		if (m_button_arena_race != null)
		{
			UIEventListener.Get(m_button_arena_race).onClick += OnArenaRaceButtonClick;
		}
		if (m_button_ladder_race != null)
		{
			UIEventListener.Get(m_button_ladder_race).onClick += OnLadderRaceButtonClick;
		}

		TutorialManager.Instance.OnTutorialOver += CheckTutorial_Next;

		if (m_popUp_button != null)
		{
			UIEventListener.Get(m_popUp_button).onClick += OnPopUpButtonClick;
		}
	}

	/// <summary>
	/// Releases the last render texture created by CreateCarModal, after detaching it from the
	/// camera.
	/// </summary>
	private void OnDestroy()
	{
		if (m_carRT != null)
		{
			m_car_camera.targetTexture = null;
			m_carRT.Release();
			DestroyImmediate(m_carRT);
			m_carRT = null;
		}
	}
}
