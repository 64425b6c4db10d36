/*
 * Fills a weekly rally ranking panel with two tabs: a ranked player list and a list of weekly
 * award rows, each built by reusing child rows under its panel. Init sets the title, starts one
 * coroutine per list and forces the rank tab on. InitRankInfo fills one row per frame, then
 * schedules a scroll that brings the player's own row into view and loads avatars outward from
 * that row. The mail button fetches the mail list and opens the mail panel. That panel's close
 * callback requests the rank again and reruns InitRankInfo with the new data.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class RallyWeekRankView : MonoBehaviour 
{
    [SerializeField]
    private ScrollRect m_weekScroll = null;
    [SerializeField]
    private ScrollRect m_awardScroll = null;
    [SerializeField]
    private Transform m_weekItemPanel = null;
    [SerializeField]
    private Transform m_awardItemPanel = null;
    [SerializeField]
    private Toggle m_rankToggle = null;
    [SerializeField]
    private Toggle m_awardToggle = null;
    [SerializeField]
    private RallyRankItemComponent m_outRank = null;
    [SerializeField]
    private GameObject m_noScoreTip = null;
    [SerializeField]
    private Text m_title = null;
    [SerializeField]
    private GameObject m_bottomMask = null;
    [SerializeField]
    private GameObject m_goMailButton = null;
    private int m_rallyId = 0;
    /// <summary>
    /// Kept parallel to m_imageUrls: entry i holds the avatar image of the row shown for
    /// rankList[i], and both lists are cleared at the start of each InitRankInfo run.
    /// </summary>
    private List<RawImage> m_rankImages = new List<RawImage>();
    private List<string> m_imageUrls = new List<string>();
    void Start()
    {
        m_rankToggle.onValueChanged.AddListener(OnRankToggle);
        m_awardToggle.onValueChanged.AddListener(OnAwardToggle);
        UIEventListener.Get(m_goMailButton).onClick = GoMailButtonClicked;
    }

    void OnEnable()
    { 
    }

    /// <summary>
    /// Yielding a plain number resumes on the next frame, so the award list is scrolled to its top
    /// after the tab switch has had a frame to take effect.
    /// </summary>
    private IEnumerator SetScorllViewPos()
    {
        yield return 2;
        m_awardScroll.verticalNormalizedPosition = 1;
    }

    public void Init(RankInfo p_rank, int p_rallyId)
    {
        var rallyConfig = RallyManager.Instance.GetConfig(p_rallyId);
        m_title.text = rallyConfig.RallyName;
        m_rallyId = p_rallyId;

        // Both lists fill in coroutines, so Init returns before the rows exist.
        StartCoroutine(InitRankInfo(p_rank));
        StartCoroutine(InitAward(p_rallyId));
        
        // Turning the toggle off and then on raises a change to true even when it was already on,
        // so OnRankToggle runs and the tab visuals match the rank tab.
        m_rankToggle.isOn = false;
        m_rankToggle.isOn = true;
    }

    private IEnumerator InitRankInfo(RankInfo p_rank)
    {
        // The first child row is the template that is cloned when more rows are needed than exist,
        // so the panel must keep at least one RallyRankItemComponent child.
        var baseItem = m_weekItemPanel.GetChild(0).GetComponent<RallyRankItemComponent>();
        var noRankTip = m_weekItemPanel.parent.Find("Text");

        m_noScoreTip.gameObject.SetActive(false);

        RectTransform viewMaskRect = 
            m_weekItemPanel.parent.GetComponent<RectTransform>();
        // Resets the viewport to its full height of 485; the not-ranked branch below shrinks it to
        // 395 to make room for the separate own-row display.
        viewMaskRect.sizeDelta = new Vector2(viewMaskRect.sizeDelta.x, 485.0f);

        m_outRank.gameObject.SetActive(false);
        m_rankImages.Clear();
        m_imageUrls.Clear();

        int selectIndex = 0;
        int totalRankCount = 0;
        if (p_rank != null)
        {
            m_weekItemPanel.gameObject.SetActive(true);
            m_bottomMask.SetActive(true);

            // A myRank of 0 means the player is not in the list, so their own row is built from
            // account data and shown outside the list in m_outRank.
            if (p_rank.myRank == 0)
            {
                RankItem noScoreItem = new RankItem();
                noScoreItem.userId = HAccountManager.Instance.UserId;
                noScoreItem.nickname = HAccountManager.Instance.Nickname;
                noScoreItem.avatar = HAccountManager.Instance.Avatar;
                noScoreItem.rank = 0;
                noScoreItem.totalTime = p_rank.myTotalTime;

                m_outRank.gameObject.SetActive(true);
                m_outRank.SetItemInfo(noScoreItem, true);

                // The no-score tip appears only when the player has no recorded time, that is, a
                // totalTime of zero or less.
                m_noScoreTip.gameObject.SetActive(noScoreItem.totalTime <= 0);

                // With the own row shown outside the list, the viewport shrinks and the bottom
                // mask is hidden; the list itself is then scrolled to its last row.
                viewMaskRect.sizeDelta = new Vector2(viewMaskRect.sizeDelta.x, 395.0f);
                m_bottomMask.SetActive(false);

                // This runs before the null check below, so a null rankList counts as empty here.
                selectIndex = (p_rank.rankList != null ? p_rank.rankList.Count : 0) - 1;
            }
            else
            {
                // Ranks are 1-based, so rank 3 selects row index 2.
                selectIndex = p_rank.myRank - 1;
            }

            if (p_rank.rankList == null)
            {
                // Replacing a null list with an empty one lets the loop and Count below run
                // without a null check; this changes the caller's RankInfo object.
                p_rank.rankList = new List<RankItem>();
            }
            noRankTip.gameObject.SetActive(false);

            int i = 0;
            totalRankCount = p_rank.rankList.Count;
            // Rows are reused by position and extra ones are cloned from the template; the yield
            // spreads the work so that one row is set up per frame.
            for (; i < p_rank.rankList.Count; ++i)
            {
                RallyRankItemComponent itemCom;
                if (m_weekItemPanel.childCount > i)
                {
                    itemCom = m_weekItemPanel.GetChild(i).GetComponent<RallyRankItemComponent>();
                }
                else
                {
                    itemCom = Instantiate(baseItem);
                    TransformUtils.SetParent(itemCom.transform, m_weekItemPanel);
                }

                itemCom.gameObject.SetActive(true);
                itemCom.SetItemInfo(p_rank.rankList[i]);

                m_rankImages.Add(itemCom.m_imgAvatar);
                m_imageUrls.Add(p_rank.rankList[i].avatar);

                yield return null;
            }

            // Here i equals the list length, so this hides every leftover row from an earlier,
            // longer ranking.
            for (; i < m_weekItemPanel.childCount; ++i)
            {
                Transform child = m_weekItemPanel.GetChild(i);
                child.gameObject.SetActive(false);
            }

            m_goMailButton.gameObject.SetActive(p_rank.ifMail > 0);
        }
        else 
        {
            m_weekItemPanel.gameObject.SetActive(false);
            noRankTip.gameObject.SetActive(true);
            m_goMailButton.gameObject.SetActive(false);
        }

        // Keeps the index inside the rows that were built: with 10 rows and myRank 12, selectIndex
        // 11 becomes 9.
        selectIndex = Mathf.Clamp(selectIndex, 0, totalRankCount - 1);
        // The scroll is set in a later coroutine, after the layout has had a frame to size the new
        // rows.
        StartCoroutine(SetScollRectPos(selectIndex, totalRankCount));

        // Avatars are requested in order of distance from the selected row, so the rows in view
        // load first: with 5 rows and selectIndex 2 the order is 2, 3, 1, 4, 0.
        if (m_rankImages.Count > 0)
        {   
            List<RawImage> imgToLoad = new List<RawImage>();
            List<string> imgUrlToLoad = new List<string>();

            int offse = 1;

            imgToLoad.Add(m_rankImages[selectIndex]);
            imgUrlToLoad.Add(m_imageUrls[selectIndex]);
            // Each pass adds the row below and then the row above at the current distance,
            // skipping any side that runs past an end, until every row is queued.
            while (imgToLoad.Count < m_rankImages.Count)
            {
                if ((selectIndex + offse) < m_rankImages.Count)
                {
                    imgToLoad.Add(m_rankImages[selectIndex + offse]);
                    imgUrlToLoad.Add(m_imageUrls[selectIndex + offse]);
                }
                if ((selectIndex - offse) >= 0)
                {
                    imgToLoad.Add(m_rankImages[selectIndex - offse]);
                    imgUrlToLoad.Add(m_imageUrls[selectIndex - offse]);
                }

                offse++;
            }

            SpriteHelper.SetAvatars(imgToLoad, imgUrlToLoad, this, null);
        }
    }

    private IEnumerator InitAward(int p_rallyId)
    {
        // As with the rank list, child 0 of the award panel is the template for extra rows, and
        // surplus rows are hidden after the loop; this list fills within a single frame.
        var baseItem = m_awardItemPanel.GetChild(0).GetComponent<RallyAwardItemComponent>();
        List<RallyAwardConfig> awards = 
            RallyManager.Instance.GetWeekAwardConfigs(p_rallyId);
        
        if (awards != null)
        {
            int i = 0;
            for (; i < awards.Count; ++i)
            {
                RallyAwardItemComponent itemCom;
                if (m_awardItemPanel.childCount > i)
                {
                    itemCom = m_awardItemPanel.GetChild(i).GetComponent<RallyAwardItemComponent>();
                }
                else
                {
                    itemCom = Instantiate(baseItem);
                    TransformUtils.SetParent(itemCom.transform, m_awardItemPanel);
                }

                itemCom.gameObject.SetActive(true);
                itemCom.SetItemInfo(i, awards[i]);
            }
         
            for (; i < m_awardItemPanel.childCount; ++i)
            {
                Transform child = m_awardItemPanel.GetChild(i);
                child.gameObject.SetActive(false);
            }
        }

        yield return 2;
    }

    /// <summary>
    /// Only a toggle turning on updates the visuals: the chosen tab shows its Checkmark and hides
    /// its Background, the other tab does the reverse, and both children are found by name.
    /// </summary>
    private void OnRankToggle(bool value)
    {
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

            StartCoroutine(SetScorllViewPos());
        }
    }

    private void GoMailButtonClicked(GameObject go)
    {
        // The mail panel opens only after the mail list request succeeds; otherwise a localized
        // network tip is shown.
        MailManager.Instance.SendGetMailList((bool isSuccess) =>
        {
            if (isSuccess)
            {
                HUIManager.Instance.ShowMailPanel(RefreshInfo);
            }
            else
            {
                ModalManager.AddModal(TextLocalization.Localize("tips"), TextLocalization.Localize("need_net"));
            }
        });
    }

    private void RefreshInfo()
    {
        // Requests the rank again for the same rally; only the rank list is rebuilt, and the award
        // list is left as it is.
        RallyManager.Instance.SendGetRallyRank(this.m_rallyId, ResetRankInfo);
    }

    private void ResetRankInfo(RankInfo p_rank)
    {
        StartCoroutine(InitRankInfo(p_rank));
    }

    /// <summary>
    /// Waits one frame, then places the list: index 0 at the top, the last index at the bottom, and
    /// any other row by moving the content directly.
    /// </summary>
    private IEnumerator SetScollRectPos(int locationIndex, int totalCount)
    {
        yield return 10;

        if (locationIndex == 0)
        {
            m_weekScroll.verticalNormalizedPosition = 1;
        }
        else if (locationIndex >= totalCount - 1)
        {
            m_weekScroll.verticalNormalizedPosition = 0;
        }
        else 
        {
            // Although named widths, these are heights: the viewport height and the preferred
            // height of the first row, which is used as the height of every row.
            float maskWidth = m_weekScroll.viewport.sizeDelta.y;
            float childWidth = m_weekScroll.content.GetChild(0).GetComponent<LayoutElement>().preferredHeight;
            SetScorllLocation(m_weekScroll.content, maskWidth, childWidth, locationIndex, totalCount);
        }
    }

    /// <summary>
    /// Computes the content's y position that brings the target row toward the middle of the
    /// viewport, limited so the content does not move past either end.
    /// </summary>
    private void SetScorllLocation(RectTransform contentRT, float maskWidth, float childWidth, int locationIndex, int totalCount)
    {
        var vlg = contentRT.GetComponent<VerticalLayoutGroup>();
        // Example: 5 rows of 100 with spacing 10 and no padding give 5*100 + 4*10 = 540; with a
        // 300 viewport, maxOffset is (540 - 300) / 2 = 120.
        float totalWidth = childWidth * totalCount + (totalCount - 1) * vlg.spacing + vlg.padding.top + vlg.padding.bottom;
        float maxOffset = (float)Math.Max(totalWidth - maskWidth, 0) / 2;

        // When all rows fit in the viewport there is nothing to scroll, so the content is reset to
        // y 0.
        if (maxOffset == 0)
        {
            contentRT.localPosition = new Vector3(contentRT.localPosition.x, 0, contentRT.localPosition.z);
            return;
        }

        int midIndex = totalCount / 2;
        // Each row between the target and the middle row moves the content by one row plus
        // spacing: with 5 rows, midIndex 2 and locationIndex 1 give 110, which is inside the 120
        // limit.
        float offset = (midIndex - locationIndex) * (childWidth + vlg.spacing);

        //如果总数是偶数的时候显示中间两个的居中
        if (totalCount % 2 == 0)
        {
            // Example: 4 rows of 100 with spacing 10 in a 300 viewport give maxOffset 65;
            // locationIndex 1 gives 110 - 55 = 55, which stays within the limit.
            offset = (midIndex - locationIndex) * (childWidth + vlg.spacing) - (childWidth + vlg.spacing) / 2;
        }

        float resultOffset = Mathf.Clamp(offset, maxOffset * (-1), maxOffset);

        contentRT.localPosition = new Vector3(contentRT.localPosition.x, resultOffset, contentRT.localPosition.z);
    }
}
