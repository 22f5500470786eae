/*
 * Maps every translatable Text in the escape menu to a translation key, then rewrites all of those
 * strings when asked. The constructor runs a fixed list in initTexts. There, setSub sets a path
 * prefix and a key prefix that the following add calls share. The helpers append "/Text" for
 * buttons or "/label" for labelled rows, and the one-argument forms reuse the path as the key.
 * UpdateTexts writes Texts.Get(key) into every registered Text. Captions for resume, save and exit
 * depend on QHelpers.MenuScene and are fixed once at construction.
 */
using System.Collections.Generic;
using UnityEngine.UI;

public class MenuTexts
{
    /// <summary>
    /// Keyed by the Text component itself; registering the same component twice makes
    /// Dictionary.Add throw ArgumentException.
    /// </summary>
    private Dictionary<Text, string> texts;


    #region Paths

    private const string ROOT_PATH = "/CANVAS/esc_menu_container/esc_menu/";

    #endregion

    /// <summary>
    /// Prefixes set by setSub and read by each add helper, so every add call uses the most recent
    /// setSub before it.
    /// </summary>
    private string subPath;
    private string subKey;

    public MenuTexts()
    {
        texts = new Dictionary<Text, string>();
        initTexts();
    }

    private void initTexts()
    {
        setSub("buttons/", "menu.main_buttons.");
        // In gameplay this registers ROOT_PATH + "buttons/resume_button/Text" with the key
        // "menu.main_buttons.resume"; in the main menu the key ends in "continue_game".
        addSubButton("resume_button", QHelpers.MenuScene ? "continue_game" : "resume");
        addSubButton("save_button", QHelpers.MenuScene ? "new_game" : "save");
        addSubButton("load_button", "load");
        addSubButton("settings_button", "settings");
        addSubButton("exit_button", QHelpers.MenuScene ? "exit_game" : "main_menu");

        // Registered with full paths and keys; the back key is shared with the settings bottom
        // buttons.
        addText("save_load/bottom_buttons/back_button/Text", "menu.settings.main_buttons.back");
        addText("save_load/bottom_buttons/delete_button/Text", "menu.save_load.delete");

        setSub("settings/buttons/", "menu.settings.main_buttons.");
        addSubButton("graphics");
        addSubButton("audio");
        addSubButton("gameplay");
        addSubButton("controls");

        setSub("settings/bottom_buttons/", "menu.settings.main_buttons.");
        addSubButton("back_button", "back");
        addSubButton("apply_button", "apply_changes");
        addSubButton("default_button", "reset_changes");

        setSub("settings/settings_panel/viewport/content/gameplay/", "menu.settings.gameplay.");
        addSubLabelled("language_settings");
        addSubLabelled("text_language");
        // Gives the path ".../gameplay/voice_language/label" and the key
        // "menu.settings.gameplay.speech_language".
        addSubLabelled("voice_language", "speech_language");
        addSubLabelled("subtitles");
        addSubLabelled("headbob", "head_bobbing");

        setSub("settings/settings_panel/viewport/content/graphics/", "menu.settings.graphics.");
        addSubLabelled("video_settings", "presentation");
        addSubLabelled("advanced_settings");
        addSubLabelled("quality_presets");
        addSubLabelled("brightness");
        addSubLabelled("aspect_ratio");
        addSubLabelled("full_screen", "fullscreen");
        addSubLabelled("resolution");
        addSubLabelled("native_res", "native");
        addSubLabelled("vsync");
        addSubLabelled("field_of_view");
        addSubLabelled("shadow_quality");
        addSubLabelled("shadow_distance");
        addSubLabelled("fps_cap");
        addSubLabelled("fps_meter");
        addSubLabelled("motion_blur");
        addSubLabelled("ambient_occlusion", "ssao");
        addSubLabelled("chromatic_aberration");
        addSubLabelled("antialiasing", "anti_aliasing");
        addSubLabelled("detail_distance");
        addSubLabelled("quality", "graphics_quality");
        addSubLabelled("reflection_quality", "reflection");
        addSubLabelled("water_quality");
        addSubLabelled("screen_scale");
        addSubLabelled("film_grain");
        addSubLabelled("foliage_distance");
        addSubLabelled("terrain_quality");

        setSub("settings/settings_panel/viewport/content/controls/", "menu.settings.controls.");
        addSubLabelled("camera_sensitivity");
        addSubLabelled("invert_y");
        addSubLabelled("toggle_crouch");
        addSubLabelled("mouse_and_keyboard");
        addSubLabelled("key_bindings");

        // Same path prefix as the controls rows above, but binding labels take their keys from the
        // ".bindings." sub-namespace.
        setSub("settings/settings_panel/viewport/content/controls/", "menu.settings.controls.bindings.");
        addSubLabelled("jump");
        addSubLabelled("interact");
        addSubLabelled("forward");
        addSubLabelled("backward");
        addSubLabelled("strafe_left");
        addSubLabelled("strafe_right");
        addSubLabelled("crouch");
        addSubLabelled("sprint");
        addSubLabelled("turn_left");
        addSubLabelled("turn_right");
        addSubLabelled("zoom");
        addSubLabelled("free_mouse");
        addSubLabelled("next");
        addSubLabelled("previous");
        addSubLabelled("inventory");
        addSubLabelled("notebook");
        addSubLabelled("photo");
        addSubLabelled("undo");
        addSubLabelled("reset");
        addSubLabelled("map");
        addSubLabelled("flash");
        addSubLabelled("interact_helper");
        addSubLabelled("ingame_menu");
        addSubLabelled("photo_hand_inspect");

        setSub("settings/settings_panel/viewport/content/audio/", "menu.settings.audio.");
        addSubLabelled("master");
        addSubLabelled("master_volume");
        addSubLabelled("channels");
        addSubLabelled("music_volume");
        addSubLabelled("sound_effects", "sound_volume");
        addSubLabelled("ambient_sounds", "ambient_volume");
        addSubLabelled("dialogue_volume", "speech_volume");
    }

    /// <summary>
    /// Each Text is looked up once at construction and only its string is replaced here, so the
    /// components must stay the same objects.
    /// </summary>
    public void UpdateTexts()
    {
        foreach (Text t in texts.Keys)
        {
            t.text = Texts.Get(texts[t]);
        }
    }

    private void setSub(string subPath, string subKey)
    {
        this.subPath = subPath;
        this.subKey = subKey;
    }

    private void addSubText(string path, string key)
    {
        addText(subPath + path, subKey + key);
    }

    private void addSubButton(string path, string key)
    {
        addText(subPath + path + "/Text", subKey + key);
    }

    private void addSubButton(string pathKey)
    {
        addSubButton(pathKey, pathKey);
    }

    private void addSubLabelled(string path, string key)
    {
        addText(subPath + path + "/label", subKey + key);
    }

    private void addSubLabelled(string pathKey)
    {
        addSubLabelled(pathKey, pathKey);
    }

    private void addText(string path, string key)
    {
        // Each path is resolved once, here; an object replaced later in the scene is not picked up
        // again.
        texts.Add(GOCache.Find(ROOT_PATH + path).GetComponent<Text>(), key);
    }
}
