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

    /// <summary>   The San Francisco cup step is under way: the cup tutorial race is passed, that step is not.   **/
    public bool Is_San_Francisco
    {
        get { return IsTutorialPassed(HTutorialType.Tutorial_Cap) && !IsTutorialPassed(HTutorialType.Tutorial_Cap_San_Francisco); }
    }

    public bool IsTutorialPassed(HTutorialType type)
    {
        return UserProfilePersistence.Instance.UserProfile.CompleteTutorials.Contains(type);
    }

    public bool IsTutorialEnable()
    {
        throw new NotImplementedException();
    }

    public bool IsTutorialForce()
    {
        return !ActivityManager.instance.IsSwitchOpen(ChannelSwitchType.Canncel_Tutorial_Force);
    }

    public void TryShowTutorial(HTutorialType type)
    {
        throw new NotImplementedException();
    }

    public void OverTutorial(HTutorialType type, bool isClear, bool isRecord)
    {
        throw new NotImplementedException();
    }

    public void ReOpenTutorial(HTutorialType type)
    {
        throw new NotImplementedException();
    }

    public void TriggerHideTutorial(HTutorialType type)
    {
        throw new NotImplementedException();
    }

    public void HideTutorial()
    {
        throw new NotImplementedException();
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

    public void OnTutorialViewDestroy()
    {
        throw new NotImplementedException();
    }

    public Camera FindUICamera()
    {
        throw new NotImplementedException();
    }

    public TutorialVoiceConfig GetTutorialConfig(int id)
    {
        throw new NotImplementedException();
    }
}
