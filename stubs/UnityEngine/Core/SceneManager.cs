// Stand-in for Unity's SceneManagement: scenes load and unload by path; the host builds each scene's content in code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal int handle;

        internal SceneManager.SceneData Data { get { return SceneManager.Find(handle); } }

        public string name { get { return Data?.Name; } }
        public string path { get { return Data?.Path; } }
        public bool isLoaded { get { return Data != null && Data.Loaded; } }

        public bool IsValid() { return Data != null; }

        /// <summary>
        /// This stub lists the root objects even when the scene is not loaded, unlike Unity, which
        /// throws an ArgumentException for a scene that isn't loaded.
        /// </summary>
        public GameObject[] GetRootGameObjects()
        {
            int h = handle;
            return Host.AllGameObjects.Where(g => !g.destroyed && g.transform.parent == null && g.scene_.handle == h).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) { return a.handle == b.handle; }
        public static bool operator !=(Scene a, Scene b) { return a.handle != b.handle; }
        public override bool Equals(object other) { return other is Scene s && s.handle == handle; }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        internal class SceneData
        {
            public int Handle;
            public string Path;
            public string Name;
            public bool Loaded;
        }

        static readonly List<SceneData> scenes = new List<SceneData>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static int nextHandle = 1;
        static Scene activeScene;
        static Scene? building;
        static Scene dontDestroyOnLoad;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;
        /// <summary>Stand-in only: a scene's objects are built and not yet awake (the scene's context injects them here).</summary>
        public static event Action<Scene> sceneBuilt;

        static SceneManager()
        {
            ResetScenes();
            Host.Resetting += ResetScenes;
        }

        static void ResetScenes()
        {
            scenes.Clear();
            builders.Clear();
            building = null;
            sceneBuilt = null;
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
            dontDestroyOnLoad = NewScene("DontDestroyOnLoad", "DontDestroyOnLoad", true);
            activeScene = NewScene("Untitled", "", true);
        }

        static readonly Dictionary<int, SceneData> byHandle = new Dictionary<int, SceneData>();

        static Scene NewScene(string name, string path, bool loaded)
        {
            var data = new SceneData { Handle = nextHandle++, Name = name, Path = path, Loaded = loaded };
            scenes.Add(data);
            byHandle[data.Handle] = data;
            return new Scene { handle = data.Handle };
        }

        internal static SceneData Find(int handle)
        {
            SceneData d;
            return byHandle.TryGetValue(handle, out d) && scenes.Contains(d) ? d : null;
        }

        /// <summary>The scene that new objects go into: the one being built, else the active one.</summary>
        internal static Scene CurrentBuildScene { get { return building ?? activeScene; } }

        /// <summary>Stand-in only: the host says how to build a scene's content in code (the scene files are not here).</summary>
        public static void RegisterScene(string path, Action build) { builders[path] = build; }

        public static int sceneCount { get { return scenes.Count(s => s.Handle != dontDestroyOnLoad.handle); } }
        public static Scene GetSceneAt(int index) { return new Scene { handle = scenes.Where(s => s.Handle != dontDestroyOnLoad.handle).ElementAt(index).Handle }; }
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            var old = activeScene;
            activeScene = scene;
            activeSceneChanged?.Invoke(old, scene);
            return true;
        }
        public static Scene GetSceneByPath(string scenePath) { return ByKey(s => s.Path == scenePath); }
        public static Scene GetSceneByName(string name) { return ByKey(s => s.Name == name || s.Path == name); }
        static Scene ByKey(Func<SceneData, bool> match)
        {
            var d = scenes.FirstOrDefault(s => s.Handle != dontDestroyOnLoad.handle && match(s));
            return new Scene { handle = d == null ? 0 : d.Handle };
        }

        static string NameOf(string path)
        {
            var file = path.Replace('\\', '/').Split('/').Last();
            return file.EndsWith(".unity") ? file.Substring(0, file.Length - 6) : file;
        }

        static string Resolve(string sceneNameOrPath)
        {
            if (builders.ContainsKey(sceneNameOrPath)) return sceneNameOrPath;
            var match = builders.Keys.FirstOrDefault(k => NameOf(k) == sceneNameOrPath);
            // In this stub an unknown scene throws at once, unlike Unity, which logs an error
            // instead and, for LoadSceneAsync, returns null.
            if (match == null) throw new ArgumentException("Scene '" + sceneNameOrPath + "' couldn't be loaded: the host registered no such scene.");
            return match;
        }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        /// <summary>
        /// In this stub the scene is built and its objects are woken before this call returns,
        /// unlike Unity, where LoadScene finishes only in the next frame.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Load(Resolve(sceneName), mode); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var path = Resolve(sceneName);
            var op = new AsyncOperation();
            NextFrame(() => { Load(path, mode); op.Complete(); });
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.IsValid()) return null;
            var op = new AsyncOperation();
            NextFrame(() => { Unload(scene); op.Complete(); });
            return op;
        }

        static void NextFrame(Action action)
        {
            Action hook = null;
            hook = () => { Host.UpdateHooks -= hook; action(); };
            Host.UpdateHooks += hook;
        }

        static void Load(string path, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var s in scenes.Where(s => s.Handle != dontDestroyOnLoad.handle).ToArray())
                    Unload(new Scene { handle = s.Handle });
            var scene = NewScene(NameOf(path), path, false);
            var previous = building;
            building = scene;
            try { builders[path](); }
            finally { building = previous; }
            var roots = scene.GetRootGameObjects();
            foreach (var root in roots)
                foreach (var b in root.GetComponentsInChildren<MonoBehaviour>(true))
                    Cloner.FillSerializedNulls(b);
            sceneBuilt?.Invoke(scene);
            scene.Data.Loaded = true;
            if (mode == LoadSceneMode.Single || !activeScene.isLoaded || activeScene.path == "") SetActiveScene(scene);
            foreach (var root in roots)
                if (root && root.activeSelf) root.transform.HierarchyActivationChanged(true);
            sceneLoaded?.Invoke(scene, mode);
        }

        static void Unload(Scene scene)
        {
            if (!scene.IsValid()) return;
            foreach (var root in scene.GetRootGameObjects())
                root.DestroyNow();
            scene.Data.Loaded = false;
            scenes.Remove(scene.Data);
            if (activeScene == scene)
                activeScene = new Scene { handle = scenes.Where(s => s.Handle != dontDestroyOnLoad.handle).Select(s => s.Handle).FirstOrDefault() };
            sceneUnloaded?.Invoke(scene);
        }
    }
}
