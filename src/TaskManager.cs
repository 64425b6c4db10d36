/*
 * Tracks the player's daily tasks. Static task and race-award tables are loaded once into the
 * TaskManager singleton. Each player's progress is saved as TaskInfo entries in the user profile.
 * CheckAndInitDayTask rebuilds the day's tasks after each 05:00 boundary and is called first by
 * both GetDayTaskList and SubmitTask. SubmitTask moves tasks from None to Finished, or straight to
 * Got when a task has no award. Ids of newly Finished tasks are kept in FinishTaskIds for the
 * pop-up panel until SetTaskStatus marks them Got. SendGetTaskAward hands out rewards and marks
 * tasks Got. OnTaskChanged fires after status changes, and each change commits the profile.
 */
using com.branevia.retroracers.model.item.player.race;
using System;
using System.Collections.Generic;

[Serializable]
public class TaskInfo
{
    /// <summary>
    /// Saved progress for one task; Id matches a TaskConfig.Id, and Condition holds the task's
    /// target, such as a race id chosen for this day.
    /// </summary>
    public int Id;
    public string Condition;
    public int CurValue;
    public string Desc;
    public TaskStatus Status;
    public int AwardId;
    public int Order;
}

/// <summary>
/// One row of Data/taskConfig; Value is the CurValue a task needs to count as complete.
/// </summary>
public class TaskConfig
{
    public int Id;
    public TaskType Type;
    public TaskSubType SubType;
    public string Condition;
    public string Condition2;
    public int Value;
    public int AwardId;
    public int Order;
    public string Channel;
    public int Delete;
    public string Name_TD;
    public string Desc_TD;

    private string m_name;
    private string m_desc;
    /// <summary>
    /// Returns Name_TD when LanguageHelper reports traditional text; the setter always writes the
    /// other field, so reading back after a set can give a different value.
    /// </summary>
    public string Name
    {
        get
        {
            if (LanguageHelper.IsTraditional())
            {
                return Name_TD;
            }
            return m_name;
        }
        set
        {
            m_name = value;
        }
    }

    public string Desc
    {
        get
        {
            if (LanguageHelper.IsTraditional())
            {
                return Desc_TD;
            }
            return m_desc;
        }
        set
        {
            m_desc = value;
        }
    }
}
public class RaceAwardConfig
{
    public int RaceId;
    public int PassAwardId;
    public int RankAwardId;
}

public class TaskManager
{
    public event Action OnTaskChanged;
    public event Action<TaskInfo> OnIngameTaskChanged;
    private static TaskManager m_instance = new TaskManager();
    private List<TaskConfig> m_taskConfigs;
    /// <summary>
    /// Ids of tasks that reached Finished in SubmitTask and have not yet been set to Got; a
    /// non-empty list makes CheckAndShowTaskPopPanel open the panel.
    /// </summary>
    public List<int> FinishTaskIds = new List<int>();
    private List<RaceAwardConfig> m_raceAwardConfigs;
    public bool NeedShowTaskPanel;

    private const int ERROR_STATUS_NO_TASK = 4025;
    private const int ERROR_STATUS_TASK_REPEAT = 4023;
    /// <summary>
    /// The static field initializer runs this while m_instance is still null, so only that first
    /// instance loads configs. Any later construction logs an error and leaves both config lists
    /// unset.
    /// </summary>
    public TaskManager()
    {
        if (m_instance != null)
        {
            HDebug.LogError("Please Call instance to get TaskManager");
            return;
        }

        InitConfig();
    }

    public static TaskManager instance
    {
        get
        {
            return m_instance;
        }
    }


