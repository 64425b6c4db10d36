/*
 * Loads the speech rows once and groups them by Type. It answers lookups by type and sex, and
 * plays a voice clip for a randomly chosen matching row. The single instance comes from the static
 * field initializer, so Init runs during that first construction while m_instance is still null.
 * Any later construction only logs an error and skips loading. PlayVoice(type, sex) goes through
 * GetRamdonConfig, then GetConfigsBySex, then GetConfigs, and each step narrows the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameSpeechManager
{
    private static GameSpeechManager m_instance = new GameSpeechManager();

    private const string VOICE_BASE_PATH = "Voice/GameVoice/";

    private GameSpeechConfig[] m_configs;
    /// <summary>
    /// Type maps to its rows, kept in the order they appear in m_configs. It is filled once by
    /// SetDict.
    /// </summary>
    private Dictionary<int ,List<GameSpeechConfig>> m_dictConfigs;

	public GameSpeechManager ()
	{
		if (m_instance != null)
        {
            HDebug.LogError("Please Call instance to get GameSpeechManager");
            return;
        }
        
        Init();
	}

    public static GameSpeechManager Instance
    {
        get { return m_instance; }
    }

    private void Init()
    {
        m_configs = Resourcer.LoadConfig<GameSpeechConfig>("Data/GameSpeechConfig");
        // A failed load becomes an empty array, so SetDict builds an empty dictionary and every
        // lookup returns an empty list instead of throwing.
        if (m_configs == null)
        {
            m_configs = new GameSpeechConfig[0];
        }
        
        SetDict();
    }

    private void SetDict()
    {
        m_dictConfigs = new Dictionary<int, List<GameSpeechConfig>>();

        for (int i = 0; i < m_configs.Length; i++)
        {
            int type = m_configs[i].Type;

            // Rows are appended to their type's list. For example, rows with Type 3, 3, 5 give {3:
            // [row0, row1], 5: [row2]}.
            if (m_dictConfigs.ContainsKey(type))
            {
                m_dictConfigs[type].Add(m_configs[i]);
            }
            else
            {
                List<GameSpeechConfig> list = new List<GameSpeechConfig>();
                list.Add(m_configs[i]);
                m_dictConfigs.Add(type, list);
            }
        }
    }

    public List<GameSpeechConfig> GetConfigs(SpeechType type)
    {
        int intType = (int)type;
        if (m_dictConfigs.ContainsKey(intType))
        {
            // This is the stored list itself, so a caller that adds or removes items changes what
            // later lookups return.
            return m_dictConfigs[intType];
        }

        // An unknown type gets a fresh empty list, so the callers below need no null check.
        return new List<GameSpeechConfig>();
    }

    public List<GameSpeechConfig> GetConfigsBySex(SpeechType type, int sex)
    {
        List<GameSpeechConfig> list = GetConfigs(type);

        // FindAll builds a new list, so the stored group is left as it is.
        return list.FindAll(t => t.Sex == sex);
    }

    public void PlayVoice(SpeechType type, int sex)
    {
        // If no row matches, GetRamdonConfig returns null and the overload below returns without
        // playing anything.
        PlayVoice(GetRamdonConfig(type, sex));
    }

    public void PlayVoice(GameSpeechConfig config)
    {
        if (config == null) return;
        if (string.IsNullOrEmpty(config.SpeechVoice)) return;
        

        // Only Sex 1 maps to the Male folder; 0, 2 or any other value maps to Female.
        string sex = config.Sex == 1 ? "Male" : "Female";

        // For example, SpeechVoice "greet" with Sex 1 gives "Voice/GameVoice/Male/greet".
        string path = string.Format("{0}{1}/{2}", VOICE_BASE_PATH, sex, config.SpeechVoice);

        AudioManager.Instance.PlayGameClip(Resourcer.LoadAudioClip(path));
    }

    public GameSpeechConfig GetRamdonConfig(SpeechType type, int sex)
    {
        List<GameSpeechConfig> list = GetConfigsBySex(type, sex);

        int count = list.Count;
        if (count == 0)
        {
            return null;
        }

        // The integer Random.Range excludes its upper bound, so with count 3 the index is 0, 1 or
        // 2.
        int index = UnityEngine.Random.Range(0, count);

        return list[index];
    }
}
