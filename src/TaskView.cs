/*
 * Shows the daily task list in a scroll view and rebuilds its rows whenever TaskManager raises
 * OnTaskChanged while the panel is enabled. On enable it subscribes, records the position of the
 * world map's task button icon and plays the panel's opening animation. On back it shrinks the
 * panel into that recorded position, runs the package popup and tutorial checks, and destroys
 * itself. OpenAnim is the reverse motion, growing the panel out of a given point.
 */
using Branevia.DoctorAudio;
using Branevia.HorizonChase.UINavigation;
using Branevia.HorizonChase.UINavigation.Context;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TaskView : MonoBehaviour {

    [SerializeField]
    private ScrollRect m_scrollRect;

    [SerializeField]
    private Transform m_dayTaskPanel;

    [SerializeField]
    private GameObject m_backBtn;

    [SerializeField]
    private Renderer m_bg;

    private const float ANIM_TIME_CLOSE = 0.4f;
    private const float ANIM_TIME_OPEN = 0.6f;

    /// <summary>
    /// The task button icon's world position, captured on each enable and used as the target of the
    /// closing animation.
    /// </summary>
    private Vector3 m_taskBtnPos;

    void Start () {
        UIEventListener.Get(m_backBtn).onClick = OnBackClicked;
    }

    void OnEnable()
    {
        TaskManager.instance.OnTaskChanged += RefreshTask;
        m_taskBtnPos = RRMap.Instance.WorldMap.m_task_button.transform.Find("task_button/image/icon").position;
        UIAnimationComponent anim = GetComponent<UIAnimationComponent>();

        anim.PlayForward1x("select_panel_in");

        Init();
    }

    void OnDisable()
    {
        // Pairs with the subscription in OnEnable, so a hidden or destroyed panel gets no refresh
        // calls.
        TaskManager.instance.OnTaskChanged -= RefreshTask;
    }

    public void Init()
    {
        RefreshTask();
    }

    public void RefreshTask()
    {
        List<TaskInfo> taskList = TaskManager.instance.GetDayTaskList();

        // Child 0 is both the first row and the clone source for rows beyond the existing
        // children; the second loop hides surplus children.
        TaskItemComponent template = m_dayTaskPanel.GetChild(0).GetComponent<TaskItemComponent>();
        int i = 0;
        for (; i < taskList.Count; i++)
        {
            TaskItemComponent taskItem;
            if (m_dayTaskPanel.childCount > i)
            {
                taskItem = m_dayTaskPanel.GetChild(i).GetComponent<TaskItemComponent>();
            }
            else
            {
                taskItem = Instantiate(template);
                TransformUtils.SetParent(taskItem.transform, m_dayTaskPanel);
            }
            taskItem.gameObject.SetActive(true);
            taskItem.Init(taskList[i], this);
            // Each row, reused or new, registers Drag and EndDrag with its listener.
            UIEventListener.Get(taskItem.gameObject).AddEventID(UnityEngine.EventSystems.EventTriggerType.Drag);
            UIEventListener.Get(taskItem.gameObject).AddEventID(UnityEngine.EventSystems.EventTriggerType.EndDrag);
        }

        for (; i < m_dayTaskPanel.childCount; i++)
        {
            Transform child = m_dayTaskPanel.GetChild(i);
            child.gameObject.SetActive(false);
        }

        // In a vertical ScrollRect, 1 is the top, so every refresh scrolls back to the first task.
        m_scrollRect.verticalNormalizedPosition = 1.0f;
    }

    public void OnBackClicked(GameObject go)
    {
        DoctorAudio.Play("sfx_ui_backmenu");
        StartCoroutine(CloseAnim(m_taskBtnPos));
    }

    public void DestroyPanel()
    {
        // Deactivating first runs OnDisable at once, which drops the task event subscription
        // before the deferred Destroy.
        gameObject.SetActive(false);
        Destroy(gameObject);
    }
    
    private IEnumerator CloseAnim(Vector3 targetPos)
    {
        HUIManager.Instance.ShowLoadingMask(true, false);
        float totalTime = ANIM_TIME_CLOSE;
        float animTime = 0;
        Vector3 orgPos = transform.position;
        // The motion is linear. At 0.2 s of the 0.4 s close, scale is 1 - 2.5 * 0.2 = 0.5 and the
        // panel is halfway to the target.
        Vector3 speed = (targetPos - orgPos) / totalTime;

        while (animTime < totalTime)
        {
            animTime += Time.deltaTime;
            float scale = 1 - (1/totalTime) * animTime;
            transform.localScale = new Vector3(scale, scale, scale);
            transform.position = orgPos + speed * animTime;
            yield return null;
        }
        // Snaps to the exact target, since the last frame's time step rarely lands on 0.4 s.
        transform.position = targetPos;

        yield return null;

        // The mask stays up for the whole close animation and is lowered one frame after it.
        HUIManager.Instance.ShowLoadingMask(false, true);

        ActivityManager.instance.CheckPackagePopup(PackagePopupPlace.Main, () =>
        {
            TutorialManager.Instance.CheckWorldMapTutorial();
        });
        Destroy(gameObject);
    }

    private IEnumerator OpenAnim(Vector3 startPos)
    {
        // Waits one frame before reading the current position as the destination.
        yield return null;
        HUIManager.Instance.ShowLoadingMask(true, true);
        float totalTime = ANIM_TIME_OPEN;
        float animTime = 0;
        Vector3 targetPos = transform.position;
        Vector3 speed = (targetPos - startPos) / totalTime;
        transform.position = startPos;
        transform.localScale = Vector3.zero;
        
        while (animTime < totalTime)
        {
            animTime += Time.deltaTime;
            // Scale grows from 0 to 1 over 0.6 s, reaching 0.5 at 0.3 s; the exact final scale and
            // position are set after the loop.
            float scale = (1 / totalTime) * animTime;
            transform.localScale = new Vector3(scale, scale, scale);
            transform.position = startPos + speed * animTime;
            yield return null;
        }
        transform.localScale = Vector3.one;
        transform.position = targetPos;
        HUIManager.Instance.ShowLoadingMask(false, true);
    }
}
