/*
 * Builds the landing-bay puzzles: Puzzles3 adjusts one voice event, registers the ink ribbon item,
 * then runs the Puz3 builders in turn. Each builder names scene objects by joining the path
 * constants with child names. It places them at offsets from one of the fixed player spots, then
 * attaches clips, colliders, item slots, pickups and close-up cameras through Build and the
 * stage's Slot, Pickup and CloseUp. Dials and Leds are shared by several builders, and the dial
 * codes and spots are public so other code can reach the same objects and solutions.
 */
using System.Linq;
using TMPro;
using UnityEngine;

namespace GameHost
{
    public static partial class Stage
    {
        // D11-D14 and D16: visa office, rotating door, visa check booth with lens cleaning, toilet latches, dial locks.
        static void Puzzles3()
        {
            // The booth's voice lines last long enough that its prompt ends after it starts waiting for documents.
            FMODUnity.RuntimeManager.SetEventLength("event:/DIALOG/Visa Machine Voice", 2.5f);
            // The ink ribbon in each 3D inventory slot, as the main part makes the other items.
            InventoryItem("ink_ribbon");
            // The "ink_ribbon" name registered above is the item that VisaOffice's ribbon slot
            // accepts and that DialLocks' drawer pickup gives.
            Puz3.VisaOffice();
            Puz3.DialLocks();
            Puz3.VisaBooth();
            Puz3.Sponge();
            Puz3.RotatingDoor();
            Puz3.Toilets();
        }

        // Paths, places and the helpers of the puzzles above; the tests read the same names.
        public static class Puz3
        {
            /// <summary>
            /// Every folder path ends in "/" so a child name can be appended directly; for example
            /// Office + "visa_key_pad_body/display" gives
            /// "/PUZZLES/LANDING_BAY/visa_ticket_puzzle/visa_key_pad_1/visa_key_pad_body/display".
            /// </summary>
            public const string Bay = "/PUZZLES/LANDING_BAY/";
            public const string Office = Bay + "visa_ticket_puzzle/visa_key_pad_1/";
            public const string Drawer = Bay + "office_document_drawer/drawer_2_container_dummy/drawer/";
            public const string Booth = Bay + "visa_check_booth_puzzle/";
            public const string Window = Booth + "visa_check_booth_photo_window_1/";
            public const string Chair = Booth + "visa_check_chair/chair_level_0/chair_level_1/chair_level_2/";
            public const string Tap = Bay + "bay_sink_1/tap_base/tap_neck/";
            public const string Lens = Bay + "SPONGE_CONTAINER/";
            public const string Door = Bay + "landing_bay_rotating_door_puzzle/";
            /// <summary>
            /// Toilet1 sits under /INTERACTABLES, outside the bay folder, while Toilet2 is nested
            /// inside the dial puzzle; Toilets still treats both roots alike.
            /// </summary>
            public const string Toilet1 = "/INTERACTABLES/LANDING_BAY/mobile_toilet_open/";
            public const string ToiletDial = Bay + "mobil_toilet_dial_puzzle/";
            public const string Toilet2 = ToiletDial + "mobile_toilet_dial_open/";
            /// <summary>
            /// Relative, with no leading slash, because Toilets appends it to either toilet root.
            /// </summary>
            public const string Latch = "mobile_toilet_door_with_hole/mobile_toilet_latch/latch_handle/mobile_toilet_latch_close_open_slot";
            public const string ToiletLock = ToiletDial + "mobile_toilet_dial_closed/toilet_dial_container/";
            // The dial codes.
            public static readonly int[] DrawerCode = { 3, 1, 4 }, ToiletCode = { 7, 0, 5 };
            // Where the player stands for each puzzle (facing +z).
            public static readonly Vector3 OfficeSpot = new Vector3(20, 0, 0), BoothSpot = new Vector3(30, 0, 0), SinkSpot = new Vector3(36, 0, 0),
                DoorSpot = new Vector3(0, 0, 20), Toilet1Spot = new Vector3(-20, 0, 0), Toilet2Spot = new Vector3(-26, 0, 0);

            /// <summary>
            /// Calls Build.Make for each state child and activates only led_off, so every LED
            /// starts dark; for example Leds(x, "led_off", "led_red") turns x/led_off on and
            /// x/led_red off.
            /// </summary>
            static void Leds(string root, params string[] states)
            {
                foreach (string s in states) Build.Make(root + "/" + s).SetActive(s == "led_off");
            }

