using System;
using UnityEngine;

/// <summary>
/// Decides when each tutorial step (HTutorialType) shows, opens and closes the TutorialView, and
/// records passed steps in the profile's CompleteTutorials.
/// </summary>
public class TutorialManager
{
    private static TutorialManager m_instance = new TutorialManager();

    public static TutorialManager Instance
    {
        get { return m_instance; }
    }

    /// <summary>   Raised when a tutorial step is over.   **/
    public event Action OnTutorialOver;

    /// <summary>   Set by LoadingManager: whether the next scene shows the next race.   **/
    public bool HasNextRace;

    /// <summary>   Set when the cap tutorial race is forced at map load.   **/
    public bool Is_Tutorial_Cap;

    public bool IsNewsFinish;

    public bool IsWorldMapLoadFinish;

    public bool IsShowEndlessCountDownTutorial;

    /// <summary>   Targets the endless tutorials point at, registered by the objects themselves.   **/
    public GameObject Tutorial_Car_Boss;

    public GameObject Tutorial_Car_Coming;

    public GameObject Tutorial_Score_Coin;

    private const string TUTORIAL_PANEL = "UI/UI_Tutorial";

    private TutorialView m_view;

    private TutorialVoiceConfig[] m_configs;

    /// <summary>   The San Francisco cup step is under way: the cup tutorial race is passed, that step is not.   **/
    public bool Is_San_Francisco
    {
        get { return IsTutorialPassed(HTutorialType.Tutorial_Cap) && !IsTutorialPassed(HTutorialType.Tutorial_Cap_San_Francisco); }
    }

    /// <summary>   The steps of the tutorial layout (the TutorialView prefab).   **/
    private HTutorialData[] Steps
    {
        get
        {
            GameObject prefab = Resources.Load<GameObject>(TUTORIAL_PANEL);
            HTutorial layout = prefab == null ? null : prefab.GetComponent<HTutorial>();
            return layout == null || layout.tutorialData == null ? new HTutorialData[0] : layout.tutorialData;
        }
    }

    public bool IsTutorialPassed(HTutorialType type)
    {
        return UserProfilePersistence.Instance.UserProfile.CompleteTutorials.Contains(type);
    }

    /// <summary>   Tutorials run while the layout holds a step the player has not passed.   **/
    public bool IsTutorialEnable()
    {
        return Array.Exists(Steps, delegate(HTutorialData it) { return !IsTutorialPassed((HTutorialType)it.type); });
    }

    public bool IsTutorialForce()
    {
        return !ActivityManager.instance.IsSwitchOpen(ChannelSwitchType.Canncel_Tutorial_Force);
    }

    /// <summary>
    /// Shows the step unless it is passed, has no layout, or another step is still showing (the
    /// next one follows on OnTutorialOver).
    /// </summary>
    public void TryShowTutorial(HTutorialType type)
    {
        if (!IsTutorialEnable() || IsTutorialPassed(type)
            || !Array.Exists(Steps, delegate(HTutorialData it) { return it.type == (int)type; }))
        {
            return;
        }
        if (m_view != null && !m_view.CanShowNextTutorial && m_view.currentData != null)
        {
            return;
        }
        if (m_view == null)
        {
            GameObject canvas = HUIManager.Instance.FindUICanvas();
            GameObject go = Resourcer.LoadGameObject(TUTORIAL_PANEL, canvas == null ? null : canvas.transform);
            if (go == null)
            {
                return;
            }
            m_view = go.GetComponent<TutorialView>();
        }
        m_view.transform.SetAsLastSibling();
        m_view.Show(type);
    }

