using System;

/// <summary>
/// Rewarded videos: which video ids may be shown now (data from /activity/get_new_video), playing
/// them through the device ad SDK (HSDKManager.ShowVideo) and the reward each one gives; also the
/// per-car count of videos watched towards a video car, kept in the profile.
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

    public bool HasGetNetData()
    {
        return m_hasGetNetData;
    }

    public void SendGetVideoData()
    {
        throw new NotImplementedException();
    }

    public bool CanShowVideo(VideoIdentifier videoId)
    {
        throw new NotImplementedException();
    }

    /// <summary>   True also while the video is allowed but not loaded yet.   **/
    public bool CanShowVideoOrWait(VideoIdentifier videoId)
    {
        throw new NotImplementedException();
    }

    public void WatchVideo(VideoIdentifier videoId, Action<bool, FreeGiftResource> callback = null)
    {
        throw new NotImplementedException();
    }

    public void CheckGameEndVedio(VideoIdentifier videoId, Action callback)
    {
        throw new NotImplementedException();
    }

    /// <summary>   How many videos of this id the player must watch.   **/
    public int GetVedioSpanNum(VideoIdentifier videoId)
    {
        throw new NotImplementedException();
    }

    public VideoIdentifier GetVideoIdByCarId(int carId)
    {
        throw new NotImplementedException();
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
}
