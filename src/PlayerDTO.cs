using UnityEngine;

/// <summary>
/// The player's part of a save: where the player stands, where the camera looks, and the crouch.
/// </summary>
[System.Serializable]
public class PlayerDTO
{
    public Vector3 Position;
    public Vector3 CameraAngles;
    public bool Crouching;
}
