using System;
using System.Collections.Generic;
using Cinemachine;
using Cinemachine.PostFX;
using CMF;
using FMODUnity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

namespace GameHost
{
    public static partial class Stage
    {
        // The project's layer names (project settings): the ones the code asks for by name, and the small
        // details' layer that the detail distance setting culls.
        static readonly string[] layers = { "PLAYER", "drag", "static", "slot", "details" };

        /// <summary>
        /// Items the inventory knows (one prebuilt object per item in each 3D inventory slot); the
        /// puzzle parts add the ones only they use.
        /// </summary>
        static readonly string[] Items = { "coin_20", "coin_50", "coin_100", "petrol_can", "petrol_can_full", "petrol_tube",
            "sponge", "sponge_wet", "sinister_snack_0", "old_key", "visa_ticket", "visa_done_1", "passport" };

        const string MainCams = "/PLAYER/CameraRoot/CameraControls/camera_bob_container/";
        const string MainInv = MainCams + "3D_CANVAS/inventory/";
        const string MainBox = "/INTERACTABLES/SANDBOX/";

        static void MainScene()
        {
            Playable();
            Puzzles1();
            Puzzles2();
            Puzzles3();
            World();
        }

        /// <summary>
        /// The player with its body, look controls and virtual cameras, the main camera, the focus
        /// target, the 3D inventory and the player's screen parts. The fishing scene has the same.
        /// </summary>
        static void Player()
        {
            for (int i = 0; i < layers.Length; i++) LayerMask.SetLayerName(8 + i, layers[i]);

            GameObject player = Build.Make("/PLAYER", typeof(CapsuleCollider), typeof(Rigidbody), typeof(Mover),
                typeof(AdvancedWalkerController), typeof(CMF.CharacterSystemInput), typeof(FreeFlight));
            player.tag = "Player";
            player.Layer("PLAYER");
            player.GetComponent<Rigidbody>().useGravity = false;
            // The body comes first among the player's children: AnimationControl takes the first Animator.
            Build.Make("/PLAYER/player_body");
            Build.Clip("/PLAYER", "player_crouch", 0.3f);

            GameObject controls = Build.Make("/PLAYER/CameraRoot/CameraControls", typeof(CameraController), typeof(CMF.CameraSystemInput));
            Build.Make("/PLAYER/CameraRoot").At(0, 1.6f, 0);
            CameraController look = controls.GetComponent<CameraController>();
            look.cameraSpeed = 10f;
            look.upperVerticalLimit = 88f;
            look.lowerVerticalLimit = 77f;
            player.GetComponent<AdvancedWalkerController>().cameraTransform = controls.transform;

            Build.Make(MainCams, typeof(Animator));
            foreach (string vc in new[] { "MainCamera_VC", "escmenu_camera_VC", "inventory_camera_VC", "inspect_camera_VC", "PhotoCamera_VC", "NotebookCamera_VC" })
                Build.Add<CinemachineVirtualCamera>(MainCams + vc).Priority = vc == "MainCamera_VC" ? 5 : 0;
            Build.Add<CinemachinePostProcessing>(MainCams + "escmenu_camera_VC").m_Profile.AddSettings(typeof(DepthOfField));

            // Near enough to see an inspected object, 0.28 m from the eyes.
            GameObject main = Build.Make("/Main Camera", typeof(Camera), typeof(CinemachineBrain), typeof(PostProcessLayer), typeof(PhysicsRaycaster));
            main.tag = "MainCamera";
            main.GetComponent<Camera>().nearClipPlane = 0.05f;
            Build.Make("/FOCUSTARGET");

            // 3D inventory: 15 slots in front of the camera, past the 0.3 m that closing it checks
            // for room, each holding one object per item.
            Build.Make(MainCams + "3D_CANVAS", typeof(RectTransform));
            Build.Clip(MainInv, "inventory_open", 0.3f);
            for (int i = 0; i < 15; i++)
            {
                string slot = MainInv + "inventory_slots/inventory_slot_" + i;
                Build.Make(slot).At(i % 5 * 0.12f - 0.24f, 0.1f - i / 5 * 0.12f, 0.8f);
                Build.Clip(slot, "inventory_slot_open", 0.3f);
                Build.Clip(slot, "inventory_slot_select", 0.2f);
                Build.Box(slot + "/inventory_slot_collider", 0.1f);
                Build.Add<ButtonEventProxy>(slot + "/inventory_slot_collider");
            }
            foreach (string item in Items) InventoryItem(item);
            Build.Box(MainInv + "inventory_exit_colliders/EXIT_back", 0.05f);
            Build.Add<ButtonEventProxy>(MainInv + "inventory_exit_colliders/EXIT_back").gameObject.At(0, -0.3f, 0.5f);

            // The player's screen parts: held item, pickup note, inventory texts, menu bar, pointers.
            Build.Make("/CANVAS", typeof(RectTransform), typeof(Canvas));
            Build.Add<Text>("/CANVAS/selected_item/item_name");
            Build.Clip("/CANVAS/pickup_notification", "pickup_notification", 1f);
            Build.Add<Button>("/CANVAS/select_item_gui/pickup_button");
            Build.Add<Text>("/CANVAS/inventory_item_name");
            Build.Clip("/CANVAS/ingame_menu_buttons", "ingame_menu_open", 0.3f);
            Build.Add<Button>("/CANVAS/ingame_menu_buttons/close_button");
            Build.Many("/CANVAS/ingame_menu_buttons/buttons", new[] { typeof(Button) }, "button_0", "button_1", "button_2", "button_3");
            Build.Make("/CANVAS/ui_line_renderer", typeof(RectTransform));
            Build.Make("/CANVAS/CROSSHAIRS/default/camera_height_crosshair");
            foreach (string side in new[] { "left", "right" })
            {
                Build.Add<ButtonEventProxy>("/CANVAS/panel_navigation/" + side + "_nav_button");
                Build.Clip("/CANVAS/panel_navigation/" + side + "_nav_button", "nav_button_mouseover", 0.2f);
                Build.Clip("/CANVAS/panel_navigation/" + side + "_nav_button", "nav_button_click", 0.2f);
            }
            foreach (string side in new[] { "left", "bot", "right", "top" })
                Build.Clip("/CANVAS/mouse_only_borders/" + side, "mouse_border_glow", 0.3f);

            // The world indicator template: a clip for each change of every interaction type.
            const string indicator = "/CANVAS/interact_indicators/slot_indicator_hand";
            Build.Clip(indicator, "slot_indicator_dot_awake", 0.2f);
            Build.Clip(indicator, "slot_indicator_cinedot_awake", 0.2f);
            foreach (string type in Enum.GetNames(typeof(InteractIndicator.InteractType)))
                foreach (string clip in new[] { "{0}_awake", "dot_to_{0}", "cinedot_to_{0}", "{0}_click", "{0}_hold" })
                    Build.Clip(indicator, "slot_indicator_" + string.Format(clip, type.ToLower()), 0.2f);
        }

