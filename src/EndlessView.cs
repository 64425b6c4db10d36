/*
 * Runs the endless-mode panel on the map. On Start it asks for the player's server rank; if the
 * local best score beats the server's integral it uploads that score first, then fetches the rank
 * list around the player. Rows are built and paged by dragging, four ranks at a time, like the
 * endless result screen. Start defers 0.05 s, then sets endless race data, opens car selection,
 * hides the map objects and destroys this panel. Close plays the intro animation backward and
 * destroys the panel once it ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EndlessView : MonoBehaviour
{
    private const string MODAL_ANIM = "panel_in_endless_main";

    [SerializeField] private Animation m_animation;
    [SerializeField] private GameObject m_rankItemPrefab;
    [SerializeField] private Text m_txtRankFail;
    [SerializeField] private GameObject m_startBtn;
    [SerializeField] private GameObject m_closeBtn;
    [SerializeField] private GameObject m_backMask;
    [SerializeField] private GameObject m_dragArea;

    private EndlessRankData m_myRankInfo;
    /// <summary>
    /// Set when a page request is sent and cleared by DropHandler, so one drag sends at most one
    /// request.
    /// </summary>
    private bool m_dragingFlag;
    /// <summary>
    /// Rows from index 3 onward, the only rows paging refills.
    /// </summary>
    private List<EndlessRankItemComponent> m_itemList = new List<EndlessRankItemComponent>();
    private List<EndlessRankData> m_rankList = new List<EndlessRankData>();

    void Start()
    {
        UIEventListener.Get(m_startBtn).onClick = StartHandler;
        UIEventListener.Get(m_backMask).onClick = BackMaskClickHandler;
        UIEventListener.Get(m_closeBtn).onClick = CloseHandler;
        UIEventListener.Get(m_dragArea).AddEventID(UnityEngine.EventSystems.EventTriggerType.Drag);
        UIEventListener.Get(m_dragArea).AddEventID(UnityEngine.EventSystems.EventTriggerType.EndDrag);
        UIEventListener.Get(m_dragArea).onDrag = DragHandler;
        UIEventListener.Get(m_dragArea).onDragOver = DropHandler;

        // Starts the rank chain GetMyRankSucceedHandler, ReqRankList, InitRankList; any failing
        // step shows m_txtRankFail.
        EndlessManager.instance.SendGetMyRank(GetMyRankSucceedHandler, RankFailHandler);
        TutorialManager.Instance.TryShowTutorial(HTutorialType.Endless_Next);
    }

    private void GetMyRankSucceedHandler(EndlessRankInfo rankInfo)
    {
        // Only a local best higher than the server's integral is uploaded, and the upload's
        // success callback carries the updated rank on to ReqRankList.
        if (UserProfilePersistence.Instance.UserProfile.EndlessBestScore > rankInfo.integral)
        {
            EndlessManager.instance.SendSetData(UserProfilePersistence.Instance.UserProfile.EndlessBestScore, ReqRankList, RankFailHandler);
        }
        else
        {
            ReqRankList(rankInfo);
        }
    }

    private void ReqRankList(EndlessRankInfo myRank)
    {
        EndlessManager.instance.GetRankListByMyRank(myRank, InitRankList, RankFailHandler);
    }

    private void InitRankList(List<EndlessRankData> rankList)
    {
        // Destroyed-view guard, needed because the server reply can arrive after the panel has
        // closed or been destroyed.
        if (this == null || rankList == null)
        {
            return;
        }

        for (int i = 0; i < rankList.Count; ++i)
        {
            if (rankList[i].userId == HAccountManager.Instance.UserId)
            {
                m_myRankInfo = rankList[i];
            }

            // The first three entries get rows but are not tracked, so paging leaves them as
            // built.
            if (i >= 3)
            {
                m_rankList.Add(rankList[i]);
            }

            GameObject go = Instantiate(m_rankItemPrefab) as GameObject;
            go.SetActive(true);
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

    private void StartHandler(GameObject go)
    {
        // Defers the switch by 0.05 s through Invoke, which looks the method up by its name
        // string, so renaming DelayShowGrarge silently breaks the start button.
        Invoke("DelayShowGrarge", 0.05f);
    }

    private void DelayShowGrarge()
    {
        StaticData.RaceType = RaceType.Endless;
        StaticData.Race = GameItemContainer.Instance.GetGameItem<com.branevia.retroracers.model.item.game.race.Race>("endless_01");

        // 显示车辆选择
        Transform carSelect = RRMap.Instance.WorldMap.transform.Find("select_car");
        if (carSelect != null)
        {
            CarSelectionView carView = carSelect.GetComponent<CarSelectionView>();
            if (carView != null)
            {
                carView.gameObject.SetActive(true);
                // Car selection is made visible and filled before its "select_car_in" animation
                // plays forward.
                carView.SetupCars(string.Empty);
                UIAnimationComponent uiAnimationComponent = carView.GetComponent<UIAnimationComponent>();
                uiAnimationComponent.PlayForward1x("select_car_in");
            }
        }
        RRMap.Instance.WorldMap.SetMapMainObjectsActive(false);

        // 自己销毁
        Destroy(gameObject);
    }

    private void BackMaskClickHandler(GameObject go)
    {
        // A click on the backdrop is forwarded as a click on the close button's EventTrigger, so
        // it runs the same close path and guard.
        m_closeBtn.GetComponent<UnityEngine.EventSystems.EventTrigger>().OnPointerClick(null);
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

        if (delta.y == 0.0f)
        {
            return;
        }

        int begin = 0;
        int end = 0;
        int lastRank = m_rankList[m_rankList.Count - 1].rank;
        if (delta.y > 0.0f)
        {
            // Forward paging requests the four ranks after the last shown one (last 10 gives
            // 11–14). It is blocked when the last rank is 0 or at least 10000, or when fewer than
            // 4 entries are shown.
            if (lastRank == 0 || lastRank >= 10000 || m_rankList.Count < 4)
            {
                return;
            }

            begin = lastRank + 1;
            end = begin + 3;
        }
        else
        {
            // Backward paging ends one before the first shown rank, but never below 7. First rank
            // 12 gives 8–11, and first rank 6 gives 4–7.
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
                                                   if (rankArr == null || rankArr.Length == 0)
                                                   {
                                                       return;
                                                   }

                                                   m_rankList.Clear();
                                                   m_rankList.AddRange(rankArr);
                                                   // The player's own entry is appended when its rank
                                                   // is 0 and the fetched page reaches rank 10000 or
                                                   // higher.
                                                   if (m_myRankInfo != null && m_myRankInfo.rank == 0 && m_rankList[m_rankList.Count - 1].rank >= 10000)
                                                   {
                                                       m_rankList.Add(m_myRankInfo);
                                                   }
                                                   // Rows beyond the page length are hidden, and page
                                                   // entries beyond the row count go unshown.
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
        m_dragingFlag = false;
    }

    private void CloseHandler(GameObject go)
    {
        // Ignores close while any clip is still playing, including the intro, so the reverse play
        // cannot start mid-animation.
        if (m_animation.isPlaying)
        {
            return;
        }

        HideModal();
    }

    private void HideModal()
    {
        // Plays the intro clip backward from its end to close the panel, and HideModalCR destroys
        // the panel once the clip stops.
        m_animation[MODAL_ANIM].normalizedTime = 1f;
        m_animation[MODAL_ANIM].speed = -1f;
        m_animation.Play(MODAL_ANIM);
        StartCoroutine(HideModalCR());
    }

    private IEnumerator HideModalCR()
    {
        while (m_animation.IsPlaying(MODAL_ANIM))
        {
            yield return null;
        }
        Destroy(gameObject);
    }
}
