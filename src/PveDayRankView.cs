/*
 * Shows a race's daily ranking and its reward table on two toggled tabs. Init resolves the race
 * and title, starts coroutines that fill the rank and award panels by reusing existing child rows
 * or cloning the first one, then flips the rank toggle so its tab styling is applied. InitRankInfo
 * shows the player's own row outside the list when unranked, scrolls near the player's row, and
 * loads avatars starting from that row outward. The mail button fetches mail and opens the mail
 * panel with RefreshInfo, which requests the ranking again and rebuilds the list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Branevia.DoctorAudio;
using System;
using com.branevia.retroracers.model.item.game.race;
using com.branevia.retroracers.model.item;

public class PveDayRankView : MonoBehaviour {

    [SerializeField]
    private ScrollRect m_rankScroll;
    [SerializeField]
    private ScrollRect m_awardScroll;
    [SerializeField]
    private Transform m_rankItemPanel;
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

    private Race m_race;
    /// <summary>
    /// The player's 1-based rank, set only when ranked and passed to the share view; it is not
    /// reset when a later ranking has the player unranked.
    /// </summary>
    private int m_rankIndex;
    /// <summary>
    /// Parallel to m_imageUrls: index i holds row i's avatar image and its URL, and both lists are
    /// cleared on each rebuild.
    /// </summary>
    private List<RawImage> m_rankImages = new List<RawImage>();
    private List<string> m_imageUrls = new List<string>();

    void Start ()
    {
        m_rankToggle.onValueChanged.AddListener(OnRankToggle);
        m_awardToggle.onValueChanged.AddListener(OnAwardToggle);

        UIEventListener.Get(m_goMailButton).onClick = GoMailButtonClicked;
        UIEventListener.Get(m_backButton).onClick = OnBackButtonClicked;
        UIEventListener.Get(m_share_button_has_next).onClick = OnShareClick;
        UIEventListener.Get(m_share_button_no_next).onClick = OnShareClick;
        m_share_button_has_next.SetActive(false);
        m_share_button_no_next.SetActive(false);
    }

    void OnEnable()
    {

    }

    IEnumerator SetScorllViewPos()
    {
        // Yielding a plain value such as 2 waits one frame; a vertical normalized position of 1 is
        // the top of the award list.
        yield return 2;
        m_awardScroll.verticalNormalizedPosition = 1;
    }

    public void Init(RankInfo p_rank, string p_raceId)
    {
        m_race = GameItemContainer.Instance.GetGameItem<Race>(p_raceId);
        m_title.text = TextLocalization.Localize(m_race.ItemName);
        StartCoroutine(InitRankInfo(p_rank));
        StartCoroutine(InitAward());
        // Turning the toggle off then on makes onValueChanged fire with true even when it was
        // already on, so OnRankToggle applies the rank-tab styling.
        m_rankToggle.isOn = false;
        m_rankToggle.isOn = true;
    }

    IEnumerator InitRankInfo(RankInfo p_rank)
    {
        m_goMailButton.gameObject.SetActive(false);

        // The first child row is the template that extra rows are cloned from.
        RallyRankItemComponent baseItem = m_rankItemPanel.GetChild(0).GetComponent<RallyRankItemComponent>();
        Transform noRankTip = m_rankItemPanel.parent.Find("Text");
        m_noScoreTip.gameObject.SetActive(false);
        RectTransform viewMaskRect = m_rankItemPanel.parent.GetComponent<RectTransform>();
        // The list mask is 485 high by default and shrinks to 395 when the player's own row is
        // shown beneath it.
        viewMaskRect.sizeDelta = new Vector2(viewMaskRect.sizeDelta.x, 485);
        m_outRank.gameObject.SetActive(false);

        m_rankImages.Clear();
        m_imageUrls.Clear();
        int selectIndex = 0;
        int totalRankCount = 0;
        if (p_rank != null)
        {
            if (p_rank.ifMail > 0)
            {
                m_goMailButton.gameObject.SetActive(true);
            }
            else
            {
                m_goMailButton.gameObject.SetActive(false);
            }
            m_rankItemPanel.gameObject.SetActive(true);

            // A myRank of 0 means the player is not in the list: their row is built from account
            // data with rank 0, the no-score tip shows when total time is 0 or less, and the last
            // list row is selected.
            if (p_rank.myRank == 0)
            {
                RankItem item = new RankItem();
                item.userId = HAccountManager.Instance.UserId;
                item.nickname = HAccountManager.Instance.Nickname;
                item.avatar = HAccountManager.Instance.Avatar;
                item.rank = 0;
                item.totalTime = p_rank.myTotalTime;
                item.IsVip = (int)UserProfilePersistence.Instance.UserProfile.IsVip;
                m_outRank.gameObject.SetActive(true);
                m_outRank.SetItemInfo(item, true);
                m_noScoreTip.gameObject.SetActive(item.totalTime <= 0);
                viewMaskRect.sizeDelta = new Vector2(viewMaskRect.sizeDelta.x, 395);
                if (p_rank.rankList != null)
                {
                    selectIndex = p_rank.rankList.Count - 1;
                }
            }
            else
            {
                // Converts the 1-based rank to a 0-based row index.
                selectIndex = p_rank.myRank - 1;
                m_rankIndex = p_rank.myRank;
            }
            if (p_rank.rankList == null)
            {
                p_rank.rankList = new List<RankItem>();
            }

            noRankTip.gameObject.SetActive(false);
            int i = 0;
            totalRankCount = p_rank.rankList.Count;
            for (; i < p_rank.rankList.Count; i++)
            {
                RallyRankItemComponent item;
                // Existing rows are reused by position; only rows past the current child count are
                // cloned from the template.
                if (m_rankItemPanel.childCount > i)
                {
                    item = m_rankItemPanel.GetChild(i).GetComponent<RallyRankItemComponent>();
                }
                else
                {
                    item = Instantiate(baseItem);
                    item.transform.SetParent(m_rankItemPanel);
                }
                item.gameObject.SetActive(true);
                
                item.SetItemInfo(p_rank.rankList[i], false);

                m_rankImages.Add(item.m_imgAvatar);
                m_imageUrls.Add(p_rank.rankList[i].avatar);
            }
            // Hides rows left over from a previous, longer list.
            for (; i < m_rankItemPanel.childCount; i++)
            {
                Transform child = m_rankItemPanel.GetChild(i);
                child.gameObject.SetActive(false);
            }
        }
        else
        {
            m_rankItemPanel.gameObject.SetActive(false);
            noRankTip.gameObject.SetActive(true);
            m_goMailButton.gameObject.SetActive(false);
        }


        // Selects two rows above the player so the player's row is not at the very top; e.g.
        // myRank 10 gives index 9, then 7, clamped to the list range.
        selectIndex = Mathf.Clamp(selectIndex - 2, 0, totalRankCount - 1);
        StartCoroutine(SetScollRectPos(selectIndex, totalRankCount));
        // Waits one frame before starting the avatar loads.
        yield return null;
        if (m_rankImages.Count > 0)
        {

            List<RawImage> imageList = new List<RawImage>();
            List<string> urlList = new List<string>();
            int i = 1;
            imageList.Add(m_rankImages[selectIndex]);
            urlList.Add(m_imageUrls[selectIndex]);

            // Builds the load order outward from the selected row, alternating below and above;
            // e.g. selectIndex 7 of 30 gives 7, 8, 6, 9, 5, and so on, and once one side runs out
            // only the other side adds rows.
            while (imageList.Count < m_rankImages.Count)
            {
                if (selectIndex + i < m_rankImages.Count)
                {
                    imageList.Add(m_rankImages[selectIndex + i]);
                    urlList.Add(m_imageUrls[selectIndex + i]);
                }
                if (selectIndex - i >= 0)
                {
                    imageList.Add(m_rankImages[selectIndex - i]);
                    urlList.Add(m_imageUrls[selectIndex - i]);
                }

                i++;
            }

            // The avatars are passed in that reordered sequence, so the rows around the selection
            // come first.
            SpriteHelper.SetAvatars(imageList, urlList, this, null);
        }
    }

    IEnumerator InitAward()
    {
        RallyAwardItemComponent baseItem = m_awardItemPanel.GetChild(0).GetComponent<RallyAwardItemComponent>();

        // When there is no award config the award panel is left as it is.
        List<RallyAwardConfig> awards = RaceManager.instance.GetRankAwardConfigs();
        if (awards != null)
        {
            int i = 0;
            for (; i < awards.Count; i++)
            {
                RallyAwardItemComponent item;
                if (m_awardItemPanel.childCount > i)
                {
                    item = m_awardItemPanel.GetChild(i).GetComponent<RallyAwardItemComponent>();
                }
                else
                {
                    item = Instantiate(baseItem);
                    item.transform.SetParent(m_awardItemPanel);
                }

                item.gameObject.SetActive(true);
                // Each award row receives its 0-based position along with its config.
                item.SetItemInfo(i, awards[i]);

            }
            for (; i < m_awardItemPanel.childCount; i++)
            {
                Transform child = m_awardItemPanel.GetChild(i);
                child.gameObject.SetActive(false);
            }
        }

        yield return 2;
    }

    void OnRankToggle(bool value)
    {
        // Only the toggle being turned on is handled; the Checkmark and Background children of
        // both toggles are swapped by hand to mark the active tab.
        if (value)
        {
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
            m_awardToggle.transform.Find("Checkmark").gameObject.SetActive(value);
            m_awardToggle.transform.Find("Background").gameObject.SetActive(!value);

            m_rankToggle.transform.Find("Checkmark").gameObject.SetActive(!value);
            m_rankToggle.transform.Find("Background").gameObject.SetActive(value);

            // Opening the award tab also scrolls the award list back to the top one frame later.
            StartCoroutine(SetScorllViewPos());
        }
    }

    void OnBackButtonClicked(GameObject go)
    {
        RRMap.Instance.WorldMap.BackToRace(m_race);
        DoctorAudio.Play("sfx_ui_backmenu", false);
    }

    void GoMailButtonClicked(GameObject go)
    {
        // On a successful mail list fetch it opens the mail panel with RefreshInfo; on failure it
        // shows the "need_net" modal.
        MailManager.Instance.SendGetMailList(isSuccess =>
        {
            if (isSuccess)
            {
                HUIManager.Instance.ShowMailPanel(RefreshInfo);
            }
            else
            {
                ModalManager.AddModal(TextLocalization.Localize("tips"),
               TextLocalization.Localize("need_net"),
               null, 1, null);
            }
        });
        DoctorAudio.Play("sfx_ui_entermenu", false);
    }

    void RefreshInfo()
    {
        // The rank request needs the numeric race ID, looked up from the race's item ID.
        int raceId = RaceManager.instance.GetIDByName(m_race.ItemId);
        RaceManager.instance.SendGetPVERank(raceId, HDelegateReference.Build<RankInfo, bool>(ResetRankInfo));
    }

    private void ResetRankInfo(RankInfo p_rank, bool success)
    {
        // A failed refresh keeps the current list on screen.
        if (success)
        {
            StartCoroutine(InitRankInfo(p_rank));
        }
    }

    private IEnumerator SetScollRectPos(int locationIndex, int totalCount)
    {
        // Waits one frame, as any plain yielded value does, before reading the row layout.
        yield return 10;
        // The first row scrolls to the top and the last row to the bottom; any other row gets a
        // computed content offset.
        if (locationIndex == 0)
        {
            m_rankScroll.verticalNormalizedPosition = 1;
        }
        else if (locationIndex >= totalCount - 1)
        {
            m_rankScroll.verticalNormalizedPosition = 0;
        }
        else
        {
            // Despite the names, both values are heights: the viewport height and one row's
            // preferred height.
            float maskWidth = m_rankScroll.viewport.sizeDelta.y;
            float childWidth = m_rankScroll.content.GetChild(0).GetComponent<LayoutElement>().preferredHeight;
            SetScorllLocation(m_rankScroll.content, maskWidth, childWidth, locationIndex, totalCount);
        }
    }

    private void SetScorllLocation(RectTransform contentRT, float maskWidth, float childWidth, int locationIndex, int totalCount)
    {
        VerticalLayoutGroup layList = contentRT.GetComponent<VerticalLayoutGroup>();
        // Total content height; e.g. 20 rows of 80 with spacing 10 and no padding give 1600 + 190
        // = 1790, so movSetp is 895.
        float listWidth = childWidth * totalCount + (totalCount - 1) * layList.spacing + layList.padding.top + layList.padding.bottom;
        float movSetp = System.Math.Max(listWidth, 0f) / 2;
        // An empty list leaves nothing to scroll, so the content's y is reset to 0.
        if (movSetp == 0)
        {
            contentRT.localPosition = new Vector3(contentRT.localPosition.x, 0, contentRT.localPosition.z);
            return;
        }

        int index = totalCount / 2;
        // Offset of the target row from the middle row; continuing the example, row 7 with middle
        // index 10 gives (7 - 10) * 90 = -270, inside ±895.
        float setp = (locationIndex - index) * (childWidth + layList.spacing);
        float limitX = Mathf.Clamp(setp, movSetp * -1, movSetp);
        contentRT.localPosition = new Vector3(contentRT.localPosition.x, limitX, contentRT.localPosition.z);
    }

    private void OnShareClick(GameObject go)
    {
        ShareArenaWeekView shareView = HUIManager.Instance.ShowPanel<ShareArenaWeekView>("ShareArenaWeekPanel", true);
        // Shares the title and m_rankIndex, which is 0 if the player has never been ranked in this
        // view.
        shareView.Init(m_title.text, m_rankIndex);
        DoctorAudio.Play("sfx_ui_backmenu", false);
    }
}
