using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit.Abstractions;

/// <summary>
/// Runs a test that starts the game in a process of its own, as a phone runs the app: the game's singletons
/// live for a whole process, so two starts in one process would share them. A test begins with
/// <c>if (Isolated.Elsewhere(this)) return;</c>: in the test runner that starts this assembly again on that
/// one test (its Main below) and fails with the child's output when the child fails.
/// </summary>
public static class Isolated
{
    public static bool InChild { get { return Environment.GetEnvironmentVariable("GAME_TEST_CHILD") == "1"; } }

    public static bool Elsewhere(object test, [CallerMemberName] string method = null)
    {
        if (InChild) return false;
        var start = new ProcessStartInfo("dotnet", $"exec \"{Assembly.GetExecutingAssembly().Location}\" {test.GetType().FullName} {method}")
        {
            RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false, WorkingDirectory = AppContext.BaseDirectory,
        };
        start.Environment["GAME_TEST_CHILD"] = "1";
        using (Process p = Process.Start(start))
        {
            var error = p.StandardError.ReadToEndAsync();
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            if (p.ExitCode != 0) throw new Exception($"{method} failed in its process:\n{error.Result}\n{Tail(output)}");
        }
        return true;
    }

    /// <summary>
    /// Starts the game as the Player does, on a new device holding the saved profile (PlayerPrefs user_profile),
    /// with the server stand-in, and runs it to the map.
    /// </summary>
    public static void StartAtMap(string userProfile)
    {
        EngineHost.Reset();
        EngineHost.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        PlayerPrefs.SetInt("CacheVersionCode", 37);
        PlayerPrefs.SetString("user_profile", userProfile);
        Program.StartServer();
        Scenes.RegisterAll();
        SceneManager.LoadSceneAsync(Program.FirstScene, LoadSceneMode.Single);
        EngineHost.Run(30);
        Xunit.Assert.Equal("map", SceneManager.GetActiveScene().name);
    }

    static string Tail(string s) { return s.Length > 4000 ? s.Substring(s.Length - 4000) : s; }

    // The child: runs one test method (constructor, method, Dispose) and exits 1 on a failure.
    public static int Main(string[] args)
    {
        object test = null;
        try
        {
            Type type = Assembly.GetExecutingAssembly().GetType(args[0]);
            test = Activator.CreateInstance(type, type.GetConstructors()[0].GetParameters().Length == 0 ? new object[0] : new object[] { new ConsoleOutput() });
            type.GetMethod(args[1]).Invoke(test, null);
            return 0;
        }
        catch (Exception e)
        {
            Console.Error.WriteLine((e as TargetInvocationException)?.InnerException ?? e);
            return 1;
        }
        finally
        {
            (test as IDisposable)?.Dispose();
        }
    }

    sealed class ConsoleOutput : ITestOutputHelper
    {
        public void WriteLine(string message) { Console.WriteLine(message); }
        public void WriteLine(string format, params object[] args) { Console.WriteLine(format, args); }
    }
}