    void InitConfig()
    {
        TaskConfig[] configs = Resourcer.LoadConfig<TaskConfig>("Data/taskConfig");
        if (configs == null)
        {
            m_taskConfigs = null;
        }
        else
        {
            m_taskConfigs = new List<TaskConfig>(configs);
        }

        RaceAwardConfig[] configs1 = Resourcer.LoadConfig<RaceAwardConfig>("Data/raceAwardConfig");
        if (configs1 == null)
        {
            m_raceAwardConfigs = null;
        }
        else
        {
            m_raceAwardConfigs = new List<RaceAwardConfig>(configs1);
        }
    }
    /// <summary>
    /// The race id string is turned into a numeric id before searching; returns null when no award
    /// row has that RaceId.
    /// </summary>
    public RaceAwardConfig GetRaceAwardConfig(string raceStrId)
    {

        int raceId = RaceManager.instance.GetIDByName(raceStrId);
        RaceAwardConfig config = m_raceAwardConfigs.Find(t => {
            return t.RaceId == raceId;
        });
        return config;
    }
    public TaskConfig GetConfig(int taskId)
    {
        if (m_taskConfigs != null)
        {
            return m_taskConfigs.Find(it => it.Id == taskId);
        }
        return null;
    }

    /// <summary>
    /// The day rolls over at 05:00. At 03:00 on day D the boundary is D-1 05:00, and at 09:00 it is
    /// D 05:00. Tasks are rebuilt when the saved init time falls before that boundary or when no
    /// day tasks are stored.
    /// </summary>
    public void CheckAndInitDayTask()
    {
        DateTime now = HTimeManager.Now;
        DateTime zeroPoint = new DateTime(now.Year, now.Month, now.Day, 5, 0, 0);
        if (now.Hour < 5)
        {
            zeroPoint = zeroPoint.AddDays(-1);
        }
        if (UserProfilePersistence.Instance.UserProfile.DayTaskInitTime < zeroPoint
            || UserProfilePersistence.Instance.UserProfile.DayTasks.Count == 0)
        {
            UserProfilePersistence.Instance.UserProfile.DayTaskInitTime = HTimeManager.Now;

            UserProfilePersistence.Instance.UserProfile.DayTasks.Clear();

            // Passed races form one pool shared by PassRace and RaceRank tasks, in config order,
            // so an earlier task can use up races a later one needed.
            List<string> raceIds = GetPassedRaceIds();

            bool oneRaceFlag = false;
            // A player whose only counted race is "san_francisco_01" gets "san_francisco_02" for
            // RaceRank tasks; that race is not taken from the pool.
            if (raceIds.Count == 1 && raceIds[0] == "san_francisco_01")
            {
                oneRaceFlag = true;
            }


            string curChannelType = ChannelManager.Instance.GetChannelTypeById(HAccountManager.Instance.realChannelId).ToLower();


            for (int i = 0; i < m_taskConfigs.Count; i++)
            {
                if (m_taskConfigs[i].Delete == 1)
                {
                    continue;
                }
                string taskChannel = m_taskConfigs[i].Channel.ToLower();
                // A config row applies when its Channel is empty, "all", or equal to the current
                // channel type; all three are compared in lower case.
                if (!string.IsNullOrEmpty(taskChannel)
                    && taskChannel != "all"
                    && taskChannel != curChannelType)
                {
                    continue;
                }
                if (m_taskConfigs[i].Type == TaskType.Day)
                {
                    TaskInfo newTask = new TaskInfo();
                    newTask.Id = m_taskConfigs[i].Id;
                    newTask.AwardId = m_taskConfigs[i].AwardId;
                    newTask.Desc = m_taskConfigs[i].Desc;
                    newTask.Order = m_taskConfigs[i].Order;

                    if (m_taskConfigs[i].SubType == TaskSubType.PassRace)
                    {
                        // Races are drawn without replacement, so every race task gets a different
                        // race. A race task is skipped when no passed race is left.
                        if (raceIds.Count == 0)
                        {
                            continue;
                        }
                        int index = UnityEngine.Random.Range(0, raceIds.Count);
                        string raceId = raceIds[index];
                        raceIds.RemoveAt(index);
                        newTask.Condition = raceId;
                        RaceAwardConfig conf = GetRaceAwardConfig(raceId);
                        global::com.branevia.retroracers.model.item.game.race.Race race = GameItemContainer.Instance.GetGameItem<global::com.branevia.retroracers.model.item.game.race.Race>(raceId);
                        string raceName = TextLocalization.Localize(race.ItemName);
                        // The description template gets the localized race name as {0} and the
                        // config's Condition2 as {1}.
                        newTask.Desc = string.Format(newTask.Desc, raceName, m_taskConfigs[i].Condition2);
                        if (conf != null)
                        {
                            newTask.AwardId = conf.PassAwardId;
                        }
                    }
                    else if (m_taskConfigs[i].SubType == TaskSubType.TomorrowStar)
                    {
                        int signDayCount = ActivityManager.instance.GetSignDayCount();
                        // The task is left out entirely once the sign-in count has reached Value.
                        if (signDayCount >= m_taskConfigs[i].Value)
                        {
                            continue;
                        }
                    }
                    else if (m_taskConfigs[i].SubType == TaskSubType.RaceRank)
                    {
                        string raceId = string.Empty;
                        if (oneRaceFlag)
                        {
                            raceId = "san_francisco_02";
                        }
                        else
                        {
                            if (raceIds.Count == 0)
                            {
                                continue;
                            }
                            int index = UnityEngine.Random.Range(0, raceIds.Count);
                            raceId = raceIds[index];
                            raceIds.RemoveAt(index);
                        }

                        newTask.Condition = raceId;
                        global::com.branevia.retroracers.model.item.game.race.Race race = GameItemContainer.Instance.GetGameItem<global::com.branevia.retroracers.model.item.game.race.Race>(raceId);
                        string raceName = TextLocalization.Localize(race.ItemName);
                        newTask.Desc = string.Format(newTask.Desc, raceName);
                        RaceAwardConfig conf = GetRaceAwardConfig(newTask.Condition);
                        if (conf != null)
                        {
                            newTask.AwardId = conf.RankAwardId;
                        }
                    }
                    else
                    {
                        newTask.Condition = m_taskConfigs[i].Condition;
                    }
                    newTask.Status = TaskStatus.None;
                    if (m_taskConfigs[i].SubType == TaskSubType.DayGift)
                    {
                        bool isSigned = ActivityManager.instance.CheckTodaySigned();
                        if (isSigned)
                        {
                            newTask.Status = TaskStatus.Finished;
                        }
                    }
                    else if (m_taskConfigs[i].SubType == TaskSubType.TomorrowStar)
                    {
                        int signDayCount = ActivityManager.instance.GetSignDayCount();
                        // Finished when exactly one sign-in is left. For example, Value 7 with 6
                        // days signed starts as Finished.
                        if (signDayCount == m_taskConfigs[i].Value - 1)
                        {
                            newTask.Status = TaskStatus.Finished;
                        }
                    }

                    UserProfilePersistence.Instance.UserProfile.DayTasks.Add(newTask);
                }
            }

            // The profile is committed once, after the whole list has been rebuilt.
            UserProfilePersistence.Instance.CommitProfile();
        }
    }

