/*
 * Lays out the landing bay's first five puzzles as named objects, each group under its own root.
 * Puzzles1 calls the survey, ticket-gate, engineer's-box, energy and vending builders in turn,
 * then adds two inventory items. Every builder places its root with At and makes children by path
 * through Build.Make, Build.Box and Build.Many. It attaches animation clips with Build.Clip and
 * wires interaction through this class's Slot, Pickup and CloseUp helpers. Items link the puzzles
 * by name: the survey printer holds a visa_ticket pickup for the first card reader, a desk holds
 * the med_card for the second, and the arrow_lever pickup fits the lever box's insert slot.
 */
using System;
using System.Collections.Generic;
using FMODUnity;
using TMPro;
using UnityEngine;

namespace GameHost
{
    public static partial class Stage
    {
        /// <summary>
        /// Ends in a slash so each builder's paths are Bay plus the rest. For example, Bay +
        /// "survey_puzzle/" is /PUZZLES/LANDING_BAY/survey_puzzle/.
        /// </summary>
        const string Bay = "/PUZZLES/LANDING_BAY/";

        // D1-D5: survey machine, ticket gate, engineer's box, generator and boat, vending machine.
        static void Puzzles1()
        {
            Survey();
            TicketGate();
            EngineerBox();
            Energy();
            Vending();
            // Items of these puzzles that the main part's inventory lacks.
            foreach (string item in new[] { "med_card", "arrow_lever" })
                InventoryItem(item);
        }

        static void Survey()
        {
            string r = Bay + "survey_puzzle/";
            // The survey's root sits at x 100. The other bay roots follow at 110, 120 and 130
            // along the same z.
            Build.Make(r).At(100, 0, 100);
            Build.Clip(r, "survey_puzzle_text_swap", 0.5f);
            Build.Clip(r, "survey_puzzle_boot_in", 2f);
            // The alarm clip goes on a container straight under Bay, outside the survey's own
            // root.
            Build.Clip(Bay + "bay_tower_alarm_container", "bay_tower_alarm", 3f);
            // There is one TextMeshPro object for the question and one for each of the three
            // answers: left, mid and right.
            foreach (string p in new[] { "survey_puzzle_panel_1/question_text", "survey_puzzle_panel_2/answer_text_left", "survey_puzzle_panel_2/answer_text_mid", "survey_puzzle_panel_2/answer_text_right" })
                Build.Make(r + p, typeof(TextMeshPro));
            // An empty type array makes the three captcha images plain objects with no added
            // components.
            Build.Many(r + "survey_puzzle_panel_2", new Type[0], "answer_captha_image_1", "answer_captha_image_2", "answer_this_image");
            Build.Many(r + "survey_cables", new Type[0], "puzzle_hint_direction_arrow_container_grab", "puzzle_hint_direction_arrow_container_put");
            Build.Make(r + "survey_puzzle_body_hatch_panel");
            Build.Clip(r + "mouth_container", "mouth_talk", 0.4f);
            // The emitter's FMOD event path is set right after the object is made, through the
            // component that Build.Make added.
            Build.Make(r + "FMOD_audio", typeof(StudioEventEmitter)).GetComponent<StudioEventEmitter>().EventReference.Path = "event:/DIALOG/Welcome Machine";
            // The cable end slides along x between the three hover points; the drag plane lies behind it.
            string cables = r + "survey_cables/";
            Build.Make(cables).At(0, 1.2f, 0);
            string[] sides = { "left", "mid", "right" };
            for (int i = 0; i < 3; i++)
            {
                // Hover points for i = 0, 1, 2 land at x -0.2, 0 and 0.2, spaced 0.2 apart, for
                // left, mid and right.
                Build.Make(cables + "cable_slot_hover_" + sides[i]).At(-0.2f + 0.2f * i, 0, 0);
                // All three side clips go on the single follow object: survey_cable_left_out,
                // survey_cable_mid_out and survey_cable_right_out.
                Build.Clip(cables + "survey_cable_left_follow_object", "survey_cable_" + sides[i] + "_out", 0.3f);
            }
            // The follow object starts at x -0.2, the left hover point.
            Build.Make(cables + "survey_cable_left_follow_object").At(-0.2f, 0, 0);
            Build.Box(cables + "survey_cable_left_follow_object/cable_end_slot", 0.05f);
            // The cable end gets a 0.05 box and a CineCamSlot whose interaction type is Grab.
            Build.Add<CineCamSlot>(cables + "survey_cable_left_follow_object/cable_end_slot").InteractType = InteractIndicator.InteractType.Grab;
            // The drag plane's box is 1 wide, wider than the 0.4 between the outer hover points.
            // It is 0.3 high and only 0.01 deep.
            Build.Box(cables + "cable_drag_plane", 1f, true).size = new Vector3(1f, 0.3f, 0.01f);
            Build.Make(cables + "cable_drag_plane").At(0, 0, 0.05f).Layer("drag");
            string button = r + "survey_button_left/survey_button/";
            Build.Make(r + "survey_button_left/survey_button", typeof(MeshRenderer)).At(-0.4f, 1.5f, 0);
            Build.Many(button, new[] { typeof(Light) }, "survey_button_light", "survey_button_light_2");
            // The button has two slots: a plain trigger and a zoom-in one, the second made with
            // box: true.
            Slot(button + "survey_button_trigger");
            Slot(button + "survey_button_trigger_zoomin", box: true);
            Build.Make(r + "ticket_printer_component").At(0.4f, 1f, 0);
            // Through Toggles, the print clip is tied to ticket_obtainable, the pickup made
            // switched off on the next line.
            Build.Clip(r + "ticket_printer_component", "ticket_printer_print", 1f).Toggles("ticket_obtainable");
            Pickup(r + "ticket_printer_component/ticket_obtainable", "visa_ticket").Off();
            // The two positions given to CloseUp differ only in z, 100 and 99.6. IndicateSlots is
            // turned on for this close-up.
            CloseUp(r + "survey_puzzle_CINECAM/survey_puzzle_", new Vector3(100, 1.3f, 100), new Vector3(100, 1.3f, 99.6f), new Vector3(0, 0, -0.8f)).IndicateSlots = true;
        }

