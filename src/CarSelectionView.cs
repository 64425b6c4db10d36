/*
 * A Unity car-selection and garage screen: it lays out the visible cars as a horizontal row inside
 * a ScrollRect that a ScrollRectSnap centres one car at a time. It then rebuilds the title, stars,
 * skill, stats and the set of action buttons for whichever car is centred. Awake caches components
 * and wires the button clicks. SetupCars rebuilds the row and snaps to a starting car, and each
 * snap change flows through OnSnapChange into InitCarAllInfo and then RefreshCarInfo. The shown
 * car's upgrade config is kept in m_carUpgradeConfig, and every button handler reads the car id
 * from it. StaticData.RaceType decides labels, analytics events, which race button appears and
 * where the back button leads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using com.branevia.platform;
using com.branevia.retroracers.model.item.game.city;
using Branevia.HorizonChase.UINavigation.Context;
using System.Text;
using Branevia.DoctorAudio;

public class CarSelectionView : MonoBehaviour
{
    #region Params & references
	/// <summary>
	/// Asset list of car models. Awake copies it with Instantiate into m_carList, and SetupCars
	/// reads that copy rather than this field.
	/// </summary>
	public CarModelDataList CarList;
	const string MODAL_ANIM = "select_car_in";

	#region Animation
	Animation m_animation;
	#endregion

	#region GameObjects
	/// <summary>
	/// Holder for the per-car "car_NN" objects that SetupCars creates, destroying any earlier ones
	/// first. The upgrade handlers look cars up by the path "cars/car_NN/..." under the
	/// ScrollRectSnap's transform, so this container's name and place must match that path.
	/// </summary>
	[SerializeField] 
	RectTransform m_carsParent;
	/// <summary>
	/// Its content width is set from the car count in SetupCars, and its ScrollRectSnap component
	/// is cached into m_snap.
	/// </summary>
	[SerializeField] 
	UnityEngine.UI.ScrollRect m_carScrollRect;
	/// <summary>
	/// Lock overlay shown over a car the player does not own. InitCarAllInfo clears its child Text
	/// for unowned cars and forces it on while the unlock animation plays.
	/// </summary>
	[SerializeField] 
	GameObject m_carBlockedGO;
	/// <summary>
	/// Clicking it runs OnButtonLockerClick, which reacts only for package and VIP car sources.
	/// </summary>
	[SerializeField] 
	GameObject m_buttonLocker;
	const string MODAL_ANIM_BUTTON_LOCKER = "offset_1";
    /// <summary>
    /// Shown while no unlock is playing. ShowUnlockCarAnim and PlayUnlockEffectAndRefreshCar switch
    /// it and m_carBlocked_unlock in opposite directions.
    /// </summary>
    [SerializeField]
    GameObject m_carBlocked_locker;
    [SerializeField]
    GameObject m_carBlocked_unlock;
    /// <summary>
    /// Must hold a clip named by CLIP_UNLOCK_CAR, because OnUnlockCarAnim polls IsPlaying on that
    /// name to learn when the unlock has finished.
    /// </summary>
    [SerializeField]
    Animation m_carBlocked_anim;
    const string CLIP_UNLOCK_CAR = "unlock_car";
	/// <summary>
	/// Shown only for race types other than None and Endless, and only when the car is usable.
	/// TryShowTutorial reads its active state.
	/// </summary>
	[SerializeField] 
	GameObject m_raceButtonGO;
	[SerializeField] 
	GameObject m_raceButtonLockGO;
	/// <summary>
	/// Endless counterpart of m_raceButtonGO, shown only in Endless mode for a usable car.
	/// </summary>
	[SerializeField] 
	GameObject m_startGameButton;
	/// <summary>
	/// Labelled in OnEnable: the "race" text in Endless mode and the "next" text otherwise.
	/// </summary>
	[SerializeField] 
	UnityEngine.UI.Text m_txtRaceLock;
	[SerializeField]
	UnityEngine.UI.Text m_title;
	[SerializeField]
	UnityEngine.UI.Text m_titleLevel;
	/// <summary>
	/// Optional star row. RefreshCarInfo activates the first Star children and hides the rest, and
	/// does nothing when the reference is empty.
	/// </summary>
	[SerializeField]
	Transform m_starPanel;
	[SerializeField]
	UnityEngine.UI.Text m_description;
	[SerializeField]
	EventTrigger m_callInDisabledCar;
	[SerializeField]
	EventTrigger m_callOutDisabledCar;
	/// <summary>
	/// Arrow objects that OnSnapChange hides at the ends of the row. Awake caches each one's child
	/// EventTrigger for TriggerArrowLeft and TriggerArrowRight.
	/// </summary>
	[SerializeField]
	GameObject m_goArrowLeft;
	[SerializeField]
	GameObject m_goArrowRight;
	[SerializeField]
	CarStatsComponent m_carStatsComponent;
	[SerializeField]
	GameObject m_upgradeButton;
	/// <summary>
	/// Shown with the upgrade button only when the one-step max upgrade is not offered.
	/// </summary>
	[SerializeField]
	GameObject m_upgradeButtonEffect;
	[SerializeField]
	GameObject m_maxUpgradeButton;
	/// <summary>
	/// Filled with the localized price text of the max-upgrade commodity.
	/// </summary>
	[SerializeField]
	UnityEngine.UI.Text m_maxUpgradeGiveCoin;
	/// <summary>
	/// Positioned at run time: moved onto the to-get button's spot for plain purchases, or 370
	/// units to its left for FuryPackage cars, where both buttons show.
	/// </summary>
	[SerializeField]
	GameObject m_buyButton;
	[SerializeField]
	GameObject m_buyButtonEffect;
	[SerializeField]
	GameObject m_toGetButton;
	[SerializeField]
	UnityEngine.UI.Text m_rallyCarCannotUseText;
	/// <summary>
	/// Shown only in Rally mode, for a car the player owns but the current rally race does not
	/// allow.
	/// </summary>
	[SerializeField]
	GameObject m_rallyCarCannotUse;
	/// <summary>
	/// Template for the upgrade effect. A single instance is created on first use, kept in
	/// m_upgradeEffect, and moved between cars.
	/// </summary>
	[SerializeField]
	GameObject m_carUpgradeEffect;
	/// <summary>
	/// Turned on after an unlock finishes and off in OnDisable and when a new unlock starts.
	/// </summary>
	[SerializeField]
	GameObject m_carUnlockEffect;
	[SerializeField]
	GameObject m_shareButton;
	[SerializeField]
	UnityEngine.UI.Text m_backBtnText;
	/// <summary>
	/// Shown only while the car with id 10190 is displayed. Clicking it runs OnVipClick.
	/// </summary>
	[SerializeField]
	GameObject m_vipIcon;
	[SerializeField]
	UnityEngine.UI.Text m_skillName;
	[SerializeField]
	UnityEngine.UI.Text m_toGetButtonTextDesc;
	/// <summary>
	/// Spacing between neighbouring cars in content units. With 5 cars and 1000, the content is
	/// 4000 wide and the cars sit at -2000, -1000, 0, 1000 and 2000.
	/// </summary>
	[SerializeField]
	float m_carDistance = 1000f;
	#endregion

	#region Internals
	ScrollRectSnap m_snap;
	CarModelDataList m_carList;
	/// <summary>
	/// Cars in display order, rebuilt by SetupCars. OnSnapClick indexes it with the snap's current
	/// target index, so the two orders are expected to line up.
	/// </summary>
	List<CarModel> m_orderedCars;
	bool m_lastCarSelectedWasValid;
	/// <summary>
	/// Upgrade config of the car currently shown, set by RefreshCarInfo and null when that car has
	/// none. The buy, to-get, locker, unlock and back-to-garage paths all take the car id from it.
	/// </summary>
	CarUpgradeConfig m_carUpgradeConfig;
	/// <summary>
	/// True when the shown car is owned and, in Rally mode, also allowed for the current rally
	/// race.
	/// </summary>
	bool m_currentCarCanUse;
	/// <summary>
	/// Lazily created copy of m_carUpgradeEffect. It is reparented under whichever car was last
	/// upgraded.
	/// </summary>
	GameObject m_upgradeEffect;
	#endregion
	#endregion

	#region UI Controllers
	/// <summary>
	/// Caches components and binds the click handlers. Each binding uses plain assignment, so it
	/// replaces any handler already on that listener. The share button is bound separately with +=
	/// in OnEnable and -= in OnDisable.
	/// </summary>
	void Awake ()
	{
		m_carList = (CarModelDataList) Instantiate(CarList);
		m_arrowLeftTrigger = m_goArrowLeft.GetComponentInChildren<EventTrigger>();
		m_arrowRightTrigger = m_goArrowRight.GetComponentInChildren<EventTrigger>();
		m_snap = m_carScrollRect.GetComponent<ScrollRectSnap>();

		m_animation = GetComponent<Animation>();

		UIEventListener.Get(m_upgradeButton).onClick = OnUpgradeButtonClicked;
        UIEventListener.Get(m_maxUpgradeButton).onClick = OnMaxUpgradeButtonClicked;
		UIEventListener.Get(m_buyButton).onClick = OnBuyCarButtonClicked;
		UIEventListener.Get(m_toGetButton).onClick = OnToGetButtonClicked;
		UIEventListener.Get(m_buttonLocker).onClick = OnButtonLockerClick;
        UIEventListener.Get(m_vipIcon).onClick = OnVipClick;
	}

	void Start()
	{
	}

    /// <summary>
    /// Rebuilds the whole car row and snaps to a starting car. A non-empty pSelectCarId is looked
    /// up as "&lt;id&gt;(Clone)", the name of the car instance. When it is empty, the method tries,
    /// in order, a tutorial default, the Rally choice, the last chosen car, StaticData.CarId, and
    /// finally an owned car.
    /// </summary>
    public void SetupCars(string pSelectCarId = "")
    {
        //新手流程 如果没有选择默认车型，且还未教学过换车型 则教学确认下一步
        if (string.IsNullOrEmpty(pSelectCarId) && !TutorialManager.Instance.IsTutorialPassed(HTutorialType.BuyCar_2) && !TutorialManager.Instance.Is_San_Francisco)
        {
            // Reads the tutorial car's int id from a switch, falling back to the given default,
            // and converts it to a string id only when the player can afford it.
            int defaultCarId = HSwitchManager.GetOrDefault("buy_car_id_1800", 10120);
            // If the player lacks the coins, nothing is preselected and the BuyCar_2 tutorial
            // stays open. If the player already owns the car, BuyCar_2 is closed at once because
            // there is nothing left to buy.
            if (!CarConfigManager.Instance.HasCar(defaultCarId))
            {
                CarConfig cCarConfig = CarConfigManager.Instance.GetCarConfig(defaultCarId);
                int iPrice = cCarConfig.Coin;
                if (CurrencyManager.Instance.GetCoin() >= iPrice)
                {
                    pSelectCarId = cCarConfig.StringID;
                    if (!TutorialManager.Instance.IsTutorialPassed(HTutorialType.BuyCar))
                    {
                        TutorialManager.Instance.OverTutorial(HTutorialType.BuyCar, false, true);
                    }
                    // The BuyCar_2 tutorial is held back while an activity popup is showing.
                    if (!ActivityManager.instance.PopupShowFlag)
                    {
                        TutorialManager.Instance.TryShowTutorial(HTutorialType.BuyCar_2);
                    }
                }
            }
            else
            {
                TutorialManager.Instance.OverTutorial(HTutorialType.BuyCar_2, false, true);
            }
        }

        SetBackButtonName();
        m_lastCarSelectedWasValid = false;
        // Destroy only takes effect at the end of the frame. DetachChildren therefore removes the
        // old cars from the hierarchy right away, so the new "car_NN" holders do not share names
        // or indices with dying ones.
        for (int i = m_carsParent.childCount - 1; i >= 0; i--) Destroy(m_carsParent.GetChild(i).gameObject);
        m_carsParent.DetachChildren();
        // Clearing the targets keeps the snap from pointing at destroyed cars. Each new car
        // re-adds its own target below.
        m_snap.SnapTargets.Clear();

        List<CarModel> models = new List<CarModel>();

        List<string> showIds = CarConfigManager.Instance.GetShowCarIds();
        m_carList.CarModels.ForEach(model => {
            // A car is listed when it is in the configured show list or the player already owns
            // it.
            if (showIds.Contains(model.ItemId) || PlayerItemContainer.Instance.HasPlayerItem(model.ItemId))
			{
                // On every platform except iPhone, the car whose int id is 10140 is left out even
                // when owned. The return skips only this model inside the ForEach lambda.
                if (Application.platform != RuntimePlatform.IPhonePlayer && model.ItemId.Equals(CarConfigManager.Instance.GetStrId(10140)))
				{
					return;
				}
                models.Add(model); 
			}
        });

        // Ascending by CarConfig.Order. List.Sort is not stable, so cars with equal Order may come
        // out in either order.
        models.Sort((m1, m2) =>
        {
            CarConfig c1 = CarConfigManager.Instance.GetCarConfig(m1.ItemId);
            CarConfig c2 = CarConfigManager.Instance.GetCarConfig(m2.ItemId);
            return  c1.Order.CompareTo(c2.Order);
        });
        m_orderedCars = models;
		float content = (m_orderedCars.Count - 1f) * m_carDistance;
		m_carScrollRect.content.sizeDelta = new Vector2(content, 0);
		// The row is centred on the content's origin: with 3 cars and 1000 spacing, the first car
		// starts at -1000.
		float initialOffset = -content / 2;
		Vector3 position = new Vector3(initialOffset, 0, 0);
		Vector3 rotation = new Vector3(0, 135, 0);
		Vector3 scale = new Vector3(200,200,200);
        Vector3 offset = new Vector3(m_carDistance, 0, 0);
		Quaternion rot = Quaternion.Euler(rotation);

        int availableCarNum = -1;
        for (int i = 0; i < m_orderedCars.Count; i++) {
            // Holder names are two-digit indices such as "car_03". The upgrade handlers rebuild
            // the same name from the snap index to find the car's "root" transform.
            GameObject go = new GameObject(string.Format("car_{0:00}",i));
			go.transform.SetParent(m_carsParent, false);
			go.transform.localPosition = position;
			go.transform.localRotation = rot;
			go.transform.localScale = scale;
            // Unity names the copy "<prefab name>(Clone)". That name becomes the snap target name,
            // and OnSnapChange splits it at '(' to get the car id back. Snapping by "<id>(Clone)"
            // therefore only works when the prefab is named after the item id.
            GameObject gCar = (GameObject)Instantiate(m_orderedCars[i].ModelPrefab, Vector3.zero, Quaternion.identity);
			gCar.transform.SetParent(go.transform, false);
            CarConfigManager.Instance.AddCarEffect(m_orderedCars[i].ItemId, gCar, 1f);

            Animation anim = gCar.GetComponent<Animation>();
			bool playerItemContainerContainsModel = true;
            anim.clip = playerItemContainerContainsModel ? anim.GetClip("select_car") : anim.GetClip("select_car_disabled");
            anim.playAutomatically = true;
            anim.Play(anim.clip.name, PlayMode.StopAll);
			anim.enabled = false;
			anim.enabled = true;

			// The whole holder moves to Unity's built-in "Ignore Raycast" layer, which physics
			// raycasts skip.
			TransformUtils.ChangeLayersRecursively(go.transform, LayerMask.NameToLayer("Ignore Raycast"));

			ScrollRectSnap.SnapTarget st = new ScrollRectSnap.SnapTarget();
			st.Content = gCar.transform;
			st.Name =  gCar.name;
			// The snap position is the negated local position, because the content has to move the
			// opposite way to centre the car. A car at -2000 gets target +2000.
			st.Position =  (Vector2)position * -1;
			m_snap.AddSnapTarget(st);

			position += offset;

            // Only the first car in display order that the rally race allows is remembered. The
            // availableCarNum < 0 check stops later cars from overwriting it.
            if (StaticData.RaceType == RaceType.Rally && availableCarNum < 0)
            {
                bool pass = RallyManager.Instance.CheckCarCanUsed(StaticData.RallyId, StaticData.RallyRaceId, m_orderedCars[i].ItemId);
                if (pass)
                {
                    availableCarNum = i;
                }
            }
        }

		m_snap.SortSnapTargets();

		if (!string.IsNullOrEmpty(pSelectCarId))
        {
            m_snap.InstantSnapTo(pSelectCarId + "(Clone)");
        }
		else if (StaticData.RaceType == RaceType.Rally)
		{
            // For Rally, the order is: the first allowed car, then the first unowned car that can
            // be bought, then index 0.
            int snapIndex = availableCarNum;
            if (snapIndex == -1)
            {
				for (int i = 0; i < m_orderedCars.Count; i++)
				{
					if (PlayerItemContainer.Instance.HasPlayerItem(m_orderedCars[i].ItemId))
					{
						continue;
					}
					CarConfig config = CarConfigManager.Instance.GetCarConfig(m_orderedCars[i].ItemId);
					if (config.CanBuy)
					{
						snapIndex = i;
						break;
					}
				}
            }
            if (snapIndex == -1)
            {
                snapIndex = 0;
            }
            m_snap.InstantSnapTo(snapIndex);
		}
		else
        {
            // InitCarAllInfo stores the last chosen car only for a usable car and clears it to
            // null otherwise. In practice this path reopens the last usable car.
            string lastCar = UserProfilePersistence.Instance.GetLastChosenCar();
            string defaultCar = StaticData.CarId;
            if (!string.IsNullOrEmpty(lastCar))
            {
                m_snap.InstantSnapTo(lastCar + "(Clone)");
            }
            else if (!string.IsNullOrEmpty(defaultCar) && PlayerItemContainer.Instance.HasPlayerItem(defaultCar))
            {
                m_snap.InstantSnapTo(defaultCar + "(Clone)");
            }
            else
            {
                // The loop keeps overwriting i, so it ends on the last owned car in display order.
                // If no car is owned, it stays 0.
                int i = 0;
                for (int j = 0; j < m_orderedCars.Count; j++)
                {
                    if (PlayerItemContainer.Instance.HasPlayerItem(m_orderedCars[j].ItemId))
                    {
                        i = j;
                    }
                }

				m_snap.InstantSnapTo(i);
            }
        }

        //車庫彈出主礼包
        if (StaticData.RaceType == RaceType.None)
        {
            // The garage package popup is checked only outside any race flow (RaceType.None).
            ActivityManager.instance.CheckPackagePopup(PackagePopupPlace.Garage);
        }

        // Destroys the "WordPanel" panel if one is open when the garage is built.
        GameObject go2 = HUIManager.Instance.GetShowedPanel("WordPanel");
        if (go2 != null)
        {
            Destroy(go2);
        }
    }

    /// <summary>
    /// Labels the back button to match OnBackButtonClicked: None and Endless return to the world
    /// map, and every other race type goes back to a race or track selection.
    /// </summary>
    void SetBackButtonName()
    {
        if (StaticData.RaceType == RaceType.None || StaticData.RaceType == RaceType.Endless)
        {
            m_backBtnText.text = TextLocalization.Localize("main_panel");
        }
        else
        {
            m_backBtnText.text = TextLocalization.Localize("select_race");
        }
    }

    /// <summary>
    /// Runs on item changes, but only while the to-get button shows a non-empty under text. That
    /// text carries counts such as pieces owned or days left, so the shown car is rebuilt to
    /// refresh them.
    /// </summary>
    void OnItemChange()
    {
        if (m_toGetButton.activeSelf)
        {
            UnityEngine.UI.Text txtUnderText = m_toGetButton.transform.Find("under_text").GetComponent<UnityEngine.UI.Text>();
            if (!string.IsNullOrEmpty(txtUnderText.text))
            {
                InitCarAllInfo(CarConfigManager.Instance.GetStrId(m_carUpgradeConfig.CarId));
            }
        }
    }

    /// <summary>
    /// Each subscription here is removed one-for-one in OnDisable, so repeated enable and disable
    /// cycles do not stack handlers.
    /// </summary>
    public void OnEnable()
    {
        CurrencyManager.Instance.OnCoinChange += OnCoinOrDiamondChanged;
        CurrencyManager.Instance.OnDiamondChange += OnCoinOrDiamondChanged;
        UIEventListener.Get(m_shareButton).onClick += OnShareButtonClick;
        HUIManager.Instance.OnTaskViewOpenBefore += BackToMap;
        ItemManager.Instance.OnItemChange += OnItemChange;

        HUIManager.Instance.GarageShow(true);

        // Pause tracking is registered only for the garage (None) and Normal car selection,
        // matching the Delete calls in OnDisable.
        if (StaticData.RaceType == RaceType.None)
        {
            DlogPauseCollectionHelper.Register("garage_pause");
        }
        else if (StaticData.RaceType == RaceType.Normal)
        {
            DlogPauseCollectionHelper.Register("car_selection_pause");
        }

        m_txtRaceLock.text = (StaticData.RaceType == RaceType.Endless) ? TextLocalization.Localize("race") : TextLocalization.Localize("next");

        // Starts the stay timer that OnDisable reports under a key chosen by race type.
        DlogStayTimeHelper.RecordTime();
    }

    /// <summary>
    /// StaticData.RaceType is read at the moment of disabling. BackToMap sets it to None first, so
    /// leaving that way reports the garage keys.
    /// </summary>
    public void OnDisable()
    {
        CurrencyManager.Instance.OnCoinChange -= OnCoinOrDiamondChanged;
        CurrencyManager.Instance.OnDiamondChange -= OnCoinOrDiamondChanged;
        UIEventListener.Get(m_shareButton).onClick -= OnShareButtonClick;
        HUIManager.Instance.OnTaskViewOpenBefore -= BackToMap;
        ItemManager.Instance.OnItemChange -= OnItemChange;

        HUIManager.Instance.GarageShow(false);

        // Hides the unlock effect so it is not still showing the next time the screen opens.
        m_carUnlockEffect.gameObject.SetActive(false);

        // Stay time is reported only for None, Normal, Arena, Rally and Ladder. Other race types,
        // such as Endless, report nothing here.
        if (StaticData.RaceType == RaceType.None)
        {
            DlogPauseCollectionHelper.Delete("garage_pause");
            DlogStayTimeHelper.ReportStayTime("garage_stay");
        }
        else if (StaticData.RaceType == RaceType.Normal)
        {
            DlogPauseCollectionHelper.Delete("car_selection_pause");
            DlogStayTimeHelper.ReportStayTime("normal_car_stay");
        }
        else if (StaticData.RaceType == RaceType.Arena)
        {
            DlogStayTimeHelper.ReportStayTime("arena_car_stay");
        }
        else if (StaticData.RaceType == RaceType.Rally)
        {
            DlogStayTimeHelper.ReportStayTime("rally_car_stay");
        }
        else if (StaticData.RaceType == RaceType.Ladder)
        {
            DlogStayTimeHelper.ReportStayTime("ladder_car_stay");
        }        
    }

    void OnShareButtonClick(GameObject go)
    {
        // Shares StaticData.CarId, which InitCarAllInfo sets to the car currently shown.
        HUIManager.Instance.ShowShareSelectPanel(CarConfigManager.Instance.GetIntId(StaticData.CarId), null);
    }

	void OnDestroy()
	{
	}

	/// <summary>
	/// Takes the car id from the text before the first '(' in the target name, so "carA(Clone)"
	/// becomes "carA". The left arrow hides at index 0 and the right arrow at the last index. With
	/// a single car, both hide.
	/// </summary>
	public void OnSnapChange(ScrollRectSnap.SnapTarget p_old, ScrollRectSnap.SnapTarget p_new )
	{
        string[] names = p_new.Name.Split('(');
        string carName = names[0];
		int idx = m_snap.GetSnapTargetIndex(p_new.Name);
		m_goArrowLeft.SetActive(idx > 0);
		m_goArrowRight.SetActive(idx < m_snap.SnapTargets.Count - 1);

        InitCarAllInfo(carName);
    }

	/// <summary>
	/// Central refresh for one car. It sets visibility from ownership and rally rules, then calls
	/// RefreshCarInfo. That call must come after m_currentCarCanUse is set, because
	/// SetUpgradeButtonInfo reads it. The method then saves the choice, sets StaticData.CarId and
	/// schedules the tutorial check.
	/// </summary>
	void InitCarAllInfo(string carName)
	{
        // Viewing the car that was last unlocked clears that marker.
        if (carName == UserProfilePersistence.Instance.LastUnlockedCar)
        {
            UserProfilePersistence.Instance.LastUnlockedCar = null;
        }
        //车子是否能使用
        m_title.transform.parent.gameObject.SetActive(true);
        // Three cases follow: owned and allowed makes the car usable; owned but blocked by the
        // rally shows the rally message; not owned shows the lock overlay and the ways to get the
        // car.
        bool isCanUse = PlayerItemContainer.Instance.HasPlayerItem(carName);
        m_currentCarCanUse = isCanUse;
        if (StaticData.RaceType == RaceType.Rally)
        {
            bool rallyCan = RallyManager.Instance.CheckCarCanUsed(StaticData.RallyId, StaticData.RallyRaceId, carName);
            m_currentCarCanUse = isCanUse && rallyCan;
        }
        // A car flagged for the unlock animation forces the overlay on so the animation can play.
        if (!string.IsNullOrEmpty(CarConfigManager.Instance.unlockAnimCarId) && CarConfigManager.Instance.unlockAnimCarId == carName)
        {
            m_carBlockedGO.SetActive(true);
            ShowUnlockCarAnim();
            // Cleared right away. PlayUnlockEffectAndRefreshCar calls InitCarAllInfo again after
            // the animation, and this clearing keeps that call from starting the animation a
            // second time.
            CarConfigManager.Instance.unlockAnimCarId = null;
        }
        else
        {
            m_carBlockedGO.SetActive(!isCanUse);
        }
        // Set here for every unowned car, but the Buy and other-source branches below turn it off
        // again. It stays on only for cars with From None.
        m_raceButtonLockGO.SetActive(!isCanUse);
        if (StaticData.RaceType == RaceType.Rally)
        {
            // Shown only when the car is owned but the rally race rejects it.
            m_rallyCarCannotUse.gameObject.SetActive(isCanUse && !m_currentCarCanUse);
        }
        else
        {
            m_rallyCarCannotUse.gameObject.SetActive(false);
        }
        m_upgradeButton.transform.parent.gameObject.SetActive(m_currentCarCanUse);
        m_raceButtonGO.SetActive(StaticData.RaceType != RaceType.None && StaticData.RaceType != RaceType.Endless && m_currentCarCanUse);
        m_startGameButton.SetActive(StaticData.RaceType == RaceType.Endless && m_currentCarCanUse);

        
        // Both are reset so a button from the previously shown car cannot remain visible.
        m_buyButton.SetActive(false);
        m_toGetButton.SetActive(false);
        //解锁按钮信息
        m_toGetButtonTextDesc.gameObject.SetActive(false);
        // For an unowned car, CarFrom.Buy gets a plain buy button, any other source except None
        // gets the to-get button with a label for that source, and None gets only the lock.
        if (!isCanUse)
        {
            CarConfig carConfig = CarConfigManager.Instance.GetCarConfig(carName);
            if (carConfig.From == CarFrom.Buy)
            {
                //购买车子
                m_buyButton.SetActive(true);
                m_buyButtonEffect.SetActive(true);
                // The buy button takes the to-get button's spot because the to-get button is
                // hidden in this case.
                m_buyButton.transform.localPosition = m_toGetButton.transform.localPosition;
                m_toGetButton.SetActive(false);
                m_raceButtonLockGO.SetActive(false);
            }
            else if (carConfig.From != CarFrom.None)
            {
                //购买车子
                m_buyButton.SetActive(false);
                m_raceButtonLockGO.SetActive(false);

                //特殊购买车子
                m_toGetButton.SetActive(true);
                // These child paths must exist in the button's hierarchy. Otherwise Find returns
                // null and the GetComponent call throws.
                UnityEngine.UI.Text buyButtonText = m_toGetButton.transform.Find("imagePanel/image/text").GetComponent<UnityEngine.UI.Text>();
                UnityEngine.UI.Image buyButtonTextImage = buyButtonText.transform.Find("icon").GetComponent<UnityEngine.UI.Image>();
                UnityEngine.UI.Text underButtonText = m_toGetButton.transform.Find("under_text").GetComponent<UnityEngine.UI.Text>();
                // Cleared first so under texts from the previous car do not carry over. Only some
                // sources fill them below.
                underButtonText.text = String.Empty;
                m_toGetButtonTextDesc.text = String.Empty;
                buyButtonTextImage.gameObject.SetActive(false);
                switch (carConfig.From)
                {
                    case CarFrom.Share:
                        buyButtonText.text = TextLocalization.Localize("get_car_button_share");
                        // Share cars show the to-get button only while the share activity is open.
                        m_toGetButton.SetActive(ShareManager.I.IsShareActivityOpen());
                        break;
                    case CarFrom.TreasureHunt:
                        buyButtonText.text = TextLocalization.Localize("get_car_button_find");
                        break;

                    case CarFrom.DayGift:
                        int openIndex = 0;
                        // openIndex comes back from the call. The label shows whether the gift can
                        // be claimed now, and a positive openIndex is put into the days-to-car
                        // text under the button.
                        bool canGet = ActivityManager.instance.CanGetDayGift(carConfig.IntID, out openIndex);
                        if (canGet)
                        {
                            buyButtonText.text = TextLocalization.Localize("get_car_button_sign");
                        }
                        else
                        {
                            buyButtonText.text = TextLocalization.Localize("get_car_button_has_sign");
                        }
                        if (openIndex > 0)
                        { 
                            underButtonText.text = string.Format(TextLocalization.Localize("get_car_button_sign_days_to_getcar"), openIndex);
                        }                        
                        break;

                    case CarFrom.FirstCharge:
                        buyButtonText.text = TextLocalization.Localize("first_package_buy_btn");
                        ActivityData fd = ActivityManager.instance.GetActivityData(9);
                        if (fd != null && fd.data != null && 0 < fd.data.Length)
                        {
                            string fdData = fd.data[0].msg;
                            if (!string.IsNullOrEmpty(fdData))
                            {
                            }
                        }
                        break;

                    case CarFrom.RoyalPackage:
                        buyButtonText.text = TextLocalization.Localize("royal_package_buy_btn");
                        ActivityData rd = ActivityManager.instance.GetActivityData(31);
                        if (rd != null && rd.data != null && 0 < rd.data.Length)
                        {
                            string rdData = rd.data[0].msg;
                            if (!string.IsNullOrEmpty(rdData))
                            {
                            }
                        }
                        break;

                    case CarFrom.VIPPackage:
                        buyButtonText.text = TextLocalization.Localize("vip_package_buy_btn");

                        break;

                    case CarFrom.FuryPackage:
                        buyButtonText.text = TextLocalization.Localize("fury_package_buy_btn");
                        ActivityData furyDataDiscount = ActivityManager.instance.GetActivityData(17);
                        if (furyDataDiscount != null && furyDataDiscount.data != null && 0 < furyDataDiscount.data.Length)
                        {
                            string furyDataDiscountData = furyDataDiscount.data[0].msg;
                            if (!string.IsNullOrEmpty(furyDataDiscountData))
                            {
                            }
                        }

                        // 显示打折购买的button
                        m_buyButton.SetActive(true);
                        m_buyButtonEffect.SetActive(false);
                        Vector3 temp = m_toGetButton.transform.localPosition;
                        temp.x -= 370;
                        m_buyButton.transform.localPosition = temp;
                        break;

                    case CarFrom.Bonus:
                        buyButtonText.text = TextLocalization.Localize("bonus_car_btn");

                        break;

                    case CarFrom.Video:
                        // 处理广告获得
                        VideoIdentifier videoId = AdvertisementManager.instance.GetVideoIdByCarId(carConfig.IntID);
                        // The label is formatted with the current watch count and the required
                        // count for this car's video.
                        buyButtonText.text = String.Format(TextLocalization.Localize("video_car_btn"), AdvertisementManager.instance.GetWatchTimes(carConfig.IntID), AdvertisementManager.instance.GetVedioSpanNum(videoId));
                        buyButtonTextImage.gameObject.SetActive(true);
                        buyButtonTextImage.sprite = SpriteHelper.LoadSprite("common", "BT_MAIN_VIDEO");
                        underButtonText.text = TextLocalization.Localize("video_car_btn_text");

                        break;

                    case CarFrom.LadderShop:
                        buyButtonText.text = TextLocalization.Localize("car_from_ladder_shop_btn");
                        // The piece progress, owned pieces against required pieces, is shown only
                        // when a piece id and a positive required count are configured.
                        if (carConfig.pieceID != 0 && carConfig.pieceCount > 0)
                        {
                            underButtonText.text = string.Format(TextLocalization.Localize("garage_piece_count"), ItemManager.Instance.GetItemCount(carConfig.pieceID), carConfig.pieceCount);
                        }
                         
                        break;

                    case CarFrom.TurnTable:
                        buyButtonText.text = TextLocalization.Localize("activity_name_102");
                        if (carConfig.pieceID != 0 && carConfig.pieceCount > 0)
                        {
                            underButtonText.text = string.Format(TextLocalization.Localize("garage_piece_count"), ItemManager.Instance.GetItemCount(carConfig.pieceID), carConfig.pieceCount);
                        }
                        break;

                    case CarFrom.EnzoPackage:
                        // The text depends on whether the car with id 10190 is owned. When it is,
                        // the description line under the button is shown instead of the under
                        // text.
                        bool isHaveEnzo = CarConfigManager.Instance.HasCar(10190);
                        if (isHaveEnzo)
                        {
                            // 显示恭喜拥有
                            buyButtonText.text = TextLocalization.Localize("package_enzo_button_text2");
                            m_toGetButtonTextDesc.text = TextLocalization.Localize("package_enzo_button_under_text2");
                            m_toGetButtonTextDesc.gameObject.SetActive(true);
                        }
                        else
                        {
                            buyButtonText.text = TextLocalization.Localize("package_enzo_button_text1");
                            underButtonText.text = TextLocalization.Localize("package_enzo_button_under_text1");  
                        }
                        break;
                    default:
                        break;
                }
            }
            else
            {
                m_buyButton.SetActive(false);
                m_toGetButton.SetActive(false);
                m_raceButtonLockGO.SetActive(true);
            }
		}
		else
		{
			m_buyButton.gameObject.SetActive(false);
		}

        //车子相关信息
        RefreshCarInfo(carName);

        // Only a usable car is remembered as last chosen. Otherwise it is cleared, so SetupCars
        // never reopens an unusable car through that path.
        if (m_currentCarCanUse)
        {
            UserProfilePersistence.Instance.SetLastChosenCar(carName);
            if (StaticData.RaceType == RaceType.Rally)
            {
                // If this car is already the one picked for the current rally race, snapping is
                // turned off and both arrows hidden, which locks the selection on it.
                string rallyPickCarId = RallyManager.Instance.GetCurrentRaceCarId(StaticData.RallyId, StaticData.RallyRaceId);
                if (!string.IsNullOrEmpty(rallyPickCarId) && rallyPickCarId == carName)
                {
                    m_snap.Enable(false);
                    m_goArrowLeft.gameObject.SetActive(false);
                    m_goArrowRight.gameObject.SetActive(false);
                }

            }
        }
        else
        {
            // An unowned car gets a blank lock text. An owned car reaching this branch was
            // rejected by the rally rules. In that case the lock is hidden, and the message says
            // whether another car is already picked for this race or the car simply cannot be
            // used.
            UnityEngine.UI.Text carBlockedText = m_carBlockedGO.GetComponentInChildren<UnityEngine.UI.Text>();
            if (!PlayerItemContainer.Instance.HasPlayerItem(carName))
            {
                carBlockedText.text = String.Empty;
            }
            else
            {
                m_carBlockedGO.SetActive(false);
                m_rallyCarCannotUseText.gameObject.SetActive(true);

                string rallyPickCarId = RallyManager.Instance.GetCurrentRaceCarId(StaticData.RallyId, StaticData.RallyRaceId);
                if (!string.IsNullOrEmpty(rallyPickCarId) && rallyPickCarId != carName)
                {
                    m_rallyCarCannotUseText.text = TextLocalization.Localize("car_limited");
                }
                else
                {
                    m_rallyCarCannotUseText.text = TextLocalization.Localize("car_can_not_use");
                }

            }
            
            UserProfilePersistence.Instance.SetLastChosenCar(null);
        }
        // Set even for unusable cars. The share button and other readers of StaticData.CarId
        // follow whatever is on screen.
        StaticData.CarId = carName;

        // Sharing is offered only for owned cars, and only when share car selection is enabled.
        if (ShareManager.I.IsShareCarSelect() && isCanUse)
        {
            m_shareButton.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            m_shareButton.transform.parent.gameObject.SetActive(false);
        }

        m_vipIcon.SetActive(CarConfigManager.Instance.GetIntId(carName) == 10190);

        // Invoke does not merge calls, so every InitCarAllInfo within the 0.1 second window
        // schedules its own TryShowTutorial.
        Invoke("TryShowTutorial", 0.1f); //等车子渲染出来
    }

    /// <summary>
    /// Reads button active states that InitCarAllInfo has just set, so it must run after that
    /// method.
    /// </summary>
    void TryShowTutorial()
    {
        if (m_raceButtonGO.gameObject.activeSelf && StaticData.RaceType == RaceType.Normal)
        {
            TutorialManager.Instance.TryShowTutorial(HTutorialType.CarSelect_Next);
        }
        else if (m_raceButtonGO.gameObject.activeSelf && StaticData.RaceType == RaceType.Arena)
        {
            TutorialManager.Instance.TryShowTutorial(HTutorialType.CarSelect_Next_Arena);
        }
        if (m_startGameButton.gameObject.activeSelf && StaticData.RaceType == RaceType.Endless)
        {
            TutorialManager.Instance.TryShowTutorial(HTutorialType.CarSelect_Next_Endless);
        }
		// A stored value of 1 is moved to 2 even when the upgrade group is hidden or a popup
		// blocks the tutorial. The upgrade tutorial is therefore tried at most once per stored
		// flag.
		if (PlayerPrefs.HasKey("ShowTutorialUpgradeCarStep") && PlayerPrefs.GetInt("ShowTutorialUpgradeCarStep") == 1)
		{
			PlayerPrefs.SetInt("ShowTutorialUpgradeCarStep", 2);
            if (m_upgradeButton.transform.parent.gameObject.activeSelf && !ActivityManager.instance.PopupShowFlag)
            {
                TutorialManager.Instance.TryShowTutorial(HTutorialType.CarUpgrade);
            }
		}

        // The car-unit info tutorial is tried only once the Arena "next" tutorial has been passed.
        if (TutorialManager.Instance.IsTutorialPassed(HTutorialType.CarSelect_Next_Arena))
        {
            TutorialManager.Instance.TryShowTutorial(HTutorialType.CarSelect_CarUnit_Info);
        }
        if (m_buyButton.gameObject.activeSelf && !ActivityManager.instance.PopupShowFlag)
        {
            TutorialManager.Instance.TryShowTutorial(HTutorialType.BuyCar);
        }
    }

    /// <summary>
    /// Loads the upgrade config for the car and fills the texts and stats. When no config exists,
    /// it returns early: m_carUpgradeConfig becomes null, and the title, description and stats keep
    /// the previous car's values.
    /// </summary>
    void RefreshCarInfo(string p_carName)
    {
        CarUpgradeConfig config = CarUpgradeManager.Instance.GetUpgradeConfig(p_carName);
        m_carUpgradeConfig = config;
        if (config == null)
        {
            return;
        }

        // Must follow the assignment above, because both helpers and the title read the new car's
        // data.
        SetUpgradeButtonInfo();

        SetBuyButtonInfo(p_carName);

        // Localization keys are built from the car id as "<id>_name" and "<id>_description".
        m_title.text = TextLocalization.Localize(string.Format("{0}_name", p_carName));
        // With level 3, this produces " Lv3".
        m_titleLevel.text = " Lv" + config.Level;
        if (m_starPanel != null)
        {
            for (int i = 0; i < m_starPanel.childCount; i++)
            {
                // With Star 3 and five child objects, children 0 to 2 become active and children 3
                // and 4 are hidden.
                m_starPanel.GetChild(i).gameObject.SetActive(i < config.Star);
            }
        }
        m_description.text = TextLocalization.Localize(string.Format("{0}_description", p_carName));


        int skillId = CarConfigManager.Instance.GetCarSkillId(p_carName);
        // When skillId is positive but no SkillConfig is found, m_skillName keeps whatever text
        // and visibility it had before.
        if (skillId > 0)
        {
            SkillConfig sk = SKillManager.Instance.GetConfig(skillId);
            if (sk != null)
            {
                StringBuilder desc = new StringBuilder(sk.Desc);
                // A line break goes before the first occurrence of "bumping" in the description.
                // Later occurrences are left as they are.
                int index = desc.ToString().IndexOf("bumping");
                if (index != -1)
                {
                    desc.Insert(index, "\n");
                }

                m_skillName.text = String.Format(TextLocalization.Localize("car_skill_info"), sk.Name, desc);
                m_skillName.gameObject.SetActive(true);
            }

        }
        else
        {
            m_skillName.gameObject.SetActive(false);
        }

        //stat
        m_carStatsComponent.OnCarModelChange(p_carName, false, false);
    }


    /// <summary>
    /// Both upgrade groups hide when there is no config, when the car is not usable, or when it is
    /// at MaxLevel. Otherwise the normal upgrade shows. The max-upgrade button is added only on the
    /// Net platform with the Max_Updrage_Car switch open.
    /// </summary>
    void SetUpgradeButtonInfo()
    {
        if (m_carUpgradeConfig == null || !m_currentCarCanUse)
        {
            m_upgradeButton.transform.parent.gameObject.SetActive(false);
            m_maxUpgradeButton.transform.parent.gameObject.SetActive(false);
            return;
        }
        if (m_carUpgradeConfig.Level == m_carUpgradeConfig.MaxLevel)
        {
            m_upgradeButton.transform.parent.gameObject.SetActive(false);
            m_maxUpgradeButton.transform.parent.gameObject.SetActive(false);
            return;
        }
        else
        {
            m_upgradeButton.transform.parent.gameObject.SetActive(true);
            if (CommodityManager.Instance.Platform == PlatformType.Net && ActivityManager.instance.IsSwitchOpen(ChannelSwitchType.Max_Updrage_Car))
            {
                m_upgradeButtonEffect.gameObject.SetActive(false);
                m_maxUpgradeButton.transform.parent.gameObject.SetActive(true);
                // This is the same commodity id that OnMaxUpgradeButtonClicked buys. The price
                // text appears only when both the commodity and its redeem entry exist.
                CommodityConfig commodity = CommodityManager.Instance.GetCommodity(86010004);
                if (commodity != null)
                {
                    FreeGiftResource free = CommodityManager.Instance.GetRedeems(commodity.ItemID);
                    if (free != null)
                    {
                        Product product = ProductIdInfo.Instance.GetCurrencySymbol(commodity.CommodityID.ToString());
                        if (product != null)
                        {
                            // When store product data is found, the price reads as the currency
                            // id, a space, then the price. If not, the format gets the commodity's
                            // Price and the coin amount instead.
                            string currencyStr = product.currencyId + " " + product.price;
                            m_maxUpgradeGiveCoin.text = String.Format(TextLocalization.Localize("max_upgrade_car_give_coin"), currencyStr);
                        }
                        else
                        {
                            m_maxUpgradeGiveCoin.text = String.Format(TextLocalization.Localize("max_upgrade_car_give_coin"), commodity.Price, free.coin);
                        }
                    }
                }
            }
            else
            {
                m_upgradeButtonEffect.gameObject.SetActive(true);
                m_maxUpgradeButton.transform.parent.gameObject.SetActive(false);
            }
        }

        UnityEngine.UI.Image upgradeButtonTextImage = m_upgradeButton.transform.Find("imagePanel/image/text/icon").GetComponent<UnityEngine.UI.Image>();
        UnityEngine.UI.Text upgradeButtonText = m_upgradeButton.transform.Find("imagePanel/image/text").GetComponent<UnityEngine.UI.Text>();
        // Coin takes precedence: a level costing both 500 coins and 20 diamonds shows only "500"
        // with the coin icon. A level costing nothing shows the coin icon and "0".
        if (m_carUpgradeConfig.Coin > 0)
        {
            upgradeButtonTextImage.sprite = SpriteHelper.LoadSprite("common", "ICON_COIN");
            upgradeButtonText.text = m_carUpgradeConfig.Coin.ToString();
        }
        else if (m_carUpgradeConfig.Diamond > 0)
        {
            upgradeButtonTextImage.sprite = SpriteHelper.LoadSprite("common", "ICON_DIAMOND");
            upgradeButtonText.text = m_carUpgradeConfig.Diamond.ToString();
        }
        else
        {
            upgradeButtonTextImage.sprite = SpriteHelper.LoadSprite("common", "ICON_COIN");
            upgradeButtonText.text = "0";
        }
    }

    /// <summary>
    /// Uses the same coin-first display rule as the upgrade button, but reads the car's purchase
    /// price from CarConfig.
    /// </summary>
    private void SetBuyButtonInfo(string p_carId)
    {
        CarConfig config = CarConfigManager.Instance.GetCarConfig(p_carId);
        if (config == null)
        {
            m_buyButton.gameObject.SetActive(false);
            return;
        }

        UnityEngine.UI.Image buyButtonTextImage = m_buyButton.transform.Find("imagePanel/image/text/icon").GetComponent<UnityEngine.UI.Image>();
        UnityEngine.UI.Text buyButtonText = m_buyButton.transform.Find("imagePanel/image/text").GetComponent<UnityEngine.UI.Text>();
        if (config.Coin > 0)
        {
            buyButtonTextImage.sprite = SpriteHelper.LoadSprite("common", "ICON_COIN");
            buyButtonText.text = config.Coin.ToString();
        }
        else if (config.Diamond > 0)
        {
            buyButtonTextImage.sprite = SpriteHelper.LoadSprite("common", "ICON_DIAMOND");
            buyButtonText.text = config.Diamond.ToString();
        }
        else
        {
            buyButtonTextImage.sprite = SpriteHelper.LoadSprite("common", "ICON_COIN");
            buyButtonText.text = "0";
        }
    }

    /// <summary>
    /// The change amount is ignored. Any coin or diamond change simply redraws the upgrade button
    /// for the current config.
    /// </summary>
    void OnCoinOrDiamondChanged(int changeValue)
    {
        SetUpgradeButtonInfo();
    }
	#endregion

	#region Methods
	#region Garage Controllers

	/// <summary>
	/// Only the analytics event has an effect here, and it is sent only in the garage
	/// (RaceType.None).
	/// </summary>
	public void OnSnapClick()
	{
        int index = m_snap.GetCurrentSnapTargetIndex();
        string carId = m_orderedCars[index].ItemId;
        bool isCanUse = false;
        if (StaticData.RaceType == RaceType.Rally)
        {
            isCanUse = RallyManager.Instance.CheckCarCanUsed(StaticData.RallyId, StaticData.RallyRaceId, carId);
        }
        else
        {
            isCanUse = PlayerItemContainer.Instance.HasPlayerItem(carId);
        }

        if (StaticData.RaceType == RaceType.None)
        {
            HSDKManager.DlogCustomEventFlow("garage_snap_car_btn");
        }
	}
    /// <summary>
    /// The player must afford both the coin and the diamond cost. The upgrade callback refreshes
    /// the car and compares the config captured before the call with m_carUpgradeConfig, which
    /// RefreshCarInfo has just reloaded.
    /// </summary>
    public void OnUpgradeButtonClicked(GameObject go)
    {
        if (m_carUpgradeConfig != null)
        {
            if (CurrencyManager.Instance.GetCoin() >= m_carUpgradeConfig.Coin && CurrencyManager.Instance.GetDiamond() >= m_carUpgradeConfig.Diamond)
            {
                CarUpgradeConfig beforeUpgradeConfig = m_carUpgradeConfig;
                CarUpgradeManager.Instance.UpgradeCar(m_carUpgradeConfig, () =>
                    {
                        string carName = CarConfigManager.Instance.GetStrId(m_carUpgradeConfig.CarId);
                        RefreshCarInfo(carName);

                        int index = m_snap.GetCurrentSnapTargetIndex();
                        // With snap index 3 and car "x", the path is "cars/car_03/x(Clone)/root".
                        // The car prefab needs a "root" child for the effect to attach.
                        string ctrPath = "cars/car_" + string.Format("{0:00}", index) + "/" + carName + "(Clone)/root";
                        Transform parent = m_snap.transform.Find(ctrPath);
                        if (parent != null)
                        {
                            if (m_upgradeEffect == null)
                            {
                                m_upgradeEffect = Instantiate(m_carUpgradeEffect);
                            }

                            // Reparenting and resetting the local transform happen only when the
                            // effect moves to a different car.
                            if (m_upgradeEffect.transform.parent != parent)
                            {
                                m_upgradeEffect.transform.SetParent(parent);
                                m_upgradeEffect.transform.localPosition = Vector3.zero;
                                m_upgradeEffect.transform.localRotation = Quaternion.identity;
                            }

                            // Switching the effect off and on replays it from the start, even when
                            // it is already active on this car.
                            m_upgradeEffect.gameObject.SetActive(false);
                            m_upgradeEffect.gameObject.SetActive(true);
                        }

                        DoctorAudio.Play("sfx_ui_eastereggheart");//播放声音，在最后播放是因为不知道会不会有问题所以统一放在最后了
                        //弹出升级属性提示
                        CarUpgradeConfig afterUpgradeConfig = m_carUpgradeConfig;
                        string attributeUpgradeStr = string.Empty;
                        // Only increases are listed. Steering is scaled by 10 before rounding, so
                        // a rise from 1.2 to 1.4 shows "+2". If no stat rises, the hint is shown
                        // with an empty string.
                        int speedOffset = Mathf.RoundToInt(afterUpgradeConfig.MaxSpeed - beforeUpgradeConfig.MaxSpeed);
                        if (speedOffset > 0)
                        {
                            attributeUpgradeStr += String.Format(" {0} <color=#33ffff>+{1}</color>", TextLocalization.Localize("top_speed"), speedOffset);
                        }
                        int steeringOffset = Mathf.RoundToInt((afterUpgradeConfig.Steering - beforeUpgradeConfig.Steering) * 10f);
                        if (steeringOffset > 0)
                        {
                            attributeUpgradeStr += String.Format(" {0} <color=#33ffff>+{1}</color>", TextLocalization.Localize("grip"), steeringOffset);
                        }
                        int acceleratorOffset = Mathf.RoundToInt(afterUpgradeConfig.NitroMaxSpeed - beforeUpgradeConfig.NitroMaxSpeed);
                        if (acceleratorOffset > 0)
                        {
                            attributeUpgradeStr += String.Format(" {0} <color=#33ffff>+{1}</color>", TextLocalization.Localize("nitro"), acceleratorOffset);
                        }
                        int fuelOffset = Mathf.RoundToInt(afterUpgradeConfig.MaxFuel - beforeUpgradeConfig.MaxFuel);
                        if (fuelOffset > 0)
                        {
                            attributeUpgradeStr += String.Format(" {0} <color=#33ffff>+{1}</color>", TextLocalization.Localize("fuel"), fuelOffset);
                        }
                        HHintPanel.Show(attributeUpgradeStr, 3f);
                    });
                // The event is logged right after the upgrade request, without waiting for its
                // callback. Rally and Endless have no event here.
                if (StaticData.RaceType == RaceType.None)
                {
                    HSDKManager.DlogCustomEventFlow("garage_car_upgrade_btn");
                }
                else if (StaticData.RaceType == RaceType.Normal)
                {
                    HSDKManager.DlogCustomEventFlow("normal_car_upgrade_btn");
                }
                else if (StaticData.RaceType == RaceType.Arena)
                {
                    HSDKManager.DlogCustomEventFlow("arena_car_upgrade_btn");
                }
                else if (StaticData.RaceType == RaceType.Ladder)
                {
                    HSDKManager.DlogCustomEventFlow("ladder_car_upgrade_btn");
                }
            }
            else if (CurrencyManager.Instance.GetCoin() < m_carUpgradeConfig.Coin)
            {
                CurrencyManager.Instance.NotEnoughCoin(m_carUpgradeConfig.Coin - CurrencyManager.Instance.GetCoin(), (success) =>
                {
                    if (success)
                    {
                        RefreshCarInfo(CarConfigManager.Instance.GetStrId(m_carUpgradeConfig.CarId));
                    }
                }, false);
            }
            else if (CurrencyManager.Instance.GetDiamond() < m_carUpgradeConfig.Diamond)
            {
                CurrencyManager.Instance.NotEnoughDiamond(m_carUpgradeConfig.Diamond - CurrencyManager.Instance.GetDiamond(), (success) =>
                {
                    if (success)
                    {
                        RefreshCarInfo(CarConfigManager.Instance.GetStrId(m_carUpgradeConfig.CarId));
                    }
                }, false);
            }
        }
        else
        {
            HDebug.Log("no selected car..........");
        }
    }

    /// <summary>
    /// 车子最高一键升级
    /// </summary>
    /// <param name="go"></param>
    void OnMaxUpgradeButtonClicked(GameObject go)
    {
        // Buys the max-upgrade commodity and, on success, raises the car to its top level. It then
        // refreshes and replays the shared upgrade effect the same way a single upgrade does.
        if (m_carUpgradeConfig != null)
        {
            CommodityManager.Instance.BuyUrgentCommodity(86010004, (success) =>
            {
                if (success)
                {
                    CarUpgradeManager.Instance.MaxUpgradeCar(m_carUpgradeConfig);

                    string carName = CarConfigManager.Instance.GetStrId(m_carUpgradeConfig.CarId);
                    RefreshCarInfo(carName);

                    int index = m_snap.GetCurrentSnapTargetIndex();
                    string ctrPath = "cars/car_" + string.Format("{0:00}", index) + "/" + carName + "(Clone)/root";
                    Transform parent = m_snap.transform.Find(ctrPath);
                    if (parent != null)
                    {
                        if (m_upgradeEffect == null)
                        {
                            m_upgradeEffect = Instantiate(m_carUpgradeEffect);
                        }

                        if (m_upgradeEffect.transform.parent != parent)
                        {
                            m_upgradeEffect.transform.SetParent(parent);
                            m_upgradeEffect.transform.localPosition = Vector3.zero;
                            m_upgradeEffect.transform.localRotation = Quaternion.identity;
                        }

                        m_upgradeEffect.gameObject.SetActive(false);
                        m_upgradeEffect.gameObject.SetActive(true);
                    }

                    DoctorAudio.Play("sfx_ui_eastereggheart");//播放声音，在最后播放是因为不知道会不会有问题所以统一放在最后了
                }
            }, true, 1);
        }
    }

    /// <summary>
    /// 刷新车子信息
    /// </summary>
    void PlayUnlockEffectAndRefreshCar()
    {
        // Runs once the unlock clip has finished. It restores the locker visuals, starts the
        // unlock effect and sound, and calls InitCarAllInfo again, which now finds the car owned
        // and hides the lock.
        m_carBlocked_locker.gameObject.SetActive(true);
        m_carBlocked_unlock.gameObject.SetActive(false);
        // The car comes from m_carUpgradeConfig, the config of the car that was shown when the
        // unlock began.
        CarConfig carConfig = CarConfigManager.Instance.GetCarConfig(m_carUpgradeConfig.CarId);
        m_carUnlockEffect.gameObject.SetActive(true);
        DoctorAudio.Play("sfx_ui_newupgrade");
        InitCarAllInfo(carConfig.StringID);

		if (ShareManager.I.IsShareGetCar())
		{
			// When share-get-car is enabled, the share panel opens one second later, giving the
			// unlock effect time to play.
			Invoke("ShowGetCarPanel", 1f);
		}
    }

	void ShowGetCarPanel()
	{
		HUIManager.Instance.ShowShareGetCarPanel(m_carUpgradeConfig.CarId, null);
	}

    IEnumerator OnUnlockCarAnim()
    {
        // Checks once per frame until the clip stops, then runs the refresh in that same frame.
        while (m_carBlocked_anim.IsPlaying(CLIP_UNLOCK_CAR))
        { 
            yield return null;
        }
        PlayUnlockEffectAndRefreshCar();
    }

    /// <summary>
    /// 播放解锁动画
    /// </summary>
    void ShowUnlockCarAnim()
    {
        m_carBlocked_unlock.gameObject.SetActive(true);
        m_carBlocked_locker.gameObject.SetActive(false);
        m_carUnlockEffect.gameObject.SetActive(false);
        // Speed is set to 1 so the clip plays forward at normal rate before it starts.
        m_carBlocked_anim[CLIP_UNLOCK_CAR].speed = 1f;
        m_carBlocked_anim.Play(CLIP_UNLOCK_CAR);
        StartCoroutine(OnUnlockCarAnim());
    }

    public void OnToGetButtonClicked(GameObject go)
    {
        // Each acquisition source gets its own action. Package sources open their package views
        // through GotoActivityPanenl, and any unlisted source falls through to the activity list
        // branch at the end.
        CarConfig carConfig = CarConfigManager.Instance.GetCarConfig(m_carUpgradeConfig.CarId);
        if (carConfig.From == CarFrom.VIPPackage)
        {
            GoToVipView();
        }
        else if (carConfig.From == CarFrom.FirstCharge)
        {
            GotoActivityPanenl();
        }
        else if (carConfig.From == CarFrom.RoyalPackage)
        {
            GotoActivityPanenl();
        }
        else if (carConfig.From == CarFrom.FuryPackage)
        {
            GotoActivityPanenl();
        }
        else if (carConfig.From == CarFrom.Bonus)
        {
            // The message text comes from the key "bonus_car_<IntID>" and is formatted with the
            // car's star value and localized name.
            string msg = string.Format(TextLocalization.Localize(("bonus_car_" + carConfig.IntID)), m_carUpgradeConfig.Star, TextLocalization.Localize(carConfig.StringID + "_name"));
            ModalManager.AddModal(TextLocalization.Localize("tips"), msg);
        }
        else if (carConfig.From == CarFrom.Video)
        {
            if (AdvertisementManager.instance.CanShowVideo(VideoIdentifier.GetCar))
            {
                AdvertisementManager.instance.WatchVideo(VideoIdentifier.GetCar, delegate(bool suceess, FreeGiftResource reward)
                {
                    if (suceess)
                    {
                        // The watch count goes up only after a successful video, and the label is
                        // redrawn with the new count.
                        AdvertisementManager.instance.AddWatchTimes(carConfig.IntID);
                        UnityEngine.UI.Text buyButtonText = m_toGetButton.transform.Find("imagePanel/image/text").GetComponent<UnityEngine.UI.Text>();
                        VideoIdentifier videoId = AdvertisementManager.instance.GetVideoIdByCarId(carConfig.IntID);
                        buyButtonText.text = String.Format(TextLocalization.Localize("video_car_btn"), AdvertisementManager.instance.GetWatchTimes(carConfig.IntID), AdvertisementManager.instance.GetVedioSpanNum(videoId));

                        // 看视频成功，并且达到条件
                        if (AdvertisementManager.instance.GetWatchTimes(carConfig.IntID) >= AdvertisementManager.instance.GetVedioSpanNum(videoId))
                        {
                            // Once enough videos have been watched, the car is granted, the
                            // profile committed, the unlock animation started and a get-car
                            // broadcast sent. The UI itself refreshes when the animation ends.
                            PlayerItemValidator.GiveCar(carConfig.StringID, true);
                            UserProfilePersistence.Instance.CommitProfile(true);
                            ShowUnlockCarAnim();
                            CarUpgradeConfig config = CarUpgradeManager.Instance.GetUpgradeConfig(carConfig.StringID);
                            Dictionary<string, string> dic = new Dictionary<string, string>();
                            dic.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Player), HAccountManager.Instance.Nickname);
                            dic.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Get_Car_Way), BroadcastManager.Instance.GetBroadcastGetCarWayStr(BroadcastGetCarWay.Video));
                            dic.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Car_Star), config.Star.ToString());
                            dic.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Car_Name), TextLocalization.Localize(carConfig.StringID + "_name"));
                            BroadcastManager.Instance.SendBroadcastSetData(BroadcastType.Get_Car, dic);
                        }
                        else
                        { 
                            // 检测是否有从该广告获得车子的任务   and   进入从该广告获得车子的界面
                            TaskManager.instance.CheckAndShowTaskPopPanel(null);
                        }
                    }
                    else
                    {
                        HHintPanel.Show(TextLocalization.Localize("wait_vedio_ads"), 3f);
                    }
                }
               );
            }
            else
            {
                HHintPanel.Show(TextLocalization.Localize("wait_vedio_ads"), 3f);
            }
        }
        else if (carConfig.From == CarFrom.LadderShop)
        {
            //梯子商店
            if (!LadderManager.Instance.CanOpen())
            {
                // The ladder-not-open tip is always filled with the fixed value 3.
                int level = 3;
                string msg = string.Format(TextLocalization.Localize("ladder_open_level_tip"), level);
                ModalManager.AddModal(TextLocalization.Localize("tips"), msg);
                
            }
            else
            {
                // If ladder info is already loaded, only the store data is fetched before opening
                // the shop. Otherwise the info is fetched first, and a failure shows the
                // connection error.
                if (LadderManager.Instance.MyInfo != null)
                {
                    LadderManager.Instance.SendGetStoreData(() =>
                        {
                            HUIManager.Instance.ShowPanel("UI_LadderShop");
                        });
                }
                else
                {
                    LadderManager.Instance.SendGetInfo((success) =>
                        {
                            if (success)
                            {
                                LadderManager.Instance.SendGetStoreData(() =>
                                    {
                                        HUIManager.Instance.ShowPanel("UI_LadderShop");
                                    });
                            }
                            else
                            {
                                ModalManager.AddModal(TextLocalization.Localize("connect_error"), TextLocalization.Localize("connect_error_content"));
                            }
                        });
                }
            }
        }
        else if (carConfig.From == CarFrom.TurnTable)
        {
            GotoActivityPanenl();
        }
        else if (carConfig.From == CarFrom.EnzoPackage)
        {
            bool isHaveEnzo = CarConfigManager.Instance.HasCar(10190);
            if (isHaveEnzo)
            {
                GotoActivityPanenl();
            }
            else
            {
                // Without car 10190, the VIP popup opens and this car is redrawn when it closes.
                HUIManager.Instance.ShowVipPopupView(() =>
                    {
                        InitCarAllInfo(carConfig.StringID);
                    });
            }
        }
        else
        {
            // Opening the activity view needs the activity list. If it has not been fetched yet, a
            // loading mask covers the fetch and is removed on both success and failure.
            if (ActivityManager.instance.HasGetAcitivyList())
            {
                RRMap.Instance.WorldMap.SetTitleActive(false);
                GotoActivityPanenl();
            }
            else
            {
                HUIManager.Instance.ShowLoadingMask(true, true);
                ActivityManager.instance.SendGetActivityList(HDelegateReference.Build(() =>
                    {
                        HUIManager.Instance.ShowLoadingMask(false, true);
                        RRMap.Instance.WorldMap.SetTitleActive(false);
                        GotoActivityPanenl();
                    }, this), HDelegateReference.Build(() =>
                        {
                            HUIManager.Instance.ShowLoadingMask(false, true);
                            ModalManager.AddModal(TextLocalization.Localize("connect_error"), TextLocalization.Localize("connect_error_content"));
                        }, this));
            }
        }
    }
    
    /// <summary>
    /// Opens the activity or package view that matches the shown car's source, with BackToGarage as
    /// the return callback. This view then hides itself 0.1 seconds later.
    /// </summary>
    void GotoActivityPanenl()
    {
        CarConfig config = CarConfigManager.Instance.GetCarConfig(m_carUpgradeConfig.CarId);
        switch (config.From)
        {
            case CarFrom.Share:
                HUIManager.Instance.ShowActivityView(ActivityID.Share, BackToGarage);
                break;
            case CarFrom.TreasureHunt:
                HUIManager.Instance.ShowActivityView(ActivityID.TreasureHunt, BackToGarage);
                break;

            case CarFrom.DayGift:
                HUIManager.Instance.ShowActivityView(ActivityID.DayGift, BackToGarage);
                break;

            case CarFrom.FirstCharge:
                HUIManager.Instance.ShowFirstPackageView(FirstPackageType.Infinity, BackToGarage);
                break;

            case CarFrom.RoyalPackage:
                HUIManager.Instance.ShowFirstPackageView(FirstPackageType.Royal, BackToGarage);
                break;

            case CarFrom.FuryPackage:
                HUIManager.Instance.ShowFirstPackageView(FirstPackageType.Fury, BackToGarage);
                break;
            case CarFrom.TurnTable:
                HUIManager.Instance.ShowActivityView(ActivityID.TurnTable, BackToGarage);
                break;

            case CarFrom.EnzoPackage:
                HUIManager.Instance.ShowFirstPackageView(FirstPackageType.Enzo, BackToGarage);
                break;

            default:
                break;
        }
        Invoke("Hide", 0.1f);
    }

    /// <summary>
    /// Returns to the garage focused on the car whose config is current, so the player lands back
    /// on the same car.
    /// </summary>
    void BackToGarage()
    {
        string carName = CarConfigManager.Instance.GetStrId(m_carUpgradeConfig.CarId);
        RRMap.Instance.WorldMap.BackToGarage(carName);
    }

    /// <summary>
    /// Only FirstCharge, RoyalPackage, FuryPackage and VIPPackage cars respond to the locker click.
    /// The first three reuse the to-get flow.
    /// </summary>
    void OnButtonLockerClick(GameObject go)
    {
        CarConfig carConfig = CarConfigManager.Instance.GetCarConfig(m_carUpgradeConfig.CarId);
        switch (carConfig.From)
        {
            case CarFrom.FirstCharge:
            case CarFrom.RoyalPackage:
            case CarFrom.FuryPackage:
                OnToGetButtonClicked(go);
                break;

            case CarFrom.VIPPackage:
                GoToVipView();
                break;

            default:
                break;
        }

    }

    /// <summary>
    /// Opens the VIP panel with BackToGarage as its return path, then hides this view after 0.1
    /// seconds.
    /// </summary>
    void GoToVipView()
    { 
        RRMap.Instance.WorldMap.SetTitleActive(false);
        VipView view = HUIManager.Instance.ShowPanel<VipView>("UI_Vip");
        view.Init(BackToGarage);
        Invoke("Hide", 0.1f);
    }




    public void OnBuyCarButtonClicked(GameObject go)
    {
        if (m_carUpgradeConfig != null)
        {
            CarConfig carConfig = CarConfigManager.Instance.GetCarConfig(m_carUpgradeConfig.CarId);
            if (CurrencyManager.Instance.GetCoin() >= carConfig.Coin && CurrencyManager.Instance.GetDiamond() >= carConfig.Diamond)
            {
                // The car is stored as last chosen before buying, so a later SetupCars without an
                // explicit id snaps back to it.
                UserProfilePersistence.Instance.SetLastChosenCar(carConfig.StringID);
                CarConfigManager.Instance.BuyCar(carConfig.StringID, true);
                ShowUnlockCarAnim();

                // Loaded for the newly bought car, so the broadcast carries that car's star value.
                CarUpgradeConfig config = CarUpgradeManager.Instance.GetUpgradeConfig(carConfig.StringID);
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Player), HAccountManager.Instance.Nickname);
                dic.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Get_Car_Way), BroadcastManager.Instance.GetBroadcastGetCarWayStr(BroadcastGetCarWay.Buy));
                dic.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Car_Star), config.Star.ToString());
                dic.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Car_Name), TextLocalization.Localize(carConfig.StringID + "_name"));
                BroadcastManager.Instance.SendBroadcastSetData(BroadcastType.Get_Car, dic);
            }
            else if (CurrencyManager.Instance.GetCoin() < carConfig.Coin)
            {
                // Uses the same shortfall rule as the upgrade button: only the missing amount is
                // requested, and the car is refreshed on success.
                CurrencyManager.Instance.NotEnoughCoin(carConfig.Coin - CurrencyManager.Instance.GetCoin(), (success) =>
                {
                    if (success)
                    {
                        RefreshCarInfo(CarConfigManager.Instance.GetStrId(m_carUpgradeConfig.CarId));
                    }
                }, false);
            }
            else if (CurrencyManager.Instance.GetDiamond() < carConfig.Diamond)
            {
                CurrencyManager.Instance.NotEnoughDiamond(carConfig.Diamond - CurrencyManager.Instance.GetDiamond(), (success) =>
                {
                    if (success)
                    {
                        RefreshCarInfo(CarConfigManager.Instance.GetStrId(m_carUpgradeConfig.CarId));
                    }
                }, false);
            }
        }        
    }

    /// <summary>
    /// Navigates back according to StaticData.RaceType and logs an analytics event for some types.
    /// The view always hides after 0.1 seconds, and the garage additionally re-checks the main
    /// package popup.
    /// </summary>
    public void OnBackButtonClicked()
    {
        if (StaticData.RaceType == RaceType.None)
        {
            HSDKManager.DlogCustomEventFlow("garage_back_btn");
        }
        if (StaticData.RaceType == RaceType.Normal)
        {
            HSDKManager.DlogCustomEventFlow("normal_car_back_btn");
        }

        if (StaticData.RaceType == RaceType.PVP)
        {
            RRMap.Instance.WorldMap.transform.parent.GetComponent<MapHudView>().ShowPKDialog();
        }
        else if (StaticData.RaceType == RaceType.Arena)
        {
            HSDKManager.DlogCustomEventFlow("arena_car_back_btn");
            RRMap.Instance.WorldMap.transform.parent.GetComponent<MapHudView>().ShowArena(false);
        }
        else if (StaticData.RaceType == RaceType.Ladder)
        {
            RRMap.Instance.WorldMap.transform.parent.GetComponent<MapHudView>().ShowLadder();
            HSDKManager.DlogCustomEventFlow("ladder_car_back_btn");
        }
        else if (StaticData.RaceType == RaceType.None || StaticData.RaceType == RaceType.Endless)
        {
            RRMap.Instance.WorldMap.SetMapMainObjectsActive(true);
            RRMap.Instance.WorldMap.CheckCupLock();
            RRMap.Instance.WorldMap.OptionButtonIn();
            RRMap.Instance.WorldMap.ShowBuyCarWord();
            UINavContextManager.Instance.ChangeContext(UINavContextId.WorldMap);
        }
        else if (StaticData.RaceType == RaceType.Rally)
        {
			// In Rally mode, the rally race view is reactivated and its "select_track_out_delay"
			// animation is played forward.
			Transform srpTransform = RRMap.Instance.WorldMap.transform.parent.GetComponent<MapHudView>().RallyRaceView;
            srpTransform.gameObject.SetActive(true);
            UIAnimationComponent effect = srpTransform.GetComponent<UIAnimationComponent>();
            effect.PlayForward1x("select_track_out_delay");
        }
        else
        {
            // Every other race type, such as Normal, goes back to a sibling "select_track" view.
            // That view is rebuilt for the city of StaticData.Race and reselects that race.
            // Nothing happens if the sibling is not found.
            Transform srpTransform;
            srpTransform = transform.parent.Find("select_track");
            if (srpTransform != null)
            {
                srpTransform.gameObject.SetActive(true);
                RaceSelectionView srp = srpTransform.GetComponentInChildren<RaceSelectionView>();
                City city = GameItemContainer.Instance.GetGameItem<City>(StaticData.Race.CityId);
                srp.gameObject.SetActive(true);
                srp.SetupTracks(city);
                srp.OnSelectRace(StaticData.Race);
                srp.ToggleRace(StaticData.Race);
                srp.PlayInAnimation();
            }           
        }

        Invoke("Hide", 0.1f);
        if (StaticData.RaceType == RaceType.None)
        {
            ActivityManager.instance.CheckPackagePopup(PackagePopupPlace.Main);
        }
    }

    /// <summary>
    /// Acts only while car 10190 is not owned. On the Net platform, a popup is shown, and this car
    /// is redrawn afterwards if it has since been obtained.
    /// </summary>
    void OnVipClick(GameObject go)
    {
        if (!CarConfigManager.Instance.HasCar(10190))
        {
            if (CommodityManager.Instance.Platform == PlatformType.Net)
            {
                HUIManager.Instance.ShowVipPopupView(() =>
                {
                    // Unity makes a destroyed component compare equal to null, so the callback
                    // skips the refresh if this view was destroyed while the popup was open.
                    if (this != null)
                    {
                        if (CarConfigManager.Instance.HasCar(10190))
                        {
                            InitCarAllInfo(CarConfigManager.Instance.GetStrId(10190));
                        }
                    }
                });
            }
            else
            {
                HUIManager.Instance.ShowPanel("UI_Vip");
            }
        }

    }

    /// <summary>
    /// Runs just before the task view opens. RaceType is set to None before deactivating, so
    /// OnDisable reports the garage pause and stay keys.
    /// </summary>
    public void BackToMap()
    {
        StaticData.RaceType = RaceType.None;
        RRMap.Instance.WorldMap.SetMapMainObjectsActive(true);
        RRMap.Instance.WorldMap.CheckCupLock();
        RRMap.Instance.WorldMap.OptionButtonIn();
        UINavContextManager.Instance.ChangeContext(UINavContextId.WorldMap);
        gameObject.SetActive(false);
    }

    void Hide()
    {
        // Called by name through Invoke with a 0.1 second delay by the navigation handlers.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Child EventTriggers of the arrow objects, cached in Awake.
    /// </summary>
    private EventTrigger m_arrowLeftTrigger;
    private EventTrigger m_arrowRightTrigger;

    /// <summary>
    /// 箭头左键点击、暴露给引导动画的方法
    /// </summary>
    public void TriggerArrowLeft()
    {
        // Invokes the trigger's pointer-click entries directly with null event data, so any
        // callback registered there must accept a null argument.
        m_arrowLeftTrigger.OnPointerClick(null);
    }
    /// <summary>
    /// 箭头右键点击、暴露给引导动画的方法
    /// </summary>
    public void TriggerArrowRight()
    {
        m_arrowRightTrigger.OnPointerClick(null);
    }
	#endregion

	#endregion  
}
