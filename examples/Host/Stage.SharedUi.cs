using System;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

namespace GameHost
{
    public static partial class Stage
    {
        public const string EscMenu = "/CANVAS/esc_menu_container/esc_menu/";
        public const string Content = EscMenu + "settings/settings_panel/viewport/content/";

        // The rebindable actions, each a row of the controls tab (BindingsManager's list).
        static readonly string[] Bindings = { "interact", "forward", "backward", "strafe_left", "turn_left", "strafe_right",
            "turn_right", "jump", "sprint", "crouch", "zoom", "free_mouse", "next", "previous", "inventory", "notebook", "photo",
            "undo", "reset", "map", "flash", "interact_helper", "ingame_menu", "photo_hand_inspect" };

        static readonly Type[] TextUi = { typeof(RectTransform), typeof(Text) };
        static readonly Type[] TmpUi = { typeof(RectTransform), typeof(TextMeshProUGUI) };

        /// <summary>
        /// The /CANVAS UI the game scenes share with the menu, and what the settings act on there:
        /// the ocean variants and the terrain.
        /// </summary>
        static void SharedUi()
        {
            MenuUi();
            Build.Many("/WORLD_CORE", new Type[0], "OCEAN_low", "OCEAN_med", "OCEAN_high");
            Build.Add<Terrain>("/WorldTerrain");
        }

        /// <summary>
        /// The /CANVAS UI both the menu and the game scenes have: the esc menu with its settings
        /// tabs and save/load panel, the popups, the pointer images; and the post-processing volume
        /// the brightness acts on.
        /// </summary>
        static void MenuUi()
        {
            // Esc menu container: its clips show and hide the panels (a clip shows its panel after
            // its first instant, and hides it at its start when reversed).
            const string box = "/CANVAS/esc_menu_container";
            Shows(Build.Clip(box, "esc_menu_open", 0.3f), "esc_menu");
            Shows(Build.Clip(box, "settings_open", 0.3f), "esc_menu/settings");
            Shows(Build.Clip(box, "save_load_open", 0.3f), "esc_menu/save_load");
            Build.Clip(box, "full_close_settings", 0.3f).Toggles("esc_menu", false).Toggles("esc_menu/settings", false);
            Build.Clip(box, "full_close_save_load", 0.3f).Toggles("esc_menu", false).Toggles("esc_menu/save_load", false);
            foreach (string b in new[] { "resume_button", "load_button", "settings_button", "save_button", "exit_button" }) Btn(EscMenu + "buttons/" + b);

            // Save/load panel and its slot prefab.
            const string sl = EscMenu + "save_load/";
            foreach (string b in new[] { "back_button", "save_button", "delete_button" }) Btn(sl + "bottom_buttons/" + b);
            Build.Make(sl + "save_load_panel", typeof(RectTransform), typeof(ScrollRect));
            const string slot = sl + "save_load_panel/viewport/content/save/save_game_slot/";
            Build.Make(sl + "save_load_panel/viewport/content/save", typeof(RectTransform));
            Build.Make(slot + "save_image", typeof(RectTransform), typeof(Image));
            Build.Make(slot + "save_slot_click_collider", typeof(RectTransform), typeof(Image), typeof(ButtonEventProxy));
            Build.Make(slot + "name_input", typeof(RectTransform), typeof(TMP_InputField), typeof(ButtonEventProxy));
            Build.Many(slot, TmpUi, "name_input/Text Area/Placeholder", "name_text", "zone_text", "date_text", "time_text");
            Build.Clip(slot + "selected_frame", "selected_frame", 0.2f);

            // Settings: tab buttons, bottom buttons, the scroll panel and each tab's rows.
            const string st = EscMenu + "settings/";
            foreach (string b in new[] { "buttons/gameplay", "buttons/graphics", "buttons/controls", "buttons/audio",
                "bottom_buttons/back_button", "bottom_buttons/apply_button", "bottom_buttons/default_button" }) Btn(st + b);
            Build.Make(st + "settings_panel", typeof(RectTransform), typeof(ScrollRect));
            Build.Make(st + "settings_panel/Scrollbar Vertical/Sliding Area/Handle", typeof(RectTransform), typeof(Image));
            foreach (string tab in Enum.GetNames(typeof(Options.Tabs)))
            {
                Build.Make(Content + tab, typeof(RectTransform));
                Build.Make(st + "settings_panel/" + tab + "_stuff", typeof(RectTransform));
            }
            Rows("gameplay", null, "language_settings");
            Rows("gameplay", "Dropdown", "text_language", "voice_language");
            Rows("gameplay", "checkbox", "subtitles", "headbob");
            Rows("graphics", null, "video_settings", "advanced_settings", "quality_presets");
            Rows("graphics", "Dropdown", "aspect_ratio", "resolution", "fps_cap");
            Rows("graphics", "checkbox", "native_res", "full_screen", "vsync", "fps_meter", "ambient_occlusion", "chromatic_aberration", "motion_blur", "film_grain");
            Rows("graphics", "slider", "brightness", "field_of_view", "quality", "detail_distance", "antialiasing", "shadow_quality",
                "shadow_distance", "water_quality", "screen_scale", "reflection_quality", "foliage_distance", "terrain_quality");
            Rows("controls", null, "mouse_and_keyboard", "key_bindings");
            Rows("controls", "slider", "camera_sensitivity");
            Rows("controls", "checkbox", "invert_y", "toggle_crouch");
            Rows("controls", "button_1", Bindings);
            Rows("controls", "button_2", Bindings);
            Rows("audio", null, "master", "channels");
            Rows("audio", "slider", "master_volume", "music_volume", "sound_effects", "ambient_sounds", "dialogue_volume");
            // The continuous sliders' ranges are set in the scene, as the settings code expects.
            foreach (var (row, min, max) in new[] { ("graphics/brightness", -50, 50), ("graphics/field_of_view", 50, 80), ("controls/camera_sensitivity", -40, 50),
                ("audio/master_volume", 0, 100), ("audio/music_volume", 0, 100), ("audio/sound_effects", 0, 100), ("audio/ambient_sounds", 0, 100), ("audio/dialogue_volume", 0, 100) })
            {
                Slider slider = Build.Add<Slider>(Content + row + "/slider");
                (slider.minValue, slider.maxValue) = (min, max);
            }

            // Popups: confirmation, key rebinding, the weak graphics warning.
            Build.Clip("/CANVAS/popup_window", "popup_open", 0.25f);
            Build.Make("/CANVAS/popup_window/popup_text", TmpUi);
            Btn("/CANVAS/popup_window/popup_buttons/popup_button_left");
            Btn("/CANVAS/popup_window/popup_buttons/popup_button_right");
            Build.Make("/CANVAS/keybind_window/popup_text", TmpUi);
            Build.Make("/CANVAS/bad_pc_window/popup_buttons/popup_button", typeof(RectTransform), typeof(Button));
            Build.Many("/CANVAS/bad_pc_window", TmpUi, "warning_text_title", "warning_text");

            // Pointer: crosshair and the free cursor's indicator images; the fps meter.
            Build.Make("/CANVAS/CROSSHAIRS/default", typeof(RectTransform), typeof(Image));
            Build.Many("/CANVAS/interact_indicators/cursor_mouse_indicator_hand", new[] { typeof(RectTransform), typeof(Image) }, "slot_indicator_dot",
                "slot_indicator_cursor", "slot_indicator_hand", "slot_indicator_zoom", "slot_indicator_hand_open", "slot_indicator_hand_grab",
                "slot_indicator_back", "slot_indicator_hand_click");
            // The indicator images fade by hover type; the scene shows only the dot, the game's first one.
            foreach (Image image in Build.Make("/CANVAS/interact_indicators/cursor_mouse_indicator_hand").GetComponentsInChildren<Image>())
                if (image.name != "slot_indicator_dot") image.color = new Color(1, 1, 1, 0);
            Build.Make("/CANVAS/fps_meter", typeof(RectTransform));
            foreach (var effect in new[] { typeof(ColorGrading), typeof(AmbientOcclusion), typeof(ChromaticAberration), typeof(MotionBlur), typeof(Grain) })
                Build.Add<PostProcessVolume>("/POST_PROCESSING_VOLUMES/forest_day_post_processing_layer_volume_GLOBAL").profile.AddSettings(effect);
        }

