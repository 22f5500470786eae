/*
 * Plays the game's menus the way a player does and checks what follows: the UI, the save files on
 * disk, PlayerPrefs and engine state. Helpers find objects by scene path, then click, type, press
 * keys, slide and wait. Other helpers build on them to open settings tabs, save from the esc menu,
 * write slot metadata straight to disk and read back the slots a list shows. Each test starts with
 * Session.Launch or NewGame. Session.Restart and Relaunch start again on the same data folder, so
 * saves and prefs written earlier in a test carry over. Most tests end by asserting the error list
 * is empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameHost;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;
using static Session;

/// <summary>
/// Jobs A1-A10: the title menu, saving and loading, settings, key bindings, language, the esc menu
/// and the quit guard, run as the player runs them.
/// </summary>
public class MenuTests : GameTest
{
    /// <summary>
    /// A path that starts with "/" is used as given; any other path is appended to Stage.EscMenu.
    /// So Find("") returns the esc menu root itself, which A9 and A10 use to see whether the menu
    /// is shown.
    /// </summary>
    static GameObject Find(string path) => Play.Find(path.StartsWith("/") ? path : Stage.EscMenu + path);
    /// <summary>
    /// Reads the legacy UI Text on the child named "Text", so it suits buttons labelled that way;
    /// TextMeshPro labels are read with Shown instead.
    /// </summary>
    static string Label(string path) => Find(path + "/Text").GetComponent<Text>().text;
    static bool Interactable(string path) => Find(path).GetComponent<Button>().interactable;
    static void Click(string path) => Play.Click(Find(path));
    /// <summary>
    /// Settings rows sit under Stage.Content: Setting&lt;Toggle&gt;("graphics/vsync", "checkbox")
    /// looks up Stage.Content + "graphics/vsync/checkbox" and returns its Toggle.
    /// </summary>
    static T Setting<T>(string row, string control) where T : Component => Find(Stage.Content + row + "/" + control).GetComponent<T>();
    /// <summary>
    /// Post exposure of the global volume's ColorGrading, which the brightness slider drives: A6
    /// slides it to 20 and expects 0.4, and a reset gives 0.
    /// </summary>
    static float Exposure => Play.Find("/POST_PROCESSING_VOLUMES/forest_day_post_processing_layer_volume_GLOBAL")
        .GetComponent<UnityEngine.Rendering.PostProcessing.PostProcessVolume>().profile.GetSetting<UnityEngine.Rendering.PostProcessing.ColorGrading>().postExposure.value;
    /// <summary>
    /// The bus volume comes back through an out parameter; the audio sliders map 40 to 0.4 here.
    /// </summary>
    static float Volume(string bus) { FMODUnity.RuntimeManager.GetBus(bus).getVolume(out float v); return v; }

    /// <summary>
    /// Opens the settings (title or esc menu) on a tab.
    /// </summary>
    static void OpenSettings(string tab)
    {
        // The title menu and the esc menu share these relative paths, so one helper serves both.
        // The wait lets the settings panel open before its tab button is clicked.
        Click("buttons/settings_button");
        Play.Wait(0.4f);
        Click("settings/buttons/" + tab);
    }

    /// <summary>
    /// Quits through the title menu's exit button and launches again on the same data.
    /// </summary>
    static void Relaunch()
    {
        // The exit button must actually quit (HasQuit) before Restart. The next run then starts on
        // the same data and reads back what the last one stored.
        Click("buttons/exit_button");
        Assert.True(Application.HasQuit);
        Session.Restart();
    }

    /// <summary>
    /// Unlike Find, no prefix is added, so the path must be absolute.
    /// </summary>
    static string Shown(string path) => Play.Find(path).GetComponent<TMPro.TMP_Text>().text;
    /// <summary>
    /// A scene that is not loaded yields a scene whose isLoaded is false, so this is safe to call
    /// for any name.
    /// </summary>
    static bool Loaded(string scene) => UnityEngine.SceneManagement.SceneManager.GetSceneByName(scene).isLoaded;

    static void ToggleEscMenu()
    {
        // One action both opens and closes the menu; the wait lets it settle before the next step
        // checks it.
        Play.Press("escmenu");
        Play.Wait(0.4f);
    }

    /// <summary>
    /// Slots are folders numbered from 1 in these tests: slot 2 is DataPath/Saved Games/Slot2.
    /// </summary>
    static string SlotDir(int slot) => Path.Combine(Session.DataPath, "Saved Games", "Slot" + slot);
    /// <summary>
    /// Parses the slot's metadata with JsonUtility; File.ReadAllText throws if the file is missing,
    /// which fails the test.
    /// </summary>
    static SavedGameMetadata Meta(int slot) => JsonUtility.FromJson<SavedGameMetadata>(File.ReadAllText(Path.Combine(SlotDir(slot), "save_metadata.json")));
    static string Popup => Shown("/CANVAS/popup_window/popup_text");
    /// <summary>
    /// The left popup button answers yes, the right one no.
    /// </summary>
    static void Confirm(bool yes) => Play.Click(yes ? "/CANVAS/popup_window/popup_buttons/popup_button_left" : "/CANVAS/popup_window/popup_buttons/popup_button_right");

    /// <summary>
    /// Clicks the listed slot shown under a name.
    /// </summary>
    static void ClickSlot(string name)
    {
        // Searches the whole list for the first name_text whose text matches exactly; First throws
        // when no slot shows that name. The click then goes to the slot's collider, not its label.
        Transform slot = Find("save_load/save_load_panel/viewport/content/save").GetComponentsInChildren<Transform>()
            .First(t => t.name == "name_text" && t.GetComponent<TMPro.TMP_Text>().text == name).parent;
        Play.Click(slot.Find("save_slot_click_collider").gameObject);
        Play.Wait(0.4f);
    }

    /// <summary>
    /// Saves from the esc menu's save list: a new slot (name typed, or the date when null) or
    /// over the slot shown under a name, after confirmation.
    /// </summary>
    static void SaveFromEscMenu(string name, string over = null)
    {
        Click("buttons/save_button");
        Play.Wait(0.4f);
        // The target slot is chosen before typing, so an overwrite can also rename the slot (A4
        // turns "first" into "renamed").
        if (over != null) ClickSlot(over);
        // With no name typed, a new slot is named by date and time (A4 checks the pattern).
        if (name != null) Play.Type(name);
        Click("save_load/bottom_buttons/save_button");
        // Only an overwrite raises the confirmation; a new slot saves at once.
        if (over != null)
        {
            Assert.Equal("Overwrite this save?", Popup);
            Confirm(true);
        }
        Play.Wait(0.4f);
    }

    /// <summary>
    /// A slot's metadata as the game writes it (only loading reads the rest).
    /// </summary>
    static void WriteSave(int slot, DateTime time, string version = "v0.1.6")
    {
        // Writes only what the list needs: metadata and a blank screenshot, with no game state.
        string dir = SlotDir(slot);
        Directory.CreateDirectory(dir);
        // The version must match the running game's, or the slot is removed at launch (see the
        // on-disk test). Time sets the list order, and "save N" lets the checks tell the slots
        // apart.
        var meta = new SavedGameMetadata { Version = version, Name = "save " + slot, Scene = QHelpers.SceneName(Scenes.Main), Zone = "landing", Time = new SerializableDateTime(time) };
        File.WriteAllText(Path.Combine(dir, "save_metadata.json"), JsonUtility.ToJson(meta, true));
        // A blank 320x180 PNG, the same size as the screenshot the game saves (A4 checks 320x180).
        File.WriteAllBytes(Path.Combine(dir, "screen.png"), new Texture2D(320, 180).EncodeToPNG());
    }

    /// <summary>
    /// Label of the action's binding button 1 or 2 in the controls tab; an empty string means the
    /// binding was cleared.
    /// </summary>
    static string Binding(string action, int slot) => Label(Stage.Content + "controls/" + action + "/button_" + slot);

    static void Rebind(string action, int slot, Key key)
    {
        // Clicking the binding opens the key-capture window, and the next key goes to it. Delete
        // clears the binding and Escape cancels, leaving the key as it was (A7).
        Click(Stage.Content + "controls/" + action + "/button_" + slot);
        Assert.True(Play.Find("/CANVAS/keybind_window").activeSelf);
        Play.Key(key);
    }

    /// <summary>
    /// The slots the save/load panel lists, top first, by their shown names.
    /// </summary>
    static string[] Slots() => Find("save_load/save_load_panel/viewport/content/save").GetComponentsInChildren<Transform>()
        .Where(t => t.name == "name_text" && t.gameObject.activeInHierarchy).Select(t => t.GetComponent<TMPro.TMP_Text>().text).ToArray();

    static void WalkForward()
    {
        // One second of holding forward moves the player more than one unit, which A3 relies on to
        // tell saved positions apart.
        Play.Hold("forward");
        Play.Wait(1);
        Play.Release("forward");
    }

    [Fact]
    public void A1_MenuStartsWithTextsContinueIntroAndGpuWarning()
    {
        // The device name is set before launch, since the GPU warning is decided at startup; this
        // first device gets no warning.
        SystemInfo.graphicsDeviceName = "NVIDIA GeForce RTX 3060";
        Session.Launch();
        Assert.Equal("Continue", Label("buttons/resume_button"));
        Assert.Equal("New game", Label("buttons/save_button"));
        // Passing true includes inactive objects, so labels on hidden panels must be translated
        // too, in both legacy Text and TextMeshPro.
        var texts = Play.Find("/CANVAS").GetComponentsInChildren<Text>(true).Select(t => t.text)
            .Concat(Play.Find("/CANVAS").GetComponentsInChildren<TMPro.TMP_Text>(true).Select(t => t.text));
        Assert.DoesNotContain("Missing Translation", texts);
        // There are no saves on the first launch, so Continue starts disabled; after one save is
        // written it is enabled.
        Assert.False(Interactable("buttons/resume_button"));
        Assert.True(Play.Find("/CANVAS_mm_stuff").GetComponent<Animation>().IsPlaying("main_menu_intro"));
        Assert.False(Play.Find("/CANVAS/bad_pc_window").activeSelf);

        // Next launch: one save, and an Intel HD device gets the warning, which its button closes.
        WriteSave(1, DateTime.Now);
        SystemInfo.graphicsDeviceName = "Intel(R) HD Graphics 620";
        Session.Restart();
        // Changed only after Restart, so the warning checked below comes from the device seen at
        // launch.
        SystemInfo.graphicsDeviceName = "Stand-in GPU";
        Assert.True(Interactable("buttons/resume_button"));
        Assert.True(Play.Find("/CANVAS/bad_pc_window").activeSelf);
        Play.Click("/CANVAS/bad_pc_window/popup_buttons/popup_button");
        Assert.False(Play.Find("/CANVAS/bad_pc_window").activeSelf);
        Assert.Empty(errors);
    }

    [Fact]
    public void A2_NewGameThroughTheLoadScreen()
    {
        // The save is written between launches so that the menu starts with one on disk; New game
        // then asks and keeps it.
        Session.Launch();
        WriteSave(1, DateTime.Now);
        Session.Restart();
        Click("buttons/save_button");
        Assert.Equal("Start a new game? Your saves are kept.", Popup);
        Confirm(true);
        // Two frames let the scene change begin before the load scene is checked.
        Play.Frames(2);
        Assert.True(Loaded(QHelpers.SceneName(Scenes.Load)));
        // LoadedGame stays false on a new game; A3 and A4 expect true after loading a save.
        Assert.False(Persistence.GetInstance.LoadedGame);
        Assert.False(Play.Find("/CANVAS_load_screen/press_any_key").activeSelf);
        Assert.Equal("Loading...", Shown("/CANVAS_load_screen/loading_texts/load_text_0"));
        // At 3.2 s the main scene is already loaded behind the load screen, which stays up showing
        // a tip.
        Play.Wait(3.2f);
        Assert.True(Loaded(QHelpers.SceneName(Scenes.Main)));
        Assert.StartsWith("Tip:", Shown("/CANVAS_load_screen/loading_texts/load_text_0"));
        // Keys do nothing before the minimum time.
        Play.Key(Key.Space);
        Assert.True(Loaded(QHelpers.SceneName(Scenes.Load)));
        // After about 6.2 s in total the screen shows Ready, the prompt and a full bar, and only
        // now does a key go through.
        Play.Wait(3f);
        Assert.Equal("Ready", Shown("/CANVAS_load_screen/loading_texts/load_text_0"));
        Assert.True(Play.Find("/CANVAS_load_screen/press_any_key").activeSelf);
        Assert.Equal(1f, Play.Find("/CANVAS_load_screen/load_line/load_line_line").GetComponent<Image>().fillAmount);
        Play.Key(Key.Space);
        Play.Frames(3);
        // The key unloads the load scene and leaves Main active, with the cursor locked and no
        // screen open, so play has begun.
        Assert.False(Loaded(QHelpers.SceneName(Scenes.Load)));
        Assert.Equal(QHelpers.SceneName(Scenes.Main), UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.False(GameManager.GameStarting);
        Assert.True(CursorLock.IsLocked && !ScreenManager.SomethingActive);
        Assert.Empty(errors);
    }

    [Fact]
    public void A3_ContinueLoadsTheNewestSave()
    {
        NewGame();
        ToggleEscMenu();
        SaveFromEscMenu("one");
        // Captured right after save "one"; each WalkForward then moves the player on before the
        // next save.
        Vector3 start = QHelpers.Player.transform.position;
        ToggleEscMenu();
        WalkForward();
        ToggleEscMenu();
        SaveFromEscMenu("two");
        ToggleEscMenu();
        WalkForward();
        // Slot 1, overwritten last, is the newest though slot 2 is the higher one.
        ToggleEscMenu();
        // Slot 1 ("one") is overwritten and shown as "three"; it now holds the newest time and the
        // position after the second walk.
        SaveFromEscMenu("three", over: "one");
        Vector3 saved = QHelpers.Player.transform.position;
        // In game the exit button is Main menu; having just saved, it leaves without a question
        // (A9).
        Click("buttons/exit_button");
        Play.Frames(2);
        Click("buttons/resume_button");
        Play.Frames(2);
        Assert.True(Loaded(QHelpers.SceneName(Scenes.Load)));
        ThroughLoadScreen();
        Assert.True(Persistence.GetInstance.LoadedGame);
        // The walk must have moved the player, or equal positions would not prove which save was
        // loaded.
        Assert.True(Vector3.Distance(start, saved) > 1);
        Assert.Equal(saved, QHelpers.Player.transform.position);
        Assert.Empty(errors);
    }

    [Fact]
    public void A4_SaveNewOverwriteDeleteAndLoadInTheEscMenu()
    {
        NewGame();
        ToggleEscMenu();
        SaveFromEscMenu("first");
        // The save list closes after a save.
        Assert.False(Find("save_load").activeSelf);
        // A real save writes three files: the game state, the metadata and the screenshot. They
        // are sorted so the order does not depend on the file system.
        Assert.Equal(new[] { "prirerex_save.json", "save_metadata.json", "screen.png" }, Directory.GetFiles(SlotDir(1)).Select(Path.GetFileName).OrderBy(f => f));
        Assert.Equal(("first", QHelpers.SceneName(Scenes.Main)), (Meta(1).Name, Meta(1).Scene));
        var shot = new Texture2D(2, 2);
        shot.LoadImage(File.ReadAllBytes(Path.Combine(SlotDir(1), "screen.png")));
        Assert.Equal((320, 180), (shot.width, shot.height));
        // A new slot left unnamed takes the date and time; then slot 1 is overwritten under a new name.
        SaveFromEscMenu(null);
        // A date name such as 02/03/2024 14:05: two digits, two digits, four digits, then hours
        // and minutes.
        Assert.Matches(@"^\d\d/\d\d/\d{4} \d\d:\d\d$", Meta(2).Name);
        SaveFromEscMenu("renamed", over: "first");
        Assert.Equal("renamed", Meta(1).Name);
        // An overwrite reuses its slot and makes no new folder.
        Assert.False(Directory.Exists(SlotDir(3)));

        // The load list, newest first; a slot deleted after confirmation.
        Click("buttons/load_button");
        Play.Wait(0.4f);
        // "renamed" is listed first because its overwrite is the newest save.
        Assert.Equal(new[] { "renamed", Meta(2).Name }, Slots());
        ClickSlot(Meta(2).Name);
        Click("save_load/bottom_buttons/delete_button");
        Assert.Equal("Delete this save?", Popup);
        // Asked again right after a cancel, the question stays up to be answered.
        Confirm(false);
        Click("save_load/bottom_buttons/delete_button");
        // The wait lets the popup come back after the cancel before it is answered.
        Play.Wait(0.4f);
        Confirm(true);
        Assert.False(Directory.Exists(SlotDir(2)));
        Assert.Equal(new[] { "renamed" }, Slots());

        // Loading asks once the menu has been closed since the save.
        ToggleEscMenu();
        // Closing and reopening the menu is what makes the later load ask for confirmation.
        ToggleEscMenu();
        Click("buttons/load_button");
        Play.Wait(0.4f);
        ClickSlot("renamed");
        // In load mode the bottom "save_button" is the Load button (its label is checked in the
        // on-disk test).
        Click("save_load/bottom_buttons/save_button");
        Assert.Equal("Load this save? Unsaved progress is lost.", Popup);
        Confirm(true);
        Play.Frames(2);
        Assert.True(Loaded(QHelpers.SceneName(Scenes.Load)));
        ThroughLoadScreen();
        Assert.True(Persistence.GetInstance.LoadedGame);
        Assert.Equal(QHelpers.SceneName(Scenes.Main), UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Empty(errors);
    }

    [Fact]
    public void SavesOnDisk_OtherVersionDropped_MissingScreenshotListed_NewestFirst()
    {
        Session.Launch();
        // Slot 3 is now, 1 two days old, 4 three days old, and 2 is from another version, so the
        // expected order is 3, 1, 4 with 2 gone.
        WriteSave(1, DateTime.Now.AddDays(-2));
        WriteSave(2, DateTime.Now.AddDays(-1), "v0.1.5");
        WriteSave(3, DateTime.Now);
        WriteSave(4, DateTime.Now.AddDays(-3));
        // Slot 4 keeps its metadata but loses its screenshot; it is still listed, and exactly one
        // caching error is logged for it.
        File.Delete(Path.Combine(SlotDir(4), "screen.png"));
        Session.Restart();
        Assert.False(Directory.Exists(SlotDir(2)));
        Click("buttons/load_button");
        Play.Wait(0.4f);
        Assert.True(Find("save_load").activeSelf);
        Assert.Equal(new[] { "save 3", "save 1", "save 4" }, Slots());
        Assert.Single(errors, e => e.StartsWith("Error while caching saved game 4"));
        Assert.Equal("Load", Label("save_load/bottom_buttons/save_button"));
    }

    [Fact]
    public void A6_SettingsApplyStoreReadBackAndReset()
    {
        Session.Launch();
        OpenSettings("graphics");
        Assert.True(Find(Stage.Content + "graphics").activeInHierarchy);
        Assert.False(Find(Stage.Content + "gameplay").activeSelf);
        // Apply stays disabled until a setting changes and turns off again once applied.
        Assert.False(Interactable("settings/bottom_buttons/apply_button"));
        Play.Slide(Stage.Content + "graphics/brightness/slider", 20);
        Play.Click(Setting<Toggle>("graphics/ambient_occlusion", "checkbox").gameObject);
        // Brightness reaches the exposure at once, before Apply.
        Assert.Equal(0.4f, Exposure, 3);
        Assert.True(Interactable("settings/bottom_buttons/apply_button"));
        Click("settings/bottom_buttons/apply_button");
        Assert.False(Interactable("settings/bottom_buttons/apply_button"));
        Click("settings/buttons/gameplay");
        Play.Click(Setting<Toggle>("gameplay/subtitles", "checkbox").gameObject);
        Click("settings/buttons/controls");
        Play.Click(Setting<Toggle>("controls/invert_y", "checkbox").gameObject);
        Click("settings/buttons/audio");
        Play.Slide(Stage.Content + "audio/master_volume/slider", 40);
        Assert.Equal(0.4f, Volume("bus:/"), 3);
        // The brightness value is stored in PlayerPrefs under "brightness", which is what Relaunch
        // reads back.
        Assert.Equal(20, PlayerPrefs.GetInt("brightness"));

        Relaunch();
        Assert.Equal(20, Setting<Slider>("graphics/brightness", "slider").value);
        Assert.Equal(0.4f, Exposure, 3);
        // Ambient occlusion starts on; the single click turned it off, and that survived the
        // relaunch.
        Assert.False(Setting<Toggle>("graphics/ambient_occlusion", "checkbox").isOn);
        Assert.False(Setting<Toggle>("gameplay/subtitles", "checkbox").isOn);
        Assert.True(Setting<Toggle>("controls/invert_y", "checkbox").isOn);
        Assert.Equal(0.4f, Volume("bus:/"), 3);

        // A resolution picked by hand unticks native and applies; default resets the open tab only,
        // after confirmation.
        OpenSettings("graphics");
        // Option 3 gives 1600x900 once applied, as the Screen check shows.
        Play.Choose(Stage.Content + "graphics/resolution/Dropdown", 3);
        Assert.False(Setting<Toggle>("graphics/native_res", "checkbox").isOn);
        Click("settings/bottom_buttons/apply_button");
        Assert.Equal((1600, 900), (Screen.width, Screen.height));
        // Default resets only the open tab: the graphics values return while invert_y on the
        // controls tab stays ticked.
        Click("settings/bottom_buttons/default_button");
        Assert.Equal("Reset this tab to its defaults?", Popup);
        Confirm(true);
        Assert.Equal(0, Setting<Slider>("graphics/brightness", "slider").value);
        Assert.Equal("High", Setting<Text>("graphics/quality", "number").text);
        Assert.Equal(0f, Exposure);
        Assert.True(Setting<Toggle>("graphics/native_res", "checkbox").isOn);
        Assert.True(Setting<Toggle>("graphics/ambient_occlusion", "checkbox").isOn);
        Assert.True(Setting<Toggle>("controls/invert_y", "checkbox").isOn);
        Assert.Empty(errors);
    }

    [Fact]
    public void A6_SettingsReachTheirTargetsInGame()
    {
        NewGame();
        ToggleEscMenu();
        OpenSettings("graphics");
        Play.Slide(Stage.Content + "graphics/field_of_view/slider", 70);
        // Antialiasing slider 1 selects SMAA at Low quality; 0 then turns antialiasing off
        // (checked below).
        Play.Slide(Stage.Content + "graphics/antialiasing/slider", 1);
        var layer = QHelpers.MainCamera.GetComponent<UnityEngine.Rendering.PostProcessing.PostProcessLayer>();
        Assert.Equal(UnityEngine.Rendering.PostProcessing.SubpixelMorphologicalAntialiasing.Quality.Low, layer.subpixelMorphologicalAntialiasing.quality);
        Play.Slide(Stage.Content + "graphics/antialiasing/slider", 0);
        Play.Slide(Stage.Content + "graphics/shadow_quality/slider", 4);
        Play.Slide(Stage.Content + "graphics/foliage_distance/slider", 0);
        Play.Slide(Stage.Content + "graphics/detail_distance/slider", 0);
        Play.Choose(Stage.Content + "graphics/fps_cap/Dropdown", 3);
        Play.Click(Setting<Toggle>("graphics/vsync", "checkbox").gameObject);
        Play.Click(Setting<Toggle>("graphics/ambient_occlusion", "checkbox").gameObject);
        Click("settings/buttons/gameplay");
        Play.Click(Setting<Toggle>("gameplay/subtitles", "checkbox").gameObject);
        Play.Click(Setting<Toggle>("gameplay/headbob", "checkbox").gameObject);
        Click("settings/buttons/controls");
        Play.Slide(Stage.Content + "controls/camera_sensitivity/slider", 25);
        Play.Click(Setting<Toggle>("controls/invert_y", "checkbox").gameObject);
        Play.Click(Setting<Toggle>("controls/toggle_crouch", "checkbox").gameObject);
        Click("settings/buttons/audio");
        Play.Slide(Stage.Content + "audio/music_volume/slider", 50);
        Play.Slide(Stage.Content + "audio/sound_effects/slider", 30);

        // The field of view goes to both virtual cameras, the play camera and the esc menu camera.
        foreach (string vc in new[] { "MainCamera_VC", "escmenu_camera_VC" })
            Assert.Equal(70f, QHelpers.HeadBobContainer.transform.Find(vc).GetComponent<Cinemachine.CinemachineVirtualCamera>().m_Lens.FieldOfView);
        Assert.Equal(UnityEngine.Rendering.PostProcessing.PostProcessLayer.Antialiasing.None, layer.antialiasingMode);
        // Shadow slider 4 sets quality level 4; foliage distance 0 gives a tree distance of 100.
        Assert.Equal((4, 100f), (QualitySettings.GetQualityLevel(), Play.Find("/WorldTerrain").GetComponent<Terrain>().treeDistance));
        // Detail distance 0 culls the "details" layer at 30 units.
        Assert.Equal(30f, QHelpers.MainCamera.GetComponent<Camera>().layerCullDistances[LayerMask.NameToLayer("details")]);
        // Frame-cap option 3 is 120 fps, and unticking vsync sets vSyncCount to 0.
        Assert.Equal((120, 0), (Application.targetFrameRate, QualitySettings.vSyncCount));
        // Changing single graphics options turns the quality label to Custom.
        Assert.Equal("Custom", Setting<Text>("graphics/quality", "number").text);
        Assert.False(Play.Find("/POST_PROCESSING_VOLUMES/forest_day_post_processing_layer_volume_GLOBAL")
            .GetComponent<UnityEngine.Rendering.PostProcessing.PostProcessVolume>().profile.GetSetting<UnityEngine.Rendering.PostProcessing.AmbientOcclusion>().active);
        Assert.False(SubtitleManager.SubtitlesEnabled);
        Assert.False(QHelpers.HeadBobContainer.GetComponent<Animator>().enabled);
        // A camera sensitivity slider value of 25 reads back as 1.5.
        Assert.Equal((1.5f, true, true), (InputManager.CameraSensitivity, InputManager.InvertMouse, PlayerControl.Crouch.ToggleCrouching));
        Assert.Equal(0.5f, Volume("bus:/MUSIC"), 3);
        Assert.Equal(0.3f, Volume("bus:/SFX"), 3);
        Assert.Empty(errors);
    }

    [Fact]
    public void A7_RebindSavedReadBackDuplicateDeleteCancelReset()
    {
        Session.Launch();
        OpenSettings("controls");
        // Default bindings: jump slot 1 is Space and interact slot 2 is E.
        Assert.Equal(("Space", "E"), (Binding("jump", 1), Binding("interact", 2)));
        Rebind("jump", 1, Key.J);
        Assert.Equal("J", Binding("jump", 1));
        Assert.False(Play.Find("/CANVAS/keybind_window").activeSelf);
        // Rebinds are stored in PlayerPrefs as a string that contains the new control path.
        Assert.Contains("<Keyboard>/j", PlayerPrefs.GetString("rebinds"));
        Rebind("forward", 2, Key.Delete);
        Assert.Equal("", Binding("forward", 2));
        // A key used elsewhere asks, and on yes is cleared there.
        Rebind("jump", 1, Key.E);
        // E was interact's slot 2, so taking it asks first; yes moves it and clears interact.
        Assert.Equal("This key is already in use. Use it here and clear it there?", Popup);
        Confirm(true);
        Assert.Equal(("E", ""), (Binding("jump", 1), Binding("interact", 2)));

        Relaunch();
        OpenSettings("controls");
        Assert.Equal(("E", "", ""), (Binding("jump", 1), Binding("interact", 2), Binding("forward", 2)));
        // Forward slot 2 corresponds to binding 3 of the move action, which is now empty after the
        // relaunch.
        Assert.Equal("", InputManager.GetInputAction("move").bindings[3].effectivePath);
        Click("settings/bottom_buttons/default_button");
        Assert.Equal("Reset all key bindings?", Popup);
        Confirm(true);
        // Default on the controls tab resets every binding, including forward slot 2 to Up Arrow.
        Assert.Equal(("Space", "E", "Up Arrow"), (Binding("jump", 1), Binding("interact", 2), Binding("forward", 2)));
        // Esc cancels a rebinding and leaves the key.
        Rebind("jump", 1, Key.Escape);
        Assert.Equal("Space", Binding("jump", 1));
        Assert.False(Play.Find("/CANVAS/keybind_window").activeSelf);
        Assert.Empty(errors);
    }

    [Fact]
    public void A8_LanguageRelabelsTheMenuAndStays()
    {
        Session.Launch();
        OpenSettings("gameplay");
        // Only two languages are offered; option 1 relabels the menu at once.
        Assert.Equal(new[] { "English", "Deutsch" }, Setting<Dropdown>("gameplay/text_language", "Dropdown").options.Select(o => o.text));
        Play.Choose(Stage.Content + "gameplay/text_language/Dropdown", 1);
        Assert.Equal(("Fortsetzen", "Neues Spiel"), (Label("buttons/resume_button"), Label("buttons/save_button")));
        // A label on another tab (graphics) follows the language too.
        Assert.Equal("Hoch", Setting<Text>("graphics/quality", "number").text);
        Relaunch();
        Assert.Equal("Fortsetzen", Label("buttons/resume_button"));
        // The chosen language index survives the relaunch.
        Assert.Equal(1, Setting<Dropdown>("gameplay/text_language", "Dropdown").value);

        // In game: a first pickup's hint, and the esc menu, follow a change back to English.
        Click("buttons/save_button");
        ThroughLoadScreen();
        // Picking up the key shows the inventory hint in the current language.
        Play.Interact("/OBTAINABLES/beach_tower_key");
        Assert.Equal("Inventar öffnen", Shown("/CANVAS/tutorial/any_key_hint/keys_text"));
        ToggleEscMenu();
        Assert.Equal("Weiter", Label("buttons/resume_button"));
        OpenSettings("gameplay");
        Play.Choose(Stage.Content + "gameplay/text_language/Dropdown", 0);
        // Switching back to English relabels the hint and the esc menu at once, without a
        // relaunch.
        Assert.Equal(("Open the inventory", "Resume"), (Shown("/CANVAS/tutorial/any_key_hint/keys_text"), Label("buttons/resume_button")));
        Assert.Empty(errors);
    }

    [Fact]
    public void A9_EscMenuOpensClosesResumesAndReturnsToTheMenu()
    {
        NewGame();
        var menuCamera = QHelpers.HeadBobContainer.transform.Find("escmenu_camera_VC").GetComponent<Cinemachine.CinemachineVirtualCamera>();
        ToggleEscMenu();
        Assert.True(Find("").activeInHierarchy);
        Assert.Equal(("Resume", "Save", "Main menu"), (Label("buttons/resume_button"), Label("buttons/save_button"), Label("buttons/exit_button")));
        // Opening the menu raises its camera's priority to 10, and closing lowers it to 0.
        Assert.Equal(10, menuCamera.Priority);
        ToggleEscMenu();
        Assert.False(Find("").activeInHierarchy);
        Assert.Equal(0, menuCamera.Priority);
        ToggleEscMenu();
        // Resume closes the menu just as the toggle does.
        Click("buttons/resume_button");
        Play.Wait(0.4f);
        Assert.False(Find("").activeInHierarchy);

        // Main menu asks (cancelled here) unless the game was just saved.
        ToggleEscMenu();
        Click("buttons/exit_button");
        Assert.Equal("Return to the main menu? Unsaved progress is lost.", Popup);
        // Cancelling the question keeps the main scene loaded.
        Confirm(false);
        Play.Frames(2);
        Assert.True(Loaded(QHelpers.SceneName(Scenes.Main)));
        // Right after a save, Main menu goes straight to the Menu scene with no popup.
        SaveFromEscMenu("before leaving");
        Click("buttons/exit_button");
        Play.Frames(2);
        Assert.True(Loaded(QHelpers.SceneName(Scenes.Menu)));
        Assert.False(Play.Find("/CANVAS/popup_window").activeSelf);
        // The intro does not play again.
        Assert.False(Play.Find("/CANVAS_mm_stuff").GetComponent<Animation>().isPlaying);
        // The save made before leaving enables Continue.
        Assert.True(Interactable("buttons/resume_button"));
        Assert.Empty(errors);
    }

    [Fact]
    public void A10_QuitAsksInGameOnlyAndAgainAfterACancel()
    {
        NewGame();
        // In game a quit request is held back: the esc menu opens and the question appears
        // instead.
        Application.Quit();
        Play.Wait(0.4f);
        Assert.False(Application.HasQuit);
        Assert.True(Find("").activeInHierarchy);
        Assert.Equal("Quit the game? Unsaved progress is lost.", Popup);
        Confirm(false);
        // After a cancel, a second quit asks again; only yes quits.
        Application.Quit();
        Assert.False(Application.HasQuit);
        Confirm(true);
        Assert.True(Application.HasQuit);

        // In the menu and on the load screen a quit goes through.
        Session.Restart();
        Application.Quit();
        Assert.True(Application.HasQuit);
        Session.Restart();
        Click("buttons/save_button");
        // Two seconds in, the load screen is still up, below its minimum time, and a quit goes
        // straight through there.
        Play.Wait(2);
        Application.Quit();
        Assert.True(Application.HasQuit);
        Assert.Empty(errors);
    }
}
