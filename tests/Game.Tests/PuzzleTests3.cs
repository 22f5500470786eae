using System;
using System.Collections.Generic;
using System.Linq;
using GameHost;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;
using P = GameHost.Stage.Puz3;
using static Session;

/// <summary>
/// Jobs D11-D16: the visa office, the rotating door, the visa check booth with its lens cleaning,
/// the toilet latches, fishing and the dial locks, played as the player plays them.
/// </summary>
public class PuzzleTests3 : GameTest
{
    public override void Dispose()
    {
        base.Dispose();
        Config.Cheats.Console = false;
    }

    // The player walks to a puzzle's spot (facing it); the nearby slots refresh twice a second.
    static void GoTo(Vector3 spot)
    {
        QHelpers.Player.transform.position = spot;
        Play.Wait(0.6f);
    }

    // Scrolls to a carried item, so it is the one in hand.
    static void Hold(string item)
    {
        for (int i = 0; i < 20 && Inventory.ActiveItem != item; i++) Play.Press("next");
        Assert.Equal(item, Inventory.ActiveItem);
    }

    static bool On(string path) => Play.Find(path).activeSelf;
    static InteractTrigger Trigger(string path) => Play.Find(path).GetComponent<InteractTrigger>();
    static T Puzzle<T>() where T : Puzzle => PuzzleManager.GetPuzzle<T>();
    static Animation Anim(string path) => Play.Find(path).GetComponent<Animation>();

    // Turns a dial of a lock by dragging it: down steps to the next number, up to the previous one.
    static void Turn(string group, int dial, int steps)
    {
        for (int i = 0; i < Math.Abs(steps); i++)
        {
            Play.Drag(group + "dial_" + dial, group + "drag_colliders/drag_" + (steps > 0 ? "down" : "up"));
            Play.Wait(0.15f);
        }
    }

    static int[] Numbers(string group) => Enumerable.Range(0, 3).Select(i => Play.Find(group + "dial_" + i).GetComponent<Dial>().CurrentNumber).ToArray();

    const string DrawerDials = P.Drawer + "doc_drawer_dial/";

    // Opens the office drawer's lock (its code, then its handle) and takes the ink ribbon.
    static void TakeRibbon()
    {
        GoTo(P.OfficeSpot);
        Play.Interact(P.Drawer + "doc_drawer_CINECAM/doc_drawer_zoom_slot");
        for (int i = 0; i < 3; i++) Turn(DrawerDials, i, P.DrawerCode[i]);
        Play.Interact(P.Drawer + "doc_drawer_handle");
        Play.Wait(1.1f);
        Play.Press("free_mouse");
        Play.Wait(0.6f);
        Play.Interact(P.Drawer + "content/ink_ribbon");
    }

    static void Type(params string[] keys)
    {
        foreach (string k in keys) Play.Interact(P.Office + "visa_key_pad_body/buttons/button_" + k);
    }

    static string Display => Play.Find(P.Office + "visa_key_pad_body/display").GetComponent<TMPro.TMP_Text>().text;

    // At the office: the ribbon into the printer, a number typed and entered, the visa printed.
    static void PrintVisa(params string[] number)
    {
        TakeRibbon();
        Play.Interact(P.Office + "visa_key_pad_CINECAM/visa_key_pad_zoom_slot");
        Play.Interact(P.Office + "visa_key_pad_body/visa_key_pad_ribbon_slot_1");
        Type(number);
        Type("enter");
        Play.Wait(2.1f);
        Play.Press("free_mouse");
    }

    // The application ticket (the survey's) and the passport the player brings to the booth.
    static void Papers()
    {
        Inventory.Obtain("visa_ticket");
        Inventory.Obtain("passport");
    }

