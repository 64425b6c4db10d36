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

    public bool Is_San_Francisco
    {
        get { throw new NotImplementedException(); }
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
        throw new NotImplementedException();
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

    public void CheckWorldMapTutorial()
    {
        throw new NotImplementedException();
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