            // A dial lock: dials "<group>/dial_<i>" (stops 0-9 on a 1 s loop) dragged up or down on "<group>/drag_colliders".
            static PuzzleGroup Dials(string group, Vector3 world, int[] code, params string[] responses)
            {
                PuzzleGroup g = Build.Add<PuzzleGroup>(group);
                g.transform.position = world;
                g.Repeatable = false;
                // Responses arrive as paths and become objects here: the drawer passes the drawer
                // itself, and the toilet passes its closed dial model and the open toilet.
                g.Responses = responses.Select(r => Build.Make(r)).ToList();
                // One dial per code digit, named dial_0, dial_1 and so on; the group path must end
                // in "/" because the name is appended directly.
                for (int i = 0; i < code.Length; i++)
                {
                    string d = group + "dial_" + i;
                    // Dials are spaced 0.1 apart by i - 1, so three dials sit at x - 0.1, x and x
                    // + 0.1 around world; a longer code would extend only to the right.
                    At(d, world + new Vector3(0.1f * (i - 1), 0, 0));
                    Build.Clip(d, "dial_turn", 1f);
                    Build.Box(d, 0.06f);
                    Dial dial = Build.Add<Dial>(d);
                    // Ten numbers, as every code entry is a single digit.
                    dial.NumbersCount = 10;
                    dial.CorrectNumber = code[i];
                }
                // Two drag zones, 0.2 above and 0.2 below the group's origin on the drag layer,
                // serve all the dials of the group.
                foreach (var (n, y) in new[] { ("drag_up", 0.2f), ("drag_down", -0.2f) })
                {
                    Build.Box(group + "drag_colliders/" + n, 0.1f, true).transform.localPosition = new Vector3(0, y, 0);
                    Build.Make(group + "drag_colliders/" + n).Layer("drag");
                }
                return g;
            }

            public static void VisaOffice()
            {
                // The keypad is 1.2 up and 1.2 ahead of the office spot, at (20, 1.2, 1.2);
                // CloseUp gets the pad and a point 0.3 lower and 0.1 nearer the player.
                Vector3 pad = OfficeSpot + new Vector3(0, 1.2f, 1.2f);
                At(Office, pad);
                Build.Clip(Office, "visa_key_pad_print", 2f);
                CloseUp(Office + "visa_key_pad_CINECAM/visa_key_pad_", pad, pad + new Vector3(0, -0.3f, -0.1f));
                // The ribbon inside the keypad body starts hidden; it is the object handed to the
                // ribbon slot, which takes only the ink_ribbon item.
                Build.Make(Office + "visa_key_pad_body/ribbon").Off();
                Slot(Office + "visa_key_pad_body/visa_key_pad_ribbon_slot_1", pad + new Vector3(0.15f, 0.12f, 0), true, Office + "visa_key_pad_body/ribbon").Item = "ink_ribbon";
                Build.Add<TextMeshPro>(Office + "visa_key_pad_body/display");
                // Keys are listed in reading order, three per row: 1-3, 4-6, 7-9, then clear, 0
                // and enter.
                string[] keys = { "1", "2", "3", "4", "5", "6", "7", "8", "9", "clear", "0", "enter" };
                for (int i = 0; i < keys.Length; i++)
                {
                    // Column i % 3 - 1 and row i / 3 place the keys on a 0.07 grid; "0" is i = 10,
                    // so column 0 and row 3, at y 0.05 - 0.21 = -0.16 from the pad.
                    At(Office + "visa_key_pad_body/buttons/button_" + keys[i], pad + new Vector3(0.07f * (i % 3 - 1), 0.05f - 0.07f * (i / 3), 0));
                    Build.Box(Office + "visa_key_pad_body/buttons/button_" + keys[i], 0.05f);
                }
            }