        static void Shows(AnimationClip clip, string path) =>
            clip.SetCurve(path, typeof(GameObject), "m_IsActive", new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.001f, 1)));

        /// <summary>
        /// A UI button with its label child "Text".
        /// </summary>
        static GameObject Btn(string path)
        {
            Build.Make(path + "/Text", TextUi);
            return Build.Make(path, typeof(RectTransform), typeof(Image), typeof(Button));
        }

        /// <summary>
        /// Settings rows of a tab: each has a "label"; control is the child the setting reads
        /// ("slider" with its "number", "checkbox", "Dropdown") or a binding's button.
        /// </summary>
        static void Rows(string tab, string control, params string[] names)
        {
            foreach (string name in names)
            {
                string row = Content + tab + "/" + name + "/";
                Build.Make(row + "label", TextUi);
                if (control == "slider")
                {
                    Build.Make(row + "slider", typeof(RectTransform), typeof(Slider)).GetComponent<Slider>().wholeNumbers = true;
                    Build.Make(row + "slider/Handle Slide Area/Handle", typeof(RectTransform), typeof(Image));
                    Build.Make(row + "number", TextUi);
                }
                else if (control == "checkbox") Build.Make(row + control, typeof(RectTransform), typeof(Toggle));
                else if (control == "Dropdown") Build.Make(row + control, typeof(RectTransform), typeof(Dropdown));
                else if (control != null) Btn(row + control);
            }
        }
    }
}
