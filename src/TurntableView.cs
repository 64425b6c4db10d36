/*
 * Runs a prize wheel with m_count slots, twice as many rim lights and a small list of recent
 * winners. A spin starts with a free, video-paid or currency-paid request. Its reply,
 * OnGetStartTurntableData, stores the awards, charges the player and finds the slot that matches
 * the won goods. It then starts the nested Turntable and, after three or four seconds,
 * DoStartEndTurn brakes the wheel onto that slot. Update advances the Turntable each frame,
 * rotates the wheel transform, plays tick sounds and animates the lights. When the spin stops,
 * OnTurnTableFinish grants the reward and adds the player's own win to the shared broadcast array.
 */
using System;
using Branevia.DoctorAudio;
using Branevia.HorizonChase.UINavigation.Context;
using JsonFx.Json;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


public class TurntableView : ActivityPanelBase
{
	public float RoundDuration = 0.5f;
	public float BeginTurnDuration = 2f;
	public float EndTurnDuration = 5f;
	[SerializeField]
	private int m_count = 8;
	/// <summary>
	/// Number of stacked broadcast text lines; the template counts as the first.
	/// </summary>
	int m_broadcastCount = 3;


	[SerializeField]
	Transform m_trans_turntable;

	Turntable m_turntable;

	[SerializeField]
	Image m_image_paytype;
	[SerializeField]
	Text m_text_price;
	[SerializeField]
	Text m_text_free;
	[SerializeField]
	GameObject m_light;
	[SerializeField]
	GameObject m_button_click;
	[SerializeField]
	GameObject m_button_vedio;
    [SerializeField]
    Text m_text_times;
	[SerializeField]
	GameObject m_slot;
	[SerializeField]
	GameObject m_mask;
    [SerializeField]
    Scrollbar m_scrollbar_crit;
    [SerializeField]
    GameObject m_text_crit;

    [SerializeField]
    Text m_text_broadcast;
    /// <summary>
    /// Broadcast entry shown on the top line at the next refresh; moves forward by one per refresh.
    /// </summary>
    int m_broadcastIndex = 0;
    /// <summary>
    /// Seconds since the last broadcast refresh; Update refreshes after 3.
    /// </summary>
    float m_broadcast_freshSpan;

    /// <summary>
    /// Idle blink timer and phase; SetLight_Normal flips the phase on each call.
    /// </summary>
    float m_light_normal_span;
    bool m_light_isSingle;
    List<Text> m_lstBroadcast = new List<Text>();

	List<GameObject> m_lstLights = new List<GameObject>();
	List<TurntableSlotComponent> m_lstComponent = new List<TurntableSlotComponent>();
	List<Transform> m_lstBroadcastTrans = new List<Transform>();
	/// <summary>
	/// Slot the wheel last stopped on; the next spin starts from there, so the wheel does not jump.
	/// </summary>
	int m_lastSelectSlotIndex;

	StartTurntableDown m_awardData;
	FreeGiftResource m_award;
    FreeGiftResource m_award_crit;

	/// <summary>
	/// 0 for a paid spin, 1 for a free one, 2 for a video one; it decides what _DoCost charges and
	/// logs, and whether the free-spin time is saved.
	/// </summary>
	int m_isFreeType = 0;

	void Start()
	{
		m_turntable = new Turntable();
		m_lastSelectSlotIndex = 0;
        m_broadcastIndex = 0;

		InitSlot();
		InitLight();
        InitBroadcast();
        RefleshCritBar();
        RefleshCanUseTimes();
        m_text_crit.SetActive(false);

        UIEventListener.Get(m_button_click).onClick = OnClickMeClick;
		UIEventListener.Get(m_button_vedio).onClick = OnVedioClick;
	}

    void RefleshCanUseTimes()
    {
        int times = ActivityManager.instance.GetTurntableCanUseTimes();
        m_text_times.text = string.Format(TextLocalization.Localize("turntable_left_times"), times);
    }

	private TurntableDown TurntableData
	{
		get
		{
			return ActivityManager.instance.TurntableData;
		}
	}

	public override void Show (bool fromGarage = false)
	{
        SetLight_Normal();
        CheckButton();
        m_text_crit.SetActive(false);
        ActivityManager.instance.SendGetTurntableBroadcast(RreshBroadcast);
        m_broadcast_freshSpan = 0;
		m_mask.SetActive (false);
	}

