/*
 * Drives the photo camera's manual controls while PhotoSystem reports the camera open. Each frame,
 * Update runs the handler for the current mode. A short press of the sprint input cycles modes;
 * holding it past a threshold resets the current mode instead. Zoom eases the virtual camera's
 * field of view toward a target. Focus places a depth-of-field target along the view ray at a
 * squared step distance. Tilt steps the lens dutch angle and mirrors it on a slider. Whenever the
 * open state changes, every mode is reset and Zoom is selected again.
 */
using Cinemachine;
using UnityEngine;
using Cinemachine.PostFX;
using UnityEngine.SceneManagement;
using FMOD.Studio;
using FMODUnity;
using UnityEngine.Rendering.PostProcessing;
using System;
#pragma warning disable CS0618 // Type or member is obsolete
public class CameraProMode : MonoBehaviour
{
    /// <summary>
    /// switchMode advances by the underlying integer, so the declaration order sets the cycle.
    /// </summary>
    public enum Mode
    {
        Zoom,
        Focus,
        Filter,
        Tilt
    }
    /// <summary>
    /// It is static, so every instance and outside code share one mode; only resetCamera returns it
    /// to Zoom.
    /// </summary>
    public static Mode currentMode;
    /// <summary>
    /// Seconds the sprint input must stay down before the hold counts as a reset instead of a mode
    /// switch.
    /// </summary>
    float pressTreshold = 0.5f;
    int timeoutID;
    /// <summary>
    /// Degrees of field of view added or removed per zoom press.
    /// </summary>
    float zoomStepSize = 10f;
    /// <summary>
    /// This is the narrowest field of view; the widest is FOVManager.Fov.
    /// </summary>
    float minFOV = 20;
    /// <summary>
    /// Ranges from 0 to 25; focus distance is (step / 5)² × focusMultiplier, so step 5 gives 0.2
    /// and step 25 gives 5.
    /// </summary>
    int currentFocusStep = 5;
    int focusTID;
    /// <summary>
    /// The hold timeout clears this when it resets the mode, so the release that follows does not
    /// also switch.
    /// </summary>
    bool shouldSwitch = true;
    float focusMultiplier = 0.2f;
    float targetFOV;
    float targetFocusDistance = 4f;
    CinemachineVirtualCamera capCamVC;
    CinemachinePostProcessing photoPPProfile;
    CinemachineBrain CBMain;
    TMPro.TextMeshProUGUI modeText;
    /// <summary>
    /// Open state from the previous frame, compared each frame to detect opening and closing.
    /// </summary>
    bool lastCameraState;
    bool focused;
    UnityEngine.UI.Slider dutchSlider;
    void Start()
    {
        CBMain = GOCache.Find("/Main Camera").GetComponent<CinemachineBrain>();
        capCamVC = transform.Find("/PLAYER/CameraRoot/CameraControls/camera_bob_container/PhotoCamera_VC").GetComponent<CinemachineVirtualCamera>();
        photoPPProfile = capCamVC.GetComponent<Cinemachine.PostFX.CinemachinePostProcessing>();
        modeText = transform.Find("/CANVAS/CAMERACANVAS/polaroid_frame/photomode_status/mode_text").GetComponent<TMPro.TextMeshProUGUI>();
        dutchSlider = GameObject.Find("/CANVAS/CAMERACANVAS/polaroid_frame/water_level").GetComponent<UnityEngine.UI.Slider>();
    }

    void Update()
    {
        // Runs on both opening and closing, so each session starts in Zoom with the default lens,
        // focus and tilt.
        if (lastCameraState != PhotoSystem.IsCameraOpen)
        {
            resetCamera();
        }
        lastCameraState = PhotoSystem.IsCameraOpen;
        if (!PhotoSystem.IsCameraOpen) { return; }
        if (InputManager.IsKeyPress("sprint"))
        {
            shouldSwitch = true;
            // Releasing before pressTreshold cancels this; otherwise the reset runs and clears
            // shouldSwitch.
            timeoutID = Timeout.SetTimeout(pressTreshold, () =>
            {
                resetCurrentMode(currentMode);
            });
        }
        if (InputManager.IsKeyRelease("sprint"))
        {
            Timeout.CancelTimeout(timeoutID);
            if (shouldSwitch)
            {
                switchMode();
            }
        }
        // Runs every frame while the camera is open, so zoom easing and focus placement continue
        // without input.
        switch (currentMode)
        {
            case Mode.Zoom:
                zoomMode();
                break;
            case Mode.Focus:
                focusMode();
                break;
            case Mode.Filter:
                filterMode();
                break;
            case Mode.Tilt:
                tiltMode();
                break;
            default:
                break;
        }
    }

