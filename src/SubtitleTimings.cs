/*
 * Schedules a list of subtitles relative to the moment Play is called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class SubtitleTimings : MonoBehaviour
{
    public List<SubtitleTiming> Timings;

    public void Play()
    {
        foreach (var timing in Timings)
        {
            // Example: StartTime 2 and EndTime 5 show the subtitle at 2 s for 3 s.
            Timeout.SetTimeout(timing.StartTime, () => SubtitleManager.ShowSubtitle(timing.YamlKey, timing.EndTime - timing.StartTime));
        }
    }
}

[Serializable]
public class SubtitleTiming
{
    public float StartTime;
    public float EndTime;
    public string YamlKey = "landing_bay.My Uncle.. He went missing";
}
