using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using GameHost;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;
using static Session;

/// <summary>
/// Jobs D6-D10: the jigsaw map, the arrow-tower latch, the street telephone, the calendar and the
/// knight-move wrench panel, played as the player plays them (examples/Host/Stage.Puzzles2.cs).
/// </summary>
public class PuzzleTests2 : GameTest
{
    const string J = "/PUZZLES/LANDING_BAY/bay_tower_paper_puzzle/", A = "/PUZZLES/LANDING_BAY/bay_arrow_dial/";
    const string T = "/PUZZLES/LANDING_BAY/street_phone_booth_1/", C = "/PUZZLES/LANDING_BAY/office_calendar/";
    const string K = "/PUZZLES/KISHVAR_GATE/town_station_electric_box_1/";
    const string Tone = "event:/SOUND FX/Animations/Unique Animation/Telephone/Telephone Button Tone";
    // A knight's tour of the panel's 15 slots.
    static readonly int[] Tour = { 0, 6, 14, 9, 2, 11, 12, 4, 10, 3, 5, 13, 8, 1, 7 };

    // The player walks up to a puzzle, standing there (nearby slots refresh twice a second).
    static void GoTo(float x, float z)
    {
        QHelpers.Player.transform.position = new Vector3(x, 0, z);
        Play.Wait(0.6f);
    }

    // Walks up to a close-up's slot and enters the view.
    static void Enter(string zoomSlot, float x, float z = 200)
    {
        GoTo(x, z);
        Play.Interact(zoomSlot);
        Play.Frames(2);
    }

    // Moves the free cursor onto a point of the world.
    static void Point(Vector3 world)
    {
        Play.MoveMouse((Vector2)QHelpers.MainCamera.GetComponent<Camera>().WorldToScreenPoint(world) - Mouse.current.position.ReadValue());
    }

    static T Puzzle<T>() where T : Puzzle => PuzzleManager.GetPuzzle<T>();
    static Animation Anim(string path) => Play.Find(path).GetComponent<Animation>();
    static bool On(string path) => Play.Find(path).activeSelf;
    // A puzzle's record in the autosave (slot 0).
    static JsonElement Saved<P>() => JsonDocument.Parse(File.ReadAllText(Path.Combine(Session.DataPath, "Saved Games", "Slot0", "prirerex_save.json")))
        .RootElement.GetProperty("PuzzleManager").GetProperty("Puzzles").EnumerateArray()
        .First(p => p.GetProperty("$type").GetString().StartsWith(typeof(P).Name + ","));
    static bool SavedCompleted<P>() => Saved<P>().GetProperty("completed").GetBoolean();
    static List<string> Labels(string path, string parameter) =>
        FMODUnity.RuntimeManager.Started.Where(r => r.Path == path && r.Labels.ContainsKey(parameter)).Select(r => r.Labels[parameter]).ToList();

    // --- D6 jigsaw map ---

    // The pieces, loose or in their scattered groups.
    static GameObject[] Pieces() => Enumerable.Range(0, 4).Select(i => Play.Find(J + "paper_puzzle_elements").GetComponentsInChildren<Transform>(true)
        .First(t => t.name == "paper_puzzle_part_" + i).gameObject).ToArray();

    static void ScatterMap()
    {
        Enter(J + "bt_paper_puzzle_CINECAM/bt_paper_puzzle_zoom_slot", -201.5f);
        Play.Interact(J + "paper_puzzle_element_scatter");
        Play.Wait(1.3f);
    }

    // Picks a piece up, turns it left a number of quarter turns, carries it to a point and drops it.
    static void Carry(GameObject piece, int lefts, Vector3 to)
    {
        Play.Look(piece);
        Play.Hold("interact");
        for (int i = 0; i < lefts; i++) Play.Press("left");
        Point(to);
        Play.Wait(0.1f);
        Play.Release("interact");
    }

    // Each piece lies scattered a quarter turn per index; it joins piece 0 where the finished map has it.
    static void JoinToFirst(GameObject[] pieces, int i) =>
        Carry(pieces[i], i, pieces[0].transform.position + Stage.JigsawSolved[i] - Stage.JigsawSolved[0]);

