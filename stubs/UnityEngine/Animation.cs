// Stand-in for UnityEngine's Animation module (legacy Animation, AnimationClip/State/Event/Curve, Animator).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Loop = 2 }

    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value, float inTangent = 0, float outTangent = 0)
        { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) => this.keys = keys;

        // Hermite between keys; clamped outside the keys.
        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                Keyframe k0 = keys[i - 1], k1 = keys[i];
                if (time >= k1.time) continue;
                float d = k1.time - k0.time, s = (time - k0.time) / d, s2 = s * s, s3 = s2 * s;
                return (2 * s3 - 3 * s2 + 1) * k0.value + (s3 - 2 * s2 + s) * d * k0.outTangent
                    + (3 * s2 - 2 * s3) * k1.value + (s3 - s2) * d * k1.inTangent;
            }
            return keys[keys.Length - 1].value;
        }

        // Bool properties (m_IsActive) step: the last key at or before t.
        internal float Step(float t)
        {
            float v = keys.Length > 0 ? keys[0].value : 0;
            foreach (var k in keys) if (k.time <= t) v = k.value;
            return v;
        }
    }

    public struct AnimatorClipInfo { public AnimationClip clip; public float weight; }

    public class AnimationEvent
    {
        public string functionName, stringParameter = "";
        public float time;
        public int intParameter;
        public AnimationState animationState;
        public AnimatorClipInfo animatorClipInfo;

        // Calls functionName on every MonoBehaviour of go (private too) with no argument, the string or int parameter, or the event.
        internal void Send(GameObject go, AnimationClip clip)
        {
            bool received = false;
            foreach (var mb in go.GetComponents<MonoBehaviour>())
                for (var t = mb.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    var m = Array.Find(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly),
                        x => x.Name == functionName && x.GetParameters().Length <= 1);
                    if (m == null) continue;
                    var p = m.GetParameters();
                    var type = p.Length == 0 ? null : p[0].ParameterType;
                    // A parameter of any other type, such as float or Object, receives the event
                    // itself here, whereas Unity passes floatParameter or
                    // objectReferenceParameter.
                    object arg = type == null ? null : type == typeof(string) ? stringParameter : type == typeof(int) ? intParameter : (object)this;
                    received = true;
                    try { m.Invoke(mb, p.Length == 0 ? null : new[] { arg }); }
                    catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                    break;
                }
            if (!received)
                Debug.LogError($"AnimationEvent '{functionName}' on animation '{clip.name}' has no receiver! Are you missing a component?");
        }
    }

    public class AnimationClip : Object
    {
        public float length;
        public WrapMode wrapMode;
        List<AnimationEvent> list = new List<AnimationEvent>();
        internal List<(string path, Type type, string property, AnimationCurve curve)> curves = new List<(string, Type, string, AnimationCurve)>();

        public AnimationEvent[] events => list.ToArray();
        public void AddEvent(AnimationEvent e) => list.Insert(list.FindLastIndex(x => x.time <= e.time) + 1, e);
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve) => curves.Add((relativePath, type, propertyName, curve));

        // Fires the events passed going from a to b (b inclusive, a only when incl); loop clips wrap at length.
        internal void Cross(float a, float b, bool loop, bool incl, Action<AnimationEvent> fire)
        {
            if (!loop || length <= 0) { Seg(a, b, incl, false, fire); return; }
            float w = a - length * Mathf.Floor(a / length);
            b += w - a; a = w;
            if (b >= length) { Seg(a, length, incl, true, fire); Seg(0, b - length, true, true, fire); }
            else if (b < 0) { Seg(a, 0, incl, true, fire); Seg(length, b + length, false, true, fire); }
            else Seg(a, b, incl, true, fire);
        }

        void Seg(float from, float to, bool incl, bool loop, Action<AnimationEvent> fire)
        {
            var es = list.ToArray();
            if (to < from) Array.Reverse(es);
            foreach (var e in es)
                if (!(loop && e.time >= length) && (e.time == from ? incl
                    : (e.time - from) * (to - from) > 0 && Math.Abs(e.time - from) <= Math.Abs(to - from)))
                    fire(e);
        }

        // Applies the m_IsActive curves at time t to the objects under root.
        internal void Apply(Transform root, float t)
        {
            foreach (var c in curves)
            {
                // Only GameObject m_IsActive curves are applied; other curves set with SetCurve
                // are kept but never animate anything, unlike Unity.
                if (c.property != "m_IsActive" || c.type != typeof(GameObject)) continue;
                var target = c.path == "" ? root : root.Find(c.path);
                bool on = c.curve.Step(t) > 0.5f;
                if (target && target.gameObject.activeSelf != on) target.gameObject.SetActive(on);
            }
        }
    }

    public class AnimationState
    {
        internal Animation anim;
        internal bool fresh;
        bool on;
        float t;
        public float speed = 1;
        public WrapMode wrapMode;
        public AnimationClip clip { get; internal set; }
        public string name { get; internal set; }
        public float length => clip.length;
        public float time { get => t; set { t = value; fresh = true; } }
        public bool enabled { get => on; set { fresh |= value && !on; on = value; } }
        public static implicit operator bool(AnimationState s) => s != null;

        internal AnimationState CopyFor(Animation a) { var s = (AnimationState)MemberwiseClone(); s.anim = a; return s; }
        internal void Stop() { on = false; t = 0; }
        internal void Sample() => clip.Apply(anim.transform, t);

        internal void Advance(float dt)
        {
            var mode = wrapMode == WrapMode.Default ? WrapMode.Once : wrapMode;
            float len = length, a = t, b = a + dt * speed;
            bool loop = mode == WrapMode.Loop && len > 0, end = !loop && (speed > 0 ? b >= len : speed < 0 && b <= 0);
            t = loop ? b - len * Mathf.Floor(b / len) : Mathf.Clamp(b, 0, len);
            bool incl = fresh;
            fresh = false;
            Sample();
            clip.Cross(a, loop ? b : t, loop, incl, e => { e.animationState = this; e.Send(anim.gameObject, clip); });
            if (end && mode == WrapMode.Once && !fresh) Stop(); // unless an event handler moved it
        }
    }

    public class Animation : Behaviour, IEnumerable
    {
        static Animation()
        {
            PlayerLoop.PreLateUpdate += () =>
            {
                foreach (var a in FindObjectsOfType<Animation>())
                    if (a && a.isActiveAndEnabled)
                        foreach (var s in a.S.ToArray()) if (s.enabled && s.clip) s.Advance(Time.deltaTime);
            };
        }

        List<AnimationState> S = new List<AnimationState>();
        AnimationClip defaultClip;
        WrapMode mode;

        internal override void AfterClone(Component original) => S = S.ConvertAll(s => s.CopyFor(this));

        public AnimationClip clip
        {
            get => defaultClip;
            set { defaultClip = value; if (value && GetClip(value.name) == null) AddClip(value, value.name); }
        }
        public WrapMode wrapMode { get => mode; set { mode = value; foreach (var s in S) s.wrapMode = value; } }
        public bool isPlaying => S.Exists(s => s.enabled);
        public AnimationState this[string name] => S.Find(s => s.name == name);
        public IEnumerator GetEnumerator() => S.GetEnumerator();

        public void AddClip(AnimationClip clip, string newName)
        {
            var s = this[newName];
            if (s == null) S.Add(s = new AnimationState { anim = this, name = newName });
            s.clip = clip;
            s.wrapMode = clip.wrapMode != WrapMode.Default ? clip.wrapMode : mode;
        }
        public AnimationClip GetClip(string name) => this[name]?.clip;
        public bool IsPlaying(string name) => this[name]?.enabled == true;
        public bool Play() => defaultClip && Play(defaultClip.name);
        public bool Play(string animation)
        {
            var s = this[animation];
            if (s == null) { Debug.LogWarning($"The animation state {animation} could not be played because it couldn't be found!"); return false; }
            foreach (var o in S) if (o != s) o.Stop();
            s.enabled = true;
            return true;
        }
        /// <summary>
        /// This switches at once and ignores fadeLength, whereas Unity fades the state weights over
        /// that time.
        /// </summary>
        public void CrossFade(string animation, float fadeLength = 0.3f) => Play(animation);
        public void Sample() { foreach (var s in S.ToArray()) if (s.enabled) s.Sample(); }
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        public float normalizedTime;
        public bool IsName(string name) => name == state || name == "Base Layer." + state;
    }

    public class Animator : Behaviour
    {
        static Animator()
        {
            PlayerLoop.PreLateUpdate += () =>
            {
                foreach (var a in FindObjectsOfType<Animator>()) if (a && a.isActiveAndEnabled) a.Tick(Time.deltaTime * a.speed);
            };
        }

        class Transition { public string from, to, trigger, boolName; public bool boolValue; }
        List<AnimationClip> states = new List<AnimationClip>();
        List<Transition> transitions = new List<Transition>();
        Dictionary<string, bool> V = new Dictionary<string, bool>(); // triggers and bools
        string current;
        float norm;
        bool fresh = true;
        public float speed = 1;

        // Stand-in for the controller asset: the first state added is the default one. Events added to
        // the returned clip fire as the state plays (animatorClipInfo = that clip, weight 1).
        public AnimationClip AddState(string name, float length, bool loop = false)
        {
            var c = new AnimationClip { name = name, length = length, wrapMode = loop ? WrapMode.Loop : WrapMode.Once };
            states.Add(c);
            current ??= name;
            return c;
        }
        // from "" or "Any" = any state. No trigger and no bool = taken when the state reaches its end.
        // Checked in the order added, every frame, also at speed 0.
        public void AddTransition(string from, string to, string trigger = null, string boolName = null, bool boolValue = true)
            => transitions.Add(new Transition { from = from, to = to, trigger = trigger, boolName = boolName, boolValue = boolValue });

        internal override void AfterClone(Component original) => V = new Dictionary<string, bool>(V);
        AnimationClip State(string name) => states.Find(c => c.name == name);

        /// <summary>
        /// Any name is accepted here, whereas Unity warns when the controller has no parameter of
        /// that name.
        /// </summary>
        public void SetTrigger(string name) => V[name] = true;
        public void ResetTrigger(string name) => V[name] = false;
        public void SetBool(string name, bool value) => V[name] = value;
        public bool GetBool(string name) => V.TryGetValue(name, out var v) && v;

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            // layer is ignored, as is layerIndex below: all states live in one list.
            var name = stateName.StartsWith("Base Layer.") ? stateName.Substring(11) : stateName;
            if (State(name) == null) { Debug.LogWarning($"Animator.GotoState: State could not be found ({stateName})"); return; }
            current = name;
            norm = float.IsNegativeInfinity(normalizedTime) ? 0 : normalizedTime;
            fresh = true;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
            => new AnimatorStateInfo { state = current, normalizedTime = norm };

        void Tick(float dt)
        {
            var c = State(current);
            if (c == null) return;
            float a = norm * c.length;
            norm = c.length > 0 ? norm + dt / c.length : 1;
            bool incl = fresh;
            fresh = false;
            c.Cross(a, norm * c.length, c.wrapMode == WrapMode.Loop, incl,
                e => { e.animatorClipInfo = new AnimatorClipInfo { clip = c, weight = 1 }; e.Send(gameObject, c); });
            foreach (var t in transitions)
                if ((t.from == current || (t.from == "" || t.from == "Any") && t.to != current)
                    && (t.trigger != null ? GetBool(t.trigger) : t.boolName != null ? GetBool(t.boolName) == t.boolValue : norm >= 1))
                {
                    if (t.trigger != null) V[t.trigger] = false;
                    // The state switches at once, with no transition duration, unlike Unity's
                    // transitions.
                    current = t.to;
                    norm = 0;
                    fresh = true;
                    break;
                }
        }
    }
}
