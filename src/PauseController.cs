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

    public void OnResumeClick()
    {
        throw new NotImplementedException();
    }

    public void OnRetryClick()
    {
        throw new NotImplementedException();
    }

    public void OnControlsClick()
    {
        throw new NotImplementedException();
    }

    public void OnQuitClick()
    {
        throw new NotImplementedException();
    }

    public void OnToggleSound(bool p_isOn)
    {
        throw new NotImplementedException();
    }

    public void OnToggleEffects(bool p_isOn)
    {
        throw new NotImplementedException();
    }
}