    // Scrubs the booth's lens in its close-up: a stroke a list of points on the glass (x, y from its centre, in metres);
    // the button goes down on the first and the held mouse moves to each next one.
    static void Scrub(params float[][] strokes)
    {
        Vector3 glass = Play.Find(P.Lens + "sponge_collider").transform.position;
        Vector2 At(float[] s, int i) => QHelpers.MainCamera.GetComponent<Camera>().WorldToScreenPoint(glass + new Vector3(s[i], s[i + 1], 0));
        foreach (float[] s in strokes)
        {
            Play.MoveMouse(At(s, 0) - Mouse.current.position.ReadValue());
            Play.Hold("click");
            for (int i = 2; i < s.Length; i += 2) Play.MoveMouse(At(s, i) - At(s, i - 2));
            Play.Release("click");
        }
    }

    // Three zigzag strokes over the whole glass.
    static readonly float[][] Zigzags = { new[] { -0.14f, 0.12f, 0.14f, 0.08f, -0.14f, 0.04f }, new[] { -0.14f, 0, 0.14f, -0.04f, -0.14f, -0.08f },
        new[] { 0.14f, -0.11f, -0.14f, -0.13f } };

    // The dry sponge from the sink, wet at its tap, scrubbed over the lens (all of it unless given the strokes).
    static void CleanLens(params float[][] strokes)
    {
        GoTo(P.SinkSpot);
        Play.Interact("/sponge_pickup");
        Play.Interact(P.Tap + "tap_water_slot");
        Play.Wait(1.2f);
        Play.Press("free_mouse");
        GoTo(P.BoothSpot);
        Play.Interact(P.Lens + "sponge_zoomslot");
        Scrub(strokes.Length > 0 ? strokes : Zigzags);
        Play.Press("free_mouse");
    }

    // Raises the booth's chair a step a drag (its handle dragged left).
    static void RaiseChair(int steps)
    {
        for (int i = 0; i < steps; i++)
        {
            Play.Drag(P.Chair + "chair_rota_part/chair_rota_slot", P.Chair + "chair_rota_part/rota_left_collider");
            Play.Wait(1.6f);
        }
    }

    static void Insert(string item, string reader)
    {
        Hold(item);
        Play.Interact(P.Booth + reader + "/" + reader + "_slot");
    }

    // The passport goes in, the player sits in the chair's view for the flash, and the booth gives its verdict.
    static void TakePhoto()
    {
        Insert("passport", "passport_reader");
        Play.Interact(P.Chair + "visa_check_chair_CINECAM/visa_check_chair_zoom_slot");
        Play.Wait(14f);
        Play.Press("free_mouse");
    }

    static string Led(string led) => new[] { "led_off", "led_on", "led_green", "led_red" }.Single(s => On(P.Window + "photo_window/photo_window_panel/" + led + "/" + s));
    static string Drawer(string paper) => P.Window + "give_papers_drawer_1/drawer_content/" + paper;
    static bool Said(string line) => FMODUnity.RuntimeManager.Started.Any(r => r.Path == "event:/DIALOG/Visa Machine Voice"
        && r.Labels.TryGetValue("Visa Machine Voice", out string l) && l == line);

    [Fact]
    public void D11_TypingTheApplicationNumber_PrintsTheVisa()
    {
        NewGame();
        PrintVisa("2", "7", "1", "8");
        Assert.Equal(new[] { "visa_done_1" }, Enumerable.Range(0, Inventory.ItemCount).Select(Inventory.ItemInSlot));
        Assert.True(Puzzle<VisaOfficePuzzle>().CorrectNumber);
        Assert.True(Puzzle<VisaOfficePuzzle>().IsCompleted);

        // The print saved the game: a load has the visa, the right number and the ribbon in.
        Continue();
        Assert.True(Inventory.HasItem("visa_done_1"));
        Assert.True(Puzzle<VisaOfficePuzzle>().CorrectNumber && Puzzle<VisaOfficePuzzle>().IsCompleted);
        Assert.True(Trigger(P.Office + "visa_key_pad_body/visa_key_pad_ribbon_slot_1").on);
        NoErrors();
    }

