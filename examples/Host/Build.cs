using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameHost
{
    /// <summary>
    /// Makes a scene's placeholder objects from their paths. Engine scenes are not here: a scene is
    /// the objects the scripts look up, with the components they take and only the values the
    /// jobs' logic needs.
    /// </summary>
    public static class Build
    {
        static readonly Dictionary<string, GameObject> made = new Dictionary<string, GameObject>();

        public static void Begin() => made.Clear();

        /// <summary>
        /// "/A/B/C": finds or makes every level, then adds the components the leaf lacks. A
        /// RectTransform in the list makes the object a UI object.
        /// </summary>
        public static GameObject Make(string path, params Type[] components)
        {
            path = "/" + path.Trim('/');
            if (!made.TryGetValue(path, out GameObject go))
            {
                int cut = path.LastIndexOf('/');
                go = new GameObject(path.Substring(cut + 1));
                if (cut > 0) go.transform.SetParent(Make(path.Substring(0, cut)).transform, false);
                made[path] = go;
            }
            foreach (Type t in components)
                if (go.GetComponent(t) == null || t == typeof(RectTransform)) go.AddComponent(t);
            return go;
        }

        public static T Add<T>(string path) where T : Component => Make(path, typeof(T)).GetComponent<T>();

        /// <summary>
        /// Makes each path under root, all with the same components.
        /// </summary>
        public static void Many(string root, Type[] components, params string[] paths)
        {
            foreach (string p in paths) Make(root.TrimEnd('/') + "/" + p, components);
        }

        public static GameObject At(this GameObject go, float x, float y, float z)
        {
            go.transform.localPosition = new Vector3(x, y, z);
            return go;
        }

        public static GameObject Off(this GameObject go)
        {
            go.SetActive(false);
            return go;
        }

        /// <summary>
        /// A placeholder clip with a name and a length on the object's Animation; the first is the
        /// default clip.
        /// </summary>
        public static AnimationClip Clip(string path, string name, float length = 1f, WrapMode wrap = WrapMode.Default)
        {
            Animation anim = Add<Animation>(path);
            var clip = new AnimationClip { name = name, length = length, wrapMode = wrap };
            if (anim.clip == null) anim.clip = clip;
            else anim.AddClip(clip, name);
            return clip;
        }

        /// <summary>
        /// The clip switches the object at relativePath on at its end when on is true, off at its
        /// start otherwise (so reversing it undoes it).
        /// </summary>
        public static AnimationClip Toggles(this AnimationClip clip, string relativePath, bool on = true)
        {
            Keyframe[] keys = on
                ? new[] { new Keyframe(0, 0), new Keyframe(clip.length, 1) }
                : new[] { new Keyframe(0, 1), new Keyframe(0.001f, 0) };
            clip.SetCurve(relativePath, typeof(GameObject), "m_IsActive", new AnimationCurve(keys));
            return clip;
        }

        public static BoxCollider Box(string path, float size = 0.5f, bool trigger = false)
        {
            BoxCollider box = Add<BoxCollider>(path);
            box.size = new Vector3(size, size, size);
            box.isTrigger = trigger;
            return box;
        }

        public static void Layer(this GameObject go, string layer) => go.layer = LayerMask.NameToLayer(layer);
    }
}
