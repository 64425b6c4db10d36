/*
 * Builds the endless-mode game-over screen. Open fills the distance, coin, bonus coin and
 * experience texts, sends the stored best score to the server and starts PlayBoxOpen. PlayBoxOpen
 * plays the panel intro, then, if boxes were dropped during the run, flies in a reward box, lists
 * its combined awards and opens it. After that it counts the score up, shows the score effect and
 * buttons, and offers a video ad. Meanwhile the score-report callback fetches the rank list.
 * InitRankList builds the rows, and DragHandler later pages the rows from index 3 onward four
 * ranks at a time.
 */
using System.Collections;
using System.Collections.Generic;
using Branevia.DoctorAudio;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The result UI when GameOver endless mode
/// </summary>
public class EndlessResultView : MonoBehaviour
{
    [SerializeField] private Text m_txtScore;
    [SerializeField] private Text m_txtDistance;
    [SerializeField] private Text m_txtCoin;
    [SerializeField] private Text m_txtCoinAdd;      // 金币加成
    [SerializeField] private Text m_txtExp;
    [SerializeField] private GameObject m_rankItemPrefab;
    [SerializeField] private Text m_txtRankFail;
    [SerializeField] private GameObject m_retryBtn;
    [SerializeField] private GameObject m_mapBtn;
    [SerializeField] private GameObject m_resultItemBase;
    [SerializeField] private Transform m_ItemPanel;
    [SerializeField] private Transform m_ScoreEffectTf;
    [SerializeField] private GameObject m_dragArea;

    [SerializeField] private Transform m_giftPos;
    [SerializeField] private GameObject m_giftParent;         // 宝箱奖励父控件
    [SerializeField] private GameObject m_giftAwardEffect;    // 宝箱奖励的特效
    private GameObject m_giftGo;                              // 宝箱对象
    private GameObject m_giftOpenEffect;                      // 宝箱开启的特效

    [SerializeField] private Animation m_panel_anim;
    private const string PANEL_ANIM = "panel_in_endless";
    [SerializeField] private Animation m_button_anim;
    private const string BUTTON_ANIM = "panel_in_button";

    private EndlessRankData m_myRankInfo;
    /// <summary>
    /// Set when a page request is sent and cleared by DropHandler, so one drag gesture sends at
    /// most one request.
    /// </summary>
    private bool m_dragingFlag;
    /// <summary>
    /// Row components for rank entries from index 3 onward; these are the only rows DragHandler
    /// refills, and the first three rows stay as InitRankList built them.
    /// </summary>
    private List<EndlessRankItemComponent> m_itemList = new List<EndlessRankItemComponent>();
    /// <summary>
    /// Data behind m_itemList, in display order; its first and last ranks decide the next page
    /// range in DragHandler.
    /// </summary>
    private List<EndlessRankData> m_rankList = new List<EndlessRankData>();
    private List<AwardInfo> m_boxAwards;        // 合并后的奖励 乌龟+金币=》 乌龟+金币

    private GameObject m_curScoreEffect;
    private bool m_isBestScore;

    void Start()
    {
        // UIEventListener.Get is called on each object here, so the drag area gets Drag and
        // EndDrag event IDs before its drag callbacks are assigned.
        UIEventListener.Get(m_retryBtn).onClick = RetryHandler;
        UIEventListener.Get(m_mapBtn).onClick = ReturnMapHandler;
        UIEventListener.Get(m_dragArea).AddEventID(UnityEngine.EventSystems.EventTriggerType.Drag);
        UIEventListener.Get(m_dragArea).AddEventID(UnityEngine.EventSystems.EventTriggerType.EndDrag);
        UIEventListener.Get(m_dragArea).onDrag = DragHandler;
        UIEventListener.Get(m_dragArea).onDragOver = DropHandler;

        // Gives m_boxAwards a non-null empty list until PlayBoxOpen replaces it with the awards of
        // dropped boxes.
        m_boxAwards = new List<AwardInfo>();
    }

