/*
 * Singleton that loads speech lines and speech type settings, groups lines by type, and picks a
 * random voice clip or text for a type and sex. It also keeps the microphone switch in
 * PlayerPrefs. It forwards AudioManager's rally voice start and end as events that carry the car
 * from the latest PlayVoice call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RallySpeechManager
{
	private const string MICROPHONE_ON_OFF_PREF = "microphone_on_off_pref";

	private RallySpeechConfig[] m_configs;

	private Dictionary<int, List<RallySpeechConfig>> m_dictConfigs;

	private RallySpeechTypeConfig[] m_typeConfigs;

    public Action<BaseCar> OnOtherVoiceStart;

    public Action<BaseCar> OnOtherVoiceEnd;

    public Action OnPlayerVoiceStart;

    public Action OnPlayerVoiceEnd;

    private BaseCar m_lastVoiceCar;

	private static RallySpeechManager m_instance = new RallySpeechManager();

	private bool _isMicrophoneOn = false;

	public static RallySpeechManager Instance
	{
		get
		{
			return m_instance;
		}
	}

	public bool IsMicrophoneOn
	{
		get
		{
			return _isMicrophoneOn;
		}
	}

	public RallySpeechManager()
	{
		// The static initializer builds the one instance while m_instance is still null, so only
		// that instance runs Init; any later construction just logs and stays uninitialised.
		if (m_instance != null)
		{
			HDebug.LogError("Please Call instance to get RallySpeechManager");
		}
		else
		{
			this.Init();
		}
	}

	public void SetMicrophoneSwitch(bool isOn)
	{
		_isMicrophoneOn = isOn;
		// The stored value is inverted: 0 means on and 1 means off, matching the read in Init.
		PlayerPrefs.SetInt(MICROPHONE_ON_OFF_PREF, isOn ? 0 : 1);
		PlayerPrefs.Save();
	}

    private void Init()
    {
        // A missing config file becomes an empty array, so lookups return empty results instead of
        // failing.
        m_configs = Resourcer.LoadConfig<RallySpeechConfig>("Data/RallySpeechConfig");
        if (m_configs == null)
        {
            m_configs = new RallySpeechConfig[0];
        }
        SetDict();
        m_typeConfigs = Resourcer.LoadConfig<RallySpeechTypeConfig>("Data/RallySpeechTypeConfig");
        if (m_typeConfigs == null)
        {
            m_typeConfigs = new RallySpeechTypeConfig[0];
        }
        // With no stored key, as on first run, the switch is turned on and saved.
        if (PlayerPrefs.HasKey(MICROPHONE_ON_OFF_PREF))
        {
            _isMicrophoneOn = PlayerPrefs.GetInt(MICROPHONE_ON_OFF_PREF, 0) == 0;
        }
        else
        {
            SetMicrophoneSwitch(true);
        }
        // The handlers pass m_lastVoiceCar, which holds whatever car the latest PlayVoice stored.
        AudioManager.Instance.OnRallyVoiceStart += OnAudioOtherVoiceStart;
        AudioManager.Instance.OnRallyVoiceEnd += OnAudioOtherVoiceEnd;
    }

    private void OnAudioOtherVoiceStart()
    {
        OnOtherVoiceStart.SafeCall(m_lastVoiceCar);
    }

    private void OnAudioOtherVoiceEnd()
    {
        OnOtherVoiceEnd.SafeCall(m_lastVoiceCar);
    }


    /// <summary>
    /// Groups configs by Type, keeping file order within each group; types 1, 2, 1 give key 1 with
    /// two entries.
    /// </summary>
    private void SetDict()
	{
		m_dictConfigs = new Dictionary<int, List<RallySpeechConfig>>();
		for (int i = 0; i < m_configs.Length; i++)
		{
			int type = m_configs[i].Type;
			if (m_dictConfigs.ContainsKey(type))
			{
				m_dictConfigs[type].Add(m_configs[i]);
			}
			else
			{
				m_dictConfigs.Add(type, new List<RallySpeechConfig>
				{
					m_configs[i]
				});
			}
		}
	}

	/// <summary>
	/// A known type returns the stored list itself, so caller changes alter the group; an unknown
	/// type gets a new empty list.
	/// </summary>
	public List<RallySpeechConfig> GetConfigs(RallySpeechType type)
	{
		int key = (int)type;
		if (m_dictConfigs.ContainsKey(key))
		{
			return m_dictConfigs[key];
		}
		return new List<RallySpeechConfig>();
	}

	public List<RallySpeechConfig> GetConfigsBySex(RallySpeechType type, int sex)
	{
		List<RallySpeechConfig> configs = GetConfigs(type);
		return configs.FindAll((RallySpeechConfig t) => t.Sex == sex);
	}

	public List<RallySpeechConfig> GetVoiceConfigBySex(RallySpeechType type, int sex)
	{
		List<RallySpeechConfig> configs = GetConfigs(type);
		return configs.FindAll((RallySpeechConfig t) => t.Sex == sex && !string.IsNullOrEmpty(t.SpeechVoice));
	}

	public List<RallySpeechConfig> GetWordConfigBySex(RallySpeechType type, int sex)
	{
		List<RallySpeechConfig> configs = GetConfigs(type);
		return configs.FindAll((RallySpeechConfig t) => t.Sex == sex && !string.IsNullOrEmpty(t.SpeechWord));
	}

    /// <summary>
    /// Returns early when no line of this type and sex has a voice. Sex 1 picks the Male folder and
    /// any other value Female, so voice "a1" for sex 1 loads Voice/Male/a1. The car is stored
    /// before playing so the start event can report it.
    /// </summary>
    public void PlayVoice(RallySpeechType type, BaseCar other, int sex)
    {
        List<RallySpeechConfig> voiceConfigBySex = GetVoiceConfigBySex(type, sex);
        if (voiceConfigBySex.Count == 0)
        {
            return;
        }
        int index = UnityEngine.Random.Range(0, voiceConfigBySex.Count);
        string arg = ((sex != 1) ? "Female" : "Male");
        string text = string.Format("Voice/{0}/{1}", arg, voiceConfigBySex[index].SpeechVoice);
        m_lastVoiceCar = other;
        AudioManager.Instance.PlayRallyClip(Resourcer.LoadAudioClip(text));
    }

	public string GetRamdonWord(RallySpeechType type, int sex)
	{
		List<RallySpeechConfig> wordConfigBySex = GetWordConfigBySex(type, sex);
		if (wordConfigBySex.Count == 0)
		{
			return null;
		}
		int index = UnityEngine.Random.Range(0, wordConfigBySex.Count);
		return wordConfigBySex[index].SpeechWord;
	}

    /// <summary>
    /// Linear search for the first config with a matching Type; logs an error and returns null when
    /// none matches.
    /// </summary>
    public RallySpeechTypeConfig GetRallySpeechTypeConfig(RallySpeechType type)
    {
        int num = (int)type;
        for (int i = 0; i < m_typeConfigs.Length; i++)
        {
            if (m_typeConfigs[i].Type == num)
            {
                return m_typeConfigs[i];
            }
        }
        HDebug.LogError("RallySpeechManager Not Fount RallySpeechTypeConfig type = " + type);
        return null;
    }
}
