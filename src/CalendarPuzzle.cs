/*
 * Lets the player leaf through the office calendar between pages 0 and 3, by dragging or with the
 * forward/backward and next/previous inputs, but only while its close-up camera is active. The
 * page index is saved, and LoadState poses the page animation to match it.
 */
using UnityEngine;

public class CalendarPuzzle : Puzzle
{
    GameObject GoFind(string path) => GOCache.Find("/PUZZLES/LANDING_BAY/office_calendar/" + path);
    /// <summary>
    /// Page index from 0 to 3; the calendar opens on page 2.
    /// </summary>
    [SerializeField] int currentPage = 2;

    public CalendarPuzzle()
    {
        DragManager.AddSlot(GoFind("office_calendar/drag_system_base"), turnPage);

        InputManager.SubscribePress("forward", () => turnPage(true));
        InputManager.SubscribePress("backward", () => turnPage(false));
        InputManager.SubscribePress("next", () => turnPage(true));
        InputManager.SubscribePress("previous", () => turnPage(false));
    }

    void turnPage(bool forward)
    {
        if (!GoFind("calendar_CINECAM/calendar_zoom_slot").GetComponent<CineCamera>().IsActive)
        {
            return;
        }
        if (forward && currentPage == 3 || !forward && currentPage == 0)
        {
            return;
        }
        Animation anim = GoFind("office_calendar/pages").GetComponent<Animation>();
        if (anim.isPlaying)
        {
            return;
        }
        // Going forward from page p plays clip p+1; going back plays clip p in reverse. Example:
        // from 2 forward plays turn_3, and from 3 back plays turn_3 reversed.
        string animName = "calendar_page_turn_" + (forward ? currentPage + 1 : currentPage);
        SoundManager.TwoD(SoundManager.Play("event:/SOUND FX/Animations/Reusable/Paper/Big Paper Turning"));
        Helpers.ForwardReverse(anim, animName, forward);
        Helpers.Step(ref currentPage, forward);
    }

    public override void LoadState()
    {
        Animation anim = GoFind("office_calendar/pages").GetComponent<Animation>();
        // Page 2 rewinds turn_3, page 0 rewinds turn_1, and page 3 jumps to the end of turn_3.
        if (currentPage < 3)
        {
            Helpers.WorkingRewind(anim, "calendar_page_turn_" + (currentPage + 1));
        }
        else
        {
            Helpers.End(anim, "calendar_page_turn_3");
        }
    }
}
