/*
 * Intercepts application quit requests. During the menu or load scene, while the game is starting,
 * or once permission is set, the quit goes ahead. Otherwise it is refused and a confirmation
 * appears on the escape menu, and confirming it quits for real.
 */
using UnityEngine;

public class RagequitPreventer
{
    public static bool QuitPermitted = false;

    [RuntimeInitializeOnLoadMethod]
    static void RunOnStart()
    {
        Application.wantsToQuit += WantsToQuit;
    }

    public static bool WantsToQuit()
    {
        if (QuitPermitted || QHelpers.MenuScene || QHelpers.LoadScene || GameManager.GameStarting)
        {
            // Preferences are flushed before every quit that is allowed through.
            PlayerPrefs.Save();
            return true;
        }
        else
        {
            ScreenManager.RequestForeground("escmenu");
            // A cancel takes the permission back, so a later quit request asks again.
            ConfirmationDialog.Confirm(ConfirmationType.altf4, AllowedQuit, () => QuitPermitted = false);
            // Permission is set straight away, so a second quit request made while the dialog is
            // still open goes through without asking.
            QuitPermitted = true;
            return false;
        }
    }

    public static void AllowedQuit()
    {
        QuitPermitted = true;
        Application.Quit();
    }
}
