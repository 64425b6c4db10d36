using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Rewarded videos: which video ids may be shown now (data from /activity/get_new_video), playing
/// them through the device ad SDK (HSDKManager.ShowVideo) and the reward each one gives, with
/// today's watches counted by the server (/activity/set_new_video); also the per-car count of
/// videos watched towards a video car, kept in the profile.
/// </summary>
public class AdvertisementManager
{
    private static AdvertisementManager m_instance = new AdvertisementManager();

    public static AdvertisementManager instance
    {
        get { return m_instance; }
    }

    /// <summary>   Raised when a video data request has answered.   **/
    public event Action<bool> OnGetVideoData;

    private bool m_hasGetNetData = false;

    private readonly List<VideoDataDown> m_lstVideoData = new List<VideoDataDown>();

    public bool HasGetNetData()
    {
        return m_hasGetNetData;
    }

    /// <summary>   Also starts the device ad SDK, so that it loads the videos.   **/
    public void SendGetVideoData()
    {
        HSDKManager.InitAdvertisement();

        CmdUp up = new CmdUp(true);
        HClientManager.instance.SendByAuthenticate<VideoDataDown[]>(HClientManager.URL_ADVERTISEMENT_GET_VIDEODATA, up,
            (isSuccess, data) =>
            {
                bool isOk = isSuccess && data.code == 0;
                if (isOk)
                {
                    m_lstVideoData.Clear();
                    if (data.data != null)
                        m_lstVideoData.AddRange(data.data);
                    m_hasGetNetData = true;
                }
                else
                {
                    HDebug.Log("----SendGetVideoData Fail----------");
                }
                if (OnGetVideoData != null)
                    OnGetVideoData(isOk);
            });
    }

    /// <summary>   Offered, watched fewer times today than its daily num, and loaded by the SDK.   **/
    public bool CanShowVideo(VideoIdentifier videoId)
    {
        return CanShowVideoOrWait(videoId) && HSDKManager.IsVedioCached(GetBlockId(videoId));
    }

    /// <summary>   True also while the video is allowed but not loaded yet.   **/
    public bool CanShowVideoOrWait(VideoIdentifier videoId)
    {
        VideoDataDown video = GetVideoData(videoId);
        return video != null && GetBlockId(videoId) != null && GetTodayWatchTimes(videoId) < video.num;
    }

    /// <summary>
    /// Plays the video if CanShowVideo; a completed one is counted for today and its award granted,
    /// then the callback gets (true, award). Otherwise the callback gets (false, null).
    /// </summary>
    public void WatchVideo(VideoIdentifier videoId, Action<bool, FreeGiftResource> callback = null)
    {
        if (!CanShowVideo(videoId))
        {
            callback.SafeCall(false, null);
            return;
        }
        HSDKManager.ShowVideo(delegate(Dictionary<string, object> data)
        {
            if (data == null || !data.ContainsKey(HSDKFlag.MSG_STATUS_KEY) || data[HSDKFlag.MSG_STATUS_KEY].ToString() != HSDKFlag.MSG_STATUS_OK)
            {
                callback.SafeCall(false, null);
                return;
            }
            VideoDataDown video = GetVideoData(videoId);
            if (video != null)
            {
                video.times++;
            }
            SendSetVideoData(videoId);
            FreeGiftResource award = video != null ? video.award : null;
            ItemManager.Instance.AddItems(award, DlogMoneyFlowReason.Ads, DlogItemFlowReason.Ads);
            callback.SafeCall(true, award);
        }, GetBlockId(videoId));
    }

    /// <summary>   Plays the game-end video when it may be shown, then calls callback either way.   **/
    public void CheckGameEndVedio(VideoIdentifier videoId, Action callback)
    {
        if (CanShowVideo(videoId))
            WatchVideo(videoId, (success, award) => callback.SafeCall());
        else
            callback.SafeCall();
    }