    public bool CheckTimeIsToday(DateTime p_time)
    {
        DateTime now = HTimeManager.Now;
        DateTime zeroPoint = new DateTime(now.Year, now.Month, now.Day, 5, 0, 0);
        // Compares only against today's 05:00, so a time in the hours before 05:00 today is not
        // counted as today.
        return p_time > zeroPoint;
    }

    public List<TaskInfo> GetDayTaskList()
    {
        CheckAndInitDayTask();
        List<TaskInfo> taskInfos = new List<TaskInfo>();
        // Sorts the stored list in place, so its saved order changes too. Non-Got TomorrowStar
        // tasks come first, then statuses in descending enum order, then config Order ascending.
        // Every task id must have a config, because GetConfig's result is used without a null
        // check.
        UserProfilePersistence.Instance.UserProfile.DayTasks.Sort((p1, p2) =>
        {
            TaskConfig conf1 = GetConfig(p1.Id);
            TaskConfig conf2 = GetConfig(p2.Id);
            if (p1.Status != TaskStatus.Got && conf1.SubType == TaskSubType.TomorrowStar)
            {
                return -1;
            }
            if (p2.Status != TaskStatus.Got && conf2.SubType == TaskSubType.TomorrowStar)
            {
                return 1;
            }
            if (p1.Status != p2.Status)
            {
                return p2.Status.CompareTo(p1.Status);
            }
            return p1.Order.CompareTo(p2.Order);
        });
        for (int i = 0; i < UserProfilePersistence.Instance.UserProfile.DayTasks.Count; i++)
        {
            bool needShow = true;
            TaskConfig taskConf = GetConfig(UserProfilePersistence.Instance.UserProfile.DayTasks[i].Id);
            // Hidden tasks stay in the profile and can still be advanced by SubmitTask. They are
            // only left out of the returned list while their race or feature is locked.
            if (taskConf.SubType == TaskSubType.RaceRank)
            {
                if (!UnlockManager.Instance.CheckRaceHasUnlock(UserProfilePersistence.Instance.UserProfile.DayTasks[i].Condition))
                {
                    needShow = false;
                }
            }
            else if (taskConf.SubType == TaskSubType.StartArena || taskConf.SubType == TaskSubType.WinArena)
            {
                needShow = ArenaManager.Instance.CanOpenArena();
            }
            else if (taskConf.SubType == TaskSubType.StartLadder || taskConf.SubType == TaskSubType.WinLadder)
            {
                needShow = LadderManager.Instance.CanOpen();
            }
            else if (taskConf.SubType == TaskSubType.ShareGame)
            {
                needShow = ShareManager.I.IsShareOpen();
            }
            if (needShow)
            {
                taskInfos.Add(UserProfilePersistence.Instance.UserProfile.DayTasks[i]);
            }
        }
        return taskInfos;
    }

