using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;

/// <summary>
/// Runs the Player in its own process (the game's singletons live for a whole process, as on a phone) with a
/// profile past the tutorial, feeds it commands and returns what it printed.
/// </summary>
public static class PlayerRun
{
    public const string PastTutorial = "{\"UserProfileVersion\":5,\"RevisionNumber\":1,\"CompleteTutorials\":[101]}";

    /// <summary>A new persistent data folder holding PlayerPrefs with the given profile.</summary>
    public static string NewDataPath(string profileJson = PastTutorial)
    {
        string path = Path.Combine(Path.GetTempPath(), "player-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(path);
        File.WriteAllText(Path.Combine(path, "PlayerPrefs.json"), Newtonsoft.Json.JsonConvert.SerializeObject(
            new { CacheVersionCode = 37, user_profile = profileJson }));
        return path;
    }

    public static string Run(string dataPath, params string[] commands)
    {
        var start = new ProcessStartInfo("dotnet", "exec \"" + Path.Combine(AppContext.BaseDirectory, "Player.dll") + "\"")
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false,
            WorkingDirectory = AppContext.BaseDirectory,
        };
        start.Environment["GAME_PERSISTENT_DATA_PATH"] = dataPath;
        using (Process p = Process.Start(start))
        {
            var output = p.StandardOutput.ReadToEndAsync();
            p.StandardInput.Write(string.Join("\n", commands) + "\nquit\n");
            p.StandardInput.Close();
            p.WaitForExit(120000);
            return output.Result;
        }
    }

    /// <summary>The text shown by the last `tree` line for the object named name ("" when it has none, null when absent).</summary>
    public static string Shown(string output, string name)
    {
        MatchCollection m = Regex.Matches(output, "^ *" + Regex.Escape(name) + "(?: \"(.*)\")?$", RegexOptions.Multiline);
        return m.Count == 0 ? null : m[m.Count - 1].Groups[1].Value;
    }
}
