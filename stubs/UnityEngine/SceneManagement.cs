// Stand-in for UnityEngine.SceneManagement (Unity engine): scenes are built by the builders the host registers.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    // Every load and unload takes effect at the start of the next frame, in the order asked.
    public static class SceneManager
    {
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Loop.pendingLoads.Add(() => Loop.LoadNow(sceneName, mode));
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var op = new AsyncOperation();
            Loop.pendingLoads.Add(() =>
            {
                Loop.LoadNow(sceneName, mode);
                op.done = true;
            });
            return op;
        }

        // Destroys the objects the scene holds.
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            Loop.pendingLoads.Add(() =>
            {
                Loop.UnloadNow(sceneName);
                op.done = true;
            });
            return op;
        }
    }
}
