/*
 * Tracks whether the player is crouched, in hold or toggle mode, playing the crouch animation
 * forward or backward and slowing the player to match. Standing up is refused while CantStandUp
 * holds, so the crouch persists under a low ceiling or inside a temporary crouch zone.
 */
using UnityEngine;

public class Crouch
{
    private bool crouching;
    public bool Overridden;
    public bool ToggleCrouching;
    public bool Active { get { return crouching; } }

    // METHODS
    public void Update()
    {
        // While overridden, input is ignored and only an automatic stand-up is tried, once there
        // is room.
        if (Overridden && crouching && !CantStandUp)
        {
            setCrouch(false);
        }
        if (Overridden) return;
        // Toggle mode flips on each press; otherwise crouching follows whether the key is held.
        if (ToggleCrouching)
        {
		    if(InputManager.IsKeyPress("crouch"))
		    {
                setCrouch(!crouching);    
            }
        }
        else if (InputManager.IsKeyDown("crouch") != crouching)
		{
            setCrouch(InputManager.IsKeyDown("crouch"));
        }  
    }

    public void LoadCrouching(bool value)
    {
        if (value)
        {
            // To load the crouch, we stablish the crouch as it should be when already active
            crouching = true;
            // Jumps the animation to its end instead of playing it, so a loaded crouch appears at
            // once.
            Helpers.End(QHelpers.Player.GetComponent<Animation>(), "player_crouch");
            PlayerControl.SlowPlayer(value, Config.Constants.CrouchSpeed);
        }
    }

    private void setCrouch(bool value)
    {
        // Blocks standing up when there is no room; crouching down is never blocked here.
        if (crouching == value || (crouching && CantStandUp)) return;
		crouching = value;
        Helpers.ForwardReverse(QHelpers.Player.GetComponent<Animation>(), "player_crouch", crouching);
        PlayerControl.SlowPlayer(value, Config.Constants.CrouchSpeed);
    }

    private bool CantStandUp
    {
        get
        {
            return Raycaster.CrouchRay() || (GOCache.Find("/temporary_crouch_zone") != null && GOCache.Find("/temporary_crouch_zone").GetComponent<TriggerEnterExitProxy>().PlayerInside);
        }
    }
}
