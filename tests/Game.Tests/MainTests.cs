/*
 * Plays the main scene's sandbox through the host's input helpers and checks the core mechanics:
 * the scene's start and save files, interact and walk-in triggers with their responses, item
 * pickup and selection, inspection, close-up camera views, drag slots, the free mouse, player
 * movement, and save and load. Each test begins with NewGame, sets trigger flags or static Config
 * switches where a rule needs them, then asserts on component state read by hierarchy path.
 * Dispose turns those Config switches off again so none leaks into the next test. Sound checks
 * compare counts of started FMOD events before and after an action, because the record grows for
 * the whole session.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cinemachine;
using CMF;
using GameHost;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using Xunit;
using static Session;

/// <summary>
/// Jobs B1-B9: the main scene's start and the player in the world, played on the main scene's
/// sandbox (examples/Host/Stage.Main.cs), and the trigger and inventory rules they rest on.
/// </summary>
public class MainTests : GameTest
{
    /// <summary>
    /// Desk is built on Box, so desk paths sit under the sandbox.
    /// </summary>
    const string Box = "/INTERACTABLES/SANDBOX/", Desk = Box + "desk/", Zones = "/INTERACTABLES/ZONES/";
    const string Cams = "/PLAYER/CameraRoot/CameraControls/camera_bob_container/";
    /// <summary>
    /// Slots ends in inventory_slot_; tests append the slot index and a child name.
    /// </summary>
    const string Slots = Cams + "3D_CANVAS/inventory/inventory_slots/inventory_slot_";

    public override void Dispose()
    {
        base.Dispose();
        // Config is static, so every switch a test can turn on is cleared here after the base
        // teardown.
        Config.DevModes.NoItemSelect = Config.Cheats.DevTriggers = Config.Cheats.Flying = Config.Cheats.Console = false;
    }

    static GameObject Find(string path) => Play.Find(path);
    static T Get<T>(string path) => Find(path).GetComponent<T>();
    static Transform Eyes => QHelpers.MainCamera.transform;
    static int Started(string path) => FMODUnity.RuntimeManager.Started.Count(r => r.Path == path);

    [Fact]
    public void B1_NewGameStartsTheMainScene()
    {
        NewGame();

        // The main scene is loaded and no load scene remains.
        Assert.True(QHelpers.MainScene && !QHelpers.LoadScene);
        foreach (string screen in new[] { "escmenu", "inventory", "notebook", "console", "cinemanager", "cutscene", "inspect_handler" })
            Assert.True(ScreenManager.SubscriptionExists(screen), screen);
        Assert.NotNull(PuzzleManager.GetPuzzle<SurveyPuzzle>());
        Assert.NotNull(PuzzleManager.GetPuzzle<LandingMapInteractionsPuzzle>());
        // The player has control: walking, look with a locked cursor, no screen up.
        Assert.True(Get<AdvancedWalkerController>("/PLAYER").enabled && CursorLock.IsLocked && !ScreenManager.SomethingActive);
        // With no screen up, the brain's live camera is the main virtual camera.
        Assert.Equal("MainCamera_VC", QHelpers.MainCamera.GetComponent<CinemachineBrain>().ActiveVirtualCamera.Name);

        Persistence.GetInstance.Autosave();
        // One frame lets the autosave write its files before they are checked.
        Play.Frames();
        string slot = Path.Combine(Session.DataPath, "Saved Games", "Slot0");
        foreach (string file in new[] { "save_metadata.json", "prirerex_save.json", "screen.png" })
            Assert.True(File.Exists(Path.Combine(slot, file)), file);
        // Triggers registered at Program.start are saved by path.
        Assert.Contains("\"" + Box + "toggle_slot\"", File.ReadAllText(Path.Combine(slot, "prirerex_save.json")));
        NoErrors();
    }

    [Fact]
    public void B2_InteractRunsEachKindOfResponse()
    {
        NewGame();
        GameObject lamp = Find(Box + "lamp");
        // The toggle slot hides the lamp, and a second press reverses it, showing the lamp again.
        Play.Interact(Box + "toggle_slot");
        Assert.False(lamp.activeSelf);
        Play.Press("interact");
        Assert.True(lamp.activeSelf);

        Animation door = Get<Animation>(Box + "door");
        Play.Interact(Box + "door_slot");
        // The door clip plays forward at speed 1; after it ends, the next press reverses it by
        // playing the same clip at speed -1.
        Assert.True(door.IsPlaying("door_open") && door["door_open"].speed == 1);
        Play.Wait(0.6f);
        Play.Press("interact");
        Assert.Equal(-1, door["door_open"].speed);

        Play.Interact(Box + "radio_slot");
        Assert.True(Get<AudioSource>(Box + "radio").isPlaying);
        // Looking from the radio to the bell moves the close indicator from one to the other.
        Play.Look(Box + "bell_slot");
        Animation bellDot = Get<Animation>("/CANVAS/interact_indicators/slot_indicator_bell_slot");
        Animation radioDot = Get<Animation>("/CANVAS/interact_indicators/slot_indicator_radio_slot");
        Assert.Equal(1, bellDot["slot_indicator_dot_to_hand"].speed);
        Assert.Equal(-1, radioDot["slot_indicator_dot_to_hand"].speed);
        int bells = Started("event:/SANDBOX/bell");
        Play.Press("interact");
        Assert.Equal(bells + 1, Started("event:/SANDBOX/bell"));
        // Pressing on the bell both rings it and plays its indicator's click animation.
        Assert.True(bellDot.IsPlaying("slot_indicator_hand_click"));
        // A second trigger on the same bell rings it once too.
        Play.Interact(Box + "bell_rope_slot");
        Assert.Equal(bells + 2, Started("event:/SANDBOX/bell"));

        int calls = 0;
        // AddSimpleResponse attaches a forward and a reverse action; one interact runs the forward
        // one, so calls goes from 0 to 1.
        Get<InteractTrigger>(Box + "proxy_slot").AddSimpleResponse(() => calls++, () => calls--);
        Play.Interact(Box + "proxy_slot");
        Assert.Equal(1, calls);

        // The lock needs the key selected (without it, it rattles), and keeps it: the key leaves
        // the inventory.
        InteractTrigger lockSlot = Get<InteractTrigger>(Box + "lock_slot");
        // Without the key the lock stays off and only rattles.
        Play.Interact(Box + "lock_slot");
        Assert.False(lockSlot.on);
        Assert.True(Get<Animation>(Box + "lock").IsPlaying("lock_rattle"));
        // The key becomes the selected item as soon as it is picked up, since it is the only one.
        Play.Interact("/OBTAINABLES/beach_tower_key");
        Play.Interact(Box + "lock_slot");
        Assert.True(lockSlot.on && Get<Animation>(Box + "lock").IsPlaying("lock_open"));
        // Opening the lock uses up the key, leaving the inventory empty.
        Assert.Equal(0, Inventory.ItemCount);

        // Drag mode: hold on the lever and sweep onto its drag target.
        Play.Drag(Box + "lever_slot", Box + "lever_drag");
        Assert.True(Get<InteractTrigger>(Box + "lever_slot").on && Get<Animation>(Box + "lever").IsPlaying("lever_pull"));
        NoErrors();
    }

    [Fact]
    public void B3_WalkInZones()
    {
        NewGame();
        WalkIntoTrigger walk = Get<WalkIntoTrigger>(Zones + "walk_zone");
        int entries = 0;
        walk.AddSimpleResponse(() => entries++, () => entries--);
        // Walking in against the zone's forward nothing fires; turning round inside fires once.
        walk.MaxHorizontalAngle = 45;
        Play.Walk(Zones + "walk_zone", true);
        Assert.Equal(0, entries);
        // Turning inside the zone brings the facing within the limit, and the zone fires once.
        Play.Look(Box + "toggle_slot");
        Assert.Equal(1, entries);
        Assert.False(Find(Zones + "walk_light").activeSelf);
        Play.Walk(Zones + "walk_zone", false);
        // Leaving reverses the zone: the counter drops back to 0 and the light comes back on.
        Assert.Equal(0, entries);
        Assert.True(Find(Zones + "walk_light").activeSelf);

        Animation gate = Get<Animation>(Zones + "gate");
        Play.Walk(Zones + "area_zone", true);
        Assert.True(gate.IsPlaying("gate_open") && gate["gate_open"].speed == 1);
        Play.Wait(0.6f);
        Play.Walk(Zones + "area_zone", false);
        // Leaving the area zone plays the gate clip backwards.
        Assert.Equal(-1, gate["gate_open"].speed);

        Play.Walk(Zones + "sign_zone", true);
        // Inside, only the inside sign is active; outside, only the outside sign.
        Assert.True(Find(Zones + "inside_sign").activeSelf && !Find(Zones + "outside_sign").activeSelf);
        Play.Walk(Zones + "sign_zone", false);
        Assert.True(!Find(Zones + "inside_sign").activeSelf && Find(Zones + "outside_sign").activeSelf);

        // Fast travel: fade out, teleport turned to the target's heading, fade in.
        Func<float> exposure = () => Get<UnityEngine.Rendering.PostProcessing.PostProcessVolume>("/POST_PROCESSING_VOLUMES/forest_day_post_processing_layer_volume_GLOBAL")
            .profile.GetSetting<UnityEngine.Rendering.PostProcessing.ColorGrading>().postExposure.value;
        Play.Walk(Zones + "travel_zone", true);
        Play.Wait(1.1f);
        // After 1.1 s the player stands on the target at (10, 0, 10), turned to its 90-degree
        // heading, while the screen is still dark below -5 exposure.
        Assert.Equal(new Vector3(10, 0, 10), QHelpers.Player.transform.position);
        Assert.Equal(90, QHelpers.CameraControllerTransform.localEulerAngles.y, 1);
        Assert.True(exposure() < -5);
        Play.Wait(1f);
        // One second later the fade-in has brought exposure back to 0.
        Assert.Equal(0, exposure(), 3);

        // The trampoline: jumps on the net bounce higher, more so right after a bounce.
        AdvancedWalkerController walker = Get<AdvancedWalkerController>("/PLAYER");
        // Places the player at the landing platform, by the trampoline net.
        QHelpers.Player.transform.position = new Vector3(46, 1, -285);
        Play.Walk("/ZONE_OBJECTS/LANDING_PLATFORM/player_bounce_zone", true);
        Play.Press("jump");
        // A jump on the net uses 14 instead of the normal 10, and the net's animation plays.
        Assert.Equal(14, walker.jumpSpeed, 3);
        Assert.True(Get<Animation>("/ZONE_OBJECTS/LANDING_PLATFORM/landing_platform/landing_platform/landing_platform_new/landing_platform_net_1").isPlaying);
        Play.Wait(0.6f);
        Play.Press("jump");
        // Jumping again within 0.6 s of a bounce raises the speed further, from 14 to 18.5.
        Assert.Equal(18.5f, walker.jumpSpeed, 3);
        Play.Walk("/ZONE_OBJECTS/LANDING_PLATFORM/player_bounce_zone", false);
        Play.Wait(0.6f);
        Play.Press("jump");
        // After leaving the bounce zone, jumps go back to the normal speed of 10.
        Assert.Equal(10, walker.jumpSpeed, 3);
        NoErrors();
    }

    [Fact]
    public void B4_PickUpSelectAndEquipItems()
    {
        NewGame();
        Play.Interact("/OBTAINABLES/beach_tower_key");
        Play.Interact("/OBTAINABLES/petrol_can");
        Assert.False(Find("/OBTAINABLES/petrol_can").activeSelf);
        // Pickups are recorded by path, which lets them stay gone after a load.
        Assert.True(ObtainablePersistence.HasBeenObtained("/OBTAINABLES/petrol_can"));
        // The new pickup becomes the active item, and its display name is shown.
        Assert.Equal("petrol_can", Inventory.ActiveItem);
        Assert.Equal("Empty petrol can", Get<UnityEngine.UI.Text>("/CANVAS/selected_item/item_name").text);
        Assert.True(Get<Animation>("/CANVAS/pickup_notification").isPlaying);
        Play.Press("next");
        // next moves from petrol_can to old_key, the order in which the pickup inserted them.
        Assert.Equal("old_key", Inventory.ActiveItem);
        Play.Press("previous");
        Assert.Equal("petrol_can", Inventory.ActiveItem);

        // The 3D inventory: hovering a slot names its item, clicking inspects it, closing equips it.
        Play.Press("inventory");
        Assert.True(ScreenManager.IsActive("inventory") && Find(Cams + "3D_CANVAS/inventory").activeSelf);
        // Opening the inventory raises its camera to priority 7 and stops the walker.
        Assert.Equal(7, Get<CinemachineVirtualCamera>(Cams + "inventory_camera_VC").Priority);
        Assert.False(Get<AdvancedWalkerController>("/PLAYER").enabled);
        // Slot 1 holds old_key, as the list is [petrol_can, old_key].
        Play.Look(Slots + "1/inventory_slot_collider");
        Assert.Equal("Old key", Get<UnityEngine.UI.Text>("/CANVAS/inventory_item_name").text);
        Play.Click(Slots + "1/inventory_slot_collider");
        Assert.True(Get<InspectHandler>(Slots + "1/inventory_slot_item/old_key").isActive);
        // Closing after an inspection equips the inspected item.
        Play.Press("inventory");
        Play.Wait(0.4f);
        Assert.False(ScreenManager.SomethingActive || Find(Cams + "3D_CANVAS/inventory").activeSelf);
        Assert.True(Get<AdvancedWalkerController>("/PLAYER").enabled);
        Assert.Equal("old_key", Inventory.ActiveItem);

        // The in-game menu key reopens the last tab; the bar's close button closes it.
        Play.Press("ingame_menu");
        Assert.True(ScreenManager.IsActive("inventory"));
        Assert.Equal(1, Get<Animation>("/CANVAS/ingame_menu_buttons")["ingame_menu_open"].speed);
        Play.Click("/CANVAS/ingame_menu_buttons/close_button");
        Assert.False(ScreenManager.SomethingActive);
        NoErrors();
    }

    [Fact]
    public void B5_InspectPickUpTurnZoomPutBack()
    {
        NewGame();
        GameObject card = Find(Box + "postcard");
        Vector3 rest = card.transform.position;
        int sounds = Started("event:/SYSTEMS/inspectSounds");
        Play.Interact(Box + "postcard");
        Play.Wait(0.5f);
        Assert.True(ScreenManager.IsActive("inspect_handler") && !CursorLock.IsLocked);
        // The inspect camera takes priority 10, above the inventory camera's 7.
        Assert.Equal(10, Get<CinemachineVirtualCamera>(Cams + "inspect_camera_VC").Priority);
        Assert.True(Started("event:/SYSTEMS/inspectSounds") > sounds);
        float distance = Vector3.Distance(card.transform.position, Eyes.position);
        // The card is held 0.284 from the eyes, to two decimals.
        Assert.Equal(0.284f, distance, 2);

        Quaternion turned = card.transform.rotation;
        Play.Look(card);
        // Holding interact on the card and moving the mouse 40 px turns it by more than a degree.
        Play.Hold("interact");
        Play.MoveMouse(new Vector2(40, 0));
        Play.Release("interact");
        Assert.True(Quaternion.Angle(turned, card.transform.rotation) > 1);

        // next zooms in, bringing the card at least 2 cm closer.
        Play.Press("next");
        Assert.True(Vector3.Distance(card.transform.position, Eyes.position) < distance - 0.02f);

        // free_mouse puts the card back within 1 mm of where it lay, and gives control back to the
        // player.
        Play.Press("free_mouse");
        Play.Wait(0.5f);
        Assert.True((card.transform.position - rest).magnitude < 0.001f);
        Assert.False(ScreenManager.SomethingActive);
        Assert.True(CursorLock.IsLocked && !FreeMouse.Active);
        NoErrors();
    }

    [Fact]
    public void B6_CloseUpViews()
    {
        NewGame();
        CineCamera desk = Get<CineCamera>(Desk + "desk_CINECAM/desk_zoom_slot");
        CineCamera shelf = Get<CineCamera>(Desk + "shelf_CINECAM/shelf_zoom_slot");
        Func<string> live = () => QHelpers.MainCamera.GetComponent<CinemachineBrain>().ActiveVirtualCamera.Name;
        Play.Interact(Box + "desk_sign");
        // One frame lets the Cinemachine brain switch to the desk camera.
        Play.Frames();
        Assert.True(desk.IsActive && ScreenManager.IsActive("cinemanager"));
        Assert.Equal("desk_vcamera", live());
        Assert.True(FreeMouse.Active && !CursorLock.IsLocked);
        Assert.True(Find("/CANVAS/panel_navigation/left_nav_button").activeSelf && Find("/CANVAS/panel_navigation/right_nav_button").activeSelf);

        // Inside, the freed cursor clicks what it points at.
        Play.Interact(Desk + "drawer_slot");
        Assert.True(Get<InteractTrigger>(Desk + "drawer_slot").on);

        // Left goes from the desk to the shelf, where the left button hides because the shelf has
        // nothing further to the left.
        Play.Click("/CANVAS/panel_navigation/left_nav_button");
        Assert.True(shelf.IsActive && !desk.IsActive);
        Play.Frames();
        Assert.Equal("shelf_vcamera", live());
        Assert.False(Find("/CANVAS/panel_navigation/left_nav_button").activeSelf);
        Play.Click("/CANVAS/panel_navigation/right_nav_button");
        Assert.True(desk.IsActive && !shelf.IsActive);

        // Leaving is refused while a blocking animation plays.
        Animation door = Get<Animation>(Box + "door");
        // Any animation in BlockingAnimations keeps the view from being left while it plays.
        desk.BlockingAnimations.Add(door);
        door.Play("door_open");
        Play.Press("free_mouse");
        Assert.True(desk.IsActive);
        // After 0.6 s the door clip has ended, and the next free_mouse leaves the view.
        Play.Wait(0.6f);
        Play.Press("free_mouse");
        Play.Frames();
        Assert.False(desk.IsActive || ScreenManager.SomethingActive);
        Assert.Equal("MainCamera_VC", live());
        Assert.True(CursorLock.IsLocked && !FreeMouse.Active);
        // The entering trigger was reversed on leaving, so the next press enters again. The board
        // view keeps the cursor captured.
        Play.Interact(Box + "desk_sign");
        Assert.True(desk.IsActive);
        Play.Click("/CANVAS/panel_navigation/right_nav_button");
        // Right from the desk leaves it for a view in which the cursor stays locked.
        Assert.True(CursorLock.IsLocked && !desk.IsActive);
        NoErrors();
    }

    [Fact]
    public void B7_DragSlotsReportDirection()
    {
        NewGame();
        var got = new List<bool>();
        // The slot's callback receives true for a drag up and false for a drag down.
        DragManager.AddSlot(Find(Desk + "dial/dial_slot"), up => got.Add(up));
        Play.Interact(Box + "desk_sign");
        Play.Frames();

        Play.Look(Desk + "dial/dial_slot");
        Play.Hold("interact");
        Assert.True(DragManager.IsDragging());
        Play.Look(Desk + "dial/drag_colliders/up_collider");
        Assert.Equal(new[] { true }, got);
        // Reaching the up collider reports once and ends the drag.
        Assert.False(DragManager.IsDragging());
        Play.Release("interact");

        Play.Drag(Desk + "dial/dial_slot", Desk + "dial/drag_colliders/down_collider");
        Assert.Equal(new[] { true, false }, got);

        // Releasing before the pointer reaches a direction cancels the drag.
        Play.Look(Desk + "dial/dial_slot");
        Play.Hold("interact");
        // Releasing on the slot itself cancels the drag, so a later look at the up collider adds
        // nothing and two results remain.
        Play.Release("interact");
        Assert.False(DragManager.IsDragging());
        Play.Look(Desk + "dial/drag_colliders/up_collider");
        Assert.Equal(2, got.Count);
        NoErrors();
    }

    [Fact]
    public void B8_FreeMouseAndCursor()
    {
        NewGame();
        CameraController look = QHelpers.CamHolder.GetComponent<CameraController>();
        // Screen centre, used to bring the mouse back.
        Vector2 middle = new Vector2(Screen.width / 2, Screen.height / 2);
        Play.Press("free_mouse");
        // Freeing the mouse unlocks the cursor, disables the camera controller, and swaps the
        // crosshair for the hand indicator.
        Assert.True(FreeMouse.Active && !CursorLock.IsLocked && !look.enabled);
        Assert.True(Find("/CANVAS/interact_indicators/cursor_mouse_indicator_hand").activeSelf && !Find("/CANVAS/CROSSHAIRS/default").activeSelf);

        // At the left edge the view turns left and the edge lights up.
        Play.MoveMouse(new Vector2(-Screen.width, 0));
        Play.Wait(0.5f);
        // Within 0.5 s at the edge the yaw goes from 0 to between 300 and 320, a turn of 40 to 60
        // degrees to the left.
        Assert.InRange(QHelpers.CameraControllerTransform.localEulerAngles.y, 300, 320);
        Assert.Equal(1, Get<Animation>("/CANVAS/mouse_only_borders/left")["mouse_border_glow"].speed);
        // MoveMouse takes a delta, so the current position is subtracted to land on the middle.
        Play.MoveMouse(middle - Mouse.current.position.ReadValue());
        Play.Press("free_mouse");
        Assert.True(CursorLock.IsLocked && look.enabled && Find("/CANVAS/CROSSHAIRS/default").activeSelf);

        // In a close-up the pointer shows what is under it.
        Func<string, float> alpha = image => Get<UnityEngine.UI.Image>("/CANVAS/interact_indicators/cursor_mouse_indicator_hand/" + image).color.a;
        // Registering the dial as a drag slot makes it show the open hand instead of the dot.
        DragManager.AddSlot(Find(Desk + "dial/dial_slot"), up => { });
        Play.Interact(Box + "desk_sign");
        Play.Look(Desk + "drawer_slot");
        Play.Wait(0.2f);
        Assert.Equal(1, alpha("slot_indicator_dot"));
        Play.Look(Desk + "dial/dial_slot");
        Play.Wait(0.2f);
        Assert.Equal(1, alpha("slot_indicator_hand_open"));
        Assert.Equal(0, alpha("slot_indicator_dot"));
        Assert.Equal(0, alpha("slot_indicator_zoom"));
        // Moved to (5, 5), near a corner with nothing under it, the pointer shows the plain
        // cursor.
        Play.MoveMouse(new Vector2(5, 5) - Mouse.current.position.ReadValue());
        Play.Wait(0.2f);
        Assert.Equal(1, alpha("slot_indicator_cursor"));
        NoErrors();
    }

    [Fact]
    public void B9_PlayerMovesLooksCrouchesAndFlies()
    {
        NewGame();
        AdvancedWalkerController walker = Get<AdvancedWalkerController>("/PLAYER");
        Keyboard.current[Key.W].SetPressed(true);
        Play.Wait(0.5f);
        Keyboard.current[Key.W].SetPressed(false);
        Play.Frames();
        // 0.5 s at a walking speed of 7 covers about 3.5 along z.
        Assert.InRange(QHelpers.Player.transform.position.z, 3.3f, 3.7f);

        // Look: 10 px of mouse turn 5 degrees; at double sensitivity and inverted, 10 px up turn 10 down.
        Play.MoveMouse(new Vector2(10, 0));
        // At the default sensitivity, 10 px give 5 degrees, which is 0.5 degree per pixel.
        Assert.Equal(5, QHelpers.CameraControllerTransform.localEulerAngles.y, 1);
        InputManager.CameraSensitivity = 2;
        InputManager.InvertMouse = true;
        Play.MoveMouse(new Vector2(0, 10));
        // At sensitivity 2 this becomes 1 degree per pixel, and inverted, 10 px up pitch the view
        // 10 degrees down, a positive x angle.
        Assert.Equal(10, QHelpers.CameraControllerTransform.localEulerAngles.x, 1);

        // Crouch: held, then toggled; standing is refused inside the crouch zone. Each slowing
        // cause (crouching, the raised photo camera) keeps its own factor.
        Play.Hold("crouch");
        // Crouching halves the speed from 7 to 3.5.
        Assert.True(PlayerControl.Crouch.Active && walker.movementSpeed == 3.5f);
        Play.Release("crouch");
        Assert.False(PlayerControl.Crouch.Active);
        PlayerControl.Crouch.ToggleCrouching = true;
        Play.Press("crouch");
        Config.Cheats.Console = true;
        Play.Press("photo");
        // The raised photo camera adds its own factor of 0.9: 3.5 × 0.9 = 3.15.
        Assert.Equal(3.15f, walker.movementSpeed, 3);
        Play.Walk("/temporary_crouch_zone", true);
        Play.Press("crouch");
        Assert.True(PlayerControl.Crouch.Active);
        Play.Walk("/temporary_crouch_zone", false);
        Play.Press("crouch");
        Assert.False(PlayerControl.Crouch.Active);
        // Standing up removes only the crouch factor: 7 × 0.9 = 6.3, and lowering the camera
        // restores 7.
        Assert.Equal(6.3f, walker.movementSpeed, 3);
        Play.Press("photo");
        Assert.Equal(7, walker.movementSpeed);

        // Free flight (a cheat): Z takes off, movement follows the camera, Z lands.
        Config.Cheats.Flying = true;
        Play.Key(Key.Z);
        // While flying the walker is off.
        Assert.True(Get<FreeFlight>("/PLAYER").Flying && !walker.enabled);
        float y = QHelpers.Player.transform.position.y;
        Keyboard.current[Key.W].SetPressed(true);
        Play.Wait(0.2f);
        Keyboard.current[Key.W].SetPressed(false);
        Play.Key(Key.Z);
        // Flight follows the camera, which still pitches 10 degrees down from the earlier look, so
        // moving forward lowers the player.
        Assert.True(QHelpers.Player.transform.position.y < y - 0.1f && walker.enabled);
        NoErrors();
    }

    [Fact]
    public void AScreenInFrontKeepsTheWorldAndThePlayerStill()
    {
        NewGame();
        // With the esc menu up, neither interact nor crouch reaches the world.
        Play.Press("escmenu");
        Play.Wait(0.4f);
        Play.Interact(Box + "toggle_slot");
        Play.Hold("crouch");
        // The lamp stays on and crouch stays off, because the open menu takes the input.
        Assert.True(Find(Box + "lamp").activeSelf);
        Assert.False(PlayerControl.Crouch.Active);
        Play.Release("crouch");
        Play.Press("escmenu");
        Play.Wait(0.4f);

        // Inspecting from the 3D inventory, the first free_mouse puts the item back, the second
        // closes the inventory, and the player stays where it stood.
        Play.Interact("/OBTAINABLES/beach_tower_key");
        Vector3 start = QHelpers.Player.transform.position;
        Play.Press("inventory");
        // Slot 0 holds the key, the only item.
        Play.Click(Slots + "0/inventory_slot_collider");
        Play.Press("free_mouse");
        Assert.True(ScreenManager.IsActive("inventory"));
        Play.Press("free_mouse");
        Assert.False(ScreenManager.SomethingActive);
        // Neither press moved the player.
        Assert.Equal(start, QHelpers.Player.transform.position);

        // Flying, a screen's close leaves walking off.
        Config.Cheats.Flying = true;
        Play.Key(Key.Z);
        Play.Press("escmenu");
        Play.Wait(0.4f);
        Play.Press("escmenu");
        Play.Wait(0.4f);
        // Walking stays off after the menu closes, because flight is still on.
        Assert.False(Get<AdvancedWalkerController>("/PLAYER").enabled);
        NoErrors();
    }

    [Fact]
    public void B9_SaveAndLoadKeepPlayerTriggersAndPickups()
    {
        NewGame();
        Play.Interact("/OBTAINABLES/beach_tower_key");
        // Ordered triggers come back fired (the door too, reversed at the save), in their last
        // firing order (toggle, door, toggle again); the others take their saved state.
        foreach (string slot in new[] { "toggle_slot", "door_slot" }) Get<InteractTrigger>(Box + slot).OrderedSave = true;
        Play.Interact(Box + "toggle_slot");
        Play.Interact(Box + "door_slot");
        Play.Interact(Box + "toggle_slot");
        Play.Press("interact");
        // This second door interact reverses the door; it still comes back fired, as the door's
        // last forward firing was recorded.
        Play.Interact(Box + "door_slot");
        Play.Interact(Box + "radio_slot");
        // Toggle crouch, as the settings apply and store it.
        PlayerPrefs.SetInt("toggle_crouch", 1);
        PlayerPrefs.Save();
        PlayerControl.Crouch.ToggleCrouching = true;
        Play.Press("crouch");
        QHelpers.Player.transform.position = new Vector3(1, 0, 2);
        Play.Look(Box + "radio_slot");
        float yaw = QHelpers.CameraControllerTransform.localEulerAngles.y;

        // Saves through the esc menu and continues from that save.
        SaveInEscMenu();
        Continue();
        Assert.True(Persistence.GetInstance.LoadedGame);
        Assert.Equal(new Vector3(1, 0, 2), QHelpers.Player.transform.position);
        Assert.Equal(yaw, QHelpers.CameraControllerTransform.localEulerAngles.y, 1);
        Assert.True(PlayerControl.Crouch.Active);
        // The restored crouch brings back its 3.5 speed.
        Assert.Equal(3.5f, Get<AdvancedWalkerController>("/PLAYER").movementSpeed);
        Assert.False(Find("/OBTAINABLES/beach_tower_key").activeSelf);
        Assert.Equal("old_key", Inventory.ActiveItem);
        // The door fired forward at the second interact and the toggle last at the fourth press,
        // so the door comes first.
        Assert.Equal(new[] { Box + "door_slot", Box + "toggle_slot" }, TriggerPersistence.SaveGame().TriggerOrder);
        // The toggle is on again, so the lamp is hidden.
        Assert.True(Get<InteractTrigger>(Box + "toggle_slot").on && !Find(Box + "lamp").activeSelf);
        Assert.True(Get<InteractTrigger>(Box + "door_slot").on);
        Assert.True(Get<InteractTrigger>(Box + "radio_slot").on && !Get<InteractTrigger>(Box + "bell_slot").on);
        NoErrors();
    }

    [Fact]
    public void Trigger_NotHappeningCases()
    {
        NewGame();
        InteractTrigger trigger = Get<InteractTrigger>(Box + "door_slot");
        Animation door = Get<Animation>(Box + "door");
        // A disabled trigger ignores interaction, and the door does not play.
        trigger.enabled = false;
        Play.Interact(Box + "door_slot");
        Assert.False(trigger.on || door.isPlaying);
        trigger.enabled = true;

        // Not interruptable: a press while the door moves is ignored.
        trigger.Interruptable = false;
        Play.Press("interact");
        // The second press comes while the door is still moving and is ignored, so the trigger
        // stays on.
        Play.Press("interact");
        Assert.True(trigger.on);
        Play.Wait(0.6f);
        // After the clip ends, a press reverses the trigger as usual.
        Play.Press("interact");
        Assert.False(trigger.on);

        // Not repeatable: once fired, never again.
        trigger.Repeatable = false;
        Play.Wait(0.6f);
        // The trigger has already fired, so with Repeatable off the press does nothing.
        Play.Press("interact");
        Assert.False(trigger.on);

        // A dev trigger runs only with dev triggers on.
        Get<InteractTrigger>(Box + "toggle_slot").DevTrigger = true;
        Play.Interact(Box + "toggle_slot");
        // The first interact does nothing while dev triggers are off, so the lamp stays on.
        Assert.True(Find(Box + "lamp").activeSelf);
        Config.Cheats.DevTriggers = true;
        Play.Press("interact");
        Assert.False(Find(Box + "lamp").activeSelf);
        NoErrors();
    }

    [Fact]
    public void Trigger_WithoutPingPongFiresAgainAndStaysOn()
    {
        NewGame();
        // Without ping-pong the second press fires again (the proxy counts up twice).
        InteractTrigger trigger = Get<InteractTrigger>(Box + "proxy_slot");
        int calls = 0;
        trigger.AddSimpleResponse(() => calls++, () => calls--);
        trigger.PingPong = false;
        Play.Interact(Box + "proxy_slot");
        Play.Press("interact");
        // Each press runs the forward action: 0 to 1 to 2, and the trigger stays on.
        Assert.Equal(2, calls);
        Assert.True(trigger.on);

        // A walk-in zone reverses on leaving only when ping-pong.
        WalkIntoTrigger walk = Get<WalkIntoTrigger>(Zones + "walk_zone");
        walk.PingPong = false;
        Play.Walk(Zones + "walk_zone", true);
        Play.Walk(Zones + "walk_zone", false);
        // Without ping-pong, leaving does not reverse the zone, and the light stays off.
        Assert.True(walk.on && !Find(Zones + "walk_light").activeSelf);
        NoErrors();
    }

    [Fact]
    public void Inventory_InsertsAtSelectionAndChecksTheHeldItem()
    {
        NewGame();
        // [old_key] + petrol_can at 0 -> [petrol_can, old_key]; select old_key (1) + petrol_tube at 1.
        Play.Interact("/OBTAINABLES/beach_tower_key");
        Play.Interact("/OBTAINABLES/petrol_can");
        Play.Press("next");
        Play.Interact("/OBTAINABLES/petrol_tube_1");
        // ItemInSlot gives the item at each index, read here for slots 0 to 2.
        Assert.Equal(new[] { "petrol_can", "petrol_tube", "old_key" }, Enumerable.Range(0, 3).Select(Inventory.ItemInSlot));
        Assert.Equal("petrol_tube", Inventory.ActiveItem);

        // The lock wants the key, which is carried but not held; with NoItemSelect carrying is enough.
        Play.Interact(Box + "lock_slot");
        // The key is carried but petrol_tube is held, so the lock stays off.
        Assert.False(Get<InteractTrigger>(Box + "lock_slot").on);
        Config.DevModes.NoItemSelect = true;
        Play.Press("interact");
        // With NoItemSelect, carrying the key is enough, and it is used up.
        Assert.True(Get<InteractTrigger>(Box + "lock_slot").on);
        Assert.False(Inventory.HasItemAnywhere("old_key"));
        // Obtaining an unknown item id throws.
        Assert.Throws<Exception>(() => Inventory.Obtain("no_such_item"));
        NoErrors();
    }
}
