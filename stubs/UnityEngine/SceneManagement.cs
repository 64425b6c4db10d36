// Part of the Unity engine stand-in: SceneManager; what a scene holds is registered with EngineHost.RegisterScene.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal string m_Name;
        // Unity names a scene after its file: "Scenes/title" is "title".
        public string name { get { return m_Name == null ? "" : m_Name.Substring(m_Name.LastIndexOf('/') + 1); } }
    }

    public class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene { m_Name = EngineHost.s_ActiveScene }; }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            return EngineHost.RequestSceneLoad(sceneName, mode);
        }
    }
}
