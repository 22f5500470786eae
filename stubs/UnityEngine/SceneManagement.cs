// Stand-in for UnityEngine.SceneManagement: scenes are builders the host registers by name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Scenes come from builder actions the host registers by name, not from scene assets, and
    /// async loads and unloads complete on the player loop's frame count, not when real work ends.
    /// </summary>
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal sealed class Data
        {
            internal string name;
            internal int handle;
            internal bool isLoaded;
            internal readonly List<GameObject> roots = new List<GameObject>();
        }

        internal readonly Data data;
        internal Scene(Data data) { this.data = data; }
        public string name => data?.name;
        public bool isLoaded => data != null && data.isLoaded;
        public GameObject[] GetRootGameObjects() => data?.roots.ToArray() ?? new GameObject[0];
        public static bool operator ==(Scene a, Scene b) => a.data == b.data;
        public static bool operator !=(Scene a, Scene b) => a.data != b.data;
        public override bool Equals(object o) => o is Scene s && s.data == data;
        public override int GetHashCode() => data?.handle ?? 0;
    }

    public static class SceneManager
    {
        static readonly List<(string name, Action build)> builders = new List<(string, Action)>();
        static readonly List<Scene.Data> loaded = new List<Scene.Data>();
        static int nextHandle;
        static Scene.Data active, building;
        static string pendingSingle;
        internal static readonly Scene.Data DontDestroyScene = new Scene.Data { name = "DontDestroyOnLoad", handle = -1, isLoaded = true };

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        // Stand-in: the host registers a builder per scene name.
        public static void Register(string name, Action build)
        {
            builders.RemoveAll(b => b.name == name);
            builders.Add((name, build));
        }

        internal static Scene.Data ActiveData
        {
            get
            {
                if (active == null) { active = NewData("Untitled"); loaded.Add(active); }
                return active;
            }
        }

        static Scene.Data NewData(string name) => new Scene.Data { name = name, handle = ++nextHandle, isLoaded = true };

        internal static void AddRoot(GameObject go)
        {
            Object.version++;
            go.sceneData = building ?? ActiveData;
            go.sceneData.roots.Add(go);
        }

        static IEnumerable<GameObject> Roots()
        {
            foreach (Scene.Data s in loaded.Concat(new[] { DontDestroyScene }).ToList())
                foreach (GameObject r in s.roots.ToList()) yield return r;
        }

        internal static IEnumerable<GameObject> AllGameObjects()
        {
            foreach (GameObject r in Roots())
                foreach (GameObject g in r.Tree()) if (!g.destroyed) yield return g;
        }

        // "/A/B" starts at a scene root named A, "A/B" at any object named A.
        internal static GameObject FindPath(string path, bool activeOnly)
        {
            bool absolute = path.StartsWith("/");
            string[] parts = (absolute ? path.Substring(1) : path).Split('/');
            foreach (GameObject g in absolute ? Roots() : AllGameObjects())
            {
                if (g.name != parts[0] || g.destroyed || (activeOnly && !g.activeInHierarchy)) continue;
                Transform t = Transform.FindRelative(g.transform, parts, 1);
                if (t != null && (!activeOnly || t.gameObject.activeInHierarchy)) return t.gameObject;
            }
            return null;
        }

        public static int sceneCount => loaded.Count;
        public static Scene GetSceneAt(int i) => new Scene(loaded[i]);
        public static Scene GetActiveScene() => new Scene(ActiveData);
        public static Scene GetSceneByName(string name) => new Scene(loaded.FirstOrDefault(s => s.name == name));

        // As Unity: a scene not in the build logs an error and loads nothing.
        static bool InBuild(string name)
        {
            if (builders.Exists(b => b.name == name)) return true;
            Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings.");
            return false;
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!InBuild(sceneName)) return;
            if (mode == LoadSceneMode.Additive) { Load(sceneName, mode); return; }
            pendingSingle = sceneName;
            if (!PlayerLoop.InFrame) ProcessPending();
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!InBuild(sceneName)) return null;
            var op = new AsyncOperation();
            op.work = () => Load(sceneName, mode);
            PlayerLoop.asyncOps.Add(op);
            return op;
        }

        /// <summary>
        /// Unity refuses to unload the last loaded scene, but this stub unloads it too, after which
        /// the active scene falls back to a new empty one.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            Scene.Data data = loaded.FirstOrDefault(s => s.name == sceneName);
            if (data == null) return null;
            var op = new AsyncOperation { frames = 2 };
            op.work = () => Unload(data);
            PlayerLoop.asyncOps.Add(op);
            return op;
        }

        internal static void ProcessPending()
        {
            if (pendingSingle == null) return;
            string name = pendingSingle;
            pendingSingle = null;
            Load(name, LoadSceneMode.Single);
        }

        static void Load(string name, LoadSceneMode mode)
        {
            int index = builders.FindIndex(b => b.name == name);
            if (mode == LoadSceneMode.Single)
                foreach (Scene.Data s in loaded.ToList()) Unload(s);
            Scene.Data data = NewData(name);
            loaded.Add(data);
            Object.version++;
            if (mode == LoadSceneMode.Single || active == null) active = data;
            building = data;
            Lifecycle.Suspended = true;
            try { builders[index].build(); }
            finally { Lifecycle.Suspended = false; building = null; }
            foreach (GameObject r in data.roots.ToList()) r.ActivateTree();
            Time.levelLoadTime = Time.time;
            sceneLoaded?.Invoke(new Scene(data), mode);
            if (!afterRan) { afterRan = true; RunInitializers(); }
        }
        static bool afterRan;

        static void Unload(Scene.Data s)
        {
            foreach (GameObject r in s.roots.ToList()) Object.Kill(r);
            s.isLoaded = false;
            loaded.Remove(s);
            Object.version++;
            if (active == s) active = loaded.FirstOrDefault();
        }

        /// <summary>
        /// Every RuntimeInitializeOnLoadMethod runs once, after the first scene load, whatever load
        /// type its attribute names, whereas Unity runs BeforeSceneLoad methods before that load.
        /// </summary>
        static void RunInitializers()
        {
            string stubs = typeof(Object).Assembly.GetName().Name;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!a.GetReferencedAssemblies().Any(r => r.Name == stubs)) continue;
                foreach (Type t in a.GetTypes())
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                        if (m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() != null) m.Invoke(null, null);
            }
        }
    }
}