            // The office drawer (CheckOnClick: its handle) holds the ink ribbon; the toilet's dials open it at once.
            public static void DialLocks()
            {
                // The drawer is at (21.2, 0.9, 1.2), to the right of and below the keypad, and its
                // open clip is tied to the ribbon it contains.
                Vector3 drawer = OfficeSpot + new Vector3(1.2f, 0.9f, 1.2f);
                At(Drawer, drawer);
                Build.Clip(Drawer, "doc_drawer_open", 1f).Toggles("content/ink_ribbon");
                // The drawer's ribbon pickup starts off and lies 0.1 nearer the player than the
                // drawer.
                Pickup(Drawer + "content/ink_ribbon", "ink_ribbon", drawer + new Vector3(0, 0, -0.1f)).Off();
                CloseUp(Drawer + "doc_drawer_CINECAM/doc_drawer_", drawer, drawer + new Vector3(0, 0.2f, -0.3f));
                // The drawer's dials respond with the drawer itself and are checked only through
                // the handle's box; the handle is moved 0.12 below the drawer after its box is
                // made.
                Dials(Drawer + "doc_drawer_dial/", drawer, DrawerCode, Drawer).CheckOnClick =
                    Build.Box(Drawer + "doc_drawer_handle", 0.06f);
                Build.Make(Drawer + "doc_drawer_handle").transform.position = drawer + new Vector3(0, -0.12f, 0);

                // The toilet lock sits at (-26, 1.2, 1.2); unlike the drawer it gets no
                // CheckOnClick, and the open toilet starts off until the lock responds.
                Vector3 dials = Toilet2Spot + new Vector3(0, 1.2f, 1.2f);
                At(ToiletLock, dials);
                CloseUp(ToiletLock + "toilet_dial_CINECAM/toilet_dial_", dials, dials + new Vector3(0, -0.2f, -0.1f));
                Build.Make(Toilet2).Off();
                Dials(ToiletLock + "lock_dial_1_high/", dials, ToiletCode, ToiletDial + "mobile_toilet_dial_closed", Toilet2);
            }

            public static void VisaBooth()
            {
                At(Booth, BoothSpot);
                Vector3 front = BoothSpot + new Vector3(0, 1, 1.2f);
                string panel = Window + "photo_window/photo_window_panel/";
                // The first LED row gives approval, visa, passport and camera four states each; in
                // the second row approval, visa and passport can only be off or red, while camera
                // and eye_lvl get all four.
                foreach (string led in new[] { "approval", "visa", "passport", "camera" })
                    Leds(panel + "leds/" + led + "_led", "led_off", "led_on", "led_green", "led_red");
                foreach (string led in new[] { "approval", "visa", "passport" }) Leds(panel + "leds_2/" + led + "_led", "led_off", "led_red");
                foreach (string led in new[] { "camera", "eye_lvl" }) Leds(panel + "leds_2/" + led + "_led", "led_off", "led_on", "led_green", "led_red");

                string drawer = Window + "give_papers_drawer_1";
                Build.Clip(drawer, "visa_check_give_papers_fail", 1f);
                Build.Clip(drawer, "visa_check_give_papers_done", 1f);
                Build.Clip(drawer, "visa_check_give_papers_reset", 0.5f);
                // papers and paperItems pair by index, so both passport and passport_done give the
                // passport item; the four pickups sit 0.25 apart, from x -0.4 to 0.35 relative to
                // the front point.
                string[] papers = { "visa", "ticket", "passport", "passport_done" }, paperItems = { "visa_done_1", "visa_ticket", "passport", "passport" };
                for (int i = 0; i < papers.Length; i++)
                    Pickup(drawer + "/drawer_content/" + papers[i], paperItems[i], front + new Vector3(0.25f * i - 0.4f, -0.4f, 0));

                // Card readers: slot 0 takes the application ticket, 1 the visa, 2 (the passport reader) the passport.
                string[] readers = { "ticket_visa_reader_1", "ticket_visa_reader_2", "passport_reader" }, cards = { "card", "visa", "passport" };
                // The readers sit at -0.5, 0 and 0.5 along x from the front point, and each clip
                // name takes its card word, such as check_booth_card_reader_passport_insert for i
                // = 2; the slot path repeats the reader name, as in
                // passport_reader/passport_reader_slot.
                for (int i = 0; i < 3; i++)
                {
                    At(Booth + readers[i], front + new Vector3(0.5f * i - 0.5f, 0, 0));
                    Build.Clip(Booth + readers[i], $"check_booth_card_reader_{cards[i]}_insert", 0.5f);
                    Build.Clip(Booth + readers[i], $"check_booth_card_reader_{cards[i]}_pullin", 0.5f);
                    Slot(Booth + readers[i] + "/" + readers[i] + "_slot", front + new Vector3(0.5f * i - 0.5f, 0, 0));
                }
                Build.Clip(Booth + "visa_check_booth_doors", "visa_booth_rota_door_2", 1f);
                // Door 3 opens the way out: its blocker goes.
                Build.Clip(Booth + "visa_check_booth_doors", "visa_booth_rota_door_3", 1f).Toggles("exit_blocker", false);
                Build.Box(Booth + "visa_check_booth_doors/exit_blocker", 1f);
                // The second right door collider and the landing cat collider are both added
                // disabled.
                Build.Add<MeshCollider>(Booth + "visa_check_booth_doors/rota_door_right/rota_door_right_collider_2").enabled = false;
                Build.Clip(Booth + "board_stewardess_waving_visa_booth/mouth_container", "mouth_talk", 0.3f);
                Build.Clip(Booth + "visa_check_flash/lighds", "flash", 0.5f);
                Build.Add<BoxCollider>(Booth + "turn_off_landing_cat_collider").enabled = false;
                // The survey button slot stands at (28.8, 1, 0.6), to the player's left of the
                // booth.
                Slot(Bay + "visa_check_booth_button/card_reader_button_slot/card_reader_survey_button/card_button_slot_inside", BoothSpot + new Vector3(-1.2f, 1, 0.6f));

                // The chair: its clip stops at each height h at h * 1.5 + 0.1 s (height 0 its start, 4 its end).
                string chair = Booth + "visa_check_chair";
                At(chair, BoothSpot + new Vector3(1.2f, 0, 1));
                // The clip is 6.1 s so that height 4 ends it: 4 * 1.5 + 0.1 = 6.1. Only heights 1
                // to 3 need a Pause event, at 1.6, 3.1 and 4.6 s, since the clip's start and end
                // already stop it.
                AnimationClip up = Build.Clip(chair, "visa_check_chair_up", 6.1f);
                for (int h = 1; h < 4; h++) up.AddEvent(new AnimationEvent { time = h * 1.5f + 0.1f, functionName = "Pause" });
                Build.Clip(chair, "visa_check_chair_nyiknyik_top", 0.3f);
                Build.Clip(chair, "visa_check_chair_nyiknyik_bot", 0.3f);
                // The pauser goes on the same chair object the clip was given to, because Pause
                // events are sent by name to that object's components.
                Build.Add<AnimationPauser>(chair);
                Vector3 rota = BoothSpot + new Vector3(1.2f, 0.6f, 1);
                Slot(Chair + "chair_rota_part/chair_rota_slot", rota);
                // Left and right drag zones on the drag layer, 0.6 to each side of the rotation
                // slot.
                foreach (var (n, x) in new[] { ("rota_left_collider", -0.6f), ("rota_right_collider", 0.6f) })
                {
                    At(Chair + "chair_rota_part/" + n, rota + new Vector3(x, 0, 0)).Layer("drag");
                    Build.Box(Chair + "chair_rota_part/" + n, 0.3f, true);
                }
                Build.Add<FMODUnity.StudioEventEmitter>(Chair + "chair_rota_FMOD");
                CloseUp(Chair + "visa_check_chair_CINECAM/visa_check_chair_", front, BoothSpot + new Vector3(0.8f, 1, 0.6f));
            }

