using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cinemachine;
using GameHost;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;
using static Session;

/// <summary>
/// Jobs C1-C5: the photo camera, the notebook, drawing and writing on a photo, the photo in hand
/// and readables, played from a new game, and the rules they rest on (page layout, delete on the
/// last page, the challenge count). The camera waits for the survey unless the console cheat is on
/// (PhotoSystem.DontHaveCameraYet); the tests turn the cheat on as a developer build does.
/// </summary>
public class PhotoTests : GameTest
{
    const string Cams = "/PLAYER/CameraRoot/CameraControls/camera_bob_container/";
    const string Book = Cams + "NotebookCamera_VC/NOTEBOOK/", Mesh = Book + "notebook_mesh/";
    const string Rows = Mesh + "notebook_front/book_inside_left/zeropage_container/notebook_inside_leaflet/left_side/texts";
    const string Frame = "/CANVAS/CAMERACANVAS/polaroid_frame/", Card = "/CANVAS/photo_challenge_check/";
    const string Canvas = "/CANVAS/PHOTOINTERACTION/", Sketch = Canvas + "sketch_panel/", Picker = Sketch + "color_picker/";
    const string Hands = Cams + "photo_hands_container/emily_photo_hands";

    public PhotoTests() => Config.Cheats.Console = true;
    public override void Dispose()
    {
        base.Dispose();
        Config.Cheats.Console = false;
        NoErrors();
    }

    // ---- the player's moves and what the test reads ----

    static PhotoSystem Photos => PhotoSystem.Instance;
    static GameObject Find(string path) => Play.Find(path);
    static bool Active(string path) => Find(path).activeSelf;
    static string Text(string path) => Find(path).GetComponent<TMP_Text>().text;
    static string Page => Find("/CANVAS/book_pages_system/page_number").GetComponent<Text>().text;
    static CinemachineVirtualCamera Lens => Find(Cams + "PhotoCamera_VC").GetComponent<CinemachineVirtualCamera>();
    static LineGenerator Lines(int photo) => Photos.allPhotos[photo].transform.Find("line_generator").GetComponent<LineGenerator>();
    static void Confirm(bool yes) => Play.Click(yes ? "/CANVAS/popup_window/popup_buttons/popup_button_left" : "/CANVAS/popup_window/popup_buttons/popup_button_right");

    // Raises the camera (if down), takes n photos, lowers it.
    static void TakePhotos(int n)
    {
        Play.Press("photo");
        for (int i = 0; i < n; i++) Play.Press("click");
        Play.Press("photo");
    }

    static void OpenNotebook()
    {
        Play.Press("notebook");
        Play.Wait(0.7f);
    }

    // From a new game, a photo taken with the view turned 45° off the world's axes and opened in the notebook.
    static GameObject FirstPhotoOpen()
    {
        NewGame();
        Play.MoveMouse(new Vector2(90, 0));
        TakePhotos(1);
        OpenNotebook();
        GameObject photo = Photos.allPhotos[0];
        Play.Click(photo);
        Play.Wait(0.5f);
        return photo;
    }

    // The photos the open notebook shows.
    static int[] Shown() => Enumerable.Range(0, Photos.allPhotos.Count).Where(i => Photos.allPhotos[i].activeInHierarchy).ToArray();

    // The leaflet rows (challenges) ticked.
    static bool[] Ticked() => Find(Rows).transform.Cast<Transform>().Select(r => r.Find("checkwin").GetComponent<MeshRenderer>().enabled).ToArray();

    // ---- C1 camera ----