        static void TicketGate()
        {
            string r = Bay + "bay_card_reader_puzzle/";
            Build.Make(r).At(110, 0, 100);
            string[] readers = { "card_reader_1", "card_reader_2" };
            for (int i = 0; i < 2; i++)
            {
                string reader = r + readers[i];
                // Reader i sits at x -0.5 + i, so the two readers are at -0.5 and 0.5, one apart.
                Build.Make(reader).At(-0.5f + i, 1.2f, 0);
                Build.Make(reader + "/card_reader_ticket_slot_inside").At(0, 0.1f, 0);
                // The first reader's ticket slot takes the visa_ticket and the second's takes the
                // med_card. Each reader also gets a button slot 0.1 below.
                Slot(reader + "/card_reader_ticket_slot_inside").Item = i == 0 ? "visa_ticket" : "med_card";
                Build.Make(reader + "/card_reader_button_slot/card_reader_survey_button/card_button_slot_inside").At(0, -0.1f, 0);
                Slot(reader + "/card_reader_button_slot/card_reader_survey_button/card_button_slot_inside");
            }
            // Reader 1 gets insert, push and no-card push clips, and reader 2 gets its med-card
            // versions. Both use the same no-card clip name.
            Build.Clip(r + "card_reader_1", "card_reader_card_insert", 0.8f);
            // The push carries the ticket out of the reader, where it can be taken back.
            Build.Clip(r + "card_reader_1", "card_reader_button_push", 0.8f).Toggles("ticket");
            Build.Clip(r + "card_reader_1", "card_reader_button_push_no_card", 0.4f);
            Build.Clip(r + "card_reader_2", "card_reader_med_card_insert_outside", 0.8f);
            Build.Clip(r + "card_reader_2", "card_reader_med_card_button_push", 0.8f);
            Build.Clip(r + "card_reader_2", "card_reader_button_push_no_card", 0.4f);
            // The returned ticket starts switched off, 0.2 above reader 1.
            Pickup(r + "card_reader_1/ticket", "visa_ticket").At(0, 0.2f, 0).Off();
            foreach (string gate in new[] { "platform_rod_gate_1", "platform_rod_gate_2" })
            {
                // Both gates hang under the one platform_rod_gate_1_container. Each has a
                // rod_closed child that its close clip toggles with false.
                Build.Make(r + "platform_rod_gate_1_container/" + gate + "/rod_closed");
                Build.Clip(r + "platform_rod_gate_1_container/" + gate, "platform_rod_gate_close", 1f).Toggles("rod_closed", false);
            }
            // This is the gate's close zone: a size-2 box placed 2 along z from the gate root,
            // which is later given WalkIntoTrigger.
            Build.Box(r + "card_reader_gate_close_collider", 2f, true).gameObject.At(0, 1, 2);
            // The med card sits under /INTERACTABLES rather than the gate's root, at x 106,
            // between the survey root at 100 and this gate at 110.
            Pickup("/INTERACTABLES/LANDING_BAY/office_desk_2/drawer_upper_right/content/med_card", "med_card").At(106, 1, 100);
            Build.Add<WalkIntoTrigger>(r + "card_reader_gate_close_collider");
        }

