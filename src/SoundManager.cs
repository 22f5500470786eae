using System.Collections.Generic;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

/// <summary>
/// Short forms for FMOD events. A path given to Cache keeps one instance: Play and the by-path
/// calls then use that instance, so a position set on it stays. Other paths start a new instance,
/// not released, so a subtitle polling it sees it stop. The instance methods return the instance,
/// so calls chain: SoundManager.Param(SoundManager.Play(path), "Parameter", "Label").
/// </summary>
public static class SoundManager
{
    static Dictionary<string, EventInstance> cache = new Dictionary<string, EventInstance>();

    public static EventInstance Cache(string path)
    {
        if (!cache.TryGetValue(path, out EventInstance instance) || !instance.isValid())
        {
            instance = RuntimeManager.CreateInstance(path);
            cache[path] = instance;
        }
        return instance;
    }

    public static EventInstance Play(string path)
    {
        return play(path, instance => instance);
    }

    public static EventInstance Play(this EventReference eventReference)
    {
        return start(RuntimeManager.CreateInstance(eventReference));
    }

    /// <summary>
    /// Placed at the object before it starts.
    /// </summary>
    public static EventInstance Play(string path, GameObject position)
    {
        return play(path, instance => Pos(instance, position));
    }

    /// <summary>
    /// With a labelled parameter set before it starts.
    /// </summary>
    public static EventInstance Play(string path, string parameter, string label)
    {
        return play(path, instance => Param(instance, parameter, label));
    }

    /// <summary>
    /// Starts the cached instance of path with a labelled parameter, as a looping tone or a line
    /// that StopPlaying ends later.
    /// </summary>
    public static EventInstance StartPlaying(string path, string parameter, string label)
    {
        return start(Param(Cache(path), parameter, label));
    }

    public static void StopPlaying(string path, STOP_MODE mode)
    {
        Cache(path).stop(mode);
    }

    public static void SetVolume(string path, float volume)
    {
        Cache(path).setVolume(volume);
    }

    public static EventInstance Param(this EventInstance instance, string parameter, string label)
    {
        instance.setParameterByNameWithLabel(parameter, label);
        return instance;
    }

    public static EventInstance Pos(EventInstance instance, GameObject position)
    {
        instance.set3DAttributes(RuntimeUtils.To3DAttributes(position));
        return instance;
    }

    /// <summary>
    /// Places it at the listener, so it sounds the same from every direction.
    /// </summary>
    public static EventInstance TwoD(EventInstance instance)
    {
        return Pos(instance, QHelpers.MainCamera);
    }

    /// <summary>
    /// Calls back once the instance has stopped, checking once a frame.
    /// </summary>
    public static void WaitForEndThen(EventInstance instance, ParamlessFunction callback)
    {
        Timeout.NextFrame(() =>
        {
            instance.getPlaybackState(out PLAYBACK_STATE state);
            if (!instance.isValid() || state == PLAYBACK_STATE.STOPPED)
            {
                callback();
            }
            else
            {
                WaitForEndThen(instance, callback);
            }
        });
    }

    static EventInstance play(string path, System.Func<EventInstance, EventInstance> setup)
    {
        if (cache.ContainsKey(path))
        {
            return start(setup(Cache(path)));
        }
        return start(setup(RuntimeManager.CreateInstance(path)));
    }

    static EventInstance start(EventInstance instance)
    {
        instance.start();
        return instance;
    }
}
