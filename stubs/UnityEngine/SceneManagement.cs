// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes built by code that the host registers.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    internal class SceneData
    {
        public readonly string Name;
        public readonly List<GameObject> Roots = new List<GameObject>();
        public bool Loaded;
        public SceneData(string name) { Name = name; }
    }

    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal readonly SceneData Data;
        internal Scene(SceneData data) { Data = data; }
        public string name => Data?.Name;
        public bool isLoaded => Data != null && Data.Loaded;
        public bool IsValid() => Data != null;
        /// <summary>
        /// Unity throws when the scene is invalid or not loaded; this stub returns an empty array
        /// for a default Scene and gives the roots whether or not the scene is loaded.
        /// </summary>
        public GameObject[] GetRootGameObjects() => Data?.Roots.Where(r => !r.Destroyed).ToArray() ?? new GameObject[0];
        public static bool operator ==(Scene a, Scene b) => a.Data == b.Data;
        public static bool operator !=(Scene a, Scene b) => a.Data != b.Data;
        public override bool Equals(object o) => o is Scene s && s.Data == Data;
        public override int GetHashCode() => Data?.GetHashCode() ?? 0;
    }

    public static class SceneManager
    {
        public static int sceneCount => Host.Scenes.Count;
        public static Scene GetSceneAt(int index) => new Scene(Host.Scenes[index]);
        public static Scene GetActiveScene() => new Scene(Host.ActiveScene);

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) =>
            LoadSceneAsync(sceneName, mode);

        /// <summary>The load happens at the start of the next frame, as the engine's does.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var op = new AsyncOperation();
            Host.PendingSceneOps.Add(() =>
            {
                Host.LoadSceneNow(sceneName, mode);
                op.isDone = true;
            });
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var op = new AsyncOperation();
            Host.PendingSceneOps.Add(() =>
            {
                if (scene.isLoaded)
                    Host.UnloadSceneNow(scene.Data);
                op.isDone = true;
            });
            return op;
        }
    }
}
