using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Control = UnityEngine.InputSystem.Controls.ButtonControl;

namespace GameHost
{
    /// <summary>
    /// The player's hands: input as a player gives it, one frame at a time through the stand-in's
    /// devices, so the game sees presses and releases on its own frames.
    /// </summary>
    public static class Play
    {
        public const float Frame = 1f / 60f;

        public static void Wait(float seconds) => PlayerLoop.Run(seconds, Frame);
        public static void Frames(int count = 1)
        {
            for (int i = 0; i < count; i++) PlayerLoop.Frame(Frame);
        }

        /// <summary>
        /// The keyboard or mouse control an action is bound to now (its first one).
        /// </summary>
        public static Control ControlOf(string action) =>
            InputManager.GetInputAction(action).controls.OfType<Control>()
                .First(c => c.device is Keyboard || c.device is Mouse);

        /// <summary>
        /// Presses an action's control for one frame and lets it go on the next.
        /// </summary>
        public static void Press(string action)
        {
            Control control = ControlOf(action);
            if (control.name.StartsWith("scroll/"))
            {
                // A wheel step lasts one frame.
                Mouse.current.SetScroll(new Vector2(0, control.name == "scroll/up" ? 120 : -120));
                Frames(2);
            }
            else Tap(control);
        }
        public static void Hold(string action) { ControlOf(action).SetPressed(true); Frames(); }
        public static void Release(string action) { ControlOf(action).SetPressed(false); Frames(); }
        public static void Key(Key key) => Tap(Keyboard.current[key]);

        static void Tap(Control control)
        {
            control.SetPressed(true);
            Frames();
            control.SetPressed(false);
            Frames();
        }

        /// <summary>
        /// Clicks a UI element (or a 3D object's pointer handlers) through the event system.
        /// </summary>
        public static void Click(string path) => Click(Find(path));
        public static void Click(GameObject target)
        {
            EventSystem.Click(target);
            Frames();
        }

        /// <summary>
        /// Drags a slider's handle to a value: pressed on the slider, moved there, let go. A hidden
        /// or disabled slider does not move.
        /// </summary>
        public static void Slide(string path, float value) => Slide(Find(path), value);
        public static void Slide(GameObject slider, float value)
        {
            EventSystem.BeginDrag(slider, Mouse.current.position.ReadValue());
            if (Usable(slider.GetComponent<Slider>())) slider.GetComponent<Slider>().value = value;
            EventSystem.EndDrag();
            Frames();
        }

        /// <summary>
        /// Opens a dropdown with a click and clicks its entry at index (0 = the first).
        /// </summary>
        public static void Choose(string path, int index) => Choose(Find(path), index);
        public static void Choose(GameObject dropdown, int index)
        {
            EventSystem.Click(dropdown);
            if (Usable(dropdown.GetComponent<Dropdown>())) dropdown.GetComponent<Dropdown>().value = index;
            Frames();
        }

        static bool Usable(Selectable control) => control.IsActive() && control.IsInteractable();

        /// <summary>
        /// Connects a gamepad; Stick deflects the stick bound to look for a time, Pad presses one of
        /// its controls by name (buttonSouth, start...) for a frame.
        /// </summary>
        public static void PlugGamepad()
        {
            Gamepad.current = new Gamepad();
            Frames();
        }

        public static void Stick(Vector2 to, float seconds)
        {
            var stick = InputManager.GetInputAction("look").controls.OfType<Vector2Control>().First(c => c.device is Gamepad);
            stick.SetValue(to);
            Wait(seconds);
            stick.SetValue(Vector2.zero);
            Frames();
        }

        public static void Pad(string control) => Tap((Control)Gamepad.current[control]);

        /// <summary>
        /// Moves the mouse by that many pixels over a few frames: the look action's delta, and the
        /// pointer while the cursor is free.
        /// </summary>
        public static void MoveMouse(Vector2 by)
        {
            const int steps = 5;
            for (int i = 0; i < steps; i++)
            {
                Mouse.current.Move(by / steps);
                Frames();
            }
        }

