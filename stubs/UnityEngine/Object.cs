// Stand-in for UnityEngine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        static int nextId;
        int id = ++nextId;
        string objName = "";
        internal bool destroyed;

        public virtual string name { get => objName; set => objName = value; }
        public override string ToString() => name;
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => id;

        static bool IsNull(Object o) => o is null || o.destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object obj)
        {
            if (!IsNull(obj)) PlayerLoop.pendingDestroy.Add(obj);
        }

        internal static void Kill(Object obj)
        {
            if (IsNull(obj)) return;
            // Destroying a Transform here destroys its whole GameObject, while Unity refuses to
            // destroy a Transform and logs an error instead.
            if (obj is GameObject go) go.Kill();
            else if (obj is Transform tr) tr.gameObject.Kill();
            else if (obj is Component c) c.gameObject.KillComponent(c);
            else obj.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            if (go == null) return;
            // On a non-root object this stub moves that object's root to the DontDestroyOnLoad
            // scene, whereas Unity only logs a warning that DontDestroyOnLoad works on root
            // GameObjects and does not apply it.
            go.transform.root.gameObject.MoveToScene(SceneManager.DontDestroyScene);
        }

        // Copies a GameObject (or a component's GameObject) with its hierarchy.
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            // An original that is neither a GameObject nor a Component, such as a
            // ScriptableObject, ends in a NullReferenceException here, while Unity clones such
            // objects too.
            GameObject srcGo = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<object, object>();
            GameObject clone = GameObject.CloneTree(srcGo, map);
            clone.name = srcGo.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)pair.Value, map);
            Transform st = srcGo.transform;
            if (parent != null) clone.transform.SetParent(parent, false);
            if (parent == null || instantiateInWorldSpace)
            {
                clone.transform.position = st.position;
                clone.transform.rotation = st.rotation;
            }
            clone.ActivateTree();
            return (T)(original is GameObject ? clone : map[original]);
        }

        internal static readonly Assembly stubAssembly = typeof(Object).Assembly;

        static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            for (Type t = src.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
            {
                bool stub = t.Assembly == stubAssembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // UnityEvent fields are skipped, so the copy keeps the event its own
                    // constructor made, while Unity copies their serialized listeners into the
                    // clone.
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType) || typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType)) continue;
                    if (!stub && (f.IsNotSerialized || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null))) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
                }
            }
            dst.AfterClone(src);
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            if (depth > 8 || v is Delegate) return v;
            if (v is Array a)
            {
                var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            Type t = v.GetType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) nl.Add(CopyValue(e, map, depth + 1));
                return nl;
            }
            if (!t.IsValueType && t.IsSerializable && t.Assembly != stubAssembly && t.Assembly != typeof(object).Assembly)
            {
                if (map.TryGetValue(v, out object done)) return done;
                object n = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                map[v] = n;
                for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                    foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        f.SetValue(n, CopyValue(f.GetValue(v), map, depth + 1));
                return n;
            }
            // Other values, such as dictionaries and instances of classes without the Serializable
            // attribute, end up shared by reference with the original. Unity does not serialize
            // such fields, so its copy holds whatever the field initializer or constructor gives.
            return v;
        }

        public static T[] FindObjectsOfType<T>() where T : Component =>
            All(typeof(T)).Where(c => !c.destroyed && c.go.activeInHierarchy).Cast<T>().ToArray();

        // Every component of a type in the loaded scenes, in hierarchy order, kept until the hierarchy changes.
        // The hierarchy is walked once per change; other types filter the list of all components.
        internal static int version;
        static readonly Dictionary<Type, (int version, Component[] all)> cache = new Dictionary<Type, (int, Component[])>();
        internal static Component[] All(Type type)
        {
            if (cache.TryGetValue(type, out var hit) && hit.version == version) return hit.all;
            Component[] all = type == typeof(Component)
                ? SceneManager.AllGameObjects().SelectMany(g => g.comps).ToArray()
                : Array.FindAll(All(typeof(Component)), type.IsInstanceOfType);
            cache[type] = (version, all);
            return all;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal Scene.Data sceneData;
        Transform tr;
        bool selfActive = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            tr = new Transform();
            Attach(tr);
            SceneManager.AddRoot(this);
        }

        public Transform transform => tr;
        /// <summary>
        /// Any string is accepted as a tag in this stub, while Unity throws a UnityException when
        /// the tag is not defined.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => selfActive;
        public bool activeInHierarchy => selfActive && (tr.parent == null || tr.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// A tag that is not defined simply gives false here, while Unity also logs an error.
        /// </summary>
        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (value == selfActive) return;
            bool was = activeInHierarchy;
            selfActive = value;
            if (was != activeInHierarchy) ActivationChanged(was);
        }

        internal void ActivationChanged(bool was)
        {
            if (Lifecycle.Suspended) return;
            bool now = activeInHierarchy;
            if (now && !was)
                foreach (GameObject go in Tree()) { if (go.activeInHierarchy) go.WakeComponents(); }
            else if (!now && was)
                foreach (GameObject go in Tree()) go.SleepComponents();
        }

        internal IEnumerable<GameObject> Tree()
        {
            yield return this;
            foreach (Transform c in tr.children.ToArray())
                foreach (GameObject g in c.gameObject.Tree()) yield return g;
        }

        internal void WakeComponents()
        {
            foreach (Component c in comps.ToArray())
            {
                if (c.destroyed || !activeInHierarchy) continue;
                if (!c.awoken) { c.awoken = true; Lifecycle.Call(c, "Awake"); }
                if (c.IsEnabledFlag && activeInHierarchy) c.SetEnabledCalled(true);
            }
        }

        internal void SleepComponents()
        {
            foreach (Component c in comps.ToArray()) c.SetEnabledCalled(false);
            PlayerLoop.StopCoroutinesOf(this);
        }

        internal void ActivateTree()
        {
            if (!Lifecycle.Suspended && activeInHierarchy)
                foreach (GameObject go in Tree()) if (go.activeInHierarchy) go.WakeComponents();
        }

        void Attach(Component c)
        {
            version++;
            c.go = this;
            comps.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return tr;
            if (type == typeof(RectTransform) || type.IsSubclassOf(typeof(RectTransform)))
            {
                if (tr is RectTransform) return tr;
                var rt = (RectTransform)Activator.CreateInstance(type, true);
                rt.go = this;
                rt.TakeOver(tr);
                comps[comps.IndexOf(tr)] = rt;
                version++;
                tr.destroyed = true;
                tr = rt;
                return rt;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            EmptyLists(c);
            Attach(c);
            if (!Lifecycle.Suspended && activeInHierarchy)
            {
                c.awoken = true;
                Lifecycle.Call(c, "Awake");
                if (!c.destroyed && c.IsEnabledFlag && activeInHierarchy) c.SetEnabledCalled(true);
            }
            return c;
        }

        // As Unity's serializer does, a script's serialized list and array fields start empty, never null.
        static void EmptyLists(Component c)
        {
            for (Type t = c.GetType(); t != null && t.Assembly != Object.stubAssembly; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type ft = f.FieldType;
                    bool list = ft.IsArray || (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>));
                    if (list && !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && f.GetValue(c) == null)
                        f.SetValue(c, ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0) : Activator.CreateInstance(ft));
                }
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (Component c in comps) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() => comps.Where(c => !c.destroyed).OfType<T>().ToArray();
        public Component[] GetComponents(Type type) => comps.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();

        // As in Unity, the object it is called on is searched even when inactive; its children only when active or includeInactive.
        public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive = false) =>
            Tree().Where(g => g == this || includeInactive || g.activeInHierarchy).Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            foreach (GameObject g in Tree())
                if (includeInactive || g.activeInHierarchy) list.AddRange(g.GetComponents<T>());
            return list.ToArray();
        }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) =>
            Tree().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.GetComponents(type)).ToArray();
        /// <summary>
        /// includeInactive is ignored, so inactive objects up the parent chain are searched too.
        /// Unity skips inactive GameObjects unless includeInactive is true.
        /// </summary>
        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform t = tr; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool found = false;
            foreach (Component c in comps.ToArray())
                if (!c.destroyed && Lifecycle.Send(c, methodName, value)) found = true;
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError($"SendMessage {methodName} has no receiver!");
        }

        public static GameObject Find(string name) => SceneManager.FindPath(name, true);

        internal void MoveToScene(Scene.Data data)
        {
            if (tr.parent != null) return;
            version++;
            sceneData?.roots.Remove(this);
            sceneData = data;
            data.roots.Add(this);
        }

        internal void Kill()
        {
            if (destroyed) return;
            version++;
            if (activeInHierarchy && !Lifecycle.Suspended) foreach (GameObject g in Tree()) g.SleepComponents();
            foreach (GameObject g in Tree().ToList())
            {
                foreach (Component c in g.comps.ToArray())
                {
                    if (c.awoken && !(c is Transform)) Lifecycle.Call(c, "OnDestroy");
                    c.destroyed = true;
                }
                g.destroyed = true;
            }
            if (tr.parent != null) tr.parent.children.Remove(tr);
            else sceneData?.roots.Remove(this);
        }

        internal void KillComponent(Component c)
        {
            version++;
            c.SetEnabledCalled(false);
            if (c.awoken) Lifecycle.Call(c, "OnDestroy");
            c.destroyed = true;
            comps.Remove(c);
        }

        internal static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            bool suspended = Lifecycle.Suspended;
            Lifecycle.Suspended = true;
            try
            {
                var go = new GameObject(src.name) { tag = src.tag, layer = src.layer, selfActive = src.selfActive };
                map[src] = go;
                if (src.tr is RectTransform) go.AddComponent<RectTransform>();
                go.tr.CopyLocal(src.tr);
                map[src.tr] = go.tr;
                foreach (Component c in src.comps)
                {
                    if (c is Transform || c.destroyed) continue;
                    var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                    if (c is Behaviour b) ((Behaviour)nc).on = b.on; // a disabled component stays disabled in the copy
                    go.Attach(nc);
                    map[c] = nc;
                }
                foreach (Transform child in src.tr.children)
                    CloneTree(child.gameObject, map).tr.SetParent(go.tr, false);
                return go;
            }
            finally { Lifecycle.Suspended = suspended; }
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, started, enabledCalled;

        // OnEnable once when it turns on, OnDisable once when it turns off.
        internal void SetEnabledCalled(bool on)
        {
            if (enabledCalled == on) return;
            enabledCalled = on;
            Lifecycle.Call(this, on ? "OnEnable" : "OnDisable");
        }
        internal virtual bool IsEnabledFlag => true;
        internal virtual void AfterClone(Component original) { }

        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }
        public bool CompareTag(string t) => go.tag == t;
        public T GetComponent<T>() => go.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => go.TryGetComponent(out component);
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => go.GetComponentInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        internal bool on = true;
        internal override bool IsEnabledFlag => on;
        public bool enabled
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                if (Lifecycle.Suspended || destroyed || go == null || !go.activeInHierarchy || !awoken) return;
                SetEnabledCalled(value);
            }
        }
        public bool isActiveAndEnabled => on && !destroyed && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => PlayerLoop.Start(this, routine);
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public static void print(object message) => Debug.Log(message);
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only the constructor runs here, while Unity's CreateInstance also calls the new object's
        /// Awake and OnEnable.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object waitFor;
        internal float resumeAt;
        internal int yieldFrame;
        internal bool done;
    }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }

    public class AsyncOperation : YieldInstruction
    {
        internal int frames;
        internal Action work;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }

    // Calls Unity's messages (Awake, Start, Update, ...) by reflection, private ones and base classes' included.
    internal static class Lifecycle
    {
        internal static bool Suspended;
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 0 && !x.IsAbstract);
            return cache[(type, name)] = m;
        }

        internal static bool Has(Component c, string name) => Find(c.GetType(), name) != null;

        internal static void Call(Component c, string name)
        {
            MethodInfo m = Find(c.GetType(), name);
            if (m == null) return;
            try { m.Invoke(c, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        // The choice depends on the value only through its type (null: any reference parameter), so it is kept per type.
        static readonly Dictionary<(Type, string, Type), MethodInfo> sendCache = new Dictionary<(Type, string, Type), MethodInfo>();

        internal static bool Send(Component c, string name, object value)
        {
            var key = (c.GetType(), name, value?.GetType());
            if (!sendCache.TryGetValue(key, out MethodInfo best))
            {
                for (Type t = c.GetType(); t != null && best == null; t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name != name || m.IsAbstract) continue;
                        ParameterInfo[] ps = m.GetParameters();
                        if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) { best = m; break; }
                        if (ps.Length == 0 && best == null) best = m;
                    }
                sendCache[key] = best;
            }
            if (best == null) return false;
            try { best.Invoke(c, best.GetParameters().Length == 1 ? new[] { value } : null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return true;
        }
    }
}
