// The start: the host program that does the Unity player's part. It registers the scenes, loads the first
// one and runs the player loop, reading one command a line from standard input:
//   wait <seconds> | click <path> | key <KeyCode> | hold <KeyCode|path> | release <KeyCode|path> | tree [path] | type <path> <text> | quit
// (tree prints each active object with the text of its Text, the width of a bar the game sized and an audio source's clip)
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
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
                case "quit": EngineHost.SendApplicationQuit(); StopServer(); return 0;
                case "wait": EngineHost.Run(float.Parse(arg, CultureInfo.InvariantCulture)); break;
                case "click": Click(arg); break;
                case "key": EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true)); EngineHost.Step(); break;
                case "hold" when arg.Contains('/'): Press(arg, true); break;
                case "release" when arg.Contains('/'): Press(arg, false); break;
                case "hold": EngineHost.HoldKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true)); break;
                case "release": EngineHost.ReleaseKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true)); break;
                case "tree": Tree(arg); break;
                case "type": Type(arg); break;
                default: Console.WriteLine($"[Player] unknown command: {words[0]}"); break;
            }
        }
        EngineHost.SendApplicationQuit();
        StopServer();
        return 0;
    }

    // The game server stand-in runs in this process, on the port of the settings' gameHost.
    internal static void StartServer()
    {
        var settings = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(EngineHost.ResourcesRoot, "GameConfig.json")));
        GameServer.Start(new Uri((string)settings["constantsConfig"]["gameHost"]).Port);
        GameServer.LoadAccounts(ServerFile);
    }

    // The server's accounts are kept beside the device's data, so a restart finds them again.
    static string ServerFile { get { return Path.Combine(EngineHost.PersistentDataPath, "game-server.json"); } }

    static void StopServer()
    {
        GameServer.SaveAccounts(ServerFile);
        GameServer.Stop();
    }

    static void Click(string path)
    {
        var go = path == null ? null : Find(path);
        if (go == null) { Console.WriteLine($"[Player] no active object at {path}"); return; }
        // A click reaches the object's Button (or Toggle) and its click trigger alike; as in Unity, an exception
        // of a click handler is logged and the player goes on.
        var trigger = go.GetComponent<UnityEngine.EventSystems.EventTrigger>();
        if (go.GetComponent<Button>() == null && go.GetComponent<Toggle>() == null && trigger == null) { Console.WriteLine($"[Player] {path} has no Button, Toggle or EventTrigger"); return; }
        // The pointer taps the object's place on the screen, as its canvas camera shows it: down in one frame, up in
        // the next. As in Unity, the click is raised on the release, after that frame's updates, so a view that the
        // click opens does not see the release.
        var camera = go.GetComponentInParent<Canvas>()?.worldCamera;
        EngineHost.Tap(camera != null ? camera.WorldToScreenPoint(go.transform.position) : go.transform.position);
        try { trigger?.OnPointerDown(new PointerEventData(null)); }
        catch (Exception e) { Console.WriteLine(e); }
        EngineHost.Step();
        EngineHost.Step();
        try
        {
            // The trigger's pointer up, then the click: the Button's (or the Toggle's flip) and the trigger's.
            trigger?.OnPointerUp(new PointerEventData(null));
            if (go.GetComponent<Button>() is Button button) button.onClick.Invoke();
            else if (go.GetComponent<Toggle>() is Toggle toggle) toggle.isOn = !toggle.isOn;
            trigger?.OnPointerClick(new PointerEventData(null));
        }
        catch (Exception e) { Console.WriteLine(e); }
        EngineHost.Step();
    }

    // A finger held on (or lifted from) the object at path: its EventTrigger's pointer down (or up) entries.
    static void Press(string path, bool down)
    {
        var trigger = Find(path)?.GetComponent<EventTrigger>();
        if (trigger == null) { Console.WriteLine($"[Player] no active EventTrigger at {path}"); return; }
        try
        {
            if (down) trigger.OnPointerDown(new PointerEventData(null));
            else trigger.OnPointerUp(new PointerEventData(null));
        }
        catch (Exception e) { Console.WriteLine(e); }
        EngineHost.Step();
    }

    // Types text into the InputField at path (or the Text an input field shows), as the player would.
    static void Type(string arg)
    {
        var words = (arg ?? "").Split(' ', 2);
        var go = Find(words[0]);
        var field = go?.GetComponent<InputField>();
        var label = go?.GetComponent<Text>();
        if (field == null && label == null) { Console.WriteLine($"[Player] no InputField or Text at {words[0]}"); return; }
        if (field != null) field.text = words.Length > 1 ? words[1] : "";
        else label.text = words.Length > 1 ? words[1] : "";
        EngineHost.Step();
    }

    // GameObject.Find, where the last name may end in [n]: the n-th (from 0) active object of that name
    // under the same parent (copies of one prefab share their name).
    static GameObject Find(string path)
    {
        var m = System.Text.RegularExpressions.Regex.Match(path, @"^(.*)/([^/]+)\[(\d+)\]$");
        if (!m.Success) return GameObject.Find(path);
        var parent = GameObject.Find(m.Groups[1].Value);
        if (parent == null) return null;
        int n = int.Parse(m.Groups[3].Value);
        for (int i = 0; i < parent.transform.childCount; i++)
        {
            var child = parent.transform.GetChild(i).gameObject;
            if (child.activeSelf && child.name == m.Groups[2].Value && n-- == 0) return child;
        }
        return null;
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
        // An audio source shows the clip the game gave it (music, speech voice): placeholder clips are silent.
        var source = t.GetComponent<AudioSource>();
        string clip = source != null && source.clip != null ? $" [clip {source.clip.name}]" : "";
        Console.WriteLine(new string(' ', depth * 2) + t.name + (text != null && !string.IsNullOrEmpty(text.text) ? $" \"{text.text}\"" : "") + bar + clip);
        for (int i = 0; i < t.childCount; i++)
            if (t.GetChild(i).gameObject.activeSelf) Print(t.GetChild(i), depth + 1);
    }
}
