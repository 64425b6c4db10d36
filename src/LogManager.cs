/*
 * Builds one race's text log in a shared StringBuilder through a single static instance. StartLog
 * resets the buffer and writes a header line, each AddLog call appends a tab-separated snapshot of
 * every car, and SubmitLog sends the whole buffer to the server. SetMsg separately posts a typed
 * message and reports the outcome through callbacks.
 */
using System.Text;
using UnityEngine;
using System.Collections.Generic;
using System;
using com.branevia.retroracers.model.item.game.race;

/// <summary>
/// Log管理类，记录每场比赛的日志，用于服务器端计算避免作弊
/// </summary>
public class LogManager
{
    /// <summary>
    /// Shared by every call and emptied only by StartLog, so anything appended before StartLog is
    /// lost and nothing is cleared after submission.
    /// </summary>
    private StringBuilder m_logs = new StringBuilder();

    /// <summary>
    /// m_instance is still null while the static initializer runs, so the first construction passes
    /// silently. Any later construction logs an error but still builds a separate object with its
    /// own buffer.
    /// </summary>
    public LogManager()
    {
        if (m_instance != null)
        {
            HDebug.LogError("Please Call instance to get LogManager");
            return;
        }
    }

    private static LogManager m_instance = new LogManager();
       
    public static LogManager Instance
    {
        get { return m_instance; }
    }
            
    /// <summary>
    /// 比赛开始重登日志
    /// </summary>
    public void StartLog(Race race, RaceType p_type, string playerCarId)
    {
        // Setting Length to 0 discards the previous race's log. race must not be null, since its
        // ItemId is read.
        m_logs.Length = 0;
        //raceId, raceType, playerCarId, starttime
        m_logs.Append("\n race:" + race.ItemId);
        m_logs.Append(" raceTye:" + p_type);
        m_logs.Append(" playerCar:" + playerCarId );
        m_logs.Append(" startTime:" + TimeManager.time);
        m_logs.Append("\n");
    }

    /// <summary>
    /// 一次比赛记录日志
    /// </summary>
    /// <param name="p_allCars"></param>
    public void AddLog(List<BaseCar> p_allCars, int isEnd = 0)
    {
        // Each call writes its own column header row before the car rows, so the header repeats
        // once per snapshot.
        StringBuilder tempLog = new StringBuilder();

        //首先打印每一辆车的信息： id，
        //time，carId，isPlayer，OrgMaxSpeedKPH，maxSpeedKPH， CurrentSpeedKPH，CurrentTravelled， Possition
        tempLog.Append("time");
        tempLog.Append("\t carId");
        tempLog.Append("\t isPaler");
        tempLog.Append("\t orgMaxSpeedKPH");
        tempLog.Append("\t maxSpeedKPH");
        tempLog.Append("\t CurrentSpeedKPH");
        tempLog.Append("\t CurrentTravelled");
        tempLog.Append("\t Possition");
        tempLog.Append("\n");


        for (int i = 0; i < p_allCars.Count; i++)
        {
            tempLog.Append(string.Empty + TimeManager.time);
            tempLog.Append("\t" + p_allCars[i].UserID);
            tempLog.Append("\t" + (p_allCars[i].IsPlayer == true ? "1" : "0"));
            // The orgMaxSpeedKPH column uses OrgMaxSpeedKPH for enemy cars and MaxSpeedKPH for all
            // others, so for non-enemy cars it equals the next column.
            if (p_allCars[i] is EnemyCar)
            {
                tempLog.Append("\t" + (p_allCars[i] as EnemyCar).OrgMaxSpeedKPH);
            }
            else
            {
                tempLog.Append("\t" + p_allCars[i].MaxSpeedKPH);
            }
            tempLog.Append("\t" + p_allCars[i].MaxSpeedKPH);
            tempLog.Append("\t" + p_allCars[i].CurrentSpeedKPH);
            tempLog.Append("\t" + p_allCars[i].CurrentTravelled);
            tempLog.Append("\t" + p_allCars[i].RacePosition);
            tempLog.Append("\n");
        }

        // isEnd values 1, 2 and 3 append a GameEnd, QuitGame or RetryGame marker followed by a
        // blank line; 0 or any other value appends none.
        if (isEnd == 1)
        {
            tempLog.Append("GameEnd \n\n");
        }
        else if (isEnd == 2)
        {
            tempLog.Append("QuitGame \n\n");
        }
        else if (isEnd == 3)
        {
            tempLog.Append("RetryGame \n\n");
        }

        m_logs.Append(tempLog);
    }

    /// <summary>
    /// 整场比赛结束，上传日志
    /// </summary>
    public void SubmitLog()
    {
        // In the publish and test environments nothing is sent and the buffer is left as it is.
        if (GameConfig.instance.environment == DeliverEnvironment.publish || GameConfig.instance.environment == DeliverEnvironment.test)
        {
            return;
        }

        HDebug.Log(m_logs.ToString());
        CmdUp cmdUp = new CmdUp(true);
        cmdUp.Add("log", m_logs.ToString());
        HClientManager.instance.SendByAuthenticate<object>(HClientManager.URL_LOG_SUBMITLOG, cmdUp, delegate(bool isSuccess, CmdDown<object> data)
        {
            // Success needs both a completed request and a response code of 0.
            if (isSuccess && data.code == 0)
            {
                HDebug.Log("SubmitLog,SUCCESS");
            }
            else
            {
                HDebug.Log("SubmitLog,FAIL");
            }
        });
    }

    /// <summary>
    /// 反馈等信息提交
    /// </summary>
    /// <param name="msgType"></param>
    /// <param name="content"></param>
    public void SetMsg(string msgType, string content, Action succees, Action fail)
    {
        CmdUp cmdUp = new CmdUp(true);
        cmdUp.Add("type", msgType);
        cmdUp.Add("msg", content);
        HClientManager.instance.SendByAuthenticate<object>(HClientManager.URL_LOG_SET_MSG, cmdUp, delegate(bool isSuccess, CmdDown<object> data)
        {
            // succees runs only for a completed request with code 0; a transport failure or any
            // other code runs fail.
            if (isSuccess)
            {
                if (data.code == 0)
                {
                    succees.SafeCall();
                }
                else
                {
                    fail.SafeCall();
                }

            }
            else
            {
                fail.SafeCall();
            }
        });
    }
}

public class LogMsgType
{
    public const string LOG = "log";
    public const string FEEDBACK = "feedback";
}
