using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Value tweens run by Update: each pass hands the callback the value for the time passed, and the
/// last call gets exactly the end value. Ids start at 1 and are never reused.
/// </summary>
public static class AnimController
{
    class Tween
    {
        public int Id;
        public float Start;
        public float Duration;
        public float From;
        public float To;
        public bool Curved;
        public Action<float> Callback;
    }

    static List<Tween> tweens = new List<Tween>();

    static int lastId;

    /// <summary>
    /// Goes from 0 to 1.
    /// </summary>
    public static int Animation(float duration, Action<float> callback)
    {
        return Animation(duration, 0f, 1f, callback);
    }

    /// <summary>
    /// curved eases in and out instead of going linearly.
    /// </summary>
    public static int Animation(float duration, float from, float to, Action<float> callback, bool curved = false)
    {
        tweens.Add(new Tween { Id = ++lastId, Start = Time.time, Duration = duration, From = from, To = to, Curved = curved, Callback = callback });
        return lastId;
    }

    public static int CurvedAnimation(float duration, float from, float to, Action<float> callback)
    {
        return Animation(duration, from, to, callback, true);
    }

    public static bool IsPlaying(int id)
    {
        return tweens.Exists(t => t.Id == id);
    }

    /// <summary>
    /// Stops where it is: the end value is not applied.
    /// </summary>
    public static void StopAnim(int id)
    {
        tweens.RemoveAll(t => t.Id == id);
    }

    public static void Update()
    {
        // A copy, as callbacks may start or stop tweens.
        foreach (Tween t in tweens.ToArray())
        {
            if (!tweens.Contains(t)) continue;

            float progress = t.Duration > 0f ? (Time.time - t.Start) / t.Duration : 1f;
            if (progress >= 1f)
            {
                tweens.Remove(t);
                t.Callback(t.To);
                continue;
            }

            if (t.Curved) progress = progress * progress * (3f - 2f * progress);
            t.Callback(t.From + (t.To - t.From) * progress);
        }
    }
}
