using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Quick access to the scene objects and scene checks used everywhere.
/// </summary>
public static class QHelpers
{
    #region Scene names

    const string MENU_SCENE = "menu_scene";
    const string LOAD_SCENE = "load_scene";
    // The names the console's scene buttons load (Chat.cs).
    const string MAIN_SCENE = "Dimhaven_main_scene";
    const string NIGHT_SCENE = "night_scene";

    public static string SceneName(Scenes scene)
    {
        switch (scene)
        {
            case Scenes.Main: return MAIN_SCENE;
            case Scenes.Menu: return MENU_SCENE;
            default: return LOAD_SCENE;
        }
    }

    #endregion

    #region Scene checks

    // A scene counts while it is loaded, active or not: the main scene is loaded additively while
    // the load scene is still the active one, and puzzles are built then.
    public static bool MenuScene => isLoaded(MENU_SCENE);

    public static bool LoadScene => isLoaded(LOAD_SCENE);

    public static bool MainScene => isLoaded(MAIN_SCENE);

    public static bool NightScene => isLoaded(NIGHT_SCENE);

    static bool isLoaded(string name) => SceneManager.GetSceneByName(name).isLoaded;

    #endregion

    #region Objects

    public static GameObject Player => GOCache.Find("/PLAYER");

    public static GameObject MainCamera => GOCache.Find("/Main Camera");

    /// <summary>
    /// Carries the CMF CameraController, which turns this object for the look input.
    /// </summary>
    public static GameObject CamHolder => GOCache.Find("/PLAYER/CameraRoot/CameraControls");

    public static Transform CameraControllerTransform => CamHolder.transform;

    /// <summary>
    /// Holds the head-bob Animator and the player's virtual cameras.
    /// </summary>
    public static GameObject HeadBobContainer => GOCache.Find("/PLAYER/CameraRoot/CameraControls/camera_bob_container");

    public static GameObject MainVirtualCamera => GOCache.Find("/PLAYER/CameraRoot/CameraControls/camera_bob_container/MainCamera_VC");

    /// <summary>
    /// The main scene's start object, with the Program and CullDistance components.
    /// </summary>
    public static GameObject Program => GOCache.Find("/PROGRAM");

    #endregion

    /// <summary>
    /// Hands the camera's current turn back to the CameraController, so look input goes on from
    /// where free-mouse edge turning left the view instead of snapping back.
    /// </summary>
    public static void ResetCameraRotation()
    {
        Vector3 angles = CameraControllerTransform.localEulerAngles;
        float pitch = angles.x > 180f ? angles.x - 360f : angles.x;
        CamHolder.GetComponent<CMF.CameraController>().SetRotationAngles(pitch, angles.y);
    }
}
