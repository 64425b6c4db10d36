public static class CurrentBundleVersion
{
    public static string Version
    {
        get
        {
            #if UNITY_ANDROID
            return VersionAndroid;
            #else
            return VersionIOS;
            #endif
        }
    }

    public static readonly string VersionAndroid = "2.6.37.0";
    public static readonly string VersionIOS = "1.6.10.0";
}

public static class HBundleVersion
{
    public static string Version
    {
        get
        {
            return CurrentBundleVersion.Version;
        }
    }
    public static string MainVersion
    {
        get
        {
            return GetMainVersion(Version);
        }
    }
    public static string VersionCode
    {
        get
        {
            return GetVersionCode(Version);
        }
    }
    public static string LimitResVersion
    {
        get
        {
            return GetLimitResVersion(Version);
        }
    }
    public static int MainVersionValue
    {
        get
        {
            return GetMainVersionValue(Version);
        }
    }
    public static int VersionCodeValue
    {
        get
        {
            return GetVersionCodeValue(Version);
        }
    }
    public static int LimitResVersionValue
    {
        get
        {
            return GetLimitResVersionValue(Version);
        }
    }
    public static int ResVersionValue
    {
        get
        {
            return GetResVersionValue(Version);
        }
    }

    public static int GetMainVersionValue(string version)
    {
        var arr = version.Split('.');
        return int.Parse(arr[0]) * 100 + int.Parse(arr[1]);
    }
    public static int GetVersionCodeValue(string version)
    {
        var arr = version.Split('.');
        return int.Parse(arr[2]);
    }
    public static int GetLimitResVersionValue(string version)
    {
        var arr = version.Split('.');
        return int.Parse(arr[3]);
    }
    public static int GetResVersionValue(string version)
    {
        return GetMainVersionValue(version) * 100 + GetLimitResVersionValue(version);
    }
    public static string GetMainVersion(string version)
    {
        var arr = version.Split('.');
        return arr[0] + "." + arr[1];
    }
    public static string GetVersionCode(string version)
    {
        var arr = version.Split('.');
        return arr[2];
    }
    public static string GetLimitResVersion(string version)
    {
        var arr = version.Split('.');
        return arr[3];
    }
}
