// Stand-in for the FMOD Studio Unity integration (FMOD, FMOD.Studio, FMODUnity): events play for a set length.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using FMOD.Studio;
using FMODUnity;

namespace FMOD
{
    public enum RESULT { OK, ERR_INVALID_HANDLE, ERR_EVENT_NOTFOUND }

    // Stand-in: positions are not kept.
    public struct ATTRIBUTES_3D { }
}

namespace FMOD.Studio
{
    public enum PLAYBACK_STATE { PLAYING, STOPPED, STARTING }
    public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }

    // A handle into RuntimeManager's table: copyable, equal by handle, invalid once released and stopped.
    public struct EventInstance
    {
        internal int handle;
        EventRecord rec => RuntimeManager.Get(handle);

        RESULT set(Action<EventRecord> change)
        {
            var r = rec;
            if (r == null) return RESULT.ERR_INVALID_HANDLE;
            change(r);
            RuntimeManager.Sweep(handle);
            return RESULT.OK;
        }

        public bool isValid() => rec != null;
        // Restarts from 0 when already playing; STARTING until the next PostLateUpdate, then PLAYING.
        public RESULT start() => set(r => { r.Time = 0; r.Length = RuntimeManager.LengthOf(r.Path); r.State = PLAYBACK_STATE.STARTING; RuntimeManager.Started.Add(r.started = r.Snapshot()); RuntimeManager.fresh.Add(r); });
        // ALLOWFADEOUT stops at once too.
        public RESULT stop(STOP_MODE mode) => set(r => r.State = PLAYBACK_STATE.STOPPED);
        public RESULT release() => set(r => r.Released = true);
        public RESULT setPaused(bool paused) => set(r => r.Paused = paused);
        // Volume, pitch and position do not change what the stand-in plays.
        public RESULT setVolume(float volume) => set(r => { });
        public RESULT setPitch(float pitch) => set(r => { });
        public RESULT set3DAttributes(ATTRIBUTES_3D attributes) => set(r => { });
        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false) => set(r => r.Values[name] = value);
        public RESULT setParameterByNameWithLabel(string name, string label, bool ignoreseekspeed = false) => set(r => r.Labels[name] = label);

        // An invalid handle reports ERR_INVALID_HANDLE and STOPPED.
        public RESULT getPlaybackState(out PLAYBACK_STATE state)
        {
            var r = rec;
            state = r?.State ?? PLAYBACK_STATE.STOPPED;
            return r == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }
    }

    public struct EventDescription
    {
        internal string path;
        // Labels of a labelled parameter come from the stand-in's table (RuntimeManager.SetLabels).
        public RESULT getParameterLabelByName(string name, int labelIndex, out string label)
        {
            label = RuntimeManager.LabelsOf(path, name) is string[] l && labelIndex >= 0 && labelIndex < l.Length ? l[labelIndex] : null;
            return label == null ? RESULT.ERR_EVENT_NOTFOUND : RESULT.OK;
        }
    }

    public struct Bus
    {
        static readonly Dictionary<string, float> volumes = new();
        internal string path;
        public RESULT setVolume(float volume) { volumes[path] = volume; return RESULT.OK; }
        public RESULT getVolume(out float volume) { volume = volumes.TryGetValue(path, out var v) ? v : 1; return RESULT.OK; }
    }

    public struct System
    {
        // The loaded banks hold the events given to RuntimeManager.AddBankEvents.
        public RESULT getEvent(string path, out EventDescription _event)
        {
            _event = new EventDescription { path = path };
            return RuntimeManager.InBank(path) ? RESULT.OK : RESULT.ERR_EVENT_NOTFOUND;
        }
    }
}

namespace FMODUnity
{
    public struct EventReference
    {
        public string Path;
        public bool IsNull => string.IsNullOrEmpty(Path);
        public override string ToString() => Path;
    }

    [Serializable]
    public class ParamRef
    {
        public string Name;
        public float Value;
    }

    // Stand-in: the state of one event instance. RuntimeManager.Started keeps a copy of each start, as it stood at the end of that frame.
    public class EventRecord
    {
        public string Path;
        public Dictionary<string, string> Labels = new();
        internal Dictionary<string, float> Values = new();
        internal float Time, Length;
        internal bool Paused, Released;
        internal PLAYBACK_STATE State = PLAYBACK_STATE.STOPPED;
        internal EventRecord started;

        internal EventRecord Snapshot()
        {
            var c = (EventRecord)MemberwiseClone();
            c.Labels = new(Labels);
            c.Values = new(Values);
            return c;
        }
    }

    public static class RuntimeManager
    {
        public static bool IsSceneExiting;
        public static FMOD.Studio.System StudioSystem => default;

