// Stand-in for the Unity engine: SceneManager. The scene is not in the checkout: the one scene is
// "Main", build index 0; loading a scene only logs it.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get { return "Main"; } }
        public int buildIndex { get { return 0; } }
        public bool isLoaded { get { return true; } }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene(); }
        public static void LoadScene(int sceneBuildIndex) { Debug.Log("LoadScene " + sceneBuildIndex); }
        public static void LoadScene(string sceneName) { Debug.Log("LoadScene " + sceneName); }
    }
}
