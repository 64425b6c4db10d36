/*
 * Shows a rally's standings and award list in two toggled tabs, and handles leaving the panel.
 * Init fills the score list from the local rank result and the award list from the rally's award
 * configs. Each list reuses the child rows of its panel and clones the first row when more are
 * needed. While filling scores it records the local player's 1-based position. Whether the rally
 * has finished picks the buttons: either a claim button that sends that position, or back and next
 * buttons. While the panel is enabled the global navigation context is switched off.
 */
using Branevia.HorizonChase.UINavigation.Context;
using Branevia.HorizonChase.UINavigation.UIAction;
using Branevia.DoctorAudio;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class RallyScoreRankView : MonoBehaviour
{

    [SerializeField]
    ScrollRect m_scoreScroll;
    [SerializeField]
    ScrollRect m_awardScroll;
    [SerializeField]
    Transform m_scoreItemPanel;
    [SerializeField]
    Transform m_awardItemPanel;
    [SerializeField]
    Toggle m_rankToggle;
    [SerializeField]
    Toggle m_awardToggle;
    [SerializeField]
    GameObject m_backButton;
    [SerializeField]
    GameObject m_nextButton;
    [SerializeField]
    GameObject m_awardButton;
    [SerializeField]
    GameObject m_rallySelectView;
    [SerializeField] private bool m_isResultPanel;
    [SerializeField] private GameObject m_rallyDoubleTip;
    
    [SerializeField] private UINavContext m_navContext;
    [SerializeField] private UINavTriggerAction m_triggerAction;

    /// <summary>
    /// Rally id from the last Init call; the award claim sends it.
    /// </summary>
    private int m_rallyId;
    /// <summary>
    /// 1-based rank of the local user in the last filled score list; 0 when the user is absent or
    /// no rank data exists.
    /// </summary>
    private int m_myRankPos = 0;

    void Awake()
    {
        m_rankToggle.onValueChanged.AddListener(OnRankToggle);
        m_awardToggle.onValueChanged.AddListener(OnAwardToggle);
        UIEventListener.Get(m_nextButton).onClick = OnNextButtonClicked;
        UIEventListener.Get(m_awardButton).onClick = OnGetAwardButtonClicked;
    }

    void OnEnable()
    {
        // The context is switched off only while an application instance exists, and OnDisable
        // restores it under the same check, so the two calls pair up.
        if (RRApplication.Instance != null && UINavContextManager.Instance != null)
        {
            UINavContextManager.Instance.SetActive(false);
        }
    }

    void OnDisable()
    {
        if (RRApplication.Instance != null && UINavContextManager.Instance != null)
        {
            UINavContextManager.Instance.SetActive(true);
        }
    }

    /// <summary>
    /// 初始化大奖赛
    /// </summary>
    /// <param name="p_rallyId"></param>
    public void Init(int p_rallyId, bool onResultPanel = false)
    {
        m_isResultPanel = onResultPanel;
        m_rallyId = p_rallyId;
        RallyInfoDown d_rallyInfo = RallyManager.Instance.GetRallyInfo(p_rallyId);
        RallyLocalRank d_localRank = RallyManager.Instance.GetResultInfo(p_rallyId);
        // A coroutine runs synchronously up to its first yield, so the rows and m_myRankPos are
        // set before Init returns. The object must be active here, since Unity does not start
        // coroutines on inactive objects.
        StartCoroutine(InitRankInfo(d_localRank, d_rallyInfo.raceNum));
        InitAward(p_rallyId);
        // Turning the rank toggle off and back on makes onValueChanged fire with true even if it
        // was already on, so the tabs are restyled and the panel opens on the rank tab.
        m_rankToggle.isOn = false;
        m_rankToggle.isOn = true;
        bool d_hasFinished = RallyManager.Instance.CheckRallyHasFinished(p_rallyId);
        if (d_hasFinished)
        {
            //大奖赛有奖励可领
            m_navContext.DefaultActions.CancelAction = null;
            // For a finished rally, cancel input is cleared and the back and next buttons are
            // hidden, leaving the claim button as the visible way out.
            m_awardButton.SetActive(true);
            m_backButton.SetActive(false);
            m_nextButton.SetActive(false);
        }
        else
        {
            // For an unfinished rally, cancel input runs the trigger action, and the next button
            // appears only when an application instance exists.
            m_navContext.DefaultActions.CancelAction = m_triggerAction;
            //隐藏领取奖励按钮
            m_awardButton.SetActive(false);
            //检查是否已经进入选择大奖赛的界面，决定是否显示继续按钮
            if (RRApplication.Instance != null)
            {
                m_nextButton.SetActive(true);
            }
            else
            {
                m_nextButton.SetActive(false);
            }
            m_backButton.SetActive(true);
        }
    }

    /// <summary>
    /// 初始化大奖赛排名
    /// </summary>
    /// <param name="p_rank"></param>
    /// <returns></returns>
    IEnumerator InitRankInfo(RallyLocalRank p_rank, int p_raceCount)
    {
        // Child 0 is the template that is cloned when the list outgrows the existing rows; rows
        // are reused by index.
        RallyScoreRankItemComponent d_baseItem = m_scoreItemPanel.GetChild(0).GetComponent<RallyScoreRankItemComponent>();
        // The "Text" sibling under the panel's parent is the no-rank hint, shown instead of the
        // list when the rank or its player list is null.
        Transform d_noRankTip = m_scoreItemPanel.parent.Find("Text");
        m_myRankPos = 0;
        string d_myUserId = HAccountManager.Instance.UserId;
        if (p_rank != null && p_rank.PlayerList != null)
        {
            m_scoreItemPanel.gameObject.SetActive(true);
            d_noRankTip.gameObject.SetActive(false);
            int i = 0;
            for (; i < p_rank.PlayerList.Count; i++)
            {
                RallyScoreRankItemComponent d_itemComp;
                if (m_scoreItemPanel.childCount > i)
                {
                    d_itemComp = m_scoreItemPanel.GetChild(i).GetComponent<RallyScoreRankItemComponent>();
                }
                else
                {
                    d_itemComp = Instantiate(d_baseItem);
                    TransformUtils.SetParent(d_itemComp.transform, m_scoreItemPanel);
                }
                d_itemComp.gameObject.SetActive(true);
                // Position is matched by user id; if the id appears twice, the later row wins.
                if (p_rank.PlayerList[i].BaseInfo.userId == d_myUserId)
                {
                    m_myRankPos = i + 1;
                }
                d_itemComp.SetItemInfo(i + 1, p_rank.PlayerList[i], p_raceCount);
            }
            // Leftover rows are hidden, not destroyed. With 3 existing rows and 2 players, the row
            // at index 2 is hidden; with 5 players, 2 clones are added and nothing is hidden.
            for (; i < m_scoreItemPanel.childCount; i++)
            {
                Transform d_unusedChild = m_scoreItemPanel.GetChild(i);
                d_unusedChild.gameObject.SetActive(false);
            }
        }
        else
        {
            m_scoreItemPanel.gameObject.SetActive(false);
            d_noRankTip.gameObject.SetActive(true);
        }
        ActivityDetailData d_detailData = ActivityManager.instance.GetRallyDoubleInfo(m_rallyId);
        // The double-reward hint shows only when double info exists for this rally and its type is
        // "week".
        if (d_detailData != null && d_detailData.doubleType == "week") {
            m_rallyDoubleTip.SetActive(true);
        } else {
            m_rallyDoubleTip.SetActive(false);
        }
        //等一帧，让所有Item正确设置大小
        yield return null;
        // After the one-frame wait for layout, the list scrolls to its top; a
        // verticalNormalizedPosition of 1 means top.
        StartCoroutine(SetScollRectPos());
    }

    IEnumerator SetScollRectPos()
    {
        // A yielded integer resumes the coroutine on the next frame, just as yield return null
        // does.
        yield return 10;
        m_scoreScroll.verticalNormalizedPosition = 1; 
    }

    /// <summary>
    /// 初始化大奖赛奖励
    /// </summary>
    /// <param name="p_rallyId"></param>
    void InitAward(int p_rallyId)
    {
        RallyAwardItemComponent d_baseItem = m_awardItemPanel.GetChild(0).GetComponent<RallyAwardItemComponent>();
        var d_awardConfigList = RallyManager.Instance.GetRallyAwardConfigs(p_rallyId);
        // A null config list leaves the award rows as an earlier Init left them. Otherwise rows
        // are reused, cloned and hidden the same way as in InitRankInfo.
        if (d_awardConfigList != null)
        {
            int i = 0;
            for (; i < d_awardConfigList.Count; i++)
            {
                RallyAwardItemComponent d_itemComp;
                if (m_awardItemPanel.childCount > i)
                {
                    d_itemComp = m_awardItemPanel.GetChild(i).GetComponent<RallyAwardItemComponent>();
                }
                else
                {
                    d_itemComp = Instantiate(d_baseItem);
                    TransformUtils.SetParent(d_itemComp.transform, m_awardItemPanel);
                }
                d_itemComp.gameObject.SetActive(true);
                d_itemComp.SetAward(d_awardConfigList[i]);
            }
            for (; i < m_awardItemPanel.childCount; i++)
            {
                Transform d_unusedChild = m_awardItemPanel.GetChild(i);
                d_unusedChild.gameObject.SetActive(false);
            }
        }
    }

    void OnRankToggle(bool value)
    {
        // Only a value of true acts, so the restyle happens once per selection. It shows this
        // toggle's Checkmark and hides its Background, and does the reverse on the award toggle.
        if(value) {
            DoctorAudio.Play("sfx_ui_entermenu");
            m_awardToggle.transform.Find("Checkmark").gameObject.SetActive(!value);
            m_awardToggle.transform.Find("Background").gameObject.SetActive(value);
            m_rankToggle.transform.Find("Checkmark").gameObject.SetActive(value);
            m_rankToggle.transform.Find("Background").gameObject.SetActive(!value);
        }
    }

    void OnAwardToggle(bool value)
    {
        if (value)
        {
            DoctorAudio.Play("sfx_ui_entermenu");
            m_awardToggle.transform.Find("Checkmark").gameObject.SetActive(value);
            m_awardToggle.transform.Find("Background").gameObject.SetActive(!value);
            m_rankToggle.transform.Find("Checkmark").gameObject.SetActive(!value);
            m_rankToggle.transform.Find("Background").gameObject.SetActive(value);
            // Unlike the rank tab, selecting awards also resets the award list to its top one
            // frame later.
            StartCoroutine(SetScorllViewPos());
        }
    }

    IEnumerator SetScorllViewPos()
    {
        // The yielded integer resumes the coroutine on the next frame.
        yield return 2;
        m_awardScroll.verticalNormalizedPosition = 1;
    }

    /// <summary>
    /// Claims the award with the rank found during InitRankInfo. The first callback closes this
    /// panel and returns to the rally screen; the second only hides this panel.
    /// </summary>
    void OnGetAwardButtonClicked(GameObject go) {
        DoctorAudio.Play("sfx_ui_entermenu");
        //领取大奖赛奖励
        RallyManager.Instance.SendGetRallyAward(m_rallyId, m_myRankPos
        , HDelegateReference.Build(() => {
            //关闭当前界面，显示大奖赛集合界面
            CloseAndShowRally();
        })
        , HDelegateReference.Build(() => {
            gameObject.SetActive(false);
        }, this));
    }

    void OnNextButtonClicked(GameObject go)
    {
        DoctorAudio.Play("sfx_ui_entermenu");
        // Without an application instance the button does nothing. Otherwise it sets the garage
        // flag and loads the map scene.
        if (RRApplication.Instance != null)
        {
            RallyManager.Instance.GotoGarage = true;
            LoadingManager.LoadScene(EProjectScene.Map);
        }
    }
    public void CloseAndShowRally()
    {
        DoctorAudio.Play("sfx_ui_backmenu");
        // If the map is already loaded, the rally screen is shown through the map's HUD and this
        // panel is hidden. Otherwise the map scene is loaded with the garage flag cleared.
        if (RRMap.Instance != null)
        {
            RRMap.Instance.WorldMap.transform.parent.GetComponent<MapHudView>().ShowRally();
            var transition = GetComponent<UIAnimationComponent>();
            // The out animation plays only when the component is present.
            if(transition != null) {
                transition.PlayBackward1xAndDeactivate("select_track_out");
            }
            gameObject.SetActive(false);
        }
        else
        {
            RallyManager.Instance.GotoGarage = false;
            LoadingManager.LoadScene(EProjectScene.Map);
        }
    }
}