    [Fact]
    public void D11_KeysWaitForTheRibbon_AWrongNumberPrintsAStolenVisa()
    {
        NewGame();
        TakeRibbon();
        Play.Interact(P.Office + "visa_key_pad_CINECAM/visa_key_pad_zoom_slot");
        Type("2");
        Assert.Equal("", Display);
        Play.Interact(P.Office + "visa_key_pad_body/visa_key_pad_ribbon_slot_1");
        Type("2", "7", "1", "enter");
        Assert.Equal("", Display);
        Assert.False(Inventory.HasItemAnywhere("visa_done_1"));

        Type("1", "1", "1", "1", "5", "enter");
        Play.Wait(2.1f);
        Assert.True(Inventory.HasItem("visa_done_1"));
        Assert.True(Puzzle<VisaOfficePuzzle>().StolenVisa);
        Assert.False(Puzzle<VisaOfficePuzzle>().IsCompleted);

        // A reprint with the right number replaces it: still one visa, now the player's own.
        Type("2", "7", "1", "8", "enter");
        Play.Wait(2.1f);
        Assert.Equal(1, Inventory.ItemCount);
        Assert.False(Puzzle<VisaOfficePuzzle>().StolenVisa);
        Assert.True(Puzzle<VisaOfficePuzzle>().IsCompleted);
        NoErrors();
    }

    [Fact]
    public void D12_WalkingThroughTheRotatingDoor_LoadsOnThatSide()
    {
        NewGame();
        string ins = P.Door + "landing_bay_rotating_door_ins", outs = P.Door + "landing_bay_rotating_door_outs";
        // Walks through the door on one side, then saves and continues.
        void PassThenContinue(string side)
        {
            Play.Walk(side + "/exit_door_trigger_collider", true);
            Play.Walk(side + "/exit_door_trigger_collider", false);
            SaveInEscMenu();
            Continue();
        }
        PassThenContinue(ins);
        Assert.False(On(ins));
        Assert.True(On(outs));

        // Back in through the gate: one pass, one flip.
        PassThenContinue(outs);
        Assert.True(On(ins));
        Assert.False(On(outs));
        NoErrors();
    }

    [Fact]
    public void D13_LensCleaning_OnlyTheWetSpongeCleans()
    {
        NewGame();
        GoTo(P.SinkSpot);
        Play.Interact("/sponge_pickup");
        GoTo(P.BoothSpot);
        Play.Interact(P.Lens + "sponge_zoomslot");
        Scrub(Zigzags);
        Play.Press("free_mouse");
        Assert.False(Puzzle<PhotoBoothPuzzle>().IsCleaningDone);

        GoTo(P.SinkSpot);
        Play.Interact(P.Tap + "tap_water_slot");
        Play.Wait(1.2f);
        Play.Press("free_mouse");
        Assert.Equal("sponge_wet", Inventory.ActiveItem);
        GoTo(P.BoothSpot);
        Play.Interact(P.Lens + "sponge_zoomslot");
        Scrub(Zigzags);
        Play.Press("free_mouse");
        Assert.True(Puzzle<PhotoBoothPuzzle>().IsCleaningDone);
        NoErrors();
    }

    [Fact]
    public void D13_TooLittleScrubbing_LeavesTheLensDirty()
    {
        NewGame();
        // One short wipe low on the glass: most of it, and its middle, stay dirty.
        CleanLens(new[] { -0.1f, -0.1f, 0, -0.1f });
        Assert.False(Puzzle<PhotoBoothPuzzle>().IsCleaningDone);
        NoErrors();
    }

    // With a clean lens and the chair at eye level the photo passes; then the ticket and the visa go in.
    static void GoodPhotoThenPapers()
    {
        CleanLens();
        RaiseChair(3);
        TakePhoto();
        Assert.Equal("led_green", Led("leds/camera_led"));
        Play.Wait(7.5f);
        Insert("visa_ticket", "ticket_visa_reader_1");
        Insert("visa_done_1", "ticket_visa_reader_2");
    }