    [Fact]
    public void D6_JigsawPiecesJoinIntoTheMap()
    {
        NewGame();
        GameObject[] pieces = Pieces();
        ScatterMap();
        for (int i = 1; i < 4; i++) JoinToFirst(pieces, i);

        Assert.True(Puzzle<JigsawPuzzle>().IsCompleted);
        Assert.True(SavedCompleted<JigsawPuzzle>());
        Assert.False(On(J + "paper_puzzle_elements"));
        Assert.True(On(J + "paper_puzzle_elements_done"));
        Play.Wait(1.1f);
        Assert.False(On(J + "bt_paper_puzzle_CINECAM"));
        Assert.True(ScreenManager.IsActive("inspect_handler"));
        Assert.Empty(errors);
    }

    static bool Taped(GameObject piece) => piece.GetComponentsInChildren<MeshRenderer>(true).Any(r => r.gameObject.name.StartsWith("cp_") && r.enabled);

    [Fact]
    public void D6_JigsawPiecesMoveOnlyScatteredTurnedAlikeAndOnTheBoard()
    {
        NewGame();
        GameObject[] pieces = Pieces();
        Enter(J + "bt_paper_puzzle_CINECAM/bt_paper_puzzle_zoom_slot", -201.5f);
        // Before the scatter the pieces stay put.
        Vector3 at = pieces[1].transform.position;
        Carry(pieces[1], 1, at + Vector3.left * 0.1f);
        Assert.Equal(at, pieces[1].transform.position);

        Play.Interact(J + "paper_puzzle_element_scatter");
        Play.Wait(1.3f);
        // At its place but still a quarter turn off, piece 1 does not join; turned right, it does.
        Vector3 place = pieces[0].transform.position + Stage.JigsawSolved[1] - Stage.JigsawSolved[0];
        Carry(pieces[1], 0, place);
        Assert.False(Taped(pieces[1]));
        Assert.NotSame(pieces[0].transform.parent, pieces[1].transform.parent);
        Carry(pieces[1], 1, place);
        Assert.True(Taped(pieces[1]) && Taped(pieces[0]));
        Assert.Same(pieces[0].transform.parent, pieces[1].transform.parent);
        Assert.True(Anim(J + "tape_roll_container").isPlaying);

        // Carried past the board's corner, a piece stops at its edges, while held too.
        Play.Look(pieces[3]);
        Play.Hold("interact");
        Point(Play.Find(J + "paper_puzzle_elements").transform.TransformPoint(new Vector3(0.55f, 0, 0.35f)));
        Vector3 local = pieces[3].transform.parent.localPosition;
        Assert.Equal((0.375f, 0.22f), (local.x, local.z));
        Play.Release("interact");
        local = pieces[3].transform.parent.localPosition;
        Assert.Equal((0.375f, 0.22f), (local.x, local.z));
        Assert.False(Puzzle<JigsawPuzzle>().IsCompleted);
        Assert.Empty(errors);
    }

    // --- D7 arrow-tower latch ---

    static void EnterLatch() => Enter(A + "bay_arrow_dial_CINECAM/bay_arrow_dial_zoom_slot", -191.5f);
    static void Dial(int i, bool up)
    {
        Play.Drag(A + "latch_dial_slots/lock_dial_" + i, A + "latch_dial_slots/drag_colliders/drag_" + (up ? "up" : "down"));
        Play.Wait(0.25f);
    }
    static void PressLatch() => Play.Interact(A + "latch/latch_slot");
    // A dial shows its position as a 60-degree turn about X.
    static int[] Dials() => Enumerable.Range(0, 4).Select(i =>
        Enumerable.Range(0, 6).First(p => Quaternion.Angle(Play.Find(A + "latch_dials/lock_dial_" + i).transform.localRotation, Quaternion.Euler(p * 60, 0, 0)) < 1)).ToArray();