        static void EngineerBox()
        {
            string r = Bay + "engineers_box_1/";
            Build.Make(r).At(120, 0, 100);
            // The box's door hides the coin inside until the box opens.
            Build.Clip(r, "engineers_box_open", 1f).Toggles("engineers_box_door", false);
            // The door is a 0.4 box on the static layer, at the coin's height of 1.2.
            Build.Box(r + "engineers_box_door", 0.4f).gameObject.At(0, 1.2f, 0).Layer("static");
            Pickup(r + "pickup_coin_100", "coin_100").At(0, 1.2f, 0.3f);
            string latch = r + "box_latch_slot/";
            // The latch sits 0.25 toward -z from the box and carries the right and left slide
            // clips.
            Build.Make(latch).At(0, 1.3f, -0.25f);
            Build.Clip(latch, "engineers_box_slide_right", 0.3f);
            Build.Clip(latch, "engineers_box_slide_left", 0.3f);
            Build.Many(latch, new Type[0], "puzzle_hint_direction_arrow_container", "puzzle_hint_direction_arrow_container (1)");
            Build.Box(latch + "box_latch", 0.1f);
            // Right and left drag boxes, 0.2 wide, 1 high and 0.01 deep, sit 0.3 to each side of
            // the latch and 0.05 behind it, on the drag layer.
            foreach (var (side, x) in new[] { ("drag_right", 0.3f), ("drag_left", -0.3f) })
            {
                Build.Box(latch + "drag_colliders/" + side, 0.2f, true).size = new Vector3(0.2f, 1f, 0.01f);
                Build.Make(latch + "drag_colliders/" + side).At(x, 0, 0.05f).Layer("drag");
            }
            // This uses the same close-up layout as the survey: positions 0.4 apart in z and an
            // offset of -0.8.
            CloseUp(r + "engineers_box_CINECAM/engineers_box_", new Vector3(120, 1.3f, 100), new Vector3(120, 1.3f, 99.6f), new Vector3(0, 0, -0.8f)).IndicateSlots = true;
        }