        /// <summary>
        /// An item's object in each of the 3D inventory's slots, after those made before it (the
        /// inventory reads the item names from slot 0's children in order).
        /// </summary>
        static void InventoryItem(string item)
        {
            for (int i = 0; i < 15; i++)
            {
                string p = MainInv + "inventory_slots/inventory_slot_" + i + "/inventory_slot_item/" + item;
                Build.Make(p, typeof(InspectHandler));
                Build.Box(p + "/" + item + "_model", 0.05f);
                Build.Add<MeshRenderer>(p + "/" + item + "_model").localBounds = new Bounds(Vector3.zero, Vector3.one * 0.05f);
            }
        }

        /// <summary>
        /// Around the player's start, 2 m from the eyes, the things B2-B9 are played on: triggers
        /// with each kind of response (two on the bell), an item lock, a drag lever, obtainables and an inspectable;
        /// a close-up desk with two neighbour views far off; the walk-in zones.
        /// </summary>
        static void World()
        {
            Vector3 Spot(int k) => new Vector3(2f * Mathf.Sin(k * 24 * Mathf.Deg2Rad), 1.4f, 2f * Mathf.Cos(k * 24 * Mathf.Deg2Rad));

            Slot(MainBox + "toggle_slot", Spot(0), false, MainBox + "lamp");
            Build.Clip(MainBox + "door", "door_open", 0.5f);
            Slot(MainBox + "door_slot", Spot(1), false, MainBox + "door");
            Build.Add<AudioSource>(MainBox + "radio");
            Slot(MainBox + "radio_slot", Spot(2), false, MainBox + "radio");
            Build.Add<StudioEventEmitter>(MainBox + "bell").EventReference = RuntimeManager.PathToEventReference("event:/SANDBOX/bell");
            Slot(MainBox + "bell_slot", Spot(3), false, MainBox + "bell");
            Slot(MainBox + "bell_rope_slot", Spot(13), false, MainBox + "bell");
            Build.Clip(MainBox + "lock", "lock_open", 0.5f);
            InteractTrigger lockSlot = Slot(MainBox + "lock_slot", Spot(5), false, MainBox + "lock");
            lockSlot.Item = "old_key";
            lockSlot.NoItemClip = Build.Clip(MainBox + "lock", "lock_rattle", 0.3f);
            lockSlot.NoItemAnimation = Build.Add<Animation>(MainBox + "lock");
            Build.Clip(MainBox + "lever", "lever_pull", 0.5f);
            InteractTrigger lever = Slot(MainBox + "lever_slot", Spot(6), false, MainBox + "lever");
            lever.DragTargetCollider = Build.Box(MainBox + "lever_drag", 0.2f);
            lever.DragTargetCollider.gameObject.At(lever.transform.position.x, 2.2f, lever.transform.position.z).Layer("drag");
            Slot(MainBox + "proxy_slot", Spot(7));

            string[] obtainables = { "beach_tower_key", "petrol_can", "petrol_tube_1" };
            string[] names = { "old_key", "petrol_can", "petrol_tube" };
            for (int i = 0; i < 3; i++) Pickup("/OBTAINABLES/" + obtainables[i], names[i], Spot(8 + i));
            At(MainBox + "postcard", Spot(12)).transform.localScale = new Vector3(0.2f, 0.15f, 0.01f);
            Build.Make(MainBox + "postcard", typeof(MeshRenderer), typeof(BoxCollider), typeof(InspectHandler));

            // The close-up desk, 40 m ahead: its view is entered from a slot by the player.
            const string desk = MainBox + "desk/";
            Build.Make(desk).At(0, 0, 40);
            var views = new List<CineCamera>();
            foreach (string view in new[] { "shelf", "desk", "board" })
                views.Add(CloseUp(desk + view + "_CINECAM/" + view + "_", new Vector3(views.Count * 3 - 3, 1.5f, 40), null, new Vector3(0, 0, -1.5f)));
            views[0].RightCamera = views[2].LeftCamera = views[1];
            views[2].DontGiveCursor = true;
            views[1].LeftCamera = views[0];
            views[1].RightCamera = views[2];
            Slot(desk + "desk_CINECAM/desk_zoom_slot", null, false, desk + "desk_CINECAM/desk_zoom_slot").InteractIndicatorPosition = At(MainBox + "desk_sign", Spot(4));
            Build.Clip(desk + "drawer", "drawer_open", 0.5f);
            Build.Box(desk + "drawer_slot", 0.2f).gameObject.At(0.3f, 1.2f, 0);
            Build.Add<InteractTrigger>(desk + "drawer_slot").Responses = new List<GameObject> { Build.Make(desk + "drawer") };
            Build.Box(desk + "dial/dial_slot", 0.1f).gameObject.At(-0.3f, 1.2f, 0);
            Build.Box(desk + "dial/drag_colliders/up_collider", 0.2f).gameObject.At(0, 0.3f, 0).Layer("drag");
            Build.Box(desk + "dial/drag_colliders/down_collider", 0.2f).gameObject.At(0, -0.3f, 0).Layer("drag");

            // Triggers only the progress hints read, far off.
            foreach (string door in new[] { "medical_tower_1/booth_door/key_container", "office_room_stuff/booth_door_office/key_container_office" })
                Build.Add<InteractTrigger>("/PUZZLES/LANDING_BAY/" + door + "/door_key_slot_collider").gameObject.At(0, 1, -60);
            Build.Add<InteractTrigger>("/PUZZLES/LANDING_BAY/seagull_boss_puzzle/seagull_boss_jeno/seagull_boss_jeno_collider").gameObject.At(5, 1, -60);

            // Walk-in zones a few metres from the start, each its own way, and the trampoline net.
            const string zones = "/INTERACTABLES/ZONES/";
            Build.Box(zones + "walk_zone", 2f, true).gameObject.At(0, 0, -8);
            Build.Add<WalkIntoTrigger>(zones + "walk_zone").Responses = new List<GameObject> { Build.Make(zones + "walk_light") };
            Build.Clip(zones + "gate", "gate_open", 0.5f);
            Build.Box(zones + "area_zone", 2f, true).gameObject.At(8, 0, 0);
            Build.Add<AreaBasedAnimation>(zones + "area_zone").Animation = Build.Add<Animation>(zones + "gate");
            Build.Box(zones + "sign_zone", 2f, true).gameObject.At(-8, 0, 0);
            EnableOnTriggerEnter sign = Build.Add<EnableOnTriggerEnter>(zones + "sign_zone");
            sign.Tag = "Player";
            sign.ObjectWhenInside = Build.Make(zones + "inside_sign");
            sign.ObjectWhenOutside = Build.Make(zones + "outside_sign");
            Build.Box(zones + "travel_zone", 2f, true).gameObject.At(-8, 0, -8);
            FastTravel travel = Build.Add<FastTravel>(zones + "travel_zone");
            travel.FadeTime = 1f;
            travel.Target = Build.Make(zones + "travel_target").At(10, 0, 10).transform;
            travel.Target.eulerAngles = new Vector3(0, 90, 0);
            Build.Box("/ZONE_OBJECTS/LANDING_PLATFORM/player_bounce_zone", 4f, true).gameObject.At(46, 1, -285);
            Build.Clip("/ZONE_OBJECTS/LANDING_PLATFORM/landing_platform/landing_platform/landing_platform_new/landing_platform_net_1", "net_bounce", 0.5f);
            Build.Box("/temporary_crouch_zone", 2f, true).gameObject.At(-6, 0, 6);
            Build.Add<TriggerEnterExitProxy>("/temporary_crouch_zone");
        }
    }
}
