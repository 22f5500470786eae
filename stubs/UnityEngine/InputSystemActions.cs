// Stand-in for Unity's Input System package: action assets, maps, actions, bindings and rebinding.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine.InputSystem
{
    public struct InputBinding
    {
        public string name;
        public string path;
        public string overridePath;
        public string groups;
        public bool isComposite;
        public bool isPartOfComposite;
        public string effectivePath => overridePath ?? path;
    }

    public class InputAction
    {
        static readonly string[] parts = { "up", "down", "left", "right" };
        internal readonly List<InputBinding> list = new List<InputBinding>();
        internal bool now, last;
        public string name { get; internal set; }
        public bool enabled { get; private set; } = true;
        public IReadOnlyList<InputBinding> bindings => list;

        // The bound controls of the present devices, composite parts included, each once.
        public IReadOnlyList<InputControl> controls =>
            list.Where(b => !b.isComposite).Select(b => InputSystem.FindControl(b.effectivePath)).Where(c => c != null).Distinct().ToList();

        public void Enable() { if (!enabled) now = last = actuation() >= .5f; enabled = true; }
        public void Disable() => enabled = now = last = false;
        public bool IsPressed() => now;
        public bool WasPressedThisFrame() => now && !last;
        public bool WasReleasedThisFrame() => !now && last;

        // float: the strongest actuation; Vector2: the strongest binding, a 2D composite being (right - left, up - down) normalized.
        public TValue ReadValue<TValue>() where TValue : struct
        {
            if (!enabled) return default;
            return typeof(TValue) == typeof(Vector2) ? (TValue)(object)values().OrderByDescending(v => v.sqrMagnitude).FirstOrDefault() : (TValue)(object)actuation();
        }

        public void ApplyBindingOverride(int bindingIndex, string path)
        {
            var b = list[bindingIndex];
            b.overridePath = path;
            list[bindingIndex] = b;
        }

        public string GetBindingDisplayString(int bindingIndex)
        {
            var path = list[bindingIndex].effectivePath;
            // For a composite binding Unity joins its parts' names, such as "W/A/S/D"; here it
            // gives the composite's own path, or the part after its last '/'.
            return InputSystem.FindControl(path)?.displayName ?? (string.IsNullOrEmpty(path) ? "" : path.Substring(path.LastIndexOf('/') + 1));
        }

        /// <summary>
        /// Unity refuses to start rebinding an action while it is enabled; no such check is made
        /// here.
        /// </summary>
        public InputActionRebindingExtensions.RebindingOperation PerformInteractiveRebinding(int bindingIndex) =>
            new InputActionRebindingExtensions.RebindingOperation(this, bindingIndex);

        /// <summary>
        /// Every action here counts as pressed once its strongest bound control reaches 0.5, with
        /// none of Unity's action types, interactions or processors.
        /// </summary>
        internal void Step() { last = now; now = enabled && actuation() >= .5f; }

        float actuation() => values().Select(v => v.magnitude).DefaultIfEmpty().Max();

        IEnumerable<Vector2> values()
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].isComposite)
                {
                    var m = new float[4];
                    while (i + 1 < list.Count && list[i + 1].isPartOfComposite)
                    {
                        var part = list[++i];
                        int k = Array.IndexOf(parts, part.name.ToLowerInvariant());
                        if (k >= 0) m[k] = Math.Max(m[k], InputSystem.FindControl(part.effectivePath)?.magnitude ?? 0);
                    }
                    var v = new Vector2(m[3] - m[2], m[0] - m[1]);
                    yield return v == Vector2.zero ? v : v.normalized;
                }
                else if (InputSystem.FindControl(list[i].effectivePath) is InputControl c)
                    yield return c is Controls.Vector2Control v2 ? v2.ReadValue() : new Vector2(c.magnitude, 0);
            }
        }
    }

    public class InputActionMap
    {
        internal readonly List<InputAction> list = new List<InputAction>();
        public string name { get; internal set; }
        public IReadOnlyList<InputAction> actions => list;

        public void RemoveAllBindingOverrides()
        {
            foreach (var a in list)
                for (int i = 0; i < a.list.Count; i++) a.ApplyBindingOverride(i, null);
        }
    }

    public class InputActionAsset
    {
        readonly List<InputActionMap> maps = new List<InputActionMap>();
        public IReadOnlyList<InputActionMap> actionMaps => maps;

        // "name" or "map/name", ignoring case; null when absent.
        public InputAction FindAction(string actionName)
        {
            foreach (var m in maps)
                foreach (var a in m.list)
                    if (string.Equals(a.name, actionName, StringComparison.OrdinalIgnoreCase) || string.Equals(m.name + "/" + a.name, actionName, StringComparison.OrdinalIgnoreCase))
                        return a;
            return null;
        }

        // {"bindings":[{"action":"map/name","index":i,"path":"<Keyboard>/k"}]}
        public string SaveBindingOverridesAsJson() => new JObject(new JProperty("bindings", new JArray(
            from m in maps from a in m.list from i in Enumerable.Range(0, a.list.Count) where a.list[i].overridePath != null
            select new JObject { { "action", m.name + "/" + a.name }, { "index", i }, { "path", a.list[i].overridePath } }))).ToString(Formatting.None);

        public void LoadBindingOverridesFromJson(string json)
        {
            foreach (var m in maps) m.RemoveAllBindingOverrides();
            foreach (var o in JObject.Parse(json)["bindings"])
            {
                var a = FindAction((string)o["action"]);
                int i = (int)o["index"];
                if (a != null && i < a.list.Count) a.ApplyBindingOverride(i, (string)o["path"]);
            }
        }

        // Unity's .inputactions JSON: maps with actions and bindings (path, groups, composite parts by name).
        internal static InputActionAsset FromJson(string json)
        {
            var asset = new InputActionAsset();
            foreach (var jm in JObject.Parse(json)["maps"])
            {
                var map = new InputActionMap { name = (string)jm["name"] };
                foreach (var ja in jm["actions"]) map.list.Add(new InputAction { name = (string)ja["name"] });
                foreach (var jb in jm["bindings"])
                    map.list.Find(a => string.Equals(a.name, (string)jb["action"], StringComparison.OrdinalIgnoreCase))?.list.Add(new InputBinding
                    {
                        name = (string)jb["name"] ?? "", path = (string)jb["path"] ?? "", groups = (string)jb["groups"] ?? "",
                        isComposite = (bool?)jb["isComposite"] ?? false, isPartOfComposite = (bool?)jb["isPartOfComposite"] ?? false
                    });
                asset.maps.Add(map);
            }
            return asset;
        }
    }

    public static class InputActionRebindingExtensions
    {
        // Started, it completes on the next control pressed (overriding the binding with it) or cancels on the canceling one.
        public class RebindingOperation : IDisposable
        {
            readonly int bindingIndex;
            string cancelPath;
            Action<RebindingOperation> onComplete, onCancel;
            public InputAction action { get; }

            internal RebindingOperation(InputAction action, int bindingIndex) { this.action = action; this.bindingIndex = bindingIndex; }

            public RebindingOperation WithCancelingThrough(string path) { cancelPath = path; return this; }
            public RebindingOperation OnComplete(Action<RebindingOperation> callback) { onComplete = callback; return this; }
            public RebindingOperation OnCancel(Action<RebindingOperation> callback) { onCancel = callback; return this; }
            public RebindingOperation Start() { if (!InputSystem.rebinds.Contains(this)) InputSystem.rebinds.Add(this); return this; }
            public void Dispose() => InputSystem.rebinds.Remove(this);

            internal void Pressed(InputControl control)
            {
                Dispose();
                if (control == InputSystem.FindControl(cancelPath))
                {
                    onCancel?.Invoke(this);
                    return;
                }
                action.ApplyBindingOverride(bindingIndex, "<" + control.device.name + ">/" + control.name);
                onComplete?.Invoke(this);
            }
        }
    }
}