    [Fact]
    public void C1_CameraEquipsFlashesAndTakesAPhotoIntoTheNotebook()
    {
        NewGame();
        // Before the survey is done (and without the cheat) the camera stays down.
        Config.Cheats.Console = false;
        Play.Press("photo");
        Assert.False(PhotoSystem.IsCameraOpen);
        Config.Cheats.Console = true;

        Play.Press("photo");
        Play.Wait(0.7f);
        Assert.True(PhotoSystem.IsCameraOpen);
        Assert.Equal(("PhotoCamera_VC", 9), (QHelpers.MainCamera.GetComponent<CinemachineBrain>().ActiveVirtualCamera.Name, Lens.Priority));
        Assert.True(Active(Frame));
        Play.Press("flash");
        Assert.True(Active(Frame + "flash_icon_glow"));

        // With the flash on the shot waits for the flash; the frame blinks; the photo goes to the notebook.
        Play.Press("click");
        Play.Frames(2);
        Assert.Single(Photos.allPhotos);
        Assert.True(Active("/CANVAS/CAMERACANVAS/take_pic_frame"));
        GameObject photo = Photos.allPhotos[0];
        var picture = (Texture2D)photo.transform.Find("polaroid_model").GetComponent<Renderer>().materials[1].mainTexture;
        Assert.Equal((512, 512), (picture.width, picture.height));
        Assert.Equal(Find(Mesh).transform, photo.transform.parent);
        Assert.Equal(0, photo.GetPhotoIdentifier().PhotoNumber);

        // Esc puts the camera away without opening the esc menu.
        Play.Press("escmenu");
        Play.Wait(0.6f);
        Assert.False(PhotoSystem.IsCameraOpen);
        Assert.False(ScreenManager.IsActive("escmenu"));
        Assert.False(Active(Frame));
        Assert.Equal(0, Lens.Priority);
    }

    [Fact]
    public void C1_CameraModesZoomFocusAndTilt()
    {
        NewGame();
        Play.Press("photo");
        Play.Wait(0.7f);
        Assert.Equal("Zoom", Text(Frame + "photomode_status/mode_text"));

        // Zoom: the wheel narrows the view by 10 degrees a step from where the lens is, eased.
        float wide = Lens.m_Lens.FieldOfView;
        Play.Press("next");
        Play.Wait(1.5f);
        Assert.InRange(Lens.m_Lens.FieldOfView, wide - 10.5f, wide - 9.5f);

        // A tap of sprint moves to Focus: the first wheel step turns depth of field on.
        Play.Press("sprint");
        Assert.Equal("Focus", Text(Frame + "photomode_status/mode_text"));
        var dof = Lens.GetComponent<Cinemachine.PostFX.CinemachinePostProcessing>().m_Profile.GetSetting<UnityEngine.Rendering.PostProcessing.DepthOfField>();
        Assert.False(dof.enabled.value);
        Play.Press("next");
        Assert.True(dof.enabled.value);

        // Filter is skipped: Tilt. The wheel tilts a degree a step; the level follows; holding sprint resets.
        Play.Press("sprint");
        Assert.Equal(CameraProMode.Mode.Tilt, CameraProMode.currentMode);
        Play.Press("previous");
        Play.Press("previous");
        Assert.Equal((2f, 2f), (Lens.m_Lens.Dutch, Find(Frame + "water_level").GetComponent<Slider>().value));
        Play.Hold("sprint");
        Play.Wait(0.6f);
        Play.Release("sprint");
        Assert.Equal((0f, CameraProMode.Mode.Tilt), (Lens.m_Lens.Dutch, CameraProMode.currentMode));

        // Lowering and raising the camera starts again from Zoom with depth of field off.
        Play.Press("photo");
        Play.Press("photo");
        Assert.Equal((CameraProMode.Mode.Zoom, false), (CameraProMode.currentMode, dof.enabled.value));
    }

    [Fact]
    public void C1_ChallengesTickTheirLeafletRowAndCountOnlyRows()
    {
        NewGame();
        Play.Press("photo");
        string[] seen = new string[4];
        bool[][] ticks = new bool[4][];
        string[] sights = { "welcome_machine", "arrow_tower", "boat", "seagull" };
        for (int i = 0; i < sights.Length; i++)
        {
            Play.Look("/PHOTO_SIGHTS/" + sights[i]);
            Play.Press("click");
            Play.Wait(0.6f);
            seen[i] = Active(Card) ? Text(Card + "photo_challenge_name_text") + " " + Text(Card + "check_container/number_text") + " " + Find(Card).GetComponent<Animation>().clip.name : "no card";
            ticks[i] = Ticked();
            Play.Wait(1.2f);
        }
        // Three rows (the survey machine is a Puzzle sight: no row). The first photo always ticks
        // the first row; the machine is only tagged on its photo.
        Assert.Equal(new[] { "seagull", "arrow_tower", "boat" }.Select(k => Texts.Get("interface_hints.tooltips." + k + "_title")),
            Find(Rows).transform.Cast<Transform>().Select(r => r.Find("text").GetComponent<TextMeshPro>().text));
        Assert.Equal("Seagull (1/3) photo_challenge_awake", seen[0]);
        Assert.Equal(new[] { true, false, false }, ticks[0]);
        Assert.True(Photos.allPhotos[0].transform.Find("category/Puzzle").GetComponent<MeshRenderer>().enabled);
        Assert.Equal("Arrow tower (2/3) photo_challenge_awake", seen[1]);
        Assert.Equal("Boat (3/3) photo_challenge_zone_done", seen[2]);
        Assert.Equal(new[] { true, true, true }, ticks[2]);
        // A sight already ticked shows no card, but the photo is still tagged.
        Assert.Equal("no card", seen[3]);
        Assert.True(Photos.allPhotos[3].transform.Find("category/Animal").GetComponent<MeshRenderer>().enabled);
    }

