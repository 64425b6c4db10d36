// The start: the host program that does the Unity player's part. It registers the scenes, loads the first
// one and runs the player loop, reading one command a line from standard input:
//   wait <seconds> | click <path> | key <KeyCode> | hold <KeyCode> | release <KeyCode> | tree [path] | quit
// (tree prints each active object with the text of its Text, and the width of a bar the game sized)
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static class Program
{
    public const string FirstScene = "boot";

    static int Main(string[] args)
    {
        StartServer();
        // GAME_DEVICE_LOGIN=refuse makes the device refuse the login, to see the game's failure path.
        if (Environment.GetEnvironmentVariable("GAME_DEVICE_LOGIN") == "refuse") AndroidDevice.LoginAnswer = "Error";
        Scenes.RegisterAll();
        SceneManager.LoadSceneAsync(FirstScene, LoadSceneMode.Single);
        EngineHost.Step();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            string arg = words.Length > 1 ? words[1].Trim() : null;
            switch (words[0])
            {
                case "quit": EngineHost.SendApplicationQuit(); GameServer.Stop(); return 0;
                case "wait": EngineHost.Run(float.Parse(arg, CultureInfo.InvariantCulture)); break;
                case "click": Click(arg); break;
                case "key": EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true)); EngineHost.Step(); break;
                case "hold": EngineHost.HoldKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true)); break;
                case "release": EngineHost.ReleaseKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true)); break;
                case "tree": Tree(arg); break;
                default: Console.WriteLine($"[Player] unknown command: {words[0]}"); break;
            }
        }
        EngineHost.SendApplicationQuit();
        GameServer.Stop();
        return 0;
    }

    // The game server stand-in runs in this process, on the port of the settings' gameHost.
    internal static void StartServer()
    {
        var settings = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(EngineHost.ResourcesRoot, "GameConfig.json")));
        GameServer.Start(new Uri((string)settings["constantsConfig"]["gameHost"]).Port);
    }

    static void Click(string path)
    {
        var go = path == null ? null : GameObject.Find(path);
        if (go == null) { Console.WriteLine($"[Player] no active object at {path}"); return; }
        // As in Unity, an exception of a click handler is logged and the player goes on.
        try
        {
            if (go.GetComponent<Button>() is Button button) button.onClick.Invoke();
            else if (go.GetComponent<Toggle>() is Toggle toggle) toggle.isOn = !toggle.isOn;
            else { Console.WriteLine($"[Player] {path} has no Button or Toggle"); return; }
        }
        catch (Exception e) { Console.WriteLine(e); }
        EngineHost.Step();
    }

    // Prints the active objects (the "screen") with the text of each Text.
    static void Tree(string path)
    {
        if (path != null)
        {
            var go = GameObject.Find(path);
            if (go == null) Console.WriteLine($"[Player] no active object at {path}");
            else Print(go.transform, 0);
            return;
        }
        foreach (var root in EngineHost.RootObjects)
            if (root.activeSelf) Print(root.transform, 0);
    }

    static void Print(Transform t, int depth)
    {
        var text = t.GetComponent<Text>();
        // A bar (an Image whose width the game set, such as the fuel gauge) shows its width.
        string bar = t.GetComponent<Image>() != null && t is RectTransform rt && rt.sizeDelta.x != 100f ? $" [width {rt.sizeDelta.x.ToString("0.#", CultureInfo.InvariantCulture)}]" : "";
        Console.WriteLine(new string(' ', depth * 2) + t.name + (text != null && !string.IsNullOrEmpty(text.text) ? $" \"{text.text}\"" : "") + bar);
        for (int i = 0; i < t.childCount; i++)
            if (t.GetChild(i).gameObject.activeSelf) Print(t.GetChild(i), depth + 1);
    }
}
