// Stand-in for UnityEngine.SceneManagement: loading a scene ends the old scene's objects and asks the host (EngineLoop.SceneBuilder) for the new one's start components.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal int handle;
        internal string sceneName;
        internal int index;

        public string name => sceneName;
        public int buildIndex => index;
        public bool IsValid() => handle != 0;

        public GameObject[] GetRootGameObjects()
        {
            int h = handle;
            // A scene that is not loaded gives an empty array here; Unity throws an
            // ArgumentException for it.
            return EngineLoop.AllGameObjects().Where(g => g.transform.parent == null && g.scene.handle == h).ToArray();
        }

        public override bool Equals(object o) => o is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        static int nextHandle = 1;
        internal static readonly List<Scene> loaded = new List<Scene>();
        static Scene active;
        internal static Scene DontDestroyOnLoadScene = new Scene { handle = -1, sceneName = "DontDestroyOnLoad", index = -1 };

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        public static int sceneCount => loaded.Count;

        public static Scene GetActiveScene() => active;
        public static Scene GetSceneAt(int index) => loaded[index];

        public static Scene GetSceneByBuildIndex(int buildIndex)
        {
            Scene s = loaded.FirstOrDefault(x => x.buildIndex == buildIndex);
            if (s.IsValid()) return s;
            return buildIndex >= 0 && buildIndex < EngineLoop.Scenes.Count
                ? new Scene { sceneName = EngineLoop.Scenes[buildIndex], index = buildIndex }
                : default;
        }

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(EngineLoop.Scenes[sceneBuildIndex], LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => LoadScene(EngineLoop.Scenes[sceneBuildIndex], mode);

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            CheckName(sceneName);
            EngineLoop.PendingSceneLoads.Enqueue(() => DoLoad(sceneName, mode));
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(EngineLoop.Scenes[sceneBuildIndex], LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            CheckName(sceneName);
            var op = new AsyncOperation();
            bool queued = false;
            // Loading takes a few frames: progress climbs to 0.9 and waits there for allowSceneActivation.
            op.Tick = o =>
            {
                if (queued) return;
                if (o.progress < 0.9f) o.progress = Mathf.Min(0.9f, o.progress + 0.3f);
                else if (o.allowSceneActivation)
                {
                    queued = true;
                    EngineLoop.PendingSceneLoads.Enqueue(() => { DoLoad(sceneName, mode); o.Finish(); });
                }
            };
            EngineLoop.AddOperation(op);
            return op;
        }

        static void CheckName(string sceneName)
        {
            // Unity logs an error and loads nothing for a scene missing from the build settings;
            // this stub throws instead.
            if (!EngineLoop.Scenes.Contains(sceneName))
                throw new ArgumentException("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
        }

        static void DoLoad(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (Scene old in loaded.ToArray())
                {
                    foreach (GameObject root in old.GetRootGameObjects()) EngineLoop.DestroyNow(root);
                    loaded.Remove(old);
                }
            }
            var scene = new Scene { handle = nextHandle++, sceneName = sceneName, index = EngineLoop.Scenes.IndexOf(sceneName) };
            loaded.Add(scene);
            Scene previous = active;
            if (mode == LoadSceneMode.Single) active = scene;
            Time.levelLoadTime = Time.time;
            EngineLoop.BuildScene(scene);
            EngineLoop.Raise(sceneLoaded, scene, mode);
            if (mode == LoadSceneMode.Single) EngineLoop.Raise(activeSceneChanged, previous, active);
        }

        internal static void Reset()
        {
            loaded.Clear();
            active = default;
        }
    }

    public static class SceneUtility
    {
        // No scene files here: a scene's path is its name, which LoadScene takes as Unity takes a path.
        public static string GetScenePathByBuildIndex(int buildIndex) =>
            buildIndex >= 0 && buildIndex < EngineLoop.Scenes.Count ? EngineLoop.Scenes[buildIndex] : "";
    }
}