    [Fact]
    public void D7_ArrowLatchOpensWithEveryDialAtZero()
    {
        NewGame();
        EnterLatch();
        Assert.Equal(new[] { 5, 2, 2, 3 }, Dials());
        // Dial 2 down also turns 0 the same way and 1 and 3 the other; dials 1 and 3 up each take 2 along.
        Dial(2, false);
        Dial(1, true);
        Dial(3, true);
        Dial(3, true);
        Assert.Equal(new[] { 0, 0, 0, 0 }, Dials());
        PressLatch();

        Assert.True(Anim(A).IsPlaying("arrow_dial_open"));
        Assert.True(Puzzle<ArrowTowerLatchPuzzle>().IsCompleted);
        Assert.True(SavedCompleted<ArrowTowerLatchPuzzle>());
        // Its autosave loads it open.
        Play.Wait(1f);
        Continue();
        Assert.True(Puzzle<ArrowTowerLatchPuzzle>().IsCompleted);
        Assert.Equal(1f, Anim(A)["arrow_dial_open"].time);
        Assert.Equal(new[] { 0, 0, 0, 0 }, Dials());
        Assert.Empty(errors);
    }

    // --- D8 street telephone ---

    static void EnterPhone() => Enter(T + "street_phone_CINECAM (1)/street_phone_zoom_slot", -181.5f);
    static void Dial(params int[] buttons)
    {
        foreach (int b in buttons)
        {
            Play.Interact(T + "street_phone_panel/button_" + b);
            Play.Wait(0.2f);
        }
    }

    [Fact]
    public void D8_SeventhDigitStartsTheRecordedCall()
    {
        NewGame();
        EnterPhone();
        Assert.Equal("Dial Tone Start", Labels(Tone, "Phone Button").Last());
        Dial(0, 1, 2, 9, 10, 11);
        Assert.Equal(new[] { "1", "2", "3", "x", "0", "#" }, Labels(Tone, "Phone Button").Skip(1));
        Dial(4);
        Play.Wait(0.4f);
        Assert.Equal("Please Insert Your Card", Labels(Tone, "Phone Button").Last());
        Play.Wait(2.1f);
        Assert.Equal("Please insert your card.", Play.Find("/CANVAS/subtitles_gui/text_content/subtitle_text").GetComponent<TMPro.TMP_Text>().text);
        Play.Wait(4f);
        Assert.Equal(new[] { "Great Negative" }, Labels("event:/DIALOG/Emily Voice", "Emily Voiceline"));
        Assert.Equal("Dial Tone", Labels(Tone, "Phone Button").Last());
        // The telephone keeps nothing: after a load it still calls.
        Play.Press("free_mouse");
        Play.Wait(0.5f);
        SaveInEscMenu();
        Continue();
        EnterPhone();
        Dial(0, 1, 2, 3, 4, 5, 6);
        Play.Wait(0.4f);
        Assert.Equal("Please Insert Your Card", Labels(Tone, "Phone Button").Last());
        Assert.Empty(errors);
    }

    // --- D9 calendar ---

    static void EnterCalendar() => Enter(C + "calendar_CINECAM/calendar_zoom_slot", -171.5f);
    static Animation Pages => Anim(C + "office_calendar/pages");
    // The page clip playing and its direction, e.g. "3+" or "2-"; "" when still.
    static string Turning() => string.Join("", Enumerable.Range(1, 3).Where(i => Pages.IsPlaying("calendar_page_turn_" + i))
        .Select(i => i + (Pages["calendar_page_turn_" + i].speed > 0 ? "+" : "-")));
    static void DragPage(bool up) => Play.Drag(C + "office_calendar/drag_system_base", C + "office_calendar/drag_colliders/drag_" + (up ? "up" : "down"));

    [Fact]
    public void D9_CalendarPagesTurnByDragAndKeys()
    {
        NewGame();
        EnterCalendar();
        DragPage(true);
        Assert.Equal("3+", Turning());
        Play.Wait(0.7f);
        Play.Press("backward");
        Assert.Equal("3-", Turning());
        Play.Wait(0.7f);
        DragPage(false);
        Assert.Equal("2-", Turning());
        Assert.Empty(errors);
    }

