using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Delayed callbacks, run by Update. Ids start at 1 and are never reused, so 0 or a finished id
/// matches nothing. Callbacks may add or cancel timeouts; anything added while Update runs waits
/// for a later pass.
/// </summary>
public static class Timeout
{
    class Pending
    {
        public int Id;
        public float Due;
        /// <summary>
        /// Set for NextFrame: the frame it was added in. It runs only in a later frame.
        /// </summary>
        public int Frame = -1;
        public ParamlessFunction Callback;
    }

    static List<Pending> pending = new List<Pending>();

    static int lastId;

    public static int SetTimeout(float seconds, ParamlessFunction callback)
    {
        // A delay of 0 or less runs on the next Update.
        return add(new Pending { Due = Time.time + seconds, Callback = callback });
    }

    public static int NextFrame(ParamlessFunction callback)
    {
        return add(new Pending { Due = Time.time, Frame = Time.frameCount, Callback = callback });
    }

    public static void CancelTimeout(int id)
    {
        pending.RemoveAll(p => p.Id == id);
    }

    /// <summary>
    /// Drops every pending callback; the main scene's end calls it, as its callbacks reach into
    /// objects that go with it.
    /// </summary>
    public static void Clear()
    {
        pending.Clear();
    }

    public static bool IsTimeoutInProgress(int id)
    {
        return pending.Exists(p => p.Id == id);
    }

    public static void Update()
    {
        // Due ones run in order of due time, equal times in the order they were set. The list is
        // taken before any runs, so a callback's new timeouts wait for the next pass.
        List<Pending> due = pending
            .Where(p => p.Frame >= 0 ? p.Frame < Time.frameCount : p.Due <= Time.time)
            .OrderBy(p => p.Due).ThenBy(p => p.Id)
            .ToList();

        foreach (Pending p in due)
        {
            // Gone when an earlier callback of this pass cancelled it.
            if (!pending.Remove(p)) continue;
            p.Callback();
        }
    }

    static int add(Pending p)
    {
        p.Id = ++lastId;
        pending.Add(p);
        return p.Id;
    }
}
