/*
 * Wraps Unity's cursor lock state: locking or confining the cursor, turning the camera controller
 * on or off outside the menu scene, and telling CrosshairAndCursor to swap its pointer.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class CursorLock
{
    public static bool IsLocked
    {
        get { return Cursor.lockState == CursorLockMode.Locked; }
    }

    public static void LockCursor(bool value)
    {
        // Unlocked means Confined, not None, so the cursor stays inside the window; the system
        // cursor is hidden in both cases.
        Cursor.lockState = value ? CursorLockMode.Locked : CursorLockMode.Confined; // (locked = true, confined = false)
        Cursor.visible = false; // (On = true, Off = false)

        if(!QHelpers.MenuScene)
        {
            QHelpers.CamHolder.GetComponent<CMF.CameraController>().enabled = value;
        }

        CrosshairAndCursor.FreeMouseSwitched();
    }

    public static Vector3 MousePosition
    {
        // While locked it reports the screen centre with integer division, e.g. (960, 540) on
        // 1920x1080.
        get { return IsLocked ? new Vector2(Screen.width / 2, Screen.height / 2) : Mouse.current.position.ReadValue(); }
    }
}
