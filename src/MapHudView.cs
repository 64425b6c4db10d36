/*
 * Builds the main map's menu bar actions, opening rally, ladder, endless, activity and arena
 * screens on request. Most entry points first check that the mode is open or ask a manager for
 * server data, then hide the map's main objects and play the panel's intro animation; on failure
 * they show a connection-error modal. The rally, ladder and endless panels are created on first
 * use and cached in fields. Start also logs the first map display of the session and, on one
 * channel, handles a social login that no longer matches the one the game started with.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MapHudView : MonoBehaviour
{

    [SerializeField]
    private UIAnimationComponent m_rallyAmin;
    [SerializeField]
    private UIAnimationComponent m_titleAnim;
    [SerializeField]
    private Transform m_popupContainer;

    /// <summary>
    /// Cached panel transforms. Each lazy property below fills one of these on first read, so later
    /// reads reuse the same panel.
    /// </summary>
    private Transform m_pkDailogView;
    private GameObject m_activityView;
    private Transform m_rallyRaceView;
    private Transform m_ladderView;
    private Transform m_endlessView;

    public Transform PKDialogView { get { return m_pkDailogView; } }

    /// <summary>
    /// Creates the rally panel through HUIManager on first access and caches it. Unity's overloaded
    /// null check also treats a destroyed panel as null, so a destroyed panel is created again on
    /// the next read.
    /// </summary>
    public Transform RallyRaceView
    {
        get
        {
            if (m_rallyRaceView == null)
            {
                m_rallyRaceView = HUIManager.Instance.ShowPanel("select_track_rally", true).transform;
            }
            return m_rallyRaceView;
        }
    }

    public Transform LadderView
    {
        get
        {
            if (m_ladderView == null)
            {
                m_ladderView = HUIManager.Instance.ShowPanel("LadderPanel", true).transform;
            }
            return m_ladderView;
        }
    }

    public Transform EndlessView
    {
        get
        {
            if (m_endlessView == null)
            {
                m_endlessView = HUIManager.Instance.ShowPanel("UI_Endless", true).transform;
            }
            return m_endlessView;
        }
    }

    /// <summary>
    /// Static, so it outlives this component. Only the first Start in the process sends the
    /// show_main event and the login stay-time report; map views created later skip both.
    /// </summary>
    private static bool m_firstShowMap = true;

    private void Start()
    {
        if (m_firstShowMap)
        {
            m_firstShowMap = false;
            HSDKManager.DlogCustomEventFlow("show_main", string.Empty, string.Empty, string.Empty);
            DlogStayTimeHelper.ReportStayTime("login_stay");
        }

        // Runs only when the SDK flags a changed social account on this channel. The flag is
        // cleared first so the prompt is not raised again by a later Start.
        if (GameConfig.instance.channel == Channel.tencent_jp && HSDKManager.snsSDK.isSNSAccountChanaged)
        {
            HSDKManager.snsSDK.isSNSAccountChanaged = false;
            string nowSns = string.Empty;
            string oldSns = string.Empty;
            // Login type codes 101 and 102 map to localized platform names. Any other code leaves
            // the name empty, so the message then shows a blank in that slot.
            if (HSDKManager.snsSDK.currentLoginType == 101)
            {
                nowSns = TextLocalization.Localize("wechat");
            }
            else if (HSDKManager.snsSDK.currentLoginType == 102)
            {
                nowSns = TextLocalization.Localize("qq");
            }

            if (HSDKManager.snsSDK.startLoginType == 101)
            {
                oldSns = TextLocalization.Localize("wechat");
            }
            else if (HSDKManager.snsSDK.startLoginType == 102)
            {
                oldSns = TextLocalization.Localize("qq");
            }
            string tips = string.Format(TextLocalization.Localize("sns_platform_changed_content"), oldSns, nowSns);
            // On confirm the player is logged out and logged back in with the type used at
            // startup. The empty second callback makes cancel do nothing beyond closing the modal.
            ModalManager.AddModal(TextLocalization.Localize("user_profile_conflict_title"), tips, () =>
            {
                HSDKManager.snsSDK.Logout();
                HSDKManager.snsSDK.SNSLogin(data =>
                {
                    // PlayerPrefs.DeleteAll wipes every saved key, so the cache version code is
                    // read first and written back afterwards. The startup login type is then
                    // stored as the authenticated one before the game restarts.
                    int cacheVersion = PlayerPrefs.GetInt("CacheVersionCode", 0);
                    PlayerPrefs.DeleteAll();
                    PlayerPrefs.Save();

                    UserData userData = new UserData();
                    userData.userId = data["ID"].ToString();
                    userData.nickname = data["NAME"].ToString();
                    userData.openId = data["DATA"].ToString();

                    PlayerPrefs.SetInt("CacheVersionCode", cacheVersion);
                    PlayerPrefs.SetInt("PREFS_SNS_AUTHENTICATED", HSDKManager.snsSDK.startLoginType);
                    HAccountManager.Instance.InitSnsUserData(userData);
                    HSDKManager.snsSDK.RestartGame();
                }, HSDKManager.snsSDK.startLoginType);
            }, () =>
            {
            }, 1);
        }
    }

    public void ShowLeaderboards()
    {
    }

    public void ShowAchievements()
    {
    }


    public void ShowRally()
    {
        // On the Net platform, a player with fewer than two cars never reaches the rally request.
        // For example, with one car that is not car 10180, a hint shows and the first-package view
        // opens. With one car that is car 10180, the method returns without any feedback.
        if (CommodityManager.Instance.Platform == PlatformType.Net && UserProfilePersistence.Instance.UserProfile.Cars.Count < 2)
        {
            if (!CarConfigManager.Instance.HasCar(10180))
            {
                HHintPanel.Show(TextLocalization.Localize("rally_need_car_content"), 3f);
                HUIManager.Instance.ShowFirstPackageView(FirstPackageType.Royal);
            }

            return;
        }

        RallyManager.Instance.SendGetRally(() =>
        {
            // Success path: the map's main objects are hidden, and the cached rally panel is
            // activated and plays its intro forward.
            RRMap.Instance.WorldMap.SetMapMainObjectsActive(false);
            var rallyAnim = RallyRaceView.GetComponent<UIAnimationComponent>();
            rallyAnim.gameObject.SetActive(true);
            rallyAnim.PlayForward1x("select_track_in");
        }, () =>
        {
            // Failure path: the modal's confirm callback shows the map objects again, rechecks cup
            // locks and switches UI navigation back to the world map context. This undoes any map
            // hiding and restores input focus.
            ModalManager.AddModal(TextLocalization.Localize("connect_error"), TextLocalization.Localize("connect_error_content"), () =>
            {
                RRMap.Instance.WorldMap.SetMapMainObjectsActive(true);
                RRMap.Instance.WorldMap.CheckCupLock();
                Branevia.HorizonChase.UINavigation.Context.UINavContextManager.Instance.ChangeContext(Branevia.HorizonChase.UINavigation.Context.UINavContextId.WorldMap, -1f);
            }, 1);
        }, true);
    }

    public void ShowLadder()
    {
        if (!LadderManager.Instance.CanOpen())
        {
            // The level shown in the tip is a fixed 3 and is not read from HSwitchManager the way
            // the arena tip reads its level.
            int confValue = 3;
            ModalManager.AddModal(TextLocalization.Localize("tips"),
              string.Format(TextLocalization.Localize("ladder_open_level_tip"), confValue), null, 1);
            return;
        }
        // The callback gets a single success flag. The panel handling mirrors ShowRally, except
        // that the intro clip is select_panel_in.
        LadderManager.Instance.SendGetInfo((success) =>
        {
            if (success)
            {
                RRMap.Instance.WorldMap.SetMapMainObjectsActive(false);
                var ladderAnim = LadderView.GetComponent<UIAnimationComponent>();
                ladderAnim.gameObject.SetActive(true);
                ladderAnim.PlayForward1x("select_panel_in"); 
            }
            else
            {
                ModalManager.AddModal(TextLocalization.Localize("connect_error"), TextLocalization.Localize("connect_error_content"), () =>
                {
                    RRMap.Instance.WorldMap.SetMapMainObjectsActive(true);
                    RRMap.Instance.WorldMap.CheckCupLock();
                    Branevia.HorizonChase.UINavigation.Context.UINavContextManager.Instance.ChangeContext(Branevia.HorizonChase.UINavigation.Context.UINavContextId.WorldMap, -1f);
                }, 1);
            }
        });
    }

    /// <summary>
    /// Skips the server request that ShowRally makes and opens the rally panel straight away. It
    /// only does so if the manager already holds info for the current rally id, and does nothing
    /// otherwise.
    /// </summary>
    public void ShowRallyImmediately()
    {
        var rallyInfo = RallyManager.Instance.GetRallyInfo(RallyManager.Instance.CurrentRallyId);
        if (rallyInfo != null)
        {
            RRMap.Instance.WorldMap.SetMapMainObjectsActive(false);
            var rallyAnim = RallyRaceView.GetComponent<UIAnimationComponent>();
            rallyAnim.gameObject.SetActive(true);
            rallyAnim.PlayForward1x("select_track_in");
        }
    }

    public void ShowPKDialog()
    {
        HHintPanel.Show(TextLocalization.Localize("coming_soon"), 3f);
    }

    /// <summary>
    /// The stored activity view stops a second open while one exists. Once that view is destroyed,
    /// Unity's null check lets it open again.
    /// </summary>
    public void ShowActivity()
    {
        if (m_activityView != null)
        {
            return;
        }
        // The loading mask stays up until the activity list request ends. Both callbacks hide it,
        // so it cannot stay on screen after either outcome.
        HUIManager.Instance.ShowLoadingMask(true, true);
        // HDelegateReference.Build ties each callback to this component; the meaning of the
        // trailing true is not visible here.
        ActivityManager.instance.SendGetActivityList(HDelegateReference.Build(() =>
        {
            HUIManager.Instance.ShowLoadingMask(false, true);
            RRMap.Instance.WorldMap.SetTitleActive(false);
            m_activityView = HUIManager.Instance.ShowActivityView(ActivityID.Invalid);
        }, this, true),
        HDelegateReference.Build(() =>
        {
            HUIManager.Instance.ShowLoadingMask(false, true);
            ModalManager.AddModal(TextLocalization.Localize("connect_error"), TextLocalization.Localize("connect_error_content"), null, 1);
        }, this, true));
    }

    public void OnArenaClick()
    {
        // Marks that the arena was entered from the map before running the shared open path.
        ArenaManager.Instance.MapToArena = true;
        ShowArena();
    }

    /// <summary>
    /// fromGame only suppresses the connection-error modal when the request fails. The locked-arena
    /// tip and the loading mask behave the same either way.
    /// </summary>
    public void ShowArena(bool fromGame = false)
    {
        if (!ArenaManager.Instance.CanOpenArena())
        {
            // The level in the tip comes from the arena_open_level switch, defaulting to 1. It is
            // used only for this message; CanOpenArena makes the actual decision.
            int confValue =HSwitchManager.GetOrDefault("arena_open_level", 1);
            ModalManager.AddModal(TextLocalization.Localize("tips"),
                string.Format(TextLocalization.Localize("arena_open_level_tip"), confValue), null, 1);
            return;
        }

        HUIManager.Instance.ShowLoadingMask(true, true);
        ArenaManager.Instance.SendGetAllInfo(HDelegateReference.Build<bool>((isSuccess) =>
        {
            HUIManager.Instance.ShowLoadingMask(false, true);
            if (isSuccess)
            {
                // The panel opens only while the map singleton and its world map still exist,
                // since the response arrives after a delay.
                if (RRMap.Instance != null && RRMap.Instance.WorldMap != null)
                {
                    RRMap.Instance.WorldMap.SetTitleActive(false);

                    var ArenaSelectionView = HUIManager.Instance.ShowPanel<ArenaSelectionView>("ArenaSelectionPanel", true);
                    var ArenaSelectionAnim = ArenaSelectionView.GetComponent<UIAnimationComponent>();
                    ArenaSelectionAnim.PlayForward1x("select_panel_in");
                }
            }
            else
            {
                if (!fromGame)
                {
                    ModalManager.AddModal(TextLocalization.Localize("connect_error"), TextLocalization.Localize("connect_error_content"), null, 1);
                }
            }

        }, this, true));
    }

    public void ShowTaskPanel()
    {
        HUIManager.Instance.ShowTaskPanel();
    }

    /// <summary>
    /// Unlike the rally and ladder paths, there is no server request or map hiding here; the lazily
    /// created endless panel is only activated.
    /// </summary>
    public void ShowEndless()
    {
        EndlessView.gameObject.SetActive(true);
    }
}
