/// <summary>
/// One speech entry: category Type, shown text, voice clip name and speaker Sex.
/// </summary>
public class GameSpeechConfig
{
    public int Type;

    public string SpeechWord;
    public string SpeechVoice;

    public int Sex;
}
