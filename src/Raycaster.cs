using UnityEngine;

/// <summary>
/// The player's rays. They start at the main camera and go through the cursor, which is the
/// screen centre while the cursor is locked. Layers: "PLAYER" (the player's body), "drag" (the
/// planes drags are read on), "static" (scenery that hides interaction dots); "Ignore Raycast"
/// is skipped by all.
/// </summary>
public static class Raycaster
{
    const float SHORT_INTERACT_RANGE = 1f;
    const float DRAG_RANGE = 100f;
    /// <summary>
    /// Room needed above the player's feet to stand up.
    /// </summary>
    const float STANDING_HEIGHT = 2f;

    public static Ray PlayerRay()
    {
        return QHelpers.MainCamera.GetComponent<Camera>().ScreenPointToRay(CursorLock.MousePosition);
    }

    /// <summary>
    /// The solid, non-trigger collider looked at within interact range.
    /// </summary>
    public static bool InteractRay(out RaycastHit hit)
    {
        return Physics.Raycast(PlayerRay(), out hit, Config.Constants.InteractRange, solidMask(), QueryTriggerInteraction.Ignore);
    }

    /// <summary>
    /// As InteractRay, for things right in front of the camera such as the 3D inventory.
    /// </summary>
    public static bool ShortRangeInteractRay(out RaycastHit hit)
    {
        return Physics.Raycast(PlayerRay(), out hit, SHORT_INTERACT_RANGE, solidMask(), QueryTriggerInteraction.Ignore);
    }

    /// <summary>
    /// The drag plane under the cursor; drag planes may be triggers.
    /// </summary>
    public static bool DragRaycast(out RaycastHit hit)
    {
        return Physics.Raycast(PlayerRay(), out hit, DRAG_RANGE, DragMask(), QueryTriggerInteraction.Collide);
    }

    /// <summary>
    /// Whether something solid above the player stops standing up.
    /// </summary>
    public static bool CrouchRay()
    {
        return Physics.Raycast(QHelpers.Player.transform.position, Vector3.up, STANDING_HEIGHT, solidMask(), QueryTriggerInteraction.Ignore);
    }

    public static int DragMask() => LayerMask.GetMask("drag");

    public static int StaticObjectsMask() => LayerMask.GetMask("static");

    static int solidMask() => ~LayerMask.GetMask("PLAYER", "drag", "Ignore Raycast");
}