        // Stand-in API for the host and tests.
        public static readonly List<EventRecord> Started = new();
        static readonly Dictionary<string, float> lengths = new();
        // A length <= 0 plays until stopped. Unset paths last 1 s.
        public static void SetEventLength(string path, float seconds) => lengths[path] = seconds;

        static readonly Dictionary<int, EventRecord> handles = new();
        static int lastHandle;

        // Playback advances by Time.unscaledDeltaTime after LateUpdate; paused instances hold. Each start of the frame
        // is then logged as one line, "FMOD <path> <parameter>=<value or label>...", so the host shows what is heard.
        static RuntimeManager() => PlayerLoop.PostLateUpdate += tick;
        internal static readonly List<EventRecord> fresh = new();

        static void tick()
        {
            foreach (var (h, r) in handles.ToList())
            {
                if (r.State == PLAYBACK_STATE.STARTING)
                {
                    // Labels and values set in the frame of the start belong to that start.
                    int i = RuntimeManager.Started.IndexOf(r.started);
                    if (i >= 0) RuntimeManager.Started[i] = r.started = r.Snapshot();
                    r.State = PLAYBACK_STATE.PLAYING;
                }
                else if (r.State == PLAYBACK_STATE.PLAYING && !r.Paused && (r.Time += UnityEngine.Time.unscaledDeltaTime) >= r.Length && r.Length > 0)
                    r.State = PLAYBACK_STATE.STOPPED;
                Sweep(h);
            }
            foreach (var r in fresh)
                Debug.Log("FMOD " + r.started.Path + string.Concat(r.started.Values.Select(v => $" {v.Key}={v.Value.ToString(CultureInfo.InvariantCulture)}"))
                    + string.Concat(r.started.Labels.Select(l => $" {l.Key}={l.Value}")));
            fresh.Clear();
        }

        internal static EventRecord Get(int handle) => handles.TryGetValue(handle, out var r) ? r : null;
        internal static void Sweep(int handle)
        {
            if (handles[handle] is { Released: true, State: PLAYBACK_STATE.STOPPED }) handles.Remove(handle);
        }
        internal static float LengthOf(string path) => lengths.TryGetValue(path, out var s) ? s : 1;

        public static EventInstance CreateInstance(string path)
        {
            handles[++lastHandle] = new EventRecord { Path = path ?? "" };
            return new EventInstance { handle = lastHandle };
        }
        public static EventInstance CreateInstance(EventReference eventReference) => CreateInstance(eventReference.Path);

        public static void PlayOneShot(EventReference eventReference, Vector3 position = default)
        {
            var i = CreateInstance(eventReference);
            i.start();
            i.release();
        }

        public static Bus GetBus(string path) => new Bus { path = path };
        public static EventDescription GetEventDescription(EventReference eventReference) => new EventDescription { path = eventReference.Path };

        // Stand-in: the events of the loaded banks (the bank files are not here).
        static readonly HashSet<string> bank = new();
        public static void AddBankEvents(params string[] paths) => bank.UnionWith(paths);
        internal static bool InBank(string path) => bank.Contains(path);

        // Stand-in: the labels of an event's labelled parameter, in FMOD's order (the event's data is not here).
        static readonly Dictionary<(string, string), string[]> labels = new();
        public static void SetLabels(string path, string parameter, params string[] names) => labels[(path, parameter)] = names;
        internal static string[] LabelsOf(string path, string parameter) => labels.TryGetValue((path ?? "", parameter), out var l) ? l : null;
        public static EventReference PathToEventReference(string path) => new EventReference { Path = path };
    }

    public static class RuntimeUtils
    {
        public static FMOD.ATTRIBUTES_3D To3DAttributes(Vector3 position) => default;
        public static FMOD.ATTRIBUTES_3D To3DAttributes(GameObject go) => default;
    }

    public class StudioEventEmitter : MonoBehaviour
    {
        public EventReference EventReference;
        public ParamRef[] Params = new ParamRef[0];
        EventInstance instance;
        public EventInstance EventInstance => instance;

        // Creates the instance on first use, then (re)starts it.
        public void Play()
        {
            if (EventReference.IsNull) return;
            if (!instance.isValid()) instance = RuntimeManager.CreateInstance(EventReference);
            foreach (var p in Params) instance.setParameterByName(p.Name, p.Value);
            instance.start();
        }

        public bool IsPlaying()
        {
            instance.getPlaybackState(out var state);
            return state != PLAYBACK_STATE.STOPPED;
        }

        void OnDestroy()
        {
            instance.stop(STOP_MODE.IMMEDIATE);
            instance.release();
        }
    }
}
