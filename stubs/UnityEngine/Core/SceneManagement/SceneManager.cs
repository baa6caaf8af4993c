// Stand-in for the Unity engine's scene manager. Scenes are not written: a load drops the objects of
// the scenes it leaves (not those kept by DontDestroyOnLoad), runs what the host registered for the
// scene's name (if anything) to create its objects, makes it active and raises sceneLoaded.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene : IEquatable<Scene>
    {
        internal int m_handle;
        internal string m_name;
        internal int m_buildIndex;

        public string name { get { return m_name; } }
        /// <summary>
        /// The path is made from the scene name alone, so any name gives
        /// "Assets/Scenes/&lt;name&gt;.unity". Unity reports the path of the actual scene asset.
        /// </summary>
        public string path { get { return m_name == null ? null : "Assets/Scenes/" + m_name + ".unity"; } }
        public int buildIndex { get { return m_buildIndex; } }
        public int handle { get { return m_handle; } }
        public bool isLoaded { get { return m_handle != 0 && SceneManager.s_loaded.Contains(this); } }
        public bool IsValid() { return m_handle != 0; }

        /// <summary>
        /// This stub returns the matching roots for any scene handle. Unity throws an
        /// ArgumentException when the scene is not loaded.
        /// </summary>
        public GameObject[] GetRootGameObjects()
        {
            Scene me = this;
            return Object.s_live.OfType<GameObject>()
                .Where(g => !g.m_destroyed && !g.IsPrefabAsset && g.transform.parent == null && g.m_scene == me).ToArray();
        }

        public bool Equals(Scene other) { return m_handle == other.m_handle; }
        public override bool Equals(object obj) { return obj is Scene && Equals((Scene)obj); }
        public override int GetHashCode() { return m_handle; }
        public static bool operator ==(Scene a, Scene b) { return a.m_handle == b.m_handle; }
        public static bool operator !=(Scene a, Scene b) { return a.m_handle != b.m_handle; }
    }

    public static class SceneManager
    {
        private class Request
        {
            public string Name;
            public LoadSceneMode Mode;
            public AsyncOperation Operation;
            public bool Unload;
        }

        private static readonly List<string> s_buildScenes = new List<string>();
        private static readonly Dictionary<string, Action> s_builders = new Dictionary<string, Action>();
        private static readonly List<Request> s_requests = new List<Request>();
        internal static readonly List<Scene> s_loaded = new List<Scene>();
        private static int s_nextHandle = 1;
        private static Scene s_active;
        private static Scene s_dontDestroy;

        /// Every scene load the game asked for, by name, in order (for hosts to show).
        public static readonly List<string> RequestedScenes = new List<string>();

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        internal static Scene DontDestroyOnLoadScene { get { return s_dontDestroy; } }

        /// Host side: names a scene in build order, with what creates its objects (may be null).
        public static void RegisterScene(string name, Action createObjects)
        {
            if (!s_buildScenes.Contains(name)) s_buildScenes.Add(name);
            s_builders[name] = createObjects;
        }

        internal static void Reset(string firstSceneName)
        {
            s_requests.Clear();
            s_loaded.Clear();
            RequestedScenes.Clear();
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
            s_dontDestroy = NewScene("DontDestroyOnLoad");
            s_loaded.Remove(s_dontDestroy);
            s_active = NewScene(firstSceneName);
        }

        private static Scene NewScene(string name)
        {
            if (s_active.m_handle == 0 && s_dontDestroy.m_handle == 0 && name != "DontDestroyOnLoad") { }
            Scene s = new Scene { m_handle = s_nextHandle++, m_name = name, m_buildIndex = s_buildScenes.IndexOf(name) };
            s_loaded.Add(s);
            return s;
        }

        public static Scene GetActiveScene()
        {
            if (s_active.m_handle == 0) Reset("Boot");
            return s_active;
        }

        public static Scene GetSceneByName(string name) { return s_loaded.FirstOrDefault(s => s.m_name == name); }

        /// <summary>
        /// An index outside the registered scenes becomes the name "Scene" plus the index, and that
        /// scene is then loaded. Unity logs an error and loads nothing.
        /// </summary>
        private static string NameOf(int buildIndex)
        {
            return buildIndex >= 0 && buildIndex < s_buildScenes.Count ? s_buildScenes[buildIndex] : "Scene" + buildIndex;
        }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        public static void LoadScene(int sceneBuildIndex) { LoadScene(NameOf(sceneBuildIndex), LoadSceneMode.Single); }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { LoadScene(NameOf(sceneBuildIndex), mode); }

        /// <summary>
        /// Any name is accepted here, and a name with no registered builder gives an empty scene.
        /// Unity refuses to load a scene that is not in the build settings.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            RequestedScenes.Add(sceneName);
            s_requests.Add(new Request { Name = sceneName, Mode = mode });
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(NameOf(sceneBuildIndex), LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { return LoadSceneAsync(NameOf(sceneBuildIndex), mode); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            RequestedScenes.Add(sceneName);
            AsyncOperation op = new AsyncOperation();
            s_requests.Add(new Request { Name = sceneName, Mode = mode, Operation = op });
            return op;
        }

        /// <summary>
        /// This stub unloads any scene by name, even the last one loaded. Unity does not support
        /// unloading the last loaded scene.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation();
            s_requests.Add(new Request { Name = sceneName, Unload = true, Operation = op });
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene) { return UnloadSceneAsync(scene.name); }

        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) { return UnloadSceneAsync(NameOf(sceneBuildIndex)); }

        internal static void ProcessRequests()
        {
            foreach (Request r in s_requests.ToList())
            {
                if (r.Operation != null && !r.Operation.allowSceneActivation)
                {
                    r.Operation.progress = 0.9f;
                    continue;
                }
                s_requests.Remove(r);
                if (r.Unload) Unload(GetSceneByName(r.Name));
                else Load(r.Name, r.Mode);
                if (r.Operation != null) r.Operation.Complete();
            }
        }

        private static void Unload(Scene scene)
        {
            if (!scene.IsValid()) return;
            foreach (GameObject root in scene.GetRootGameObjects()) root.DestroyNow();
            s_loaded.Remove(scene);
            if (sceneUnloaded != null) sceneUnloaded(scene);
            if (s_active == scene && s_loaded.Count > 0) s_active = s_loaded[0];
        }

        private static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (Scene s in s_loaded.ToList()) Unload(s);
            }
            Scene scene = NewScene(name);
            if (mode == LoadSceneMode.Single)
            {
                Scene old = s_active;
                s_active = scene;
                Time.LevelLoadTime = Time.time;
                if (activeSceneChanged != null) activeSceneChanged(old, scene);
            }
            Action build;
            if (s_builders.TryGetValue(name, out build) && build != null)
            {
                Scene before = s_active;
                s_active = scene;
                try { EngineLoop.LoadObjects(build); }
                finally { if (mode == LoadSceneMode.Additive) s_active = before; }
            }
            if (sceneLoaded != null) sceneLoaded(scene, mode);
        }
    }
}
