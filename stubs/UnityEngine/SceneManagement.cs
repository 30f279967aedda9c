// Stand-in for the Unity engine: scene loading; a load takes effect at the end of the frame.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The scene is built from the host's registered builder at the end of the current frame.</summary>
        public static void LoadScene(string sceneName) => EngineHost.RequestScene(sceneName);
    }
}
