// Stand-in for UnityEngine.SceneManagement. Not the real engine: scenes are builders that the
// host registers with Engine.RegisterScene, loaded at the end of the frame.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
        public string name;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene { buildIndex = Engine.activeScene, name = Engine.SceneName(Engine.activeScene) };
        }

        public static void LoadScene(int sceneBuildIndex) { Engine.RequestScene(sceneBuildIndex); }
        public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName); }
    }
}
