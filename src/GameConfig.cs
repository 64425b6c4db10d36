using System;

/// <summary>
/// Global settings of the build: channel, environment and server hosts. isInited turns true once
/// the settings are read; the start-up scenes wait for it.
/// </summary>
public class GameConfig
{
    private static GameConfig m_instance;

    /// <summary>Created and started on first use.</summary>
    public static GameConfig instance
    {
        get
        {
            if (m_instance == null)
            {
                GameConfig config = new GameConfig();
                config.Init();
                m_instance = config;
            }
            return m_instance;
        }
    }

    public bool isInited;
    public Channel channel;
    public string nativeChannel;
    public string userId;
    public int supportLowestVersonCode;
    public GameConstantsConfig constantsConfig;

    public DeliverEnvironment environment
    {
        get { return constantsConfig.environment; }
    }

    /// <summary>Reads the settings file and sets isInited.</summary>
    private void Init()
    {
        throw new NotImplementedException();
    }
}
