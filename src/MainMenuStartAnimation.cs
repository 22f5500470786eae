using UnityEngine;

/// <summary>
/// The title screen's intro: the default clip of the Animation on /CANVAS_mm_stuff.
/// </summary>
public static class MainMenuStartAnimation
{
    /// <summary>
    /// Plays the intro on the first visit; on a return to the menu it shows its last frame at once.
    /// </summary>
    public static void Call(bool alreadyStarted)
    {
        Animation intro = GOCache.Find("/CANVAS_mm_stuff").GetComponent<Animation>();
        if (alreadyStarted)
        {
            Helpers.End(intro);
        }
        else
        {
            Helpers.PlayForward(intro);
        }
    }
}
