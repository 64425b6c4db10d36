/*
 * Tracks which cached config files belong to the current and the previous downloaded config
 * version, holding each as an array of file names parsed from JSON in the data caching folder. The
 * names of those list files are kept in PlayerPrefs. Init drops a list whose version, taken after
 * the first underscore, is below the client bundle version, and clears the pref when the list
 * cannot be read. GetConfigPath resolves a config name against the current list first, then the
 * previous one. UpdateConfigFile downloads every pending name, and only when all succeed does it
 * write the server list, rotate current into last and reload.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System;
using System.Collections.Generic;
using LitJson;

public class HVersionManager
{
    /// <summary>
    /// These are PlayerPrefs keys whose values are list file names relative to
    /// HFileUtil.DataCachingPath.
    /// </summary>
    public const string CURRENT_VERSION_FILE = "current_version_file";
    public const string LAST_VERSION_FILE = "last_version_file";
    public const string REMOTE_VERSION_FILE_NAME = "version.txt";

    /// <summary>
    /// 最新版本文件
    /// </summary>
    private string[] currentVersionConfigs = null;
    /// <summary>
    /// 上一个版本文件
    /// </summary>
    private string[] lastVersionConfigs = null;

    private string _reshost;
    private string _remoteConfigPath;

    /// <summary>
    /// Built in Init as resHost + "/resources/android/" + main version + "/", and used as the
    /// prefix for each download URL.
    /// </summary>
    public static string REMOTE_CONFIG_FILE_PATH
    {
        get { return m_instance._remoteConfigPath; }
    }

    /// <summary>
    /// m_instance is still null while this initializer runs the constructor, so Init runs exactly
    /// once here. Any later new only logs an error and skips Init.
    /// </summary>
    private static HVersionManager m_instance = new HVersionManager();
    public static HVersionManager Instance
    {
        get
        {
            return m_instance;
        }
    }

    /// <summary>
    /// Init resets the flag to false each time it runs.
    /// </summary>
    public static bool NeedUpdate
    {
        get
        {
            return m_instance.m_needUpdate;
        }
    }

    private bool m_needUpdate = false;

    private string m_serverVersionFileName;
    private string m_serverVersionFileContent;

    /// <summary>
    /// Names to download, each used both as a URL suffix and as the local file name. With an empty
    /// list no download starts and neither callback is called.
    /// </summary>
    private List<string> m_needDownFiles = new List<string>();

    /// <summary>
    /// 构造函数
    /// </summary>
    public HVersionManager()
    {
        if (m_instance != null)
        {
            HDebug.LogError("Please Use HVersionManager.Instance to get HVersionManager.");
            return;
        }

        Init();
    }

    /// <summary>
    /// 初始化
    /// </summary>
    private void Init()
    {
        // Defaults to null when a key was never set, and to empty after a failed load cleared it;
        // both skip loading below.
        var currentFileName = PlayerPrefs.GetString(CURRENT_VERSION_FILE, null);
        var lastFileName = PlayerPrefs.GetString(LAST_VERSION_FILE, null);

        int clientVersion = GetVersionFromString(CurrentBundleVersion.Version);

        if (!string.IsNullOrEmpty(currentFileName))
        {
            // Expects names of the form prefix_version, e.g. "cfg_2.0.10" gives "2.0.10". A name
            // without '_' makes this index throw, outside the try.
            string versionStr = currentFileName.Split('_')[1];
            int serverVersion = GetVersionFromString(versionStr);
            // A list older than the installed client is ignored for this session, but its pref is
            // left in place.
            if (serverVersion < clientVersion)
            {
                currentVersionConfigs = null;
            }
            else
            {
                //加载文件
                try
                {
                    var versionStrContent = HFileUtil.ReadFileAsString(Path.Combine(HFileUtil.DataCachingPath, currentFileName));

                    currentVersionConfigs = JsonMapper.ToObject<string[]>(versionStrContent);
                }
                catch (Exception)
                {
                    // An unreadable or malformed list is forgotten, and its pref is cleared so the
                    // next start does not retry it.
                    currentVersionConfigs = null;
                    PlayerPrefs.SetString(CURRENT_VERSION_FILE, string.Empty);
                    PlayerPrefs.Save();
                }
            }
        }

        if (!string.IsNullOrEmpty(lastFileName))
        {
            string versionStr = lastFileName.Split('_')[1];
            int serverVersion = GetVersionFromString(versionStr);
            if (serverVersion < clientVersion)
            {
                lastVersionConfigs = null;
            }
            else
            {
                //加载文件
                try
                {
                    var versionStrContent = HFileUtil.ReadFileAsString(Path.Combine(HFileUtil.DataCachingPath, lastFileName));

                    lastVersionConfigs = JsonMapper.ToObject<string[]>(versionStrContent);
                }
                catch (Exception)
                {
                    lastVersionConfigs = null;
                    PlayerPrefs.SetString(LAST_VERSION_FILE, string.Empty);
                    PlayerPrefs.Save();
                }
            }
        }

        // Reading GameConfig here means it must be ready before Instance is first touched, because
        // the static initializer runs Init.
        _reshost = GameConfig.instance.constantsConfig.resHost;

        _remoteConfigPath = _reshost + "/resources/android/" + HBundleVersion.MainVersion + "/";

        m_needUpdate = false;
    }

    public string GetConfigPath(string name)
    {
        string fileName = null;

        if (currentVersionConfigs != null)
        {
            // Array.Find returns the first entry that contains name anywhere, so a short name can
            // match a longer file name.
            fileName = Array.Find(currentVersionConfigs, it => it.Contains(name));
        }

        if (fileName == null && lastVersionConfigs != null)
        {
            fileName = Array.Find(lastVersionConfigs, it => it.Contains(name));
        }

        // A miss returns null unchanged; a hit is turned into a full path in the caching folder.
        return string.IsNullOrEmpty(fileName) ? fileName : Path.Combine(HFileUtil.DataCachingPath, fileName);
    }

    public int GetLocalBaseVersion()
    {
        return HBundleVersion.MainVersionValue;
    }

    public void CheckVersion(Action<bool> p_callback)
    {
        // Reports false synchronously, before returning to the caller.
        p_callback.SafeCall(false);
    }

    /// <summary>
    /// 更新配置文件
    /// </summary>
    /// <param name="p_finishCallback">完成回调函数</param>
    /// <param name="p_progresssCallback">进度回调函数</param>
    public void UpdateConfigFile(Action<bool> p_finishCallback, Action<float> p_progresssCallback)
    {
        // The counters and failure list are captured by every download callback, so completion is
        // detected by count, in whatever order downloads finish. Progress is receiveCount /
        // needDownCount, e.g. 3 of 4 gives 0.75.
        int needDownCount = m_needDownFiles.Count;
        int receiveCount = 0;
        List<string> failFiles = new List<string>();
        for (int i = 0; i < m_needDownFiles.Count; i++)
        {
            string fileName = m_needDownFiles[i];
            HFileUtil.DownloadFile(REMOTE_CONFIG_FILE_PATH + fileName, Path.Combine(HFileUtil.DataCachingPath, fileName), (sucess) =>
                {
                    receiveCount++;
                    p_progresssCallback.SafeCall(receiveCount * 1.0f / needDownCount);
                    if (!sucess)
                    {
                        failFiles.Add(fileName);
                    }

                    if (receiveCount == needDownCount)
                    {
                        HDebug.Log(string.Format("下载完成，，，，总数：{0}；失败：{1}", receiveCount, failFiles.Count));
                        if (failFiles.Count == 0)
                        {
                            // The version list is written before the prefs change, so the prefs
                            // point to a list file only after it has been saved.
                            bool writeResult = HFileUtil.WriteFile(Path.Combine(HFileUtil.DataCachingPath, m_serverVersionFileName), m_serverVersionFileContent);
                            if (writeResult)
                            {
                                var currentVersionFile = PlayerPrefs.GetString(CURRENT_VERSION_FILE, null);
                                if (!string.IsNullOrEmpty(currentVersionFile))
                                {
                                    // The previous current list becomes the fallback; an empty
                                    // current name leaves the old last entry untouched.
                                    PlayerPrefs.SetString(LAST_VERSION_FILE, currentVersionFile);
                                }

                                PlayerPrefs.SetString(CURRENT_VERSION_FILE, m_serverVersionFileName);

                                // Re-reads both lists so GetConfigPath sees the new files right
                                // away.
                                Init();
                                p_finishCallback.SafeCall(true);
                            }
                            else
                            {
                                p_finishCallback.SafeCall(false);
                            }
                        }
                        else
                        {
                            p_finishCallback.SafeCall(false);
                        }
                    }
                });
        }
    }


    /// <summary>
    /// 协程方式逐个下载配置文件
    /// </summary>
    /// <returns></returns>
    private IEnumerator UpdateFile(Action<bool> p_finishCallback, Action<float> p_progresssCallback)
    {
        // A coroutine variant that waits one frame, then 0.5 seconds before starting each
        // download. Unlike UpdateConfigFile, it does not call Init after a successful finish.
        yield return null;

        int needDownCount = m_needDownFiles.Count;
        int receiveCount = 0;
        List<string> failFiles = new List<string>();
        for (int i = 0; i < m_needDownFiles.Count; i++)
        {
            yield return new WaitForSeconds(0.5f);
            string fileName = m_needDownFiles[i];
            HFileUtil.DownloadFile(REMOTE_CONFIG_FILE_PATH + fileName, Path.Combine(HFileUtil.DataCachingPath, fileName), (sucess) =>
            {
                receiveCount++;
                p_progresssCallback.SafeCall(receiveCount * 1.0f / needDownCount * 1.0f);
                if (!sucess)
                {
                    failFiles.Add(fileName);
                }

                if (receiveCount == needDownCount)
                {
                    HDebug.Log(string.Format("下载完成，，，，总数：{0}；失败：{1}", receiveCount, failFiles.Count));
                    if (failFiles.Count == 0)
                    {
                        bool writeResult = HFileUtil.WriteFile(Path.Combine(HFileUtil.DataCachingPath, m_serverVersionFileName), m_serverVersionFileContent);
                        if (writeResult)
                        {
                            var currentVersionFile = PlayerPrefs.GetString(CURRENT_VERSION_FILE, null);
                            if (!string.IsNullOrEmpty(currentVersionFile))
                            {
                                PlayerPrefs.SetString(LAST_VERSION_FILE, currentVersionFile);
                            }

                            PlayerPrefs.SetString(CURRENT_VERSION_FILE, m_serverVersionFileName);

                            p_finishCallback.SafeCall(true);
                        }
                        else
                        {
                            p_finishCallback.SafeCall(false);
                        }
                    }
                    else
                    {
                        p_finishCallback.SafeCall(false);
                    }
                }
            });
        }
    }

    /// <summary>
    /// 根据版本名称，取得用于对比的数字版本。
    /// </summary>
    /// <param name="p_version">例如 2.0.10</param>
    /// <returns> 返回用于对比的版本号</returns>
    private int GetVersionFromString(string p_version)
    {
        return HBundleVersion.GetResVersionValue(p_version);
    }

    /// <summary>
    /// 判断是否需要下载远程的文件
    /// </summary>
    private bool CheckNeedToDownLoad(string fileName)
    {
        // The prefix before the first '_' identifies the config, e.g. "cfg" from "cfg_3".
        string filePrefix = fileName.Split('_')[0];

        string fileNameFromLoc = null;

        if (currentVersionConfigs != null)
        {
            fileNameFromLoc = Array.Find(currentVersionConfigs, it => it.Contains(filePrefix));
        }

        // Download is needed unless the current list holds exactly this name. With no current
        // list, or with "cfg_2" stored against a remote "cfg_3", this returns true.
        if (fileNameFromLoc != fileName)
        {
            return true;
        }

        return false;
    }
}