    // --- D10 knight-move wrench panel ---

    static string Slot(int i) => K + "wrench_transforms_layer_0/wrench_slot_" + i;
    static void GoToPanel() => GoTo(-161f, 199.625f);
    // Aims at a slot and presses interact: picks up there, or places the held wrench towards it.
    static void Wrench(int slot, float wait = 0.3f)
    {
        Play.Interact(Slot(slot));
        Play.Wait(wait);
    }
    static int Spares() => Enumerable.Range(0, 14).Count(i => On(K + "station_energy_box_base/energy_box_door/wrenches_to_use/wrench_" + i));

    [Fact]
    public void D10_KnightTourClosesTheWrenchBox()
    {
        NewGame();
        GoToPanel();
        foreach (int slot in Tour) Wrench(slot);

        Assert.True(Puzzle<KnightMovePuzzle>().IsCompleted);
        Assert.True(SavedCompleted<KnightMovePuzzle>());
        Assert.True(Anim(K + "station_energy_box_base/energy_box_door").IsPlaying("energy_wrench_box_close"));
        Assert.Equal(0, Spares());
        Assert.All(Enumerable.Range(0, 15), i => Assert.False(Play.Find(Slot(i)).GetComponent<InteractTrigger>().enabled));
        Assert.Empty(errors);
    }

    [Fact]
    public void D7_LatchFailsByLeadingDialsAndIgnoresInputWhileAClipPlays()
    {
        NewGame();
        EnterLatch();
        PressLatch();
        Assert.True(Anim(A).IsPlaying("arrow_dial_fail_dial_0"));
        // While the clip plays, drags and presses change nothing.
        Dial(0, false);
        Assert.Equal(new[] { 5, 2, 2, 3 }, Dials());
        Play.Wait(0.5f);
        // Dial 0 down wraps 5 to 0 and takes dial 2 along: one leading dial right.
        Dial(0, false);
        Assert.Equal(new[] { 0, 2, 3, 3 }, Dials());
        PressLatch();
        Assert.True(Anim(A).IsPlaying("arrow_dial_fail_dial_1"));
        Assert.False(Anim(A).IsPlaying("arrow_dial_fail_dial_0"));
        Assert.False(Puzzle<ArrowTowerLatchPuzzle>().IsCompleted);
        Assert.Empty(errors);
    }

    [Fact]
    public void D8_HangingUpClearsTheDigitsAndOnlyTheEndKeyWorksInACall()
    {
        NewGame();
        EnterPhone();
        Dial(0, 1, 2, 3, 4, 5);
        // Leaving the view hangs up: the tone fades and the digits are gone.
        Play.Press("free_mouse");
        Play.Wait(0.5f);
        Assert.Equal("Phone Down", Labels("event:/SOUND FX/Animations/Unique Animation/Telephone/Telephone Mechanical", "Telephone Mechanical").Last());
        EnterPhone();
        Dial(6);
        Play.Wait(0.4f);
        Assert.DoesNotContain("Please Insert Your Card", Labels(Tone, "Phone Button"));
        // A second key within 0.2 s of the last is not taken.
        Play.Interact(T + "street_phone_panel/button_7");
        Play.Interact(T + "street_phone_panel/button_8");
        Play.Wait(0.2f);
        Dial(0, 1, 2, 3, 4);
        Play.Wait(0.4f);
        Assert.Equal(new[] { "7", "8", "1", "2", "3", "4", "5", "Please Insert Your Card" }, Labels(Tone, "Phone Button").TakeLast(8));
        // In the call other keys do nothing; the end key hangs up to a dial tone.
        Dial(3);
        Dial(12);
        Assert.Equal(new[] { "Please Insert Your Card", "Dial Tone" }, Labels(Tone, "Phone Button").TakeLast(2));
        // Hanging up in a call ends it: no dial tone or voice line follows with the receiver down.
        Dial(0, 1, 2, 3, 4, 5, 6);
        Play.Wait(0.4f);
        Play.Press("free_mouse");
        Play.Wait(7f);
        Assert.Equal("Please Insert Your Card", Labels(Tone, "Phone Button").Last());
        Assert.Single(Labels("event:/DIALOG/Emily Voice", "Emily Voiceline")); // the end key's call only
        Assert.Empty(errors);
    }

