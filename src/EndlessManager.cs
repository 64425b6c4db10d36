/*
 * Talks to the server for the endless mode's leaderboard: posting a score, fetching the player's
 * own rank, and fetching a range of ranks, each through HClientManager's authenticated send.
 * GetRankListByMyRank picks which ranges to show from the player's rank, requests them one after
 * another, and joins the rows into one list for the caller.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class EndlessManager {

    private static EndlessManager m_instance;

    public System.Action<int> onAddScoreCoin;


    /// <summary>
    /// Created lazily on first access.
    /// </summary>
    public static EndlessManager instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new EndlessManager();
            }

            return m_instance;
        }
    }

    public void SendSetData(int score, System.Action<EndlessRankInfo> success, System.Action fail)
    {
        CmdUp cmdUp = new CmdUp(true);
        cmdUp.Add("integral", score);

        HClientManager.instance.SendByAuthenticate<EndlessRankInfo>(HClientManager.URL_ENDLESS_SET_DATA, cmdUp,
             (bool isSuccess, CmdDown<EndlessRankInfo> data) =>
             {
                 // A reply counts as success only when the send succeeded and both the reply and
                 // its data are present; anything else goes to fail.
                 if (isSuccess && data != null && data.data != null)
                 {
                     success.SafeCall(data.data);
                 }
                 else
                 {
                     fail.SafeCall();
                 }
             });
    }

    public void SendGetMyRank(System.Action<EndlessRankInfo> success, System.Action fail)
    {
        CmdUp cmdUp = new CmdUp(true);

        HClientManager.instance.SendByAuthenticate<EndlessRankInfo>(HClientManager.URL_ENDLESS_MY_RANK, cmdUp,
             (bool isSuccess, CmdDown<EndlessRankInfo> data) =>
             {
                 if (isSuccess && data != null && data.data != null)
                 {
                     success.SafeCall(data.data);
                 }
                 else
                 {
                     fail.SafeCall();
                 }
             });
    }

    public void SendGetRankList(int minRank, int maxRank, System.Action<EndlessRankData[]> success, System.Action fail = null)
    {
        CmdUp cmdUp = new CmdUp(true);
        cmdUp.Add("minRank", minRank);
        cmdUp.Add("maxRank", maxRank);

        HClientManager.instance.SendByAuthenticate<EndlessRankInfo>(HClientManager.URL_ENDLESS_INTERVAL_RANK, cmdUp,
             (bool isSuccess, CmdDown<EndlessRankInfo> data) =>
             {
                 if (isSuccess && data != null && data.data != null)
                 {
                     // Only the rankList of the reply is passed on, and it may itself be null.
                     success.SafeCall(data.data.rankList);
                 }
                 else
                 {
                     fail.SafeCall();
                 }
             });
    }

    /// <summary>
    /// Always asks for ranks 1 to 3, then a second window around the player. A myRank of 0 or below
    /// gives 4 to 6 when the player has no score, or 9998 to 10000 when they have one. Ranks 1 to 6
    /// widen the first request to 1 to 7 and skip the second. Ranks 7 to 9999 give rank-2 to
    /// rank+1, so 50 gives 48 to 51. Rank 10000 and above gives rank-3 to rank.
    /// </summary>
    public void GetRankListByMyRank(EndlessRankInfo myRank, System.Action<List<EndlessRankData>> success, System.Action fail)
    {
        int firstMinRank = 1;
        int firstMaxRank = 3;

        int secondMinRank = 0;
        int secondMaxRank = 0;

        if (myRank.myRank <= 0)
        {
            if (myRank.integral <= 0)
            {
                secondMinRank = 4;
                secondMaxRank = 6;
            }
            else
            {
                secondMinRank = 9998;
                secondMaxRank = 10000;
            }
        }
        else if (myRank.myRank <= 6)
        {
            firstMaxRank = 7;
        }
        else if (myRank.myRank < 10000)
        {
            secondMinRank = myRank.myRank - 2;
            secondMaxRank = myRank.myRank + 1;
        }
        else
        {
            secondMinRank = myRank.myRank - 3;
            secondMaxRank = myRank.myRank;
        }

        List<EndlessRankData> rankList = new List<EndlessRankData>();

        // The second request starts only after the first returns, so the list holds top rows
        // first, then the window, then the local row for an unranked player.
        instance.SendGetRankList(firstMinRank, firstMaxRank,
            (EndlessRankData[] firstRankList) =>
            {
                if (firstRankList != null && firstRankList.Length > 0)
                {
                    rankList.AddRange(firstRankList);
                }

                if (secondMinRank > 0)
                {
                    instance.SendGetRankList(secondMinRank, secondMaxRank,
                    (EndlessRankData[] secondRankList) =>
                    {
                        if (secondRankList != null && secondRankList.Length > 0)
                        {
                            rankList.AddRange(secondRankList);
                        }

                        // An unranked player is appended with rank 0 and the best score from the
                        // local profile, so the list still includes them.
                        if (myRank.myRank <= 0)
                        {
                            EndlessRankData temp = new EndlessRankData();

                            temp.IsVip = UserProfilePersistence.Instance.UserProfile.IsVip;
                            temp.userId = HAccountManager.Instance.UserId;
                            temp.nickname = HAccountManager.Instance.Nickname;
                            temp.avatar = HAccountManager.Instance.Avatar;
                            temp.rank = 0;
                            temp.integral = UserProfilePersistence.Instance.UserProfile.EndlessBestScore;

                            rankList.Add(temp);
                        }
                        success.SafeCall(rankList);
                    },
                    () =>
                    {
                        // A failure in either request drops the rows already collected and only
                        // reports fail.
                        fail.SafeCall();
                    });
                }
                else
                {
                    success.SafeCall(rankList);
                }
            },
            () =>
            {
                fail.SafeCall();
            });
    }
}

/// <summary>
/// Reply payload: myRank and integral describe the player, and rankList holds the rows for a range
/// request.
/// </summary>
public class EndlessRankInfo
{
    public int myRank;

    public int integral;

    public EndlessRankData[] rankList;
}

public class EndlessRankData
{
    public int IsVip;

    public string userId;

    public string nickname;

    public string avatar;

    public int rank;

    public int integral;
}
