/*
 * Keeps a server-aligned clock without asking the server on each read. It stores one pair of
 * values, a server timestamp and the tick-counter seconds at that moment, and adds the seconds
 * elapsed since then. Init loads the pair from PlayerPrefs, and each server time reported by
 * HClientManager replaces and saves it. One live instance is kept across scenes, and the static
 * accessors read it, so they fail before Awake has run.
 */
using System;
using UnityEngine;

public class HTimeManager : MonoBehaviour {
    private const string SERVER_SYN_TIMESTAMP = "server_syn_timestamp";
    private const string LOCAL_SYN_TIMESTAMP = "local_syn_timestamp";
    private const int BOOT_TIME_TOLERANCE_SECOND = 180;
    private const int ELAPSED_REALTIME_TOLERANCE_SECOND = 3600;
    private const int SERVER_TIME_TOERANCE_SECOND = 60;
    public const long ONE_DAY = 86400;
    //获取本地时间和服务器时间的差值
    private long _serverSynTimestamp;

    private long _localSynTimestamp;

    public static DateTime Epoch = Convert.ToDateTime("1/1/1970 0:00:00 AM");

    public static TimeSpan timeZone = new TimeSpan(8, 0, 0);

    public long GetElapsedRealtime()
    {
        // TickCount is milliseconds since system start; integer division gives whole seconds, so
        // 2500 ms yields 2.
        return System.Environment.TickCount / 1000;
    }

    public long nativeNow
    {
        get 
        {
            // Server time at sync plus seconds since sync: synced at 1000000 with tick 500 and
            // read at tick 560, this gives 1000060.
            return _serverSynTimestamp - _localSynTimestamp + GetElapsedRealtime();
        }
    }

    public static long NativeNow
    {
        get
        {
            return _instance.nativeNow;
        }
    }

    public DateTime now
    {
        get 
        {
            return ToLocalDateTime(nativeNow);
        }
    }

    public static DateTime Now
    {
        get
        {
            return instance.now;
        }
    }

    private static HTimeManager _instance;

    public static HTimeManager instance
    {
        get 
        {
            return _instance; 
        }
    }


    void Awake () 
    {
		if (_instance != null && _instance != this)
        {
            // Only this duplicate component is removed; its GameObject stays.
            Destroy(this);
            return;
        }
        _instance = this;
		DontDestroyOnLoad(gameObject);
	}

    void Start()
    {

    }

    public void Init()
    {
        _AdjustSynTime();
        // HClientManager.instance must exist before Init; this subscription is what keeps the
        // cached pair up to date.
        HClientManager.instance.serverTimeSyncHandler += new HClientManager.ServerTimeSyncHandler(instance_serverTimeSyncHandler);
    }


    /// <summary>
    /// The saved pair is only meaningful while the tick counter keeps running from the same start.
    /// If either value is missing or zero, or the saved tick is ahead of the current tick, the
    /// device clock and the current tick are used instead.
    /// </summary>
    private void _AdjustSynTime()
    {
        string localTime = PlayerPrefs.GetString(LOCAL_SYN_TIMESTAMP, "0");
        // A failed parse leaves zero, which the check below treats like a missing value.
        long.TryParse(localTime, out _localSynTimestamp);

        string serverTime = PlayerPrefs.GetString(SERVER_SYN_TIMESTAMP, "0");
        long.TryParse(serverTime, out _serverSynTimestamp);

        if (_serverSynTimestamp == 0 || _localSynTimestamp == 0 || _localSynTimestamp > GetElapsedRealtime())
        {
            _serverSynTimestamp = _GetCurrentUnix();
            _localSynTimestamp = GetElapsedRealtime();
        }
    }
    private void _CacheSynTime(long serverSynTimestamp)
    {
        // Both values are replaced and saved together, since nativeNow depends on their
        // difference.
        _serverSynTimestamp = serverSynTimestamp;
        _localSynTimestamp = GetElapsedRealtime();
        PlayerPrefs.SetString(LOCAL_SYN_TIMESTAMP, _localSynTimestamp.ToString());
        PlayerPrefs.SetString(SERVER_SYN_TIMESTAMP, serverSynTimestamp.ToString());
        PlayerPrefs.Save();
    }

    void instance_serverTimeSyncHandler(long serverTime)
    {
        _CacheSynTime(serverTime);
    }

    void OnDestroy()
    {
        if (_instance != null && _instance == this)
        {
            // Only the live instance unsubscribes and clears the static reference, so destroying a
            // duplicate leaves both intact.
            HClientManager.instance.serverTimeSyncHandler -= new HClientManager.ServerTimeSyncHandler(instance_serverTimeSyncHandler); 
            _instance = null;
        }
    }


    public DateTime ToLocalDateTime(long unixTimestamp)
    {
        TimeSpan span = TimeSpan.FromSeconds(unixTimestamp);

        // A fixed eight-hour offset is added instead of the device time zone, so 0 yields 08:00 on
        // the epoch day.
        return Epoch
                .Add(span)
                .Add(timeZone);
    }

    public long DatetimeToUnix(DateTime time)
    {
        DateTime utcTime = time.ToUniversalTime();

        TimeSpan span = utcTime.Subtract(Epoch);

        // The constant here equals 60 and serves as the factor for both hours and minutes: 1 day 2
        // h 3 min 4 s gives ((24+2)*60+3)*60+4 = 93784.
        double unixTime = ((span.Days * 24 + span.Hours) * SERVER_TIME_TOERANCE_SECOND + span.Minutes) * SERVER_TIME_TOERANCE_SECOND + span.Seconds;

        return Convert.ToInt64(unixTime);
    }

    // 凌晨
    public bool IsCrossDayOfFive(long time1, long time2)
    {
        // Shifting by (8-5)*3600 = 10800 seconds puts the day boundary at 05:00 in UTC+8: 75599
        // and 75600 fall on days 0 and 1, so they count as different days.
        int deviationTime = (timeZone.Hours - 5) * ELAPSED_REALTIME_TOLERANCE_SECOND;
        return ((time1 + deviationTime) / 86400 != (time2 + deviationTime) / 86400);
    }

    private long _GetCurrentUnix()
    {
        DateTime time = DateTime.Now;
        DateTime utcTime = time.ToUniversalTime();

        TimeSpan span = utcTime.Subtract(Epoch);

        // Same seconds calculation as DatetimeToUnix, applied to the device clock.
        double unixTime = ((span.Days * 24 + span.Hours) * SERVER_TIME_TOERANCE_SECOND + span.Minutes) * SERVER_TIME_TOERANCE_SECOND + span.Seconds;

        return Convert.ToInt64(unixTime);
    }
}
