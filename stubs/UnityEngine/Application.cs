// Part of the Unity engine stand-in: Application, answering as the Android player does.
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class Application
    {
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        /// <summary>
        /// These are fixed values, unlike Unity, which reports the device's own language and
        /// network state.
        /// </summary>
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static int targetFrameRate { get; set; } = -1;
        public static string persistentDataPath { get { return EngineHost.PersistentDataPath; } }
        public static string streamingAssetsPath { get { return EngineHost.StreamingAssetsPath; } }
        public static string loadedLevelName { get { return SceneManager.GetActiveScene().name; } }

        public static AsyncOperation LoadLevelAsync(string levelName) { return SceneManager.LoadSceneAsync(levelName, LoadSceneMode.Single); }
    }
}