	/// <summary>
	/// Wheel fraction at which the last tick sound played.
	/// </summary>
	float m_lastSoundPresent;

	// Update is called once per frame
	void Update ()
	{
		m_turntable.Update();

		if (m_turntable.IsStart)
		{
			m_trans_turntable.localEulerAngles = new Vector3(0, 0, m_turntable.Rotation);
			float soundUnit = 1f / m_count;
			// Wraps when the wheel has passed from 1 back to 0. Example with 8 slots (unit 0.125):
			// last 0.95, present 0.1 gives -0.85 + 1 = 0.15, so a tick plays and last becomes
			// 1.075, wrapped to 0.075. At most one tick plays per frame.
			float dPresent = m_turntable.Present - m_lastSoundPresent;
			if (dPresent < 0)
				dPresent ++;
			if (dPresent > soundUnit)
			{
				DoctorAudio.Play("sfx_ui_fortunewhelltick");
				m_lastSoundPresent += soundUnit;
				if (m_lastSoundPresent >= 1)
					m_lastSoundPresent --;
			}

			SetLight_Playing();
		}
		else
		{
            // When idle, the alternating light pattern flips every half second.
            m_light_normal_span += Time.deltaTime;
            if (m_light_normal_span > 0.5f)
            {
                m_light_normal_span = 0;
                SetLight_Normal();
            }
        }

        m_broadcast_freshSpan += Time.deltaTime;
        if (m_broadcast_freshSpan > 3)
        {
            m_broadcast_freshSpan = 0;
            RreshBroadcast();
        }
	}

    void InitBroadcast()
    {
        m_lstBroadcast.Clear();

        m_lstBroadcast.Add(m_text_broadcast);
        m_text_broadcast.gameObject.SetActive(false);

        // Clones are stacked 45 units below the template, one step per index.
        for (int i = 1; i < m_broadcastCount; i++)
        {
            GameObject info = Instantiate(m_text_broadcast.gameObject);
            info.name = string.Format("broadcast{0}", i);
            info.transform.SetParent(m_text_broadcast.transform.parent);
            info.transform.localScale = Vector3.one;
            info.transform.localEulerAngles = Vector3.zero;
            info.transform.localPosition = m_text_broadcast.transform.localPosition - new Vector3(0, i * 45, 0);
            info.SetActive(false);
            m_lstBroadcast.Add(info.GetComponent<Text>());
        }
    }

    void RreshBroadcast()
    {
        TurntableBroadCastDown[] broadCastDowns = ActivityManager.instance.TurntableBroadcast;
        if (broadCastDowns == null || broadCastDowns.Length == 0)
        {
            for (int a = 0; a < m_lstBroadcast.Count; a++)
            {
                m_lstBroadcast[a].gameObject.SetActive(false);
            }

            m_broadcastIndex = 0;
        }
        else
        {
            // Keeps the index valid if the array has shrunk since the last refresh.
            m_broadcastIndex %= broadCastDowns.Length;
            int tempIndex = m_broadcastIndex;
            // Fills the lines with consecutive entries starting at m_broadcastIndex, wrapping
            // around. Example: 5 entries, index 3 and 3 lines show entries 3, 4 and 0, and the
            // index becomes 4. With only 2 entries, the third line is hidden.
            for (int a = 0; a < m_lstBroadcast.Count; a++)
            {
                if (a < broadCastDowns.Length)
                {
                    m_lstBroadcast[a].gameObject.SetActive(true);
                    string goods = broadCastDowns[tempIndex].goodsName;
                    // Goods IDs strictly between 10000 and 11000, or names that contain the
                    // localized "diamond" text, are shown in a highlight color.
                    if ((broadCastDowns[tempIndex].goodsId > 10000 && broadCastDowns[tempIndex].goodsId < 11000)
                        || broadCastDowns[tempIndex].goodsName.Contains(TextLocalization.Localize("diamond")))
                    {
                        goods = string.Format("<color=#f63690>{0}</color>", goods);
                    }

                    m_lstBroadcast[a].text = string.Format(TextLocalization.Localize("turntable_broadcast_content"),
                        broadCastDowns[tempIndex].nickName, goods);
                    tempIndex++;
                    if (tempIndex >= broadCastDowns.Length)
                    {
                        tempIndex %= broadCastDowns.Length;
                    }
                }
                else
                {
                    m_lstBroadcast[a].gameObject.SetActive(false);
                }
            }

            m_broadcastIndex++;
            if (m_broadcastIndex >= broadCastDowns.Length)
            {
                m_broadcastIndex %= broadCastDowns.Length;
            }
        }
    }

