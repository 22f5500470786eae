/*
 * Runs the main menu scene. Start initializes shared static systems in a fixed order, then wires
 * the button and the music. Update drives timers, animations, the cursor and menu handling each
 * frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour {

    void Start()
    {
        InputManager.Awake();
        Texts.Start();
        BadPcChecker.Start();
        BadPcChecker.Check();
        ConfirmationDialog.Start();
        Persistence.GetInstance.CacheSavedGames();
        MenuEventHandler.Handler.Start();
        CrosshairAndCursor.Start();

        CursorLock.LockCursor(false);
        CrosshairAndCursor.Hide(true);
        
        // Clicking the button opens an external web page.
        GOCache.Find("/CANVAS_mm_stuff/kickstarter_stuff/kickstarter_button").GetComponent<Button>().onClick.AddListener(() =>
        {
            Application.OpenURL("https://www.kickstarter.com/projects/example-studio/example-game");
        });
        
        DontDestroyOnLoad(GOCache.Find("/MUSIC_FMOD"));
        MainMenuStartAnimation.Call(alreadyStarted);

        alreadyStarted = true; // To skip intro animation if returning to main menu from a minigame
    }

    void Update()
    {
        Timeout.Update();
        AnimController.Update();
        CrosshairAndCursor.Update();
        MenuEventHandler.Handler.Update();
        
        // The escape menu key closes the options panel.
        if (InputManager.IsKeyPress("escmenu")) MenuEventHandler.Handler.HideOptions();
    }

    void OnDestroy()
    {
        // Empties the object lookup cache when the menu scene is torn down.
        GOCache.Clear();
    }

    /// <summary>
    /// This field is static, so it keeps its value when the menu scene is loaded again.
    /// </summary>
    private static bool alreadyStarted;
}
