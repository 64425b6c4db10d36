/*
 * Shows one rally's weekly leaderboard and its award table in two toggled tabs. Init stores the
 * rally id and title, starts InitRankInfo and InitAward, and forces the rank tab on. InitRankInfo
 * rebuilds the rank rows from a RankInfo, sets up the out-of-list row and the mail and share
 * buttons, scrolls near the player's row, and loads avatars outward from it. The mail button
 * fetches mail and passes RefreshInfo to the mail panel, which re-requests the ranking for the
 * stored rally and rebuilds the rows. Back reopens ArenaSelectionView, and share opens
 * ShareArenaWeekView with the title and the rank.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ArenaWeekRankView : MonoBehaviour {

    [SerializeField]
    private ScrollRect m_weekScroll;
    [SerializeField]
    private ScrollRect m_awardScroll;

    [SerializeField]
    private Transform m_weekItemPanel;
    [SerializeField]
    private Transform m_awardItemPanel;
    [SerializeField]
    private Toggle m_rankToggle;
    [SerializeField]
    private Toggle m_awardToggle;
    [SerializeField]
    private RallyRankItemComponent m_outRank;
    [SerializeField]
    private GameObject m_noScoreTip;
    [SerializeField]
    private Text m_title;
    [SerializeField]
    private GameObject m_bottomMask;

    [SerializeField]
    private GameObject m_goMailButton;
    [SerializeField]
    private GameObject m_backButton;

    [SerializeField]
    private GameObject m_rallyDoubleTip;

    [SerializeField]
    private GameObject m_share_button_has_next;
    [SerializeField]
    private GameObject m_share_button_no_next;

    /// <summary>
    /// Avatar images of the shown rank rows and their URLs, kept as parallel lists in row order and
    /// cleared on each rebuild.
    /// </summary>
    private System.Collections.Generic.List<UnityEngine.UI.RawImage> m_rankImages = new System.Collections.Generic.List<UnityEngine.UI.RawImage>();
    private System.Collections.Generic.List<string> m_imageUrls = new System.Collections.Generic.List<string>();

    /// <summary>
    /// Rally being shown, kept for RefreshInfo and the double-reward tip.
    /// </summary>
    private int m_rallyId;

    /// <summary>
    /// Player's one-based rank for the share panel; it is set only when the player is ranked, so an
    /// unranked rebuild keeps the earlier value.
    /// </summary>
    private int m_rankIndex;

    void Start()
    {
        m_rankToggle.onValueChanged.AddListener(OnRankToggle);
        m_awardToggle.onValueChanged.AddListener(OnAwardToggle);

        UIEventListener.Get(m_goMailButton).onClick = GoMailButtonClicked;
        UIEventListener.Get(m_backButton).onClick = OnBackButtonClicked;

        UIEventListener.Get(m_share_button_has_next).onClick = OnShareClick;
        UIEventListener.Get(m_share_button_no_next).onClick = OnShareClick;
    }

    void OnEnable()
    {
    }

    private IEnumerator SetScorllViewPos()
    {
        yield return 2;
        m_awardScroll.verticalNormalizedPosition = 1f;
    }

    public void Init(RankInfo p_rank, int p_rallyId)
    {
        RallyConfig rally = ArenaManager.Instance.GetConfig(p_rallyId);
        m_title.text = rally.RallyName;
        m_rallyId = p_rallyId;

        StartCoroutine(InitRankInfo(p_rank));
        StartCoroutine(InitAward(p_rallyId));

        // Setting false and then true makes the rank toggle send a true change even if it was
        // already on, so the tab visuals are applied.
        m_rankToggle.isOn = false;
        m_rankToggle.isOn = true;
    }

    private IEnumerator InitRankInfo(RankInfo p_rank)
    {
        m_bottomMask.SetActive(false) ;
        m_goMailButton.gameObject.SetActive(false);

        RallyRankItemComponent baseItem = m_weekItemPanel.GetChild(0).GetComponent<RallyRankItemComponent>();
        // The Text sibling of the row panel is the no-ranking tip, shown only when p_rank is null.
        Transform noRankTip = m_weekItemPanel.parent.Find("Text");
        m_noScoreTip.gameObject.SetActive(false);
        RectTransform viewMaskRect = m_weekItemPanel.parent.GetComponent<RectTransform>();
        // The viewport is reset to 485 high on each rebuild and shrunk to 395 further down when
        // the player's own row is shown, which makes room for that row.
        viewMaskRect.sizeDelta = new Vector2( viewMaskRect.sizeDelta.x, 485f);

        m_outRank.gameObject.SetActive(false);
        m_rankImages.Clear();
        m_imageUrls.Clear();
        int selectIndex = 0;
        int totalRankCount = 0;
        if (p_rank != null)
        {
            // The mail button shows only when the reply reports ifMail above 0.
            if (p_rank.ifMail > 0)
            {
                m_goMailButton.gameObject.SetActive(true);
            }
            else
            {
                m_goMailButton.gameObject.SetActive(false);
            }

            m_weekItemPanel.gameObject.SetActive(true);
            // A myRank of 0 means the player is not in the list: a RankItem is built from the
            // account and profile and shown in m_outRank, with the no-score tip when the total
            // time is not positive and both share buttons hidden.
            if (p_rank.myRank == 0)
            {
                RankItem ownUser = new RankItem();
                ownUser.userId = HAccountManager.Instance.UserId;
                ownUser.nickname = HAccountManager.Instance.Nickname;
                ownUser.avatar = HAccountManager.Instance.Avatar;
                ownUser.rank = 0;
                ownUser.totalTime = p_rank.myTotalTime;
                ownUser.IsVip = (int)UserProfilePersistence.Instance.UserProfile.IsVip;
                m_outRank.gameObject.SetActive(true);
                m_outRank.SetItemInfo(ownUser, true);
                m_noScoreTip.gameObject.SetActive(ownUser.totalTime <= 0);
                viewMaskRect.sizeDelta = new Vector2( viewMaskRect.sizeDelta.x, 395f );

                if (p_rank.rankList != null)
                {
                    // The scroll target becomes the last listed row.
                    selectIndex = p_rank.rankList.Count - 1;
                }
                m_share_button_has_next.SetActive( false );
                m_share_button_no_next.SetActive( false );
            }
            else
            {
                // myRank is one-based, so its row index is myRank - 1.
                selectIndex = p_rank.myRank - 1;

                m_rankIndex = p_rank.myRank;

                // Pending mail selects the share button variant with a next step; otherwise the
                // plain variant is shown.
                if (p_rank.ifMail > 0)
                {
                    m_share_button_has_next.SetActive( true );
                    m_share_button_no_next.SetActive( false );
                }
                else
                {
                    m_share_button_has_next.SetActive( false );
                    m_share_button_no_next.SetActive( true );
                }
            }
            // Share is hidden whenever ShareManager turns off weekly rank sharing, overriding the
            // choice made above.
            if( false == ShareManager.I.IsShareArenaWeekRank() )
            {
                m_share_button_has_next.SetActive( false );
                m_share_button_no_next.SetActive( false );
            }

            // A null list is replaced with an empty one so the count and the loops below work.
            if (p_rank.rankList == null)
                p_rank.rankList = new List<RankItem>();
            
            noRankTip.gameObject.SetActive(false);
            int i = 0;
            totalRankCount = p_rank.rankList.Count;
            // Unlike ArenaSelectionView, child 0 is itself a row here, so row i is child i;
            // missing rows are cloned from it and surplus children are hidden.
            for (; i < p_rank.rankList.Count; i++)
            {
                RallyRankItemComponent f;
                if (m_weekItemPanel.childCount > i)
                {
                    f = m_weekItemPanel.GetChild(i).GetComponent<RallyRankItemComponent>();
                }
                else
                {
                    f = Object.Instantiate(baseItem) as RallyRankItemComponent;
                    TransformUtils.SetParent(f.transform, m_weekItemPanel);
                }
                f.gameObject.SetActive(true);
                f.SetItemInfo(p_rank.rankList[i], false);
                m_rankImages.Add(f.m_imgAvatar);
                m_imageUrls.Add(p_rank.rankList[i].avatar);
            }
            for (; i < m_weekItemPanel.childCount; i++)
            {
                Transform go = m_weekItemPanel.GetChild(i);
                go.gameObject.SetActive(false);
            }
        }
        else
        {
            m_weekItemPanel.gameObject.SetActive(false);
            noRankTip.gameObject.SetActive(true);
            m_goMailButton.gameObject.SetActive(false);
            m_share_button_has_next.SetActive( false );
            m_share_button_no_next.SetActive( false );
        }

        // The scroll target is two rows above the focus row, clamped to the list; e.g. myRank 10
        // gives index 9, then 7.
        selectIndex = Mathf.Clamp( selectIndex-2, 0, p_rank != null ? p_rank.rankList.Count - 1 : 0 );
        StartCoroutine(SetScollRectPos(selectIndex, totalRankCount));

        yield return null;

        if (m_rankImages.Count > 0)
        {
            List<RawImage> tempImages = new List<RawImage>();
            List<string> tempUrls = new List<string>();
            // Avatars are ordered from the focus row outward, alternating next and previous, so
            // nearby rows load first; with 5 rows and index 2 the order is 2, 3, 1, 4, 0.
            int index = 1;
            tempImages.Add(m_rankImages[selectIndex]);
            tempUrls.Add(m_imageUrls[selectIndex]);
            while (tempImages.Count < m_rankImages.Count)
            {
                if (selectIndex + index < m_rankImages.Count)
                {
                    tempImages.Add(m_rankImages[selectIndex + index]);
                    tempUrls.Add(m_imageUrls[selectIndex + index]);
                }
                if (selectIndex - index >= 0)
                {
                    tempImages.Add(m_rankImages[selectIndex - index]);
                    tempUrls.Add(m_imageUrls[selectIndex - index]);
                }
                index++;
            }
            SpriteHelper.SetAvatars(tempImages, tempUrls, this);
        }

        ActivityDetailData data = ActivityManager.instance.GetRallyDoubleInfo( m_rallyId );
        // The double-reward tip shows only when the rally's double activity has doubleType week.
        if( null != data && "week" == data.doubleType )
        {
            m_rallyDoubleTip.SetActive( true );
        }
        else
        {
            m_rallyDoubleTip.SetActive( false );
        }
    }

    private IEnumerator InitAward( int p_rallyId )
    {
        RallyAwardItemComponent baseItem = m_awardItemPanel.GetChild(0).GetComponent<RallyAwardItemComponent>();
        List<RallyAwardConfig> awards = ArenaManager.Instance.GetWeekAwardConfigs( p_rallyId );
        // A null award list leaves the rows as they were; otherwise row i gets its index and
        // config, and surplus rows are hidden.
        if (awards != null)
        {
            int i = 0;
            for (; i < awards.Count; i++)
            {
                RallyAwardItemComponent f;
                if (m_awardItemPanel.childCount > i)
                {
                    f = m_awardItemPanel.GetChild(i).GetComponent<RallyAwardItemComponent>();
                }
                else
                {
                    f = Object.Instantiate(baseItem) as RallyAwardItemComponent;
                    TransformUtils.SetParent(f.transform, m_awardItemPanel);
                }
                f.gameObject.SetActive(true);
                f.SetItemInfo(i, awards[i]);
            }
            for (; i < m_awardItemPanel.childCount; i++)
            {
                Transform go = m_awardItemPanel.GetChild(i);
                go.gameObject.SetActive(false);
            }
        }

        yield return 2;
    }

    private void OnRankToggle(bool value) 
    {
        // Only the tab being switched on acts: the Checkmark and Background children of both
        // toggles are swapped so the chosen tab shows its checkmark and the other shows its
        // background.
        if (value)
        {
            m_awardToggle.transform.Find("Checkmark").gameObject.SetActive(!value);
            m_awardToggle.transform.Find("Background").gameObject.SetActive(value);
            m_rankToggle.transform.Find("Checkmark").gameObject.SetActive(value);
            m_rankToggle.transform.Find("Background").gameObject.SetActive(!value);
        }
    }
    private void OnAwardToggle(bool value)
    {
        if (value)
        {
            m_awardToggle.transform.Find("Checkmark").gameObject.SetActive(value);
            m_awardToggle.transform.Find("Background").gameObject.SetActive(!value);
            m_rankToggle.transform.Find("Checkmark").gameObject.SetActive(!value);
            m_rankToggle.transform.Find("Background").gameObject.SetActive(value);
            // The award list is reset to the top a frame later; a verticalNormalizedPosition of 1
            // is the top.
            StartCoroutine(SetScorllViewPos());
        }
    }

    /// <summary>
    /// Back hides the world map title and reopens the selection panel with its intro animation.
    /// </summary>
    private void OnBackButtonClicked(GameObject go)
    {
        RRMap.Instance.WorldMap.SetTitleActive(false);

        ArenaSelectionView rallyPanel = HUIManager.Instance.ShowPanel<ArenaSelectionView>("ArenaSelectionPanel", true);
        UIAnimationComponent animPanel = rallyPanel.GetComponent<UIAnimationComponent>();
        animPanel.PlayForward1x("select_panel_in");
        Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_backmenu", false);
    }

    private void GoMailButtonClicked(GameObject go)
    {
        // The click sound plays at once while the mail list request runs; on success the mail
        // panel opens with RefreshInfo as its callback, and otherwise a network notice modal is
        // queued.
        MailManager.Instance.SendGetMailList(( bool isSuccess ) => {
            if( isSuccess )
            {
                HUIManager.Instance.ShowMailPanel( RefreshInfo );
            }
            else
            {
                ModalManager.AddModal( TextLocalization.Localize( "tips" ), TextLocalization.Localize( "need_net" ), null, ModalManager.NormalPriority, null );
            }
        });
        Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_entermenu", false);
    }

    /// <summary>
    /// Re-requests the ranking of the stored rally; ResetRankInfo then reruns InitRankInfo with the
    /// reply.
    /// </summary>
    private void RefreshInfo()
    {
        ArenaManager.Instance.SendGetArenaRank( m_rallyId, 
                                               HDelegateReference.Build<RankInfo>( ResetRankInfo));
    }

    private void ResetRankInfo(RankInfo p_rank)
    {
        StartCoroutine( InitRankInfo( p_rank ) );
    }

    private IEnumerator SetScollRectPos(int locationIndex, int totalCount)
    {
        yield return 10;
        // Index 0 pins the list to the top, and the last row or any index past it pins it to the
        // bottom; other rows get a computed content offset.
        if (locationIndex == 0)
        {
            m_weekScroll.verticalNormalizedPosition = 1f;
            yield break;
        }
        if (locationIndex >= totalCount - 1)
        {
            m_weekScroll.verticalNormalizedPosition = 0f;
            yield break;
        }

        // Viewport and row heights are read after a frame, with all rows taken to share the first
        // row's preferred height.
        float maskWidth = m_weekScroll.viewport.sizeDelta.y;
        float childWidth = m_weekScroll.content.GetChild(0).GetComponent<LayoutElement>().preferredHeight;

        SetScorllLocation(m_weekScroll.content, maskWidth, childWidth, locationIndex, totalCount);
    } 

    private void SetScorllLocation(RectTransform contentRT, float maskWidth,
                                   float childWidth, int locationIndex, int totalCount)
    {
        VerticalLayoutGroup layoutGroup = contentRT.GetComponent<VerticalLayoutGroup>();

        // Content height is all rows, plus the gaps, plus the vertical padding; offsetMax is half
        // of that, and a zero result resets y to 0.
        float width = childWidth * totalCount
            + (totalCount - 1) * layoutGroup.spacing
            + layoutGroup.padding.top
            + layoutGroup.padding.bottom;
        float offsetMax = System.Math.Max(width , 0f) / 2;
        if (offsetMax == 0)
        {
            contentRT.localPosition = new Vector3(contentRT.localPosition.x, 0, contentRT.localPosition.z);
            return;    
        }
        int halfCount = totalCount / 2;
        // The offset is the row's distance from the middle row in row steps, clamped to plus or
        // minus offsetMax; e.g. 20 rows 80 high with spacing 10 give a height of 1790 and an
        // offsetMax of 895, and index 7 gives (7 - 10) * 90 = -270.
        float offset = (locationIndex - halfCount)  * (childWidth + layoutGroup.spacing);
        float realOffset = Mathf.Clamp(offset, offsetMax * (-1), offsetMax);
        contentRT.localPosition = new Vector3(contentRT.localPosition.x, realOffset, contentRT.localPosition.z);
    }

    private void OnShareClick( GameObject go )
    {
        // The share panel gets the title text and m_rankIndex.
        ShareArenaWeekView panel = HUIManager.Instance.ShowPanel< ShareArenaWeekView >("ShareArenaWeekPanel", true);
        panel.Init(m_title.text, m_rankIndex);
        Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_backmenu", false);
    }
}
