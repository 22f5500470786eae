using System;
using System.Collections.Generic;
using System.Linq;
using GameHost;
using UnityEngine;
using Xunit;
using P = GameHost.Stage.Puz3;

/// <summary>
/// Jobs D11-D16: the visa office, the rotating door, the visa check booth with its lens cleaning,
/// the toilet latches, fishing and the dial locks, played as the player plays them.
/// </summary>
public class PuzzleTests3 : IDisposable
{
    readonly List<string> errors = new List<string>();
    public PuzzleTests3() => Application.logMessageReceived += collect;
    public void Dispose()
    {
        Application.logMessageReceived -= collect;
        Config.Cheats.Console = false;
    }
    void collect(string message, string stack, LogType type)
    {
        if (type == LogType.Error || type == LogType.Exception) errors.Add(message + "\n" + stack);
    }

    void NoErrors() => Assert.True(errors.Count == 0, string.Join("\n", errors));

    // A new game as the player starts one: New game on the title menu, the load screen, a key.
    static void NewGame()
    {
        Session.Launch();
        Play.Click(Stage.EscMenu + "buttons/save_button");
        Play.Wait(6.5f);
        Play.Key(UnityEngine.InputSystem.Key.Space);
        Play.Frames(3);
    }

    // The player walks to a puzzle (standing there facing it); the nearby slots refresh twice a second.
    static void GoTo(Vector3 spot)
    {
        QHelpers.Player.transform.position = spot;
        Play.Wait(0.6f);
    }

    static void Use(string path)
    {
        Play.Look(path);
        Play.Press("interact");
    }

    // Drags from one object to another (a drag slot and the collider of the direction).
    static void Drag(string from, string to)
    {
        Play.Look(from);
        Play.Hold("interact");
        Play.Look(to);
        Play.Release("interact");
    }

    // Scrolls down to a carried item, so it is the one in hand.
    static void Hold(string item)
    {
        for (int i = 0; i < 20 && Inventory.ActiveItem != item; i++)
        {
            UnityEngine.InputSystem.Mouse.current.SetScroll(new Vector2(0, -120));
            Play.Frames(2);
        }
        Assert.Equal(item, Inventory.ActiveItem);
    }

    static bool On(string path) => Play.Find(path).activeSelf;
    static InteractTrigger Trigger(string path) => Play.Find(path).GetComponent<InteractTrigger>();
    static T Puzzle<T>() where T : Puzzle => PuzzleManager.GetPuzzle<T>();

    // Saves in a new slot through the esc menu, and loads the newest save from the title menu's Continue.
    static void Save()
    {
        Play.Press("escmenu");
        Play.Wait(0.4f);
        Play.Click(Stage.EscMenu + "buttons/save_button");
        Play.Wait(0.4f);
        Play.Click(Stage.EscMenu + "save_load/bottom_buttons/save_button");
        Play.Wait(0.4f);
    }

    static void Continue()
    {
        Session.Restart();
        Play.Click(Stage.EscMenu + "buttons/resume_button");
        Play.Wait(6.5f);
        Play.Key(UnityEngine.InputSystem.Key.Space);
        Play.Frames(3);
    }

    [Fact]
    public void D12_WalkingOutThroughTheRotatingDoor_LoadsOutside()
    {
        NewGame();
        string ins = P.Door + "landing_bay_rotating_door_ins", outs = P.Door + "landing_bay_rotating_door_outs";
        GameObject zone = Play.Find(ins + "/exit_door_trigger_collider");
        Play.Walk(zone, true);
        Play.Walk(zone, false);
        Save();
        Continue();
        Assert.False(On(ins));
        Assert.True(On(outs));
        NoErrors();
    }

    [Fact]
    public void D14_UsingTheDoorOfALatchedToilet_OpensTheLatch()
    {
        NewGame();
        GoTo(P.Toilet1Spot);
        string latch = P.Toilet1 + P.Latch, door = P.Toilet1 + "mobile_toilet_door_with_hole/mobile_toilet_slot";
        Use(latch);
        Assert.True(Trigger(latch).on);
        Use(door);
        Play.Wait(0.7f);
        Assert.False(Trigger(latch).on);
        NoErrors();
    }

    // Turns a dial of a lock by dragging it: down steps to the next number, up to the previous one.
    static void Turn(string group, int dial, int steps)
    {
        for (int i = 0; i < Math.Abs(steps); i++)
        {
            Drag(group + "dial_" + dial, group + "drag_colliders/drag_" + (steps > 0 ? "down" : "up"));
            Play.Wait(0.15f);
        }
    }