            // The dry sponge lies by the sink; the tap wets it; the wet one scrubs the booth's lens.
            public static void Sponge()
            {
                // The dry sponge pickup lies at (35.4, 0.9, 1.2), left of the tap.
                Pickup("/sponge_pickup", "sponge", SinkSpot + new Vector3(-0.6f, 0.9f, 1.2f));
                Vector3 tap = SinkSpot + new Vector3(0, 1, 1.2f);
                // The tap's slot takes the sponge item and drives the sponge container, whose
                // wetting clip follows; the wet sponge inside it is a pickup with Obtainable
                // turned off.
                Slot(Tap + "tap_water_slot", tap, false, Tap + "sponge_container").Item = "sponge";
                Build.Clip(Tap + "sponge_container", "sponge_wetting", 1f);
                Pickup(Tap + "sponge_container/sponges_container/sponge_wet", "sponge_wet", tap + new Vector3(0, -0.3f, 0), true).GetComponent<Obtainable>().enabled = false;

                // The lens is placed at the booth, at (30.4, 1.5, 1.2), not at the sink.
                Vector3 glass = BoothSpot + new Vector3(0.4f, 1.5f, 1.2f);
                At(Lens, glass);
                Build.Make(Lens + "sponge/sponge_dry");
                Build.Make(Lens + "sponge/sponge_wet");
                // The collider is flattened to the glass: 0.3 by 0.3 and 0.01 deep.
                Build.Box(Lens + "sponge_collider", 0.3f).size = new Vector3(0.3f, 0.3f, 0.01f);
                Slot(Lens + "sponge_zoomslot", glass + new Vector3(0, 0.3f, -0.2f));
                CloseUp(Lens + "sponge_zoomslot/sponge_dirt_CINECAM/sponge_dirt_", glass, null, slot: "slot");
                // The sponge camera sees the glass from the booth's side, as wide as the glass, and only the strokes and the
                // baked strokes (previous_holder, a quad over the glass facing it).
                var texture = new RenderTexture(128, 128, 0);
                // The camera stands 0.1 behind the glass and is turned 180° about y, so it looks
                // back along -z; orthographic size 0.15 gives a view 0.3 tall, and with the square
                // 128 x 128 texture also 0.3 wide, the size of the glass.
                Camera cam = At(Lens + "spongerenderer_camera", glass + new Vector3(0, 0, 0.1f)).AddComponent<Camera>();
                cam.transform.rotation = Quaternion.Euler(0, 180, 0);
                (cam.targetTexture, cam.orthographic, cam.orthographicSize, cam.cullingMask) = (texture, true, 0.15f, 1 << Lines);
                GameObject line = Build.Make(Lens + "sponge_line", typeof(LineRenderer), typeof(LineHandler));
                line.layer = Lines;
                LineRenderer stroke = line.GetComponent<LineRenderer>();
                (stroke.useWorldSpace, stroke.endWidth) = (false, 0.1f);
                line.GetComponent<LineHandler>().lineRenderer = stroke;
                LineGeneratorSponge gen = Build.Add<LineGeneratorSponge>(Lens + "line_generator");
                // The generator gets the line object as its prefab, the holder quad, and the same
                // texture the camera renders into.
                gen.linePrefab = line;
                gen.redMarker = new Material();
                gen.PreviousHolder = Build.Add<MeshRenderer>(Lens + "previous_holder");
                gen.PreviousHolder.gameObject.layer = Lines;
                // The holder turns with the camera, and its bounds match the 0.3 view, so the quad
                // fills what the camera sees.
                gen.PreviousHolder.transform.rotation = cam.transform.rotation;
                gen.PreviousHolder.localBounds = new Bounds(Vector3.zero, new Vector3(0.3f, 0.3f, 0));
                gen.renderTexture = texture;
            }