    public void Open(bool isBestScore)
    {
        // Kept so that each score-text update in PlayBoxOpen, both during the count-up and at its
        // end, uses the same title as the initial text.
        m_isBestScore = isBestScore;
        if (isBestScore)
        {
            m_txtScore.text = TextLocalization.Localize("endless_result_best") + "\n0";
            m_curScoreEffect = HUIManager.Instance.LoadEffect("lishizuijia_EF", m_ScoreEffectTf);
        }
        else
        {
            m_txtScore.text = TextLocalization.Localize("endless_result_score_title") + "\n0";
            m_curScoreEffect = HUIManager.Instance.LoadEffect("defen_EF", m_ScoreEffectTf);
        }
        if (m_curScoreEffect != null)
        {
            m_curScoreEffect.SetActive(false);      // 动画播放到最后才打开
        }

        float distance = EndlessProcess.instance.GetMeters();
        m_txtDistance.text = string.Format(TextLocalization.Localize("endless_meters"), ((int)distance).ToString());
        m_txtCoin.text = RRApplication.Instance.Game.CoinDiff.ToString();
        m_txtCoinAdd.text = RRApplication.Instance.Game.CoinAddtionDiff.ToString();
        m_txtExp.text = RRApplication.Instance.Game.ExpDiff.ToString();
        // The best score comes from the local profile, not this run's score; on success the
        // returned rank chains into ReportScoreSucceedHandler and then InitRankList, and any
        // failure shows m_txtRankFail.
        EndlessManager.instance.SendSetData(UserProfilePersistence.Instance.UserProfile.EndlessBestScore,
                                           ReportScoreSucceedHandler,
                                           RankFailHandler);

        // 开始动画过程
        StartCoroutine(PlayBoxOpen());
    }

    private IEnumerator PlayBoxOpen()
    {
        // 显示主面板
        m_panel_anim.Play(PANEL_ANIM);
        // Waits for the full clip length so the box and count-up start only after the panel has
        // finished sliding in.
        yield return new WaitForSeconds(m_panel_anim.GetClip(PANEL_ANIM).length);

        // 显示宝箱逻辑
        if (EndlessProcess.instance.DropedBoxAwards.Count > 0)
        {

            CreateGift();
            // Dropped box awards are merged into one gift first, so the same reward from several
            // boxes appears as one row.
            FreeGiftResource gifts = CommonAwardManager.Instance.CombineFreeGiftResource(EndlessProcess.instance.DropedBoxAwards);

            // 处理奖励的内容
            m_boxAwards = CommonAwardManager.Instance.GetAwardInfos(gifts);

            // 显示奖励的内容
            for (int i = 0; i < m_boxAwards.Count; ++i)
            {
                // Each award row is a copy of the inactive template m_resultItemBase; the copy is
                // activated and its Text1 and Text2 children get the name and amount.
                GameObject go = GameObject.Instantiate(m_resultItemBase, m_ItemPanel) as GameObject;
                go.SetActive(true);
                Text txt = go.transform.Find("Text1").GetComponent<Text>();
                txt.text = m_boxAwards[i].Name;
                Text txt2 = go.transform.Find("Text2").GetComponent<Text>();
                txt2.text = m_boxAwards[i].Num.ToString();
            }

            // 打开宝箱
            m_giftParent.SetActive(true);
            AwardListComponent awardlist = m_giftParent.transform.Find("awardList").GetComponent<AwardListComponent>();
            awardlist.Init(m_boxAwards);
            // The award list and its background are filled now but kept hidden until the box has
            // opened.
            awardlist.gameObject.SetActive(false);
            GameObject awardbg = m_giftParent.transform.Find("awardbg").gameObject;
            awardbg.SetActive(false);

            if (m_giftOpenEffect != null)
            {
                m_giftOpenEffect.gameObject.SetActive(false);
            }

            // 飞入宝箱
            float animTime = 0.6f;
            float flyTime = 0.0f;
            Vector3 targetPos = new Vector3(0.0f, -0.6f, 0.0f);
            Vector3 orgPos = m_giftGo.transform.localPosition;
            // Constant velocity over 0.6 s: starting from the (0, -9, 0) set in CreateGift, speed
            // is (0, 8.4, 0) / 0.6 = (0, 14, 0) units per second.
            Vector3 speed = (targetPos - orgPos) / animTime;
            while (flyTime < animTime)
            {
                flyTime += Time.deltaTime;
                m_giftGo.transform.localPosition = orgPos + flyTime * speed;
                yield return null;
            }
            // The last frame usually overshoots animTime, so the position is snapped exactly onto
            // the target.
            m_giftGo.transform.localPosition = targetPos;

            // 打开宝箱
            Animator giftAnim = m_giftGo.GetComponentInChildren<Animator>();
            if (giftAnim != null)
            {
                // The "open" bool is raised for 0.1 s and then lowered, acting as a one-shot
                // pulse; the 0.6 s wait lets the opening play before the rewards appear.
                giftAnim.SetBool("open", true);
                yield return new WaitForSeconds(0.1f);
                giftAnim.SetBool("open", false);
                yield return new WaitForSeconds(0.6f);
            }

            // 开盒音效
            DoctorAudio.Play("sfx_ui_gift_open");

            // 显示奖励列表
            awardlist.gameObject.SetActive(true);
            awardbg.SetActive(true);

            // 显示奖励光圈
            if (m_giftAwardEffect != null)
            {
                // Turning the effect off and then on re-runs its enable-time behaviour even if it
                // was still active.
                m_giftAwardEffect.SetActive(false);
                m_giftAwardEffect.SetActive(true);
            }

            if (m_giftOpenEffect != null)
            {
                m_giftOpenEffect.gameObject.SetActive(true);
            }

            // Rewards stay on screen for 2 s before the box panel is closed and the score count-up
            // begins.
            yield return new WaitForSeconds(2.0f);

            // 关闭奖励光圈
            if (m_giftAwardEffect != null)
            {
                m_giftAwardEffect.SetActive(false);
            }

            m_giftParent.SetActive(false);
        }

        yield return null;
        // The count-up aims for about 60 frames, but the step never drops below 100. For example,
        // a score of 12000 gives step 200, which is 60 frames. A score of 3000 gives step 50,
        // raised to 100, which is 30 frames. A score of 0 skips the loop.
        int step = (int)(EndlessProcess.instance.Score / 60.0f);
        if (step < 100)
        {
            step = 100;
        }
        for (int i = 0; i < EndlessProcess.instance.Score; i += step)
        {
            if (m_isBestScore)
            {
                m_txtScore.text = TextLocalization.Localize("endless_result_best") + "\n" + i;
            }
            else
            {
                m_txtScore.text = TextLocalization.Localize("endless_result_score_title") + "\n" + i;
            }
            yield return null;
        }

        // The loop stops below the score, so the exact final value is written here.
        if (m_isBestScore)
        {
            m_txtScore.text = TextLocalization.Localize("endless_result_best") + "\n" + EndlessProcess.instance.Score.ToString();
        }
        else
        {
            m_txtScore.text = TextLocalization.Localize("endless_result_score_title") + "\n" + EndlessProcess.instance.Score.ToString();
        }
        if (m_curScoreEffect != null)
        {
            m_curScoreEffect.SetActive(true);
        }

        // 显示按钮
        m_button_anim.Play(BUTTON_ANIM);

        // 看广告检查
        WatchVideo();
    }