    static int Number(string group, int dial) => Play.Find(group + "dial_" + dial).GetComponent<Dial>().CurrentNumber;

    // Opens the office drawer's lock (the code, then its handle) and takes the ink ribbon.
    static void TakeRibbon()
    {
        GoTo(P.OfficeSpot);
        Use(P.Drawer + "doc_drawer_CINECAM/doc_drawer_zoom_slot");
        for (int i = 0; i < 3; i++) Turn(P.Drawer + "doc_drawer_dial/", i, P.DrawerCode[i]);
        Use(P.Drawer + "doc_drawer_handle");
        Play.Wait(1.1f);
        Play.Press("free_mouse");
        Play.Wait(0.6f);
        Use(P.Drawer + "content/ink_ribbon");
    }

    static void Type(params string[] keys)
    {
        foreach (string k in keys) Use(P.Office + "visa_key_pad_body/buttons/button_" + k);
    }

    [Fact]
    public void D16_DialLocks_OpenOnTheirCode()
    {
        NewGame();
        GoTo(P.Toilet2Spot);
        string toilet = P.ToiletLock + "lock_dial_1_high/", closed = P.ToiletDial + "mobile_toilet_dial_closed";
        Use(P.ToiletLock + "toilet_dial_CINECAM/toilet_dial_zoom_slot");
        Turn(toilet, 0, -3);
        Turn(toilet, 2, 4);
        Assert.Equal(new[] { 7, 0, 4 }, new[] { Number(toilet, 0), Number(toilet, 1), Number(toilet, 2) });
        Assert.True(On(closed));
        Turn(toilet, 2, 1);
        Assert.False(On(closed));
        Assert.True(On(P.Toilet2));
        NoErrors();
    }

    [Fact]
    public void D11_TypingTheApplicationNumber_PrintsTheVisa()
    {
        NewGame();
        TakeRibbon();
        Use(P.Office + "visa_key_pad_CINECAM/visa_key_pad_zoom_slot");
        Use(P.Office + "visa_key_pad_body/visa_key_pad_ribbon_slot_1");
        Type("2", "7", "1", "8", "enter");
        Play.Wait(2.1f);
        Assert.True(Inventory.HasItemAnywhere("visa_done_1"));
        Assert.True(Puzzle<VisaOfficePuzzle>().CorrectNumber);
        Assert.True(Puzzle<VisaOfficePuzzle>().IsCompleted);
        NoErrors();
    }

    // Scrubs the booth's lens in its close-up: a stroke across the glass. The sponge camera is not
    // drawn by the stand-in, so the test renders it: the stroke's colour over the glass.
    static void Scrub()
    {
        GameObject glass = Play.Find(P.Lens + "sponge_collider");
        Play.Look(glass);
        Play.Hold("click");
        LineRenderer stroke = Play.Find(P.Lens + "line_generator").GetComponentInChildren<LineRenderer>();
        Assert.NotNull(stroke); Assert.NotNull(stroke.material); Assert.NotNull(Play.Find(P.Lens + "spongerenderer_camera").GetComponent<Camera>().targetTexture);
        Array.Fill(Play.Find(P.Lens + "spongerenderer_camera").GetComponent<Camera>().targetTexture.pixels, stroke.material.color);
        Play.Release("click");
    }

    [Fact]
    public void D13_LensCleaning_OnlyTheWetSpongeCleans()
    {
        NewGame();
        GoTo(P.SinkSpot);
        Use("/sponge_pickup");
        GoTo(P.BoothSpot);
        Use(P.Lens + "sponge_zoomslot");
        Scrub();
        Play.Press("free_mouse");
        Assert.False(Puzzle<PhotoBoothPuzzle>().IsCleaningDone);

        GoTo(P.SinkSpot);
        Use(P.Tap + "tap_water_slot");
        Play.Wait(1.2f);
        Play.Press("free_mouse");
        Play.Wait(0.6f);
        Assert.Equal("sponge_wet", Inventory.ActiveItem);
        GoTo(P.BoothSpot);
        Use(P.Lens + "sponge_zoomslot");
        Scrub();
        Play.Press("free_mouse");
        Assert.True(Puzzle<PhotoBoothPuzzle>().IsCleaningDone);
        NoErrors();
    }

    static string Led(string led) => new[] { "led_off", "led_on", "led_green", "led_red" }.Single(s => On(P.Window + "photo_window/photo_window_panel/" + led + "/" + s));