    /// <summary>
    /// Records the step in the profile (isRecord) and closes its view (isClear). The next-race step
    /// of the forced tutorial race ends the cap tutorial itself.
    /// </summary>
    public void OverTutorial(HTutorialType type, bool isClear, bool isRecord)
    {
        // A new view reports its empty previous type (0) on its first Show: nothing to record.
        if (isRecord && Enum.IsDefined(typeof(HTutorialType), type) && !IsTutorialPassed(type))
        {
            UserProfilePersistence.Instance.UserProfile.CompleteTutorials.Add(type);
            if (type == HTutorialType.Tutorial_Cap_NextRace && Is_Tutorial_Cap && !IsTutorialPassed(HTutorialType.Tutorial_Cap))
            {
                Is_Tutorial_Cap = false;
                UserProfilePersistence.Instance.UserProfile.CompleteTutorials.Add(HTutorialType.Tutorial_Cap);
            }
            UserProfilePersistence.Instance.CommitProfile(false);
        }
        if (isClear && m_view != null && m_view.currentData != null && m_view.currentData.type == (int)type)
        {
            HideTutorial();
        }
    }

    public void ReOpenTutorial(HTutorialType type)
    {
        UserProfilePersistence.Instance.UserProfile.CompleteTutorials.Remove(type);
    }

    public void TriggerHideTutorial(HTutorialType type)
    {
        if (m_view != null && m_view.currentData != null && m_view.currentData.type == (int)type)
        {
            m_view.HideTutorial(true);
        }
    }

    /// <summary>   Closes the view, then shows the step it names as next, and tells the screens.   **/
    public void HideTutorial()
    {
        if (m_view == null)
        {
            return;
        }
        HTutorialData data = m_view.currentData;
        UnityEngine.Object.Destroy(m_view.gameObject);
        m_view = null;
        if (data != null && data.nextType > 0)
        {
            TryShowTutorial((HTutorialType)data.nextType);
        }
        OnTutorialOver.SafeCall();
    }

    /// <summary>
    /// Shows the first world-map step not yet passed, once the cup tutorial race is passed: the
    /// San Francisco cup step, then the arena, ladder and endless buttons once they are open.
    /// </summary>
    public void CheckWorldMapTutorial()
    {
        if (!IsTutorialEnable() || !IsTutorialPassed(HTutorialType.Tutorial_Cap))
        {
            return;
        }
        if (!IsTutorialPassed(HTutorialType.Tutorial_Cap_San_Francisco))
        {
            TryShowTutorial(HTutorialType.Tutorial_Cap_San_Francisco);
        }
        else if (ArenaManager.Instance.CanOpenArena() && !IsTutorialPassed(HTutorialType.Tutorial_Cap_Arena))
        {
            TryShowTutorial(HTutorialType.Tutorial_Cap_Arena);
        }
        else if (LadderManager.Instance.IsLadderOpen() && !IsTutorialPassed(HTutorialType.Tutorial_Cap_Ladder))
        {
            TryShowTutorial(HTutorialType.Tutorial_Cap_Ladder);
        }
        else if (!IsTutorialPassed(HTutorialType.Tutorial_Cap_Endless))
        {
            TryShowTutorial(HTutorialType.Tutorial_Cap_Endless);
        }
    }

    public void OnTutorialViewDestroy(TutorialView view)
    {
        if (m_view == view) m_view = null;
    }

    /// <summary>   The camera that draws the UI canvas, or null for an overlay canvas.   **/
    public Camera FindUICamera()
    {
        GameObject canvas = HUIManager.Instance.FindUICanvas();
        Canvas uiCanvas = canvas == null ? null : canvas.GetComponentInParent<Canvas>();
        return uiCanvas == null ? null : uiCanvas.worldCamera;
    }

    public TutorialVoiceConfig GetTutorialConfig(int id)
    {
        if (m_configs == null)
        {
            m_configs = Resourcer.LoadConfig<TutorialVoiceConfig>("Data/TutorialVoiceConfig") ?? new TutorialVoiceConfig[0];
        }
        return Array.Find(m_configs, delegate(TutorialVoiceConfig it) { return it.Id == id; });
    }
}
