/*
 * Reads named switch values from a JSON file under streaming assets and serves them through static
 * lookups with defaults. Construction only creates an empty dictionary and the file path. Nothing
 * is read until a caller runs GetStreamingFile, usually as a coroutine, so lookups made before it
 * finishes see an empty dictionary. Loaded entries go through OnLoadedConfigFinish into
 * m_channel_switchs, which the static getters read through the singleton.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class HChannelSwitchManager
{
    private static HChannelSwitchManager m_instance = new HChannelSwitchManager();
    private string m_filePath;
    /// <summary>
    /// Switch name maps to its raw JSON value; values are not converted until they are read.
    /// </summary>
    private Dictionary<string, object> m_channel_switchs;

    public HChannelSwitchManager()
    {
        if (m_instance != null)
        {
            HDebug.LogError("Please Use HSwithManager.Instance to get HChannelSwitchManager.");
            return;
        }
        Init();
    }

    public static HChannelSwitchManager Instance
    {
        get { return m_instance; }
    }

    /// <summary>
    /// Calling Init again replaces the dictionary with an empty one and drops any switches already
    /// loaded.
    /// </summary>
    public void Init()
    {
        m_channel_switchs = new Dictionary<string, object>();
        m_filePath = System.IO.Path.Combine(Application.streamingAssetsPath, "Data/ChannelSwitchConfig.json");
    }
    private void OnLoadedConfigFinish(string content)
    {
        if (!string.IsNullOrEmpty(content)){
            // The content must be a JSON array of objects, each with "Name" and "Value". For
            // example, [{"Name":"ads","Value":1}] stores "ads" with value 1.
            var obj = LitJson.JsonMapper.ToObject<Dictionary<string, object>[]>(content);
            for (int i = 0; i < obj.Length; i++)
            {
                // The first entry for a name wins. A later entry with the same name is logged and
                // skipped.
                if (!m_channel_switchs.ContainsKey(obj[i]["Name"].ToString()))
                {
                    m_channel_switchs.Add(obj[i]["Name"].ToString(),obj[i]["Value"]);
                }else
                    HDebug.LogError("m_channel_switchs already contains key: " + obj[i]["Name"]);
            }
        }
    }
    public IEnumerator GetStreamingFile()
    {
        // A path in URL form cannot be opened with System.IO, so it is fetched through WWW and the
        // coroutine waits until the download ends. A plain path is read straight from disk.
        if (m_filePath.Contains("://")){
            WWW _www = new WWW (m_filePath);
            yield return _www;
            // The downloaded bytes are decoded as UTF-8 before parsing.
            OnLoadedConfigFinish(HFileUtil.GetUTF8String(_www.bytes));
        }
        else
        {
            OnLoadedConfigFinish(System.IO.File.ReadAllText(m_filePath));
        }
    }

    /// <summary>
    /// Both overloads read the singleton's dictionary, so they depend on GetStreamingFile having
    /// completed.
    /// </summary>
    public static int Channel_GetOrDefault(string key,int defaultValue)
    {
        return HDictionaryUtil.GetOrDefault(Instance.m_channel_switchs, key, defaultValue);
    }
    public static string Channel_GetOrDefault(string key,string defaultValue)
    {
        return HDictionaryUtil.GetOrDefault(Instance.m_channel_switchs, key, defaultValue);
    }
}
