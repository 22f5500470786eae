using System.Collections.Generic;
using CMF;
using UnityEngine;

/// <summary>
/// The player's movement, look and crouch. Control turns movement, crouch, look and the world's
/// interaction off while a screen is in front; each cause of slowing keeps its own factor, so one
/// ending leaves the others.
/// </summary>
public static class PlayerControl
{
    public static Crouch Crouch;
    static bool inControl;
    static List<float> slowdowns = new List<float>();
    static float defaultSpeed;

    static AdvancedWalkerController walker => QHelpers.Player.GetComponent<AdvancedWalkerController>();

    public static void Start()
    {
        Crouch = new Crouch();
        new Trampoline();
        slowdowns.Clear();
        defaultSpeed = walker.movementSpeed;
    }

    public static void Update()
    {
        if (inControl) Crouch.Update();
    }

    public static void Control(bool active)
    {
        inControl = active;
        // Flight keeps walking off.
        walker.enabled = active && !QHelpers.Player.GetComponent<FreeFlight>().Flying;
        // The world's slots wait behind a screen; a close-up's own slots are CineManager's.
        InteractIndicator.Overridden = !active;
        // A screen in front puts the photo camera away; its key then takes an outside photo.
        PhotoSystem.Overridden = !active;
        // Free mouse keeps the cursor once the screen goes.
        CursorLock.LockCursor(active && !FreeMouse.Active);
    }

    public static void SlowPlayer(bool slow, float factor)
    {
        if (slow && !slowdowns.Contains(factor))
        {
            slowdowns.Add(factor);
        }
        else if (!slow)
        {
            slowdowns.Remove(factor);
        }

        float speed = defaultSpeed;
        foreach (float f in slowdowns)
        {
            speed *= f;
        }
        walker.movementSpeed = speed;
    }

    public static PlayerDTO SaveGame()
    {
        return new PlayerDTO
        {
            Position = QHelpers.Player.transform.position,
            CameraAngles = QHelpers.CameraControllerTransform.localEulerAngles,
            Crouching = Crouch.Active
        };
    }

    public static void LoadGame(PlayerDTO dto)
    {
        QHelpers.Player.transform.position = dto.Position;
        QHelpers.CameraControllerTransform.localEulerAngles = dto.CameraAngles;
        QHelpers.ResetCameraRotation();
        Crouch.LoadCrouching(dto.Crouching);
    }
}
