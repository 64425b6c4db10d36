/*
 * Runs the Player through three renames from the map's user-info panel: a first free rename, a
 * second charged one, and a third name holding a banned word. Each rename is a scripted command
 * list, and the printed name and diamond count after each are checked.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class RenameTests
{
    /// <summary>
    /// These are the clicks that open the user-info panel and then its rename dialog; Rename
    /// replays all four steps in order before typing.
    /// </summary>
    private static readonly string[] Open = { "click Map/UICanvas/_mainmap/m_button_userInfo", "wait 1", "click Map/UICanvas/UserInfoPanel/m_updateNameButton", "wait 1" };

    private static string[] Rename(string name)
    {
        // The hint panel is dumped after Yes to capture the charge or refusal message, No closes
        // the dialog, and the last two trees print the name and diamonds that the assertions read.
        return new[] { Open[0], Open[1], Open[2], Open[3], "type Map/UICanvas/UI_ResetName/m_inputField_Name " + name,
            "click Map/UICanvas/UI_ResetName/m_button_Yes", "wait 1", "tree Map/UICanvas/UI_HintPanel(Clone)", "wait 3",
            "click Map/UICanvas/UI_ResetName/m_button_No", "wait 1", "tree Map/UICanvas/_mainmap/m_text_user_name", "tree Map/UICanvas/_mainmap/m_diamondsCount" };
    }

    // From the map's avatar: the first rename is free, the next costs reset_name_price (5) diamonds, and a
    // name holding a banned word (Resources/dirtyword) is refused and costs nothing.
    [Fact]
    public void FirstRenameIsFreeTheNextChargedAndABannedWordRefused()
    {
        string data = PlayerRun.NewDataPath("{\"UserProfileVersion\":5,\"RevisionNumber\":1,\"CompleteTutorials\":[101],\"Diamond\":12}");
        var commands = new System.Collections.Generic.List<string> { "wait 20" };
        commands.AddRange(Rename("Speedy"));
        commands.AddRange(Rename("Rocket"));
        commands.AddRange(Rename("ShitRacer"));
        string output = PlayerRun.Run(data, commands.ToArray());
        // Each Rename ends by dumping the name and diamonds, so TakeLast(3) keeps one match per
        // rename.
        var names = Regex.Matches(output, "m_text_user_name \"(.*)\"").Select(m => m.Groups[1].Value);
        var diamonds = Regex.Matches(output, "m_diamondsCount \"(.*)\"").Select(m => m.Groups[1].Value);

        Assert.Equal(new[] { "Speedy", "Rocket", "Rocket" }, names.TakeLast(3));
        // From 12 diamonds the first rename costs nothing, the second costs 5 (12 - 5 = 7), and
        // the refused third leaves 7.
        Assert.Equal(new[] { "12", "7", "7" }, diamonds.TakeLast(3));
        Assert.Contains("The name holds a word that is not allowed", output);
    }
}
