// Stand-in for UnityEngine.SceneManagement: scenes are builder methods registered with StandIn.Scenes; loads run at the end of the frame.
using UnityEngine.Events;
using StandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal SceneData data;

        internal Scene(SceneData data) { this.data = data; }

        public string name { get { return data != null ? data.name : null; } }
        public int buildIndex { get { return data != null ? data.buildIndex : -1; } }
        public bool isLoaded { get { return data != null && data.loaded; } }
        public bool IsValid() { return data != null; }

        public override string ToString() { return name ?? "(no scene)"; }
    }

    public class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static void ClearEvents() { sceneLoaded = null; }

        internal static void RaiseSceneLoaded(SceneData scene, LoadSceneMode mode)
        {
            UnityAction<Scene, LoadSceneMode> handlers = sceneLoaded;
            if (handlers == null) return;
            foreach (UnityAction<Scene, LoadSceneMode> h in handlers.GetInvocationList())
            {
                try { h(new Scene(scene), mode); }
                catch (System.Exception e) { Engine.ReportException(e); }
            }
        }

        public static void LoadScene(int sceneBuildIndex) { Scenes.Queue(null, sceneBuildIndex, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { Scenes.Queue(null, sceneBuildIndex, mode); }
        public static void LoadScene(string sceneName) { Scenes.Queue(sceneName, -1, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Scenes.Queue(sceneName, -1, mode); }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return Scenes.Unload(sceneName); }

        public static Scene GetActiveScene() { return new Scene(Scenes.Active); }
        public static int sceneCount { get { return Scenes.Loaded.Count; } }
        public static Scene GetSceneAt(int index) { return new Scene(Scenes.Loaded[index]); }
    }
}