    /// <summary>
    /// The last time, check if we can show a video
    /// </summary>
    private void WatchVideo()
    {
        if (AdvertisementManager.instance.CanShowVideo(VideoIdentifier.EndlessGameOver))
        {
            AdvertisementManager.instance.WatchVideo(VideoIdentifier.EndlessGameOver);
        }
    }

    private GameObject CreateGift()
    {
        // The box and its open effect are loaded once and reused, but every call moves the box
        // back below the view at (0, -9, 0).
        if (m_giftGo == null)
        {
            m_giftGo = Resourcer.LoadGameObject("Prefabs/Items/drop_box_coin_ui", m_giftPos);
            m_giftGo.transform.localScale = new Vector3(2.5f, 2.5f, 2.5f);
            m_giftOpenEffect = HUIManager.Instance.LoadEffect("kaibaoxiang_EF", m_giftGo.transform);
            m_giftOpenEffect.transform.localPosition = new Vector3(0.0f, 0.28f, 0.0f);
            m_giftOpenEffect.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            m_giftOpenEffect.gameObject.SetActive(false);
        }

        // 飞入宝箱
        m_giftGo.transform.localPosition = new Vector3(0.0f, -9.0f, 0.0f);

        return m_giftGo;
    }

    private void ReportScoreSucceedHandler(EndlessRankInfo myRank)
    {
        // Uses the rank returned by the score report to ask for the list around the player.
        EndlessManager.instance.GetRankListByMyRank(myRank, InitRankList, RankFailHandler);
    }