            // Walking through the gate flips the side once per pass; the "outs" layout is what a load shows outside.
            public static void RotatingDoor()
            {
                // Both sides get a trigger zone at the same point, (0, 1, 21.5), with PingPong
                // off.
                foreach (string side in new[] { "ins", "outs" })
                {
                    string zone = Door + "landing_bay_rotating_door_" + side + "/exit_door_trigger_collider";
                    At(zone, DoorSpot + new Vector3(0, 1, 1.5f));
                    Build.Box(zone, 1f, true);
                    Build.Add<WalkIntoTrigger>(zone).PingPong = false;
                }
                // Only the ins layout is active at start.
                Build.Make(Door + "landing_bay_rotating_door_outs").Off();
            }

            // Each mobile toilet: a door and a latch, both world slots.
            public static void Toilets()
            {
                // Both toilets are built alike: the door is 1.4 ahead of the spot, the door slot
                // 0.4 to its left, and the latch slot 0.4 to its right and 0.2 higher.
                foreach (var (root, spot) in new[] { (Toilet1, Toilet1Spot), (Toilet2, Toilet2Spot) })
                {
                    string door = root + "mobile_toilet_door_with_hole";
                    At(door, spot + new Vector3(0, 1, 1.4f));
                    Build.Clip(door, "mobile_toilet_door_open", 1f);
                    // Each slot is handed the object it drives: the door slot gets the door, and
                    // the latch slot below gets the latch handle that carries the close clip.
                    Slot(door + "/mobile_toilet_slot", spot + new Vector3(-0.4f, 1, 1.4f), false, door);
                    Build.Clip(root + "mobile_toilet_door_with_hole/mobile_toilet_latch/latch_handle", "mobile_toilet_latch_close", 0.3f);
                    Slot(root + Latch, spot + new Vector3(0.4f, 1.2f, 1.4f), false, root + "mobile_toilet_door_with_hole/mobile_toilet_latch/latch_handle");
                }
                // The 50 coin lies under the second toilet, which DialLocks turned off, so it
                // stays inactive with that toilet until the toilet is shown.
                Pickup(Toilet2 + "wc_panel_3_CINECAM/pickup_coin_50", "coin_50", Toilet2Spot + new Vector3(0, 0.5f, 2));
            }
        }
    }
}
