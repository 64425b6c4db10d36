using UnityEngine;

/// <summary>
/// Controller of the speech bubble that follows another car (the boss car's lines).
/// </summary>
public class OtherSpeechController : BaseController
{
    protected override string m_path
    {
        get { return "OtherSpeech"; }
    }

    protected OtherSpeechView m_view
    {
        get { return base.m_view as OtherSpeechView; }
    }

    public void DisplayMessage(string p_key, Transform p_speaker, float p_speechTime)
    {
        m_view.DisplayOtherMessage(p_key, p_speaker, p_speechTime);
    }
}
