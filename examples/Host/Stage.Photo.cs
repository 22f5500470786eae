using System;
using System.Collections.Generic;
using Cinemachine;
using FMODUnity;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

namespace GameHost
{
    public static partial class Stage
    {
        const string PhotoCams = "/PLAYER/CameraRoot/CameraControls/camera_bob_container";
        const string Hand = "emily_hand_left_container/emily_left_hand_pivot/emily_hand_left_joints/left_elbow/left_wrist/polaroid_transform_container/polaroid_transform";
        // The layer only the line cameras see: the strokes and the baked strokes under them.
        const int Lines = 31;

        // The photo camera, the notebook, photo drawing and the photo in hand, readables and photo sights.
        static void Photo()
        {
            var ui = typeof(RectTransform);
            // Camera canvas, challenge card, page bar, photo interaction canvas (made first: CameraProMode finds water_level active).
            Build.Make("/CANVAS/CAMERACANVAS/polaroid_frame", ui, typeof(Animator)).GetComponent<Animator>().AddState("idle", 1);
            Build.Make("/CANVAS/CAMERACANVAS/polaroid_frame/flash_icon_glow", ui);
            Build.Make("/CANVAS/CAMERACANVAS/polaroid_frame/photomode_status/mode_text", ui, typeof(TextMeshProUGUI));
            Slider level = Build.Make("/CANVAS/CAMERACANVAS/polaroid_frame/water_level", ui, typeof(Slider)).GetComponent<Slider>();
            level.minValue = -45; level.maxValue = 45;
            Build.Make("/CANVAS/CAMERACANVAS/take_pic_frame", ui);
            const string card = "/CANVAS/photo_challenge_check";
            Build.Clip(card, "photo_challenge_awake", 1);
            Build.Clip(card, "photo_challenge_zone_done", 1.2f);
            Build.Many(card, new[] { ui, typeof(TextMeshProUGUI) }, "photo_challenge_name_text", "photo_challenge_text", "check_container/number_text");
            Build.Make("/CANVAS/book_pages_system/page_number", ui, typeof(Text));
            Build.Many("/CANVAS/book_pages_system", new[] { ui, typeof(Button) }, "next_button", "previous_button");
            const string pi = "/CANVAS/PHOTOINTERACTION", sk = pi + "/sketch_panel", cp = sk + "/color_picker";
            Build.Make(pi + "/label_input_field", ui, typeof(TMP_InputField));
            Build.Many(pi, new[] { ui, typeof(Button) }, "delete_button", "next_button", "previous_button", "hand_button", "sketch_panel/color_picker/clear_button", "sketch_panel/color_picker/write_tool");
            Build.Make(pi + "/hand_button/hand_button_pulsate", ui);
            Build.Clip(sk, "sketch_panel_open", 0.3f);
            Build.Make(sk + "/toggle", ui, typeof(Toggle));
            Build.Make(sk + "/sketch_button_2/background_pulsate", ui);
            Slider size = Build.Make(cp + "/size_slider", ui, typeof(Slider)).GetComponent<Slider>();
            size.minValue = 1; size.maxValue = 5;
            var colours = new (string name, Color c)[] { ("eraser_tool", new Color(0, 1, 0)), ("color_picker_colors/red_color", new Color(1, 0, 0)),
                ("color_picker_colors/blue_color", new Color(0, 0, 1)), ("color_picker_colors/black_color", Color.black), ("color_picker_colors/gold_color_locked", Color.yellow) };
            foreach (var (name, c) in colours)
            {
                Build.Make(cp + "/" + name, ui, typeof(Button), typeof(Image)).GetComponent<Image>().color = c;
                Build.Make(cp + "/" + name + "/color_selection_frame", ui).Off();
            }

            // The capture camera under the player's camera (Player() makes it and the notebook's, at priority 0).
            Animator flash = Build.Make(PhotoCams + "/PhotoCamera_VC", typeof(CinemachineVirtualCamera), typeof(Animator), typeof(triggerPasser), typeof(Cinemachine.PostFX.CinemachinePostProcessing)).GetComponent<Animator>();
            Build.Add<Cinemachine.PostFX.CinemachinePostProcessing>(PhotoCams + "/PhotoCamera_VC").m_Profile.AddSettings(typeof(DepthOfField));
            flash.AddState("idle", 1);
            flash.AddState("camera_flash", 0.2f);
            flash.AddTransition("camera_flash", "idle");

            // The notebook: spawnPosition is NOTEBOOK, with the book's Animator on it.
            const string nb = PhotoCams + "/NotebookCamera_VC/NOTEBOOK", nm = nb + "/notebook_mesh", zp = nm + "/notebook_front/book_inside_left/zeropage_container";
            GameObject book = Build.Make(nb, typeof(Animator));
            book.transform.localScale = Vector3.one * 0.19567f;
            book.GetComponent<Animator>().AddState("closed", 1);
            Animator turn = Build.Make(nm + "/page_turn", typeof(Animator), typeof(triggerPasser)).GetComponent<Animator>();
            turn.AddState("idle", 1);
            foreach (var (state, len) in new[] { ("notebook_next", 0.6666f), ("notebook_back", 1f) })
            {
                AnimationClip clip = turn.AddState(state, len);
                foreach (string call in new[] { "DeParenter", "DeactivatePhotosOnPage" })
                    clip.AddEvent(new AnimationEvent { functionName = "eventPasser", stringParameter = call, time = len });
                turn.AddTransition(state, "idle");
            }
            for (int i = 0; i < 8; i++) Build.Make($"{nm}/page_turn/picture_holder{i}/slot").At(0, 0, 0.1f * i - 0.35f);
            Build.Box(nm + "/clickblocker", 2).enabled = false;
            Build.Box(nm + "/next_button").transform.localPosition = new Vector3(0, 0, 0.8f);
            Build.Box(nm + "/previous_button").transform.localPosition = new Vector3(0, 0, -0.8f);
            foreach (string d in new[] { "drag_left", "drag_right" })
            {
                Build.Box(nm + "/drag_colliders/" + d, 0.5f, true).gameObject.At(0, 0, d == "drag_right" ? 1 : -1).Layer("drag");
            }
            Build.Make(zp + "/notebook_inside_leaflet/left_side/texts");
            Build.Make(zp + "/notebook_inside_leaflet", typeof(Animator), typeof(ButtonEventProxy)).GetComponent<Animator>().AddState("closed", 1);
            // An addon on the first page, inspected like a photo.
            Build.Box(zp + "/addon_container/ferry_ticket", 0.2f);
            Build.Make(zp + "/addon_container/ferry_ticket", typeof(ButtonEventProxy), typeof(InspectHandler));
            Build.Many(nm + "/notebook_back_body/marker_sideholder", new[] { typeof(Animator) }, "marker_0", "marker_1", "marker_2");
            // The book's face is its x-z plane (x down the screen): the exits are strips along its top and bottom edges, outside the pages.
            foreach (string e in new[] { "exit_top", "exit_bottom" })
            {
                Build.Box(nb + "/exit_colliders/" + e).size = new Vector3(0.4f, 0.2f, 2);
                Build.Add<ButtonEventProxy>(nb + "/exit_colliders/" + e).gameObject.At(e == "exit_top" ? -1.2f : 1.2f, 0, 0);
            }

            // Prefabs: the photo, the leaflet row, a drawn line and a text label (kept under an inactive holder).
            const string pf = "/ABEL_PHOTOGRAPHY/prefabs", ph = pf + "/polaroid_base";
            var drawing = new RenderTexture(1024, 1024, 0);
            Build.Make(pf);
            // Thin across its drawing face (-x, where the line camera looks from), which it shows to the player inspected.
            Build.Box(ph, 0.4f).size = new Vector3(0.01f, 0.4f, 0.4f);
            Build.Make(ph, typeof(ButtonEventProxy), typeof(InspectHandler)).GetComponent<InspectHandler>().endRotation = new Vector3(0, -90, 0);
            Renderer Mesh(string path, int materials = 1, bool on = true)
            {
                var r = Build.Add<MeshRenderer>(path);
                r.sharedMaterials = new Material[materials];
                r.enabled = on;
                return r;
            }
            Mesh(ph + "/polaroid_model", 2);
            // The strokes and the holders lie in the photo's y-z plane, facing the line camera; a holder is a quad the size of
            // that camera's view (0.186 world units each way at the notebook's scale, the photo's), on its axis.
            var lines = Build.Add<LineGenerator>(ph + "/line_generator");
            lines.enabled = false;
            lines.FinalHolder = (MeshRenderer)Mesh(ph + "/polaroid_lineholder_final");
            lines.PreviousHolder = (MeshRenderer)Mesh(ph + "/polaroid_lineholder_previous", 1, false);
            lines.RealtimeHolder = (MeshRenderer)Mesh(ph + "/polaroid_lineholder_realtime", 1, false);
            foreach (Component c in new Component[] { lines, lines.FinalHolder, lines.PreviousHolder, lines.RealtimeHolder })
            {
                c.gameObject.At(0, 0.002f, 0).transform.localRotation = Quaternion.Euler(0, 90, 0);
                if (c is Renderer holder) holder.localBounds = new Bounds(Vector3.zero, new Vector3(2, 2, 0) * 0.186f / 0.19567f);
            }
            lines.PreviousHolder.gameObject.layer = Lines;
            lines.renderTexture = drawing;
            lines.linePrefab = Build.Make(pf + "/line", typeof(LineRenderer), typeof(LineHandler));
            lines.linePrefab.layer = Lines;
            lines.linePrefab.GetComponent<LineRenderer>().useWorldSpace = false;
            lines.linePrefab.GetComponent<LineHandler>().lineRenderer = lines.linePrefab.GetComponent<LineRenderer>();
            Build.Add<TextGenerator>(ph + "/line_generator").textPrefab = Build.Make(pf + "/text_label", typeof(TextMeshPro));
            Build.Make(pf + "/text_label/Quad");
            Mesh(ph + "/realtime_tip", 1, false);
            // The category marks sit along the photo's lower edge, just in front of its face.
            foreach (string c in Enum.GetNames(typeof(PhotoSystem.Category)))
            {
                Mesh(ph + "/category/" + c, 1, false).gameObject.At(-0.03f, -0.15f, 0.1f * (int)Enum.Parse(typeof(PhotoSystem.Category), c) - 0.15f);
                Build.Box(ph + "/category/" + c, 0.05f).enabled = false;
                Build.Add<TooltipManager>(ph + "/category/" + c);
            }
            Build.Make(pf + "/Findable/text", typeof(TextMeshPro));
            Mesh(pf + "/Findable/checkwin", 1, false);

            // The photo system and its cameras.
            Camera lineCamera = Build.Add<Camera>("/ABEL_PHOTOGRAPHY/LineRenderer_Camera");
            (lineCamera.targetTexture, lineCamera.orthographic, lineCamera.cullingMask) = (drawing, true, 1 << Lines);
            Build.Make("/ABEL_PHOTOGRAPHY/outside_photo_camera", typeof(Camera), typeof(PostProcessVolume));
            foreach (var effect in new[] { typeof(LensDistortion), typeof(ChromaticAberration), typeof(Bloom) })
                Build.Add<PostProcessVolume>("/ABEL_PHOTOGRAPHY/outside_photo_camera").profile.AddSettings(effect);
            var ps = Build.Make("/ABEL_PHOTOGRAPHY", typeof(CameraProMode), typeof(PhotoSystem), typeof(PhotoInteractionCanvasHandler)).GetComponent<PhotoSystem>();
            ps.photoPublic = Build.Make(ph);
            ps.Findable = Build.Make(pf + "/Findable");
            ps.spawnPosition = book.transform;
            ps.photoInteractionCanvas = Build.Make(pi);
            ps.timeouttimer = 1f;
            SetField(ps, "_cameraSounds", new EventReference { Path = "event:/SOUND FX/Animations/Unique Animation/Camera/CameraSounds" });
            ps._notebookSounds = new EventReference { Path = "event:/SOUND FX/Animations/Unique Animation/Notebook/NotebookSounds" };
            // Photo sights, one a quarter turn from the next around the start (Puzzle ones last: they get no leaflet row).
            var sights = new (string str, PhotoSystem.Category cat, float x, float z)[] { ("seagull", PhotoSystem.Category.Animal, -20, 0),
                ("arrow_tower", PhotoSystem.Category.Landmark, 20, 0), ("boat", PhotoSystem.Category.Landmark, 0, -20), ("welcome_machine", PhotoSystem.Category.Puzzle, 0, 20) };
            foreach (var (str, cat, x, z) in sights)
            {
                ps.mappings.Add(new PhotoSystem.StringCategoryMapping { str = str, category = cat });
                Build.Make("/PHOTO_SIGHTS/" + str, typeof(ContentObject)).At(x, 1.6f, z).GetComponent<ContentObject>().Mapping = str;
            }
            Build.Make(pf).Off();

            // The photo in hand, and its twin under the main camera shown while another camera is live.
            foreach (string hands in new[] { PhotoCams + "/photo_hands_container/emily_photo_hands", "/Main Camera/photo_hands_vc_container/emily_photo_hands" })
            {
                Build.Make(hands, typeof(Animator)).GetComponent<Animator>().AddState("idle", 1);
                Mesh(hands + "/" + Hand + "/polaroid_model", 2);
                Mesh(hands + "/" + Hand + "/polaroid_lineholder_final");
            }
            Build.Add<PhotoHandHandler>(PhotoCams + "/photo_hands_container/emily_photo_hands");

            // A readable notice: inspected, it shows its translated lines.
            const string rd = "/READABLES/landing_notice";
            Build.Box(rd, 0.3f);
            Build.Make(rd, typeof(InspectHandler)).At(-1.49f, 1.4f, 1.34f);
            Build.Many(rd, new[] { typeof(TextMeshPro) }, "line_0", "line_1", "line_2");
            var reading = Build.Add<Reading>(rd);
            reading.TextFileName = new TextAsset("") { name = "landing_notice" };
            reading.InteractIndicatorPosition = Build.Make(rd + "/indicator");
        }
    }
}
