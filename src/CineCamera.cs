using System.Collections.Generic;
using Cinemachine;
using UnityEngine;

// A close-up view, on a *_zoom_slot object, shown through VirtualCamera. The slot's InteractTrigger
// lists the slot itself among its Responses, so Response.InitResponses gives it a CineCamResponse
// that calls EnterClicked; code may call EnterClicked too (LineGeneratorSponge). The view is left
// through CineManager ("free_mouse", or another screen taking over) unless IsExitBlocked, and the
// nav buttons switch to LeftCamera/RightCamera.
public class CineCamera : MonoBehaviour
{
    // Above MainCamera_VC, below the photo (9), inspect (10) and notebook (15) cameras.
    private const int ACTIVE_PRIORITY = 8;

    public CinemachineVirtualCamera VirtualCamera;
    public CineCamera LeftCamera;
    public CineCamera RightCamera;
    // Keeps the cursor locked with the eye-level crosshair instead of freeing the mouse.
    public bool DontGiveCursor;
    // Shows indicators on the clickable colliders while this view is active.
    public bool IndicateSlots;
    public List<InterfaceInputHint> InputHints = new List<InterfaceInputHint>();
    // Leaving is refused while one of these plays.
    public List<Animation> BlockingAnimations = new List<Animation>();

    public bool IsActive { get; private set; }

    public event ParamlessFunction Entered;
    public event ParamlessFunction Exited;
    // True when this view is shown, false when it is left.
    public event BoolFunction ObjectSwitch;

    public void EnterClicked()
    {
        if (IsActive)
        {
            return;
        }
        CineManager.ActivateCamera(this);
        SetActive(true);
    }

    // Entering or leaving the view as a whole. CineManager calls SetActive(false) and then
    // DeactivateCamera when the view is left.
    public void SetActive(bool value)
    {
        if (IsActive == value)
        {
            return;
        }
        setView(value);
        if (value)
        {
            if (!DontGiveCursor)
            {
                FreeMouse.SetFreeMouse(true);
            }
            if (IndicateSlots)
            {
                InteractIndicator.SetupMissingInteractSlots();
            }
            InterfaceHints.SetUI(true, InputHints);
        }
        else
        {
            // SkipFrame keeps the same "free_mouse" press from freeing the mouse again in
            // FreeMouse.Update.
            FreeMouse.SetFreeMouse(false);
            FreeMouse.SkipFrame = true;
            InterfaceHints.SetUI(false);
        }
    }

    public bool IsExitBlocked()
    {
        return BlockingAnimations.Exists(animation => animation.isPlaying);
    }

    public void LeftClicked()
    {
        switchTo(LeftCamera);
    }

    public void RightClicked()
    {
        switchTo(RightCamera);
    }

    // The screen, cursor and hint bar stay up; only the view changes hands.
    private void switchTo(CineCamera camera)
    {
        setView(false);
        camera.setView(true);
        if (camera.DontGiveCursor != DontGiveCursor)
        {
            FreeMouse.SetFreeMouse(!camera.DontGiveCursor);
        }
        if (camera.IndicateSlots)
        {
            InteractIndicator.SetupMissingInteractSlots();
        }
        InterfaceHints.SetUI(true, camera.InputHints);
        CineManager.SwitchCamera(camera);
    }

    private void setView(bool value)
    {
        IsActive = value;
        VirtualCamera.Priority = value ? ACTIVE_PRIORITY : 0;
        ObjectSwitch?.Invoke(value);
        if (value)
        {
            Entered?.Invoke();
            return;
        }
        Exited?.Invoke();

        // The ping-pong trigger that entered this view is reversed on leaving, so its
        // anti-responses run (TelephonePuzzle puts the phone down) and its next press enters again.
        CineCamResponse response = GetComponent<CineCamResponse>();
        if (response && response.Caller && response.Caller.on && response.Caller.PingPong)
        {
            response.Caller.AntiTrigger();
        }
    }
}
