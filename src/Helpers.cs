using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Small shared helpers. Files take these through "using static Helpers", which imports plain
/// static methods only, so the extension forms live in GOLib below.
/// </summary>
public static class Helpers
{
    #region Animation

    /// <summary>
    /// Plays the clip (the default one when null) at speed 1. A clip that is playing goes on from
    /// where it is, so turning mid-way does not jump; otherwise it starts from its beginning.
    /// </summary>
    public static void PlayForward(Animation anim, string clip = null)
    {
        play(anim, clip, 1f);
    }

    /// <summary>
    /// As PlayForward at speed -1; a clip that is not playing starts from its end.
    /// </summary>
    public static void PlayReverse(Animation anim, string clip = null)
    {
        play(anim, clip, -1f);
    }

    public static void ForwardReverse(Animation anim, string clip, bool forward)
    {
        play(anim, clip, forward ? 1f : -1f);
    }

    public static void ForwardReverse(Animation anim, bool forward)
    {
        play(anim, null, forward ? 1f : -1f);
    }

    /// <summary>
    /// Shows the clip's last frame and leaves it stopped.
    /// </summary>
    public static void End(Animation anim, string clip = null)
    {
        jump(anim, clip, true);
    }

    /// <summary>
    /// Shows the clip's first frame and leaves it stopped.
    /// </summary>
    public static void WorkingRewind(Animation anim, string clip = null)
    {
        jump(anim, clip, false);
    }

    public static AnimationState DefaultState(Animation anim)
    {
        return anim[anim.clip.name];
    }

    /// <summary>
    /// Null gives the Animation's default clip; a clip the Animation lacks is added under its own
    /// name.
    /// </summary>
    public static AnimationClip GetOrAddOrDefault(Animation anim, AnimationClip clip)
    {
        if (clip == null) return anim.clip;
        if (anim.GetClip(clip.name) == null) anim.AddClip(clip, clip.name);
        return clip;
    }

    static void play(Animation anim, string clip, float speed)
    {
        AnimationState state = clip == null ? DefaultState(anim) : anim[clip];
        bool playing = anim.IsPlaying(state.name);
        anim.Play(state.name);
        if (!playing) state.time = speed > 0 ? 0f : state.length;
        state.speed = speed;
    }

    static void jump(Animation anim, string clip, bool toEnd)
    {
        AnimationState state = clip == null ? DefaultState(anim) : anim[clip];
        state.enabled = true;
        state.time = toEnd ? state.length : 0f;
        anim.Sample();
        state.enabled = false;
    }

    #endregion

    #region Numbers

    public static void Step(ref int value, bool up)
    {
        value += up ? 1 : -1;
    }

    /// <summary>
    /// Adds one; past max it wraps to 0.
    /// </summary>
    public static void Increase(ref int value, int max)
    {
        value = value >= max ? 0 : value + 1;
    }

    /// <summary>
    /// Takes one; below 0 it wraps to max.
    /// </summary>
    public static void Decrease(ref int value, int max)
    {
        value = value <= 0 ? max : value - 1;
    }

    /// <summary>
    /// The value after value in offset..max, wrapping past max to offset.
    /// </summary>
    public static int Next(int value, int max, int offset = 0)
    {
        return value >= max ? offset : value + 1;
    }

    /// <summary>
    /// The value before value in offset..max, wrapping below offset to max.
    /// </summary>
    public static int Previous(int value, int max, int offset = 0)
    {
        return value <= offset ? max : value - 1;
    }

    /// <summary>
    /// Any angle in degrees as 0 to 360 (360 excluded); -90 gives 270.
    /// </summary>
    public static float Angle(float angle)
    {
        angle %= 360f;
        return angle < 0f ? angle + 360f : angle;
    }

    #endregion

    #region Values

    public static Vector3 ReplaceX(Vector3 v, float x) => new Vector3(x, v.y, v.z);

    public static Vector3 ReplaceY(Vector3 v, float y) => new Vector3(v.x, y, v.z);

    public static Vector3 ReplaceZ(Vector3 v, float z) => new Vector3(v.x, v.y, z);

    public static Vector3 ToVector3(float value) => new Vector3(value, value, value);

    /// <summary>
    /// Channels from 0 to 255.
    /// </summary>
    public static Color RGB(int r, int g, int b) => new Color(r / 255f, g / 255f, b / 255f);

    #endregion

    #region Objects

    /// <summary>
    /// The "/ROOT/child/child" path that GOCache.Find takes.
    /// </summary>
    public static string FullPath(Transform transform)
    {
        return (transform.parent == null ? "" : FullPath(transform.parent)) + "/" + transform.name;
    }

    public static string FullPath(GameObject gameObject) => FullPath(gameObject.transform);

    /// <summary>
    /// The first descendant with the name, searching depth first; null when there is none.
    /// </summary>
    public static Transform RecursiveFindChild(Transform parent, string name)
    {
        foreach (Transform child in parent)
        {
            if (child.name == name) return child;
            Transform found = RecursiveFindChild(child, name);
            if (found != null) return found;
        }
        return null;
    }

    public static void EnableEmission(ParticleSystem particles, bool enabled)
    {
        ParticleSystem.EmissionModule emission = particles.emission;
        emission.enabled = enabled;
    }

    #endregion

    #region Time and input

    public static bool SecondsPassedSince(float seconds, float since) => Time.time - since >= seconds;

    /// <summary>
    /// Stores the current time, for SecondsPassedSince.
    /// </summary>
    public static void HasHappenedNow(ref float timestamp)
    {
        timestamp = Time.time;
    }

    /// <summary>
    /// Control names longer than two letters (tab, leftctrl, escape...) get the wide key cap.
    /// </summary>
    public static bool IsLongButton(string controlName) => controlName.Length > 2;

    #endregion
}

/// <summary>
/// The extension forms of Helpers, for calls written as anim.PlayForward() or list.WithIndex().
/// </summary>
public static class GOLib
{
    public static void PlayForward(this Animation anim, string clip = null) => Helpers.PlayForward(anim, clip);

    public static void PlayReverse(this Animation anim, string clip = null) => Helpers.PlayReverse(anim, clip);

    public static void ForwardReverse(this Animation anim, string clip, bool forward) => Helpers.ForwardReverse(anim, clip, forward);

    public static void End(this Animation anim, string clip = null) => Helpers.End(anim, clip);

    public static AnimationState DefaultState(this Animation anim) => Helpers.DefaultState(anim);

    public static Vector3 ReplaceX(this Vector3 v, float x) => Helpers.ReplaceX(v, x);

    public static Vector3 ReplaceY(this Vector3 v, float y) => Helpers.ReplaceY(v, y);

    /// <summary>
    /// Pairs each item with its position: foreach (var (item, i) in list.WithIndex()).
    /// </summary>
    public static IEnumerable<(T item, int index)> WithIndex<T>(this IEnumerable<T> items)
    {
        return items.Select((item, index) => (item, index));
    }

    public static T GetRandom<T>(this List<T> list) => list[Random.Range(0, list.Count)];
}
