/*
 * Drives the main scene through the test host's Play helpers and checks what the HUD layer shows
 * or plays: console log lines, tutorial and progress hint text, subtitles, tooltips, cutscene
 * locks, and the FMOD events recorded in RuntimeManager.Started. Each test starts from NewGame (or
 * Session.Launch), acts through presses, clicks, walks and waits that advance game time, then
 * reads UI text or active state by hierarchy path. The static helpers turn a path into its
 * GameObject, its TMP text, its visibility or a count of started sound events, so each assertion
 * fits on one line. Dispose clears the static Config switches that several tests turn on, so they
 * do not carry into the next test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameHost;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using Xunit;
using static Session;

/// <summary>
/// Jobs B10-B19: the dev console, tutorial and progress hints, subtitles, voice and dialogue,
/// tooltips, cutscenes, footsteps, seagulls, small props and UI sounds, and the dev keys, played in
/// the main scene (examples/Host/Stage.Hud.cs), and the rules they rest on.
/// </summary>
public class HudTests : GameTest
{
    /// <summary>
    /// Hierarchy path prefixes. Most end in a slash because tests append a child name; Subtitle
    /// names the subtitle container itself, and tests append "/subtitle_text" to reach its label.
    /// </summary>
    const string Console = "/CANVAS/console/", AnyKey = "/CANVAS/tutorial/any_key_hint/", Subtitle = "/CANVAS/subtitles_gui/text_content";
    const string Hints = "/CANVAS/hint_system/hints_window/", Props = "/PROPS/", Flock = "/SEAGULLS/seagull_flock/";

    /// <summary>
    /// Runs the base teardown first, then resets the cheats and logging switches set by the
    /// hint-bar, tooltip and dev-key tests.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        // Config fields are static and outlive a test, so leaving Console or ColliderClicks on
        // would change what later tests see.
        Config.Cheats.Console = Config.Logging.ColliderClicks = false;
    }

    static GameObject Find(string path) => Play.Find(path);
    /// <summary>
    /// Reads the label whether or not it is visible, so a hidden hint still reports the text it
    /// last showed; pair it with Shown when visibility matters.
    /// </summary>
    static string Text(string path) => Find(path).GetComponent<TMP_Text>().text;
    /// <summary>
    /// activeInHierarchy is false when any parent is inactive, so a child counts as hidden whenever
    /// its container is off.
    /// </summary>
    static bool Shown(string path) => Find(path).activeInHierarchy;
    /// <summary>
    /// Counts every start of the event path since the session began, so tests take a count before
    /// an action and compare against it afterwards.
    /// </summary>
    static int Started(string path) => FMODUnity.RuntimeManager.Started.Count(r => r.Path == path);
    static Vector3 Player => QHelpers.Player.transform.position;

    /// <summary>
    /// The player stands at a place (as after walking there), and the camera follows.
    /// </summary>
    static void Stand(Vector3 place)
    {
        QHelpers.Player.transform.position = place;
        // Two frames pass so the camera and other per-frame followers have caught up with the new
        // position before the caller asserts.
        Play.Frames(2);
    }

    /// <summary>
    /// Types a command into the open console and presses Enter; a click gives the field focus.
    /// </summary>
    static void Command(string line)
    {
        Play.Click(Console + "console_input");
        Play.Type(line, true);
    }

    /// <summary>
    /// The log ends in a newline, so trailing newlines are trimmed before splitting; otherwise Last
    /// would return an empty string instead of the final message.
    /// </summary>
    static string LastLine => Text(Console + "console_text").TrimEnd('\n').Split('\n').Last();

    [Fact]
    public void B10_ConsoleRunsTypedCommandsAndItsButtons()
    {
        NewGame();
        // Right after the console opens, typing reaches its input directly, without the click that
        // Command makes.
        Play.Press("console");
        Assert.True(ScreenManager.IsActive("console"));
        Play.Type("tp kishvar", true);
        // tp takes a place name and moves the player onto the PLAYER_TRANSFORMS marker named
        // player_pos_ plus that name; kishvar lands on player_pos_kishvar.
        Assert.Equal(Find("/PLAYER_TRANSFORMS/player_pos_kishvar").transform.position, Player);
        Assert.Equal("Command executed: tp kishvar", LastLine);

        // The teleport panel buttons move the player the same way, one button per zone.
        Play.Click(Console + "dev_shuff/teleport_panel/zones/zacks");
        Assert.Equal(Find("/PLAYER_TRANSFORMS/player_pos_zacks").transform.position, Player);
        Play.Click(Console + "dev_shuff/add_all_items");
        // The add-all button grants every entry in InventoryGUI.validItems and logs as the
        // addallitems command, so it runs through the same command path as typed text.
        Assert.Equal(InventoryGUI.validItems.Count, Inventory.ItemCount);
        Assert.Equal("Command executed: addallitems", LastLine);

        // The console key does not close it; escmenu does, without opening the esc menu.
        Play.Press("console");
        Assert.True(ScreenManager.IsActive("console"));
        Play.Press("escmenu");
        Assert.False(ScreenManager.SomethingActive);
        NoErrors();
    }

    [Fact]
    public void ConsoleRejectsUnknownCommandsWrongArgumentCountsAndFailures()
    {
        NewGame();
        Play.Press("console");
        // Each line checks one outcome: tp without its argument, fly with an argument count it
        // rejects, an unknown name, a number that fails to parse, and two valid time scales.
        string[] lines = { "tp", "fly now", "jump", "ts abc", "ts 0", "ts 2" };
        foreach (string line in lines) Command(line);
        // Seven lines come from six commands, because ts 0 logs an extra line before its success
        // line. Skip(1) drops the log's first line, which precedes any typed command.
        Assert.Equal(new[] { "Invalid number of arguments: tp", "Invalid number of arguments: fly now", "Invalid command: jump",
            "Error executing command:ts abc", "Ejnye Tomi!! >:(", "Command executed: ts 0", "Command executed: ts 2" },
            Text(Console + "console_text").TrimEnd('\n').Split('\n').Skip(1));
        // The last valid ts wins: ts 0 and then ts 2 leave Time.timeScale at 2.
        Assert.Equal(2, Time.timeScale);
        // The parse failure of ts abc is logged exactly once, as the TargetInvocationException
        // that .NET reflection wraps around an exception thrown inside an invoked method.
        Assert.Single(errors, e => e.StartsWith("TargetInvocationException"));

        // The log keeps its last 25 lines.
        Command("help");
        // After help the trimmed log holds exactly 25 lines, and help's own success line is the
        // last of them.
        Assert.Equal(25, Text(Console + "console_text").TrimEnd('\n').Split('\n').Length);
        Assert.Equal("Command executed: help", LastLine);
    }

    [Fact]
    public void B11_FirstPickupShowsTheInventoryHintWithItsKeyAndTheHintBarShowsKeys()
    {
        NewGame();
        // With crouch's key cleared in the settings, its hint has no key to show and blocks no later one.
        Play.Press("escmenu");
        // Each 0.4 s wait lets a menu transition finish before the next click lands on it.
        Play.Wait(0.4f);
        Play.Click(Stage.EscMenu + "buttons/settings_button");
        Play.Wait(0.4f);
        Play.Click(Stage.EscMenu + "settings/buttons/controls");
        Play.Click(Stage.Content + "controls/crouch/button_1");
        // Delete on the selected binding button clears crouch's first key.
        Play.Key(Key.Delete);
        Play.Press("escmenu");
        Play.Wait(0.4f);
        // Entering the crouch zone would normally raise the crouch hint; with its key cleared it
        // shows nothing and takes no turn.
        Play.Walk("/TRIGGERS/crouch_hint_zone", true);
        Stand(Vector3.zero);
        Play.Interact("/OBTAINABLES/beach_tower_key");
        Play.Wait(0.4f);
        Assert.True(Shown(AnyKey + "keys_text"));
        Assert.Equal("Open the inventory", Text(AnyKey + "keys_text"));
        Assert.Equal("I", Text(AnyKey + "key/interface_hint_images/key/key_text"));
        Play.Press("inventory");
        Play.Wait(0.4f);
        // Doing the hinted action dismisses the hint.
        Assert.False(Shown(AnyKey + "keys_text"));
        // Closes the inventory again, so the next pickup happens in the world.
        Play.Press("inventory");

        // The second item asks to scroll; the third asks nothing.
        Play.Interact("/OBTAINABLES/petrol_can");
        Play.Wait(0.4f);
        Assert.Equal("Choose the item you hold", Text(AnyKey + "keys_text"));
        // The scroll image stands for the next/previous actions instead of a key label.
        Assert.True(Shown(AnyKey + "key/interface_hint_images/scroll"));
        Play.Press("next");
        Play.Wait(0.4f);
        Assert.False(Shown(AnyKey + "keys_text"));
        Play.Interact("/OBTAINABLES/petrol_tube_1");
        Play.Wait(0.4f);
        Assert.False(Shown(AnyKey + "keys_text"));

        // Inspecting fills the hint bar: the leave hint with free_mouse's mouse icon.
        Play.Interact("/INTERACTABLES/SANDBOX/postcard");
        Play.Wait(0.5f);
        const string back = "/CANVAS/interface_hints/left_hints/interface_hint_element_container_left/interface_hint_element_back/";
        Assert.Equal("Leave", Text(back + "interface_hint_text"));
        // The leave hint takes the free_mouse binding's icon, the right mouse button.
        Assert.True(Shown(back + "interface_hint_images/interface_hint_images/right_click"));
        NoErrors();
    }

    [Fact]
    public void AHintBarIconReplacesTheMouseButtonShownBeforeIt()
    {
        // The camera's take-photo hint shows the left button; a photo inspected next puts the drag icon in that place.
        NewGame();
        // The photo camera needs the console cheat before the survey, as in the tooltip test.
        Config.Cheats.Console = true;
        // Index (3) of the right-hand hint bar is the slot both the camera hint and the photo
        // inspection write into.
        const string slot = "/CANVAS/interface_hints/right_hints/interface_hint_element_container_right/interface_hint_element_right (3)/interface_hint_images/";
        Play.Press("photo");
        Play.Wait(0.7f);
        Assert.True(Shown(slot + "left_click"));
        // click takes the photo, photo lowers the camera, and notebook opens the page that lists
        // the photos.
        Play.Press("click");
        Play.Press("photo");
        Play.Press("notebook");
        Play.Wait(0.7f);
        Play.Click(PhotoSystem.Instance.allPhotos[0]);
        Play.Wait(0.5f);
        // Only one icon per slot is active, so showing the drag icon turns the earlier left-click
        // icon off.
        Assert.True(Shown(slot + "click_mouse_move"));
        Assert.False(Shown(slot + "left_click"));
        NoErrors();
    }

    [Fact]
    public void HintsAreDroppedWhileAnotherShowsEndAfter30sAndNeverShowTwice()
    {
        NewGame();
        Play.Walk("/TRIGGERS/crouch_hint_zone", true);
        Play.Wait(0.4f);
        Assert.Equal("Crouch", Text(AnyKey + "keys_text"));
        Assert.Equal("Left Control", Text(AnyKey + "key/interface_hint_images/tab_ctrl_alt/key_text"));
        // The pickup's hint is dropped while the crouch hint shows.
        Play.Interact("/OBTAINABLES/beach_tower_key");
        // Right after the pickup the label still reads Crouch, because the pickup's hint is
        // dropped rather than queued.
        Assert.Equal("Crouch", Text(AnyKey + "keys_text"));
        // The crouch hint hides on its own once its 30 s are up.
        Play.Wait(30);
        Assert.False(Shown(AnyKey + "keys_text"));

        Play.Walk("/TRIGGERS/crouch_hint_zone", false);
        Play.Walk("/TRIGGERS/crouch_hint_zone", true);
        Play.Wait(0.4f);
        // Re-entering the zone does not bring the crouch hint back, because it has already been
        // shown once.
        Assert.False(Shown(AnyKey + "keys_text"));
        Play.Interact("/OBTAINABLES/petrol_can");
        Play.Wait(0.4f);
        // The inventory hint that was dropped earlier shows at the next pickup, because a dropped
        // hint was never marked as shown.
        Assert.Equal("Open the inventory", Text(AnyKey + "keys_text"));
        // Only crouch is in the saved list at this point, even though the inventory hint is on
        // screen.
        Assert.Equal(new[] { "crouch" }, Tutorial.SaveGame().ShownHints);
        NoErrors();
    }

    [Fact]
    public void B12_ProgressHintsRevealOneByOneAndAreRemembered()
    {
        NewGame();
        Play.Interact("/OBTAINABLES/petrol_tube_1");
        Play.Press("inventory");
        // Opening the hint panel shows the tip and the first hint button only; later buttons
        // appear one at a time.
        Play.Click(Hints + "hints_button/hint_button");
        Assert.Equal("Ask for one hint at a time. Each one tells a little more.", Text(Hints + "hints/hint_tip/popup_text"));
        Assert.True(Shown(Hints + "hints/hint_0") && !Shown(Hints + "hints/hint_1"));
        Play.Click(Hints + "hints/hint_0/hint_button");
        Assert.Equal("There is a petrol can to take.", Text(Hints + "hints/hint_0/popup_text"));
        // Revealing a hint's text unlocks the button for the next one.
        Assert.True(Shown(Hints + "hints/hint_1"));
        Play.Click(Hints + "hints/hint_1/hint_button");
        Assert.Equal("Fill the can at the boat.", Text(Hints + "hints/hint_1/popup_text"));
        // This step has two hints, so no third button appears.
        Assert.False(Shown(Hints + "hints/hint_2"));
        // AskedHints stores, per step key, how many hints were revealed: 2 for petrol_can_forget.
        Assert.Equal(2, ProgressHints.SaveGame().AskedHints["petrol_can_forget"]);
        Play.Press("inventory");
        // Closing the inventory hides the whole hint system along with it.
        Assert.False(Shown("/CANVAS/hint_system"));

        // Looking at a big panel shows its input hints in the hint bar, without the leave hint;
        // looking away hides them.
        Stand(new Vector3(-158, 0, 199.85f));
        Play.Look("/PUZZLES/KISHVAR_GATE/town_station_electric_box_1/town_station_drag_collider");
        Play.Wait(0.5f);
        Assert.True(Shown("/CANVAS/interface_hints/right_hints"));
        const string bar = "/CANVAS/interface_hints/right_hints/interface_hint_element_container_right/interface_hint_element_right";
        // The label and its key are compared as one tuple: Start over on R.
        Assert.Equal(("Start over", "R"), (Text(bar + "/interface_hint_text"), Text(bar + "/interface_hint_images/key/key_text")));
        Assert.Equal("Undo", Text(bar + " (1)/interface_hint_text"));
        Assert.False(Shown("/CANVAS/interface_hints/left_hints/interface_hint_element_container_left/interface_hint_element_back"));
        Play.Look("/PLAYER_TRANSFORMS/player_pos_kishvar");
        Play.Wait(0.5f);
        Assert.False(Shown("/CANVAS/interface_hints/right_hints"));
        NoErrors();
    }

    [Fact]
    public void AnUnchangedStepFor20MinutesNudgesTowardsTheHintsUntilThePanelIsOpened()
    {
        // Twenty minutes pass in 5 s frames; the step is checked every minute.
        NewGame();
        Play.Interact("/OBTAINABLES/petrol_tube_1");
        // Read as seconds, 1150 is 19 min 10 s, short of the 20 minutes, so no nudge has written
        // the label and it still holds the pickup's text (Text ignores visibility).
        PlayerLoop.Run(1150, 5f);
        Assert.Equal("Open the inventory", Text(AnyKey + "keys_text"));
        // 300 more make 1450 s, or 24 min 10 s, past the 20-minute mark and at least one
        // per-minute check.
        PlayerLoop.Run(300, 5f);
        Assert.Equal("Stuck? Open the game menu for hints", Text(AnyKey + "keys_text"));

        // A new game whose panel was opened is not nudged.
        NewGame();
        Play.Interact("/OBTAINABLES/petrol_tube_1");
        Play.Press("inventory");
        Play.Click(Hints + "hints_button/hint_button");
        Play.Press("inventory");
        PlayerLoop.Run(1450, 5f);
        // With the panel opened, the same 1450 s leave the nudge hint, progress_hints,
        // uncompleted.
        Assert.False(Tutorial.IsHintCompleted("progress_hints"));
        NoErrors();
    }

    [Fact]
    public void B13_VoiceLineSubtitleEndsWithItsEvent()
    {
        NewGame();
        // A fixed 2 s event length gives the subtitle a known end time.
        FMODUnity.RuntimeManager.SetEventLength("event:/DIALOG/Emily Voice", 2);
        Play.Walk("/TRIGGERS/emily_uncle_zone", true);
        Play.Wait(0.5f);
        var line = FMODUnity.RuntimeManager.Started.Last(r => r.Path == "event:/DIALOG/Emily Voice");
        // The FMOD label parameter picks the voice line; its text differs from the subtitle shown
        // below, which is looked up separately.
        Assert.Equal("My Uncle.. He went missing", line.Labels["Emily Voiceline"]);
        Assert.True(Shown(Subtitle));
        Assert.Equal("My uncle... he went missing.", Text(Subtitle + "/subtitle_text"));
        // 0.5 + 1.3 = 1.8 s in, the 2 s event still runs and the subtitle stays.
        Play.Wait(1.3f);
        Assert.True(Shown(Subtitle));
        // At 2.5 s the event has ended and the subtitle is gone.
        Play.Wait(0.7f);
        Assert.False(Shown(Subtitle));

        NoErrors();
    }

    [Fact]
    public void SubtitlesFollowTheSettingAndAStuckEventEndsAfter8s()
    {
        NewGame();
        // With length 0 the event never reports an end, so only the 8 s limit hides the subtitle:
        // still shown at 7.5 s and gone by 8.5 s.
        FMODUnity.RuntimeManager.SetEventLength("event:/DIALOG/Emily Voice", 0);
        EmilyVoicePlayer.Play("event:/DIALOG/Emily Voice", "Huh");
        Play.Wait(7.5f);
        Assert.True(Shown(Subtitle));
        Play.Wait(1);
        Assert.False(Shown(Subtitle));

        // With subtitles off only the plane display shows.
        SubtitleManager.SubtitlesEnabled = false;
        // With subtitles off, ShowSubtitle leaves the normal subtitle box hidden.
        SubtitleManager.ShowSubtitle("landing_bay.Huh", 1);
        Play.Wait(0.5f);
        Assert.False(Shown(Subtitle));
        // The plane display ignores SubtitlesEnabled and shows the line from the same key, with a
        // full stop added.
        SubtitleManager.SpecialPlaneSubtitle(true);
        SubtitleManager.ShowSubtitle("landing_bay.Huh", 1);
        Play.Wait(0.5f);
        Assert.Equal("Huh.", Text("/CANVAS/START_LOGO/plane_subtitles_gui/text_content/subtitle_text"));
        Assert.True(Shown("/CANVAS/START_LOGO/plane_subtitles_gui/text_content"));
        NoErrors();
    }

    [Fact]
    public void B14_HoveringAPhotosMarkShowsItsTooltipAfterAMoment()
    {
        NewGame();
        // A photo of the seagull sight (the camera before the survey needs the console cheat).
        Config.Cheats.Console = true;
        Play.Look("/PHOTO_SIGHTS/seagull");
        // The view a little off the world's axes, the gull still in the frame.
        Play.MoveMouse(new Vector2(-37, 0));
        Play.Press("photo");
        Play.Wait(0.7f);
        Play.Press("click");
        Play.Press("photo");
        Play.Press("notebook");
        Play.Wait(0.7f);
        // The photo inspected, its mark hovered.
        Play.Click(PhotoSystem.Instance.allPhotos[0]);
        // Lets the inspected photo settle before its mark is hovered.
        Play.Wait(1f);
        Play.Look(PhotoSystem.Instance.allPhotos[0].transform.Find("category/Animal").gameObject);
        Play.Wait(0.5f);
        // At 0.5 s of hovering the tooltip has not appeared; by 0.8 s it has, so the delay lies
        // between the two.
        Assert.False(Shown("/CANVAS/tooltip"));
        Play.Wait(0.3f);
        Assert.True(Shown("/CANVAS/tooltip"));
        Assert.Equal("Seagull", Text("/CANVAS/tooltip/Title"));
        Assert.Equal("A gull resting by the water.", Text("/CANVAS/tooltip/Text"));
        Assert.True(Find("/CANVAS/tooltip").GetComponent<UnityEngine.UI.LayoutElement>().enabled);
        // Moving the pointer off the mark hides the tooltip at once, with no wait.
        Play.MoveMouse(new Vector2(300, 0));
        Assert.False(Shown("/CANVAS/tooltip"));
        NoErrors();
    }

    [Fact]
    public void B15_CutsceneLocksTheScreenUntilItsAnimationEnds()
    {
        NewGame();
        Play.Walk("/TRIGGERS/pier_cutscene_zone", true);
        Assert.True(ScreenManager.IsActive("cutscene"));
        // The cutscene holds the screen, so escmenu does not replace it.
        Play.Press("escmenu");
        Assert.True(ScreenManager.IsActive("cutscene"));
        Vector3 at = Player;
        // Movement input is ignored while the cutscene runs, so the position stays the same.
        Play.Hold("forward");
        Play.Wait(0.5f);
        Assert.Equal(at, Player);
        // The cutscene's clip shows its timed subtitles.
        Assert.Equal("What?", Text(Subtitle + "/subtitle_text"));
        // 0.5 + 2.6 = 3.1 s in, the animation has ended and the screen is free.
        Play.Wait(2.6f);
        Assert.False(ScreenManager.SomethingActive);
        Play.Wait(0.2f);
        // The forward key held since the cutscene takes effect once it ends, without being pressed
        // again.
        Assert.NotEqual(at, Player);
        Play.Release("forward");
        NoErrors();
    }

    [Fact]
    public void B16_FootstepsTakeTheGroundTag()
    {
        NewGame();
        // Count before walking, so only steps from this walk are taken.
        int before = Started("event:/SOUND FX/Footsteps");
        Play.Hold("forward");
        Play.Wait(1);
        var steps = FMODUnity.RuntimeManager.Started.Where(r => r.Path == "event:/SOUND FX/Footsteps").Skip(before).ToList();
        // One second of walking from the start point gives two steps, both on wood.
        Assert.Equal(2, steps.Count);
        Assert.All(steps, s => Assert.Equal("Wood", s.Labels["Footsteps"]));
        Stand(Find("/PLAYER_TRANSFORMS/player_pos_kishvar").transform.position);
        Play.Wait(0.5f);
        // Each standing place gives the label of the ground under it: sand at kishvar, the default
        // at zacks.
        Assert.Equal("Sand", FMODUnity.RuntimeManager.Started.Last(r => r.Path == "event:/SOUND FX/Footsteps").Labels["Footsteps"]);
        Stand(Find("/PLAYER_TRANSFORMS/player_pos_zacks").transform.position);
        Play.Wait(0.5f);
        Assert.Equal("Default", FMODUnity.RuntimeManager.Started.Last(r => r.Path == "event:/SOUND FX/Footsteps").Labels["Footsteps"]);
        // Standing still makes no steps.
        Play.Release("forward");
        before = Started("event:/SOUND FX/Footsteps");
        Play.Wait(1);
        // With the key released, a further second adds no footstep events.
        Assert.Equal(before, Started("event:/SOUND FX/Footsteps"));
        // A jump plays its label and the landing its own, also once the jump's step has ended.
        FMODUnity.RuntimeManager.SetEventLength("event:/SOUND FX/Footsteps", 0.2f);
        Play.Press("jump");
        Play.Wait(1);
        var labels = FMODUnity.RuntimeManager.Started.Where(r => r.Path == "event:/SOUND FX/Footsteps").Skip(before).Select(s => s.Labels["Footsteps"]);
        // Jump and landing each play their own label, and each is followed by a Default step.
        Assert.Equal(new[] { "FootstepJump", "Default", "FootstepLand", "Default" }, labels);
        NoErrors();
    }

    [Fact]
    public void B17_SeagullsFlyOffWhenThePlayerComesNear()
    {
        NewGame();
        Transform gull = Find(Flock + "seagull_0").transform, other = Find(Flock + "seagull_1").transform;
        Vector3 perch = gull.position, otherPerch = other.position;
        Play.Walk(gull.gameObject, true);
        // Coming near plays the seagull sound once.
        Assert.Equal(1, Started("event:/SOUND FX/Seagull"));
        Play.Wait(1.5f);
        // After 1.5 s the approached gull has risen more than 0.3 above its perch, while its
        // neighbour has not moved: only the approached gull flies.
        Assert.True(gull.position.y > perch.y + 0.3f);
        Assert.Equal(otherPerch, other.position);
        Play.Wait(1.6f);
        // After 3.1 s in all, the gull has flown off and is deactivated.
        Assert.False(gull.gameObject.activeSelf);
        // The reset zone reactivates the gull and puts it back on its perch.
        Play.Walk(Flock + "reset_zone", true);
        Assert.True(gull.gameObject.activeSelf);
        Assert.Equal(perch, gull.position);

        // The perched gull takes off along its splines and lands back once the player is gone.
        Transform perched = Find("/SEAGULLS/seagull_perched").transform;
        Vector3 rest = perched.position;
        // Two units behind the perch along negative z, close enough to scare it.
        Stand(rest + Vector3.back * 2);
        Play.Look(perched.gameObject);
        Play.Wait(3);
        Assert.True(perched.position.y > rest.y + 1);
        // Out of view it stops on its spline; seen again, it flies on.
        Play.Look("/PLAYER_TRANSFORMS/player_pos_landing");
        Vector3 seen = perched.position;
        Play.Wait(1);
        // For a whole second out of view the gull keeps the same position.
        Assert.Equal(seen, perched.position);
        Play.Look(perched.gameObject);
        Play.Wait(0.5f);
        Assert.NotEqual(seen, perched.position);
        // From the origin the player is far away, so within 7 s the gull lands exactly on its
        // resting spot.
        Stand(Vector3.zero);
        Play.Look(perched.gameObject);
        Play.Wait(7);
        Assert.Equal(rest, perched.position);
        NoErrors();
    }

    [Fact]
    public void B18_PropsAnswerClicksAndLooksAndUiPartsPlayTheirSounds()
    {
        NewGame();
        Stand(Find("/PLAYER_TRANSFORMS/player_pos_zacks").transform.position);
        // The first interact turns the lamp off, showing the light_off object; a second press
        // turns it back on.
        Play.Interact(Props + "desk_lamp");
        Assert.False(Find(Props + "desk_lamp/light").activeSelf);
        Assert.True(Find(Props + "desk_lamp/light_off").activeSelf);
        Play.Press("interact");
        Assert.True(Find(Props + "desk_lamp/light").activeSelf);
        // The highlight follows the look and goes off as soon as the view moves to the mailbox.
        Play.Look(Props + "notice_board");
        Assert.True(Find(Props + "notice_board/highlight").activeSelf);
        Play.Look(Props + "mailbox");
        Assert.False(Find(Props + "notice_board/highlight").activeSelf);
        // Open and close each take a press and a 0.6 s wait, and each plays its sound once.
        Play.Press("interact");
        Play.Wait(0.6f);
        Play.Press("interact");
        Play.Wait(0.6f);
        Assert.Equal(1, Started("event:/SOUND FX/Props/Mailbox Open"));
        Assert.Equal(1, Started("event:/SOUND FX/Props/Mailbox Close"));

        // The save icon's flipbook runs once and hides it.
        Persistence.GetInstance.Autosave();
        // Two frames give the save notification time to appear.
        Play.Frames(2);
        Assert.True(Shown("/CANVAS/save_notification/save_icon"));
        Play.Wait(0.5f);
        Assert.False(Shown("/CANVAS/save_notification/save_icon"));

        // A pressed button's label moves down until released.
        Play.Press("console");
        GameObject button = Find(Console + "dev_shuff/add_all_items");
        float y = button.transform.Find("Text").localPosition.y;
        // While pressed, the button's label sits 10 units lower; ending the drag puts it back.
        EventSystem.BeginDrag(button, Vector2.zero);
        Assert.Equal(y - 10, button.transform.Find("Text").localPosition.y);
        EventSystem.EndDrag();
        Assert.Equal(y, button.transform.Find("Text").localPosition.y);
        Play.Press("escmenu");

        // The gamepad cursor in the esc menu: the stick moves it, and interact clicks what is under it.
        Play.PlugGamepad();
        Play.Press("escmenu");
        Assert.True(Shown("/3d_canvas_camera/3d_canvas/3d_canvas_middle/controller_cursor"));
        // Holding the stick right for 0.3 s moves the controller cursor onto a button.
        Play.Stick(Vector2.right, 0.3f);
        int downs = Started("event:/SOUND FX/Buttons/MouseDown");
        Play.Pad("buttonSouth");
        // The south button clicks what is under the cursor, which plays MouseDown once.
        Assert.Equal(downs + 1, Started("event:/SOUND FX/Buttons/MouseDown"));

        NoErrors();
    }

    [Fact]
    public void MenuControlsPlayTheirSoundsOncePerChange()
    {
        // Launches the session without starting a new game; the clicks below reach the esc menu's
        // settings directly.
        Session.Launch();
        const string sfx = "event:/SOUND FX/Buttons/Extra UI Buttons";
        string Last() => FMODUnity.RuntimeManager.Started.Last(r => r.Path == sfx).Labels["Button Type"];
        int over = Started("event:/SOUND FX/Buttons/MouseOver"), down = Started("event:/SOUND FX/Buttons/MouseDown");
        Play.Click(Stage.EscMenu + "buttons/settings_button");
        Play.Wait(0.4f);
        // One click on settings plays one mouse-over and one mouse-down sound.
        Assert.Equal((over + 1, down + 1), (Started("event:/SOUND FX/Buttons/MouseOver"), Started("event:/SOUND FX/Buttons/MouseDown")));

        // Leaving a tab and coming back does not add another sound per change.
        foreach (string tab in new[] { "gameplay", "audio", "gameplay" }) Play.Click(Stage.EscMenu + "settings/buttons/" + tab);
        int n = Started(sfx);
        Play.Click(Stage.Content + "gameplay/subtitles/checkbox");
        Assert.Equal((n + 1, "Checkbox Off"), (Started(sfx), Last()));
        // Setting the dropdown's value from code also plays the select sound, once.
        Find(Stage.Content + "gameplay/text_language/Dropdown").GetComponent<UnityEngine.UI.Dropdown>().value = 1;
        Assert.Equal((n + 2, "Dropdown Select"), (Started(sfx), Last()));
        Play.Click(Stage.EscMenu + "settings/buttons/audio");
        var volume = Find(Stage.Content + "audio/master_volume/slider").GetComponent<UnityEngine.UI.Slider>();
        volume.value = 50;
        volume.value = 40;
        // Two slider changes in the same frame give a single tick: n + 3 after both.
        Assert.Equal((n + 3, "Slider Tick"), (Started(sfx), Last()));
        Play.Frames(4);
        volume.value = 30;
        // Four frames later a new change ticks again, giving n + 4.
        Assert.Equal(n + 4, Started(sfx));
        NoErrors();
    }

    [Fact]
    public void B19_DevKeysLogClicksToggleTheCanvasAndWriteCaptures()
    {
        NewGame();
        Config.Cheats.Console = Config.Logging.ColliderClicks = true;
        var logged = new List<string>();
        // Collects every logged message, so the collider click can be found by its path.
        Application.LogCallback log = (m, s, t) => logged.Add(m);
        Application.logMessageReceived += log;
        Stand(Find("/PLAYER_TRANSFORMS/player_pos_zacks").transform.position);
        Play.Interact(Props + "desk_lamp");
        // With ColliderClicks on, interacting with a collider logs its hierarchy path.
        Assert.Contains(Props + "desk_lamp", logged);
        Play.Key(Key.Insert);
        // Insert toggles the whole canvas off, and a second press turns it back on.
        Assert.False(Find("/CANVAS").GetComponent<Canvas>().enabled);
        Play.Key(Key.Insert);
        Assert.True(Find("/CANVAS").GetComponent<Canvas>().enabled);

        // Screenshots go to Recordings under the working folder, 360 captures beside the data folder, made if missing.
        string[] folders = { Path.GetFullPath("Recordings"), Path.Combine(Application.dataPath, "Recordings") };
        Play.Key(Key.Numpad7);
        Play.Key(Key.Numpad8);
        // Numpad 7 takes a screenshot and Numpad 8 a 360 capture; Where skips a folder that does
        // not exist, and Distinct keeps a file from being counted twice if both paths name the
        // same folder.
        Assert.Equal(2, folders.Where(Directory.Exists).SelectMany(Directory.GetFiles).Distinct().Count());
        // Unsubscribes, so the handler does not keep collecting messages after the test.
        Application.logMessageReceived -= log;
        NoErrors();
    }
}
