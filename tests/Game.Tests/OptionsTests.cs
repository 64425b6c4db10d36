using System.IO;
using Newtonsoft.Json.Linq;
using Xunit;

public class OptionsTests
{
    private const string OpenOptions = "click Map/UICanvas/_mainmap/m_ui_tween_optionMenu/Options";

    // Each option of the map's options panel, switched, is kept in the profile and shown again after a
    // restart: music, SFX and speech off, the classic tune and the retro pixel camera on, speeds in mph,
    // English chosen (the options commit the profile when they open again).
    [Fact]
    public void OptionsAreKeptAfterARestart()
    {
        string data = PlayerRun.NewDataPath("{\"UserProfileVersion\":5,\"RevisionNumber\":1,\"CompleteTutorials\":[101,182]}");
        PlayerRun.Run(data, "wait 20", OpenOptions, "click Map/UICanvas/Options/Music/On", "click Map/UICanvas/Options/SFX/On",
            "click Map/UICanvas/Options/Speech/On", "click Map/UICanvas/Options/ClassicTune/Off", "click Map/UICanvas/Options/RetroMode/Off",
            "click Map/UICanvas/Options/Units/m_miles", "click Map/UICanvas/Options/Language/m_english",
            "click Map/UICanvas/Options/Back", "wait 1", OpenOptions, "wait 1");
        string after = PlayerRun.Run(data, "wait 20", OpenOptions, "wait 1", "tree Map/UICanvas/Options", "tree Map/CameraModeController");

        var profile = JObject.Parse((string)JObject.Parse(File.ReadAllText(Path.Combine(data, "PlayerPrefs.json")))["user_profile"]);
        Assert.Equal((false, false, false, true, true, 1, "en"), ((bool)profile["MusicOn"], (bool)profile["SFXOn"], (bool)profile["SpeechOn"],
            (bool)profile["ClassicTuneOn"], (bool)profile["PixelCameraOn"], (int)profile["FavoriteSpeedUnity"], (string)profile["SelectedLanguage"]));
        string shown = after.Substring(after.LastIndexOf("Options\n"));
        foreach (string option in new[] { "Music", "SFX", "Speech" })
            Assert.Contains(option + "\n    Off\n", shown);
        Assert.Contains("m_pixelCamera", shown);
    }
}