    [Fact]
    public void D9_CalendarTurnsOnlyInItsViewOnePageAtATimeWithinItsPages()
    {
        NewGame();
        GoTo(-171.5f, 200);
        Play.Press("forward");
        Assert.Equal("", Turning());
        EnterCalendar();
        Play.Press("forward");
        Play.Press("backward");
        Assert.Equal("3+", Turning());
        Play.Wait(0.7f);
        Play.Press("forward");
        Assert.Equal("", Turning());
        foreach (string turn in new[] { "3-", "2-", "1-", "" })
        {
            Play.Press("backward");
            Assert.Equal(turn, Turning());
            Play.Wait(0.7f);
        }
        Assert.Empty(errors);
    }

    [Fact]
    public void D10_KnightOnlyJumpsAndUndoOrResetTakesWrenchesBack()
    {
        NewGame();
        GoToPanel();
        Wrench(0);
        Wrench(6);
        Wrench(14);
        Assert.Equal(12, Spares());
        // Slot 13 is no knight's jump from 14: nothing is placed.
        Wrench(13);
        Assert.Equal(12, Spares());
        // The undo key, then a click on the previous slot, each take the last wrench back.
        Play.Key(Key.Backspace);
        Play.Wait(0.3f);
        Assert.Equal(13, Spares());
        Wrench(0);
        Assert.Equal(14, Spares());
        Wrench(6);
        Wrench(14);
        Wrench(9);
        Assert.Equal(11, Spares());
        // The reset key takes all back one by one, and every slot can be picked again.
        Play.Key(Key.R);
        Play.Wait(1f);
        Assert.Equal(14, Spares());
        Assert.All(Enumerable.Range(0, 15), i => Assert.True(Play.Find(Slot(i)).GetComponent<InteractTrigger>().enabled));
        Assert.Empty(errors);
    }

    // --- Save and load ---

    [Fact]
    public void LoadRestoresPagePanelAndMap()
    {
        NewGame();
        EnterCalendar();
        Play.Press("forward");
        Play.Wait(0.7f);
        Play.Press("free_mouse");
        ScatterMap();
        Play.Press("free_mouse");
        GoToPanel();
        foreach (int slot in Tour) Wrench(slot);
        Play.Wait(1f);
        Continue();

        Assert.Equal(3, Saved<CalendarPuzzle>().GetProperty("currentPage").GetInt32());
        Assert.Equal(0.6f, Pages["calendar_page_turn_3"].time);
        Assert.True(Puzzle<KnightMovePuzzle>().IsCompleted);
        Assert.Equal(1f, Anim(K + "station_energy_box_base/energy_box_door")["energy_wrench_box_close"].time);
        Assert.Equal(0, Spares());
        Assert.All(Enumerable.Range(0, 15), i => Assert.False(Play.Find(Slot(i)).GetComponent<InteractTrigger>().enabled));
        // The map scatters again and its pieces join; the page turns back from 3.
        GameObject[] pieces = Pieces();
        Enter(J + "bt_paper_puzzle_CINECAM/bt_paper_puzzle_zoom_slot", -201.5f);
        for (int i = 1; i < 4; i++) JoinToFirst(pieces, i);
        Assert.True(Puzzle<JigsawPuzzle>().IsCompleted);
        Play.Wait(1.5f);
        Play.Press("free_mouse");
        EnterCalendar();
        Play.Press("backward");
        Assert.Equal("3-", Turning());
        // The finished map loads finished.
        Continue();
        Assert.False(On(J + "paper_puzzle_elements"));
        Assert.False(On(J + "bt_paper_puzzle_CINECAM"));
        Assert.True(On(J + "paper_puzzle_elements_done"));
        Assert.Empty(errors);
    }
}
