using System;
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using FMODUnity;
using TMPro;
using UnityEngine;
using UnityEngine.Splines;
using UnityEngine.UI;

namespace GameHost
{
    public static partial class Stage
    {
        static readonly Type[] HudImage = { typeof(RectTransform), typeof(Image) };
        static readonly Type[] HudButton = { typeof(RectTransform), typeof(Image), typeof(Button) };

        /// <summary>
        /// The HUD under /CANVAS (console, tutorial, hint bar, progress hints, subtitles, dialogue,
        /// tooltip, save icon, fps meter), the gamepad cursor canvas, teleport spots, dev objects,
        /// seagulls, footsteps and a few walk-in triggers (cutscene, tutorial hint, voice line).
        /// </summary>
        static void Hud()
        {
            // Console: window clip, input field, log text, dev teleport/scene buttons, a command button.
            const string con = "/CANVAS/console/";
            Build.Clip(con, "console_open", 0.3f);
            Build.Make(con + "console_input", typeof(RectTransform), typeof(TMP_InputField));
            Build.Make(con + "console_text", TmpUi);
            foreach (string b in new[] { "zones/landing", "zones/kishvar", "zones/zacks", "scenes/main", "scenes/night", "scenes/telescope", "scenes/temple" })
                Build.Make(con + "dev_shuff/teleport_panel/" + b, HudButton);
            Build.Make(con + "dev_shuff/add_all_items/Text", TmpUi);
            Build.Make(con + "dev_shuff/add_all_items", HudButton);
            Build.Add<CommandButton>(con + "dev_shuff/add_all_items").Command = "addallitems";
            Build.Add<MoveTextOnMouseClick>(con + "dev_shuff/add_all_items").text = Build.Make(con + "dev_shuff/add_all_items/Text").transform;

            // Tutorial pop-ups: the any-key hint and the movement hint; their clips show the texts.
            const string tut = "/CANVAS/tutorial/";
            Build.Clip(tut + "any_key_hint", "any_key_hint_awake", 0.3f).Toggles("keys_text");
            Build.Make(tut + "any_key_hint/keys_text", TmpUi).Off();
            HudHint(tut + "any_key_hint/key");
            Build.Clip(tut + "start_movement_hints", "start_movement_awake", 0.3f).Toggles("wasd_keys");
            Build.Make(tut + "start_movement_hints/mouse_look/keys_text", TmpUi);
            Build.Make(tut + "start_movement_hints/wasd_keys/keys_text", TmpUi);
            foreach (string k in new[] { "w", "a", "s", "d" }) HudHint(tut + "start_movement_hints/wasd_keys/" + k);
            Build.Make(tut + "start_movement_hints/wasd_keys").Off();

            // Interface hint bar: the leave hint, the photo hint and five right-hand hints.
            const string ih = "/CANVAS/interface_hints/";
            Build.Clip(ih, "interface_hints_awake", 0.3f).Toggles("left_hints").Toggles("right_hints");
            const string left = ih + "left_hints/interface_hint_element_container_left/";
            HudKeys(left + "interface_hint_element_back/interface_hint_images/interface_hint_images");
            Build.Make(left + "interface_hint_element_back/interface_hint_text", TmpUi);
            HudHint(left + "interface_hint_element_left");
            for (int i = 0; i < 5; i++)
                HudHint(ih + "right_hints/interface_hint_element_container_right/interface_hint_element_right" + (i == 0 ? "" : $" ({i})"));
            Build.Make(ih + "left_hints").Off();
            Build.Make(ih + "right_hints").Off();

            // Progress hint panel: open button, tip line and six hint slots.
            const string hw = "/CANVAS/hint_system/hints_window/";
            Build.Clip(hw, "hints_window_open", 0.3f);
            Build.Make(hw + "hints_button/hint_button", HudButton);
            Build.Make(hw + "hints/hint_tip/popup_text", TmpUi);
            for (int i = 0; i < 6; i++)
            {
                Build.Clip(hw + "hints/hint_" + i, "hint_reveal_1", 0.3f);
                Btn(hw + "hints/hint_" + i + "/hint_button");
                Build.Make(hw + "hints/hint_" + i + "/popup_text", TmpUi);
            }

            // Subtitles (normal and plane): the fade clip shows the text, plus the swap clip.
            foreach (string s in new[] { "/CANVAS/subtitles_gui", "/CANVAS/START_LOGO/plane_subtitles_gui" })
            {
                Build.Clip(s, "subtitles_awake", 0.3f).Toggles("text_content");
                Build.Clip(s, "subtitles_text_swap_1", 1f);
                Build.Make(s + "/text_content/subtitle_text", TmpUi);
                Build.Make(s + "/text_content").Off();
            }

            // Dialogue system: the question and six answer buttons.
            const string dq = "/CANVAS/dialogue_system/dialogue_system_question";
            Build.Clip(dq, "subtitles_text_swap_1", 0.66f);
            Build.Make(dq + "/text_content/subtitle_text", TmpUi);
            for (int i = 0; i < 6; i++)
            {
                string a = $"/CANVAS/dialogue_system/answers/dialogue_answer ({i})";
                foreach (string clip in new[] { "dialogue_answer_awake", "dialogue_answer_click", "dialogue_answer_selection" }) Build.Clip(a, clip, 0.3f);
                Build.Make(a + "/subtitle_text_frame", typeof(RectTransform), typeof(Image), typeof(ButtonEventProxy));
                Build.Make(a + "/subtitle_text", TmpUi);
            }

            // Tooltip label (hidden), save icon (first child hidden), fps meter.
            Build.Make("/CANVAS/tooltip", typeof(RectTransform), typeof(LayoutElement)).Off();
            Build.Many("/CANVAS/tooltip", TmpUi, "Title", "Text");
            Build.Add<TooltipResizer>("/CANVAS/tooltip").WrapLimit = 25;
            UISpriteAnimation spin = Build.Make("/CANVAS/save_notification/save_icon", HudImage).Off().AddComponent<UISpriteAnimation>();
            spin.Image = spin.GetComponent<Image>();
            spin.SpriteArray = new[] { new Sprite(), new Sprite(), new Sprite(), new Sprite() };
            (spin.Speed, spin.Loop, spin.DisableOnFinish) = (0.1f, false, true);
            Build.Make("/CANVAS/fps_meter", typeof(RectTransform), typeof(TextMeshProUGUI), typeof(FPSMeter));

            // Gamepad cursor over the 3D canvas; the canvas centre sits mid-screen at the code's 0.94 scale.
            const string c3 = "/3d_canvas_camera/3d_canvas/3d_canvas_middle";
            Build.Make(c3, typeof(RectTransform), typeof(GraphicRaycaster)).At(Screen.width / 2, Screen.height / 2, 0).transform.localScale = Vector3.one * 0.94f;
            Build.Make(c3 + "/controller_cursor", typeof(RectTransform));
            Build.Make(c3 + "/resume_button", HudButton.Concat(new[] { typeof(ButtonControl) }).ToArray()).At(200, 0, 0).GetComponent<RectTransform>().sizeDelta = new Vector2(160, 40);

            // Teleport spots (console "tp"), with the dev keys; blockers and dev hints the console toggles.
            Build.Make("/PLAYER_TRANSFORMS", typeof(Teleport));
            Build.Make("/PLAYER_TRANSFORMS/player_pos_landing").At(0, 0, 0);
            Build.Make("/PLAYER_TRANSFORMS/player_pos_kishvar").At(100, 0, 40);
            Build.Make("/PLAYER_TRANSFORMS/player_pos_zacks").At(-60, 0, 120);
            foreach (string w in new[] { "beach_wall", "tower_wall" }) Build.Make("/WORLD_COLLIDERS/" + w, typeof(BoxCollider), typeof(MeshRenderer)).At(0, 0, -50);
            foreach (string d in new[] { "hint_survey", "hint_tower" }) Build.Make("/DEV_HINTS/" + d, typeof(MeshRenderer)).GetComponent<MeshRenderer>().enabled = false;

            // Seagulls: a flock that scatters on contact (a reset zone puts it back), and a perched gull on splines.
            const string flock = "/SEAGULLS/seagull_flock";
            Build.Make(flock).At(20, 0, 20);
            SeagullFlyawayCollider flyaway = Build.Add<SeagullFlyawayCollider>(flock);
            flyaway.duration = 3;
            SetField(flyaway, "_seagullEvent", new EventReference { Path = "event:/SOUND FX/Seagull" });
            for (int i = 0; i < 2; i++)
            {
                Build.Box(flock + "/seagull_" + i, 1f, true).gameObject.At(i, 0, 0);
                Animator gull = Build.Add<Animator>(flock + "/seagull_" + i);
                gull.AddState("IDLE", 1f, true);
                gull.AddState("FLY", 1f, true);
                gull.AddTransition("IDLE", "FLY", "SCARE");
            }
            Build.Box(flock + "/reset_zone", 1f, true).gameObject.At(0, 0, -10);
            Build.Add<SeagullFlyawayCollider.PlayerContact>("/PLAYER");

            const string perch = "/SEAGULLS/seagull_perched";
            foreach (string clip in new[] { "seagull_test_idle", "seagull_takeoff_1", "seagull_flying_idle_2", "seagull_land_1" }) Build.Clip(perch, clip, 1f);
            Build.Make(perch, typeof(NemBugosSplineAnimate), typeof(DisableSplineAnimateIfNotVisible)).At(-20, 0, 20);
            Seagull perched = Build.Add<Seagull>(perch);
            perched.TakeOffSpline = HudSpline("/SEAGULLS/seagull_takeoff_spline", new Vector3(-20, 0, 20), new Vector3(-20, 1.5f, 21), new Vector3(-19, 3, 22), new Vector3(-18, 3, 22));
            perched.LandSpline = HudSpline("/SEAGULLS/seagull_land_spline", new Vector3(-22, 3, 18), new Vector3(-21, 1.5f, 19), new Vector3(-20, 0, 20));

            // Footsteps: the player's body animator walks while the player moves, jumps and lands, and calls
            // PlayFootstep; the ground below carries a surface tag.
            Animator body = Build.Add<Animator>("/PLAYER/player_body");
            body.AddState("idle", 1f, true);
            AnimationClip walk = body.AddState("walk", 1f, true);
            foreach (float t in new[] { 0.25f, 0.75f }) walk.AddEvent(new AnimationEvent { time = t, functionName = "PlayFootstep" });
            foreach (string state in new[] { "basic_jump_anim", "basic_land_anim" })
                body.AddState(state, 0.2f).AddEvent(new AnimationEvent { time = 0, functionName = "PlayFootstep" });
            body.AddTransition("", "basic_jump_anim", boolName: "IsGrounded", boolValue: false);
            body.AddTransition("basic_jump_anim", "basic_land_anim", boolName: "IsGrounded");
            body.AddTransition("basic_land_anim", "idle");
            body.AddTransition("idle", "walk", boolName: "walking");
            body.AddTransition("walk", "idle", boolName: "walking", boolValue: false);
            Build.Add<CMF.AnimationControl>("/PLAYER");
            // The event reference is in place before the manager's Awake, as a scene's serialized value is.
            GameObject bodyObject = Build.Make("/PLAYER/player_body").Off();
            FootstepManager steps = Build.Add<FootstepManager>("/PLAYER/player_body");
            steps.validTags = new[] { "Grass", "Wood", "Metal", "Sand" };
            SetField(steps, "_footsteps", new EventReference { Path = "event:/SOUND FX/Footsteps" });
            bodyObject.SetActive(true);
            foreach (var (ground, tag, x, z) in new[] { ("landing_pier", "Wood", 0, 0), ("kishvar_beach", "Sand", 100, 40) })
            {
                GameObject patch = Build.Box("/GROUND/" + ground, 1f).gameObject.At(x, -0.55f, z);
                (patch.transform.localScale, patch.tag) = (new Vector3(60, 1, 60), tag);
            }

            // Props by the zacks teleport spot: a lamp switched by clicks, a board lit while looked at, a
            // mailbox opened and closed by clicks with its sounds from animation events.
            const string props = "/PROPS/";
            Build.Box(props + "desk_lamp", 0.5f).gameObject.At(-61, 1.6f, 122);
            EnableOnClick lamp = Build.Add<EnableOnClick>(props + "desk_lamp");
            (lamp.ObjectToToggle, lamp.NegativeObject) = (Build.Make(props + "desk_lamp/light"), Build.Make(props + "desk_lamp/light_off").Off());
            Build.Box(props + "notice_board", 0.5f).gameObject.At(-60, 1.6f, 122);
            Build.Add<EnableOnMouseOver>(props + "notice_board").ObjectToToggle = Build.Make(props + "notice_board/highlight").Off();
            Build.Box(props + "mailbox", 0.5f).gameObject.At(-59, 1.6f, 122);
            AnimationClip open = Build.Clip(props + "mailbox", "mailbox_open", 0.5f);
            open.AddEvent(new AnimationEvent { time = 0.1f, functionName = "playSound", stringParameter = "forward", intParameter = 0 });
            open.AddEvent(new AnimationEvent { time = 0.4f, functionName = "playSound", stringParameter = "reverse", intParameter = 1 });
            PlayAnimationOnClick mailbox = Build.Add<PlayAnimationOnClick>(props + "mailbox");
            (mailbox.Animation, mailbox.PingPong, mailbox.Repeatable) = (mailbox.GetComponent<Animation>(), true, true);
            SetField(Build.Add<EasyFmodPlayer>(props + "mailbox"), "_oneShot", new[] {
                new EventReference { Path = "event:/SOUND FX/Props/Mailbox Open" }, new EventReference { Path = "event:/SOUND FX/Props/Mailbox Close" } });

            // Walk-in triggers: the movement hint on the first steps from the start (the player stands just
            // outside it), a cutscene, a tutorial hint and a voice line.
            HudResponds(HudZone("/TRIGGERS/start_movement_zone", 0, 2), "/TRIGGERS/start_movement_hint");
            Build.Add<TutorialResponse>("/TRIGGERS/start_movement_hint").Input = "start_movement";
            GameObject scene = HudZone("/TRIGGERS/pier_cutscene_zone", 14, -5);
            scene.GetComponent<WalkIntoTrigger>().Cutscene = true;
            // Its clip starts the subtitles timed to it.
            Build.Clip("/TRIGGERS/pier_cutscene", "pier_cutscene", 3f).AddEvent(new AnimationEvent { time = 0, functionName = "Play" });
            Build.Add<SubtitleTimings>("/TRIGGERS/pier_cutscene").Timings = new List<SubtitleTiming> {
                new SubtitleTiming { StartTime = 0.3f, EndTime = 1.5f, YamlKey = "landing_bay.What" }, new SubtitleTiming { StartTime = 1.5f, EndTime = 2.8f, YamlKey = "landing_bay.Really" } };
            HudResponds(scene, "/TRIGGERS/pier_cutscene");
            HudResponds(HudZone("/TRIGGERS/crouch_hint_zone", -2, -3), "/TRIGGERS/crouch_hint");
            Build.Add<TutorialResponse>("/TRIGGERS/crouch_hint").Input = "crouch";
            HudResponds(HudZone("/TRIGGERS/emily_uncle_zone", 5, -14), "/TRIGGERS/emily_uncle");
            EmilyVoicePlayer emily = Build.Add<EmilyVoicePlayer>("/TRIGGERS/emily_uncle");
            emily.Event = new EventReference { Path = "event:/DIALOG/Emily Voice" };
            emily.Param = new ParamRef { Name = "Emily Voiceline", Value = 0 };
            emily.Repeatable = false;
            RuntimeManager.SetLabels(emily.Event.Path, "Emily Voiceline", "My Uncle.. He went missing", "Huh", "nice", "Really");
            Build.Make("/TRIGGERS/emily_uncle").Off();
        }

