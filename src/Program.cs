using UnityEngine;

/// <summary>
/// The main scene's start, as MainMenu is the menu's and LoadScene the load scene's. Start brings
/// up the scene's systems in the order they depend on each other, raises start so triggers
/// register. Update pumps the per-frame systems; its first pass, once every component has started,
/// subscribes the esc menu and loads a pending save.
/// </summary>
public class Program : MonoBehaviour
{
    public static event ParamlessFunction start;
    bool started;

    void Awake()
    {
        // Runs before any other Start, so the subscriptions made there are not cleared.
        InputManager.Awake();
    }

    void Start()
    {
        // A scene loaded directly (the console's scene command) has no load screen: no save is
        // pending and the game begins at once.
        bool direct = !QHelpers.LoadScene;
        if (direct)
        {
            Persistence.GetInstance.StartNewGame();
        }
        GameManager.GameStarting = true;
        ScreenManager.Start(PlayerControl.Control);
        PlayerControl.Start();
        CutsceneManager.Start();
        Chat.Start();
        ConfirmationDialog.Start();
        MenuEventHandler.Handler.Start();
        // Dialogues are read before the puzzles are built, because the survey takes one.
        DialogueManager.Start();
        TriggerPersistence.Start();
        Inventory.Start();
        ItemSelect.Start();
        InventoryGUI.Start();
        CineManager.Start();
        InteractIndicator.Start();
        Tutorial.Start();
        InterfaceHints.Start();
        BookSystem.Start();
        IngameMenu.Start();
        InspectAudio.Start();
        SubtitleManager.Start();
        CrosshairAndCursor.Start();
        ControllerMenu.Start();
        PuzzleManager.Start();
        // The hint steps read the puzzles.
        ProgressHints.Start();
        start?.Invoke();
        if (direct)
        {
            GameManager.BeginGame();
        }
        else
        {
            PlayerControl.Control(false);
        }
    }

    void Update()
    {
        if (!started)
        {
            started = true;
            // After the components' Start: the photo camera and the hand take an Esc press before
            // the menu does.
            EscMenu.Start();
            // A pending save loads into everything above, before anything this frame reads it.
            Persistence.GetInstance.Start();
        }
        InputManager.Update();
        // Only while no screen is up: a free_mouse press that closes a screen (inspecting, the
        // inventory, a close-up) must not also free the mouse.
        if (!ScreenManager.SomethingActive)
        {
            FreeMouse.Update();
        }
        Timeout.Update();
        AnimController.Update();
        MenuEventHandler.Handler.Update();
        PlayerControl.Update();
        ItemSelect.Update();
        PuzzleManager.Update();
        // Before the indicators, so the press that enters a close-up does not also click under the
        // freed cursor.
        CineManager.Update();
        InteractIndicator.Update();
        Tutorial.Update();
        CrosshairAndCursor.Update();
        ControllerMenu.Update();
        DragManager.Update();
        BigPanelHintSystem.Update();
    }

    // After the components' Update: a free_mouse press that ends an inspection (InspectHandler)
    // does not also close the inventory.
    void LateUpdate()
    {
        InventoryGUI.Update();
    }

    void OnDestroy()
    {
        GameManager.GameEnding = true;
        GOCache.Clear();
        Timeout.Clear();
        InteractionManager.Destroy();
        InteractIndicator.Destroy();
        DragManager.Destroy();
        ObtainablePersistence.Destroy();
    }
}
