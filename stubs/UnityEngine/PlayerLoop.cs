// Stand-in for Unity's player loop and Time: the host calls PlayerLoop.Frame once per frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        internal static float levelLoadTime;
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float smoothDeltaTime => deltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime => time;
        public static float timeScale { get; set; } = 1f;
        public static float timeSinceLevelLoad => time - levelLoadTime;
        public static float realtimeSinceStartup => unscaledTime;
        public static double timeAsDouble => time;
        public static int frameCount { get; internal set; }
    }

    public static class PlayerLoop
    {
        public static event Action EarlyUpdate, PreLateUpdate, PostLateUpdate;
        public static bool InFrame { get; private set; }

        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<AsyncOperation> asyncOps = new List<AsyncOperation>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(float at, Action act, Object owner)> timers = new List<(float, Action, Object)>();

        public static void Frame(float deltaTime = 1f / 60f)
        {
            InFrame = true;
            try
            {
                Time.unscaledDeltaTime = deltaTime;
                Time.unscaledTime += deltaTime;
                Time.deltaTime = deltaTime * Time.timeScale;
                Time.time += Time.deltaTime;
                Time.frameCount++;
                SceneManager.ProcessPending();
                EarlyUpdate?.Invoke();
                Component[] all = Live();
                foreach (Component c in all)
                    if (!c.started && Runs(c))
                    {
                        c.started = true;
                        if (Lifecycle.Call(c, "Start") is IEnumerator e && c is MonoBehaviour mb) Start(mb, e);
                    }
                Pass(all, "FixedUpdate");
                Pass(all, "Update");
                RunTimers();
                RunCoroutines(false);
                PreLateUpdate?.Invoke();
                Pass(Live(), "LateUpdate");
                PostLateUpdate?.Invoke();
                RunCoroutines(true);
                foreach (Object o in pendingDestroy.ToList()) Object.Kill(o);
                pendingDestroy.Clear();
                foreach (AsyncOperation op in asyncOps.ToList())
                {
                    op.frames++;
                    op.progress = Math.Min(0.9f, op.frames * 0.3f);
                    if (op.frames < 3) continue;
                    asyncOps.Remove(op);
                    op.work?.Invoke();
                    op.Finish();
                }
            }
            finally { InFrame = false; }
        }

        // Runs frames for the given number of seconds of game time.
        public static void Run(float seconds, float deltaTime = 1f / 60f)
        {
            for (float t = 0; t < seconds - 1e-4f; t += deltaTime) Frame(deltaTime);
        }

        static Component[] Live() => Object.All(typeof(Component));
        static bool Runs(Component c) => !c.destroyed && c.awoken && c.IsEnabledFlag && c.go.activeInHierarchy;

        static void Pass(Component[] all, string message)
        {
            foreach (Component c in all)
                if (c.started && Runs(c) && Lifecycle.Has(c, message)) Lifecycle.Call(c, message);
        }

        internal static void After(float seconds, Action act, Object owner = null) => timers.Add((Time.time + seconds, act, owner));
        internal static void CancelTimers(Object owner) => timers.RemoveAll(t => ReferenceEquals(t.owner, owner));
        static void RunTimers()
        {
            foreach (var t in timers.Where(t => t.at <= Time.time).ToList())
            {
                timers.Remove(t);
                t.act();
            }
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in coroutines.Where(c => c.owner == owner && c.stack.Contains(routine))) co.done = true;
        }

        internal static void StopCoroutinesOf(Object owner)
        {
            foreach (Coroutine co in coroutines)
                if (ReferenceEquals(co.owner, owner) || (owner is GameObject g && co.owner.go == g)) co.done = true;
        }

        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; return; }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                object cur = top.Current;
                if (cur is IEnumerator nested && !(cur is CustomYieldInstruction)) { co.stack.Push(nested); continue; }
                co.waitFor = cur;
                co.yieldFrame = Time.frameCount;
                if (cur is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
                if (cur is WaitForSecondsRealtime wr) co.resumeAt = Time.unscaledTime + wr.seconds;
                return;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.done || co.owner == null || !co.owner.go.activeInHierarchy) { co.done = true; coroutines.Remove(co); continue; }
                if (endOfFrame != co.waitFor is WaitForEndOfFrame) continue;
                bool ready = co.waitFor switch
                {
                    null => co.yieldFrame < Time.frameCount,
                    WaitForSeconds _ => Time.time >= co.resumeAt,
                    WaitForSecondsRealtime _ => Time.unscaledTime >= co.resumeAt,
                    CustomYieldInstruction c => !c.keepWaiting,
                    Coroutine other => other.done,
                    AsyncOperation op => op.isDone,
                    _ => co.yieldFrame < Time.frameCount,
                };
                if (ready) Step(co);
                if (co.done) coroutines.Remove(co);
            }
        }
    }
}