    [Fact]
    public void D13_GoodPhotoAndPapers_OpenTheBoothDoor()
    {
        NewGame();
        Papers();
        PrintVisa("2", "7", "1", "8");
        GoodPhotoThenPapers();
        Play.Wait(8f);
        Assert.Equal("led_green", Led("leds/visa_led"));
        Assert.True(Said("Thank you"));
        Play.Interact(Drawer("passport_done"));
        Assert.True(Puzzle<PhotoBoothPuzzle>().IsCompleted);
        Assert.False(On(P.Booth + "visa_check_booth_doors/exit_blocker"));
        Assert.Equal("passport", Inventory.ActiveItem);

        // The completion saved the game: a load has the door open, the chair at eye level, the lens done.
        Continue();
        Assert.True(Puzzle<PhotoBoothPuzzle>().IsCompleted && Puzzle<PhotoBoothPuzzle>().GoodPhotoTakenAtLeastOnce);
        Assert.False(On(P.Booth + "visa_check_booth_doors/exit_blocker"));
        Assert.Equal(4.6f, Anim(P.Booth + "visa_check_chair")["visa_check_chair_up"].time, 3);
        Assert.False(On(P.Lens));
        NoErrors();
    }

    [Fact]
    public void D13_BadPhotoReturnsThePassport_AStolenVisaIsRefused()
    {
        NewGame();
        Papers();
        PrintVisa("1", "1", "1", "1");
        GoTo(P.BoothSpot);
        TakePhoto();
        Assert.Equal("led_red", Led("leds/camera_led"));
        Assert.Equal("led_red", Led("leds_2/camera_led"));
        Play.Wait(4f);
        Assert.True(Play.Find(P.Booth + "turn_off_landing_cat_collider").GetComponent<Collider>().enabled);
        Assert.False(On(Drawer("visa")) || On(Drawer("ticket")));
        Play.Interact(Drawer("passport"));
        Assert.Equal(-1, Anim(P.Booth + "visa_check_booth_doors")["visa_booth_rota_door_2"].speed);

        // Retaken with a clean lens at eye level, the photo passes, but the stolen visa does not.
        GoodPhotoThenPapers();
        Play.Wait(12f);
        Assert.Equal("led_red", Led("leds/visa_led"));
        Assert.True(Said("Identity theft is not a joke"));
        Assert.True(new[] { "visa", "ticket", "passport" }.All(p => On(Drawer(p))));
        Assert.False(Puzzle<PhotoBoothPuzzle>().IsCompleted);
        NoErrors();
    }

    [Fact]
    public void D14_UsingTheDoorOfALatchedToilet_OpensTheLatch()
    {
        NewGame();
        GoTo(P.Toilet1Spot);
        string latch = P.Toilet1 + P.Latch, door = P.Toilet1 + "mobile_toilet_door_with_hole/mobile_toilet_slot";
        Play.Interact(door);
        Play.Wait(0.7f);
        Assert.False(Trigger(latch).on);
        Play.Interact(latch);
        Assert.True(Trigger(latch).on);

        // Saved latched, loaded latched; the door still opens it.
        SaveInEscMenu();
        Continue();
        Assert.True(Trigger(latch).on);
        GoTo(P.Toilet1Spot);
        Play.Interact(door);
        Play.Wait(0.7f);
        Assert.False(Trigger(latch).on);
        NoErrors();
    }

    static Animator Rod => Play.Find(Stage.FishingRoot + "fishing_spot_1_CINECAM/pole_hand_cam_container").GetComponent<Animator>();
    static bool RodIs(string state) => Rod.GetCurrentAnimatorStateInfo(0).IsName(state);

    // From a new game the console's scene command takes the player to the fishing scene.
    static void ToFishingScene()
    {
        NewGame();
        Play.Press("console");
        Play.Type("scene " + Stage.FishingScene, true);
        Play.Frames(3);
    }

    // The player goes to the fishing spot and takes the rod.
    static void GoFishing()
    {
        ToFishingScene();
        GoTo(Stage.FishingSpot);
        Play.Interact(Stage.FishingRoot + "fishing_spot_1_CINECAM/fishing_spot_1_zoom_slot");
        Play.Wait(0.6f);
    }

    // Casts and waits for the bite (10 to 25 s).
    static void Cast()
    {
        Play.Press("interact");
        for (int i = 0; i < 30 * 60 && !RodIs("P2 Start Catch Indication"); i++) Play.Frames();
        Assert.True(RodIs("P2 Start Catch Indication"));
    }