        static void Energy()
        {
            string r = Bay + "bay_energy_puzzle/";
            Build.Make(r).At(130, 0, 100);
            // Generator: petrol hole and pull cord.
            string gen = r + "generator_1_container/";
            // Of these six clips only generator_smooth_loop_1 ends in loop_1, so it alone loops.
            // The overload clip runs 2 like the loop, and the pulls run 0.8.
            foreach (var (clip, length) in new[] { ("generator_off_pullup_1", 0.8f), ("generator_pullup_1", 0.8f), ("generator_pullup_2", 0.8f), ("generator_pullup_3", 0.8f), ("generator_overload_1", 2f), ("generator_smooth_loop_1", 2f) })
                Build.Clip(gen, clip, length, clip.EndsWith("loop_1") ? WrapMode.Loop : WrapMode.Default);
            Build.Make(gen + "generator_1/generator_tank_1/tank_body_cap_container/bay_generator_hole_slot").At(0, 1f, 0);
            Slot(gen + "generator_1/generator_tank_1/tank_body_cap_container/bay_generator_hole_slot");
            Build.Make(gen + "generator_1/pull_cord_1/pull_cord_rota_pivot/pull_cord_handle/bay_generator_cord_slot").At(0.5f, 0.6f, 0);
            Slot(gen + "generator_1/pull_cord_1/pull_cord_rota_pivot/pull_cord_handle/bay_generator_cord_slot");
            // The petrol-can fill clip has its own object straight under the energy root, not
            // under the generator container.
            Build.Clip(r + "generator_1_petrol_can_fill", "generator_1_petrol_can_fill", 1.5f);
            // Boat motor: cord, propeller handle, switch, and the petrol tube that fills the can.
            string boat = r + "boat_motor_1_container/";
            Build.Make(boat).At(5, 0, 0);
            Build.Clip(boat, "boat_motor_start_1", 1f);
            // The working loop clip gets WrapMode.Loop directly, not through a name test.
            Build.Clip(boat, "boat_motor_working_loop", 1f, WrapMode.Loop);
            string motor = boat + "boat_motor_1/";
            Build.Make(motor + "pull_cord_1/pull_cord_rota_pivot/pull_cord_handle/boat_motor_cord_slot").At(0, 1f, 0);
            Slot(motor + "pull_cord_1/pull_cord_rota_pivot/pull_cord_handle/boat_motor_cord_slot");
            Build.Make(motor + "propeller_container").At(0, 0.5f, 0.5f);
            Build.Clip(motor + "propeller_container", "boat_motor_propeller_on_timed", 1f);
            Build.Clip(motor + "propeller_container", "boat_Motor_propeller_on_timed_no_petrol", 1f);
            Slot(motor + "propeller_container/boat_motor_handle_rod/boat_motor_handle_slot");
            Build.Make(motor + "boat_rota_switch_1").At(0.5f, 1f, 0);
            Slot(motor + "boat_rota_switch_1/rota_switch_rota/boat_rota_switch");
            Build.Add<ParticleSystem>(motor + "generator_smoke");
            Build.Add<StudioEventEmitter>(motor + "boat_motor_on_loop_FMOD").EventReference.Path = "event:/SOUND FX/Boat Motor Loop";
            string tube = r + "boat_motor_petrol_tube/";
            Build.Make(tube).At(5, 1f, 1.5f);
            // The tube's fill clip toggles petrol_can, the full-can pickup that is made switched
            // off below.
            Build.Clip(tube, "boat_motor_petrol_tube_can_fill", 1.5f).Toggles("petrol_can");
            // The tube end takes the petrol_can item, answers through the tube root, and is not
            // repeatable.
            InteractTrigger drain = Slot(tube + "boat_petrol_tube_end_slot", responses: tube);
            drain.Item = "petrol_can";
            drain.Repeatable = false;
            Pickup(tube + "petrol_can", "petrol_can_full", inspect: true).Off();
            // Switches: the arrow-tower cable (shown when the ladder goes up), the lever put back
            // into the right arrow's box, and the light switches.
            string cable = "arrow_tower_cable_puzzle/cable_end_follow_object_rota_container/cable_end_follow_object/arrow_tower_disconnect_slot";
            Build.Make(r + "arrow_tower_cable_puzzle").At(-5, 3f, 5);
            Slot(r + cable, responses: r + cable).Repeatable = false;
            // The substring after the first slash drops arrow_tower_cable_puzzle/. The toggled
            // path,
            // cable_end_follow_object_rota_container/cable_end_follow_object/arrow_tower_disconnect_slot,
            // is therefore relative to the ladder clip's object.
            Build.Clip(r + "arrow_tower_cable_puzzle", "arrow_tower_ladder_up", 2f).Toggles(cable.Substring(cable.IndexOf('/') + 1));
            string ladder = Bay + "ladder_motor_controller_container/";
            // The ladder controller lies straight under Bay at (122, 0, 105), outside the energy
            // root. Its slot still answers through the arrow-tower cable puzzle.
            Build.Make(ladder).At(122, 0, 105);
            Build.Make(ladder + "ladder_motor_controller_off");
            Build.Make(ladder + "ladder_motor_controller_on/ladder_motor_controller_slot").At(0, 1.2f, 0);
            Slot(ladder + "ladder_motor_controller_on/ladder_motor_controller_slot", responses: r + "arrow_tower_cable_puzzle").Repeatable = false;
            string lever = r + "hv_lever_arrow_3/";
            Build.Make(lever).At(-3, 1.2f, 5);
            Build.Make(lever + "hv_lever_insert_slot").At(0.3f, 0, 0);
            Slot(lever + "hv_lever_rota_part/hv_lever/hv_lever_arrow_trigger");
            // Putting the lever back toggles hv_lever_rota_part/hv_lever.
            Build.Clip(lever, "hv_lever_put_back", 0.5f).Toggles("hv_lever_rota_part/hv_lever");
            // The insert slot takes arrow_lever and answers through the lever root, where the
            // put-back clip is.
            Slot(lever + "hv_lever_insert_slot", responses: lever).Item = "arrow_lever";
            // The lever lies at (124, 1, 102) under /OBTAINABLES, beside the ladder controller.
            Pickup("/OBTAINABLES/arrow_3_lever_container", "arrow_lever").At(124, 1, 102);
            Build.Make(r + "lifeguard_tower_lights").At(0, 1.2f, 5);
            Build.Make(r + "visa_office_lights").At(3, 1.2f, 5);
            Slot(r + "lifeguard_tower_lights/switches/light_switch/light_switch_rota_1/light_switch_slot");
            Slot(r + "visa_office_lights/switches/light_switch_2/light_switch_rota_1/light_switch_slot");
            // Only this switch gets a local offset, 0.5 along x.
            Slot(r + "visa_office_lights/switches/light_switch_1/light_switch_rota_1/light_switch_slot").transform.localPosition = new Vector3(0.5f, 0, 0);
            var lamps = new List<string> { "landing_arrow_lights_left/", "landing_arrow_lights_right/" };
            // The ceiling-lamp prefixes end in bulb_ with no slash. Their states therefore become
            // siblings named bulb_on, bulb_on_flickering and bulb_off under light.
            foreach (string l in new[] { "lifeguard_tower_lights/ceiling_hanging_lamp_1 (14)", "visa_office_lights/ceiling_hanging_lamp_1 (13)", "visa_office_lights/ceiling_hanging_lamp_1 (11)", "visa_office_lights/ceiling_hanging_lamp_1 (12)" })
                lamps.Add(l + "/light/bulb_");
            foreach (string l in new[] { "office_desk_lamp_1", "bay_tower_desk_lamp_1" })
                lamps.Add(l + "/lamp_element_1/lamp_element_2/lamp_head/lamp_lights/");
            // Each lamp prefix gets three children. Landing arrows get on, on_full and off; the
            // rest get on, on_flickering and off. For example, landing_arrow_lights_left/ gives
            // .../on, .../on_full and .../off.
            foreach (string l in lamps)
                foreach (string state in new[] { "on", l.StartsWith("landing") ? "on_full" : "on_flickering", "off" })
                    Build.Make(r + l + state);
            // Three more light groups each get objects for their working, flickering and off
            // states, under their own names.
            Build.Many(r + "hv_lever_arrow_1", new Type[0], "lever_box_light_on/lever_box_light_on_working", "lever_box_light_on/lever_box_light_on_flickering", "lever_box_light_off");
            Build.Many(lever, new Type[0], "lever_box_light_on_working/lever_box_light_on", "lever_box_light_on_working/lever_box_light_on_flickering", "lever_box_light_off");
            Build.Many(Bay + "street_phone_booth_1", new Type[0], "electricity_on/light_on_working/lever_box_light_on", "electricity_on/light_on_working/lever_box_light_on_flickering", "electricity_off");
        }

