/*
 * Singleton that loads skill configs and turns a car's skill into values. A type 1 skill fills one
 * slot of a per-upgrade-type list, and a type 2 skill gives a collision fuel reduction.
 */
using System;
using System.Collections.Generic;

public class SKillManager
{
	private static SKillManager m_instance = new SKillManager();

	private List<SkillConfig> m_configs;

	public static SKillManager Instance
	{
		get
		{
			return m_instance;
		}
	}

	public SKillManager()
	{
		if (m_instance != null)
		{
			HDebug.LogError("Please Call instance to get CarIDConfig");
		}
		else
		{
			this.Init();
		}
	}

	private void Init()
	{
		SkillConfig[] configs = Resourcer.LoadConfig<SkillConfig>("Data/SkillConfig");
		if (configs == null)
		{
			m_configs = null;
			return;
		}
		m_configs = new List<SkillConfig>(configs);
	}

	public SkillConfig GetConfig(int p_skillId)
	{
		return m_configs.Find((SkillConfig p) => p.Id == p_skillId);
	}

	public List<float> GetSkillProperty(string p_carStrId)
	{
		int carSkillId = CarConfigManager.Instance.GetCarSkillId(p_carStrId);
		return GetSkillProperty(carSkillId);
	}

	/// <summary>
	/// Builds one zero per UpgradeType value, then writes a type 1 skill's value into index 7; any
	/// other skill leaves all zeros.
	/// </summary>
	public List<float> GetSkillProperty(int p_skillId)
	{
		List<float> list = new List<float>();
		int length = Enum.GetValues(typeof(UpgradeType)).Length;
		for (int i = 0; i < length; i++)
		{
			list.Add(0f);
		}
		SkillConfig config = GetConfig(p_skillId);
		if (config != null && config.Type == 1)
		{
			list[7] = config.Value;
		}
		return list;
	}

	public float GetSkillCollissionFuelReduceValue(string p_carStrId)
	{
		int carSkillId = CarConfigManager.Instance.GetCarSkillId(p_carStrId);
		SkillConfig config = GetConfig(carSkillId);
		if (config != null && config.Type == 2)
		{
			return config.Value;
		}
		return 0f;
	}
}
