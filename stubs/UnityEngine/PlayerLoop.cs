// Stand-in for Unity's player loop and Time: the host calls PlayerLoop.Frame once per frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Each Frame runs pending scene loads, Start, Update, coroutines, LateUpdate, deferred
    /// destroys, camera renders and async operations in that order, but unlike Unity it has no
    /// FixedUpdate pass, and fixedDeltaTime is a fixed 0.02 that cannot be set.
    /// </summary>
    public static class Time
    {
        internal static float levelLoadTime;
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedDeltaTime => 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static float timeSinceLevelLoad => time - levelLoadTime;
        public static int frameCount { get; internal set; }
    }

    public static class PlayerLoop
    {
        internal static event Action EarlyUpdate, PreLateUpdate, PostLateUpdate;
        internal static bool InFrame { get; private set; }

        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<AsyncOperation> asyncOps = new List<AsyncOperation>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();

        public static void Frame(float deltaTime = 1f / 60f)
        {
            InFrame = true;
            try
            {
                Time.unscaledDeltaTime = deltaTime;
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
                        Lifecycle.Call(c, "Start");
                    }
                Pass(all, "Update");
                RunCoroutines();
                PreLateUpdate?.Invoke();
                Pass(Live(), "LateUpdate");
                PostLateUpdate?.Invoke();
                foreach (Object o in pendingDestroy.ToList()) Object.Kill(o);
                pendingDestroy.Clear();
                // Only enabled cameras with a target texture render here, whereas Unity renders
                // every enabled camera each frame.
                foreach (Camera cam in Object.FindObjectsOfType<Camera>())
                    if (cam.enabled && cam.targetTexture) cam.Render();
                // An async operation finishes on its third frame, its progress going 0.3, then
                // 0.6, then 1, rather than following real loading work as in Unity.
                foreach (AsyncOperation op in asyncOps.ToList())
                {
                    op.frames++;
                    op.progress = Math.Min(0.9f, op.frames * 0.3f);
                    if (op.frames < 3) continue;
                    asyncOps.Remove(op);
                    op.work?.Invoke();
                    op.progress = 1f;
                    op.isDone = true;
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

        // The cheap lookup first: most components have no Update or LateUpdate.
        static void Pass(Component[] all, string message)
        {
            foreach (Component c in all)
                if (Lifecycle.Has(c, message) && c.started && Runs(c)) Lifecycle.Call(c, message);
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutinesOf(GameObject go)
        {
            foreach (Coroutine co in coroutines)
                if (co.owner.go == go) co.done = true;
        }

        // Runs the routine to its next yield: WaitForSeconds waits in game time, anything else one frame.
        static void Step(Coroutine co)
        {
            bool moved;
            try { moved = co.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); co.done = true; return; }
            if (!moved) { co.done = true; return; }
            co.waitFor = co.routine.Current;
            co.yieldFrame = Time.frameCount;
            if (co.waitFor is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.done || co.owner == null || !co.owner.go.activeInHierarchy) { co.done = true; coroutines.Remove(co); continue; }
                // A routine that yields another coroutine or enumerator resumes after one frame
                // here, whereas Unity waits until that routine has finished.
                bool ready = co.waitFor is WaitForSeconds ? Time.time >= co.resumeAt : co.yieldFrame < Time.frameCount;
                if (ready) Step(co);
                if (co.done) coroutines.Remove(co);
            }
        }
    }
}
