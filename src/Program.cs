using UnityEngine;

/// <summary>
/// The main scene's start, as MainMenu is the menu's and LoadScene the load scene's. Start brings
/// up the scene's systems in the order they depend on each other, raises start so triggers
/// register, then loads a pending save. Update pumps the per-frame systems.
/// </summary>
public class Program : MonoBehaviour
{
    public static event ParamlessFunction start;

    void Awake()
    {
        // Runs before any other Start, so the subscriptions made there are not cleared.
        InputManager.Awake();
    }

    void Start()
    {
        GameManager.GameStarting = true;
        ScreenManager.Start(PlayerControl.Control);
        PlayerControl.Start();
        CutsceneManager.Start();
        Chat.Start();
        ConfirmationDialog.Start();
        EscMenu.Start();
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
        // A pending save loads last, into everything above, a frame later once the scene's
        // components have started (the photo system loads into what its Start sets up).
        Timeout.NextFrame(Persistence.GetInstance.Start);
        PlayerControl.Control(false);
    }

    void Update()
    {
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
        InventoryGUI.Update();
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