    // ---- C2 notebook ----

    [Fact]
    public void C2_NotebookPagesHoldFourThenEightPhotosAndDeleteOnTheLastPageGoesBack()
    {
        NewGame();
        TakePhotos(13);
        OpenNotebook();
        Assert.True(ScreenManager.IsActive("notebook"));
        Assert.Equal(15, Find(Cams + "NotebookCamera_VC").GetComponent<CinemachineVirtualCamera>().Priority);
        // Page 1 holds photos 0-3 beside the leaflet, every later page eight.
        Assert.Equal("1/3", Page);
        Assert.Equal(new[] { 0, 1, 2, 3 }, Shown());
        Play.Press("right");
        Play.Wait(0.8f);
        Assert.Equal("2/3", Page);
        Assert.Equal(Enumerable.Range(4, 8), Shown());

        // A drag from the notebook's corner to the right turns the page too.
        Play.Drag(Mesh + "next_button", Mesh + "drag_colliders/drag_right");
        Play.Wait(0.8f);
        Assert.Equal("3/3", Page);
        Assert.Equal(new[] { 12 }, Shown());
        // No page past the last.
        Play.Press("right");
        Assert.Equal(2, Photos.pageCount);

        // Deleting asks first; cancelled, the photo stays.
        Play.Click(Photos.allPhotos[12]);
        Play.Wait(0.5f);
        Assert.Equal((12, true), (Photos.ActivePhoto, Active(Canvas)));
        Play.Click(Canvas + "delete_button");
        Assert.Equal("Delete this photo?", Text("/CANVAS/popup_window/popup_text"));
        Confirm(false);
        Assert.Equal(13, Photos.allPhotos.Count);
        // Confirmed, the only photo of the last page goes and the notebook is back on page 2 of 2.
        Play.Click(Canvas + "delete_button");
        Confirm(true);
        Play.Wait(0.5f);
        Assert.Equal(12, Photos.allPhotos.Count);
        Assert.Equal("2/2", Page);
        Assert.Equal(Enumerable.Range(4, 8), Shown());
        Assert.Equal(Enumerable.Range(0, 12), Photos.allPhotos.Select(p => p.GetPhotoIdentifier().PhotoNumber));
        Play.Press("left");
        Play.Wait(1.1f);
        Assert.Equal("1/2", Page);
        Assert.Equal(new[] { 0, 1, 2, 3 }, Shown());

        // The notebook key closes it; the camera cannot be raised over it.
        Play.Press("notebook");
        Assert.False(ScreenManager.IsActive("notebook"));
        OpenNotebook();
        Play.Press("photo");
        Assert.False(PhotoSystem.IsCameraOpen);

        // Once the leaflet the notebook hint opens is out, an exit puts back an inspected addon and
        // keeps the notebook open; the next exit leaves it.
        Play.Wait(0.4f);
        Play.Click(Mesh + "notebook_front/book_inside_left/zeropage_container/addon_container/ferry_ticket");
        Play.Wait(0.5f);
        Play.Click(Book + "exit_colliders/exit_top");
        Play.Wait(0.5f);
        Assert.Equal((-1, true), (Photos.ActivePhoto, ScreenManager.IsActive("notebook")));
        Play.Click(Book + "exit_colliders/exit_top");
        Assert.False(ScreenManager.IsActive("notebook"));
    }