    void CheckButton()
	{
		// The price is hidden whenever a free spin or a video spin is available.
		if (CheckIsFree() || CheckCanShowVideo())
		{
			m_text_price.gameObject.SetActive(false);
			m_image_paytype.gameObject.SetActive(false);
			m_text_free.gameObject.SetActive(true);
		}
		else
		{
			m_text_price.text = "x" + TurntableData.costNumber;
			m_image_paytype.sprite = _GetCostSprite(TurntableData.costType);
			m_text_price.gameObject.SetActive(true);
			m_image_paytype.gameObject.SetActive(true);
			m_text_free.gameObject.SetActive(false);
		}
		CheckVedioButton();
	}

	Sprite _GetCostSprite(int type)
	{
		// Cost types 1 and 85 show the coin sprite; any other type shows the diamond sprite.
		if (type == 85 || type == 1)
			return SpriteHelper.GetCoinSprite();
		return SpriteHelper.GetDiamondSprite();
	}

	bool CheckIsFree()
	{
		return ActivityManager.instance.CheckTurntableFree();
	}

	bool CheckCanShowVideo()
	{
		return AdvertisementManager.instance.CanShowVideo(VideoIdentifier.Turntable);
	}

	void OnClickMeClick(GameObject go)
	{
		if (ActivityManager.instance.GetTurntableCanUseTimes() <= 0)
		{
			HHintPanel.Show(TextLocalization.Localize("turntable_no_times"), 3);
		}
		else
		{
            m_text_crit.SetActive(false);

            DoctorAudio.Play("sfx_ui_entermenu");

			// Free spins come first, then video spins, then paid ones. A paid spin only checks the
			// balance here; _DoCost deducts it after the server replies.
			if (CheckIsFree())
			{
				m_isFreeType = 1;
				SetMask(true);
				ActivityManager.instance.SendStartTurntable(OnGetStartTurntableData);
			}
			else if (CheckCanShowVideo())
			{
				m_isFreeType = 2;
				AdvertisementManager.instance.WatchVideo(VideoIdentifier.Turntable, (bool suceess, FreeGiftResource reward) =>
				{
					if (suceess)
					{
						SetMask(true);
						ActivityManager.instance.SendStartTurntable(OnGetStartTurntableData);
					}
					else
					{
						ModalManager.AddModal(TextLocalization.Localize("tips"), TextLocalization.Localize("need_net"), null, 1);
					}
				});
			}
			else
			{
				if (TurntableData.costType == 1 || TurntableData.costType == 85)
				{
					if (!CurrencyManager.Instance.CheckCoin(TurntableData.costNumber))
					{
						CurrencyManager.Instance.NotEnoughCoin(TurntableData.costNumber);
                        return;
					}
				}
				else if (TurntableData.costType == 2)
				{
					if (!CurrencyManager.Instance.CheckDiamond(TurntableData.costNumber))
					{
						CurrencyManager.Instance.NotEnoughDiamond(TurntableData.costNumber);
                        return;
					}
				}
				else
				{
                    return;
				}
				m_isFreeType = 0;
				SetMask(true);
				ActivityManager.instance.SendStartTurntable(OnGetStartTurntableData);
			}
		}
	}

    void RefleshCritBar()
    {
        // The crit value runs from 0 to 100 and becomes a 0 to 1 bar size.
        m_scrollbar_crit.size = UserProfilePersistence.Instance.UserProfile.TurnTableCrit / 100f;
    }

    void RefleshCritBar_OnStart()
    {
        int crit = UserProfilePersistence.Instance.UserProfile.TurnTableCrit;
        // During a spin, a crit of 0 is drawn as a full bar; RefleshCritBar shows the real value
        // when the spin ends.
        if (crit == 0)
            crit = 100;
        m_scrollbar_crit.size = crit / 100f;
    }

	void CheckVedioButton()
	{
		if (AdvertisementManager.instance.CanShowVideo(VideoIdentifier.Turntable))
		{
			m_button_vedio.SetActive(false);
		}
		else
		{
			m_button_vedio.SetActive(false);
		}
	}