    // The player's way to the booth's papers: the visa printed at the office (with the number typed), the
    // lens cleaned with the wet sponge.
    static void PrintVisa(params string[] number)
    {
        TakeRibbon();
        Use(P.Office + "visa_key_pad_CINECAM/visa_key_pad_zoom_slot");
        Use(P.Office + "visa_key_pad_body/visa_key_pad_ribbon_slot_1");
        Type(number);
        Type("enter");
        Play.Wait(2.1f);
        Play.Press("free_mouse");
    }

    static void CleanLens()
    {
        GoTo(P.SinkSpot);
        Use("/sponge_pickup");
        Use(P.Tap + "tap_water_slot");
        Play.Wait(1.2f);
        Play.Press("free_mouse");
        GoTo(P.BoothSpot);
        Use(P.Lens + "sponge_zoomslot");
        Scrub();
        Play.Press("free_mouse");
    }

    // Raises (or lowers) the booth's chair by dragging its handle left (or right), a step at a time.
    static void Chair(int steps)
    {
        for (int i = 0; i < Math.Abs(steps); i++)
        {
            Drag(P.Chair + "chair_rota_part/chair_rota_slot", P.Chair + "chair_rota_part/rota_" + (steps > 0 ? "left" : "right") + "_collider");
            Play.Wait(1.6f);
        }
    }

    static void Insert(string item, string reader)
    {
        Hold(item);
        Use(P.Booth_ + reader + "/" + reader + "_slot");
    }

    // The passport goes in, the player sits in the chair's view for the flash, and the booth gives its verdict.
    static void TakePhoto()
    {
        Insert("passport", "passport_reader");
        Use(P.Chair + "visa_check_chair_CINECAM/visa_check_chair_zoom_slot");
        Play.Wait(14f);
        Play.Press("free_mouse");
    }

    [Fact]
    public void D13_GoodPhotoAndPapers_OpenTheBoothDoor()
    {
        NewGame();
        Inventory.Obtain("visa_ticket");
        Inventory.Obtain("passport");
        PrintVisa("2", "7", "1", "8");
        CleanLens();
        Chair(3);
        TakePhoto();
        Assert.Equal("led_green", Led("leds/camera_led"));
        Play.Wait(7.5f);
        Insert("visa_ticket", "ticket_visa_reader_1");
        Insert("visa_done_1", "ticket_visa_reader_2");
        Play.Wait(8f);
        Assert.True(On(P.Window + "give_papers_drawer_1/drawer_content/passport_done"));
        Use(P.Window + "give_papers_drawer_1/drawer_content/passport_done");
        Assert.True(Puzzle<PhotoBoothPuzzle>().IsCompleted);
        Assert.True(Play.Find(P.Booth_ + "visa_check_booth_doors").GetComponent<Animation>().IsPlaying("visa_booth_rota_door_3"));
        Assert.Equal("passport", Inventory.ActiveItem);
        NoErrors();
    }

    static Animator Rod => Play.Find(Stage.FishingRoot + "fishing_spot_1_CINECAM/pole_hand_cam_container").GetComponent<Animator>();
    static bool RodIs(string state) => Rod.GetCurrentAnimatorStateInfo(0).IsName(state);

    // The player travels to the fishing spot, a developer's side scene (the game's loader brings it in), and
    // takes the rod.
    static void GoFishing()
    {
        Session.Launch();
        Config.Cheats.Console = true;
        LoadScene.Load(Stage.FishingScene);
        Play.Wait(1.5f);
        Play.Key(UnityEngine.InputSystem.Key.Space);
        Play.Frames(3);
        GoTo(Stage.FishingSpot);
        Use(Stage.FishingRoot + "fishing_spot_1_CINECAM/fishing_spot_1_zoom_slot");
        Play.Wait(0.6f);
    }

    // Casts and waits for the bite (10 to 25 s).
    static void Cast()
    {
        Play.Press("interact");
        for (int i = 0; i < 30 * 60 && !RodIs("P2 Start Catch Indication"); i++) Play.Frames();
        Assert.True(RodIs("P2 Start Catch Indication"));
    }

    // Reels in with a click every interval seconds while the rod reels, then lets the rod settle.
    static void Reel(float interval)
    {
        Play.Press("interact");
        for (int i = 0; i < 40 && RodIs("P3 Reeling Mid"); i++)
        {
            Play.Wait(interval);
            Play.Press("interact");
        }
        Play.Wait(1f);
    }

    [Fact]
    public void D15_CastBiteAndReel_LandsAFish()
    {
        GoFishing();
        Assert.True(RodIs("P1 Loop"));
        Cast();
        Reel(0.2f);
        Assert.True(RodIs("P3 Have a Fish loop"));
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

        Cast();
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
}
