/*
 * Opens and closes the escape menu. Start registers setMenu with ScreenManager as the "escmenu"
 * consumer, so every toggle passes through setMenu. Opening plays the open clip, raises the menu's
 * Cinemachine camera and turns on the controller cursor. Closing cancels any open confirmation,
 * plays the close clip that fits the open sub-panel, and undoes the camera and cursor changes.
 */
using UnityEngine;
using Cinemachine;

public static class EscMenu {
    private static GameObject menuContainer;
    private static bool isActive;

    /// <summary>
    /// When set, the next toggle request is swallowed once and the flag resets itself.
    /// </summary>
    public static bool IgnoreNextPress;

    public static void Start() {
        isActive = false;
        menuContainer = GOCache.Find("/CANVAS/esc_menu_container");
        menuContainer.transform.Find("esc_menu").gameObject.SetActive(false);
        ScreenManager.NewScreenConsumer("escmenu", setMenu);
    }

    static bool setMenu(bool value) {
        if (IgnoreNextPress) {
            IgnoreNextPress = false;
            return false;
        }
        // A request that arrives while any clip is still playing is refused, so open and close
        // animations never overlap.
        if (menuContainer.GetComponent<Animation>().isPlaying) {
            return false;
        }
        isActive = value;
        MenuEventHandler.Handler.JustSaved = false;
        if (isActive) {
            Helpers.PlayForward(menuContainer.GetComponent<Animation>(), "esc_menu_open");
            // Priority 10 against 0 on close lets this virtual camera win over lower-priority
            // cameras while the menu is open.
            QHelpers.MainVirtualCamera.transform.parent.Find("escmenu_camera_VC").GetComponent<CinemachineVirtualCamera>().Priority = 10;
            ControllerMenu.SetStatus(true);
        } else {
            // This runs the pending cancel callback of any open dialog before the menu closes.
            ConfirmationDialog.CancelDialog();
            if (MenuEventHandler.Handler.IsOptionsOpen) {
                menuContainer.GetComponent<Animation>().Play("full_close_settings");
            } else if (MenuEventHandler.Handler.IsSaveLoadOpen) {
                menuContainer.GetComponent<Animation>().Play("full_close_save_load");
            } else {
                Helpers.PlayReverse(menuContainer.GetComponent<Animation>(), "esc_menu_open");
            }
            QHelpers.MainVirtualCamera.transform.parent.Find("escmenu_camera_VC").GetComponent<CinemachineVirtualCamera>().Priority = 0;
            ControllerMenu.SetStatus(false);
        }
        return true;
    }
}
