/*
 * Pops up a summary of the tasks in TaskManager.FinishTaskIds with their awards and lets the
 * player claim them. Start wires the two buttons and plays the opening animation. Init, called by
 * the owner with a close callback, picks a single-task layout or a list layout and fills it. While
 * the popup is enabled the UI navigation context is switched off, and it is switched back on when
 * the popup is disabled. Claiming sends the finished ids, destroys the popup and empties
 * FinishTaskIds. It leaves the close callback to the request or to a notice modal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Branevia.DoctorAudio;
using Branevia.HorizonChase.UINavigation;
using Branevia.HorizonChase.UINavigation.Context;
using UnityEngine;
using UnityEngine.UI;
public class TaskPopView : MonoBehaviour
{
    private const string MODAL_ANIM = "panel_in_2";

    [SerializeField]
    private GameObject m_btnClose;

    [SerializeField]
    private GameObject m_btnGoTask;

    //1个奖励
    [SerializeField]
    private Transform m_middle1;

    /// <summary>
    /// Close callback from Init; it is invoked only from the claim flow, after the award request
    /// answers or the notice modal closes.
    /// </summary>
    private Action _onClose;

    private Animation m_animation;

    private Vector2 m_IconSize = new Vector2(70, 70);

    //多个奖励
    [SerializeField]
    private Transform m_middleMore;

    void Start ()
	{
        UIEventListener.Get(m_btnClose).onClick = OnCloseClicked;
	    UIEventListener.Get(m_btnGoTask).onClick = OnGoTaskButtonClicked;
	    m_animation = GetComponent<Animation>();

	    ShowModal();
	}

    void OnEnable()
    {
        // The manager instance may be absent, hence the check; OnDisable mirrors it.
        if (UINavContextManager.Instance != null)
        {
            UINavContextManager.Instance.SetActive(false);
        }
    }

    void OnDisable()
    {
        if (UINavContextManager.Instance != null)
        {
            UINavContextManager.Instance.SetActive(true);
        }
    }

    public void Init(Action onClose)
    {
        _onClose = onClose;
        // Exactly one finished task uses m_middle1; zero or several fall through to the list
        // layout.
        if (TaskManager.instance.FinishTaskIds.Count == 1)
        {
            m_middle1.gameObject.SetActive(true);
            m_middleMore.gameObject.SetActive(false);
            int finishId = TaskManager.instance.FinishTaskIds[0];
            TaskInfo taskInfo = TaskManager.instance.GetTaskInfo(finishId);
            TaskConfig taskConfig = TaskManager.instance.GetConfig(finishId);
            List<AwardInfo> awards = CommonAwardManager.Instance.GetAwardInfos(taskInfo.AwardId);
            Transform awardParent = m_middle1.Find("award1");
            Transform award1 = m_middle1.Find("award2");

            // The child found as "award2" takes two or more awards and "award1" exactly one; with
            // no awards both stay hidden.
            if (awards.Count >= 2)
            {
                award1.gameObject.SetActive(true);
                awardParent.gameObject.SetActive(false);
                award1.GetComponent<TaskPopItemComponent>().Init(taskConfig.Name, awards);
            }
            else if(awards.Count == 1)
            {
                award1.gameObject.SetActive(false);
                awardParent.gameObject.SetActive(true);
                awardParent.GetComponent<TaskPopItemComponent>().Init(taskConfig.Name, awards);
            }
            else
            {
                award1.gameObject.SetActive(false);
                awardParent.gameObject.SetActive(false);
            }
        }
        else
        {
            m_middle1.gameObject.SetActive(false);
            m_middleMore.gameObject.SetActive(true);
            Transform list = m_middleMore.Find("ItemList");

            // The first list child is both the first row and the source cloned for any extra rows.
            TaskPopItemComponent temlate = list.GetChild(0).GetComponent<TaskPopItemComponent>();
            int index = 0;
            for (; index < TaskManager.instance.FinishTaskIds.Count; index++)
            {
                TaskPopItemComponent item;

                // Existing children are reused by position; clones are made only when the list has
                // fewer children than finished tasks.
                if (list.childCount > index )
                {
                    item = list.GetChild(index).GetComponent<TaskPopItemComponent>();
                }
                else
                {
                    item = Instantiate(temlate);
                    TransformUtils.SetParent(item.transform, list);
                }
                item.gameObject.SetActive(true);
                int finishId = TaskManager.instance.FinishTaskIds[index];
                TaskConfig taskConfig = TaskManager.instance.GetConfig(finishId);
                TaskInfo taskInfo = TaskManager.instance.GetTaskInfo(finishId);
                List<AwardInfo> awards = CommonAwardManager.Instance.GetAwardInfos(taskInfo.AwardId);
                // A task without awards keeps its row slot but hides it, so row indexes still
                // match FinishTaskIds.
                if (awards.Count == 0)
                {
                    item.gameObject.SetActive(false);
                    continue;
                }
                item.Init(taskConfig.Name, awards);
            }

            // Rows left over from a longer earlier list are hidden, not destroyed.
            for (; index < list.childCount; index++)
            {
                Transform child = list.GetChild(index);
                child.gameObject.SetActive(false);
            }
            
            // The height counts every finished id, hidden rows included; 3 tasks give 3 * 100 + 60
            // = 360.
            m_middleMore.GetComponent<LayoutElement>().preferredHeight = (TaskManager.instance.FinishTaskIds.Count *100) +60/*contents parent 纵向padding*/;
        }
    }

    private void OnCloseClicked(GameObject go)
    {
    }

    private void OnGoTaskButtonClicked(GameObject go)
    {
		
        string ids = string.Empty;
        // Only ids whose task is still Finished are sent. Ids 5 and 8 build "5,8," and TrimEnd
        // leaves "5,8".
        for (int i = 0; i < TaskManager.instance.FinishTaskIds.Count; i++)
        {
            TaskInfo task = TaskManager.instance.GetTaskInfo(TaskManager.instance.FinishTaskIds[i]);
            if (task != null && task.Status == TaskStatus.Finished)
            {
                ids += TaskManager.instance.FinishTaskIds[i] + ",";
            }
        }
        ids = ids.TrimEnd(',');

        if (!string.IsNullOrEmpty(ids))
        {
            TaskManager.instance.SendGetTaskAward(ids, TaskType.Day, success =>
            {
                _onClose.SafeCall();
            });
            // The popup is destroyed without waiting for the request's callback.
            DestroyView();
        }
        else
        {
            ModalManager.AddModal(TextLocalization.Localize("tips"), TextLocalization.Localize("task_no_task_award"),
                () =>
                {
                    _onClose.SafeCall();
                });
            DestroyView();
        }
        // Runs whether or not anything was claimed, so the next popup starts from an empty list.
        // Unity destroys the object only at frame end, so this line still executes after
        // DestroyView.
        TaskManager.instance.FinishTaskIds.Clear();
    }

    private void ShowModal()
    {
        m_animation[MODAL_ANIM].speed = 1f;
        m_animation.Rewind(MODAL_ANIM);
        m_animation.Play(MODAL_ANIM);

        DoctorAudio.Play("sfx_ui_buttonupgrades");
    }

    private void HideModal()
    {
        // Starting at the end with negative speed plays the opening animation in reverse.
        m_animation[MODAL_ANIM].normalizedTime = 1f;
        m_animation[MODAL_ANIM].speed = -1f;
        m_animation.Play(MODAL_ANIM);

        StartCoroutine(HideModalCR());
    }

    IEnumerator HideModalCR()
    {
        // Polled each frame until the reverse playback stops, then the view is removed.
        while (m_animation.IsPlaying(MODAL_ANIM))
        {
            yield return null;
        }

        DestroyView();
    }

    private void DestroyView()
    {
        Destroy(gameObject);
    }
}
