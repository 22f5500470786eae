/*
 * Shows subtitle text in one of two GUI panels, the normal one or a plane panel chosen by
 * SpecialPlaneSubtitle. The subtitle is hidden by a reverse animation after a set time or once an
 * FMOD event instance stops playing. A single hide timer or poll is tracked in timeoutId, so each
 * new subtitle cancels the pending hide of the previous one. Start must run before anything else,
 * because it finds both panels, hides them and selects the normal one.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public static class SubtitleManager
{
    static GameObject subtitleParent;
    static TMP_Text subtitleText;
    static int timeoutId;
    public static bool SubtitlesEnabled;
    static float stuckSubtitleTimer;
    static List<GameObject> parentObjects;
    static List<TMP_Text> texts;

    public static void Start()
    {
        parentObjects = new()
        {
            GOCache.Find("/CANVAS/subtitles_gui"),
            GOCache.Find("/CANVAS/START_LOGO/plane_subtitles_gui")
        };

        texts = new()
        {
            GOCache.Find("/CANVAS/subtitles_gui/text_content/subtitle_text").GetComponent<TMP_Text>(),
            GOCache.Find("/CANVAS/START_LOGO/plane_subtitles_gui/text_content/subtitle_text").GetComponent<TMP_Text>()
        };

        parentObjects[0].SetActive(false);
        parentObjects[1].SetActive(false);

        subtitleText = texts[0];
        subtitleParent = parentObjects[0];
    }

    public static void SpecialPlaneSubtitle(bool value)
    {
        subtitleText = texts[value ? 1 : 0];
        subtitleParent = parentObjects[value ? 1 : 0];
    }

    static void showSubtitle(string text, string key)
    {
        Timeout.CancelTimeout(timeoutId);

        var state = Helpers.DefaultState(subtitleParent.GetComponent<Animation>());

        // If the panel is visible and its animation is running forward or past 0.33 s, a swap
        // animation plays and the text changes half a second later. Otherwise the panel is shown,
        // animated in, and given the text at once.
        if (subtitleParent.activeSelf && (state.speed > 0 || state.time > 0.33f))
        {
            state.speed = 1;
            subtitleParent.GetComponent<Animation>().Play("subtitles_text_swap_1");

            Timeout.SetTimeout(0.5f, () => updateText(text, key));
        }
        else
        {
            subtitleParent.SetActive(true);
            Helpers.PlayForward(subtitleParent.GetComponent<Animation>());

            updateText(text, key);
        }

        // Stuck subtitle protection
        Helpers.HasHappenedNow(ref stuckSubtitleTimer);
    }

    static void updateText(string text, string key)
    {
        // The plane panel tints its text by key, with one color for keys containing airplane and
        // another for the rest.
        if (subtitleParent == parentObjects[1])
        {
            if (key.Contains("airplane"))
                subtitleText.color = Helpers.RGB(137, 178, 255);
            else
                subtitleText.color = Helpers.RGB(206, 223, 255);
        }

        subtitleText.text = text;
    }

    public static void ShowSubtitle(string textKey, float time)
    {
        // Turning subtitles off suppresses only the normal panel; plane-panel subtitles still
        // show.
        if (!SubtitlesEnabled && subtitleParent == parentObjects[0])
            return;

        showSubtitle(Texts.Get(textKey), textKey);
        // Stored so the next subtitle's showSubtitle can cancel this hide.
        timeoutId = Timeout.SetTimeout(time, () => Helpers.PlayReverse(subtitleParent.GetComponent<Animation>()));
    }

    public static void ShowSubtitle(string textKey, FMOD.Studio.EventInstance instance)
    {
        if (!SubtitlesEnabled && subtitleParent == parentObjects[0])
            return;

        showSubtitle(Texts.Get(textKey), textKey);
        // Polls every frame, and each new poll id is stored so that a newer subtitle cancels the
        // whole chain.
        timeoutId = Timeout.NextFrame(() => checkInstanceFinished(instance));
    }

    static void checkInstanceFinished(FMOD.Studio.EventInstance instance)
    {
        // Hides once 8 seconds have passed since the subtitle was shown, whatever the instance
        // reports.
        if (Helpers.SecondsPassedSince(8, stuckSubtitleTimer))
        {
            Helpers.PlayReverse(subtitleParent.GetComponent<Animation>());
        }
        else
        {
            var result = instance.getPlaybackState(out var state);
            // A failed getPlaybackState call keeps polling instead of hiding.
            if (result == FMOD.RESULT.OK && state != FMOD.Studio.PLAYBACK_STATE.PLAYING && state != FMOD.Studio.PLAYBACK_STATE.STARTING)
            {
                // Because the FMOD Event instance stops at random times even though the sound is clearly still playing, this is here to make sure we don't mess with the timings of the subtitles.
                // The sound should roughly line up with the set event time below... I hope.
                timeoutId = Timeout.SetTimeout(0.3f, () => Helpers.PlayReverse(subtitleParent.GetComponent<Animation>()));
            }
            else
            {
                timeoutId = Timeout.NextFrame(() => checkInstanceFinished(instance));
            }
        }
    }
}
