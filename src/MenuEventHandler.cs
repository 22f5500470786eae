/*
 * Wires the escape/pause menu's buttons to their actions and switches the settings panel between
 * its tabs. Start must run before the other members: it creates Options, MenuTexts, SaveLoadMenu
 * and BindingsManager, finds and hides the tab panels, and attaches click handlers.
 * mainMenuSpecial then gives the save, resume and exit buttons different actions in the main menu
 * scene than in gameplay. Update sends submit and delete key presses to whichever dialog is open.
 * OptionWasUpdated enables the apply button, and applying an option turns it off again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;





public class MenuEventHandler
{
    #region Paths

    private const string ESC_MENU_PATH = "/CANVAS/esc_menu_container/esc_menu/";
    private const string MAIN_PANEL_CONTENTS = "settings/settings_panel/viewport/content/";
    /// <summary>
    /// Equals ESC_MENU_PATH + MAIN_PANEL_CONTENTS + "controls/", so it must be kept in step with
    /// those two constants.
    /// </summary>
    private const string CONTROLS_ROOT_PATH = "/CANVAS/esc_menu_container/esc_menu/settings/settings_panel/viewport/content/controls/";
    private const string ADDITIONAL_PANEL_FORMAT = "settings/settings_panel/{0}_stuff";
    private const string OPEN_ESC_ANIM = "settings_open";

    #endregion

    private static MenuEventHandler instance;
    /// <summary>
    /// Created on first access and reused afterwards; Start still has to be called on it before the
    /// other members are used.
    /// </summary>
    public static MenuEventHandler Handler => instance ?? (instance = new MenuEventHandler());
    /// <summary>
    /// When true, exitGame and exitToMainMenu skip their confirmation dialogs.
    /// </summary>
    public bool JustSaved;

    private GameObject settingsMenu;
    private GameObject scrollbar;
    /// <summary>
    /// Tab currently shown; settingsTab reads it to hide the previous panel, so it must always name
    /// the visible tab.
    /// </summary>
    private Options.Tabs activeOptionTab;

    /// <summary>
    /// Hold one entry per Options.Tabs value, filled by initObjects; settingsTab indexes both with
    /// any tab, so a missing entry would throw KeyNotFoundException.
    /// </summary>
    private Dictionary<Options.Tabs, GameObject> tabs;
    private Dictionary<Options.Tabs, GameObject> additionalTabObjects;

    private Options options;
    private MenuTexts menuTexts;
    private BindingsManager bindingsManager;
    private SaveLoadMenu saveLoadMenu;




    public void Start()
    {
        options = null;
        // OptionWasUpdated ignores calls until this field is set.
        options = new Options();
        menuTexts = new MenuTexts();
        saveLoadMenu = new SaveLoadMenu();

        bindingsManager = new BindingsManager(CONTROLS_ROOT_PATH);

        Texts.Subscribe(menuTexts.UpdateTexts);

        // Set before initObjects, which shows the panel for this tab after hiding all the others.
        activeOptionTab = Options.Tabs.gameplay;

        initObjects();

        // addBinding throws if a path no longer resolves, so a renamed menu object makes Start
        // fail at that binding.
        addBinding("buttons/resume_button", resumeButton);
        addBinding("buttons/load_button", () => saveLoadMenu.Init(SaveLoadMenu.SaveLoad.Load));
        addBinding("buttons/settings_button", settingsPress);

        addBinding("save_load/bottom_buttons/back_button", saveLoadMenu.Back);
        addBinding("save_load/bottom_buttons/save_button", saveLoadMenu.ActionButton);
        addBinding("save_load/bottom_buttons/delete_button", saveLoadMenu.DeleteButton);

        addBinding("settings/buttons/gameplay", () => settingsTab(Options.Tabs.gameplay));
        addBinding("settings/buttons/graphics", () => settingsTab(Options.Tabs.graphics));
        addBinding("settings/buttons/controls", () => settingsTab(Options.Tabs.controls));
        addBinding("settings/buttons/audio", () => settingsTab(Options.Tabs.audio));

        addBinding("settings/bottom_buttons/back_button", HideOptions);
        addBinding("settings/bottom_buttons/apply_button", applyButton);
        addBinding("settings/bottom_buttons/default_button", resetButton);

        mainMenuSpecial();
        // Apply starts disabled and becomes clickable only after OptionWasUpdated reports a
        // change.
        SetApplyInteract(false);
    }

    private void mainMenuSpecial()
    {
        // In the main menu, save starts a new game, resume is disabled when no save exists, and
        // exit quits; in gameplay, save opens the save menu and exit returns to the main menu.
        if (QHelpers.MenuScene)
        {
            addBinding("buttons/save_button", newGame);
            if (!Persistence.GetInstance.HasAnySavedGame)
            {
                GoFind("buttons/resume_button").GetComponent<Button>().interactable = false;
            }
            addBinding("buttons/exit_button", exitGame);
        }
        else
        {
            addBinding("buttons/save_button", () => saveLoadMenu.Init(SaveLoadMenu.SaveLoad.Save));
            addBinding("buttons/exit_button", exitToMainMenu);
        }
    }

    public void Update()
    {
        if (InputManager.IsKeyPress("submit"))
        {
            // An open confirmation dialog takes the submit press first, so the save/load action
            // doesn't also fire.
            if (ConfirmationDialog.Active)
            {
                ConfirmationDialog.ConfirmClicked();
            }
            else if (saveLoadMenu.Active)
            {
                saveLoadMenu.ActionButton();
            }
        }

        // Checked separately from submit, so both keys can act in the same frame.
        if (saveLoadMenu.Active && InputManager.IsKeyPress("delete"))
        {
            saveLoadMenu.DeleteButton();
        }
    }

    private void settingsPress()
    {
        // Flips the settings object, then always plays the open animation forward and re-applies
        // the remembered tab, so reopening shows the tab last used.
        settingsMenu.SetActive(!settingsMenu.activeInHierarchy);
        Animation animation = GOCache.Find("/CANVAS/esc_menu_container").GetComponent<Animation>();
        Helpers.PlayForward(animation, OPEN_ESC_ANIM);
        settingsTab(activeOptionTab);
    }

    public void HideOptions()
    {
        // Only plays the open animation in reverse; settingsMenu is not deactivated here.
        if (!settingsMenu.activeInHierarchy)
        {
            return;
        }
        Animation animation = GOCache.Find("/CANVAS/esc_menu_container").GetComponent<Animation>();
        Helpers.PlayReverse(animation, OPEN_ESC_ANIM);
    }

    public bool IsOptionsOpen => settingsMenu.activeInHierarchy;

    public bool IsSaveLoadOpen => saveLoadMenu.Active;

    private void settingsTab(Options.Tabs tab)
    {
        tabs[activeOptionTab].SetActive(false);
        tabs[tab].SetActive(true);

        ScrollRect scrollRect = GoFind("settings/settings_panel").GetComponent<ScrollRect>();
        scrollRect.content = tabs[tab].GetComponent<RectTransform>();
        // Forces layout so the new content's size is current before the scroll position is reset;
        // (0, 1) scrolls to the top.
        Canvas.ForceUpdateCanvases();
        scrollRect.normalizedPosition = new Vector2(0f, 1f);
        // The scrollbar handle is shown only for the graphics and controls tabs.
        scrollbar.SetActive(tab == Options.Tabs.graphics || tab == Options.Tabs.controls);

        additionalTabObjects[activeOptionTab].SetActive(false);
        additionalTabObjects[tab].SetActive(true);
        activeOptionTab = tab;

        if (activeOptionTab == Options.Tabs.controls)
        {
            // Binding buttons are set up again every time the controls tab is shown.
            bindingsManager.SetupButtons();
        }
    }

    private void resetButton()
    {
        // The callback reads activeOptionTab when the user confirms, not when the dialog opens.
        ConfirmationDialog.Confirm(activeOptionTab == Options.Tabs.controls ?
            ConfirmationType.keybinds_reset : ConfirmationType.options_reset, delegate () {
                options.Reset(activeOptionTab);
                if (activeOptionTab == Options.Tabs.controls) {
                    bindingsManager.ResetKeyBindings();
                }
            });
    }

    public void OptionWasUpdated(string prefPath, bool needsApplying)
    {
        if (options == null) {
            return;
        }
        // Records the changed preference path, then enables apply.
        options.SomethingUpdated(prefPath);
        SetApplyInteract(true);
    }

    private void addBinding(string path, Action func)
    {
        GameObject go = GoFind(path) ?? throw new Exception("Missing menu element: " + path);
        go.GetComponent<Button>().onClick.AddListener(new UnityEngine.Events.UnityAction(func));
        // A second binding on the same path adds another listener but no second ButtonControl.
        if (go.GetComponent<ButtonControl>() == null)
        {
            go.AddComponent<ButtonControl>();
        }
    }

    private void resumeButton()
    {
        // Resume means "continue latest save" in the main menu; in gameplay it hands off to
        // ScreenManager.RequestBackground.
        if (QHelpers.MenuScene)
        {
            Persistence.GetInstance.LoadLatestSave();
        }
        else
        {
            ScreenManager.RequestBackground();
        }
    }

    private void newGame()
    {
        // Confirmation is asked only when starting over could affect an existing save.
        if (Persistence.GetInstance.HasAnySavedGame)
        {
            ConfirmationDialog.Confirm(ConfirmationType.new_game, LoadScene.StartNewGame);
        }
        else
        {
            LoadScene.StartNewGame();
        }
    }

    private void exitGame()
    {
        // Quits immediately from the main menu or right after saving; otherwise the altf4
        // confirmation must be accepted first.
        if (QHelpers.MenuScene || JustSaved)
        {
            RagequitPreventer.AllowedQuit();
        }
        else
        {
            ConfirmationDialog.Confirm(ConfirmationType.altf4, RagequitPreventer.AllowedQuit);
        }
    }

    private void exitToMainMenu()
    {
        if (JustSaved)
        {
            LoadScene.InstantLoad(Scenes.Menu);
        }
        else
        {
            ConfirmationDialog.Confirm(ConfirmationType.mainmenu, () => LoadScene.InstantLoad(Scenes.Menu));
        }
    }

    public void SetApplyInteract(bool value)
    {
        // Looked up on every call rather than cached.
        GoFind("settings/bottom_buttons/apply_button").GetComponent<Button>().interactable = value;
    }

    private void applyButton()
    {
        options.MenuApply();
        SetApplyInteract(false);
    }


    private void initObjects()
    {
        scrollbar = GoFind("settings/settings_panel/Scrollbar Vertical/Sliding Area/Handle");
        settingsMenu = GoFind("settings");
        settingsMenu.SetActive(false);

        tabs = new Dictionary<Options.Tabs, GameObject>();
        additionalTabObjects = new Dictionary<Options.Tabs, GameObject>();

        // Each Options.Tabs value needs a panel named tab.ToString() under the content path and a
        // "{tab}_stuff" object, for example graphics gives
        // "settings/settings_panel/viewport/content/graphics" and
        // "settings/settings_panel/graphics_stuff".
        foreach (Options.Tabs tab in Enum.GetValues(typeof(Options.Tabs)))
        {
            tabs.Add(tab, PanelFind(tab.ToString()));
            tabs[tab].SetActive(false);

            additionalTabObjects.Add(tab, GoFind(string.Format(ADDITIONAL_PANEL_FORMAT, tab)));
            additionalTabObjects[tab].SetActive(false);
        }

        tabs[activeOptionTab].SetActive(true);
        additionalTabObjects[activeOptionTab].SetActive(true);
    }

    private GameObject GoFind(string path)
    {
        // All menu lookups are relative to ESC_MENU_PATH; PanelFind adds MAIN_PANEL_CONTENTS on
        // top.
        return GOCache.Find(ESC_MENU_PATH + path);
    }

    private GameObject PanelFind(string path)
    {
        return GoFind(MAIN_PANEL_CONTENTS + path);
    }



}
