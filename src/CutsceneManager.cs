/// <summary>
/// Registers a cutscene screen that accepts every toggle, and switches it and the crosshair's
/// hiding to match, except once the game is ending.
/// </summary>
public static class CutsceneManager
{
	public static void Start()
	{
		ScreenManager.NewScreenConsumer("cutscene", (value) => true, true);
	}

	public static void SetCutscene(bool value)
	{
		if (GameManager.GameEnding)
			return;

		if (value)
			ScreenManager.RequestForeground("cutscene");
		else if (ScreenManager.IsActive("cutscene"))
			ScreenManager.RequestBackground("cutscene");

		CrosshairAndCursor.Hide(value);
	}
}
