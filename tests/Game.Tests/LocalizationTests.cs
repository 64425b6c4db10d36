using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

// The texts: every literal key that src passes to Localize has a text in both tables (read from the sources,
// without starting the game), and a language the options offer without a table of its own (French) shows
// the default table's texts instead of the keys.
public class LocalizationTests
{
    [Fact]
    public void EveryLiteralKeyHasATextInBothTables()
    {
        string src = Path.GetFullPath(Path.Combine(Here(), "../../src"));
        var keys = Directory.GetFiles(src, "*.cs", SearchOption.AllDirectories)
            .SelectMany(f => Regex.Matches(File.ReadAllText(f), "Localize\\s*\\(\\s*\"([^\"]+)\"\\s*\\)").Select(m => m.Groups[1].Value))
            .Distinct().ToList();
        Assert.True(keys.Count > 250, keys.Count + " keys found");
        foreach (string table in new[] { "tw", "en" })
        {
            JObject texts = JObject.Parse(File.ReadAllText(Path.Combine(src, "Resources/Localization", table + ".json")));
            Assert.Equal(new string[0], keys.Where(k => texts[k] == null).Select(k => table + ": " + k));
        }
    }

    [Fact]
    public void ALanguageWithoutATableShowsTheDefaultTexts()
    {
        if (Isolated.Elsewhere(this)) return;
        TextLocalization.SelectLanguage("fr");
        Assert.Equal(("fr", "Next", "km/h"), (TextLocalization.CurrentLanguage, TextLocalization.Localize("next"), TextLocalization.Localize("kilometersperhour_abbreviation")));
    }

    static string Here([CallerFilePath] string path = null) { return Path.GetDirectoryName(path); }
}
