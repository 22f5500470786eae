/// <summary>
/// Hooks two mobile toilet slots: when either slot's trigger fires and the latch trigger on that
/// same toilet is on, the latch's AntiTrigger is called 0.6 seconds later. The two handlers differ
/// only in which toilet's latch path they look up.
/// </summary>
public class LandingMapInteractionsPuzzle : Puzzle {
    public LandingMapInteractionsPuzzle() {
        GOCache.Find("/INTERACTABLES/LANDING_BAY/mobile_toilet_open/mobile_toilet_door_with_hole/mobile_toilet_slot").GetComponent<InteractTrigger>().AddSimpleResponse(checkToiletLocked, null);
        GOCache.Find("/PUZZLES/LANDING_BAY/mobil_toilet_dial_puzzle/mobile_toilet_dial_open/mobile_toilet_door_with_hole/mobile_toilet_slot").GetComponent<InteractTrigger>().AddSimpleResponse(checkAmbasToiletLocked, null);
    }

    void checkToiletLocked() {
        var latch = GOCache.Find("/INTERACTABLES/LANDING_BAY/mobile_toilet_open/mobile_toilet_door_with_hole/mobile_toilet_latch/latch_handle/mobile_toilet_latch_close_open_slot").GetComponent<InteractTrigger>();
        // If the latch is not on when the slot fires, nothing is scheduled.
        if (latch.on) Timeout.SetTimeout(0.6f, latch.AntiTrigger);
    }
    void checkAmbasToiletLocked() {
        var latch = GOCache.Find("/PUZZLES/LANDING_BAY/mobil_toilet_dial_puzzle/mobile_toilet_dial_open/mobile_toilet_door_with_hole/mobile_toilet_latch/latch_handle/mobile_toilet_latch_close_open_slot").GetComponent<InteractTrigger>();
        if (latch.on) Timeout.SetTimeout(0.6f, latch.AntiTrigger);
    }
}
