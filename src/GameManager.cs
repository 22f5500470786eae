using FMODUnity;

/// <summary>
/// The game's run in the main scene: starting while the load screen is up, then in the player's
/// hands, ending when the scene goes.
/// </summary>
public static class GameManager
{
    /// <summary>
    /// True from the main scene's start until BeginGame, while the load screen still shows.
    /// </summary>
    public static bool GameStarting;
    /// <summary>
    /// True once the main scene is going away.
    /// </summary>
    public static bool GameEnding;

    public static void BeginGame()
    {
        GameStarting = false;
        GameEnding = false;
        PlayerControl.Control(true);
    }

    public static void SetSoundChannelVolume(float volume)
    {
        RuntimeManager.GetBus("bus:/SFX").setVolume(volume);
    }

    public static GameStateDTO SaveGame()
    {
        return new GameStateDTO();
    }

    public static void LoadGame(GameStateDTO dto)
    {
    }
}
