/*
 * Builds a paged news panel from the news array held by ActivityManager and plays it in and out as
 * a modal. Start wires the input events and clones one slot and one clip for each news item. It
 * then plays the open animation, sets the arrows and keeps only the current page's clip mask
 * active. UIMoveHelper owns the page index and drag handling, and its drag-begin and drag-finish
 * events call back here to refresh the mask, the detail button and text, and the arrows. Closing
 * unhooks the input first, reverses the open animation, then runs OnClosePanel and destroys the
 * panel object.
 */
using Branevia.DoctorAudio;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NewsView : MonoBehaviour
{
    private const string MODAL_ANIM = "panel_in_2";
    [SerializeField]
    private Animation m_animation; 
    [SerializeField]
    private GameObject m_button_close;
    [SerializeField]
    private GameObject m_button_detail;
    [SerializeField]
    private Text m_text_detail;
    [SerializeField]
    private GameObject m_slot;
    /// <summary>
    /// One slot component per news item, in the same order as the news array, so the helper's
    /// current page indexes it directly.
    /// </summary>
    List<NewsSlotComponent> m_lstNews = new List<NewsSlotComponent>();
    [SerializeField]
    private UIMoveHelper m_uimoveHelper;
    [SerializeField]
    private GameObject m_leftArrow;
    [SerializeField]
    private GameObject m_rightArrow;
    [SerializeField]
    private GameObject m_clip;
    [SerializeField]
    private GameObject m_viewport;
    /// <summary>
    /// First child of each cloned clip, indexed like m_lstNews; SetClipMask keeps only the entry
    /// for the current page active.
    /// </summary>
    List<GameObject> m_list_clip_mask = new List<GameObject>();
    [SerializeField]
    private Text m_text_topTitle;
    /// <summary>
    /// Invoked by the hide coroutine once the reverse animation stops, just before the object is
    /// destroyed.
    /// </summary>
    public Action OnClosePanel;
    private void Start()
    {
        AddTrigger();
        // SetData must run before CheckPage and the indexing below, because it fills m_lstNews and
        // sets the helper's page to 0 and its TotalPage.
        SetData();
        ShowModal();
        CheckPage();
        SetClipMask();
        m_lstNews[(int)m_uimoveHelper.CurrentPage].OnSlotShow(m_button_detail, m_text_detail);
        
    }

    public void SetTopTitle(string title)
    {
        // A null or empty title falls back to the localized default heading.
        if (string.IsNullOrEmpty(title))
        {
            m_text_topTitle.text = TextLocalization.Localize("fresh_news");
        }
        else
        {
            m_text_topTitle.text = title;
        }
    }
    private void SetData()
    {
        // The templates are activated so their clones start active, then hidden again at the end,
        // so only the clones stay visible.
        m_slot.SetActive(true);
        m_clip.SetActive(true);
        GetNews_Down[] newsTemp = ActivityManager.instance.AryNews;
        m_list_clip_mask.Clear();
        m_lstNews.Clear();
        for (int i = 0; i < newsTemp.Length; i++)
        {
            GameObject newSlot = UnityEngine.Object.Instantiate(m_slot);
            newSlot.name = string.Format("slot{0}", i);
            // Clones share the template's parent and get their local transform reset, so each
            // starts at the parent's origin with unit scale.
            newSlot.transform.SetParent(m_slot.transform.parent);
            newSlot.transform.localScale = Vector3.one;
            newSlot.transform.localRotation = Quaternion.identity;
            newSlot.transform.localPosition = Vector3.zero;
            NewsSlotComponent slot = newSlot.GetComponent<NewsSlotComponent>();
            slot.SetData(newsTemp[i], m_uimoveHelper);
            slot.SetIndex(i);
            m_lstNews.Add(slot);
          

            GameObject newClip = UnityEngine.Object.Instantiate(m_clip);
            newClip.name = string.Format("clip{0}", i);
            newClip.transform.SetParent(m_clip.transform.parent);
            newClip.transform.localScale = Vector3.one;
            newClip.transform.localRotation = Quaternion.identity;
            newClip.transform.localPosition = Vector3.zero;
            m_list_clip_mask.Add(newClip.transform.GetChild(0).gameObject);
        }
        m_slot.SetActive(false);
        m_clip.SetActive(false);
        m_uimoveHelper.CurrentPage = 0;
        // TotalPage holds the last page index, not the count: 4 news items give TotalPage 3 and
        // pages 0 to 3.
        m_uimoveHelper.TotalPage = (uint)(newsTemp.Length - 1);  
    }

    private void ClearTriggers()
    {
        // Mirrors AddTrigger so no close, drag or arrow input reaches the panel while it animates
        // out.
        UIEventListener.Get(m_button_close).onClick -= OnCloseButtonClick;
        m_uimoveHelper.OnDragBegin -= OnDragBegin;
        m_uimoveHelper.OnDragFinish -= CheckPage;
        UIEventListener.Get(m_leftArrow).onClick -= m_uimoveHelper.DragRight;
        UIEventListener.Get(m_rightArrow).onClick -= m_uimoveHelper.DragLeft;
        UIEventListener.Get(m_viewport).onDrag -= m_uimoveHelper.OnDrag;
    }

    private void AddTrigger()
    {
        UIEventListener.Get(m_button_close).onClick += OnCloseButtonClick;
        m_uimoveHelper.OnDragBegin += OnDragBegin;
        m_uimoveHelper.OnDragFinish += CheckPage;
        UIEventListener.Get(m_leftArrow).onClick += m_uimoveHelper.DragRight;
        UIEventListener.Get(m_rightArrow).onClick += m_uimoveHelper.DragLeft;
        UIEventListener.Get(m_viewport).AddEventID(UnityEngine.EventSystems.EventTriggerType.Drag);
        UIEventListener.Get(m_viewport).onDrag += m_uimoveHelper.OnDrag;
    }

    private void CheckPage()
    {
        m_leftArrow.SetActive(m_uimoveHelper.CurrentPage != 0);
        // With TotalPage 3, page 0 shows only the right arrow, page 3 only the left, and pages 1
        // and 2 show both.
        m_rightArrow.SetActive(m_uimoveHelper.TotalPage > m_uimoveHelper.CurrentPage);
    }
    private void SetClipMask()
    {
        for (int i = 0; i < m_list_clip_mask.Count; i++)
        {
            if (i == m_uimoveHelper.CurrentPage)
            {
                m_list_clip_mask[i].SetActive(true);
            }
            else
            {
                m_list_clip_mask[i].SetActive(false);
            }
        }
    }
    private void OnDragBegin()
    {
        // Arrows stay hidden during a drag; CheckPage restores them when the helper raises
        // OnDragFinish.
        m_leftArrow.SetActive(false);
        m_rightArrow.SetActive(false);
        SetClipMask();
        m_lstNews[(int)m_uimoveHelper.CurrentPage].OnSlotShow(m_button_detail, m_text_detail);
        DoctorAudio.Play("sfx_ui_selectcar", false);
    }

    private void OnCloseButtonClick(GameObject go)
    {
        // The callback is assigned here so that the tutorial and world map steps run only after
        // the reverse animation has finished.
        OnClosePanel = delegate() {
            TutorialManager.Instance.IsNewsFinish = true;
            if (TutorialManager.Instance.IsWorldMapLoadFinish)
            {
                TutorialManager.Instance.CheckWorldMapTutorial();
            }
            RRMap.Instance.WorldMap.ShowBuyCarWord();
        };
        HideModal();
    }

    private void ShowModal()
    {
        // Speed is reset to 1 because HideModal leaves it at -1.
        m_animation[MODAL_ANIM].speed = 1;
        m_animation.Rewind(MODAL_ANIM);
        m_animation.Play(MODAL_ANIM);
        DoctorAudio.Play("sfx_ui_buttonupgrades", false);
    }

    public void HideModal()
    {
        ClearTriggers();
        // Starting from normalized time 1 with speed -1 plays the open animation backwards, from
        // its end to its start.
        m_animation[MODAL_ANIM].normalizedTime = 1;
        m_animation[MODAL_ANIM].speed = -1;
        m_animation.Play(MODAL_ANIM);
        StartCoroutine(HideModalCR());
    }

    private IEnumerator HideModalCR()
    {
        // Polls once per frame until the reverse animation stops, then runs the callback and
        // destroys the panel.
        while (m_animation.IsPlaying(MODAL_ANIM))
        {
            yield return null;
        }
        OnClosePanel.SafeCall();
        DestroyView();
    }

    private void DestroyView()
    {
        UnityEngine.Object.Destroy(gameObject);
    }
}