        static void Vending()
        {
            // The machine hangs under the energy root, 10 along x from it. The close-up's x of
            // 140.1 lies next to 130 + 10.
            string r = Bay + "bay_energy_puzzle/vending_machine_1/";
            Build.Make(r).At(10, 0, 0);
            // Taking a snack toggles vending_machine_snack_1 with false. The empty version has no
            // toggle.
            Build.Clip(r, "vending_machine_take_snack", 0.8f).Toggles("take_item/vending_machine_snack_1", false);
            Build.Clip(r, "vending_machine_take_snack_empty", 0.5f);
            // Three number displays with seven parts each make 21 objects, made only under the
            // vending_machine_on panel.
            for (int i = 1; i < 4; i++)
                for (int j = 0; j < 7; j++)
                    Build.Make(r + $"vending_machine_on/number_display_1/display_numbers_{i}/number_part_{j}");
            // The three panels overlap; only the one for the present power is active.
            foreach (string panel in new[] { "vending_machine_on", "vending_machine_off", "vending_machine_on_flickering" })
            {
                // Each of the three panels gets the same ten keys and cancel key in the same
                // places.
                string p = r + panel + "/vending_machine_number_panel/";
                for (int i = 0; i < 10; i++)
                {
                    // Keys sit three to a row, 0.05 apart: key i is in column i % 3 and row i / 3.
                    // So key 7 is at x 0.35, y 1.4, and key 9 sits alone in the fourth row at x
                    // 0.3, y 1.35.
                    Build.Box(p + "button_" + i, 0.04f).transform.localPosition = new Vector3(0.3f + 0.05f * (i % 3), 1.5f - 0.05f * (i / 3), -0.3f);
                    Build.Clip(p + "button_" + i, "vending_button_press", 0.2f);
                }
                // The cancel base sits below all rows at x 0.35, y 1.3. The press clip goes on its
                // button_cancle child.
                Build.Box(p + "button_cancle_base", 0.04f).transform.localPosition = new Vector3(0.35f, 1.3f, -0.3f);
                Build.Clip(p + "button_cancle_base/button_cancle", "vending_button_press", 0.2f);
            }
            // Each coin value, 20, 50 and 100, gets a drop object and an insert clip named
            // coin_insert_ plus the value.
            foreach (int coin in new[] { 20, 50, 100 })
            {
                Build.Make(r + "coin_drop_component/coin_" + coin);
                Build.Clip(r + "coin_insert_component/coin_" + coin, "coin_insert_" + coin, 0.5f);
            }
            // The insert, drop and take-snack slots are boxes of 0.05, 0.08 and 0.2. They sit on
            // the machine's front at z -0.3, like the keys.
            Build.Box(r + "vending_machine_coin_insert_slot", 0.05f).transform.localPosition = new Vector3(0.3f, 1.2f, -0.3f);
            Build.Box(r + "vending_machine_coin_drop_slot", 0.08f).transform.localPosition = new Vector3(0.3f, 1f, -0.3f);
            Build.Box(r + "vending_machine_take_snack_slot", 0.2f).transform.localPosition = new Vector3(-0.1f, 0.95f, -0.3f);
            // Only these seven spirals get a turn clip.
            foreach (int s in new[] { 1, 3, 5, 6, 7, 9, 10 })
                Build.Clip(r + "spirals/spirals_" + s, "spiral_turn", 2f);
            Build.Make(r + "take_item/vending_machine_snack_1");
            // The pickup is its own object beside the shown snack. It gives sinister_snack_0 with
            // inspect on.
            Pickup(r + "take_item/vending_machine_snack_1_pickup", "sinister_snack_0", inspect: true);
            CloseUp(r + "vending_machine_CINECAM/vending_machine_", new Vector3(140.1f, 1.2f, 100), new Vector3(140.1f, 1.2f, 99.2f), new Vector3(0, 0, -1.2f)).IndicateSlots = true;
            // The 20 coin lies loose on the bay (the 100 is in the engineer's box, the 50 behind the toilet's dial lock).
            Pickup("/INTERACTABLES/LANDING_BAY/pickup_coin_20", "coin_20").At(115, 0.3f, 103);
        }
    }
}