    /// <summary>   How many videos of this id the player must watch.   **/
    public int GetVedioSpanNum(VideoIdentifier videoId)
    {
        VideoDataDown video = GetVideoData(videoId);
        return video != null ? video.span : 0;
    }

    /// <summary>   The offered video that leads to this car; the garage's GetCar video when none names it.   **/
    public VideoIdentifier GetVideoIdByCarId(int carId)
    {
        VideoDataDown video = m_lstVideoData.Find(it => it.carId == carId);
        return video != null ? (VideoIdentifier)video.id : VideoIdentifier.GetCar;
    }

    public int GetWatchTimes(int carId)
    {
        var times = UserProfilePersistence.Instance.UserProfile.WatchCarVideoTimes.Find(it => it.CarId == carId);
        return times != null ? times.Num : 0;
    }

    public void AddWatchTimes(int carId)
    {
        var list = UserProfilePersistence.Instance.UserProfile.WatchCarVideoTimes;
        var times = list.Find(it => it.CarId == carId);
        if (times == null)
        {
            times = new WatchCarVideoTimesConfig();
            times.CarId = carId;
            times.Num = 0;
            list.Add(times);
        }
        times.Num++;
        UserProfilePersistence.Instance.CommitProfile();
    }

    private VideoDataDown GetVideoData(VideoIdentifier videoId)
    {
        return m_lstVideoData.Find(it => it.id == (int)videoId);
    }

    /// <summary>   Today's watches: as the server counted them, and each completed one since.   **/
    private int GetTodayWatchTimes(VideoIdentifier videoId)
    {
        VideoDataDown video = GetVideoData(videoId);
        return video != null ? video.times : 0;
    }

    /// <summary>   Has the server count a completed watch (/activity/set_new_video).   **/
    private void SendSetVideoData(VideoIdentifier videoId)
    {
        CmdUp up = new CmdUp(true);
        up.Add("id", (int)videoId);
        HClientManager.instance.SendByAuthenticate<object>(HClientManager.URL_ADVERTISEMENT_SET_VIDEODATA, up, (isSuccess, data) =>
        {
            if (!isSuccess || data.code != 0)
            {
                HDebug.Log("----SendSetVideoData Fail----------");
            }
        });
    }

    /// <summary>   The ad block of a video id (HSDKFlag.AD_*), null for the ids that have none.   **/
    private static string GetBlockId(VideoIdentifier videoId)
    {
        switch (videoId)
        {
            case VideoIdentifier.HomeGift: return HSDKFlag.AD_HOME_GIFT;
            case VideoIdentifier.Revive_NormalGame: return HSDKFlag.AD_LEVEL_REVIVE;
            case VideoIdentifier.AddStrength: return HSDKFlag.AD_FREE_LIVE;
            case VideoIdentifier.DoubleCoin_NormalGame: return HSDKFlag.AD_COIN_DOUBLE;
            case VideoIdentifier.RaceShopGift: return HSDKFlag.AD_RACESHOP_GIFT;
            case VideoIdentifier.Turntable: return HSDKFlag.AD_TURNTABLE;
            case VideoIdentifier.RandomGift: return HSDKFlag.AD_OPEN_CHEST;
            case VideoIdentifier.GameFinish: return HSDKFlag.AD_GAME_FINISH;
            case VideoIdentifier.GamePause: return HSDKFlag.AD_GAME_PAUSE;
            case VideoIdentifier.GameToMap: return HSDKFlag.AD_GAME_TO_MAP;
            case VideoIdentifier.LeagueTicket: return HSDKFlag.AD_LEAGUE_TICKET;
            case VideoIdentifier.NormalEnd: return HSDKFlag.AD_NORMAL_END;
            case VideoIdentifier.ArenaEnd: return HSDKFlag.AD_ARENA_END;
            case VideoIdentifier.GetCar: return HSDKFlag.AD_GET_CAR;
            case VideoIdentifier.EndlessGameOver: return HSDKFlag.AD_LEVEL_REVIVE_ENDLESS;
        }
        return null;
    }
}
