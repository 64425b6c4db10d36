/// <summary>
/// Text and voice clip of a tutorial step.
/// </summary>
public class TutorialVoiceConfig
{
    public int Id;
    public string Title;
    public string Context;
    public string Voice;
}