        /// <summary>
        /// Looks at an object: with a free cursor the mouse moves onto it (a UI element where it
        /// sits on the screen); with the cursor locked the mouse turns the view until it faces the
        /// object or stops turning, learning how far a pixel turns it.
        /// </summary>
        public static void Look(string path) => Look(Find(path));
        public static void Look(GameObject target)
        {
            Collider col = target.GetComponent<Collider>();
            Vector3 point = col != null ? col.bounds.center : target.transform.position;
            Camera cam = Camera.main;
            Vector2 perDegree = new Vector2(2, 2);
            if (!CursorLock.IsLocked)
                MoveMouse((target.transform is RectTransform ? (Vector2)target.transform.position : cam.WorldToScreenPoint(point)) - Mouse.current.position.ReadValue());
            else for (int i = 0; i < 10; i++)
            {
                Vector2 off = Off(cam.transform, point);
                if (off.magnitude < 0.05f) break;
                Vector2 by = new Vector2(off.x * perDegree.x, off.y * perDegree.y);
                MoveMouse(by);
                Vector2 turned = off - Off(cam.transform, point);
                if (turned.magnitude < 0.01f) break;
                if (Mathf.Abs(turned.x) > 0.01f) perDegree.x = by.x / turned.x;
                if (Mathf.Abs(turned.y) > 0.01f) perDegree.y = by.y / turned.y;
            }
            // The view rests on it a frame.
            Frames();
        }

        // Degrees the view must turn right and up to face a point.
        static Vector2 Off(Transform view, Vector3 point)
        {
            Vector3 to = point - view.position;
            return new Vector2(Vector3.SignedAngle(Vector3.ProjectOnPlane(view.forward, Vector3.up), Vector3.ProjectOnPlane(to, Vector3.up), Vector3.up),
                Vector3.Angle(view.forward, Vector3.up) - Vector3.Angle(to, Vector3.up));
        }

        /// <summary>
        /// Looks at an object and presses interact.
        /// </summary>
        public static void Interact(string path) => Interact(Find(path));
        public static void Interact(GameObject target)
        {
            Look(target);
            Press("interact");
        }

        /// <summary>
        /// Holds interact on one object and lets go looking at another (a drag slot onto its target).
        /// </summary>
        public static void Drag(string from, string to)
        {
            Look(from);
            Hold("interact");
            Look(to);
            Release("interact");
        }

        /// <summary>
        /// The player walks into a trigger zone, looking at it and holding forward until inside, or
        /// out of it, looking at it and backing away until outside; a walk that stops getting
        /// nearer (or farther) ends there.
        /// </summary>
        public static void Walk(string path, bool enter) => Walk(Find(path), enter);
        public static void Walk(GameObject zone, bool enter)
        {
            Collider me = QHelpers.Player.GetComponent<Collider>(), it = zone.GetComponent<Collider>();
            float Gap() => Vector3.ProjectOnPlane(it.bounds.center - me.transform.position, Vector3.up).magnitude;
            Look(zone);
            string way = enter ? "forward" : "backward";
            Hold(way);
            for (float gap = Gap(), i = 0; i < 3600 && me.bounds.Intersects(it.bounds) != enter; i++)
            {
                Frames();
                if (enter ? Gap() >= gap : Gap() <= gap) break;
                gap = Gap();
            }
            Release(way);
        }

        /// <summary>
        /// Types into the focused input field; submit presses Enter on it.
        /// </summary>
        public static void Type(string text, bool submit = false)
        {
            var field = EventSystem.current.currentSelectedGameObject.GetComponent<TMPro.TMP_InputField>();
            field.text = text;
            if (submit) field.Submit();
            Frames();
        }

        /// <summary>
        /// Finds an object by absolute path, inactive ones too; a segment "name#n" takes the n-th
        /// child of that name (1 = the first), a plain name the first whose path goes on.
        /// </summary>
        public static GameObject Find(string path)
        {
            string[] parts = path.Trim('/').Split('/');
            for (int i = 0; i < SceneManager.sceneCount; i++)
                if (Find(SceneManager.GetSceneAt(i).GetRootGameObjects().Select(g => g.transform), parts, 0) is Transform t) return t.gameObject;
            return null;
        }

        static Transform Find(IEnumerable<Transform> among, string[] parts, int i)
        {
            string name = parts[i];
            int hash = name.LastIndexOf('#'), n = 0;
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out n)) name = name.Substring(0, hash);
            IEnumerable<Transform> named = among.Where(t => t.name == name);
            if (n > 0) named = named.Skip(n - 1).Take(1);
            foreach (Transform t in named)
                if ((i + 1 == parts.Length ? t : Find(t.Cast<Transform>(), parts, i + 1)) is Transform hit) return hit;
            return null;
        }
    }
}
