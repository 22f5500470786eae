/*
 * Keeps the camera field of view at the settings value times a zoom multiplier or a kick
 * multiplier, and writes it to the main and escmenu virtual cameras. Kicks fade through
 * AnimController, zoom applies instantly, and while zoomed any kick request is dropped.
 */
using Cinemachine;
using UnityEngine;

public static class FOVManager
{
    public static float Fov { get; private set; }
    private static float settingsFov;
    private static float targetFov;

    private static int fovAnimId;
    private static bool zoomed;

    /// <summary>
    /// Multiplier on settingsFov; 1 means no kick.
    /// </summary>
    private static float fovKick = 1;

    public static void SettingsFov(int value)
    {
        settingsFov = value;
        targetFov = settingsFov;
        Fov = targetFov;
        updateFov(Fov);
    }

    /**
     * Pass 1 to remove the kick
     */
    public static void SetFovKick(float value, float fadeTime = 0.15f)
    {
        // A kick asked for during zoom is dropped, not deferred until the zoom ends.
        if (fovKick == value || zoomed) return;
        fovKick = value;
        calculateNewFov(fadeTime);
    }

    public static void ZoomFov(float multiplier)
    {
        // E.g. settings 70 with multiplier 0.5 gives 35; a multiplier of 1 ends the zoom.
        targetFov = settingsFov * multiplier;
        zoomed = multiplier != 1;
        // A running kick fade would overwrite the zoom.
        AnimController.StopAnim(fovAnimId);
        updateFov(targetFov);
    }

    private static void calculateNewFov(float fadeTime)
    {
        // E.g. settings 60 with kick 1.1 targets 66, faded from the current Fov over fadeTime.
        targetFov = settingsFov * fovKick;
        updateIfNecessary(fadeTime);
    }

    private static void updateIfNecessary(float fadeTime)
    {
        if(Fov != targetFov)
        {
            AnimController.StopAnim(fovAnimId);
            fovAnimId = AnimController.Animation(fadeTime, Fov, targetFov, updateFov, false);
        }
    }

    private static void updateFov(float value)
    {
        // Also the animation callback, so Fov follows every intermediate value of a fade.
        Fov = value;
        QHelpers.MainVirtualCamera.GetComponent<CinemachineVirtualCamera>().m_Lens.FieldOfView = value;

        QHelpers.HeadBobContainer.transform.Find("escmenu_camera_VC").GetComponent<CinemachineVirtualCamera>().m_Lens.FieldOfView = value;
    }
}