    void switchMode()
    {
        // Adds one and wraps with the member count: Tilt (3) + 1 = 4, and 4 % 4 = 0, which is
        // Zoom.
        currentMode = (Mode)(((int)(currentMode + 1)) % Enum.GetValues(typeof(Mode)).Length);

        // Filter is replaced by Tilt, so the cycle runs Zoom, Focus, Tilt, then Zoom again.
        if (currentMode == Mode.Filter)
        {
            currentMode = Mode.Tilt;
        }
        switch (currentMode)
        {
            case Mode.Zoom:
                zoomMode();
                modeText.text = Texts.Get("interface_hints.zoom");
                break;
            case Mode.Focus:
                modeText.text = Texts.Get("interface_hints.focus");
                focusMode();
                break;
            case Mode.Filter:
                modeText.text = Texts.Get("interface_hints.filter");
                filterMode();
                break;
            case Mode.Tilt:
                modeText.text = Texts.Get("interface_hints.tilt");
                tiltMode();
                break;
            default:
                break;
        }
        SoundManager.TwoD(
            SoundManager.Param(
                SoundManager.Play("event:/SOUND FX/Animations/Unique Animation/Camera/CameraSounds"), "CameraSounds", "cameraEquip")
        );
        SoundManager.TwoD(
            SoundManager.Param(
                SoundManager.Play("event:/SOUND FX/Animations/Unique Animation/Camera/CameraSounds"), "CameraSounds", "flashOpen")
        );
    }
    /// <summary>
    /// Restores one mode's defaults; it is also called for each mode by resetCamera.
    /// </summary>
    void resetCurrentMode(Mode mode)
    {
        shouldSwitch = false;
        switch (mode)
        {
            case Mode.Zoom:
                // Zoom then eases back out to the normal field of view over the following frames
                // while zoomMode runs.
                targetFOV = FOVManager.Fov;
                break;
            case Mode.Focus:
                photoPPProfile.m_Profile.GetSetting<DepthOfField>().enabled.value = false;
                currentFocusStep = 5;
                // Makes the virtual camera's post-processing pick up the edited profile.
                photoPPProfile.InvalidateCachedProfile();
                break;
            case Mode.Filter:
                filterMode();
                break;
            case Mode.Tilt:
                // The angle and slider are zeroed first, so tiltMode afterwards only acts on a
                // press.
                capCamVC.m_Lens.Dutch = 0;
                dutchSlider.value = 0;
                tiltMode();
                break;
            default:
                break;
        }
    }
    void zoomMode()
    {
        if (InputManager.IsKeyPress("previous"))
        {
            // Previous widens the view from the current, possibly still easing, value: 40 with Fov
            // 60 targets 50. No sound plays once the target reaches the widest value.
            targetFOV = Mathf.Clamp(capCamVC.m_Lens.FieldOfView + zoomStepSize, minFOV, FOVManager.Fov);
            if (targetFOV != FOVManager.Fov)
            {
                SoundManager.TwoD(
                SoundManager.Param(
                    SoundManager.Play("event:/SOUND FX/Animations/Unique Animation/Camera/CameraSounds"), "CameraSounds", "zoomSound")
                );
            }
        }
        else if (InputManager.IsKeyPress("next"))
        {
            // Next narrows it: 25 - 10 = 15 clamps to 20, which equals minFOV, so no sound plays.
            targetFOV = Mathf.Clamp(capCamVC.m_Lens.FieldOfView - zoomStepSize, minFOV, FOVManager.Fov);
            if (targetFOV != minFOV)
            {
                SoundManager.TwoD(
                SoundManager.Param(
                    SoundManager.Play("event:/SOUND FX/Animations/Unique Animation/Camera/CameraSounds"), "CameraSounds", "zoomSound")
                );
            }
        }
        // Each frame closes a fraction deltaTime × 5 of the gap, about 8% at 60 frames per second;
        // the view only moves while Zoom is active.
        float newFOV = Mathf.Lerp(capCamVC.m_Lens.FieldOfView, targetFOV, Time.deltaTime * 5);
        capCamVC.m_Lens.FieldOfView = newFOV;
    }
    void focusMode()
    {
        if (InputManager.IsKeyPress("click"))
        {
            // Holding click for 0.3 seconds autofocuses; releasing sooner cancels it.
            focusTID = Timeout.SetTimeout(0.3f, () =>
            {
                autoFocus();
                SoundManager.TwoD(
                    SoundManager.Param(
                        SoundManager.Play("event:/SOUND FX/Animations/Unique Animation/Camera/CameraSounds"), "CameraSounds", "zoomSound")
                );
            });
        }
        if (InputManager.IsKeyRelease("click"))
        {
            Timeout.CancelTimeout(focusTID);
        }
        // With depth of field off, the first previous or next press autofocuses and turns it on.
        // It then returns, so that press does not also change the step.
        if (InputManager.IsKeyPress("previous") || InputManager.IsKeyPress("next"))
        {
            if (!photoPPProfile.m_Profile.GetSetting<DepthOfField>().enabled.value)
            {
                autoFocus();
                SoundManager.TwoD(
            SoundManager.Param(
                SoundManager.Play("event:/SOUND FX/Animations/Unique Animation/Camera/CameraSounds"), "CameraSounds", "zoomSound")
        );
                photoPPProfile.m_Profile.GetSetting<DepthOfField>().enabled.value = true;
                photoPPProfile.InvalidateCachedProfile();
                return;
            }
        }
        if (InputManager.IsKeyPress("previous"))
        {
            photoPPProfile.m_Profile.GetSetting<DepthOfField>().enabled.value = true;
            if (currentFocusStep > 0)
            {
                SoundManager.Play("event:/SOUND FX/Buttons/Extra UI Buttons", "Button Type", "Slider Tick");
                currentFocusStep--;
            }
            // Step 4 gives (0.8)² × 0.2 = 0.128. At step 0 the press still recomputes the
            // distance, to 0.
            targetFocusDistance = ((float)currentFocusStep / 5) * ((float)currentFocusStep / 5) * focusMultiplier;
        }
        else if (InputManager.IsKeyPress("next"))
        {

            photoPPProfile.m_Profile.GetSetting<DepthOfField>().enabled.value = true;

            if (currentFocusStep < 25)
            {
                SoundManager.Play("event:/SOUND FX/Buttons/Extra UI Buttons", "Button Type", "Slider Tick");
                currentFocusStep++;
            }
            targetFocusDistance = ((float)currentFocusStep / 5) * ((float)currentFocusStep / 5) * focusMultiplier;
        }
        // The focus target is repositioned along the camera's forward axis every frame, so it
        // follows the camera as it moves.
        InspectHandler.PositionFocusTarget(capCamVC.transform.position + capCamVC.transform.forward * targetFocusDistance);
        photoPPProfile.InvalidateCachedProfile();
    }
    void filterMode()
    {
    }
    void tiltMode()
    {
        if (InputManager.IsKeyPress("previous"))
        {
            // Previous tilts +1 degree and next -1 degree per press, clamped to ±45, and the
            // slider mirrors the angle.
            capCamVC.m_Lens.Dutch = Mathf.Clamp(capCamVC.m_Lens.Dutch + 1, -45f, 45f);
            dutchSlider.value = capCamVC.m_Lens.Dutch;
            SoundManager.Play("event:/SOUND FX/Buttons/Extra UI Buttons", "Button Type", "Slider Tick");
        }
        else if (InputManager.IsKeyPress("next"))
        {
            capCamVC.m_Lens.Dutch = Mathf.Clamp(capCamVC.m_Lens.Dutch + -1, -45f, 45f);
            dutchSlider.value = capCamVC.m_Lens.Dutch;
            SoundManager.Play("event:/SOUND FX/Buttons/Extra UI Buttons", "Button Type", "Slider Tick");
        }
    }

