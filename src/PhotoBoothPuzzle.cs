/*
 * Runs a photo booth machine as a small state machine driven by timed callbacks. Inserting the
 * passport while Idle moves to Photo, pulls the passport in and runs a flash countdown; the photo
 * passes only when the chair is at height 3, cleaning is done and the zoom camera is active. A
 * passed photo leads to WaitingForDocuments, where the ticket and visa slots are filled and then
 * judged in Evaluating; a failure returns papers through a drawer and goes back to Idle. Emptying
 * the drawer resets the LEDs and, after a passed check, plays the final door animation and
 * completes the puzzle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FMOD.Studio;
using UnityEngine;
using static Helpers;

public class PhotoBoothPuzzle : Puzzle
{
    /// <summary>
    /// Item name inserted in each reader, or null when empty: 0 and 1 are the two ticket/visa
    /// readers, 2 is the passport reader.
    /// </summary>
    private string[] itemsInSlots;
    /// <summary>
    /// The only item each slot accepts, by the same index; documentSlot takes exactly this item
    /// from the inventory.
    /// </summary>
    private string[] correctItems;

    public bool IsCleaningDone => cleaningDone;

    /// <summary>
    /// Saved together with chairHeight so LoadState can restore them; set by CleaningCompleted and
    /// required for a good photo.
    /// </summary>
    [SerializeField] private bool cleaningDone;
    private bool finalPassportGiven;
    private bool goodPhoto;
    private bool draggingChair;
    private bool finalCheckVoicePlayed;
    /// <summary>
    /// Chair level from 0 at the bottom to 4 at the top; only 3 makes the photo good.
    /// </summary>
    [SerializeField] private int chairHeight = 0;
    private List<Led> leds;
    private Led cleaningLed;
    private Led eyeLevelLed;
    private enum LedState { Off, White, Green, Red }
    private enum MachineState { Idle, Photo, WaitingForDocuments, Evaluating }
    /// <summary>
    /// Idle accepts the passport, Photo covers the photo sequence, WaitingForDocuments accepts the
    /// two papers and Evaluating blocks every slot.
    /// </summary>
    private MachineState machineState = MachineState.Idle;

    /// <summary>
    /// Shows one state by activating exactly one of four child objects; the optional secondary
    /// panel only has red and off, so every non-red state shows it off.
    /// </summary>
    private class Led
    {
        private Transform root;
        private Transform secondaryRoot;

        public Led(GameObject root, GameObject secondaryRoot = null)
        {
            this.root = root.transform;
            this.secondaryRoot = secondaryRoot?.transform;
        }

        public void Set(LedState state)
        {
            root.Find("led_off").gameObject.SetActive(state == LedState.Off);
            root.Find("led_on").gameObject.SetActive(state == LedState.White);
            root.Find("led_green").gameObject.SetActive(state == LedState.Green);
            root.Find("led_red").gameObject.SetActive(state == LedState.Red);

            if (secondaryRoot == null) return;
            secondaryRoot.Find("led_red").gameObject.SetActive(state == LedState.Red);
            secondaryRoot.Find("led_off").gameObject.SetActive(state != LedState.Red);
        }
    }

    private List<GameObject> returnableObjects;

    private ProxyResponse chairResponse;

    public bool GoodPhotoTakenAtLeastOnce;

    public PhotoBoothPuzzle()
    {
        itemsInSlots = new string[3];
        correctItems = new[] { "visa_ticket", "visa_done_1", "passport" };

        // The indices matter elsewhere: 0 and 1 mirror the two paper slots, 2 the passport and 3
        // the camera, each with a twin under leds_2 except the camera.
        leds = new List<Led>
        {
            new Led(GoFind("visa_check_booth_photo_window_1/photo_window/photo_window_panel/leds/approval_led"),
                GoFind("visa_check_booth_photo_window_1/photo_window/photo_window_panel/leds_2/approval_led")),
            new Led(GoFind("visa_check_booth_photo_window_1/photo_window/photo_window_panel/leds/visa_led"),
                GoFind("visa_check_booth_photo_window_1/photo_window/photo_window_panel/leds_2/visa_led")),
            new Led(GoFind("visa_check_booth_photo_window_1/photo_window/photo_window_panel/leds/passport_led"),
                GoFind("visa_check_booth_photo_window_1/photo_window/photo_window_panel/leds_2/passport_led")),
            new Led(GoFind("visa_check_booth_photo_window_1/photo_window/photo_window_panel/leds/camera_led"))
        };

        cleaningLed = new Led(GoFind("visa_check_booth_photo_window_1/photo_window/photo_window_panel/leds_2/camera_led"));
        eyeLevelLed = new Led(GoFind("visa_check_booth_photo_window_1/photo_window/photo_window_panel/leds_2/eye_lvl_led"));

        returnableObjects = new List<GameObject>
        {
            GoFind("visa_check_booth_photo_window_1/give_papers_drawer_1/drawer_content/visa"),
            GoFind("visa_check_booth_photo_window_1/give_papers_drawer_1/drawer_content/ticket"),
            GoFind("visa_check_booth_photo_window_1/give_papers_drawer_1/drawer_content/passport"),
            GoFind("visa_check_booth_photo_window_1/give_papers_drawer_1/drawer_content/passport_done")
        };

        // Drawer items start hidden; each handler reports its own object's name, because a foreach
        // variable is scoped per iteration.
        foreach (var returnableObject in returnableObjects)
        {
            returnableObject.GetComponent<Obtainable>().PickedUp +=
                () => { checkDrawerEmpty(returnableObject.GetComponent<Obtainable>().Name); };
            returnableObject.SetActive(false);
        }

        SoundManager.Pos(SoundManager.Cache("event:/SOUND FX/Animations/Visa Booth Machine"),
            GoFind("visa_check_booth_photo_window_1"));
        SoundManager.Pos(SoundManager.Cache("event:/DIALOG/Visa Machine Voice"),
            GoFind("board_stewardess_waving_visa_booth"));

        // Each reader passes its own index to documentSlot, which must match the order of
        // itemsInSlots and correctItems.
        GoFind("ticket_visa_reader_1/ticket_visa_reader_1_slot").GetComponent<InteractTrigger>()
            .AddSimpleResponse(() => { documentSlot(0); }, null);
        GoFind("ticket_visa_reader_2/ticket_visa_reader_2_slot").GetComponent<InteractTrigger>()
            .AddSimpleResponse(() => { documentSlot(1); }, null);
        GoFind("passport_reader/passport_reader_slot").GetComponent<InteractTrigger>()
            .AddSimpleResponse(() => { documentSlot(2); }, null);

        // The response is kept so dragging can switch its in-progress override and its caller's
        // dragging flag.
        chairResponse = GoFind("visa_check_chair/chair_level_0/chair_level_1/chair_level_2/chair_rota_part/chair_rota_slot")
            .GetComponent<InteractTrigger>().AddSimpleResponse(adjustChair, null);

        GOCache.Find("/PUZZLES/LANDING_BAY/bay_sink_1/tap_base/tap_neck/tap_water_slot")
            .GetComponent<InteractTrigger>().AddSimpleResponse(spongeWettingAnimation, null);

        GOCache.Find("/PUZZLES/LANDING_BAY/visa_check_booth_button/card_reader_button_slot/card_reader_survey_button/card_button_slot_inside")
            .GetComponent<InteractTrigger>().AddSimpleResponse(doorOpeningSlot, null);
    }

    public override void Update()
    {
        // While dragging, releasing interact ends the drag, and dragging onto the right or left
        // collider moves the chair one level down or up.
        if (draggingChair)
        {
            if (InputManager.IsKeyRelease("interact")) finishDragging();
            if (Raycaster.DragRaycast(out RaycastHit hit))
            {
                if (hit.transform.name == "rota_right_collider") adjustChairFinished(false);
                if (hit.transform.name == "rota_left_collider") adjustChairFinished(true);
            }
        }
    }

    public void CleaningCompleted()
    {
        cleaningDone = true;
    }

    private void doorOpeningSlot()
    {
        // Two seconds after the button, the greeting plays and the insert prompt follows when it
        // ends.
        Timeout.SetTimeout(2f, () =>
        {
            SoundManager.WaitForEndThen(playVoice("Hello there"), () => { playVoice("Please insert"); });
        });
    }

    private void documentSlot(int slot)
    {
        // No slot reacts while papers are being judged, and the passport slot only works while
        // Idle, so the passport cannot be ejected during the photo.
        if (machineState == MachineState.Evaluating) return;
        if (slot == 2 && machineState != MachineState.Idle) return;

        GameObject reader = GoFind(slot == 2 ? "passport_reader" : $"ticket_visa_reader_{slot + 1}");
        Animation anim = reader.GetComponent<Animation>();

        // A reader that is still animating ignores clicks, which keeps an insert and an eject from
        // overlapping.
        if (anim.isPlaying) return;

        // An occupied slot is ejected: the insert clip plays backwards, the item goes back to the
        // player and the slot empties.
        if (itemsInSlots[slot] != null)
        {
            PlayReverse(anim, $"check_booth_card_reader_{shortName(itemsInSlots[slot])}_insert");
            SoundManager.Pos(SoundManager.Play("event:/SOUND FX/Animations/Puzzles/Visa_check_obtain"), anim.gameObject);
            ItemReobtained(itemsInSlots[slot], true);
            itemsInSlots[slot] = null;
            Timeout.SetTimeout(0.3f, updateDocumentLeds);
            return;
        }

        string item = correctItems[slot];

        // Nothing happens unless the player carries this slot's exact item.
        if (Inventory.TryRemoveItem(item))
        {
            ItemInside(item, false);
            PlayForward(anim, $"check_booth_card_reader_{shortName(item)}_insert");
            SoundManager.Pos(SoundManager.Play("event:/SOUND FX/Animations/Unique Animation/Card_reader_insert"), anim.gameObject);
            itemsInSlots[slot] = item;
            Timeout.SetTimeout(0.3f, updateDocumentLeds);

            // Inserting the passport also enables a door collider for 3 seconds.
            if (slot == 2)
            {
                var passportRotaDoor = GoFind("visa_check_booth_doors/rota_door_right/rota_door_right_collider_2");
                passportRotaDoor.GetComponent<MeshCollider>().enabled = true;
                Timeout.SetTimeout(3f, () => { passportRotaDoor.GetComponent<MeshCollider>().enabled = false; });
            }
        }
    }

    private string shortName(string item) => item == "visa_ticket" ? "card" : item == "visa_done_1" ? "visa" : "passport";

    private Animation animForDocumentSlot(int slot) => GoFind(slot == 2 ? "passport_reader" : $"ticket_visa_reader_{slot + 1}").GetComponent<Animation>();

    private void updateDocumentLeds()
    {
        for (int i = 0; i < 2; i++) leds[i].Set(itemsInSlots[i] == null ? LedState.Off : LedState.White);
        // The passport LED is left alone outside Idle, so the green that pullInPassport gives it
        // is not overwritten.
        if (machineState == MachineState.Idle) leds[2].Set(itemsInSlots[2] == null ? LedState.Off : LedState.White);
        countDocuments();
    }

    private void countDocuments()
    {
        // Only the passport starts the photo sequence, one second later.
        if (machineState == MachineState.Idle && itemsInSlots[2] == "passport")
        {
            machineState = MachineState.Photo;
            Timeout.SetTimeout(1f, pullInPassport);
        }

        // Filling both paper slots while waiting starts the evaluation.
        if (itemsInSlots[0] != null && itemsInSlots[1] != null && machineState == MachineState.WaitingForDocuments)
        {
            machineState = MachineState.Evaluating;
            Timeout.SetTimeout(0.6f, pullInDocuments);
        }

        // When no visa exists in the inventory or in either slot, any paper already inserted is
        // pulled in, the other slot's LED turns red after 2 s, and after 4 s the machine complains
        // and returns it.
        if (machineState == MachineState.WaitingForDocuments &&
            !Inventory.HasItemAnywhere("visa_done_1") && itemsInSlots[0] != "visa_done_1" && itemsInSlots[1] != "visa_done_1")
        {
            if (itemsInSlots[0] != null || itemsInSlots[1] != null)
            {
                if (itemsInSlots[0] != null)
                {
                    PlayForward(animForDocumentSlot(0), $"check_booth_card_reader_{shortName(itemsInSlots[0])}_pullin");
                    Timeout.SetTimeout(2f, () => leds[1].Set(LedState.Red));
                }
                if (itemsInSlots[1] != null)
                {
                    PlayForward(animForDocumentSlot(1), $"check_booth_card_reader_{shortName(itemsInSlots[1])}_pullin");
                    Timeout.SetTimeout(2f, () => leds[0].Set(LedState.Red));
                }
                
                machineState = MachineState.Evaluating;

                Timeout.SetTimeout(4f, () => { SoundManager.WaitForEndThen(playVoice("Oops something went wrong"), returnBadDocuments); });
            }
        }
    }

    private void pullInDocuments()
    {
        // Both paper slots are filled here, since countDocuments only schedules this call when
        // they are.
        for (int i = 0; i < 2; i++) PlayForward(animForDocumentSlot(i), $"check_booth_card_reader_{shortName(itemsInSlots[i])}_pullin");
        Timeout.SetTimeout(0.5f, () => SoundManager.Param(SoundManager.Play("event:/SOUND FX/Animations/Visa Booth Machine"), "Machine State", "Computing 2.5sec"));
        Timeout.SetTimeout(3f, checkDocuments);
        SoundManager.Pos(SoundManager.Play("event:/SOUND FX/Animations/Unique Animation/Card_reader_button_push"), animForDocumentSlot(0).gameObject);
    }

    private void pullInPassport()
    {
        PlayForward(animForDocumentSlot(2), "check_booth_card_reader_passport_pullin");
        PlayForward(GoFind("visa_check_booth_doors").GetComponent<Animation>(), "visa_booth_rota_door_2");
        Timeout.SetTimeout(1f, () => leds[2].Set(LedState.Green));
        Timeout.SetTimeout(2f, showPhotoLed);
    }

    private void checkDocuments()
    {
        bool everythingOk = true;
        for (int i = 0; i < 2; i++)
        {
            LedState state = itemsInSlots[i] == correctItems[i] ? LedState.Green : LedState.Red;
            int saveI = i;

            // A visa in slot 1 still fails when VisaOfficePuzzle reports CorrectNumber as false,
            // even though it matches correctItems.
            if (i == 1 && itemsInSlots[1] == "visa_done_1" && !PuzzleManager.GetPuzzle<VisaOfficePuzzle>().CorrectNumber)
            {
                state = LedState.Red;
                everythingOk = false;
            }

            // LEDs light one after another, 0.5 s apart; saveI and state are captured per
            // iteration for the delayed calls.
            Timeout.SetTimeout(0.5f * i, () => { leds[saveI].Set(state); });
            if (itemsInSlots[i] != correctItems[i]) everythingOk = false;
        }

        if (everythingOk) giveFinalPassport();
        else Timeout.SetTimeout(2f, () => { SoundManager.WaitForEndThen(playVoice("Oops something went wrong"), returnBadDocuments); });
    }

    private void returnBadDocuments()
    {
        // The identity theft line plays only after a real evaluation and when VisaOfficePuzzle's
        // StolenVisa is set.
        if (machineState == MachineState.Evaluating && PuzzleManager.GetPuzzle<VisaOfficePuzzle>().StolenVisa) playVoice("Identity theft is not a joke");

        GoFind("visa_check_booth_photo_window_1/give_papers_drawer_1").GetComponent<Animation>().Play("visa_check_give_papers_fail");
        // Only papers that were actually inserted reappear in the drawer; the slots are then
        // cleared and the machine returns to Idle.
        returnableObjects[0].SetActive(itemsInSlots.Contains("visa_done_1"));
        returnableObjects[1].SetActive(itemsInSlots.Contains("visa_ticket"));
        returnableObjects[2].SetActive(itemsInSlots.Contains("passport"));
        machineState = MachineState.Idle;
        itemsInSlots = new string[3];
    }

    private void returnPassport()
    {
        // After a failed photo only the passport comes back; the paper slots keep their contents.
        itemsInSlots[2] = null;
        GoFind("visa_check_booth_photo_window_1/give_papers_drawer_1").GetComponent<Animation>().Play("visa_check_give_papers_fail");
        returnableObjects[0].SetActive(false);
        returnableObjects[1].SetActive(false);
        returnableObjects[2].SetActive(true);
        machineState = MachineState.Idle;
    }

    private void checkDrawerEmpty(string obtainedItem)
    {
        ItemReobtained(obtainedItem, false);

        // The drawer resets only once every returnable item is inactive, so taking one of several
        // items does nothing more.
        if (returnableObjects.All(r => !r.activeSelf))
        {
            GoFind("visa_check_booth_photo_window_1/give_papers_drawer_1").GetComponent<Animation>().Play("visa_check_give_papers_reset");
            Timeout.SetTimeout(0.3f, updateDocumentLeds);
            Timeout.SetTimeout(0.3f, resetPhotoLeds);

            if (finalPassportGiven)
            {
                PlayForward(GoFind("visa_check_booth_doors").GetComponent<Animation>(), "visa_booth_rota_door_3");
                PuzzleCompleted(true);
            }
            else
            {
                // Without a finished passport, the door animation from pullInPassport runs
                // backwards.
                PlayReverse(GoFind("visa_check_booth_doors").GetComponent<Animation>(), "visa_booth_rota_door_2");
            }
        }
    }

    private void resetPhotoLeds()
    {
        leds[3].Set(LedState.Off);
        cleaningLed.Set(LedState.Off);
        eyeLevelLed.Set(LedState.Off);
    }

    private void showPhotoLed()
    {
        leds[3].Set(LedState.White);
        Timeout.SetTimeout(0.5f, () => { SoundManager.WaitForEndThen(playVoice("Picture taken"), preparePhoto); });
    }

    private void preparePhoto()
    {
        // Timeline from here: countdown sound at 0.5 s, flash at 3.5 s, computing sound at 5 s and
        // evaluation at 7 s.
        SoundManager.Param(SoundManager.Play("event:/SOUND FX/Animations/Visa Booth Machine"), "Machine State", "Flash Ready");
        Timeout.SetTimeout(0.5f, () => SoundManager.Param(SoundManager.Play("event:/SOUND FX/Animations/Visa Booth Machine"), "Machine State", "Countdown 3sec"));
        Timeout.SetTimeout(3.5f, takePhoto);
        Timeout.SetTimeout(5f, () => SoundManager.Param(SoundManager.Play("event:/SOUND FX/Animations/Visa Booth Machine"), "Machine State", "Computing 1sec"));
        Timeout.SetTimeout(7f, evaluatePhoto);
    }

    private void takePhoto()
    {
        SoundManager.Param(SoundManager.Play("event:/SOUND FX/Animations/Visa Booth Machine"), "Machine State", "Flash");
        GoFind("visa_check_flash/lighds").GetComponent<Animation>().Play();
        CineCamera zoomCamera = GoFind("visa_check_chair/chair_level_0/chair_level_1/chair_level_2/visa_check_chair_CINECAM/visa_check_chair_zoom_slot").GetComponent<CineCamera>();
        // The result is fixed at the flash, so changing the chair or camera afterwards does not
        // affect evaluatePhoto.
        goodPhoto = chairHeight == 3 && cleaningDone && zoomCamera.IsActive;
        // Stays true once any photo has been good.
        GoodPhotoTakenAtLeastOnce |= goodPhoto;
    }

    private void evaluatePhoto()
    {
        if (goodPhoto)
        {
            leds[3].Set(LedState.Green);
            // The full line plays the first time only; later passes use the short version.
            string finalCheckVoice = finalCheckVoicePlayed ? "Just one final check (Short)" : "Just one final check";
            finalCheckVoicePlayed = true;
            Timeout.SetTimeout(2.5f, () => { SoundManager.WaitForEndThen(playVoice(finalCheckVoice), startWaitingForDocuments); });
        }
        else
        {
            leds[3].Set(LedState.Red);
            // The cleaning LED is blamed first; the eye-level LED lights only when cleaning is
            // done, which also covers an inactive zoom camera.
            if (!cleaningDone) cleaningLed.Set(LedState.Red);
            else eyeLevelLed.Set(LedState.Red);

            Timeout.SetTimeout(2f, () => { playVoice("Your picture doesn't seem to match"); });
            Timeout.SetTimeout(3f, returnPassport);
            Timeout.SetTimeout(4f, catFightCollider);
        }
    }

    private void startWaitingForDocuments()
    {
        // The state changes 2 s in, while countDocuments runs when the voice ends, so papers
        // inserted during the line are checked then.
        Timeout.SetTimeout(2f, () => { machineState = MachineState.WaitingForDocuments; });
        SoundManager.WaitForEndThen(playVoice("Please insert your Visa and application ticket"), countDocuments);
    }

    private void catFightCollider() 
    {
        // Enables that object's collider only when it exists and is active.
        if (GoFind("turn_off_landing_cat_collider") != null && GoFind("turn_off_landing_cat_collider").activeSelf) GoFind("turn_off_landing_cat_collider").GetComponent<Collider>().enabled = true;
    }

    private void giveFinalPassport()
    {
        // Read by checkDrawerEmpty to open the final door and complete the puzzle. Slots are
        // cleared, so inserted documents are not returned; the drawer brings the finished passport.
        finalPassportGiven = true;
        machineState = MachineState.Idle;
        itemsInSlots = new string[3];
        // The drawer with the finished passport and the thank-you line both start 2 s after the
        // check passes.
        Timeout.SetTimeout(2f, () =>
        {
            GoFind("visa_check_booth_photo_window_1/give_papers_drawer_1").GetComponent<Animation>().Play("visa_check_give_papers_done");
            returnableObjects[3].SetActive(true);
        });
        Timeout.SetTimeout(2f, () => { playVoice("Thank you"); });
    }

    private void adjustChair()
    {
        // Starts a drag that Update ends on release or after one level step.
        draggingChair = true;
        chairResponse.InProgressOverride = true;
        (chairResponse.Caller as InteractTrigger).IsDragging = true;
    }

    private void finishDragging()
    {
        draggingChair = false;
        chairResponse.InProgressOverride = false;
        (chairResponse.Caller as InteractTrigger).IsDragging = false;
    }

    private void adjustChairFinished(bool up)
    {
        Animation anim = GoFind("visa_check_chair").GetComponent<Animation>();
        // A chair clip still running at non-zero speed blocks further steps.
        if (anim.isPlaying && DefaultState(anim).speed != 0) return;

        // At the limits 4 and 0 a stop animation plays instead, and the height stays the same.
        if (chairHeight == 4 && up)
        {
            PlayForward(anim, "visa_check_chair_nyiknyik_top");
            finishDragging();
            return;
        }
        if (chairHeight == 0 && !up)
        {
            PlayForward(anim, "visa_check_chair_nyiknyik_bot");
            finishDragging();
            return;
        }

        ForwardReverse(anim, up);
        Step(ref chairHeight, up);
        GoFind("visa_check_chair/chair_level_0/chair_level_1/chair_level_2/chair_rota_FMOD").GetComponent<FMODUnity.StudioEventEmitter>().Play();
        finishDragging();
    }

    private void spongeWettingAnimation()
    {
        // Waits the sponge container's animation length plus 0.05 s, then calls the Clicked
        // handlers of the wet sponge's Obtainable and InspectHandler.
        Timeout.SetTimeout(DefaultState(GOCache.Find("/PUZZLES/LANDING_BAY/bay_sink_1/tap_base/tap_neck/sponge_container")
                .GetComponent<Animation>()).length +
            0.05f,
            () =>
            {
                GOCache.Find("/PUZZLES/LANDING_BAY/bay_sink_1/tap_base/tap_neck/sponge_container/sponges_container/sponge_wet")
                    .GetComponent<Obtainable>().Clicked();
                GOCache.Find("/PUZZLES/LANDING_BAY/bay_sink_1/tap_base/tap_neck/sponge_container/sponges_container/sponge_wet")
                    .GetComponent<InspectHandler>().Clicked(true);
            });
    }

    private EventInstance playVoice(string voice)
    {
        GoFind("board_stewardess_waving_visa_booth/mouth_container").GetComponent<Animation>().Play();
        // The mouth loops while the line plays and is switched to play once when the sound ends,
        // so it stops after its current cycle.
        DefaultState(GoFind("board_stewardess_waving_visa_booth/mouth_container").GetComponent<Animation>()).wrapMode = WrapMode.Loop;
        var instance = SoundManager.Param(SoundManager.Play("event:/DIALOG/Visa Machine Voice"), "Visa Machine Voice", voice);
        // The subtitle key is the voice name prefixed with photo_booth_machine.
        SubtitleManager.ShowSubtitle($"photo_booth_machine.{voice}", instance);
        SoundManager.WaitForEndThen(instance, () => { DefaultState(GoFind("board_stewardess_waving_visa_booth/mouth_container").GetComponent<Animation>()).wrapMode = WrapMode.Once; });
        return instance;
    }

    public override void LoadState()
    {
        if (chairHeight != 0)
        {
            Animation chairAnim = GoFind("visa_check_chair").GetComponent<Animation>();
            // Height 4 jumps to the clip's end; other heights freeze the clip at chairHeight * 1.5
            // + 0.1 s, so height 2 gives 3.1 s, and Sample applies that pose at once.
            if (chairHeight == 4)
            {
                End(chairAnim);
            }
            else
            {
                chairAnim.Play();
                DefaultState(chairAnim).time = chairHeight * 1.5f + 0.1f;
                chairAnim.Sample();
                DefaultState(chairAnim).speed = 0f;
            }
        }

        // Finished cleaning hides the sponge container, and a completed puzzle replays the final
        // door animation.
        if (cleaningDone) GOCache.Find("/PUZZLES/LANDING_BAY/SPONGE_CONTAINER").SetActive(false);
        if (completed) PlayForward(GoFind("visa_check_booth_doors").GetComponent<Animation>(), "visa_booth_rota_door_3");
    }

    private GameObject GoFind(string path)
    {
        // Every path is relative to this puzzle's root under the landing bay.
        return GOCache.Find($"/PUZZLES/LANDING_BAY/visa_check_booth_puzzle/{path}");
    }
}
