using System.Linq;
using Cinemachine;
using UnityEngine;

namespace GameHost
{
    public static partial class Stage
    {
        public const string FishingRoot = "/PUZZLES/LANDING_BAY/FISHING/";
        public static readonly Vector3 FishingSpot = new Vector3(0, 0, -40);

        // D15: the fishing side scene (a developer's one: without the console switch the photo camera asks the
        // main scene's survey), with the player, the shared UI, the HUD and the photo parts.
        static void Fishing()
        {
            Playable();

            const string spot = FishingRoot + "fishing_spot_1_CINECAM/", rod = spot + "pole_hand_cam_container/";
            Build.Make(spot).transform.position = FishingSpot + new Vector3(0, 1.2f, 1.2f);
            // The rod's states (the controller asset is art): cast, wait, bite, reel, fish; EXIT and START from anywhere.
            Animator a = Build.Add<Animator>(rod);
            foreach (var (state, length, loop) in new[] { ("Idle", 1f, true), ("P1 Start", 0.5f, false), ("P1 Loop", 1f, true), ("P1 Throw", 1f, false),
                ("P2 Loop", 1f, true), ("P2 Fail", 0.5f, false), ("P2 Start Catch Indication", 2f, false), ("P3 Reeling Mid", 3f, false),
                ("P3 Reel Fail", 0.5f, false), ("P3 Have a Fish", 0.5f, false), ("P3 Have a Fish loop", 1f, true) })
                a.AddState(state, length, loop);
            foreach (var (from, to, trigger) in new[] { ("", "Idle", "EXIT"), ("", "P1 Start", "START"), ("P1 Start", "P1 Loop", null),
                ("P1 Loop", "P1 Throw", "THROW"), ("P1 Throw", "P2 Loop", null), ("P2 Loop", "P2 Fail", "FAIL"),
                ("P2 Loop", "P2 Start Catch Indication", "CATCH"), ("P2 Start Catch Indication", "P3 Reeling Mid", "REEL"),
                ("P2 Start Catch Indication", "P2 Fail", null), ("P2 Fail", "P1 Loop", null), ("P3 Reeling Mid", "P3 Reel Fail", "FAIL"),
                ("P3 Reeling Mid", "P3 Have a Fish", null), ("P3 Reel Fail", "P1 Loop", null), ("P3 Have a Fish", "P3 Have a Fish loop", null) })
                a.AddTransition(from, to, trigger);

            // The view: its slot by the water, its camera on the rod holder that look input turns.
            string slot = spot + "fishing_spot_1_zoom_slot";
            Build.Make(slot).transform.position = FishingSpot + new Vector3(0, 1, 0.8f);
            InteractTrigger enter = Build.Add<InteractTrigger>(slot);
            enter.Responses = new[] { Build.Make(slot) }.ToList();
            CineCamera view = Build.Add<CineCamera>(slot);
            view.VirtualCamera = Build.Add<CinemachineVirtualCamera>(rod + "fishing_spot_1_vcamera_parent/fishing_spot_1_vcamera");
            view.VirtualCamera.Priority = 0;

            // The rod: nine points along its telescope and the line's end (index 9) on the spring or the bobber.
            string segment = rod + "fishing_pole_1";
            var points = new Transform[10];
            for (int i = 0; i < 7; i++)
            {
                segment += "/fishing_pole_telescope_" + i;
                points[i] = Build.Make(segment).transform;
                points[i].localPosition = new Vector3(0, 0.1f, 0.2f);
            }
            points[7] = Build.Make(segment + "/rod_spring_system").transform;
            points[8] = Build.Make(segment + "/rod_spring_system/fishing_pole_end_spring").transform;
            points[9] = Build.Make(segment + "/rod_spring_system/fishing_pole_end_spring/line_renderer_bait_point").transform;
            Build.Make(rod + "line_renderer_point_end").transform.localPosition = new Vector3(0, 1.2f, 1.6f);
            string line = rod + "fishing_pole_1/mechanism/fising_pole_line_renderer";
            Build.Add<LineRenderer>(line);
            Build.Add<TransformLineRenderer>(line).Points = points;

            // The bobber falls from the rod's end once thrown and rides the waves of the buoy's sea.
            string bobber = FishingRoot + "fishing_float_container";
            Build.Make(bobber).transform.position = FishingSpot + new Vector3(0, 0.5f, 1);
            Build.Add<Rigidbody>(bobber).isKinematic = true;
            foreach (string clip in new[] { "fishing_float_idle", "fishing_float_drop_in", "fishing_float_catch", "fishing_float_reeling", "fishing_float_reeling_fail" })
                Build.Clip(bobber, clip, 1f);
            Build.Make(bobber + "/fishing_float/line_renderer_bait_point");
            Build.Add<LuxWater_SetToGeristnerHeight>("/sea_bouy_1");
        }
    }
}
