using System;
using System.Collections;
using Branevia.Utilities;

/// <summary>
/// Global settings of the build: channel, environment and server hosts. isInited turns true once
/// the settings are read; the start-up scenes wait for it.
/// </summary>
public class GameConfig
{
    /// <summary>The settings file under Resources (a JSON object of the fields below).</summary>
    private const string SETTINGS_PATH = "GameConfig";

    private static GameConfig m_instance;

    /// <summary>Created and started on first use.</summary>
    public static GameConfig instance
    {
        get
        {
            if (m_instance == null)
            {
                // Set before Init: the SDK and switch setup read GameConfig.instance back. A failed
                // Init leaves no half-made instance, so every later use fails the same way.
                m_instance = new GameConfig();
                try { m_instance.Init(); }
                catch { m_instance = null; throw; }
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

    /// <summary>
    /// Reads the settings file, loads the switches and starts the platform SDK, then reads the
    /// channel switch file from StreamingAssets; isInited turns true when that is done.
    /// </summary>
    private void Init()
    {
        GameConfig settings = Resourcer.LoadObjectConfig<GameConfig>(SETTINGS_PATH);
        if (settings == null || settings.constantsConfig == null)
            throw new InvalidOperationException("[GameConfig] Resources/" + SETTINGS_PATH + " is missing or has no constantsConfig");

        channel = settings.channel;
        nativeChannel = settings.nativeChannel;
        userId = settings.userId;
        supportLowestVersonCode = settings.supportLowestVersonCode;
        constantsConfig = settings.constantsConfig;

        // The profile's obfuscated ints are saved as plain numbers.
        LitJson.JsonMapper.RegisterExporter<int32_1>((v, w) => w.Write((int)v));
        LitJson.JsonMapper.RegisterExporter<int32_2>((v, w) => w.Write((int)v));
        LitJson.JsonMapper.RegisterExporter<int32_3>((v, w) => w.Write((int)v));
        LitJson.JsonMapper.RegisterImporter<int, int32_1>(v => v);
        LitJson.JsonMapper.RegisterImporter<int, int32_2>(v => v);
        LitJson.JsonMapper.RegisterImporter<int, int32_3>(v => v);

        HSwitchManager.Instance.Init();
        HSDKManager.Init();
        CoroutineTools.Invoke(LoadStreamingFiles);
    }

    private IEnumerator LoadStreamingFiles()
    {
        yield return HChannelSwitchManager.Instance.GetStreamingFile();
        isInited = true;
    }
}
