/*
 * Drives one row of the task list. Init reads the task's config and award list, then chooses which
 * buttons, progress bar, tip, effects and background colour to show from the task's status and sub
 * type. A click on the row waits 0.2 seconds, then either claims the award through TaskManager or,
 * for tasks still in progress, leaves the task view and opens the screen where the task can be
 * done. The TaskInfo, its config and the TaskView set in Init are kept in fields and read by the
 * click handlers, so Init must run before the row is clicked.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using com.branevia.retroracers.model.item.game.race;

public class TaskItemComponent : MonoBehaviour {

    [SerializeField]
    private Text m_txtName;

    [SerializeField]
    private Text m_txtDesc;

    [SerializeField]
    private Image m_Bg;
    [SerializeField]
    private Color m_blueColor;
    [SerializeField]
    private Color m_grayColor;

    [SerializeField]
    private Vector2 m_IconSize;

    /// <summary>
    /// One award slot: its root object, which is hidden when no award fills it, plus the icon and
    /// the count that SetAward writes.
    /// </summary>
    [System.Serializable]
    private struct AwardCom
    {
        public GameObject Parent;
        public Image Icon;
        public Text Num;
    }

    //奖励
    [SerializeField]
    private AwardCom m_ward1;
    [SerializeField]
    private AwardCom m_ward2;

    [SerializeField]
    private GameObject m_btnAward;
    [SerializeField]
    private GameObject m_FinishedMark;
    [SerializeField]
    private GameObject m_btnGo;
    [SerializeField]
    private GameObject m_tip;
    [SerializeField]
    private Text m_btnGoText;

    [SerializeField]
    private GameObject m_btnGoItem;
    [SerializeField]
    private Text m_btnGoItemText;


    [SerializeField]
    private Scrollbar m_progressBar;
    [SerializeField]
    private Text m_progressTxt;

    [SerializeField]
    private Scrollbar m_progressBarItem;
    [SerializeField]
    private Text m_progressTxtItem;


    [SerializeField]
    private GameObject m_awardEffect1;
    [SerializeField]
    private GameObject m_awardEffect2;

    [SerializeField]
    private RawImage m_carImg;
    [SerializeField]
    private GameObject m_awardCar;
    [SerializeField]
    private Text m_txtTip;

    /// <summary>
    /// Looked up from the task id in Init; its SubType chooses both the layout and the click
    /// target.
    /// </summary>
    private TaskConfig m_config;
    private TaskInfo m_task;
    private TaskView m_taskView;
    /// <summary>
    /// Holds the activity view opened from a DayGift or TomorrowStar click; while it is set,
    /// further clicks on those tasks do nothing.
    /// </summary>
    private GameObject m_activityView;

    void Start()
    {
        // Clicks anywhere on the row go through OnItemClicked.
        UIEventListener.Get(gameObject).onClick = OnItemClicked;
    }

	public void Init(TaskInfo task, TaskView p_view) 
    {
        m_taskView = p_view;
        m_task = task;
        m_config = TaskManager.instance.GetConfig(task.Id);
        
        
        m_txtName.text = m_config.Name;
        m_txtDesc.text = m_task.Desc;
		
        List<AwardInfo> awards = CommonAwardManager.Instance.GetAwardInfos(m_task.AwardId);
        // Only the first two awards are shown. With three or more the rest are dropped, and with
        // none both slots are hidden.
        if (awards.Count >= 2) {
            m_ward1.Parent.SetActive(true);
            m_ward2.Parent.SetActive(true);
            SetAward(m_ward1, awards[0]);
            SetAward(m_ward2, awards[1]);
        } else if(awards.Count == 1) {
            m_ward1.Parent.SetActive(true);
            m_ward2.Parent.SetActive(false);
            SetAward(m_ward1, awards[0]);
        } else {
            m_ward1.Parent.SetActive(false);
            m_ward2.Parent.SetActive(false);
        }

        // Both start hidden and are switched back on only by the sub types and statuses handled
        // below.
        m_awardCar.SetActive(false);
        m_tip.SetActive(false);

        if(m_config.SubType == TaskSubType.FinishDayTask) {
            m_awardEffect1.SetActive(true);
            m_awardEffect2.SetActive(true);
        } else {
            m_awardEffect1.SetActive(false);
            m_awardEffect2.SetActive(false);
        }

        // Shows the car returned by ActivityManager.GetSign2DayCarId; when that id is zero or
        // below, a fixed id is used instead.
        if(m_config.SubType == TaskSubType.TomorrowStar) {
            m_awardCar.SetActive(true);
            int carId = ActivityManager.instance.GetSign2DayCarId();
            if(carId <= 0) {
				carId = 10050;
            }
            m_carImg.texture = SpriteHelper.GetCarSprite(carId);
        }
        //进行中
        if (m_task.Status == TaskStatus.None)
        {
            m_FinishedMark.SetActive(false);
            m_btnAward.SetActive(false);
            // These four sub types use the item-style button with its own progress bar. The
            // exception is an ad-video task on an iPhone player with a video available, which gets
            // the regular go button that starts the ad.
            if (m_config.SubType == TaskSubType.UseItem || m_config.SubType == TaskSubType.CarCollition || m_config.SubType == TaskSubType.FinishRace || m_config.SubType == TaskSubType.AdVideo ) {
                bool canShowVideo = AdvertisementManager.instance.CanShowVideo(VideoIdentifier.Task);
                if (canShowVideo && m_config.SubType == TaskSubType.AdVideo && Application.platform == RuntimePlatform.IPhonePlayer) {
                    m_btnGo.SetActive(true);
                    m_btnGoItem.SetActive(false);
                    // Progress is CurValue over the config target: 3 of 5 gives a bar size of 0.6
                    // and the text 3/5. The float casts keep integer division from rounding the
                    // size down to 0.
                    m_progressBar.size = ((float)m_task.CurValue) / ((float)m_config.Value);
                    m_progressTxt.text = m_task.CurValue + "/" + m_config.Value;
                    m_btnGoText.text = TextLocalization.Localize("task_button_watch_ad");
                } else {
                    m_btnGo.SetActive(false);
                    m_btnGoItem.SetActive(true);
                    m_progressBarItem.size = ((float)m_task.CurValue) / ((float)m_config.Value);
                    m_progressTxtItem.text = m_task.CurValue + "/" + m_config.Value;
                    if(m_config.SubType == TaskSubType.UseItem){
                        m_btnGoItemText.text = TextLocalization.Localize("day_task_button_use_item");
                    }
                    else if(m_config.SubType == TaskSubType.CarCollition || m_config.SubType == TaskSubType.FinishRace || m_config.SubType == TaskSubType.AdVideo) {
                        m_btnGoItemText.text = TextLocalization.Localize("day_task_button_finished");
                    }
                }
            } else if(m_config.SubType == TaskSubType.FinishDayTask) {
                m_btnGo.SetActive(false);
                m_btnGoItem.SetActive(true);
                m_progressBarItem.size = ((float)m_task.CurValue) / ((float)m_config.Value);
                m_progressTxtItem.text = m_task.CurValue + "/" + m_config.Value;
                m_btnGoItemText.text = TextLocalization.Localize("day_task_button_finished");
                m_txtTip.text = TextLocalization.Localize("task_ticket_title");
                m_tip.SetActive(true);
            } else if(m_config.SubType == TaskSubType.TomorrowStar) {
                m_btnGo.SetActive(true);
                m_btnGoItem.SetActive(false);
                // TomorrowStar has no counted progress, so its bar is drawn empty with a fixed
                // 0/1.
                m_progressBar.size = 0.0f;
                m_progressTxt.text = 0 + "/" + 1;
                m_txtTip.text = TextLocalization.Localize("task_star_title");
                m_btnGoText.text = TextLocalization.Localize("day_task_button_go");
                m_tip.SetActive(true);
            } else {
                m_btnGo.SetActive(true);
                m_btnGoItem.SetActive(false);
                m_progressBar.size = ((float)m_task.CurValue) / ((float)m_config.Value);
                m_progressTxt.text = m_task.CurValue + "/" + m_config.Value;
                if(m_config.SubType == TaskSubType.ShareGame) {
                    m_btnGoText.text = TextLocalization.Localize("day_task_button_share");
                } else {
                    m_btnGoText.text = TextLocalization.Localize("day_task_button_go");
                }
                
            }

            // Every in-progress row uses the blue background; claimed rows turn gray below.
            m_Bg.color = m_blueColor;
        }
        //已完成
        else if (m_task.Status == TaskStatus.Finished)
        {
            // Finished but not yet claimed: only the award button shows, and a TomorrowStar row
            // keeps its tip.
            m_FinishedMark.SetActive(false);
            m_btnGo.SetActive(false);
            m_btnGoItem.SetActive(false);
            m_btnAward.SetActive(true);
            m_Bg.color = m_blueColor;
            if(m_config.SubType == TaskSubType.TomorrowStar) {
                m_txtTip.text = TextLocalization.Localize("task_star_title");
                m_tip.SetActive(true);
            } else {
                m_tip.SetActive(false);
            }
        }
        //已领取
        else
        {
            // Any other status, the claimed one, shows the finished mark with no button and a gray
            // background.
            m_FinishedMark.SetActive(true);
            m_btnGo.SetActive(false);
            m_btnGoItem.SetActive(false);
            m_btnAward.SetActive(false);
            m_Bg.color = m_grayColor;
        }
	}


    /// <summary>
    /// AwardCom is passed by value, but its fields refer to scene components, so setting the icon
    /// and text still changes the row.
    /// </summary>
    void SetAward(AwardCom p_award, AwardInfo info)
    {
        SpriteHelper.SetImageRawRate(m_IconSize, p_award.Icon, info.Icon);
        p_award.Num.text = info.Num.ToString();
    }

    public void OnItemClicked(GameObject go)
    {
        // Invoke calls OnItemClick by its name after 0.2 seconds, so renaming that method breaks
        // the click without a compile error.
        Invoke("OnItemClick", 0.2f);
    }

	private void OnItemClick() 
    {
        // Finished tasks claim their award, except TomorrowStar, which opens the activity view
        // instead. Claimed tasks ignore the click, and tasks in progress jump to where they can be
        // done.
        if (m_task.Status == TaskStatus.Finished)
        {
            if(m_config.SubType == TaskSubType.TomorrowStar) {
                GotoPanel();
            } else {
                // The award request passes the id as a string and the config type, with no
                // completion callback.
                TaskManager.instance.SendGetTaskAward(m_task.Id.ToString(), m_config.Type, null);
                HDebug.Log("taskId:" + m_task.Id + ";type:" + (int)m_config.Type);
            }


        }
        else if (m_task.Status == TaskStatus.Got)
        {
            return;
        }
        else if (m_task.Status == TaskStatus.None)
        {
            GotoPanel();
        }
	}

    void GotoPanel()
    {
        // Race, arena, ladder, garage and activity branches call DestroyPanel on the task view
        // before opening their target. Share and ad video open over the list without closing it.
        switch (m_config.SubType)
        {
            case TaskSubType.PassRace:
            case TaskSubType.RaceRank:
                m_taskView.DestroyPanel();
                // For race tasks, Condition holds the item id of the race, which is looked up to
                // jump back to that race on the world map.
                Race race = GameItemContainer.Instance.GetGameItem<Race>(m_task.Condition);
				RRMap.Instance.WorldMap.BackToRace(race);		
                break;
            case TaskSubType.StartArena:
				case TaskSubType.WinArena:
                m_taskView.DestroyPanel();
                RRMap.Instance.WorldMap.transform.parent.GetComponent<MapHudView>().ShowArena(false);
                break;
            case TaskSubType.StartLadder:
            case TaskSubType.WinLadder:
                m_taskView.DestroyPanel();
                RRMap.Instance.WorldMap.transform.parent.GetComponent<MapHudView>().ShowLadder();
                break;
            case TaskSubType.UpgreadeCar:
                m_taskView.DestroyPanel();
                RRMap.Instance.WorldMap.OnShowGarage();
                break;
            case TaskSubType.ShareGame:
                HUIManager.Instance.ShowSharePanel(ShareUIType.TaskDaily, ShareCallback);
                HSDKManager.DlogCustomEventFlow("task_share_click", string.Empty, string.Empty, string.Empty);
                break;
            case TaskSubType.DayGift:
            case TaskSubType.TomorrowStar:
                // A view from an earlier click still exists, so a second one is not opened.
                if(m_activityView != null) {
                    return;
                }
                // If the activity list is already loaded, the view opens at once. Otherwise a
                // loading mask covers SendGetActivityList: its success callback opens the view and
                // its failure callback shows a connection error.
                if (ActivityManager.instance.HasGetAcitivyList()) {
                    RRMap.Instance.WorldMap.SetTitleActive(false);
                    m_taskView.DestroyPanel();
                    m_activityView = HUIManager.Instance.ShowActivityView(ActivityID.DayGift);
                }
                else {
                    HUIManager.Instance.ShowLoadingMask(true);
                    ActivityManager.instance.SendGetActivityList(HDelegateReference.Build(() => {
                        HUIManager.Instance.ShowLoadingMask(false);
                        RRMap.Instance.WorldMap.SetTitleActive(false);
                        m_taskView.DestroyPanel();
                        m_activityView = HUIManager.Instance.ShowActivityView(ActivityID.DayGift);
                    }, this, true), HDelegateReference.Build(() => {
                        HUIManager.Instance.ShowLoadingMask(false);
                        ModalManager.AddModal(TextLocalization.Localize("connect_error"), TextLocalization.Localize("connect_error_content"));
                    }, this, true));
                }
                break;
            case TaskSubType.AdVideo:
                bool canShowVideo = AdvertisementManager.instance.CanShowVideo(VideoIdentifier.Task);
                // The ad plays only on iPhone players with a video ready, and the reward panel
                // appears only when the callback reports success.
                if (canShowVideo && Application.platform == RuntimePlatform.IPhonePlayer) {
                        AdvertisementManager.instance.WatchVideo(VideoIdentifier.Task, (suceess, reward) => {
                        if (suceess) {
                            HUIManager.Instance.ShowItemRewardsPanel(reward);
                        }
                    });
                }
                break;
            // UseItem and CarCollition have no screen to open, so clicking them while in progress
            // does nothing.
            case TaskSubType.UseItem:
            case TaskSubType.CarCollition:
                break;
        }
    }

    /// <summary>
    /// Logs a custom event only when the share reports success.
    /// </summary>
    private void ShareCallback(bool isSuccess) {
        if (isSuccess) {
            HSDKManager.DlogCustomEventFlow("task_share_success", string.Empty, string.Empty, string.Empty);
        }
    }
}