    [Fact]
    public void D15_CastBiteAndReel_LandsAFish()
    {
        GoFishing();
        Assert.True(RodIs("P1 Loop"));
        Cast();
        // Reeling: a click every 0.2 s while the rod reels.
        Play.Press("interact");
        for (int i = 0; i < 40 && RodIs("P3 Reeling Mid"); i++)
        {
            Play.Wait(0.2f);
            Play.Press("interact");
        }
        Play.Wait(1f);
        Assert.True(RodIs("P3 Have a Fish loop"));
        NoErrors();
    }

    [Fact]
    public void D15_ASaveInTheFishingSceneContinuesThereAndSavesAgain()
    {
        ToFishingScene();
        Assert.True(QHelpers.Player.GetComponent<CMF.AdvancedWalkerController>().enabled && CursorLock.IsLocked);
        SaveInEscMenu();
        Continue();
        Assert.Equal(Stage.FishingScene, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.NotNull(PuzzleManager.GetPuzzle<FishingPuzzle>());
        SaveInEscMenu();
        Assert.True(System.IO.File.Exists(System.IO.Path.Combine(DataPath, "Saved Games", "Slot2", "screen.png")));
        NoErrors();
    }

    [Fact]
    public void D15_EarlyPullOrSlackReel_FailsAndTheRodCastsAgain()
    {
        GoFishing();
        Play.Press("interact");
        Play.Wait(1.2f);
        Assert.True(RodIs("P2 Loop"));
        Play.Press("interact");
        Play.Wait(0.6f);
        Assert.True(RodIs("P1 Loop"));
        // The pulled cast's fish never bites: long after, a new cast waits 10 s or more for its own.
        Play.Wait(25f);
        float cast = Time.time;
        Cast();
        Assert.True(Time.time - cast >= 10f);
        Play.Press("interact");
        Play.Wait(1.5f);
        Assert.True(RodIs("P1 Loop"));
        Play.Press("interact");
        Play.Wait(1.2f);
        Assert.True(RodIs("P2 Loop"));
        Play.Press("free_mouse");
        Assert.True(RodIs("Idle"));
        NoErrors();
    }

    [Fact]
    public void D16_ToiletDials_OpenOnTheirCode()
    {
        NewGame();
        GoTo(P.Toilet2Spot);
        string dials = P.ToiletLock + "lock_dial_1_high/", closed = P.ToiletDial + "mobile_toilet_dial_closed";
        Play.Interact(P.ToiletLock + "toilet_dial_CINECAM/toilet_dial_zoom_slot");
        Turn(dials, 0, -3);
        Turn(dials, 2, 4);
        Assert.Equal(new[] { 7, 0, 4 }, Numbers(dials));
        Assert.True(On(closed));
        Turn(dials, 2, 1);
        Assert.False(On(closed));
        Assert.True(On(P.Toilet2));

        // The lock saved the game: a load has the toilet open.
        Continue();
        Assert.False(On(closed));
        Assert.True(On(P.Toilet2));
        NoErrors();
    }

    [Fact]
    public void D16_DrawerDials_AreCheckedOnlyByItsHandle()
    {
        NewGame();
        GoTo(P.OfficeSpot);
        Play.Interact(P.Drawer + "doc_drawer_CINECAM/doc_drawer_zoom_slot");
        Turn(DrawerDials, 0, 3);
        Turn(DrawerDials, 1, 1);
        Play.Interact(P.Drawer + "doc_drawer_handle");
        Play.Wait(1.1f);
        Assert.False(On(P.Drawer + "content/ink_ribbon"));
        Turn(DrawerDials, 2, 4);
        Assert.Equal(P.DrawerCode, Numbers(DrawerDials));
        Assert.False(Anim(P.Drawer).isPlaying);
        Play.Interact(P.Drawer + "doc_drawer_handle");
        Play.Wait(1.1f);
        Assert.True(On(P.Drawer + "content/ink_ribbon"));
        NoErrors();
    }
}
