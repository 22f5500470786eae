/*
 * Builds five more puzzles along z = 200, with their roots ten apart from x -200 to -160. Puzzles2
 * calls the jigsaw, arrow-latch, telephone, calendar and knight-move builders in turn. BoxAt makes
 * a box collider at a path, sizes and places it, and can set its layer; the builders use it for
 * keys, dials, drag planes and slots. DragColliders adds an up and a down drag box to a slot. The
 * jigsaw's two public tables drive both the scattered pieces and their connection points.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameHost
{
    public static partial class Stage
    {
        // D6-D10: jigsaw map, arrow-tower latch, street telephone, calendar, knight-move wrench panel.
        static void Puzzles2()
        {
            Jigsaw();
            ArrowLatch();
            Telephone();
            Calendar();
            KnightMove();
        }

        /// <summary>
        /// Size and local position are set on the box that Build.Box returns. A null layer leaves
        /// the object's layer as made.
        /// </summary>
        static BoxCollider BoxAt(string path, Vector3 local, Vector3 size, string layer = null)
        {
            BoxCollider box = Build.Box(path);
            box.size = size;
            box.transform.localPosition = local;
            if (layer != null) box.gameObject.Layer(layer);
            return box;
        }

        // Drag direction colliders beside a drag slot, centred on the grab point by DragManager.
        static void DragColliders(string parent)
        {
            // Both boxes are 0.1 high and 0.12 from the centre. They span 0.07 to 0.17 above and
            // below, leaving a 0.14 gap around the grab point.
            BoxAt(parent + "/drag_colliders/drag_up", new Vector3(0, 0.12f, 0), new Vector3(0.3f, 0.1f, 0.3f), "drag");
            BoxAt(parent + "/drag_colliders/drag_down", new Vector3(0, -0.12f, 0), new Vector3(0.3f, 0.1f, 0.3f), "drag");
        }

        const string JigsawRoot = "/PUZZLES/LANDING_BAY/bay_tower_paper_puzzle";
        /// <summary>
        /// The map's pieces on a 2x2 grid, 0.1 apart: where each lies scattered (x, z, quarter turn)
        /// and where it lies in the finished map.
        /// </summary>
        public static readonly Vector3[] JigsawScattered = { new(-0.25f, 0, 0.1f), new(0.2f, 1, 0.15f), new(-0.2f, 2, -0.1f), new(0.15f, 3, -0.05f) };
        /// <summary>
        /// Solved centres are ±0.05 on x and z, none turned. Pieces 0 and 1 form the +z row and 2
        /// and 3 the -z row, so neighbouring centres are 0.1 apart.
        /// </summary>
        public static readonly Vector3[] JigsawSolved = { new(-0.05f, 0, 0.05f), new(0.05f, 0, 0.05f), new(-0.05f, 0, -0.05f), new(0.05f, 0, -0.05f) };

        static void Jigsaw()
        {
            const string R = JigsawRoot, E = R + "/paper_puzzle_elements";
            Build.Make(R).At(-200, 1, 200);
            Build.Clip(R, "paper_puzzle_element_scatter_1", 1f);
            Build.Make(E + "/group");
            // These are each piece's edge neighbours in the grid: 0 joins 1 along x and 2 along z,
            // and 3 joins 1 and 2. Diagonal pairs get no connection point.
            int[][] neighbours = { new[] { 1, 2 }, new[] { 0, 3 }, new[] { 0, 3 }, new[] { 1, 2 } };
            for (int i = 0; i < 4; i++)
            {
                string p = E + "/paper_puzzle_part_" + i;
                // A scattered piece is a 0.1 square, 0.002 thick, at its table x and z.
                BoxAt(p, new Vector3(JigsawScattered[i].x, 0, JigsawScattered[i].z), new Vector3(0.1f, 0.002f, 0.1f));
                // The y entry counts quarter turns, so piece 2 starts at 180 degrees and piece 3
                // at 270.
                Build.Add<MeshRenderer>(p).transform.localEulerAngles = new Vector3(0, JigsawScattered[i].y * 90, 0);
                foreach (int n in neighbours[i])
                {
                    // The point lies halfway to the neighbour's solved centre, on the shared edge.
                    // For piece 0 toward 1, (0.1, 0, 0) × 0.5 gives (0.05, 0, 0).
                    Vector3 edge = (JigsawSolved[n] - JigsawSolved[i]) * 0.5f;
                    Build.Add<MeshRenderer>(p + "/connection_points/cp_" + n).enabled = false;
                    Build.Make(p + "/connection_points/cp_" + n).transform.localPosition = edge;
                }
            }
            // The finished map gets InspectHandler. Only part 0 is made under it, at its solved
            // place.
            Build.Make(R + "/paper_puzzle_elements_done", typeof(InspectHandler));
            Build.Make(R + "/paper_puzzle_elements_done/paper_puzzle_part_0").transform.localPosition = JigsawSolved[0];
            var scatter = Slot(R + "/paper_puzzle_element_scatter", null, false, R);
            BoxAt(R + "/paper_puzzle_element_scatter", new Vector3(0.3f, 0.01f, 0.18f), new Vector3(0.08f, 0.02f, 0.08f));
            scatter.PingPong = false;
            scatter.Repeatable = false;
            Build.Clip(R + "/tape_roll_container", "tape_roll", 0.5f);
            // This 1.2 by 0.8 trigger plane on the drag layer covers every scattered piece, since
            // they all lie within x -0.25 to 0.2 and z -0.1 to 0.15.
            BoxAt(R + "/paper_puzzle_drag_plane", Vector3.zero, new Vector3(1.2f, 0.0001f, 0.8f), "drag").isTrigger = true;
            CloseUp(R + "/bt_paper_puzzle_CINECAM/bt_paper_puzzle_", new Vector3(-200, 1, 200), new Vector3(-200, 2, 200), new Vector3(0, 0.7f, 0));
        }

        const string LatchRoot = "/PUZZLES/LANDING_BAY/bay_arrow_dial";

        static void ArrowLatch()
        {
            const string R = LatchRoot;
            Build.Make(R).At(-190, 1, 200);
            Build.Clip(R, "arrow_dial_open", 1f);
            for (int i = 0; i < 4; i++)
            {
                Build.Clip(R, "arrow_dial_fail_dial_" + i, 0.5f);
                // Dial i and its slot box share z -0.15 + 0.1 i, giving -0.15, -0.05, 0.05 and
                // 0.15.
                Build.Make(R + "/latch_dials/lock_dial_" + i).At(0, 0, -0.15f + i * 0.1f);
                BoxAt(R + "/latch_dial_slots/lock_dial_" + i, new Vector3(0, 0, -0.15f + i * 0.1f), new Vector3(0.02f, 0.06f, 0.06f));
            }
            DragColliders(R + "/latch_dial_slots");
            // The latch slot lies 0.15 below the dials and is 0.2 long in z.
            BoxAt(R + "/latch/latch_slot", new Vector3(0, -0.15f, 0), new Vector3(0.02f, 0.06f, 0.2f));
            Build.Make(R + "/dial_audio_source");
            CloseUp(R + "/bay_arrow_dial_CINECAM/bay_arrow_dial_", new Vector3(-190, 1, 200), new Vector3(-190.9f, 1, 200), new Vector3(-0.6f, 0, 0));
        }

        const string PhoneRoot = "/PUZZLES/LANDING_BAY/street_phone_booth_1";

        static void Telephone()
        {
            const string R = PhoneRoot;
            Build.Make(R).At(-180, 1, 200);
            for (int i = 0; i < 13; i++)
            {
                string b = R + "/street_phone_panel/button_" + i;
                // Thirteen keys sit in rows of three: key i is in row i / 3 at y 0.1 - 0.05 row,
                // and column i % 3 at z -0.05 + 0.05 column. Key 12 sits alone in a fifth row at y
                // -0.1, z -0.05.
                BoxAt(b, new Vector3(0, 0.1f - i / 3 * 0.05f, -0.05f + i % 3 * 0.05f), new Vector3(0.01f, 0.03f, 0.03f));
                Build.Clip(b, "street_phone_button_press", 1f);
            }
            // The recorded call runs past its subtitle (2.3 s after the seventh key, for 2.5 s).
            FMODUnity.RuntimeManager.SetEventLength("event:/SOUND FX/Animations/Unique Animation/Telephone/Telephone Button Tone", 6f);
            CloseUp(R + "/street_phone_CINECAM (1)/street_phone_", new Vector3(-180, 1, 200), new Vector3(-180.8f, 1, 200), new Vector3(-0.5f, 0, 0));
        }

        const string CalendarRoot = "/PUZZLES/LANDING_BAY/office_calendar";

        static void Calendar()
        {
            const string R = CalendarRoot;
            Build.Make(R).At(-170, 1, 200);
            // The calendar's drag base is only 0.01 thick in x, the axis along which the close-up
            // is offset.
            BoxAt(R + "/office_calendar/drag_system_base", Vector3.zero, new Vector3(0.01f, 0.3f, 0.3f));
            DragColliders(R + "/office_calendar");
            for (int i = 1; i <= 3; i++) Build.Clip(R + "/office_calendar/pages", "calendar_page_turn_" + i, 0.6f);
            CloseUp(R + "/calendar_CINECAM/calendar_", new Vector3(-170, 1, 200), new Vector3(-170.9f, 1, 200), new Vector3(-0.6f, 0, 0));
        }

        const string KnightRoot = "/PUZZLES/KISHVAR_GATE/town_station_electric_box_1";

        /// <summary>
        /// The 4x4 panel (bottom-left corner empty) faces -X: rows go down, columns toward -Z, 0.25 apart
        /// (centred at eye height and seen from 1 m, a slot's neighbours lie outside the 10-degree circle the interact key uses).
        /// </summary>
        static void KnightMove()
        {
            const string R = KnightRoot, W = R + "/wrench_transforms_layer_0/wrench_slot_";
            // Rows run from 0 to -0.75, centred 0.375 below the root, so the panel's middle is at
            // y 1.975 - 0.375 = 1.6.
            Build.Make(R).At(-160, 1.975f, 200);
            Build.Clip(R + "/station_energy_box_base/energy_box_door", "energy_wrench_box_close", 1f);
            for (int i = 0; i < 14; i++) Build.Make(R + "/station_energy_box_base/energy_box_door/wrenches_to_use/wrench_" + i);
            // Cell 12, which is row 3, column 0 in row-major order, is left out, making 15 slots.
            int[] cells = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 13, 14, 15 };
            for (int i = 0; i < 15; i++)
            {
                // Slot i takes cell cells[i]. For i = 12, cell 13 is row 3, column 1, placed at
                // (0, -0.75, -0.25).
                Build.Make(W + i, typeof(InteractTrigger)).At(0, -(cells[i] / 4) * 0.25f, -(cells[i] % 4) * 0.25f);
                Build.Clip(W + i + "/energy_wrench_prefab", "energy_wrench_place", 0.2f);
                Build.Make(W + i + "/energy_wrench_prefab/wrench");
                Build.Make(W + i + "/energy_wrench_prefab/wrench_hover");
                Build.Clip(W + i + "/energy_wrench_panel_on", "wrench_puzzle_on_awake", 0.3f);
            }
            // The 1.2 square drag plane sits at the panel's middle, -0.375 in both y and z. It
            // covers the 0.75 span between the outer slots.
            BoxAt(R + "/town_station_drag_collider", new Vector3(0, -0.375f, -0.375f), new Vector3(0.0001f, 1.2f, 1.2f), "drag");
            // The hint system lists two inputs, undo and reset, each with a text key of the same
            // name.
            Build.Add<BigPanelHintSystem>(R + "/town_station_drag_collider").InputHints = new List<InterfaceInputHint> {
                new InterfaceInputHint { Input = "undo", TextKey = "undo" }, new InterfaceInputHint { Input = "reset", TextKey = "reset" } };
        }
    }
}