    [Fact]
    public void C2_PhotosAndDrawingsAreSavedWithTheSlotAndLoadedBack()
    {
        NewGame();
        TakePhotos(2);
        OpenNotebook();
        Play.Click(Photos.allPhotos[1]);
        Play.Wait(0.5f);
        Play.Click(Sketch + "toggle");
        Play.Look(Photos.allPhotos[1]);
        Play.Hold("click");
        Play.MoveMouse(new Vector2(8, 4));
        Play.Release("click");
        Play.Click(Sketch + "toggle");
        string[] ids = Photos.allPhotos.Select(p => p.GetPhotoIdentifier().ID).ToArray();
        Play.Press("notebook");

        // Saved from the esc menu into a new slot.
        SaveInEscMenu();
        string saves = Path.Combine(Session.DataPath, "Saved Games");
        // Photos go to the shared notebook folder once; drawings (blank ones are not kept) with the slot.
        Assert.Equal(ids.Select(id => id + ".png").OrderBy(f => f), Directory.GetFiles(Path.Combine(saves, "notebook")).Select(Path.GetFileName).OrderBy(f => f));
        Assert.Equal(new[] { ids[1] + ".drawing.png" }, Directory.GetFiles(Path.Combine(saves, "Slot1", "drawings")).Select(Path.GetFileName));

        // Quit, start again, Continue: the photos come back in order with the drawing, the row ticked.
        Continue();
        Assert.Equal(ids, Photos.allPhotos.Select(p => p.GetPhotoIdentifier().ID));
        var drawing = (Texture2D)Photos.allPhotos[1].transform.Find("polaroid_lineholder_final").GetComponent<Renderer>().materials[0].mainTexture;
        Assert.Contains(Color.red, drawing.pixels);
        Assert.Equal(Texture2D.blackTexture, Photos.allPhotos[0].transform.Find("polaroid_lineholder_final").GetComponent<Renderer>().materials[0].mainTexture);
        Assert.Equal(new[] { true, false, false }, Ticked());
    }

    // ---- C3 draw and write ----

    [Fact]
    public void C3_DrawEraseWriteAndClearOnAPhoto()
    {
        GameObject photo = FirstPhotoOpen();
        LineGenerator lines = Lines(0);
        Assert.False(lines.enabled);

        // The sketch toggle starts drawing: the line camera sits on the photo; a colour and a size.
        Play.Click(Sketch + "toggle");
        Assert.True(PhotoInteractionCanvasHandler.IsDrawing && lines.enabled);
        Assert.Equal(photo.transform, PhotoSystem.lineRendererCamera.transform.parent);
        Play.Click(Picker + "color_picker_colors/blue_color");
        Play.Slide(Picker + "size_slider", 3);
        Play.Look(photo);
        Play.Hold("click");
        LineRenderer stroke = lines.GetComponentInChildren<LineRenderer>();
        Assert.Equal((Color.blue, 0.003f), (stroke.material.color, stroke.startWidth));
        Play.MoveMouse(new Vector2(8, 4));
        Play.Release("click");
        // A released stroke is baked into the drawing underneath.
        Assert.Null(lines.GetComponentInChildren<LineRenderer>());
        Assert.True(lines.PreviousHolder.enabled);

        // The eraser draws pure green three times as wide; a locked colour cannot be picked.
        Play.Click(Picker + "eraser_tool");
        Play.Click(Picker + "color_picker_colors/gold_color_locked");
        Play.Hold("click");
        Assert.Equal(new Color(0, 1, 0), lines.GetComponentInChildren<LineRenderer>().material.color);
        Assert.Equal(0.009f, lines.GetComponentInChildren<LineRenderer>().startWidth, 5);
        Play.Release("click");

        // Writing: a label in the last marker colour (not the eraser's) follows the typing; a click places it.
        Play.Click(Picker + "write_tool");
        Assert.True(Photos.IsTypingToCurrentPhoto());
        Play.Type("harbour");
        TextMeshPro label = lines.GetComponentInChildren<TextMeshPro>();
        Assert.Equal(("harbour", Color.blue), (label.text, label.color));
        Play.Press("click");
        Assert.False(Photos.IsTypingToCurrentPhoto());

        // Toggled off, the drawing is final and the photo's saved drawing holds the stroke.
        Play.Click(Sketch + "toggle");
        Assert.True(lines.FinalHolder.enabled);
        var saved = new Texture2D(2, 2);
        saved.LoadImage(photo.GetPhotoIdentifier().drawingTexture);
        Assert.Contains(Color.blue, saved.pixels);

        // Clear asks first, then wipes strokes, labels and the drawing.
        Play.Click(Sketch + "toggle");
        Play.Click(Picker + "clear_button");
        Assert.Equal("Clear the drawing on this photo?", Text("/CANVAS/popup_window/popup_text"));
        Confirm(true);
        Play.Frames(2);
        Assert.Equal(0, lines.transform.childCount);
        Assert.Equal(Texture2D.blackTexture, lines.FinalHolder.material.mainTexture);
        Assert.True(photo.GetPhotoIdentifier().drawingTexture.Length < 1000);

        // Esc drops a label still being written; the next Esc closes the notebook.
        Play.Click(Picker + "write_tool");
        Play.Type("x");
        Play.Press("escmenu");
        Assert.False(Photos.IsTypingToCurrentPhoto());
        Assert.Null(lines.GetComponentInChildren<TextMeshPro>());
        Assert.True(ScreenManager.IsActive("notebook"));
        Play.Press("escmenu");
        Assert.False(ScreenManager.IsActive("notebook") || ScreenManager.IsActive("escmenu"));
    }

