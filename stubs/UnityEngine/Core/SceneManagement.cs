// Stand-in for UnityEngine.SceneManagement (Unity scene loading): scenes are builder methods registered with Stubs.Engine.RegisterScene.
using Stubs;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1,
    }

    public struct Scene
    {
        internal readonly Engine.SceneData data;

        internal Scene(Engine.SceneData data) => this.data = data;

        public string name => data?.name;
        public bool isLoaded => data != null && data.loaded;

        public override string ToString() => name ?? "(invalid scene)";
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene(Engine.ActiveSceneData);

        // Completes at the start of the next frame, as in Unity.
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        public static void LoadScene(string sceneName, LoadSceneMode mode) => Engine.RequestLoad(sceneName, mode, async: false);

        // isDone turns true two frames later (progress 0.9 after one frame), if allowSceneActivation is left true.
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Engine.RequestLoad(sceneName, mode, async: true);

        public static AsyncOperation UnloadSceneAsync(string sceneName) => Engine.RequestUnload(sceneName);
    }
}
