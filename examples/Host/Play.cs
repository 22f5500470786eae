using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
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
        /// Looks at an object: with the cursor locked the camera turns to it, with a free cursor
        /// the mouse moves onto it.
        /// </summary>
        public static void Look(string path) => Look(Find(path));
        public static void Look(GameObject target)
        {
            Collider col = target.GetComponent<Collider>();
            Vector3 point = col != null ? col.bounds.center : target.transform.position;
            Camera cam = QHelpers.MainCamera.GetComponent<Camera>();
            if (CursorLock.IsLocked)
            {
                Transform holder = QHelpers.CameraControllerTransform;
                Quaternion look = Quaternion.LookRotation(point - cam.transform.position);
                Quaternion parent = holder.parent != null ? holder.parent.rotation : Quaternion.identity;
                Vector3 e = (Quaternion.Inverse(parent) * look).eulerAngles;
                holder.GetComponent<CMF.CameraController>().SetRotationAngles(e.x > 180 ? e.x - 360 : e.x, e.y);
            }
            else
            {
                Mouse.current.SetPosition(cam.WorldToScreenPoint(point));
            }
            Frames(2);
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
        /// The player walks into (or out of) a trigger zone: the stand-in reports the contact.
        /// </summary>
        public static void Walk(string path, bool enter) => Walk(Find(path), enter);
        public static void Walk(GameObject zone, bool enter)
        {
            Physics.TriggerContact(QHelpers.Player.GetComponent<Collider>(), zone.GetComponent<Collider>(), enter);
            Frames();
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
        /// Finds an object by absolute path, inactive ones too.
        /// </summary>
        public static GameObject Find(string path)
        {
            string[] parts = path.Trim('/').Split(new[] { '/' }, 2);
            for (int i = 0; i < SceneManager.sceneCount; i++)
                foreach (GameObject root in SceneManager.GetSceneAt(i).GetRootGameObjects())
                {
                    Transform t = root.name != parts[0] ? null : parts.Length == 1 ? root.transform : root.transform.Find(parts[1]);
                    if (t != null) return t.gameObject;
                }
            return null;
        }
    }
}