    private void InitRankList(List<EndlessRankData> rankList)
    {
        // The callback may arrive after this view is destroyed; Unity's overloaded == treats a
        // destroyed component as null.
        if (this == null || rankList == null)
        {
            return;
        }

        for (int i = 0; i < rankList.Count; ++i)
        {
            // Remembers the player's own entry so DragHandler can append it to a page that reaches
            // rank 10000 or beyond.
            if (rankList[i].userId == HAccountManager.Instance.UserId)
            {
                m_myRankInfo = rankList[i];
            }

            // Entries 0–2 get rows but are never tracked, so paging never changes them.
            if (i >= 3)
            {
                m_rankList.Add(rankList[i]);
            }

            GameObject go = Instantiate(m_rankItemPrefab) as GameObject;
            go.SetActive(true);
            // Rows are parented next to the prefab template, so they land in the same list
            // container.
            TransformUtils.SetParent(go.transform, m_rankItemPrefab.transform.parent);
            EndlessRankItemComponent itemCom = go.GetComponent<EndlessRankItemComponent>();
            itemCom.Init(rankList[i]);
            if (i >= 3)
            {
                m_itemList.Add(itemCom);
            }
        }
    }

    private void RankFailHandler()
    {
        if (this == null)
        {
            return;
        }
        m_txtRankFail.gameObject.SetActive(true);
    }

    private void DragHandler(GameObject go, Vector2 delta)
    {
        if (m_rankList.Count == 0)
        {
            return;
        }

        if (m_dragingFlag)
        {
            return;
        }

        // A purely horizontal drag is ignored, and the sign of delta.y picks the page direction.
        if (delta.y == 0.0f)
        {
            return;
        }

        int begin = 0;
        int end = 0;
        int lastRank = m_rankList[m_rankList.Count - 1].rank;
        if (delta.y > 0.0f)
        {
            // No next page is asked for when the last rank is 0 or at least 10000, or when fewer
            // than 4 entries are shown. Otherwise four ranks follow the last one, so last rank 10
            // requests 11–14.
            if (lastRank == 0 || lastRank >= 10000 || m_rankList.Count < 4)
            {
                return;
            }

            begin = lastRank + 1;
            end = begin + 3;
        }
        else
        {
            // The previous page ends just before the first shown rank, but never below rank 7, so
            // the lowest page is 4–7. For example, first rank 12 requests 8–11, and first rank 6
            // gives end 5, raised to 7, which requests 4–7.
            if (lastRank <= 7)
            {
                return;
            }

            end = m_rankList[0].rank - 1;
            if (end < 7)
            {
                end = 7;
            }

            begin = end - 3;
        }

        m_dragingFlag = true;
        EndlessManager.instance.SendGetRankList(begin, end,
                                               (EndlessRankData[] rankArr) =>
                                               {
                                                   // An empty or null reply leaves the current rows
                                                   // untouched, and m_dragingFlag still stays set until
                                                   // DropHandler runs.
                                                   if (rankArr == null || rankArr.Length == 0)
                                                   {
                                                       return;
                                                   }

                                                   m_rankList.Clear();
                                                   m_rankList.AddRange(rankArr);
                                                   // When the player's own entry has rank 0 and the
                                                   // page reaches rank 10000 or higher, that entry is
                                                   // appended after the page.
                                                   if (m_myRankInfo != null && m_myRankInfo.rank == 0 && m_rankList[m_rankList.Count - 1].rank >= 10000)
                                                   {
                                                       m_rankList.Add(m_myRankInfo);
                                                   }
                                                   // The row count is fixed, so surplus rows are hidden
                                                   // when the page is shorter, and page entries beyond
                                                   // the row count are not shown.
                                                   for (int i = 0; i < m_itemList.Count; ++i)
                                                   {
                                                       if (m_rankList.Count > i)
                                                       {
                                                           m_itemList[i].gameObject.SetActive(true);
                                                           m_itemList[i].Init(m_rankList[i]);
                                                       }
                                                       else
                                                       {
                                                           m_itemList[i].gameObject.SetActive(false);
                                                       }
                                                   }
                                               });
    }

    private void DropHandler(GameObject go)
    {
        // Re-enables paging for the next drag.
        m_dragingFlag = false;
    }

    private void RetryHandler(GameObject go)
    {
        // Restarts the game; the argument's meaning depends on RetryGame.
        RRApplication.Instance.RetryGame(false);
    }

    private void ReturnMapHandler(GameObject go)
    {
        LoadingManager.LoadScene(EProjectScene.Map, 0.0f, false);
    }
}