        /// <summary>
        /// A key group of the hint bar: custom icons, mouse icons and three key caps with text.
        /// </summary>
        static void HudKeys(string path)
        {
            Build.Many(path, HudImage, "mouse_move", "click_mouse_move", "scroll", "right_click", "left_click", "middle_click");
            foreach (string cap in new[] { "key", "tab_ctrl_alt", "space" }) Build.Make(path + "/" + cap + "/key_text", TmpUi);
        }

        /// <summary>
        /// A hint element: two key groups joined by per_text, with a single and a double text.
        /// </summary>
        static void HudHint(string path)
        {
            HudKeys(path + "/interface_hint_images");
            HudKeys(path + "/interface_hint_images_alt");
            Build.Many(path, TmpUi, "per_text", "interface_hint_text", "interface_hint_text_double");
        }

        static SplineContainer HudSpline(string path, params Vector3[] knots)
        {
            var spline = new Spline();
            foreach (Vector3 k in knots) spline.Add(new BezierKnot { Position = k, Rotation = Quaternion.identity });
            SplineContainer container = Build.Add<SplineContainer>(path);
            container.Spline = spline;
            return container;
        }

        /// <summary>
        /// A walk-in trigger zone, each on its own way from the start (the crouch hint's by the pickups).
        /// </summary>
        static GameObject HudZone(string path, float x, float z)
        {
            Build.Box(path, 2f, true).gameObject.At(x, 0, z);
            return Build.Make(path, typeof(WalkIntoTrigger));
        }

        static void HudResponds(GameObject trigger, string response) =>
            trigger.GetComponent<WalkIntoTrigger>().Responses = new List<GameObject> { Build.Make(response) };
    }
}
