using System;

/// <summary>
/// Controller of the in-race pause menu.
/// </summary>
public class PauseController : BaseController
{
    protected override string m_path
    {
        get { return "Pause"; }
    }

    protected PauseView m_view
    {
        get { return base.m_view as PauseView; }
    }

    // Seconds of the resume countdown.
    private const float RESUME_WAIT = 3f;

    /// <summary>   Hides the pause screen; the race goes on after the resume countdown.   **/
    public void OnResumeClick()
    {
        Hide();
        RRApplication.Instance.UI.HUD.OnResumeClick(RESUME_WAIT);
    }

    public void OnRetryClick()
    {
        RRApplication.Instance.RetryGame();
    }

    public void OnControlsClick()
    {
        ComponentFactory<ControlsController>.Get(transform.parent).Show();
    }

    public void OnQuitClick()
    {
        RRApplication.Instance.QuitGame();
    }

    /// <summary>   Music on or off, heard at once and kept in the profile.   **/
    public void OnToggleSound(bool p_isOn)
    {
        UserProfilePersistence.Instance.SetMusic(p_isOn);
        AudioManager.SetMusic(p_isOn);
    }

    /// <summary>   Sound effects on or off, heard at once and kept in the profile.   **/
    public void OnToggleEffects(bool p_isOn)
    {
        UserProfilePersistence.Instance.SetSFX(p_isOn);
        AudioManager.SetSFX(p_isOn);
    }
}