    void resetCamera()
    {
        // Every mode is reset whichever one is current, and the mode text is set directly because
        // switchMode is bypassed.
        resetCurrentMode(Mode.Zoom);
        resetCurrentMode(Mode.Focus);
        resetCurrentMode(Mode.Tilt);
        resetCurrentMode(Mode.Filter);
        currentMode = Mode.Zoom;
        modeText.text = Texts.Get("interface_hints.zoom");
    }

    void autoFocus()
    {

        RaycastHit hit;
        int mask = Raycaster.StaticObjectsMask();
        // Casts up to 400 units against static objects; on a miss the previous targetFocusDistance
        // is kept.
        if (Physics.Raycast(capCamVC.transform.position, capCamVC.transform.forward, out hit, 400f, mask))
        {
            targetFocusDistance = Vector3.Distance(capCamVC.transform.position, hit.point);
        }
        // Inverts the step formula: a hit at 0.8 gives 5 × √0.8 / √0.2 = 10, and anything past 5
        // units clamps to 25. targetFocusDistance keeps the exact hit distance until the next step
        // press recomputes it.
        currentFocusStep = Mathf.Clamp(Mathf.RoundToInt(5 * Mathf.Sqrt(targetFocusDistance) / Mathf.Sqrt(focusMultiplier)), 0, 25);
    }
} 
