// Stand-in for UnityEngine's application services: Application, Debug, PlayerPrefs, Resources, Screen, Cursor, SystemInfo, attributes, UnityEvent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum LogType { Error, Warning, Log, Exception }

    public static class Application
    {
        static string dataDir = Path.Combine(Path.GetTempPath(), "unity-standin");
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event Func<bool> wantsToQuit;

        /// <summary>
        /// Unity's persistentDataPath is read-only; here it can be set, and setting it drops the
        /// cached PlayerPrefs so that the next read loads the file in the new folder.
        /// </summary>
        public static string persistentDataPath { get => dataDir; set { dataDir = value; PlayerPrefs.Reset(); } }
        // Stand-in: the host's folder unless a test sets another.
        public static string dataPath { get; set; } = AppContext.BaseDirectory;
        public static int targetFrameRate { get; set; } = -1;
        // Stand-in: whether Quit went through.
        public static bool HasQuit { get; private set; }

        public static void Quit()
        {
            if (wantsToQuit != null && wantsToQuit.GetInvocationList().Any(d => !((Func<bool>)d)())) return;
            HasQuit = true;
        }
        /// <summary>
        /// Does nothing here, where Unity opens the URL in the default browser.
        /// </summary>
        public static void OpenURL(string url) { }

        internal static void Log(string message, string stack, LogType type)
        {
            // Unity always writes the message to its log and also raises logMessageReceived; here
            // the console gets it only when no handler is subscribed.
            if (logMessageReceived == null) Console.WriteLine($"[{type}] {message}");
            else logMessageReceived(message, stack, type);
        }
    }

    public static class Debug
    {
        // Stand-in: the host says whether it runs as a development build.
        public static bool isDebugBuild { get; set; }
        public static void Log(object message) => Application.Log(message?.ToString() ?? "Null", "", LogType.Log);
        public static void LogWarning(object message) => Application.Log(message?.ToString() ?? "Null", "", LogType.Warning);
        public static void LogError(object message) => Application.Log(message?.ToString() ?? "Null", Environment.StackTrace, LogType.Error);
        public static void LogException(Exception e) => Application.Log($"{e.GetType().Name}: {e.Message}", e.StackTrace ?? "", LogType.Exception);
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> data;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        internal static void Reset() { data = null; }

        static Dictionary<string, object> Data
        {
            get
            {
                if (data != null) return data;
                data = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (var kv in JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)))
                        data[kv.Key] = kv.Value is long l ? (int)l : kv.Value;
                return data;
            }
        }

        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void SetInt(string key, int value) => Data[key] = value;
        public static void SetString(string key, string value) => Data[key] = value;
        public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        /// <summary>
        /// Unity also saves PlayerPrefs when the application quits; here values reach the file only
        /// through this call.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Data));
        }
    }

    public class TextAsset : Object
    {
        readonly string content;
        public TextAsset(string text) { content = text; }
        public string text => content;
        public override string ToString() => content;
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        // Stand-in: the host registers placeholder assets (art that is not here) by resource path.
        public static void Register(string path, Object asset) => registered[path] = asset;

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type type)
        {
            if (registered.TryGetValue(path, out Object o) && type.IsInstanceOfType(o)) return o;
            // Unlike Unity, which loads any asset type, this returns only registered objects or
            // text files on disk; any other type gives null.
            if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
            string dir = Path.GetDirectoryName(Path.Combine(Root, path));
            if (!Directory.Exists(dir)) return null;
            string file = Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path));
            return file == null ? null : Asset(file);
        }

        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static Object[] LoadAll(string path, Type type)
        {
            var list = registered.Where(kv => (kv.Key == path || kv.Key.StartsWith(path.TrimEnd('/') + "/")) && type.IsInstanceOfType(kv.Value)).Select(kv => kv.Value).ToList();
            string dir = Path.Combine(Root, path);
            if (type.IsAssignableFrom(typeof(TextAsset)) && Directory.Exists(dir))
                list.AddRange(Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal).Select(Asset));
            return list.ToArray();
        }

        static TextAsset Asset(string file) => new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        /// <summary>
        /// The full-screen flag is ignored here.
        /// </summary>
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; }
    }

    public class Display
    {
        public static Display main { get; } = new Display();
        public int systemWidth { get; } = 1920;
        public int systemHeight { get; } = 1080;
    }

    // IMGUI's event: the pointer counts y from the top of the screen.
    public class Event
    {
        /// <summary>
        /// Unity's Event.current is the event being processed in OnGUI; here every read builds a
        /// new one, wherever it is called.
        /// </summary>
        public static Event current => new Event();
        public Vector2 mousePosition
        {
            get { Vector2 p = InputSystem.Mouse.current.position.ReadValue(); return new Vector2(p.x, Screen.height - p.y); }
        }
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Plays no sound, and isPlaying never goes back to false, where Unity clears it when the
        /// clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
    }

    public enum CursorLockMode { None, Locked, Confined }
    public static class Cursor
    {
        static CursorLockMode mode;
        // As Unity does, locking puts the pointer at the window's centre.
        public static CursorLockMode lockState
        {
            get => mode;
            set
            {
                mode = value;
                if (value == CursorLockMode.Locked) InputSystem.Mouse.current?.WarpCursorPosition(new Vector2(Screen.width / 2, Screen.height / 2));
            }
        }
        public static bool visible { get; set; } = true;
    }

    public static class SystemInfo
    {
        public static string graphicsDeviceName { get; set; } = "Stand-in GPU";
    }

    // Runs after the first scene loads (Unity's default load type).
    [AttributeUsage(AttributeTargets.Method)] public class RuntimeInitializeOnLoadMethodAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeReference : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)] public class PropertyAttribute : Attribute { }
    public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class HelpURLAttribute : Attribute { public HelpURLAttribute(string url) { } }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 a);
    public delegate void UnityAction<T0, T1>(T0 a, T1 b);

    public abstract class UnityEventBase { }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke() { foreach (UnityAction c in calls.ToArray()) c(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void Invoke(T0 a) { foreach (UnityAction<T0> c in calls.ToArray()) c(a); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        readonly List<UnityAction<T0, T1>> calls = new List<UnityAction<T0, T1>>();
        public void AddListener(UnityAction<T0, T1> call) => calls.Add(call);
        public void Invoke(T0 a, T1 b) { foreach (UnityAction<T0, T1> c in calls.ToArray()) c(a, b); }
    }
}
