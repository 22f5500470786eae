// Stand-in for Unity's Input System package: devices, controls and the per-frame input update.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public static class InputSystem
    {
        internal static Keyboard keyboard;
        internal static Mouse mouse;
        internal static Gamepad gamepad;
        internal static readonly List<InputActionRebindingExtensions.RebindingOperation> rebinds = new List<InputActionRebindingExtensions.RebindingOperation>();
        static InputActionAsset asset;

        static InputSystem() { PlayerLoop.EarlyUpdate += update; Reset(); }

        public static InputActionAsset actions => asset ??= InputActionAsset.FromJson(
            File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "InputSystem_Actions.inputactions")));

        // Stand-in: fresh devices with nothing held, no gamepad, and the actions file read again at next use.
        public static void Reset() { keyboard = new Keyboard(); mouse = new Mouse(); gamepad = null; asset = null; rebinds.Clear(); }

        internal static IEnumerable<InputDevice> devices => new InputDevice[] { keyboard, mouse, gamepad }.Where(d => d != null);

        // Resolves a binding path such as "<Keyboard>/e" or "<Mouse>/scroll/up" among the present devices.
        internal static InputControl FindControl(string path)
        {
            // Unity's control paths also allow wildcards, usages and nested lookups; here only
            // "<Device>/control" with an exact device and control name resolves, and anything else
            // gives null.
            int end = string.IsNullOrEmpty(path) || path[0] != '<' ? -1 : path.IndexOf(">/");
            if (end < 0) return null;
            var device = devices.FirstOrDefault(d => string.Equals(d.name, path.Substring(1, end - 1), StringComparison.OrdinalIgnoreCase));
            return device != null && device.byName.TryGetValue(path.Substring(end + 2), out var c) ? c : null;
        }

        // EarlyUpdate: controls take the state set since the last frame, then actions and rebinds see it.
        static void update()
        {
            foreach (var d in devices) d.Step();
            if (asset != null)
                foreach (var m in asset.actionMaps) foreach (var a in m.actions) a.Step();
            if (rebinds.Count == 0) return;
            // Unlike Unity, where sticks and axes can also complete a rebind, only a button
            // pressed this frame is offered. Derived buttons such as anyKey and scroll/up carry a
            // source and are skipped. Only the first match, in keyboard, mouse, gamepad order,
            // goes to every waiting operation.
            var pressed = devices.SelectMany(d => d.all).OfType<ButtonControl>().FirstOrDefault(c => c.source == null && c.wasPressedThisFrame);
            if (pressed != null)
                foreach (var op in rebinds.ToArray()) op.Pressed(pressed);
        }
    }

    public class InputControl
    {
        static readonly Dictionary<string, string> symbols = new Dictionary<string, string> {
            { "backquote", "`" }, { "quote", "'" }, { "semicolon", ";" }, { "comma", "," }, { "period", "." }, { "slash", "/" },
            { "backslash", "\\" }, { "leftBracket", "[" }, { "rightBracket", "]" }, { "minus", "-" }, { "equals", "=" } };
        internal float now, last, next;
        internal bool resets;
        internal Func<float> source;
        public string name { get; internal set; }
        public string displayName => Display(name);
        public InputDevice device { get; internal set; }
        public string path => "/" + device.name + "/" + name;
        internal virtual float magnitude => Math.Abs(now);
        internal virtual void Step() { last = now; now = source != null ? source() : next; if (resets) next = 0; }
        public override string ToString() => path;

        /// <summary>
        /// Unity takes display names from the device or keyboard layout; here they come from the
        /// control name. A one-letter name is upper-cased ("e" gives "E"), and symbol keys map to
        /// their sign. Other names are split at case changes and title-cased, so "leftCtrl" gives
        /// "Left Control" and "numpad7" gives "Numpad 7".
        /// </summary>
        internal static string Display(string name) => name.Length == 1 ? name.ToUpperInvariant()
            : symbols.TryGetValue(name, out var s) ? s
            : CultureInfo.InvariantCulture.TextInfo.ToTitleCase(Regex.Replace(name, "(?<=[a-z])(?=[A-Z])|(?<=numpad)(?=[0-9])", " ").Replace('/', ' ')).Replace("Ctrl", "Control");
    }

    public class InputDevice
    {
        internal readonly List<InputControl> all = new List<InputControl>();
        internal readonly Dictionary<string, InputControl> byName = new Dictionary<string, InputControl>(StringComparer.OrdinalIgnoreCase);
        public string name => GetType().Name;

        internal T Add<T>(string name, T c) where T : InputControl
        {
            c.name = name; c.device = this;
            all.Add(c); byName[name] = c;
            return c;
        }

        internal void Step() { foreach (var c in all) c.Step(); }

        public InputControl this[string path] => byName.TryGetValue(path, out var c) ? c : throw new KeyNotFoundException($"Cannot find control '{path}' as child of '{name}'");
    }

    public enum Key
    {
        None, Space, Enter, Tab, Backquote, Quote, Semicolon, Comma, Period, Slash, Backslash, LeftBracket, RightBracket, Minus, Equals,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Digit1, Digit2, Digit3, Digit4, Digit5, Digit6, Digit7, Digit8, Digit9, Digit0,
        LeftShift, RightShift, LeftAlt, RightAlt, LeftCtrl, RightCtrl, LeftMeta, RightMeta, ContextMenu, Escape,
        LeftArrow, RightArrow, UpArrow, DownArrow, Backspace, PageDown, PageUp, Home, End, Insert, Delete, CapsLock, NumLock,
        PrintScreen, ScrollLock, Pause, NumpadEnter, NumpadDivide, NumpadMultiply, NumpadPlus, NumpadMinus, NumpadPeriod, NumpadEquals,
        Numpad0, Numpad1, Numpad2, Numpad3, Numpad4, Numpad5, Numpad6, Numpad7, Numpad8, Numpad9,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
    }

    public class Keyboard : InputDevice
    {
        readonly KeyControl[] keys = new KeyControl[(int)Key.F12 + 1];
        public static Keyboard current => InputSystem.keyboard;
        public ButtonControl anyKey { get; }

        public Keyboard()
        {
            foreach (Key k in Enum.GetValues(typeof(Key)))
                if (k != Key.None)
                {
                    var n = k.ToString();
                    keys[(int)k] = Add(n.StartsWith("Digit") ? n.Substring(5) : char.ToLowerInvariant(n[0]) + n.Substring(1), new KeyControl());
                }
            anyKey = Add("anyKey", new ButtonControl { source = () => keys.Any(c => c != null && c.now >= .5f) ? 1 : 0 });
        }

        public KeyControl this[Key key] => keys[(int)key];
        public KeyControl spaceKey => this[Key.Space];
        public KeyControl eKey => this[Key.E];
        public KeyControl qKey => this[Key.Q];
        public KeyControl zKey => this[Key.Z];
        public KeyControl fKey => this[Key.F];
        public KeyControl cKey => this[Key.C];
        public KeyControl leftShiftKey => this[Key.LeftShift];
        public KeyControl leftCtrlKey => this[Key.LeftCtrl];
        public KeyControl insertKey => this[Key.Insert];
        public KeyControl numpad7Key => this[Key.Numpad7];
        public KeyControl numpad8Key => this[Key.Numpad8];
        public KeyControl numpad9Key => this[Key.Numpad9];
    }

    public class Mouse : InputDevice
    {
        public static Mouse current => InputSystem.mouse;
        public Vector2Control position { get; }
        public Vector2Control delta { get; }
        public Vector2Control scroll { get; }
        public ButtonControl leftButton { get; }

        public Mouse()
        {
            position = Add("position", new Vector2Control(false));
            delta = Add("delta", new Vector2Control(true));
            scroll = Add("scroll", new Vector2Control(true));
            leftButton = Add("leftButton", new ButtonControl());
            // The other buttons are reached through bindings.
            Add("rightButton", new ButtonControl());
            Add("middleButton", new ButtonControl());
            Add("scroll/up", new ButtonControl { source = () => scroll.y.now > 0 ? 1 : 0 });
            Add("scroll/down", new ButtonControl { source = () => scroll.y.now < 0 ? 1 : 0 });
        }

        public void WarpCursorPosition(Vector2 p) { position.SetValue(p); position.x.now = p.x; position.y.now = p.y; }

        // Stand-in: a motion for the next frame; the pointer goes with it (and then holds), kept on the screen, unless the
        // cursor is locked.
        public void Move(Vector2 by)
        {
            delta.SetValue(by);
            if (Cursor.lockState != CursorLockMode.Locked)
                position.SetValue(new Vector2(Mathf.Clamp(position.x.next + by.x, 0, Screen.width), Mathf.Clamp(position.y.next + by.y, 0, Screen.height)));
        }
        // Stand-in: scroll (like delta) lasts one frame.
        public void SetScroll(Vector2 s) => scroll.SetValue(s);
    }

    // Null unless the host or a test sets one. Its controls are reached through bindings and by name.
    public class Gamepad : InputDevice
    {
        public static Gamepad current { get => InputSystem.gamepad; set => InputSystem.gamepad = value; }

        public Gamepad()
        {
            Add("leftStick", new Vector2Control(false));
            Add("rightStick", new Vector2Control(false));
            foreach (var b in new[] { "buttonSouth", "buttonEast", "buttonWest", "buttonNorth", "start", "select", "leftShoulder", "rightShoulder", "leftTrigger", "rightTrigger", "leftStickPress", "rightStickPress" })
                Add(b, new ButtonControl());
        }
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class AxisControl : InputControl
    {
        public float value => now;
    }

    public class ButtonControl : AxisControl
    {
        public bool isPressed => now >= .5f;
        public bool wasPressedThisFrame => now >= .5f && last < .5f;
        public bool wasReleasedThisFrame => now < .5f && last >= .5f;
        // Stand-in: the state the next frame takes.
        public void SetPressed(bool down) => next = down ? 1 : 0;
    }

    public class KeyControl : ButtonControl { }

    public class Vector2Control : InputControl
    {
        public AxisControl x { get; }
        public AxisControl y { get; }
        internal Vector2Control(bool resets) { x = new AxisControl { resets = resets }; y = new AxisControl { resets = resets }; }
        public Vector2 ReadValue() => new Vector2(x.now, y.now);
        internal override float magnitude => ReadValue().magnitude;
        internal override void Step() { x.Step(); y.Step(); }
        // Stand-in: the value the next frame takes.
        public void SetValue(Vector2 v) { x.next = v.x; y.next = v.y; }
    }
}
