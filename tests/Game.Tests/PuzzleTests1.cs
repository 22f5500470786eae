/*
 * Plays the landing-bay puzzles from a new game as xUnit facts and checks puzzle state, scene
 * objects, the inventory and the autosave file. Small static helpers turn player moves into calls
 * on Play: Stand puts the player in front of an object, Zoom stands there and enters a close-up,
 * and Leave presses free_mouse. Longer helpers chain these moves into a puzzle's steps. Each fact
 * starts with NewGame, acts, and asserts; many then load with Continue and assert again that the
 * state survived. The waits after each move let animations and timed effects finish before the
 * next step or assert.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FMODUnity;
using GameHost;
using TMPro;
using UnityEngine;
using Xunit;
using static Session;

/// <summary>
/// D1-D5: the survey machine, the ticket gate, the engineer's box, the generator with its power
/// and the boat motor, and the vending machine, played from a new game.
/// </summary>
public class PuzzleTests1 : GameTest
{
    // Errors and exceptions the game logs on the way fail the test.
    public override void Dispose()
    {
        base.Dispose();
        // NoErrors runs after base.Dispose, so it is the last step of every test's teardown.
        NoErrors();
    }

    /// <summary>
    /// Every puzzle path below is built from this scene root, and Vending nests under Energy.
    /// </summary>
    const string Bay = "/PUZZLES/LANDING_BAY/";
    const string Survey = Bay + "survey_puzzle/";
    const string Gate = Bay + "bay_card_reader_puzzle/";
    const string Box = Bay + "engineers_box_1/";
    const string Energy = Bay + "bay_energy_puzzle/";
    const string Vending = Energy + "vending_machine_1/";
    /// <summary>
    /// Cord, Hole and Tube are full slot paths with no trailing slash, so they are used as they
    /// stand and never prefixed to other names, unlike the folder constants.
    /// </summary>
    const string Cord = Energy + "generator_1_container/generator_1/pull_cord_1/pull_cord_rota_pivot/pull_cord_handle/bay_generator_cord_slot";
    const string Hole = Energy + "generator_1_container/generator_1/generator_tank_1/tank_body_cap_container/bay_generator_hole_slot";
    const string Tube = Energy + "boat_motor_petrol_tube/boat_petrol_tube_end_slot";
    const string Motor = Energy + "boat_motor_1_container/boat_motor_1/";
    const string DeskLamp = Energy + "bay_tower_desk_lamp_1/lamp_element_1/lamp_element_2/lamp_head/lamp_lights/";

    // ---- the player's moves ----

    // Walks up to an object: 1.5 m in front of it.
    static void Stand(string path)
    {
        // Only x and z come from the target; y is forced to 0 and the player is put 1.5 m toward
        // -z. For example, an object at (4, 1, 10) puts the player at (4, 0, 8.5). The player's
        // facing is not changed.
        Vector3 p = Play.Find(path).transform.position;
        QHelpers.Player.transform.position = new Vector3(p.x, 0, p.z - 1.5f);
        Play.Wait(0.6f);
    }

    // Walks up to a close-up view and enters it.
    static void Zoom(string zoomSlot)
    {
        // Zoom slots are reached by walking to the slot object itself, so the interact happens
        // from its standing spot.
        Stand(zoomSlot);
        Play.Interact(zoomSlot);
        Play.Wait(0.3f);
    }

    // Leaves a close-up view (or puts an inspected thing away).
    static void Leave()
    {
        // The same key both leaves a zoom and puts an inspected item away, as FillCanAtTheBoat
        // also relies on.
        Play.Press("free_mouse");
        Play.Wait(0.5f);
    }

    static void Pickup(string path)
    {
        // No wait follows the interact, so callers that assert right after a pickup depend on it
        // taking effect at once.
        Stand(path);
        Play.Interact(path);
    }

    /// <summary>
    /// activeInHierarchy is used, so an object whose own flag is on still counts as inactive while
    /// any parent is hidden.
    /// </summary>
    static bool Active(string path) => Play.Find(path).activeInHierarchy;
    static T Puzzle<T>() where T : Puzzle => PuzzleManager.GetPuzzle<T>();
    /// <summary>
    /// This checks only that the slot-0 save file exists, not when it was written.
    /// </summary>
    static bool Autosaved => File.Exists(Path.Combine(Session.DataPath, "Saved Games", "Slot0", "prirerex_save.json"));

    // ---- D1 survey machine ----

    static string Question => Play.Find(Survey + "survey_puzzle_panel_1/question_text").GetComponent<TMP_Text>().text;

    static void Cable(string side)
    {
        // The left cable's end is always the one dragged; side picks the hover target, and the
        // tests use "right" and "mid".
        Play.Drag(Survey + "survey_cables/survey_cable_left_follow_object/cable_end_slot", Survey + "survey_cables/cable_slot_hover_" + side);
        Play.Wait(0.3f);
    }

    // Presses the answer button and waits until the next point is on the panel.
    static void Answer()
    {
        // The answer is whatever the cable is set to when the button is pressed, so Cable must
        // come before the matching Answer.
        Play.Interact(Survey + "survey_button_left/survey_button/survey_button_trigger_zoomin");
        // 2.2 s is the time the next text needs to appear; Question read any earlier may still
        // show the old one.
        Play.Wait(2.2f);
    }

    static void StartSurvey()
    {
        NewGame();
        // The welcome dialog event is shortened to 0.3 s before entering the close-up, so the
        // greeting does not hold up the first answers.
        RuntimeManager.SetEventLength("event:/DIALOG/Welcome Machine", 0.3f);
        Zoom(Survey + "survey_puzzle_CINECAM/survey_puzzle_zoom_slot");
    }

    // Answers every question right, up to the ticket.
    static void AnswerRight()
    {
        Answer();                    // begin
        Answer();                    // enjoyed the flight: on to the questions
        // The cable is still in its starting place here, which counts as the left answer.
        Answer();                    // the picture: left is right
        Cable("right");
        Answer();                    // not a fruit: right
        // The cable is not moved, so the date question is answered with it still on the right.
        Answer();                    // the date: any
        Cable("mid");
        Answer();                    // the hours: mid
        Answer();                    // enjoyed the survey
    }

    [Fact]
    public void SurveyAnsweredRightPrintsTheTicket()
    {
        StartSurvey();
        AnswerRight();
        // After the eight right answers, the panel asks for the ticket, and one more press prints
        // it.
        Assert.Equal("Please take your ticket from the printer.", Question);
        Answer();
        Assert.True(Active(Survey + "ticket_printer_component/ticket_obtainable"));
        Play.Interact(Survey + "ticket_printer_component/ticket_obtainable");
        Assert.True(Puzzle<SurveyPuzzle>().IsCompleted);
        Assert.True(Inventory.HasItemAnywhere("visa_ticket"));
        // Taking the ticket also gives the player the camera, so DontHaveCameraYet turns false.
        Assert.False(PhotoSystem.DontHaveCameraYet);
        Assert.True(Autosaved);
        Continue();
        // After a load, a finished survey is shown with the small hatch open and no ticket left in
        // the printer.
        Assert.True(Puzzle<SurveyPuzzle>().IsCompleted && Puzzle<SurveyPuzzle>().SmallDoorOpen);
        Assert.False(Active(Survey + "survey_puzzle_body_hatch_panel"));
        Assert.True(Active(Survey + "survey_puzzle_body_hatch_panel_open"));
        Assert.False(Active(Survey + "ticket_printer_component/ticket_obtainable"));
        Leave();
    }

    [Fact]
    public void SurveyWrongAnswerStartsOverAndAHurtTravellerBreaksTheMachine()
    {
        StartSurvey();
        // The hint arrow shows at the start and is checked to vanish after the first cable drag.
        Assert.True(Active(Survey + "survey_cables/puzzle_hint_direction_arrow_container_grab"));
        Answer();
        Answer();
        // The first two answers reach the picture question; setting mid there is wrong.
        Cable("mid");                // the picture question wants the left one
        Assert.False(Active(Survey + "survey_cables/puzzle_hint_direction_arrow_container_grab"));
        Answer();
        // The extra second lets the restart reach the welcome text.
        Play.Wait(1f);
        Assert.StartsWith("Welcome", Question);
        // Hurt on the flight: the machine breaks down, calls for help, restarts and opens its hatch.
        Cable("right");
        // With the cable on the right, four presses get through the start to the breakdown.
        for (int i = 0; i < 4; i++) Answer();
        // 22 s covers the breakdown, the call for help and the restart together.
        Play.Wait(22f);
        Assert.StartsWith("Welcome", Question);
        Assert.True(Puzzle<SurveyPuzzle>().SmallDoorOpen);
        Assert.False(Active(Survey + "survey_puzzle_body_hatch_panel"));
        Assert.True(Active(Survey + "survey_puzzle_body_hatch_panel_open"));
        Assert.False(Active(Survey + "ticket_printer_component/ticket_obtainable"));
        Leave();

        // A load keeps the hatch open, and the machine still prints the ticket.
        SaveInEscMenu();
        // The hatch state written by the escape-menu save comes back with Continue.
        Continue();
        Assert.False(Active(Survey + "survey_puzzle_body_hatch_panel"));
        Assert.True(Active(Survey + "survey_puzzle_body_hatch_panel_open"));
        // The hatch being open does not stop the machine; the full right run still prints the
        // ticket.
        Zoom(Survey + "survey_puzzle_CINECAM/survey_puzzle_zoom_slot");
        AnswerRight();
        Answer();
        Assert.True(Active(Survey + "ticket_printer_component/ticket_obtainable"));
        Leave();
    }

    // ---- D2 ticket gate ----

    static bool GateOpen => !Active(Gate + "platform_rod_gate_1_container/platform_rod_gate_1/rod_closed");

    [Fact]
    public void MedCardInTheInnerReaderOpensTheGateForGoodAndALoadKeepsItOpen()
    {
        NewGame();
        // The med card lies in a desk drawer, and Pickup both walks there and takes it.
        Pickup("/INTERACTABLES/LANDING_BAY/office_desk_2/drawer_upper_right/content/med_card");
        Stand(Gate + "card_reader_2");
        // The inner reader, card_reader_2, is used here, while the ticket test uses card_reader_1.
        Play.Interact(Gate + "card_reader_2/card_reader_ticket_slot_inside");
        Play.Wait(1f);
        Play.Interact(Gate + "card_reader_2/card_reader_button_slot/card_reader_survey_button/card_button_slot_inside");
        Play.Wait(1.2f);
        Assert.True(GateOpen);
        Assert.True(Puzzle<TicketGatePuzzle>().IsCompleted);
        // The reader keeps the card, so it leaves the inventory.
        Assert.False(Inventory.HasItemAnywhere("med_card"));
        Assert.True(Autosaved);
        // Walking into the close-trigger zone with the med card leaves the gate open, which is
        // what makes it open for good.
        Play.Walk(Gate + "card_reader_gate_close_collider", true);
        Play.Wait(1.2f);
        Assert.True(GateOpen);
        Continue();
        Assert.True(GateOpen);
        // After the load the card slot stays disabled, so a second card cannot be put in.
        Assert.False(Play.Find(Gate + "card_reader_2/card_reader_ticket_slot_inside").GetComponent<InteractTrigger>().enabled);
    }

    /// <summary>
    /// This counts the started events whose voice label is the ticket reminder. Tests compare
    /// counts before and after, so reminders started earlier do not matter.
    /// </summary>
    static int Reminders => RuntimeManager.Started.FindAll(e => e.Labels.TryGetValue("Welcome Machine Voice", out string l) && l == "Dont forget your ticket at the gate").Count;

    [Fact]
    public void TicketOpensTheGateUntilThePlayerWalksThroughAndALoadKeepsItOut()
    {
        NewGame();
        Stand(Gate + "card_reader_1");
        string button = Gate + "card_reader_1/card_reader_button_slot/card_reader_survey_button/card_button_slot_inside";
        string slot = Gate + "card_reader_1/card_reader_ticket_slot_inside";
        // The button is pressed before any card is in the reader, to show that it alone does not
        // open the gate.
        Play.Interact(button);                 // no card: the reader only clicks
        Play.Wait(1.2f);
        Assert.False(GateOpen);
        Inventory.Obtain("visa_ticket");   // as the survey machine gives it
        Play.Interact(slot);
        Play.Wait(1f);
        // The slot trigger turns off as soon as the ticket is in it.
        Assert.False(Play.Find(slot).GetComponent<InteractTrigger>().enabled);
        Play.Interact(button);
        Play.Wait(1.2f);
        Assert.True(GateOpen);
        // The ticket stays visible in the reader while the gate is open, and the load restores
        // both.
        Assert.True(Active(Gate + "card_reader_1/ticket"));
        SaveInEscMenu();
        Continue();
        Assert.True(GateOpen);
        Assert.True(Active(Gate + "card_reader_1/ticket"));
        Assert.False(Play.Find(slot).GetComponent<InteractTrigger>().enabled);
        int reminders = Reminders;
        GameObject zone = Play.Find(Gate + "card_reader_gate_close_collider");
        // The player enters and leaves the zone twice, but only one reminder is expected and the
        // gate closes.
        for (int i = 0; i < 2; i++)
        {
            Play.Walk(zone, true);
            Play.Walk(zone, false);
        }
        Play.Wait(1.2f);
        Assert.False(GateOpen);
        Assert.Equal(reminders + 1, Reminders);
        Pickup(Gate + "card_reader_1/ticket");
        Assert.True(Inventory.HasItemAnywhere("visa_ticket"));
        // Taking the ticket back re-enables the slot, and the gate puzzle is not completed.
        Assert.True(Play.Find(slot).GetComponent<InteractTrigger>().enabled);
        Assert.False(Puzzle<TicketGatePuzzle>().IsCompleted);
    }

    // ---- D3 engineer's box ----

    static void Slide(bool right) => Play.Drag(Box + "box_latch_slot/box_latch", Box + "box_latch_slot/drag_colliders/drag_" + (right ? "right" : "left"));

    // A5 too: completing the box autosaves to slot 0, and the save icon shows after the delay.
    [Fact]
    public void LatchSlidRightLeftLeftRightRightRightLeftOpensTheBoxAndAutosaves()
    {
        NewGame();
        Zoom(Box + "engineers_box_CINECAM/engineers_box_zoom_slot");
        Assert.True(Active(Box + "box_latch_slot/puzzle_hint_direction_arrow_container"));
        // The sequence is right, left, left, right, right, right, left.
        foreach (bool right in new[] { true, false, false, true, true, true, false })
        {
            Slide(right);
            Play.Wait(0.4f);
        }
        // The icon is the first child of the save notification, read through activeSelf. Autosaved
        // is already true while the icon is off, and it shows only after a further 1.2 s.
        GameObject icon = Play.Find("/CANVAS/save_notification").transform.GetChild(0).gameObject;
        Assert.True(Autosaved);
        Assert.False(icon.activeSelf);
        Play.Wait(1.2f);
        Assert.True(icon.activeSelf);
        Assert.True(Puzzle<EngineerBoxPuzzle>().IsCompleted);
        Assert.False(Active(Box + "engineers_box_door"));
        Leave();
        // Opening the box makes the 100 coin reachable; the vending test uses this coin value.
        Pickup(Box + "pickup_coin_100");
        Assert.True(Inventory.HasItemAnywhere("coin_100"));
    }

    [Fact]
    public void LatchKeepsTheLastSevenSlidesAndALoadReopensTheBox()
    {
        NewGame();
        Zoom(Box + "engineers_box_CINECAM/engineers_box_zoom_slot");
        // These seven slides do not open the box, but with one more left slide the last seven
        // become right, left, left, right, right, right, left, and the box opens.
        foreach (bool right in new[] { false, true, false, false, true, true, true })
        {
            Slide(right);
            Play.Wait(0.4f);
        }
        Assert.False(Puzzle<EngineerBoxPuzzle>().IsCompleted);
        // Any slide hides the hint arrows, even a run that does not solve the box.
        Assert.False(Active(Box + "box_latch_slot/puzzle_hint_direction_arrow_container"));
        Slide(false);
        Play.Wait(1.2f);
        Assert.True(Puzzle<EngineerBoxPuzzle>().IsCompleted);
        Leave();
        SaveInEscMenu();
        Continue();
        Assert.True(Puzzle<EngineerBoxPuzzle>().IsCompleted);
        Assert.False(Active(Box + "engineers_box_door"));
        // Entering the loaded box shows no hint arrows.
        Zoom(Box + "engineers_box_CINECAM/engineers_box_zoom_slot");
        Assert.False(Active(Box + "box_latch_slot/puzzle_hint_direction_arrow_container"));
    }

    // ---- D4 generator, power and boat motor ----

    static void FillCanAtTheBoat()
    {
        // The can comes empty from the obtainables and is filled at the boat's petrol tube.
        Pickup("/OBTAINABLES/petrol_can");
        Stand(Tube);
        Play.Interact(Tube);
        Play.Wait(2f);
        // The fill leaves the can in inspection; the key puts it away so the player can walk
        // again.
        Play.Press("free_mouse");   // puts the inspected can away
        Play.Wait(1f);
    }

    static void StartGenerator()
    {
        FillCanAtTheBoat();
        Stand(Hole);
        // Interacting with the tank hole while holding the filled can pours it in; the 1.6 s lets
        // that finish before the cord is pulled.
        Play.Interact(Hole);
        Play.Wait(1.6f);
        // Three pulls with 0.9 s between them, plus a 1.2 s settle, are enough to start a fuelled
        // generator.
        for (int i = 0; i < 3; i++)
        {
            Play.Interact(Cord);
            Play.Wait(0.9f);
        }
        Play.Wait(1.2f);
    }

    // The generator started; ladder up, cable off the arrow tower, lever back in and switched off: full power.
    static void PowerUp()
    {
        StartGenerator();
        SwitchOffTheArrows();
    }

    static void SwitchOffTheArrows()
    {
        // The ladder controller is only reachable in its on state, so this needs the generator
        // running first.
        string ladder = Bay + "ladder_motor_controller_container/ladder_motor_controller_on/ladder_motor_controller_slot";
        Stand(ladder);
        Play.Interact(ladder);
        Play.Wait(2.2f);
        string cable = Energy + "arrow_tower_cable_puzzle/cable_end_follow_object_rota_container/cable_end_follow_object/arrow_tower_disconnect_slot";
        Stand(cable);
        // Taking the cable off the arrow tower frees the lever slot for the arrow_3 lever picked
        // up next.
        Play.Interact(cable);
        Pickup("/OBTAINABLES/arrow_3_lever_container");
        Stand(Energy + "hv_lever_arrow_3/hv_lever_insert_slot");
        Play.Interact(Energy + "hv_lever_arrow_3/hv_lever_insert_slot");
        Play.Wait(0.6f);
        // The lever is put in, then pulled to switch the arrows off, which ends the overload.
        Play.Interact(Energy + "hv_lever_arrow_3/hv_lever_rota_part/hv_lever/hv_lever_arrow_trigger");
        Play.Wait(0.2f);
    }

    [Fact]
    public void PetrolFromTheBoatStartsTheGeneratorAndSwitchingOffTheArrowsGivesFullPowerThatALoadKeeps()
    {
        NewGame();
        StartGenerator();
        Assert.True(Puzzle<BenzinPuzzle>().IsGeneratorRunning);
        // Right after starting, the arrow lights are on and drawing too much power, so the puzzle
        // is not yet completed.
        Assert.True(Active(Energy + "landing_arrow_lights_left/on"));   // flickering: the arrows draw too much
        Assert.True(Active(Bay + "ladder_motor_controller_container/ladder_motor_controller_on"));
        Assert.False(Puzzle<BenzinPuzzle>().IsCompleted);
        SwitchOffTheArrows();
        Assert.True(Puzzle<BenzinPuzzle>().IsGoodPower);
        Assert.True(Puzzle<BenzinPuzzle>().IsCompleted);
        Assert.True(Active(DeskLamp + "on"));
        Assert.True(Active(Vending + "vending_machine_on"));
        Assert.True(Autosaved);
        Continue();
        Assert.True(Puzzle<BenzinPuzzle>().IsGoodPower);
        // After a load, the generator resumes its smooth running loop rather than starting up
        // again.
        Assert.True(Play.Find(Energy + "generator_1_container").GetComponent<Animation>().IsPlaying("generator_smooth_loop_1"));
        Assert.True(Active(Energy + "hv_lever_arrow_3/hv_lever_rota_part/hv_lever"));
        Assert.True(Active(Vending + "vending_machine_on"));
    }

    [Fact]
    public void GeneratorWithoutPetrolStaysDeadAndTheBoatMotorRunsOnItsOwnPetrol()
    {
        NewGame();
        Stand(Cord);
        // Four pulls are one more than StartGenerator uses, so the pull count is not why it stays
        // dead.
        for (int i = 0; i < 4; i++)
        {
            Play.Interact(Cord);
            Play.Wait(0.9f);
        }
        Play.Wait(1.2f);
        Assert.False(Puzzle<BenzinPuzzle>().IsGeneratorRunning);
        Assert.True(Active(DeskLamp + "off"));
        string cord = Motor + "pull_cord_1/pull_cord_rota_pivot/pull_cord_handle/boat_motor_cord_slot";
        Stand(cord);
        Play.Interact(cord);
        Play.Wait(1.2f);
        Animation boat = Play.Find(Energy + "boat_motor_1_container").GetComponent<Animation>();
        Assert.True(boat.IsPlaying("boat_motor_working_loop"));
        // Taking petrol from the boat's tube drains it, and the motor stops within the 4.5 s wait.
        FillCanAtTheBoat();          // draining the boat stops the motor soon after
        Play.Wait(4.5f);
        Assert.False(Active(Motor + "boat_motor_on_loop_FMOD"));
    }

    // ---- D5 vending machine ----

    static string Display
    {
        get
        {
            string s = "";
            // Each of the three digits becomes a 7-bit mask, where bit j is set if segment part j
            // is on. For example, parts 1 and 2 on give 2 + 4 = 6. Masks are joined with spaces
            // and the trailing space is trimmed. activeSelf is read, so digits under the hidden
            // powered panel are still read while the machine has no power.
            for (int d = 1; d < 4; d++)
            {
                int mask = 0;
                for (int j = 0; j < 7; j++)
                    if (Play.Find(Vending + $"vending_machine_on/number_display_1/display_numbers_{d}/number_part_{j}").activeSelf) mask |= 1 << j;
                s += mask + " ";
            }
            return s.Trim();
        }
    }

    /// <summary>
    /// These keys sit under the powered panel; the no-power test uses the off panel's buttons
    /// instead.
    /// </summary>
    static void Key(string key) => Play.Interact(Vending + "vending_machine_on/vending_machine_number_panel/button_" + key);

    // The player has found the coins, walks up to the machine and puts them in one by one.
    static void InsertCoins(params string[] coins)
    {
        // The coins are added to the inventory first, because the insert slot takes them from
        // there. Then there is one interact per coin, with 0.6 s between them.
        foreach (string c in coins) Inventory.Obtain(c);
        Zoom(Vending + "vending_machine_CINECAM/vending_machine_zoom_slot");
        foreach (string c in coins)
        {
            Play.Interact(Vending + "vending_machine_coin_insert_slot");
            Play.Wait(0.6f);
        }
    }

    [Fact]
    public void CoinsAndCode09BuyTheSnack()
    {
        NewGame();
        PowerUp();
        InsertCoins("coin_20", "coin_100", "coin_50");
        // 20 + 100 + 50 make 170, as the display shows.
        Assert.Equal("6 7 63", Display);    // 170
        Key("0");
        Key("9");
        Play.Wait(3f);
        Assert.True(Active(Vending + "take_item/vending_machine_snack_1"));
        Play.Interact(Vending + "vending_machine_take_snack_slot");
        Play.Wait(1f);
        Assert.True(Inventory.HasItemAnywhere("sinister_snack_0"));
        Assert.False(Active(Vending + "take_item/vending_machine_snack_1"));
        // A single press puts the snack away and leaves the close-up, so free mouse is off
        // afterwards.
        Leave();                     // puts the snack away and steps back from the machine
        Assert.False(FreeMouse.Active);
    }

    [Fact]
    public void WrongCodeShowsDashesAndTooLittleMoneyShowsThePrice()
    {
        NewGame();
        PowerUp();
        InsertCoins("coin_20");
        Key("0");
        Key("2");                    // priced, but nothing behind it
        // At 0.8 s the dashes show; 1.8 s more brings back the credit.
        Play.Wait(0.8f);
        Assert.Equal("64 64 64", Display);
        Play.Wait(1.8f);
        Assert.Equal("0 91 63", Display);   // back to the 20 inside
        Key("0");
        Key("9");
        Play.Wait(1.2f);
        // The snack costs 170 and only 20 is inside, so the price shows and nothing comes out. The
        // credit is back 2.5 s later.
        Assert.Equal("6 7 63", Display);    // the price, 170
        Play.Wait(2.5f);
        Assert.Equal("0 91 63", Display);
        Assert.False(Active(Vending + "take_item/vending_machine_snack_1"));
        Leave();
    }

    [Fact]
    public void WithoutPowerTheKeysOnlyClickButCancelGivesBackTheCoinsALoadKept()
    {
        NewGame();
        InsertCoins("coin_50", "coin_20");
        string off = Vending + "vending_machine_off/vending_machine_number_panel/";
        // Without power, the off panel's keys are pressed, and no snack appears.
        Play.Interact(off + "button_0");
        Play.Interact(off + "button_9");
        Play.Wait(1.5f);
        Assert.False(Active(Vending + "take_item/vending_machine_snack_1"));
        Leave();
        SaveInEscMenu();
        Continue();
        // The 70 inserted before the save is still inside after the load.
        Assert.Equal("0 7 63", Display);    // 70 inside
        Zoom(Vending + "vending_machine_CINECAM/vending_machine_zoom_slot");
        // Cancel works without power and moves the coins to the drop tray; they enter the
        // inventory only when the tray is taken.
        Play.Interact(off + "button_cancle_base");
        Assert.True(Active(Vending + "coin_drop_component/coin_50"));
        Assert.True(Active(Vending + "coin_drop_component/coin_20"));
        Assert.False(Inventory.HasItemAnywhere("coin_50"));
        Play.Interact(Vending + "vending_machine_coin_drop_slot");
        Assert.True(Inventory.HasItemAnywhere("coin_50"));
        Assert.True(Inventory.HasItemAnywhere("coin_20"));
        Assert.False(Active(Vending + "coin_drop_component/coin_50"));
        Leave();
    }
}
