/*
 * Maps channel ids to channel types using the channelConfig table, which an eagerly created
 * singleton loads once. A missing table becomes an empty list, so lookups return an empty string
 * instead of failing. Ids are matched after lowercasing both sides.
 */
using System;
using System.Collections.Generic;

public class ChannelConfig
{ 	
    public string ChannelId;	//渠道Id
    public string ChannelType;	//渠道类型
}

public class ChannelManager
{
	/// <summary>
	/// The static initializer runs the constructor while m_instance is still null, so only that
	/// first instance loads the table.
	/// </summary>
	private static ChannelManager m_instance = new ChannelManager();
    private List<ChannelConfig> m_configs;
    public static ChannelManager Instance { get { return m_instance; } }

    public ChannelManager()
    {
        if (m_instance != null)
        {
            HDebug.LogError("Please Call instance to get CarIDConfig");
            return;
        }
        Init();
    }

    public event Action OnExpChange;
	
	private void Init()
	{
        ChannelConfig[] l_configs = Resourcer.LoadConfig<ChannelConfig>("Data/channelConfig");
        if (l_configs == null)
        {
            m_configs = new List<ChannelConfig>();
            return;
        }
        
        m_configs = new List<ChannelConfig>(l_configs);
    }

    /// 根据渠道Id获取渠道类型
    public string GetChannelTypeById(string p_channelId)
    {
        ChannelConfig l_channelConfig = m_configs.Find((ChannelConfig p) =>
        {
            // Both ids are lowercased, so "ABC" and "abc" match the same row, and the first
            // matching row wins.
            return p.ChannelId.ToLower().Equals(p_channelId.ToLower());
        });

        if (l_channelConfig == null)
        {
            return string.Empty;
        }

        return l_channelConfig.ChannelType;
    }
}