	void OnVedioClick(GameObject go)
	{
        if (ActivityManager.instance.GetTurntableCanUseTimes() <= 0)
        {
            HHintPanel.Show(TextLocalization.Localize("turntable_no_times"), 3);
        }
        else
        {
            DoctorAudio.Play("sfx_ui_entermenu");
            if (AdvertisementManager.instance.CanShowVideo(VideoIdentifier.Turntable))
            {
                m_isFreeType = 2;
                AdvertisementManager.instance.WatchVideo(VideoIdentifier.Turntable, (bool suceess, FreeGiftResource reward) =>
                {
                    if (suceess)
                    {
                        SetMask(true);
                        ActivityManager.instance.SendStartTurntable(OnGetStartTurntableData);
                    }
                    else
                    {
                        ModalManager.AddModal(TextLocalization.Localize("tips"), TextLocalization.Localize("need_net"), null, 1);
                    }
                });
            }
        }
    }

	/// <summary>
	/// Called by name through Invoke. By then m_lastSelectSlotIndex already holds the target slot.
	/// </summary>
	void DoStartEndTurn()
	{
		m_turntable.EndTurn(m_lastSelectSlotIndex, EndTurnDuration);
	}

	void SetMask(bool isMask)
	{
		// The mask is shown and UI navigation is turned off while a request or spin is in
		// progress.
		m_mask.SetActive(isMask);

		if (UINavContextManager.Instance != null)
		{
			UINavContextManager.Instance.SetActive(!isMask);
		}
	}
	void OnTurnTableFinish()
	{
		DoctorAudio.Play("sfx_ui_wheel_spin_won");
        SetLight_Normal();
		CheckButton();
		SetMask(false);
        RefleshCritBar();
        RefleshCanUseTimes();

		_DoReward();

		List<TurntableBroadCastDown> broadCasts = new List<TurntableBroadCastDown>();
		if (ActivityManager.instance.TurntableBroadcast != null)
			broadCasts.AddRange(ActivityManager.instance.TurntableBroadcast);

		TurntableBroadCastDown broadCastTemp = new TurntableBroadCastDown();
		broadCastTemp.goodsId = m_awardData.goodsId;
		broadCastTemp.goodsName = m_awardData.goodsName;
		broadCastTemp.nickName = HAccountManager.Instance.Nickname;
		broadCastTemp.userId = HAccountManager.Instance.UserId;

        // m_broadcastIndex is where the next refresh starts, so the player's own win shows on the
        // top line then.
        broadCasts.Insert(m_broadcastIndex, broadCastTemp);
		ActivityManager.instance.TurntableBroadcast = broadCasts.ToArray();
	}

	void _DoCost()
	{
		UINavContextManager.Instance.SetActive(false);
		if (m_isFreeType <= 0)
		{
			if (TurntableData.costType == 1 || TurntableData.costType == 85)
			{
				// Amounts are negated because the currency managers deduct through Add calls.
				CurrencyManager.Instance.AddCoin(TurntableData.costNumber * -1);
			}
			else if (TurntableData.costType == 2)
			{
				CurrencyManager.Instance.AddDiamond(TurntableData.costNumber * -1);
			}
			HSDKManager.DlogCustomEventFlow("turntable_start_diamond", string.Empty, string.Empty, string.Empty);
		}
        else if (m_isFreeType == 2)
		{
			HSDKManager.DlogCustomEventFlow("turntable_start_vedio", string.Empty, string.Empty, string.Empty);
		}
	}