    /// <summary>
    /// The red point shows for any visible Finished task, and also for any visible None task unless
    /// it is TomorrowStar.
    /// </summary>
    public bool CheckRedPoint()
    {
        List<TaskInfo> tasks = GetDayTaskList();
        for (int i = 0; i < tasks.Count; i++)
        {
            if (tasks[i].Status == TaskStatus.Finished)
            {
                return true;
            }
            else if (tasks[i].Status == TaskStatus.None)
            {
                TaskConfig conf = GetConfig(tasks[i].Id);
                if (conf != null && conf.SubType != TaskSubType.TomorrowStar)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Looks in DayTasks or Achievements according to the config's Type; any other type returns
    /// null, and taskId must exist in the config table.
    /// </summary>
    public TaskInfo GetTaskInfo(int taskId)
    {
        TaskConfig conf = GetConfig(taskId);
        if (conf.Type == TaskType.Day)
        {
            TaskInfo info = UserProfilePersistence.Instance.UserProfile.DayTasks.Find(p => p.Id == taskId);
            return info;
        }
        else if (conf.Type == TaskType.Achievement)
        {
            TaskInfo info = UserProfilePersistence.Instance.UserProfile.Achievements.Find(p => p.Id == taskId);
            return info;
        }
        return null;
    }

    public void SetTaskStatus(int taskId, TaskStatus status)
    {
        TaskConfig conf = GetConfig(taskId);
        TaskInfo info = null;
        if (conf.Type == TaskType.Day)
        {
            info = UserProfilePersistence.Instance.UserProfile.DayTasks.Find(p => p.Id == taskId);
        }
        else if (conf.Type == TaskType.Achievement)
        {
            info = UserProfilePersistence.Instance.UserProfile.Achievements.Find(p => p.Id == taskId);
        }
        if (info != null)
        {
            info.Status = status;
            // Reaching Got also removes the id from FinishTaskIds, so the pop-up panel no longer
            // counts it.
            if (info.Status == TaskStatus.Got)
            {
                RemoveFinishList(info.Id);
            }
            OnTaskChanged.SafeCall();
            UserProfilePersistence.Instance.CommitProfile();
        }
    }

    /// <summary>
    /// Only the first DayGift row is checked. Once today's sign-in is done, that task goes straight
    /// to Got.
    /// </summary>
    public void CheckDayGiftTask()
    {
        TaskConfig conf = m_taskConfigs.Find(it => it.Type == TaskType.Day && it.SubType == TaskSubType.DayGift);
        if (conf != null)
        {
            TaskInfo taskInfo = GetTaskInfo(conf.Id);
            bool isSigned = ActivityManager.instance.CheckTodaySigned();
            if (isSigned && taskInfo != null && taskInfo.Status != TaskStatus.Got)
            {
                SetTaskStatus(taskInfo.Id, TaskStatus.Got);
            }
        }
    }

    public void InitAchievements()
    {
        if (UserProfilePersistence.Instance.UserProfile.Achievements == null || UserProfilePersistence.Instance.UserProfile.Achievements.Count == 0)
        {
            List<TaskInfo> tempAchievements = new List<TaskInfo>();
            for (int i = 0; i < m_taskConfigs.Count; i++)
            {
                TaskInfo info = new TaskInfo();
            }
        }
    }

    /// <summary>
    /// Advances every stored day task with the same SubType whose Condition equals condition or is
    /// empty. A single call can therefore advance several tasks.
    /// </summary>
    public void SubmitTask(TaskSubType subType, string condition, string condition2 = "", int value = 1, bool commitProfile = true, bool isShowPanel = true)
    {
        CheckAndInitDayTask();
        bool isModify = false;
        for (int i = 0; i < UserProfilePersistence.Instance.UserProfile.DayTasks.Count; i++)
        {
            TaskInfo info = UserProfilePersistence.Instance.UserProfile.DayTasks[i];
            TaskConfig taskConfig = GetConfig(info.Id);
            if (taskConfig.SubType == subType)
            {
                if (info.Condition == condition || string.IsNullOrEmpty(info.Condition))
                {
                    if (taskConfig.SubType == TaskSubType.PassRace)
                    {
                        // Both values go through Convert.ToInt32, so PassRace submissions need
                        // numeric condition2 and config Condition2. For example, a submitted "2"
                        // against a configured "3" counts.
                        if (Convert.ToInt32(condition2) <= Convert.ToInt32(taskConfig.Condition2))
                        {
                            info.CurValue += value;
                            int isfinish = info.CurValue >= taskConfig.Value ? 1 : 0;
                            HSDKManager.DlogCustomEventFlow(string.Format("task_{0}_progress", info.Id), info.CurValue.ToString(), taskConfig.Value.ToString(), isfinish.ToString());

                            // Only tasks still in None become Finished, so the id is added to
                            // FinishTaskIds only once.
                            if (info.CurValue >= taskConfig.Value && info.Status == TaskStatus.None)
                            {
                                info.Status = TaskStatus.Finished;
                                FinishTaskIds.Add(info.Id);
                            }
                            isModify = true;
                        }
                    }
                    else if (taskConfig.SubType == TaskSubType.TomorrowStar)
                    {
                        int signDayCount = ActivityManager.instance.GetSignDayCount();
                        if (signDayCount >= taskConfig.Value)
                        {
                            info.Status = TaskStatus.Got;
                            isModify = true;
                        }
                    }
                    else if (info.AwardId <= 0)
                    {
                        info.CurValue += value;
                        int isfinish = info.CurValue >= taskConfig.Value ? 1 : 0;
                        HSDKManager.DlogCustomEventFlow(string.Format("task_{0}_progress", info.Id), info.CurValue.ToString(), taskConfig.Value.ToString(), isfinish.ToString());

                        if (info.CurValue >= taskConfig.Value && info.Status != TaskStatus.Got)
                        {
                            info.Status = TaskStatus.Got;
                        }
                        isModify = true;
                    }
                    else
                    {
                        info.CurValue += value;
                        int isfinish = info.CurValue >= taskConfig.Value ? 1 : 0;
                        HSDKManager.DlogCustomEventFlow(string.Format("task_{0}_progress", info.Id), info.CurValue.ToString(), taskConfig.Value.ToString(), isfinish.ToString());

                        if (info.CurValue >= taskConfig.Value && info.Status == TaskStatus.None)
                        {
                            info.Status = TaskStatus.Finished;
                            FinishTaskIds.Add(info.Id);
                        }
                        isModify = true;
                    }
                    // In-game progress events go out for collision tasks and nitro-use tasks only
                    // while CurValue is within the target, so overshooting values are not
                    // reported.
                    if (taskConfig.SubType == TaskSubType.CarCollition
                        || (taskConfig.SubType == TaskSubType.UseItem && (taskConfig.Condition).ToString() == ItemManager.NitroID.ToString()))
                    {
                        if (info.CurValue <= taskConfig.Value)
                        {
                            OnIngameTaskChanged.SafeCall(info);
                        }
                    }
                }
            }
        }
        if (isModify)
        {
            // This runs before the commit check, and it can commit the profile through
            // SetTaskStatus even when commitProfile is false.
            CheckDayTaskFinished();
            OnTaskChanged.SafeCall();
            if (commitProfile)
            {
                UserProfilePersistence.Instance.CommitProfile();
            }
        }

        // The panel check runs even when nothing changed this call, so ids left over in
        // FinishTaskIds can still open it.
        if (isShowPanel && RRMap.Instance != null)
        {
            CheckAndShowTaskPopPanel();
        }

        
    }

    /// <summary>
    /// Returns true whenever finished ids are pending, even if ShowPanel returns no panel.
    /// </summary>
    public bool CheckAndShowTaskPopPanel(Action onClose = null)
    {
        if (instance.FinishTaskIds.Count > 0)
        {
            var panel = HUIManager.Instance.ShowPanel<TaskPopView>("TaskPopPanel");
            if (panel != null)
            {
                panel.Init(onClose);
            }
            return true;
        }

        return false;
    }

    public void RemoveFinishList(int taskId)
    {
        instance.FinishTaskIds.Remove(taskId);
    }

    /// <summary>
    /// The FinishDayTask task becomes Finished once every other visible task, except TomorrowStar
    /// ones, has left None. Hidden tasks do not block it. Because this goes through SetTaskStatus,
    /// its id is not added to FinishTaskIds.
    /// </summary>
    private void CheckDayTaskFinished()
    {
        List<TaskInfo> tasks = GetDayTaskList();
        bool allFinished = true;
        TaskInfo finishTask = null;
        for (int i = 0; i < tasks.Count; i++)
        {
            TaskConfig conf = GetConfig(tasks[i].Id);
            if (conf.SubType == TaskSubType.TomorrowStar)
            {
                continue;
            }
            if (conf.SubType == TaskSubType.FinishDayTask)
            {
                finishTask = tasks[i];
            }
            else if (tasks[i].Status == TaskStatus.None)
            {
                allFinished = false;
                break;
            }
        }
        if (allFinished && finishTask != null && finishTask.Status == TaskStatus.None)
        {
            SetTaskStatus(finishTask.Id, TaskStatus.Finished);
        }
    }

    public void PrintTask()
    {
        List<TaskInfo> tasks = GetDayTaskList();
        HDebug.Log("<color=#ff0000>--------------------------------------------------------</color>");
        for (int i = 0; i < tasks.Count; i++)
        {
            string info = "ID:" + tasks[i].Id + ";" + "Desc:" + tasks[i].Desc + ";" + "Value:" + tasks[i].CurValue + ";" + "status:" + tasks[i].Status + "\n";
            HDebug.Log(info);
        }
        HDebug.Log("<color=#ff0000>--------------------------------------------------------</color>");
    }

    /// <summary>
    /// Reads today's progress on the daily UseItem task whose Condition is the nitro item id;
    /// returns 0 when no such config or stored task exists.
    /// </summary>
    public int GetNitroUsedNumToday()
    {
        string itemId = ItemManager.NitroID.ToString();
        TaskConfig conf = m_taskConfigs.Find(it => it.Type == TaskType.Day && it.SubType == TaskSubType.UseItem && it.Condition == itemId);
        if (conf != null)
        {
            TaskInfo info = GetTaskInfo(conf.Id);
            if (info != null)
            {
                return info.CurValue;
            }
        }
        return 0;
    }

    /// <summary>
    /// Collects every race in the profile's Races whose race, city and cup items all exist. Races
    /// in tutorial or bonus cities, and races outside main-line cups, are left out.
    /// </summary>
    public List<string> GetPassedRaceIds()
    {
        List<string> raceIds = new List<string>();
        List<global::com.branevia.retroracers.model.item.player.race.PlayerRace> races = UserProfilePersistence.Instance.UserProfile.Races;
        for (int i = 0; i < races.Count; i++)
        {
            global::com.branevia.retroracers.model.item.game.race.Race raceItem = GameItemContainer.Instance.GetGameItem<global::com.branevia.retroracers.model.item.game.race.Race>(races[i].BaseGameItemId);
            if (raceItem == null)
            {
                continue;
            }

            global::com.branevia.retroracers.model.item.game.city.City cityItem = GameItemContainer.Instance.GetGameItem<global::com.branevia.retroracers.model.item.game.city.City>(raceItem.CityId);

            global::com.branevia.retroracers.model.item.game.cup.Cup cupItem = GameItemContainer.Instance.GetGameItem<global::com.branevia.retroracers.model.item.game.cup.Cup>(raceItem.CupId);

            if (cityItem == null
                || cupItem == null
                || cityItem.ItemId.Contains("tutorial")
                || cityItem.IsBonus
                || !UnlockManager.Instance.IsMainLineCup(raceItem.CupId)
                )
            {
                continue;
            }


            raceIds.Add(raceItem.ItemId);
        }

        return raceIds;
    }

    /// <summary>
    /// taskIdStr is a comma-separated id list such as "3,7", and each id must parse as an int. A
    /// task is set to Got even when AddItems fails for its award. The callback always receives
    /// true, after either a failure hint or the rewards panel is closed.
    /// </summary>
    public void SendGetTaskAward(string taskIdStr, TaskType p_type, Action<bool> callBack = null)
    {
        var taskIds = taskIdStr.Split(',');
        FreeGiftResource freeGiftResource = new FreeGiftResource();
        bool toSend = false;
        for (var i = 0; i < taskIds.Length; i++)
        {
            TaskInfo task = GetTaskInfo(Convert.ToInt32(taskIds[i]));
            if (task != null)
            {
                var gift = CommonAwardManager.Instance.GetAward(task.AwardId);

                if (ItemManager.Instance.AddItems(gift, DlogMoneyFlowReason.Task, DlogItemFlowReason.Task))
                {
                    toSend = true;
                    freeGiftResource.Add(gift);

                    HSDKManager.DlogCustomEventFlow(string.Format("task_{0}_award", task.Id), string.Empty, string.Empty, string.Empty);
                }

				SetTaskStatus(task.Id, TaskStatus.Got);
            }
        }

        if (!toSend)
        {
            HHintPanel.Show(TextLocalization.Localize("redeem_fail"), 3);

            callBack.SafeCall(true);
        }
        else
        {
            HUIManager.Instance.ShowItemRewardsPanel(freeGiftResource, () =>
            {
                callBack.SafeCall(true);
            });
        }
    }
}
