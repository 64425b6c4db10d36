/*
 * Runs the world map screen of a racing game. It keeps the HUD current (coins, diamonds, strength
 * timer, level bar, avatar) and shows or hides many feature buttons from manager state. It reacts
 * to the ScrollRectSnap callbacks OnSnapEnter and OnSnapExit, which set up the city buttons and
 * keyboard/pad navigation of each cup. It plays the cup-unlock transition, and it routes clicks to
 * the garage, race shop, race selection and finally the Game scene. Awake sets button visibility
 * and sends data requests. Start subscribes to manager events and OnDestroy removes the same
 * handlers. Update drives a once-per-second tick. m_currentCup and m_cachedCityButtons are written
 * by snap and setup code and read by ShowBuyCarWord.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.branevia.platform;
using com.branevia.retroracers.model.item.game;
using com.branevia.retroracers.model.item.game.cup;
using com.branevia.retroracers.model.item.game.city;
using com.branevia.retroracers.model.item.player.city;
using Branevia.HorizonChase.UINavigation.Context;
using Branevia.HorizonChase.UINavigation.UIAction;
using Branevia.DoctorAudio;
using JsonFx.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class WorldMapView : MonoBehaviour
{
	/// <summary>
	/// Localization keys for cup and bonus unlock messages and tutorial popup texts.
	/// </summary>
	private const string s_cupUnlockedKey = "cup_unlocked";
	private const string s_bonusUnlockedKey = "bonus_unlocked";
	private const string s_tutorialRaceFinishedTitleKey = "tutorialpopup_finished_tutorial_race_title";
	private const string s_tutorialRaceFinishedKey = "tutorialpopup_finished_tutorial_race";
	private const string s_tutorialUnlockedBonusTitleKey = "tutorialpopup_unlocked_bonus_title";
	private const string s_tutorialUnlockedBonusKey = "tutorialpopup_unlocked_bonus";
	private const string s_tutorialBonusPurposeTitleKey = "tutorialpopup_bonus_purpose_title";
	private const string s_tutorialBonusPurposeKey = "tutorialpopup_bonus_purpose";
	private const string s_tutorialGoldCityTitleKey = "tutorialpopup_gold_city_title";
	private const string s_tutorialGoldCityKey = "tutorialpopup_gold_city";

	/// <summary>
	/// Found among the children in Awake; during an animated transition its OnFinishedTransition
	/// delegate gets m_onFinishedTransition added, and AnimatedTransitionCR removes it again.
	/// </summary>
	private MapTransitionAnimatorEventListener m_transitionEventListener;
	/// <summary>
	/// Built once in Awake, so the same delegate instance is the one combined into and removed from
	/// the listener; invoking it only raises m_hasFinishedTransition.
	/// </summary>
	private UnityAction m_onFinishedTransition;

	/// <summary>
	/// Content transform of the cup last entered by OnSnapEnter; its name is used as the Cup item
	/// id by ShowBuyCarWord and RefreshCup, so it must be set before either runs.
	/// </summary>
	private Transform m_currentCup;

	/// <summary>
	/// Polled every frame by AnimatedTransitionCR and cleared again once the wait ends.
	/// </summary>
	private bool m_hasFinishedTransition;

	/// <summary>
	/// Cup number from the previous snap. OnSnapEnter updates it only after SetupCup has run, so
	/// SetupCityButtons can compare the new cup with the old one.
	/// </summary>
	private int m_lastCupIndex;

	/// <summary>
	/// Number parsed from the text before the first '_' in the snap target name, e.g. "3_paris"
	/// gives 3; int.TryParse leaves it at 0 when the prefix is not a number.
	/// </summary>
	private int m_currentCupIndex;

	/// <summary>
	/// Refilled by SetupCup and sorted by CityNumber so that index i lines up with cup.CityIds[i];
	/// SetupCityButtons and ShowBuyCarWord index into it with that assumption.
	/// </summary>
	private List<CityButtonComponent> m_cachedCityButtons;

    [SerializeField]
	[Space(10f)]
	private RaceSelectionView m_raceSelectionView;

	/// <summary>
	/// Created lazily by the ShopCommodityView property; read it through that property, not
	/// directly.
	/// </summary>
	private ShopCommodityView m_shopCommodityView;

	[Space(10f)]
	[SerializeField]
	private UINavContext m_mapNavContext;

	[SerializeField]
	private Text m_title;

	[SerializeField]
	private Text m_completion;

	[SerializeField]
	private Text m_coinCount;

	[SerializeField]
	private Text m_txtTokensToUnlockCup;

	[SerializeField]
	private ScrollRectSnap m_snap;

	[SerializeField]
	private CityButtonActivator m_buttonActivator;

	[SerializeField]
	private Animator m_mapAnimator;

	[SerializeField]
	private GameObject m_goPopUpBlocked;

	[SerializeField]
	private UIAnimationComponent m_uiPopUpBlocked;

	[SerializeField]
	private UIAnimationComponent m_option_anim;

	[SerializeField]
	private GameObject m_goTitle;

	[SerializeField]
	private UIAnimationComponent m_uiTitle;

	[SerializeField]
	private UINavAction m_prevCupAction;

	[SerializeField]
	private UINavAction m_nextCupAction;

	[SerializeField]
	private int m_numberOfTokensToSimulate;

	[SerializeField]
	private bool m_simulate;

	[SerializeField]
	private GameObject m_button_userInfo;

	[SerializeField]
	private GameObject m_userInfo_point;

	[SerializeField]
	private GameObject m_vip_btn;

	[SerializeField]
	private GameObject m_vip_ios_btn;

	[SerializeField]
	private GameObject m_btnSubscription;

	[SerializeField]
	private Text m_strengthRiseCount;

	[SerializeField]
	private GameObject m_strengthRiseCountBg;

	[SerializeField]
	private Text m_strengthCount;

	[SerializeField]
	private Text m_diamondsCount;

	[SerializeField]
	private EventTrigger m_addStrengthTriger;

	/// <summary>
	/// Countdown in seconds to the next OneSecondUpdate; Start sets it to 1 and Update refills it.
	/// </summary>
	private float m_deltaToSecond;

	[SerializeField]
	private Image m_image_user_level;

	[SerializeField]
	private Scrollbar m_user_exp;

	[SerializeField]
	private Text m_text_user_level;

	[SerializeField]
	private RawImage m_image_user;

	[SerializeField]
	private Text m_text_user_name;

	[SerializeField]
	private Transform[] m_mapMainObjects;

	[SerializeField]
	private GameObject m_button_optionMenu;

	/// <summary>
	/// True while the option menu is slid in; flipped on each click of the option button.
	/// </summary>
	private bool m_isOptionMenuIn;

	[SerializeField]
	private UITweenPosition m_ui_tween_optionMenu;

	[SerializeField]
	private RectTransform m_ui_optionMenu_arrow;

	[SerializeField]
	private GameObject m_optionMenu_point_parent;

	[SerializeField]
	private GameObject m_activityRed;

	[SerializeField]
	private GameObject m_activityButton;

	/// <summary>
	/// Set once the advertisement video data is known to be present; stops the retry loop in
	/// OneSecondUpdate.
	/// </summary>
	private bool m_hasGetVedioData;

	[SerializeField]
	private GameObject m_button_homegift;

	/// <summary>
	/// Seconds left before OneSecondUpdate checks for video data again.
	/// </summary>
	private int m_getVedioSpanTime;

	[SerializeField]
	private GameObject m_bbsMenuContainer;

	[SerializeField]
	private GameObject m_btnEndless;

	[SerializeField]
	private GameObject m_btnCustomServie;

	[SerializeField]
	private GameObject m_btnVideo;

	[SerializeField]
	private GameObject m_pk_button;

	[SerializeField]
	private GameObject m_arena_button;

	[SerializeField]
	private GameObject m_rally_button;

	[SerializeField]
	private GameObject m_rallyRed;

	[SerializeField]
	private GameObject m_rallyEffect;

	[SerializeField]
	private GameObject m_dayPackageIOS;

	[SerializeField]
	private GameObject m_dayPackageAndroid;

	[SerializeField]
	private GameObject m_dayPackageButton;

	[SerializeField]
	private Text m_dayPackageTime;

	[SerializeField]
	private RawImage m_dayPackageIcon;

	/// <summary>
	/// Button icon of the daily package; UpdateDayPackageBtn shows the button only after this has
	/// loaded.
	/// </summary>
	private Texture m_dayPackageIconTexture;

	[SerializeField]
	private GameObject m_feedbackBtn;

	[SerializeField]
	public GameObject m_task_button;

	[SerializeField]
	private GameObject m_taskRed;

	[SerializeField]
	private GameObject m_ladder_button;

	[SerializeField]
	private GameObject m_ladder_madel;

	[SerializeField]
	private Transform m_user_space;

	[SerializeField]
	private GameObject m_broadcastStart;

	[SerializeField]
	private GameObject m_broadcastStop;

	[SerializeField]
	private GameObject m_rallyDoubleFlag;

	[SerializeField]
	private CarSelectionView m_carSelectionView;

	[SerializeField]
	private RaceShopView m_RaceShopView;

	[SerializeField]
	private GameObject m_arenFreeCountTip;

	[SerializeField]
	private GameObject m_bbsBtn;

	[SerializeField]
	private GameObject m_memberBtn;

	[SerializeField]
	private GameObject m_vipIcon;

	[SerializeField]
	private GameObject m_chargeRebateIcon;

	[SerializeField]
	private GameObject m_redEnvelope;

	[SerializeField]
	private GameObject m_yybGiftBtn;

	[SerializeField]
	private GameObject m_videoCarBtn;

	public BroadcastView BroadcastView;

	/// <summary>
	/// Cleared by ShowRace and not read elsewhere in this class.
	/// </summary>
	private bool m_isShowTask;

	private bool _isBroadcastStarting;

	private bool _isBroadcastStoping;

	/// <summary>
	/// Makes _CheckShowReview act at most once per instance of this view.
	/// </summary>
	private bool _checkShowReviewEnable = true;

	/// <summary>
	/// Lazy accessor: the first read shows the "shopCommodity" panel through HUIManager and caches
	/// the result; later reads return the cached view until it becomes null.
	/// </summary>
	public ShopCommodityView ShopCommodityView
	{
		get
		{
			if (m_shopCommodityView == null)
			{
				m_shopCommodityView = HUIManager.Instance.ShowPanel<ShopCommodityView>("shopCommodity");
			}
			return m_shopCommodityView;
		}
	}

	public CarSelectionView CarSelectionView
	{
		get
		{
			return m_carSelectionView;
		}
	}

	public RaceSelectionView RaceSelection
	{
		get
		{
			return m_raceSelectionView;
		}
	}

	public ScrollRectSnap Snapper
	{
		get
		{
			return m_snap;
		}
	}

	private void Awake()
	{
		m_transitionEventListener = GetComponentInChildren<MapTransitionAnimatorEventListener>();
		// Caching this delegate is what lets StartAnimatedTransition and AnimatedTransitionCR add
		// and remove the very same handler.
		m_onFinishedTransition = delegate
		{
			m_hasFinishedTransition = true;
		};
		m_cachedCityButtons = new List<CityButtonComponent>();
		// The broadcast controls appear only when the SDK supports live streaming and the
		// "isIOSBroadcastEnable" switch is above 0; the start and stop buttons then mirror whether
		// a broadcast is already running.
		if (HSDKManager.IsSupportLive() && HSwitchManager.GetOrDefault("isIOSBroadcastEnable", 0) > 0)
		{
			bool activeSelf = HSDKManager.IsBroadcasting();
			m_broadcastStart.SetActive(!activeSelf);
			m_broadcastStop.SetActive(activeSelf);
			m_broadcastStart.transform.parent.gameObject.SetActive(true);
		}
		else
		{
			m_broadcastStart.transform.parent.gameObject.SetActive(false);
		}
		if (m_btnEndless != null)
		{
			m_btnEndless.SetActive(true);
		}
		m_bbsMenuContainer.SetActive(true);
		m_arenFreeCountTip.SetActive(false);
		// First check after 1 s, then every 10 s; RefreshArenaRedPoint cancels this itself once a
		// free count is found or the arena is closed, and OnDestroy cancels it too.
		InvokeRepeating("RefreshArenaRedPoint", 1f, 10f);
		CheckArenaButton();
		CheckRallyButton();
		m_pk_button.SetActive(HPKManager.instance.IsPKOpen());
		RefreshActivityRed();
		CheckPackages();
		CheckLadderButton();
		// The BBS and feedback buttons start hidden; CheckChannelSwitch below can show them again
		// once the channel switch list is known.
		if (m_bbsBtn != null)
		{
			m_bbsBtn.SetActive(false);
		}
		if (m_feedbackBtn != null)
		{
			m_feedbackBtn.SetActive(false);
		}
		CheckChannelSwitch();
		// Trial car data is requested only when ActivityManager has none yet.
		if (ActivityManager.instance.ArrayTrialCarDown == null)
		{
			ActivityManager.instance.SendTrialCarData();
		}
		GetHonorVersion();
		CheckMemberBtn();
		CheckPackagePopupData();
		CheckChargeRebateIcon();
		OnVipChange();
		GetTurntableData();
		// Channel pay configuration is fetched only once per session, when it is still missing.
		if (!CommodityManager.Instance.HasGetChannelPayType())
		{
			CommodityManager.Instance.SendGetChannelPayConfig();
		}
		CheckYYBGiftBtn();
		CheckCustomServiceButton();
	}

	private void CheckArenaButton()
	{
		// Also re-run from RefreshExpInfo, so the arena button follows the player's experience
		// changes.
		m_arena_button.SetActive(ArenaManager.Instance.CanOpenArena());
	}

	private void CheckLadderButton()
	{
		m_ladder_button.SetActive(LadderManager.Instance.IsLadderOpen());
	}

	private void CheckCustomServiceButton()
	{
		// The custom service button is toggled through its parent container, so the whole slot
		// disappears with it.
		if (ActivityManager.instance.IsSwitchOpen(ChannelSwitchType.Custom_Service_Map))
		{
			m_btnCustomServie.transform.parent.gameObject.SetActive(true);
		}
		else
		{
			m_btnCustomServie.transform.parent.gameObject.SetActive(false);
		}
	}

	private void IOSSwitchCustomServiceAndVideo()
	{
		// Swaps the grandparents of the two buttons' containers, so each container moves into the
		// other's place in the layout.
		Transform parent = m_btnCustomServie.transform.parent.parent;
		Transform parent2 = m_btnVideo.transform.parent.parent;
		m_btnCustomServie.transform.parent.parent = parent2;
		m_btnVideo.transform.parent.parent = parent;
	}

	/// <summary>
	/// Shows the ladder medal only when the ladder is open and last week's medal is above 0. The
	/// user panel sits at x = 15 next to the medal and x = -93.6 without it; y and z are kept. If
	/// the ladder info is not loaded, it is fetched first, and a failed fetch is handled like
	/// having no medal.
	/// </summary>
	private void ShowLadderMedalInfo()
	{
		if (!LadderManager.Instance.IsLadderOpen())
		{
			m_ladder_madel.SetActive(false);
			m_user_space.localPosition = new Vector3(-93.6f, m_user_space.localPosition.y, m_user_space.localPosition.z);
			return;
		}
		if (LadderManager.Instance.MyInfo != null)
		{
			if (LadderManager.Instance.MyInfo.lastWeekMedal > 0)
			{
				m_ladder_madel.SetActive(true);
				m_user_space.localPosition = new Vector3(15f, m_user_space.localPosition.y, m_user_space.localPosition.z);
			}
			else
			{
				m_ladder_madel.SetActive(false);
				m_user_space.localPosition = new Vector3(-93.6f, m_user_space.localPosition.y, m_user_space.localPosition.z);
			}
		}
		else
		{
			LadderManager.Instance.SendGetInfo(delegate(bool success)
			{
				if (success && LadderManager.Instance.MyInfo != null)
				{
					if (LadderManager.Instance.MyInfo.lastWeekMedal > 0)
					{
						m_ladder_madel.SetActive(true);
						m_user_space.localPosition = new Vector3(15f, m_user_space.localPosition.y, m_user_space.localPosition.z);
					}
					else
					{
						m_ladder_madel.SetActive(false);
						m_user_space.localPosition = new Vector3(-93.6f, m_user_space.localPosition.y, m_user_space.localPosition.z);
					}
				}
				else
				{
					m_ladder_madel.SetActive(false);
					m_user_space.localPosition = new Vector3(-93.6f, m_user_space.localPosition.y, m_user_space.localPosition.z);
				}
			});
		}
	}

	/// <summary>
	/// Hooked to CarConfigManager.OnGetCar, since getting a car can change whether rally can open.
	/// </summary>
	private void OnGetCar(string carId)
	{
		CheckRallyButton();
	}

	private void CheckRallyButton()
	{
		m_rally_button.SetActive(RallyManager.Instance.CanOpenRally());
	}

	/// <summary>
	/// Requested only when the turntable switch is open and no turntable data is cached.
	/// </summary>
	private void GetTurntableData()
	{
		if (ActivityManager.instance.IsSwitchOpen(ChannelSwitchType.Turntable) && ActivityManager.instance.TurntableData == null)
		{
			ActivityManager.instance.SendGetTurntableData();
		}
	}

	private void GetHonorVersion()
	{
		LadderManager.Instance.CheckDeltasHonor();
	}

	/// <summary>
	/// Order matters here. The map is first snapped instantly to the last played cup, then the last
	/// unlocked cup's animation runs, then events are hooked. The final snap further down picks the
	/// cup the player should look at.
	/// </summary>
	private void Start()
	{
		string lastPlayedCup = UserProfilePersistence.Instance.UserProfile.LastPlayedCup;
		Cup gameItem = GameItemContainer.Instance.GetGameItem<Cup>(lastPlayedCup);
		Cup gameItem2 = GameItemContainer.Instance.GetGameItem<Cup>(UserProfilePersistence.Instance.UserProfile.LastUnlockedCup);
		bool hasSeenUnlockAnimation = UserProfilePersistence.Instance.UserProfile.HasSeenUnlockAnimation;
		ModalManager.ActivateSystem();
		if (!ActivityManager.instance.HasShowNews)
		{
			// News is scheduled 0.5 s later only if news exists and either both cup tutorials are
			// passed or tutorials are off. Otherwise news counts as shown and IsNewsFinish is set,
			// which PlayCupAnimation checks before starting its popups.
			if (ActivityManager.instance.HasNews() && ((TutorialManager.Instance.IsTutorialPassed(HTutorialType.Tutorial_Cap) && TutorialManager.Instance.IsTutorialPassed(HTutorialType.Tutorial_Cap_San_Francisco)) || !TutorialManager.Instance.IsTutorialEnable()))
			{
				Invoke("ShowNews", 0.5f);
			}
			else
			{
				ActivityManager.instance.HasShowNews = true;
				TutorialManager.Instance.IsNewsFinish = true;
			}
		}
		SnapMapToCup(gameItem);
		// HasSeenUnlockAnimation decides the path: true plays the instant transition, false plays
		// the animated unlock of the last unlocked cup.
		PlayCupAnimation(gameItem2, hasSeenUnlockAnimation);
		PlayerItemValidator.Validate();
		// Each subscription is followed by a direct call with the current value, so the HUD is
		// right before the first event arrives; OnDestroy removes the same handlers.
		CurrencyManager.Instance.OnCoinChange += SetCoinCount;
		SetCoinCount(CurrencyManager.Instance.GetCoin());
		CurrencyManager.Instance.OnDiamondChange += SetDiamondsCount;
		SetDiamondsCount(CurrencyManager.Instance.GetDiamond());
		CurrencyManager.Instance.OnStrengthChange += SetStrength;
		SetStrength(CurrencyManager.Instance.GetStrength());
		// The first once-per-second tick fires about one second after Start.
		m_deltaToSecond = 1f;
		AddTrigger();
		ExpManager.Instance.OnExpChange += RefreshExpInfo;
		RefreshExpInfo();
		ItemManager.Instance.OnItemChange += RefreshRallyRed;
		RefreshRallyRed();
		RallyManager.Instance.OnRallyDataChange += RefreshRallyEffect;
		RefreshRallyEffect();
		HAccountManager.Instance.OnWeChatInfoChange += RefreshAvatar;
		RefreshAvatar();
		TaskManager.instance.OnTaskChanged += RefreshTask;
		RefreshTask();
		CheckTutorialMessages();
		RaceManager.instance.CheckShowLastUnlockCityPopup(RaceJumpState.GameToMap);
		UserProfilePersistence.Instance.CommitProfile(false);
		// Picks the cup to snap to. With every race finished it is the cup of the current normal
		// race, falling back to the first cup; otherwise it is the last unlocked cup. The result
		// is used without a null check at the SnapTo below.
		bool allRacesFinished = UnlockManager.Instance.CheckAllRaceFinished();
		Cup cup;
		if (allRacesFinished)
		{
			if (StaticData.RaceType == RaceType.Normal && StaticData.Race != null)
			{
				cup = GameItemContainer.Instance.GetGameItem<Cup>(StaticData.Race.CupId);
				if (cup == null)
				{
					cup = UnlockManager.Instance.GetFirstCup();
				}
			}
			else
			{
				cup = UnlockManager.Instance.GetFirstCup();
			}
		}
		else
		{
			cup = UnlockManager.Instance.GetLastUnlockCup();
		}
		m_snap.SnapTo(m_snap.GetSnapTargetIndex(cup.ItemId));
		m_rallyDoubleFlag.SetActive(ActivityManager.instance.HasActivity(ActivityID.RallyDouble));
		// If video data is already present the retry loop in OneSecondUpdate is skipped; otherwise
		// a request goes out now and OneSecondUpdate keeps checking.
		if (AdvertisementManager.instance.HasGetNetData())
		{
			m_hasGetVedioData = true;
		}
		else
		{
			AdvertisementManager.instance.SendGetVideoData();
		}
		CheckGiftVedioButton(false);
		SetUserInfoPoint();
		SetDayPackageBtnParent();
		// The video car button shows only on iPhone and only while the player does not own car
		// 10140.
		if (Application.platform == RuntimePlatform.IPhonePlayer && !CarConfigManager.Instance.HasCar(10140))
		{
			m_videoCarBtn.transform.parent.gameObject.SetActive(true);
		}
		else
		{
			m_videoCarBtn.transform.parent.gameObject.SetActive(false);
		}
		// For this one channel the SDK float ad view is called with 100 here, and OnDestroy calls
		// it with 101.
		if (GameConfig.instance.channel == Channel.tencent_jp)
		{
			HSDKManager.snsSDK.ShowTencentFloatAdView(100);
		}
	}

	private void _CheckShowReview()
	{
		// Runs only after the ladder tutorial is passed. The flag is cleared even when the review
		// switch is closed, so there is no second try on this instance.
		if (_checkShowReviewEnable && TutorialManager.Instance.IsTutorialPassed(HTutorialType.Tutorial_Cap_Ladder))
		{
			if (ActivityManager.instance.IsSwitchOpen(ChannelSwitchType.IOSReview))
			{
				HSDKManager.ShowReview();
			}
			_checkShowReviewEnable = false;
		}
	}

	public void UpdatePlayerName()
	{
		m_text_user_name.text = HAccountManager.Instance.Nickname;
	}

	/// <summary>
	/// Chains three popups, each started from the previous one's callback: main package popup, then
	/// the buy-car hints and day gift, then the news.
	/// </summary>
	private void ShowNews()
	{
		ActivityManager.instance.CheckPackagePopup(PackagePopupPlace.Main, delegate
		{
			ShowBuyCarWord();
			ActivityManager.instance.CheckShowDayGift(delegate
			{
				ActivityManager.instance.ShowNews();
			});
		});
	}

	/// <summary>
	/// Holds a loading mask for half a second before asking ActivityManager to show the day gift.
	/// </summary>
	private IEnumerator CheckShowDayGift()
	{
		HUIManager.Instance.ShowLoadingMask(true);
		yield return new WaitForSeconds(0.5f);
		HUIManager.Instance.ShowLoadingMask(false);
		ActivityManager.instance.CheckShowDayGift();
	}

	public void SetUserInfoPoint()
	{
		// The red dot shows only when the user info switch is open and the account avatar string
		// fails HStringUtil.CheckIsUrlFormat.
		if (ActivityManager.instance.IsSwitchOpen(ChannelSwitchType.UserInfo))
		{
			m_userInfo_point.SetActive(!HStringUtil.CheckIsUrlFormat(HAccountManager.Instance.Avatar));
		}
		else
		{
			m_userInfo_point.SetActive(false);
		}
	}

	/// <summary>
	/// Refreshes the strength display every tick so the regen countdown runs. It also retries video
	/// data until present. Trace from m_getVedioSpanTime = 0: tick 1 checks and sets 60, ticks 2–61
	/// count down to 0, and tick 62 checks again, so retries come 61 seconds apart.
	/// </summary>
	private void OneSecondUpdate()
	{
		SetStrength(CurrencyManager.Instance.GetStrength());
		if (!m_hasGetVedioData)
		{
			if (m_getVedioSpanTime > 0)
			{
				m_getVedioSpanTime--;
			}
			else
			{
				m_getVedioSpanTime = 60;
				if (AdvertisementManager.instance.HasGetNetData())
				{
					m_hasGetVedioData = true;
				}
				else
				{
					AdvertisementManager.instance.SendGetVideoData();
				}
			}
		}
		UpdateDayPackageBtn();
	}

	/// <summary>
	/// Its signature matches AdvertisementManager.OnGetVideoData; the home gift button follows
	/// CanShowVideoOrWait, and SetActive is called only when the state actually changes.
	/// </summary>
	private void CheckGiftVedioButton(bool isOk)
	{
		if (AdvertisementManager.instance.CanShowVideoOrWait(VideoIdentifier.HomeGift))
		{
			if (!m_button_homegift.activeSelf)
			{
				m_button_homegift.SetActive(true);
			}
		}
		else if (m_button_homegift.activeSelf)
		{
			m_button_homegift.SetActive(false);
		}
	}

	private void Update()
	{
		// Accumulator rather than a reset: the overshoot is kept. Starting at 1.0 with frames
		// summing to 1.02 s leaves -0.02, which becomes 0.98. At most one tick runs per frame,
		// even after a very long frame.
		m_deltaToSecond -= Time.deltaTime;
		if (m_deltaToSecond < 0f)
		{
			m_deltaToSecond += 1f;
			OneSecondUpdate();
		}
	}

	/// <summary>
	/// Mirrors Start and AddTrigger. Every handler placed on a manager singleton must be removed
	/// here, or the manager would keep calling into this destroyed view.
	/// </summary>
	private void OnDestroy()
	{
		if (GameConfig.instance.channel == Channel.tencent_jp)
		{
			HSDKManager.snsSDK.ShowTencentFloatAdView(101);
		}
		CurrencyManager.Instance.OnCoinChange -= SetCoinCount;
		CurrencyManager.Instance.OnDiamondChange -= SetDiamondsCount;
		CurrencyManager.Instance.OnStrengthChange -= SetStrength;
		ExpManager.Instance.OnExpChange -= RefreshExpInfo;
		HAccountManager.Instance.OnWeChatInfoChange -= RefreshAvatar;
		TaskManager.instance.OnTaskChanged -= RefreshTask;
		ItemManager.Instance.OnItemChange -= RefreshRallyRed;
		RallyManager.Instance.OnRallyDataChange -= RefreshRallyEffect;
		ClearTriggers();
		CancelInvoke("RefreshArenaRedPoint");
	}

	/// <summary>
	/// Must stay in step with AddTrigger, one removal for each handler added there.
	/// </summary>
	private void ClearTriggers()
	{
		UIEventListener.Get(m_addStrengthTriger.gameObject).onClick -= OnAddStrength;
		UIEventListener.Get(m_button_userInfo).onClick -= OnUserInfoClick;
		UIEventListener.Get(m_vip_btn).onClick -= OnVipClick;
		UIEventListener.Get(m_vip_ios_btn).onClick -= OnVipClick;
		UIEventListener.Get(m_btnSubscription).onClick -= OnClickBtnSubscription;
		UIEventListener.Get(m_memberBtn).onClick -= OnMemberClick;
		HAccountManager.Instance.onUserInfoChanged -= _OnUserInfoChanged;
		AdvertisementManager.instance.OnGetVideoData -= CheckGiftVedioButton;
		UIEventListener.Get(m_button_optionMenu).onClick -= OnButtonOptionMenuClick;
		UIEventListener.Get(m_yybGiftBtn).onClick -= OnYYBGiftClick;
		CarConfigManager.Instance.OnGetCar -= OnGetCar;
		m_ui_tween_optionMenu.OnPlayToEnd -= OnOptionMenuTweenEnd;
		CurrencyManager.Instance.OnVipChange -= OnVipChange;
		UIEventListener.Get(m_btnCustomServie).onClick -= OnCustomServiceClick;
		UIEventListener.Get(m_videoCarBtn).onClick -= OnVideoCarBtnClick;
	}

	/// <summary>
	/// Called once from Start; UIEventListener.Get supplies the click hook on each button object.
	/// </summary>
	private void AddTrigger()
	{
		UIEventListener.Get(m_addStrengthTriger.gameObject).onClick += OnAddStrength;
		UIEventListener.Get(m_button_userInfo).onClick += OnUserInfoClick;
		UIEventListener.Get(m_vip_btn).onClick += OnVipClick;
		UIEventListener.Get(m_vip_ios_btn).onClick += OnVipClick;
		UIEventListener.Get(m_btnSubscription).onClick += OnClickBtnSubscription;
		UIEventListener.Get(m_memberBtn).onClick += OnMemberClick;
		HAccountManager.Instance.onUserInfoChanged += _OnUserInfoChanged;
		AdvertisementManager.instance.OnGetVideoData += CheckGiftVedioButton;
		UIEventListener.Get(m_button_optionMenu).onClick += OnButtonOptionMenuClick;
		UIEventListener.Get(m_yybGiftBtn).onClick += OnYYBGiftClick;
		CarConfigManager.Instance.OnGetCar += OnGetCar;
		m_ui_tween_optionMenu.OnPlayToEnd += OnOptionMenuTweenEnd;
		CurrencyManager.Instance.OnVipChange += OnVipChange;
		UIEventListener.Get(m_btnCustomServie).onClick += OnCustomServiceClick;
		UIEventListener.Get(m_videoCarBtn).onClick += OnVideoCarBtnClick;
	}

	private void OnClickBtnSubscription(GameObject go)
	{
		HUIManager.Instance.ShowSubscriptionView();
	}

	/// <summary>
	/// The option menu's point marker comes back only when the closing tween ends; opening hides it
	/// at once in OnButtonOptionMenuClick.
	/// </summary>
	private void OnOptionMenuTweenEnd()
	{
		if (!m_isOptionMenuIn)
		{
			m_optionMenu_point_parent.SetActive(true);
		}
	}

	private void OnCustomServiceClick(GameObject go)
	{
		HUIManager.Instance.ShowPanel("CustomServicePanel");
	}

	private void OnButtonOptionMenuClick(GameObject go)
	{
		// The arrow is mirrored through its x scale: 1 while the menu is in, -1 while it is out.
		m_isOptionMenuIn = !m_isOptionMenuIn;
		if (m_isOptionMenuIn)
		{
			m_ui_tween_optionMenu.PlayForwards();
			m_ui_optionMenu_arrow.localScale = new Vector3(1f, 1f, 1f);
			m_optionMenu_point_parent.SetActive(false);
		}
		else
		{
			m_ui_tween_optionMenu.PlayBackwards();
			m_ui_optionMenu_arrow.localScale = new Vector3(-1f, 1f, 1f);
		}
	}

	private void _OnUserInfoChanged()
	{
		RefreshAvatar();
	}

	private void OnUserInfoClick(GameObject go)
	{
		HSDKManager.DlogCustomEventFlow("user_info_btn", string.Empty, string.Empty, string.Empty);
		HUIManager.Instance.ShowPanel("UserInfoPanel");
	}

	private void OnVipClick(GameObject go)
	{
		HUIManager.Instance.ShowPanel("UI_Vip");
	}

	/// <summary>
	/// If no video can be shown now, a localized wait hint shows for 3 seconds. After a successful
	/// watch the button state is re-checked and the reward is displayed.
	/// </summary>
	public void OnHomeGiftClick(GameObject go)
	{
		if (AdvertisementManager.instance.CanShowVideo(VideoIdentifier.HomeGift))
		{
			AdvertisementManager.instance.WatchVideo(VideoIdentifier.HomeGift, delegate(bool suceess, FreeGiftResource reward)
			{
				if (suceess)
				{
					CheckGiftVedioButton(true);
					HUIManager.Instance.ShowItemRewardsPanel(reward);
				}
			});
		}
		else
		{
			HHintPanel.Show(TextLocalization.Localize("wait_vedio_ads"), 3f);
		}
	}

	private void CheckBBS()
	{
		if (m_bbsBtn != null)
		{
			// Two gates must both hold: the channel value "channel_switch_bbs" must equal 1 and
			// the BBS switch must be open.
			if (HChannelSwitchManager.Channel_GetOrDefault("channel_switch_bbs", 0) == 1)
			{
				m_bbsBtn.SetActive(ActivityManager.instance.IsSwitchOpen(ChannelSwitchType.BBS));
			}
			else
			{
				m_bbsBtn.SetActive(false);
			}
		}
	}

	private void CheckRedEnvelope()
	{
		if (m_redEnvelope != null)
		{
			m_redEnvelope.SetActive(RedEnvelopeManager.Instance.IsOpen());
		}
	}

	public void OnBBSClick(GameObject go)
	{
		HSDKManager.BBS_StartBbsSdkMain();
	}

	/// <summary>
	/// Goes through every player city whose game city is a bonus city without a seen popup. For
	/// each, a coroutine snaps the map to the bonus cup and after 1 s queues a modal. Several
	/// coroutines can run side by side. The message key is "bonus_unlocked" plus the city id from
	/// its first '_', e.g. "city_2" gives "bonus_unlocked_2".
	/// </summary>
	private void CheckBonusUnlockMessages()
	{
		List<PlayerCity> playerItemsByType = PlayerItemContainer.Instance.GetPlayerItemsByType<PlayerCity>();
		for (int i = 0; i < playerItemsByType.Count; i++)
		{
			City city = GameItemContainer.Instance.GetGameItem<City>(playerItemsByType[i].BaseGameItemId);
			// Declared inside the loop so each onClick closure captures its own city; the flag is
			// set and the profile saved only when the modal is clicked.
			PlayerCity playerCity = playerItemsByType[i];
			if (!(city != null) || !city.IsBonus || playerItemsByType[i].IsBonusAndSeenPopup)
			{
				continue;
			}
			Cup cupToShow = GameItemContainer.Instance.GetGameItem<Cup>(city.CupId);
			if (cupToShow == null)
			{
				HDebug.LogError("Not exist bonuscup with id: " + city.CupId);
				continue;
			}
			UnityAction onClick = delegate
			{
				playerCity.IsBonusAndSeenPopup = true;
				UserProfilePersistence.Instance.Save(UserProfilePersistence.Instance.UserProfile);
			};
			StartCoroutine(BonusUnlockCR(cupToShow, delegate
			{
				string confirm = TextLocalization.Localize("bonus_unlocked");
				string word = TextLocalization.Localize("bonus_unlocked" + city.ItemId.Substring(city.ItemId.IndexOf("_")));
				ModalManager.AddModal(confirm, word, onClick, 1);
			}));
		}
	}

	/// <summary>
	/// Snaps to the cup, waits one second so the scroll can settle, then runs the callback through
	/// SafeCall.
	/// </summary>
	private IEnumerator BonusUnlockCR(Cup p_cupToShow, System.Action p_callback)
	{
		m_snap.SnapTo(m_snap.GetSnapTargetIndex(p_cupToShow.ItemId));
		yield return new WaitForSeconds(1f);
		p_callback.SafeCall();
	}

	private void CheckTutorialMessages()
	{
	}

	private void SetCoinCount(int p_count)
	{
		m_coinCount.text = p_count.ToString();
	}

	private void SetDiamondsCount(int p_count)
	{
		m_diamondsCount.text = p_count.ToString();
	}

	private void SetStrength(StrengthAndIntervalSeconds p_strengthStruct)
	{
		m_strengthCount.text = p_strengthStruct.Strength.ToString();
		SetStrengthRiseText(p_strengthStruct);
	}

	/// <summary>
	/// At or above CurrencyManager.ExtreNumOfStrength the "full" text is shown. Otherwise the
	/// seconds until the next point are shown as mm:ss, e.g. 125 s gives "02:05".
	/// </summary>
	private void SetStrengthRiseText(StrengthAndIntervalSeconds p_strengthStruct)
	{
		int strengthRiseSeconds = p_strengthStruct.StrengthRiseSeconds;
		if (p_strengthStruct.Strength >= CurrencyManager.Instance.ExtreNumOfStrength)
		{
			m_strengthRiseCount.text = TextLocalization.Localize("strength_full");
			return;
		}
		int value = strengthRiseSeconds / 60;
		int value2 = strengthRiseSeconds % 60;
		m_strengthRiseCount.text = string.Format("{0:D2}:{1:D2}", value, value2);
	}

	private void RefreshExpInfo()
	{
		ExpInfo playerExpInfo = ExpManager.Instance.GetPlayerExpInfo();
		m_text_user_level.text = playerExpInfo.Level.ToString();
		// Fill of the bar is current over needed experience, clamped to 0..1; 30 of 120 gives
		// 0.25.
		m_user_exp.size = Mathf.Clamp01((float)playerExpInfo.CurrentExp / (float)playerExpInfo.UpgradeExp);
		// The arena button is re-checked on every experience change.
		CheckArenaButton();
	}

	private void RefreshAvatar()
	{
		SpriteHelper.SetPhoto(m_image_user, HAccountManager.Instance.Avatar, true);
		m_text_user_name.text = HAccountManager.Instance.Nickname;
	}

	private void RefreshTask()
	{
		// The task red dot follows TaskManager.CheckRedPoint and is refreshed from
		// TaskManager.OnTaskChanged.
		bool active = TaskManager.instance.CheckRedPoint();
		m_taskRed.gameObject.SetActive(active);
	}

	/// <summary>
	/// Polling target of the InvokeRepeating in Awake. It stops itself once a free arena count is
	/// shown or the arena is closed, so the tip stays visible after that.
	/// </summary>
	private void RefreshArenaRedPoint()
	{
		if (ArenaManager.Instance.IsArenaOpen())
		{
			bool hasFreeCount = ArenaManager.Instance.HasFreeCount();
			if (hasFreeCount)
			{
				m_arenFreeCountTip.SetActive(true);
				CancelInvoke("RefreshArenaRedPoint");
			}
			else
			{
				m_arenFreeCountTip.SetActive(false);
			}
		}
		else
		{
			CancelInvoke("RefreshArenaRedPoint");
		}
	}

	public void RefreshActivityRed()
	{
		if (m_activityRed != null)
		{
			m_activityRed.SetActive(ActivityManager.instance.CheckActivityRed());
		}
	}

	public void RefreshRallyRed()
	{
		if (m_rallyRed != null)
		{
			m_rallyRed.SetActive(RallyManager.Instance.CheckRallyRed());
		}
	}

	public void RefreshRallyEffect()
	{
		if (m_rallyEffect != null)
		{
			m_rallyEffect.SetActive(RallyManager.Instance.CheckHasUnfinishedRally());
		}
	}

	private void SnapMapToCup(Cup p_cup)
	{
		// Instant snap without animation; used in Start before anything else is drawn.
		int cupIndex = GameItemContainer.GetIndexOfCup(p_cup);
		m_snap.InstantSnapTo(cupIndex);
	}

	private void PlayCupAnimation(Cup p_cup, bool p_instant)
	{
		int cupIndex = GameItemContainer.GetIndexOfCup(p_cup);
		// The Animator's "Cup Number" parameter is 1-based: index 0 is sent as 1.
		m_mapAnimator.SetInteger(s_cupNumberHash, cupIndex + 1);
		if (p_instant)
		{
			m_mapAnimator.SetTrigger(s_instantTransitionHash);
			m_buttonActivator.ActiveSnapTarget.Content.gameObject.SetActive(true);
			ShowBuyCarWord();
			TutorialManager.Instance.IsWorldMapLoadFinish = true;
			if (TutorialManager.Instance.IsNewsFinish)
			{
				// Popups run only when no tutorial race is pending (or the current race is the
				// tutorial one) and the ladder, endless and day gift tutorials are all passed.
				// With no next race but those not all passed, only the world map tutorial check
				// runs.
				if ((!TutorialManager.Instance.HasNextRace || (StaticData.Race != null && StaticData.Race.ItemId.Contains("tutorial"))) && TutorialManager.Instance.IsTutorialPassed(HTutorialType.Tutorial_Cap_Ladder) && TutorialManager.Instance.IsTutorialPassed(HTutorialType.Tutorial_Cap_Endless) && TutorialManager.Instance.IsTutorialPassed(HTutorialType.DayGift))
				{
					ActivityManager.instance.CheckPackagePopup(PackagePopupPlace.Main, delegate
					{
						if (!TutorialManager.Instance.IsTutorialEnable() || TutorialManager.Instance.IsTutorialPassed(HTutorialType.DayGift))
						{
							if (ActivityManager.instance.NeedShowDayGift())
							{
								StartCoroutine(CheckShowDayGift());
							}
							TaskManager.instance.CheckAndShowTaskPopPanel();
						}
						TutorialManager.Instance.CheckWorldMapTutorial();
					});
				}
				else if (!TutorialManager.Instance.HasNextRace)
				{
					TutorialManager.Instance.CheckWorldMapTutorial();
				}
			}
		}
		else
		{
			// Animated path: a loading mask covers the map until the transition callback removes
			// it.
			HUIManager.Instance.ShowLoadingMask(true);
			StartAnimatedTransition(p_cup, cupIndex, delegate
			{
				ShowBuyCarWord();
				HUIManager.Instance.ShowLoadingMask(false);
				// For any cup but the first, an unlock modal is queued with int.MinValue priority.
				// Its text key is "cup_unlocked" plus the id from its first '_', e.g. "2_desert"
				// gives "cup_unlocked_desert". An id with no '_', or '_' at position 0, gets no
				// modal.
				if (cupIndex != 0)
				{
					string confirm = TextLocalization.Localize("cup_unlocked");
					int underscoreIndex = p_cup.ItemId.IndexOf("_");
					if (underscoreIndex > 0)
					{
						string word = TextLocalization.Localize("cup_unlocked" + p_cup.ItemId.Substring(underscoreIndex));
						ModalManager.AddModal(confirm, word, delegate
						{
							if (UINavContextManager.Instance != null)
							{
								UINavContextManager.Instance.ChangeContext(UINavContextId.WorldMap);
							}
						}, int.MinValue);
					}
				}
				else
				{
					ShowBuyCarWord();
					TutorialManager.Instance.IsWorldMapLoadFinish = true;
					if (TutorialManager.Instance.IsNewsFinish)
					{
						ActivityManager.instance.CheckPackagePopup(PackagePopupPlace.Main, delegate
						{
							TutorialManager.Instance.CheckWorldMapTutorial();
						});
					}
				}
				TaskManager.instance.CheckAndShowTaskPopPanel();
			});
		}
	}

	/// <summary>
	/// Precondition: m_currentCup must be set and m_cachedCityButtons filled for that cup, since
	/// button i is taken to belong to CityIds[i]. Tutorial cities are skipped but still use up
	/// their index.
	/// </summary>
	public void ShowBuyCarWord()
	{
		Cup cup = GameItemContainer.Instance.GetGameItem<Cup>(m_currentCup.name);
        for (int i = 0; i < cup.CityIds.Count; i++) {
            City city = GameItemContainer.Instance.GetGameItem<City>(cup.CityIds[i]);

            if (city.ItemId.Contains("tutorial"))
                continue;

            CityButtonComponent cityButtonComponent = m_cachedCityButtons[i];
            cityButtonComponent.ShowBuyCarWord();
        }
    }

	/// <summary>
	/// Scrolling is turned off while the unlock animation runs; AnimatedTransitionCR turns it back
	/// on. The finish delegate is added before the coroutine starts, so the finish event cannot be
	/// missed.
	/// </summary>
	private void StartAnimatedTransition(Cup p_cup, int p_cupIndex, System.Action p_callback)
	{
		m_mapAnimator.SetTrigger(s_animatedTransitionHash);
		m_buttonActivator.ActiveSnapTarget.Content.gameObject.SetActive(false);
		DoctorAudio.Play("sfx_ui_newcupinmap");
		m_snap.Enable(false);
		m_snap.SnapTo(p_cupIndex);
		m_hasFinishedTransition = false;
		MapTransitionAnimatorEventListener transitionEventListener = m_transitionEventListener;
		transitionEventListener.OnFinishedTransition = (UnityAction)Delegate.Combine(transitionEventListener.OnFinishedTransition, m_onFinishedTransition);
		StartCoroutine(AnimatedTransitionCR(p_cup, p_callback));
	}

	private IEnumerator AnimatedTransitionCR(Cup p_cup, System.Action p_callback)
	{
		// Waits four frames and then hides the cup content a second time, so it stays hidden while
		// the animation plays.
		for (int i = 0; i < 4; i++)
		{
			yield return null;
		}
		m_buttonActivator.ActiveSnapTarget.Content.gameObject.SetActive(false);
		// Waits for the animator's finish event, then resets the flag and removes the delegate so
		// a later transition starts clean.
		while (!m_hasFinishedTransition)
		{
			yield return null;
		}
		m_hasFinishedTransition = false;
		MapTransitionAnimatorEventListener transitionEventListener = m_transitionEventListener;
		transitionEventListener.OnFinishedTransition = (UnityAction)Delegate.Remove(transitionEventListener.OnFinishedTransition, m_onFinishedTransition);
		// Saves that the unlock animation was seen, so the next map load takes the instant path in
		// Start.
		UserProfilePersistence.Instance.SetSeenUnlockAnimation();
		if (m_buttonActivator.ActiveSnapTarget != null)
		{
			m_buttonActivator.ActiveSnapTarget.Content.gameObject.SetActive(true);
		}
		SetupCup(m_buttonActivator.ActiveSnapTarget.Content);
		// The callback fires 0.1 s after the cup is set up; scrolling comes back 0.3 s after that,
		// and the buy-car hints are refreshed last.
		yield return new WaitForSeconds(0.1f);
		p_callback.SafeCall();
		yield return new WaitForSeconds(0.3f);
		m_snap.Enable(true);
		ShowBuyCarWord();
	}

	/// <summary>
	/// Treats the content's name as the Cup item id. The city buttons under it, inactive ones too,
	/// are collected into the cache and sorted by CityNumber. Title, buttons and special events are
	/// then set for that cup.
	/// </summary>
	private void SetupCup(Transform p_content)
	{
		Cup cup = GameItemContainer.Instance.GetGameItem<Cup>(p_content.name);
		p_content.GetComponentsInChildren(true, m_cachedCityButtons);
		m_cachedCityButtons.Sort((CityButtonComponent a, CityButtonComponent b) => a.CityNumber.CompareTo(b.CityNumber));
		SetCupTitle(cup);
		SetupCityButtons(cup);
		RRMap.Instance.SpecialEvents.CheckActiveEvents(cup.ItemId);
	}

	private void SetCupTitle(Cup cup)
	{
        string textKey = cup.ItemName;
        // The title key comes from the cup's name, e.g. "cup_desert" becomes "cup_title_desert".
        textKey = textKey.Replace("cup_", "cup_title_");
		m_title.text = TextLocalization.Localize(textKey);

		float cupCompletionPercentage = PlayerItemUtils.GetCupCompletionPercentage(cup);
		// The cast drops the fraction, so 0.876 shows as 87.
		int percentage = (int)(100f * cupCompletionPercentage);
		m_completion.text = string.Format(TextLocalization.Localize("cup_completion_percentage"), percentage.ToString());
	}

	/// <summary>
	/// Builds two navigation rows: regular cities, and bonus cities behind a null placeholder at
	/// index 0. The leftmost regular control moves to the previous cup and the rightmost to the
	/// next. A mismatch between city and button counts logs an error and leaves navigation
	/// unchanged.
	/// </summary>
	private void SetupCityButtons(Cup p_cup)
	{
		if (p_cup.CityIds.Count != m_cachedCityButtons.Count)
		{
			HDebug.LogError(string.Format("[WorldMapView::SetupCityButtons] Cup '{0}' has a different number of cities ({1}) and corresponding buttons ({2}).", p_cup.ItemId, p_cup.CityIds.Count, m_cachedCityButtons.Count));
			return;
		}
		List<UINavControl> list = new List<UINavControl>();
		List<UINavControl> list2 = new List<UINavControl>(p_cup.CityIds.Count);
        list2.Add(null);
        for (int i = 0; i < p_cup.CityIds.Count; i++) {
            City gameItem = GameItemContainer.Instance.GetGameItem<City>(p_cup.CityIds[i]);
            // Tutorial cities get neither a city nor a navigation entry.
            if (gameItem.ItemId.Contains("tutorial"))
                continue;

            CityButtonComponent cityButtonComponent = m_cachedCityButtons[i];
            cityButtonComponent.SetCity(gameItem);
			UINavControl activeControl = cityButtonComponent.ActiveControl;
			activeControl.OverrideActionGroup(cityButtonComponent.ActionGroupOverride);
			if (gameItem.IsBonus)
			{
				list2.Add(activeControl);
			}
			else
			{
				list.Add(activeControl);
			}
		}
		// If the first regular control is null, the next one takes the "previous cup" action.
		UINavControl first = ((!(list[0] != null)) ? list[1] : list[0]);
		first.ActionGroup.LeftAction = m_prevCupAction;
		list[list.Count - 1].ActionGroup.RightAction = m_nextCupAction;
		m_mapNavContext.SetControls(new List<UINavControl>[] { list, list2 });
		// Focus goes to the second regular control when the bonus row holds at least two controls
		// besides the placeholder, else the first: one bonus city gives Count 2 and index 0.
		int focusIndex = ((list2.Count > 2) ? 1 : 0);
		UINavContextManager instance = UINavContextManager.Instance;
		UINavContext activeContext = instance.ActiveContext;
		// When the world map context is active, it is re-entered after 0.35 s and its default
		// left/right actions are cleared, since the edge controls now carry them. After moving
		// back to a lower cup number, focus starts on the rightmost regular city.
		if (instance.ActiveContextId == UINavContextId.WorldMap)
		{
			instance.ChangeContext(UINavContextId.WorldMap, 0.35f);
			activeContext.DefaultActions.LeftAction = null;
			activeContext.DefaultActions.RightAction = null;
			if (m_currentCupIndex < m_lastCupIndex)
			{
				activeContext.SetActiveControl(list[list.Count - 1]);
			}
			else
			{
				activeContext.SetActiveControl(list[focusIndex]);
			}
		}
		else
		{
			m_mapNavContext.SetActiveControl(list[focusIndex]);
		}
	}

	private IEnumerator SetupCupAtEndOfFrame(ScrollRectSnap.SnapTarget p_new)
	{
		// Waits until the end of the frame before setting up the cup.
		yield return new WaitForEndOfFrame();
		SetupCup(p_new.Content);
	}

	public void OnAddStrength(GameObject go)
	{
		HUIManager.Instance.ShowAddStrengthPanel(null, true, null, true);
	}

	/// <summary>
	/// Sets up a tutorial race with the "legend" car and no trial car, then goes through the normal
	/// entry path.
	/// </summary>
	public void OnTutorialCupClick()
	{
		StaticData.CarId = "legend";
		StaticData.IsTrialCar = false;
		StaticData.TrialCarID = 0;
        StaticData.Race = GameItemContainer.Instance.GetGameItem<global::com.branevia.retroracers.model.item.game.race.Race>("tutorial");
        StaticData.RaceType = RaceType.Normal;
		EnterGame();
	}

	/// <summary>
	/// Nothing happens without a chosen car. Below 1 strength the add-strength panel opens instead.
	/// Normal and endless races enter at once and the last played cup is saved as soon as EnterGame
	/// returns. Rally first asks the server to start and enters from the callback. Other race types
	/// do nothing here.
	/// </summary>
	public void OnRaceClick()
	{
		if (string.IsNullOrEmpty(UserProfilePersistence.Instance.GetLastChosenCar()))
		{
			return;
		}
		if (CurrencyManager.Instance.GetStrength().Strength < 1)
		{
			HUIManager.Instance.ShowAddStrengthPanel(null, false, null, false);
		}
		else if (StaticData.RaceType == RaceType.Normal || StaticData.RaceType == RaceType.Endless)
		{
			EnterGame();
			if (StaticData.Race != null)
			{
				UserProfilePersistence.Instance.SetLastPlayedCup(StaticData.Race.CupId);
			}
		}
		else if (StaticData.RaceType == RaceType.Rally)
		{
			RallyManager.Instance.SendStartRally(HDelegateReference.Build(new System.Action(EnterGame), null, false));
		}
	}

	public void EnterGame()
	{
		if (StaticData.RaceType == RaceType.Normal)
		{
			HSDKManager.DlogCustomEventFlow("normal_race_start", RaceManager.instance.GetIDByName(StaticData.Race.ItemId).ToString(), string.Empty, string.Empty);
		}
		// For the San Francisco tutorial state, four tutorial steps are reopened so they run again
		// on the next pass.
		if (TutorialManager.Instance.Is_San_Francisco)
		{
			TutorialManager.Instance.ReOpenTutorial(HTutorialType.Tutorial_Cap_San_Francisco);
			TutorialManager.Instance.ReOpenTutorial(HTutorialType.Track_Next);
			TutorialManager.Instance.ReOpenTutorial(HTutorialType.CarSelect_Next);
			TutorialManager.Instance.ReOpenTutorial(HTutorialType.RaceShop_Next);
		}
		// The package and trial-car offers apply only to normal races on the Net platform when the
		// normal trial-car step is NotTrigger or Over.
		if (StaticData.RaceType == RaceType.Normal && CommodityManager.Instance.Platform == PlatformType.Net && (ActivityManager.instance.TrialCar_step_normal == TrialCarStep.NotTrigger || ActivityManager.instance.TrialCar_step_normal == TrialCarStep.Over))
		{
			// trial_car_san_francisco_02 works as a step counter. On race "san_francisco_02" with
			// value 0 it becomes 1, the royal package view opens with DoEnterGame as its callback,
			// and the value becomes 2 right away. On "san_francisco_03" with value 2 it becomes 3
			// and the trial car view opens for car 10180.
			if (ActivityManager.instance.RoyalPackageEnable() && StaticData.Race.ItemId == "san_francisco_02" && UserProfilePersistence.Instance.UserProfile.trial_car_san_francisco_02 == 0)
			{
				UserProfilePersistence.Instance.UserProfile.trial_car_san_francisco_02 = 1;
				m_RaceShopView.SetCarParentActive(false);
				HUIManager.Instance.ShowFirstPackageView(FirstPackageType.Royal, DoEnterGame);
				UserProfilePersistence.Instance.UserProfile.trial_car_san_francisco_02 = 2;
			}
			else if (ActivityManager.instance.RoyalPackageEnable() && StaticData.Race.ItemId == "san_francisco_03" && UserProfilePersistence.Instance.UserProfile.trial_car_san_francisco_02 == 2)
			{
				UserProfilePersistence.Instance.UserProfile.trial_car_san_francisco_02 = 3;
				m_RaceShopView.SetCarParentActive(false);
				TrailCarView trailCarView = HUIManager.Instance.ShowPanel<TrailCarView>("UI_TrailCar");
				trailCarView.Inti(10180, DoEnterGame);
			}
			else
			{
				DoEnterGame();
			}
		}
		else
		{
			DoEnterGame();
		}
	}

	/// <summary>
	/// Strength is spent here, so any offer shown first costs nothing until the game actually
	/// loads.
	/// </summary>
	private void DoEnterGame()
	{
		CurrencyManager.Instance.ContuseStrength();
		RRAudio.PlayRaceOrTotalScoreSound();
		LoadingManager.LoadScene(EProjectScene.Game);
	}

	/// <summary>
	/// Wipes the profile, saves it, revalidates player items and returns to the title scene.
	/// </summary>
	public void OnResetDataClick()
	{
		UserProfilePersistence.Instance.ResetData();
		UserProfilePersistence.Instance.CommitProfile(false);
		PlayerItemValidator.Validate();
		LoadingManager.LoadScene(EProjectScene.Title);
	}

	public void RefreshCup()
	{
		// Logs and does nothing until OnSnapEnter has set a current cup.
		if (m_currentCup == null)
		{
			HDebug.Log("Cannot refresh cup, null current cup.");
		}
		else
		{
			HDebug.Log("Setupping cup " + m_currentCup.name + "...");
			SetupCup(m_currentCup);
		}
	}

	/// <summary>
	/// A cup counts as playable when the player owns it and it is not on the ignore list. A
	/// playable cup is set up and titled, and its content shows only once the unlock animation was
	/// seen. Any other cup shows the lock popup instead. The last cup index is updated only when
	/// the name prefix parsed.
	/// </summary>
	public void OnSnapEnter(ScrollRectSnap.SnapTarget p_target)
	{
		m_currentCup = p_target.Content;
		bool unlocked = PlayerItemContainer.Instance.HasPlayerItem(p_target.Name);
		bool parseSuccess = int.TryParse(p_target.Name.Split('_')[0], out m_currentCupIndex);
		bool ignored = GameItemContainer.Instance.IsCupIgnored(p_target.Name);
		if (unlocked && !ignored)
		{
			SetupCup(p_target.Content);
			m_goTitle.SetActive(true);
			m_uiTitle.PlayForward2xAndStopDeactivation("title_in");
			p_target.Content.gameObject.SetActive(UserProfilePersistence.Instance.UserProfile.HasSeenUnlockAnimation);
		}
		else
		{
			p_target.Content.gameObject.SetActive(false);
			m_goPopUpBlocked.SetActive(true);
			m_uiPopUpBlocked.PlayForward2xAndStopDeactivation("pop_up_in");
			CupLockComponent component = m_goPopUpBlocked.GetComponent<CupLockComponent>();
			if (component != null)
			{
				if (ignored)
				{
					// An ignored cup shows one formatted line, placed three lines down, used as
					// the only key of the conditions dictionary with an empty condition list.
					string key = "\n\n\n" + string.Format(TextLocalization.Localize("cup_locked_ignore_content"), TextLocalization.Localize(GameItemContainer.Instance.GetCupName(p_target.Name)));
					Dictionary<string, List<List<string>>> p_conditions = new Dictionary<string, List<List<string>>>
					{
						{ key, new List<List<string>>() }
					};
					component.SetTitleState(true);
					component.SetInfo(p_conditions, p_target.Name, true);
				}
				else
				{
					Dictionary<string, List<List<string>>> cupUnlockCondition = UnlockManager.Instance.GetCupUnlockCondition(GameItemContainer.Instance.GetGameItem<Cup>(p_target.Name));
					component.SetTitleState(false);
					component.SetInfo(cupUnlockCondition, p_target.Name);
				}
			}
			UINavContextManager instance = UINavContextManager.Instance;
			UINavContext activeContext = instance.ActiveContext;
			// A locked cup has no city controls, so the context's own left/right actions are set
			// to switch cups.
			if (instance.ActiveContextId == UINavContextId.WorldMap)
			{
				instance.ChangeContext(UINavContextId.WorldMap, 0.35f);
				activeContext.DefaultActions.LeftAction = m_prevCupAction;
				activeContext.DefaultActions.RightAction = m_nextCupAction;
			}
		}
		if (parseSuccess)
		{
			m_lastCupIndex = m_currentCupIndex;
		}
	}

	/// <summary>
	/// Uses the same playable test as OnSnapEnter to reverse whichever panel was shown.
	/// </summary>
	public void OnSnapExit(ScrollRectSnap.SnapTarget p_target)
	{
		bool unlocked = PlayerItemContainer.Instance.HasPlayerItem(p_target.Name);
		bool ignored = GameItemContainer.Instance.IsCupIgnored(p_target.Name);
		if (unlocked && !ignored)
		{
			m_uiTitle.PlayBackward2xAndDeactivate("title_in");
		}
		else
		{
			m_uiPopUpBlocked.PlayBackward2xAndDeactivate("pop_up_in");
		}
	}

	public void OnFacebookClick()
	{
	}

	public void ShowRace(global::com.branevia.retroracers.model.item.game.race.Race p_race)
	{
		// Plays "title_in" backwards from its end (speed -1, time = length), which hides the cup
		// title.
		Animation component = m_uiTitle.GetComponent<Animation>();
		AnimationState animationState = component["title_in"];
		animationState.speed = -1f;
		animationState.time = animationState.length;
		component.Play("title_in");
		m_isShowTask = false;
		if (StaticData.RaceType == RaceType.Rally)
		{
			// Rally with GotoGarage set and a race given: the rally id and race are stored and the
			// garage opens. Otherwise the rally view opens through MapHudView.
			if (RallyManager.Instance.GotoGarage && p_race != null)
			{
				RallyManager.Instance.GotoGarage = false;
				StaticData.RallyRaceId = RaceManager.instance.GetIDByName(p_race.ItemId);
				StaticData.Race = p_race;
				m_carSelectionView.gameObject.SetActive(true);
				m_carSelectionView.SetupCars(string.Empty);
				UIAnimationComponent component2 = m_carSelectionView.GetComponent<UIAnimationComponent>();
				component2.PlayForward1x("select_car_in");
				Invoke("SetMapMainObjectsActive", 0.1f);
			}
			else
			{
				transform.parent.GetComponent<MapHudView>().ShowRally();
			}
		}
		else if (StaticData.RaceType == RaceType.PVP)
		{
			if (HPKManager.instance.MapShowDialog)
			{
				HPKManager.instance.MapShowDialog = false;
				transform.parent.GetComponent<MapHudView>().ShowPKDialog();
			}
			else if (HPKManager.instance.MapShowRoom)
			{
				HPKManager.instance.MapShowRoom = false;
				HUIManager.Instance.ShowPanel("UI_PKRoom");
			}
		}
		else if (StaticData.RaceType == RaceType.Arena)
		{
			// Arena and ladder first serve a pending task panel and clear its flag, stopping the
			// title animation; otherwise the matching view opens.
			if (TaskManager.instance.NeedShowTaskPanel)
			{
				component.Stop();
				TaskManager.instance.NeedShowTaskPanel = false;
				transform.parent.GetComponent<MapHudView>().ShowTaskPanel();
			}
			else
			{
				transform.parent.GetComponent<MapHudView>().ShowArena(true);
			}
		}
		else if (StaticData.RaceType == RaceType.Ladder)
		{
			if (TaskManager.instance.NeedShowTaskPanel)
			{
				component.Stop();
				TaskManager.instance.NeedShowTaskPanel = false;
				transform.parent.GetComponent<MapHudView>().ShowTaskPanel();
			}
			else
			{
				transform.parent.GetComponent<MapHudView>().ShowLadder();
			}
		}
		else if (ActivityManager.instance.NeedUpgradeCar)
		{
			ActivityManager.instance.NeedUpgradeCar = false;
			OnShowGarage();
		}
		else if (TaskManager.instance.NeedShowTaskPanel)
		{
			component.Stop();
			TaskManager.instance.NeedShowTaskPanel = false;
			transform.parent.GetComponent<MapHudView>().ShowTaskPanel();
		}
		else
		{
			// Normal flow: an unlocked non-bonus race opens the race shop. A bonus race opens race
			// selection for that race. A locked non-bonus race falls back to the race and city in
			// StaticData.Race.
			bool unlocked = UnlockManager.Instance.CheckRaceHasUnlock(p_race);
			City gameItem = GameItemContainer.Instance.GetGameItem<City>(p_race.CityId);
			if (unlocked && !gameItem.IsBonus)
			{
				StaticData.RaceType = RaceType.Normal;
				StaticData.Race = p_race;
				OnShowRaceShop();
			}
			else
			{
				if (gameItem.IsBonus)
				{
					StaticData.RaceType = RaceType.Normal;
					StaticData.Race = p_race;
				}
				else
				{
					p_race = StaticData.Race;
					gameItem = GameItemContainer.Instance.GetGameItem<City>(p_race.CityId);
				}
				m_raceSelectionView.gameObject.SetActive(true);
				m_raceSelectionView.PlayInAnimation();
				m_raceSelectionView.SetupTracks(gameItem);
				m_raceSelectionView.OnSelectRace(p_race);
				m_raceSelectionView.ToggleRace(p_race);
			}
		}
	}

	/// <summary>
	/// Reopens race selection with its "select_track_in" animation and selects the given race in
	/// its city.
	/// </summary>
	public void BackToRace(global::com.branevia.retroracers.model.item.game.race.Race p_race)
	{
		City gameItem = GameItemContainer.Instance.GetGameItem<City>(p_race.CityId);
		m_raceSelectionView.gameObject.SetActive(true);
		UIAnimationComponent component = m_raceSelectionView.GetComponent<UIAnimationComponent>();
		component.PlayForward1x("select_track_in");
		m_raceSelectionView.SetupTracks(gameItem);
		m_raceSelectionView.OnSelectRace(p_race);
		m_raceSelectionView.ToggleRace(p_race);
	}

	public void ShowCoinShopPanel()
	{
		ShopCommodityView.gameObject.SetActive(true);
		ShopCommodityView.SetShopType(ShopCommodityView.ShopType.Gold);
	}

	public void ShowDiamondShopPanel()
	{
		// The first opening of the diamond shop marks the charge rebate icon as seen, which hides
		// it.
		if (!ActivityManager.instance.HasShowChargeRebateIcon)
		{
			ActivityManager.instance.HasShowChargeRebateIcon = true;
			CheckChargeRebateIcon();
		}
		ShopCommodityView.gameObject.SetActive(true);
		ShopCommodityView.SetShopType(ShopCommodityView.ShopType.Diamond);
	}

	public void ActivateNavContext()
	{
		UINavContextManager.Instance.ChangeContext(UINavContextId.WorldMap);
	}

	/// <summary>
	/// Toggles every main map object and the lock popup together.
	/// </summary>
	public void SetMapMainObjectsActive(bool active)
	{
		if (m_mapMainObjects != null)
		{
			for (int i = 0; i < m_mapMainObjects.Length; i++)
			{
				m_mapMainObjects[i].gameObject.SetActive(active);
			}
		}
		m_goPopUpBlocked.SetActive(active);
	}

	public void SetTitleActive(bool active)
	{
		m_title.gameObject.SetActive(active);
	}

	/// <summary>
	/// Assumes the snap target index matches the order of GetItemsOfType&lt;Cup&gt;. An index past
	/// the end leaves no cup, which is treated as locked: the lock popup shows and the title hides.
	/// </summary>
	public void CheckCupLock()
	{
		List<Cup> itemsOfType = GameItemContainer.Instance.GetItemsOfType<Cup>();
		Cup cup = null;
		int currentSnapTargetIndex = RRMap.Instance.WorldMap.Snapper.GetCurrentSnapTargetIndex();
		if (itemsOfType.Count > currentSnapTargetIndex)
		{
			cup = itemsOfType[currentSnapTargetIndex];
		}
		bool unlocked = false;
		if (cup != null)
		{
			unlocked = UnlockManager.Instance.CheckCupHasUnlock(cup.ItemId);
		}
		m_title.gameObject.SetActive(unlocked);
		m_goPopUpBlocked.SetActive(!unlocked);
	}

	public void OnBroadcastStart()
	{
		if (!HSDKManager.IsBroadcasting())
		{
			_isBroadcastStarting = true;
			// The start/stop buttons swap only when the SDK replies with STATUS "OK"; the pending
			// flag is cleared on any reply.
			HSDKManager.StartBroadcasting(delegate(Dictionary<string, object> data)
			{
				if (data != null && data["STATUS"].ToString() == "OK")
				{
					m_broadcastStart.SetActive(false);
					m_broadcastStop.SetActive(true);
				}
				_isBroadcastStarting = false;
			});
		}
	}

	public void OnBroadcastStop()
	{
		// Mirror of OnBroadcastStart: only an "OK" reply swaps the buttons back.
		_isBroadcastStoping = true;
		HSDKManager.StopBroadcastWithHandler(delegate(Dictionary<string, object> data)
		{
			if (data != null && data["STATUS"].ToString() == "OK")
			{
				m_broadcastStart.SetActive(true);
				m_broadcastStop.SetActive(false);
			}
			_isBroadcastStoping = false;
		});
	}

	public void CheckTutorialActicityBtn()
	{
		// The day gift tutorial is tried only while the world map navigation context is active.
		if (UINavContextManager.Instance.ActiveContextId == UINavContextId.WorldMap)
		{
			TutorialManager.Instance.TryShowTutorial(HTutorialType.DayGift);
		}
	}

	public void OptionButtonIn()
	{
		m_option_anim.PlayForward1x("options_button_in");
	}

	public void OnShowEndlessGarage()
	{
		// Endless mode always uses the "endless_01" race. Invoke by name 0.1 s later runs the
		// parameterless SetMapMainObjectsActive, which hides the map behind the garage.
		StaticData.RaceType = RaceType.Endless;
        StaticData.Race = GameItemContainer.Instance.GetGameItem<global::com.branevia.retroracers.model.item.game.race.Race>("endless_01");
		m_carSelectionView.gameObject.SetActive(true);
		m_carSelectionView.SetupCars(string.Empty);
		UIAnimationComponent component = m_carSelectionView.GetComponent<UIAnimationComponent>();
		component.PlayForward1x("select_car_in");
		Invoke("SetMapMainObjectsActive", 0.1f);
	}

	private void OnVideoCarBtnClick(GameObject go)
	{
        // Opens the garage preselected on car 10140, with no race type set.
        StaticData.RaceType = RaceType.None;
		m_carSelectionView.gameObject.SetActive(true);
		m_carSelectionView.SetupCars(CarConfigManager.Instance.GetStrId(10140));
		UIAnimationComponent component = m_carSelectionView.GetComponent<UIAnimationComponent>();
		component.PlayForward1x("select_car_in");
		Invoke("SetMapMainObjectsActive", 0.1f);
	}

	public void OnShowGarage()
	{
		StaticData.RaceType = RaceType.None;
		m_carSelectionView.gameObject.SetActive(true);
		m_carSelectionView.SetupCars(string.Empty);
		UIAnimationComponent component = m_carSelectionView.GetComponent<UIAnimationComponent>();
		component.PlayForward1x("select_car_in");
		// A "WordPanel" still showing is destroyed so it does not stay over the garage.
		GameObject showedPanel = HUIManager.Instance.GetShowedPanel("WordPanel");
		if (showedPanel != null)
		{
			UnityEngine.Object.Destroy(showedPanel);
		}
		Invoke("SetMapMainObjectsActive", 0.1f);
	}

	public void BackToGarage(string selectCarId)
	{
		m_carSelectionView.gameObject.SetActive(true);
		m_carSelectionView.SetupCars(selectCarId);
		UIAnimationComponent component = m_carSelectionView.GetComponent<UIAnimationComponent>();
		component.PlayForward1x("select_car_in");
		Invoke("SetMapMainObjectsActive", 0.1f);
	}

	public void OnShowRaceShop()
	{
		// Hides the map objects at once, not after the 0.1 s delay used for the garage.
		RRMap.Instance.WorldMap.SetMapMainObjectsActive(false);
		m_RaceShopView.gameObject.SetActive(true);
		UIAnimationComponent component = m_RaceShopView.GetComponent<UIAnimationComponent>();
		component.PlayForward1x("raceShop_in");
	}

	/// <summary>
	/// Parameterless overload so Invoke by name can reach it; it hides the main objects through
	/// RRMap.Instance.WorldMap.
	/// </summary>
	private void SetMapMainObjectsActive()
	{
		RRMap.Instance.WorldMap.SetMapMainObjectsActive(false);
	}

	/// <summary>
	/// Each check fetches or preloads data for one package or membership offer.
	/// </summary>
	private void CheckPackages()
	{
		CheckDayPackage();
		CheckCoinPackage();
		CheckDiamondPackage();
		CheckPlatinumMember();
		CheckDiamondMember();
		CheckUserLayerPackage();
		CheckCheatPackage();
		CheckThirdPayPackage();
	}

	/// <summary>
	/// Fetches activity 8 and stores it on ActivityManager. With data, the button icon loads first;
	/// when it arrives it is kept in m_dayPackageIconTexture and shown at native size. Then, only
	/// if the larger texture is not cached, that loads and the button is refreshed.
	/// </summary>
	private void CheckDayPackage()
	{
		ActivityManager.instance.SendGetActivityData(8, HDelegateReference.Build<ActivityData>(delegate(ActivityData data)
		{
			ActivityManager.instance.DayPackageActivity = data;
			if (data != null && data.data != null && data.data.Length > 0)
			{
				SpriteHelper.LoadImage(HDelegateReference.Build<Texture>(delegate(Texture texture)
				{
					if (m_dayPackageIcon != null && texture != null)
					{
						m_dayPackageIconTexture = texture;
						m_dayPackageIcon.gameObject.SetActive(true);
						m_dayPackageIcon.texture = texture;
						m_dayPackageIcon.SetNativeSize();
					}
					if (ActivityManager.instance.DayPackageTexture == null)
					{
						SpriteHelper.LoadImage(HDelegateReference.Build<Texture>(delegate(Texture uiTexture)
						{
							ActivityManager.instance.DayPackageTexture = uiTexture;
							UpdateDayPackageBtn();
						}, this), HClientManager.URL_ACTIVITY_Picture + data.data[0].icon, "Images", false, true);
					}
				}, this), HClientManager.URL_ACTIVITY_Picture + data.data[0].iconBtn, "Images", false, true);
			}
		}, this));
	}

	private void CheckCoinPackage()
	{
		ActivityData activityData = ActivityManager.instance.GetActivityData(11);
		// Preloads the texture only for an active (status 1) activity whose first entry names an
		// icon, and only once, while the ActivityManager cache is empty; other views read the
		// cached texture.
		if (activityData != null && activityData.status == 1 && activityData.data != null && activityData.data.Length > 0 && !string.IsNullOrEmpty(activityData.data[0].icon) && ActivityManager.instance.CoinPackageTexture == null)
		{
			SpriteHelper.LoadImage(delegate(Texture uiTexture)
			{
				ActivityManager.instance.CoinPackageTexture = uiTexture;
			}, HClientManager.URL_ACTIVITY_Picture + activityData.data[0].icon, "Images", false, true);
		}
	}

	private void CheckDiamondPackage()
	{
		ActivityData activityData = ActivityManager.instance.GetActivityData(12);
		if (activityData != null && activityData.status == 1 && activityData.data != null && activityData.data.Length > 0 && !string.IsNullOrEmpty(activityData.data[0].icon) && ActivityManager.instance.DiamondPackageTexture == null)
		{
			SpriteHelper.LoadImage(delegate(Texture uiTexture)
			{
				ActivityManager.instance.DiamondPackageTexture = uiTexture;
			}, HClientManager.URL_ACTIVITY_Picture + activityData.data[0].icon, "Images", false, true);
		}
	}

	private void CheckPlatinumMember()
	{
		ActivityData activityData = ActivityManager.instance.GetActivityData(15);
		PackagePopupInfo popupInfo = ActivityManager.instance.GetPopupInfo("platinum");
		// Loads the platinum gift bag icon only when platinum membership is Undrawable and nothing
		// is cached yet.
		if (activityData != null && popupInfo != null && !string.IsNullOrEmpty(popupInfo.GiftBagIcon) && ActivityManager.instance.GetPlatinumMemberStatus() == MemberStatus.Undrawable && ActivityManager.instance.PlatinumMemberTexture == null)
		{
			SpriteHelper.LoadImage(delegate(Texture uiTexture)
			{
				ActivityManager.instance.PlatinumMemberTexture = uiTexture;
			}, HClientManager.URL_ACTIVITY_Picture + popupInfo.GiftBagIcon, "Images", false, true);
		}
	}

	private void CheckDiamondMember()
	{
		ActivityData activityData = ActivityManager.instance.GetActivityData(16);
		PackagePopupInfo popupInfo = ActivityManager.instance.GetPopupInfo("platinum");
		// Same test as CheckPlatinumMember, but on activity 16, the diamond member status and the
		// diamond member cache; the icon still comes from the "platinum" popup info.
		if (activityData != null && popupInfo != null && !string.IsNullOrEmpty(popupInfo.GiftBagIcon) && ActivityManager.instance.GetDiamondMemberStatus() == MemberStatus.Undrawable && ActivityManager.instance.DiamondMemberTexture == null)
		{
			SpriteHelper.LoadImage(delegate(Texture uiTexture)
			{
				ActivityManager.instance.DiamondMemberTexture = uiTexture;
			}, HClientManager.URL_ACTIVITY_Picture + popupInfo.GiftBagIcon, "Images", false, true);
		}
	}

	private void CheckMemberBtn()
	{
		MemberStatus platinumMemberStatus = ActivityManager.instance.GetPlatinumMemberStatus();
		ActivityData activityData = ActivityManager.instance.GetActivityData(15);
		MemberStatus diamondMemberStatus = ActivityManager.instance.GetDiamondMemberStatus();
		ActivityData activityData2 = ActivityManager.instance.GetActivityData(16);
		// Shows the member button when either membership is not Undrawable, or when a member
		// activity exists and the SIM operator check returns 1. This method only ever shows the
		// button.
		if ((platinumMemberStatus != MemberStatus.Undrawable || diamondMemberStatus != MemberStatus.Undrawable || ((activityData != null || activityData2 != null) && HSDKManager.GetSimCardOperator() == 1)) && m_memberBtn != null)
		{
			m_memberBtn.SetActive(true);
		}
	}

	private void SetDayPackageBtnParent()
	{
		GameObject gameObject = null;
			// The daily package button is moved under the Android container and placed at its
			// origin.
			gameObject = m_dayPackageAndroid;
        if (gameObject != null)
		{
			m_dayPackageButton.transform.parent = gameObject.transform;
            m_dayPackageButton.transform.localPosition = Vector3.zero;
        }
	}

	private void CheckUserLayerPackage()
	{
		ActivityData activityData = ActivityManager.instance.GetActivityData(19);
		if (activityData != null && activityData.status == 1 && activityData.data != null && activityData.data.Length > 0 && !string.IsNullOrEmpty(activityData.data[0].icon) && ActivityManager.instance.UserLayerPackageTexture == null)
		{
			SpriteHelper.LoadImage(delegate(Texture uiTexture)
			{
				ActivityManager.instance.UserLayerPackageTexture = uiTexture;
			}, HClientManager.URL_ACTIVITY_Picture + activityData.data[0].icon, "Images", false, true);
		}
	}

	private void CheckCheatPackage()
	{
		ActivityData activityData = ActivityManager.instance.GetActivityData(26);
		if (activityData != null && activityData.status == 1 && activityData.data != null && activityData.data.Length > 0 && !string.IsNullOrEmpty(activityData.data[0].icon) && ActivityManager.instance.CheatPackageTexture == null)
		{
			SpriteHelper.LoadImage(delegate(Texture uiTexture)
			{
				ActivityManager.instance.CheatPackageTexture = uiTexture;
			}, HClientManager.URL_ACTIVITY_Picture + activityData.data[0].icon, "Images", false, true);
		}
	}

	private void CheckThirdPayPackage()
	{
		ActivityData activityData = ActivityManager.instance.GetActivityData(25);
		if (activityData != null && activityData.status == 1 && activityData.data != null && activityData.data.Length > 0 && !string.IsNullOrEmpty(activityData.data[0].icon) && ActivityManager.instance.ThirdPayPackageTexture == null)
		{
			SpriteHelper.LoadImage(delegate(Texture uiTexture)
			{
				ActivityManager.instance.ThirdPayPackageTexture = uiTexture;
			}, HClientManager.URL_ACTIVITY_Picture + activityData.data[0].icon, "Images", false, true);
		}
	}

	/// <summary>
	/// Runs every second from OneSecondUpdate. The button shows only when the package is enabled
	/// and its icon has loaded. The time left is endTime minus now, shown as HH:MM:SS from the
	/// TimeSpan with whole days dropped, e.g. 3725 s gives "01:02:05".
	/// </summary>
	public void UpdateDayPackageBtn()
	{
		if (RRMap.Instance == null)
		{
			return;
		}
		if (ActivityManager.instance.CheckDayPackageEnable() && m_dayPackageIconTexture != null)
		{
			if (m_dayPackageButton != null)
			{
				m_dayPackageButton.SetActive(true);
				m_dayPackageButton.transform.parent.gameObject.SetActive(true);
			}
			ActivityData dayPackageActivity = ActivityManager.instance.DayPackageActivity;
			TimeSpan timeSpan = TimeSpan.FromSeconds(dayPackageActivity.endTime - HTimeManager.NativeNow);
			string text = string.Format("{0:00}:", timeSpan.Hours);
			string text2 = string.Format("{0:00}:", timeSpan.Minutes);
			string text3 = string.Format("{0:00}", timeSpan.Seconds);
			if (m_dayPackageTime != null)
			{
				m_dayPackageTime.text = text + text2 + text3;
			}
		}
		else if (m_dayPackageButton != null)
		{
			m_dayPackageButton.SetActive(false);
			m_dayPackageButton.transform.parent.gameObject.SetActive(false);
		}
	}

	public void ShowDayPackage()
	{
		HUIManager.Instance.ShowDayPackageView();
	}

	private void OnMemberClick(GameObject go)
	{
		HUIManager.Instance.ShowPanel("UI_Member");
	}

	private void CheckYYBGiftBtn()
	{
		// Fetches activity 34, caches it on ActivityManager and updates the button from it.
		ActivityManager.instance.SendGetActivityData(34, HDelegateReference.Build<ActivityData>(delegate(ActivityData data)
		{
			ActivityManager.instance.YYBGiftData = data;
			UpdateYYBGiftBtn();
		}, this));
	}

	private void UpdateYYBGiftBtn()
	{
		ActivityData yYBGiftData = ActivityManager.instance.YYBGiftData;
		if (yYBGiftData != null && yYBGiftData.status == 1 && yYBGiftData.data != null && yYBGiftData.data.Length > 0)
		{
			if (m_yybGiftBtn != null)
			{
				m_yybGiftBtn.transform.parent.gameObject.SetActive(false);
			}
		}
		else if (m_yybGiftBtn != null)
		{
			m_yybGiftBtn.transform.parent.gameObject.SetActive(false);
		}
	}

	private void OnYYBGiftClick(GameObject go)
	{
		HSDKManager.DlogCustomEventFlow("yyb_gift_btn", string.Empty, string.Empty, string.Empty);
		// After the award reply the cached status is set to 3 locally. Then the first entry's
		// resources are added to the inventory and shown in the rewards panel.
		ActivityManager.instance.SendGetActivityAward(HDelegateReference.Build(delegate
		{
			ActivityData yYBGiftData = ActivityManager.instance.YYBGiftData;
			if (yYBGiftData != null)
			{
				yYBGiftData.status = 3;
				UpdateYYBGiftBtn();
				if (yYBGiftData.data != null && yYBGiftData.data.Length > 0)
				{
					ItemManager.Instance.AddItems(yYBGiftData.data[0].resources, DlogMoneyFlowReason.YYBGift, DlogItemFlowReason.YYBGift);
					HUIManager.Instance.ShowItemRewardsPanel(yYBGiftData.data[0].resources);
				}
			}
		}, this), 34);
	}

	/// <summary>
	/// Runs the feedback, BBS and red envelope checks now if the switch list is already loaded,
	/// else after it arrives.
	/// </summary>
	private void CheckChannelSwitch()
	{
		if (ActivityManager.instance.HasGetSwitchList)
		{
			CheckFeedback();
			CheckBBS();
			CheckRedEnvelope();
		}
		else
		{
			ActivityManager.instance.SendGetChannelSwitchList(HDelegateReference.Build(delegate
			{
				CheckFeedback();
				CheckBBS();
				CheckRedEnvelope();
			}, this));
		}
	}

	private void CheckFeedback()
	{
		if (m_feedbackBtn != null)
		{
			m_feedbackBtn.SetActive(ActivityManager.instance.IsSwitchOpen(ChannelSwitchType.Feedback));
		}
	}

	public void ShowFeedback()
	{
		HUIManager.Instance.ShowPanel("UI_Feedback");
	}

	private void CheckPackagePopupData()
	{
		ActivityManager.instance.SendGetActivityPopup();
	}

	private void OnVipChange()
	{
		if (m_vipIcon != null)
		{
			// The VIP icon shows while the profile's IsVip is above 0; it is hooked to
			// CurrencyManager.OnVipChange.
			m_vipIcon.SetActive(UserProfilePersistence.Instance.UserProfile.IsVip > 0);
		}
	}

	/// <summary>
	/// The charge rebate icon shows only while activity 3 exists and has not been marked as seen by
	/// ShowDiamondShopPanel.
	/// </summary>
	private void CheckChargeRebateIcon()
	{
		if (!(m_chargeRebateIcon != null))
		{
			return;
		}
		ActivityData activityData = ActivityManager.instance.GetActivityData(3);
		if (activityData == null)
		{
			m_chargeRebateIcon.SetActive(false);
			return;
		}
		bool hasShowChargeRebateIcon = ActivityManager.instance.HasShowChargeRebateIcon;
		if (hasShowChargeRebateIcon)
		{
			m_chargeRebateIcon.SetActive(false);
		}
		else
		{
			m_chargeRebateIcon.SetActive(true);
		}
	}

	/// <summary>
	/// Animator parameter hashes are computed once and shared by all instances, so the strings are
	/// not hashed on every call.
	/// </summary>
	private static int s_cupNumberHash = Animator.StringToHash("Cup Number");

	private static int s_instantTransitionHash = Animator.StringToHash("Instant Transition");

	private static int s_animatedTransitionHash = Animator.StringToHash("Animated Transition");
}