	void _DoReward()
	{
		UINavContextManager.Instance.SetActive(true);
		// For a car prize, the items are added at once only if CheckHasCarAndExchange returns
		// false. For other prizes, they are added in the close callback of the reward panel.
		if (m_award.cars != null && m_award.cars.Length > 0)
		{
			if (!CarConfigManager.Instance.CheckHasCarAndExchange(CarConfigManager.Instance.GetStrId(m_award.cars[0].id)))
			{
                ItemManager.Instance.AddItems(m_award, DlogMoneyFlowReason.Turntable, DlogItemFlowReason.Turntable);
				if (ShareManager.I.IsShareGetCar())
				{
					HUIManager.Instance.ShowShareGetCarPanel(m_award.cars[0].id, () =>
					{
						// When a crit award exists, it is replaced by the car's exchange resource
						// before the double-reward dialog opens.
						if (m_award_crit != null)
						{
							m_award_crit = CarConfigManager.Instance.GetCarExchange(CarConfigManager.Instance.GetStrId(m_award.cars[0].id));
							var turntableDoubleRewardDialog = HUIManager.Instance.ShowPanel<Turntable_doubleRewardsView>("Turntable_doubleRewards", true);
							turntableDoubleRewardDialog.Init(m_award, m_award_crit);
						}
					});
				}
				else if (m_award_crit != null)
				{
					m_award_crit = CarConfigManager.Instance.GetCarExchange(CarConfigManager.Instance.GetStrId(m_award.cars[0].id));
					var turntableDoubleRewardDialog = HUIManager.Instance.ShowPanel<Turntable_doubleRewardsView>("Turntable_doubleRewards", true);
					turntableDoubleRewardDialog.Init(m_award, m_award_crit);
				}
				else
				{
					HUIManager.Instance.ShowItemRewardsPanel(m_award);
				}
				HSDKManager.DlogCustomEventFlow("turntable_get_zeus", string.Empty, string.Empty, string.Empty);

				CarUpgradeConfig carupgradeconfig = CarUpgradeManager.Instance.GetUpgradeConfig(m_award.cars[0].id);
				CarConfig carconfig = CarConfigManager.Instance.GetCarConfig(m_award.cars[0].id);
				// Sends a "got car" broadcast with the player's name, the wheel as the source, the
				// star count and the localized car name.
				Dictionary<string,string> paramDict = new Dictionary<string, string>();
				paramDict.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Player), HAccountManager.Instance.Nickname);
				paramDict.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Get_Car_Way), BroadcastManager.Instance.GetBroadcastGetCarWayStr(BroadcastGetCarWay.Turntable));
				paramDict.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Car_Star), carupgradeconfig.Star.ToString());
				paramDict.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Car_Name), TextLocalization.Localize(string.Format("{0}_name", carconfig.StringID)));
				BroadcastManager.Instance.SendBroadcastSetData(BroadcastType.Get_Car, paramDict);
			}
			else
			{
                if (m_award_crit != null)
                {
                    m_award_crit = CarConfigManager.Instance.GetCarExchange(CarConfigManager.Instance.GetStrId(m_award.cars[0].id));
                    var turntableDoubleRewardDialog = HUIManager.Instance.ShowPanel<Turntable_doubleRewardsView>("Turntable_doubleRewards", true);
                    turntableDoubleRewardDialog.Init(m_award, m_award_crit);
                }
				HSDKManager.DlogCustomEventFlow("turntable_get_zeus_to_diamond", string.Empty, string.Empty, string.Empty);
			}
		}
		else
		{
            if (m_award != null && m_award.diamond > 0)
            {
                HSDKManager.DlogCustomEventFlow("turntable_get_diamond", string.Empty, string.Empty, string.Empty);
            }

            if (m_award_crit != null)
            {
                var turntableDoubleRewardDialog = HUIManager.Instance.ShowPanel<Turntable_doubleRewardsView>("Turntable_doubleRewards", true);
                // Both the base award and the crit award are granted only when this dialog runs
                // its callback.
                turntableDoubleRewardDialog.Init(m_award, m_award_crit,
                    () =>
                    {
                        ItemManager.Instance.AddItems(m_award, DlogMoneyFlowReason.Turntable, DlogItemFlowReason.Turntable);
                        ItemManager.Instance.AddItems(m_award_crit, DlogMoneyFlowReason.Turntable, DlogItemFlowReason.Turntable);
                    }
                    );
            }
            else
            {
                HUIManager.Instance.ShowItemRewardsPanel(m_award, () => ItemManager.Instance.AddItems(m_award, DlogMoneyFlowReason.Turntable, DlogItemFlowReason.Turntable), null);
            }
		}
	}

	void OnGetStartTurntableData(bool isSuccess, StartTurntableDown data, List<FreeGiftResource> awards)
	{
		if (isSuccess)
		{
			m_awardData = data;
			// awards[0] is the main prize; a second entry is kept as the crit award only when
			// exactly two are returned.
			m_award = awards[0];
		    if (awards.Count == 2)
				m_award_crit = awards[1];
			else
				m_award_crit = null;
			_DoCost();
            RefleshCritBar_OnStart();

			// Finds the slot whose goods match the server result. The spin starts from the
			// previous slot, and then that field is set to the target for DoStartEndTurn.
			for (int a = 0; a < m_lstComponent.Count; a++)
			{
				if (m_lstComponent[a].IsSelectedSlot(data.goodsId, data.goodsType, data.goodsName))
				{
					m_turntable.StartTurn(RoundDuration, BeginTurnDuration, m_count, m_lastSelectSlotIndex, OnTurnTableFinish);
					m_lastSelectSlotIndex = a;
					// The integer overload of Random.Range excludes the upper bound, so braking
					// starts after 3 or 4 seconds.
					Invoke("DoStartEndTurn", UnityEngine.Random.Range(3, 5));

					if (m_isFreeType == 1)
					{
						UserProfilePersistence.Instance.UserProfile.FreeTurntableLastTime = HTimeManager.instance.now;
						UserProfilePersistence.Instance.CommitProfile();
					}
				    return;
				}
			}
			// No slot matched the result, so no spin starts; the mask is lifted and an error modal
			// is shown.
			SetMask(false);
			ModalManager.AddModal(TextLocalization.Localize("tips"), TextLocalization.Localize("need_net"), null, 1);
		}
		else
		{
			SetMask(false);
			ModalManager.AddModal(TextLocalization.Localize("tips"), TextLocalization.Localize("need_net"), null, 1);
            
		}
	}

	void InitSlot()
	{
		m_lstComponent.Clear();
		TurntableSlotComponent component = m_slot.GetComponent<TurntableSlotComponent>();
		m_lstComponent.Add(component);

        // GetCarIndex is passed to every slot's Init along with that slot's award.
        int index = TurntableData.GetCarIndex();

		for (int a = 1; a < m_count; a++)
		{
			GameObject go = GameObject.Instantiate(m_slot);
			go.name = string.Format("slot{0}", a);
			go.transform.SetParent(m_slot.transform.parent);
			go.transform.localScale = Vector3.one;
			// Slots are spaced evenly around the wheel; with 8 slots, they are 45 degrees apart.
			go.transform.localEulerAngles = new Vector3(0, 0, ((float)a / m_count) * 360);
			go.transform.localPosition = Vector3.zero;
			TurntableSlotComponent component1 = go.GetComponent<TurntableSlotComponent>();
			component1.Init(a, index, TurntableData.award[a]);
			m_lstComponent.Add(component1);
		}
		// The template is slot 0 and is set up after the cloning.
		component.Init(0, index, TurntableData.award[0]);
	}

	void InitLight()
	{
		m_lstLights.Clear();
		m_lstLights.Add(m_light);
		for (int a = 1; a < m_count * 2; a++)
		{
			GameObject go = GameObject.Instantiate(m_light);
			go.name = string.Format("light{0}", a);
			go.transform.SetParent(m_light.transform.parent);
			go.transform.localScale = Vector3.one;
			// Lights go in the negative direction at half the slot spacing, matching the negative
			// sign of Turntable.Rotation; with 8 slots, there are 16 lights 22.5 degrees apart.
			go.transform.localEulerAngles = new Vector3(0, 0, ((float)a / m_count) * 0.5f * -360);
			go.transform.localPosition = Vector3.zero;
			m_lstLights.Add(go);
		}
	}

	void SetLight_Playing()
	{
		// Lights one lamp that follows the wheel. Example: present 0.25 with 16 lights gives (0.75
		// × 16) − 1 = 11.
		int index = (int)((1 - m_turntable.Present) * m_lstLights.Count - 1);
		for (int a = 0; a < m_lstLights.Count; a++)
		{
			if (a != index)
			{
				m_lstLights[a].SetActive(false);
			}
			else
			{
				m_lstLights[a].SetActive(true);
			}
		}
	}

	void SetLight_Normal()
	{
		for (int a = 0; a < m_lstLights.Count; a++)
		{
			if (a % 2 == 0)
			{
                m_lstLights[a].SetActive(m_light_isSingle ? false : true);
            }
			else
			{
                m_lstLights[a].SetActive(m_light_isSingle ? true : false);
            }
		}
        // Resets the idle timer so that a forced call also restarts the half-second blink.
        m_light_normal_span = 0;
        m_light_isSingle = !m_light_isSingle;
    }

	/// <summary>
	/// Tracks the spin as a fraction of one full turn, called present, kept in the range 0 to 1.
	/// The states run in order: Start speeds up to normal speed; EndTurn switches to WaitToSlow;
	/// reaching m_BeginSlowPresent starts SlowDown, a linear slowdown; ToEnd then eases onto the
	/// target; Stop calls m_onFinish.
	/// </summary>
	class Turntable
	{
		private int m_count;
		private TurnState m_state;
		private float m_present;
		private float m_normalSpeed;
		private float m_BeginSlowPresent;
		private float m_speed;
		private float m_speed_reduce;
		private float m_speed_add;
		private float m_endPresent;
		private Action m_onFinish;

		public int Count
		{
			get
			{
				return m_count;
			}
		}

		public bool IsStart
		{
			get
			{
				return m_state != TurnState.Stop;
			}
		}

		public float Present
		{
			get
			{
				return m_present;
			}
		}

		public float Rotation
		{
			get
			{
				return m_present * -360;
			}
		}

		public void StartTurn(float roundDuration, float beginTurnDuration, int count, int startIndex, Action onFinish)
		{
			// With fewer than two slots the call does nothing, and the state stays Stop.
			if (count < 2)
				return;
			m_normalSpeed = 1f / roundDuration;
			m_speed = 0;
			m_count = count;
			m_state = TurnState.Start;
			m_present = (float)startIndex / count;
			m_onFinish = onFinish;
			// Speed is in turns per second. With the defaults 0.5 and 2, normal speed is 2 turns
			// per second, reached after 2 seconds at 1 turn per second squared.
			m_speed_add = m_normalSpeed / beginTurnDuration;
		}

		public void EndTurn(int targetIndex, float endTurnDuration)
		{
			m_speed = m_normalSpeed;
			m_state = TurnState.WaitToSlow;
			m_speed_reduce = m_normalSpeed / endTurnDuration;
			m_endPresent = (float)targetIndex / m_count;
			// Braking from speed v over time T covers v·T/2 turns. With the defaults, v = 2 and T
			// = 5: braking takes 5 turns, and the offset of 20 whole turns wraps back to the
			// target fraction itself. So braking starts as the wheel passes the target and comes
			// back to it 5 turns later. Example: target slot 3 of 8 gives 0.375 − 20, which the
			// loop wraps back to 0.375.
			m_BeginSlowPresent = m_endPresent - endTurnDuration * 2 * m_normalSpeed;
            while (m_BeginSlowPresent < 0f)
            {
                m_BeginSlowPresent++;
            }
        }

		public void Update()
		{
			if (!IsStart)
				return;
			if (m_state == TurnState.Start)
			{
				m_speed += Time.deltaTime * m_speed_add;
				if (m_speed >= m_normalSpeed)
				{
					m_speed = m_normalSpeed;
					m_state = TurnState.NormalSpeed;
				}
			}

			float dPresent = Time.deltaTime * m_speed;

            if (m_state == TurnState.SlowDown)
			{
				m_speed -= Time.deltaTime * m_speed_reduce;
                // dPresent uses the speed from before this frame's reduction, so ToEnd begins on
                // the frame after the speed reaches zero or less.
                if (dPresent <= 0f)
                {
                    m_state = TurnState.ToEnd;
                }
            }

			if(m_state == TurnState.ToEnd)
			{
				// Closes 10% of the remaining gap each frame; a gap of 0.1 falls below 0.0001
				// after about 66 frames.
				m_present += (m_endPresent - m_present) * 0.1f;
                if (Mathf.Abs(m_endPresent - m_present) < 0.0001)
                {
                    m_state = TurnState.Stop;
                    m_onFinish.SafeCall();
                    return;
                }
			}
			else
			{
				m_present += dPresent;
			}

			if (m_present > 1)
				m_present --;

			// The switch point counts as reached when it lies within this frame's step.
			if (m_state == TurnState.WaitToSlow && Mathf.Abs(m_BeginSlowPresent - m_present) <= dPresent)
			{
				m_present = m_BeginSlowPresent - Time.deltaTime * m_speed_reduce;
				m_state = TurnState.SlowDown;
			}
		}

		private enum TurnState
		{
			Stop,
			Start,
			NormalSpeed,
			WaitToSlow,
			SlowDown,
			ToEnd
		}

		public float GetSpeed(float force)
		{
			// Clamps force to the range 0.3 to 3 and returns its reciprocal; for example, 2 gives
			// 0.5.
			return 1f / Mathf.Clamp(force, 0.3f, 3f);
		}
	}
}