    // ---- C4 photo in hand ----

    [Fact]
    public void C4_PhotoInHandZoomsAndEscPutsItAway()
    {
        GameObject photo = FirstPhotoOpen();
        Play.Click(Canvas + "hand_button");
        Play.Wait(0.3f);
        // The notebook closes and the hand holds this photo.
        Assert.False(ScreenManager.IsActive("notebook"));
        GameObject hand = Find(Hands);
        Assert.True(hand.activeSelf);
        const string held = "emily_hand_left_container/emily_left_hand_pivot/emily_hand_left_joints/left_elbow/left_wrist/polaroid_transform_container/polaroid_transform/polaroid_model";
        Assert.Same(photo.transform.Find("polaroid_model").GetComponent<Renderer>().materials[1].mainTexture,
            hand.transform.Find(held).GetComponent<Renderer>().materials[1].mainTexture);
        Play.Press("photo_hand_inspect");
        Assert.True(hand.GetComponent<Animator>().GetBool("ZOOM"));
        // Esc puts it away (hidden after its animation) and does not open the menu; the next Esc does.
        Play.Press("escmenu");
        Play.Wait(1.1f);
        Assert.False(hand.activeSelf);
        Assert.False(ScreenManager.IsActive("escmenu"));
        Play.Press("escmenu");
        Assert.True(ScreenManager.IsActive("escmenu"));
    }

    // ---- C5 reading, and an outside photo ----

    [Fact]
    public void C5_AReadableShowsItsTranslatedLinesAndThePhotoKeyTakesAnOutsidePhoto()
    {
        NewGame();
        const string notice = "/READABLES/landing_notice/";
        Assert.All(new[] { 0, 1, 2 }, i => Assert.False(Find(notice + "line_" + i).GetComponent<TMP_Text>().enabled));
        Play.Interact(notice);
        Play.Wait(0.6f);
        Assert.True(ScreenManager.IsActive("inspect_handler"));
        Assert.Equal(new[] { "Notice", "Visitors must register at the visa office.", "The last ferry leaves at sunset." },
            new[] { 0, 1, 2 }.Select(i => Find(notice + "line_" + i).GetComponent<TMP_Text>()).Where(t => t.enabled).Select(t => t.text));

        // With a screen in front the camera stays down and the photo key takes the picture outside it.
        Play.Press("photo");
        Assert.False(PhotoSystem.IsCameraOpen);
        Assert.Single(Photos.allPhotos);
        Assert.True(Active("/CANVAS/CAMERACANVAS/take_pic_frame"));

        // Put back, the lines hide again.
        Play.Press("free_mouse");
        Play.Wait(0.6f);
        Assert.False(Find(notice + "line_0").GetComponent<TMP_Text>().enabled);
    }
}
