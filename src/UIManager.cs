using UnityEngine;

/// <summary>
/// Race-scene UI: holds the in-game UI root and the controllers of its views (HUD, pause,
/// confirmation, results, speech, minimap, controls). Each controller finds its view under the
/// root by its path.
/// </summary>
public class UIManager : MonoBehaviour
{
    [SerializeField]
    private Transform m_ingameUITransform;

    public Transform IngameUITransform
    {
        get { return m_ingameUITransform; }
    }

    public HudController HUD { get; private set; }
    public PauseController Pause { get; private set; }
    public ConfirmationController Confirmation { get; private set; }
    public ResultsRewardsController ResultsRewards { get; private set; }
    public SpeechController Speech { get; private set; }
    public OtherSpeechController OtherSpeech { get; private set; }

    private MinimapController m_minimap;
    private ControlsController m_controls;

    private void Awake()
    {
        HUD = ComponentFactory<HudController>.Get(transform);
        Pause = ComponentFactory<PauseController>.Get(transform);
        Confirmation = ComponentFactory<ConfirmationController>.Get(transform);
        ResultsRewards = ComponentFactory<ResultsRewardsController>.Get(transform);
        Speech = ComponentFactory<SpeechController>.Get(transform);
        OtherSpeech = ComponentFactory<OtherSpeechController>.Get(transform);
        m_minimap = ComponentFactory<MinimapController>.Get(transform);
        m_controls = ComponentFactory<ControlsController>.Get(transform);
    }
}
