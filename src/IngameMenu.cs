/*
 * Runs the in-game menu bar that switches between the inventory and notebook screens. Start wires
 * the bar's buttons and subscribes the ingame_menu key. SetMenu, given the screen's name, animates
 * the bar and progress hints and records that name so the key reopens the last screen.
 */
using UnityEngine;
using UnityEngine.UI;

public static class IngameMenu
{
	private static GameObject menu;
	private static string lastOpenedMenu;

	public static void Start()
	{
		lastOpenedMenu = "inventory";

		GOCache.Find("/CANVAS/ingame_menu_buttons/close_button").GetComponent<Button>().onClick.AddListener(closeClicked);
		GOCache.Find("/CANVAS/ingame_menu_buttons/buttons/button_0").GetComponent<Button>().onClick.AddListener(inventoryClicked);
		GOCache.Find("/CANVAS/ingame_menu_buttons/buttons/button_1").GetComponent<Button>().onClick.AddListener(mapClicked);
		GOCache.Find("/CANVAS/ingame_menu_buttons/buttons/button_2").GetComponent<Button>().onClick.AddListener(notesClicked);
		GOCache.Find("/CANVAS/ingame_menu_buttons/buttons/button_3").GetComponent<Button>().onClick.AddListener(photosClicked);

		menu = GOCache.Find("/CANVAS/ingame_menu_buttons");

		InputManager.SubscribePress("ingame_menu", reopenLastOpenedMenu);
	}

	private static void reopenLastOpenedMenu()
	{
		// With inventory or notebook open, the key closes the foreground screen. With nothing
		// open, it reopens the last one. With any other screen open, it does nothing.
		if (ScreenManager.IsActive("inventory") || ScreenManager.IsActive("notebook"))
			ScreenManager.RequestBackground();
		else if (!ScreenManager.SomethingActive)
			ScreenManager.RequestForeground(lastOpenedMenu);
	}

	public static void SetMenu(bool value, string caller = "inventory")
	{
		lastOpenedMenu = caller;

		Helpers.ForwardReverse(menu.GetComponent<Animation>(), value);
		ProgressHints.SetUi(value);
	}

	private static void closeClicked()
	{
		ScreenManager.RequestBackground(); 
	}

	private static void inventoryClicked()
	{
		switchTo("inventory");
	}

	private static void mapClicked()
	{

	}

	private static void notesClicked()
	{

	}

	private static void photosClicked()
	{
		switchTo("notebook");
	}

	private static void switchTo(string screen)
	{
		// The current screen is sent back before the new one is requested.
		ScreenManager.RequestBackground();
		ScreenManager.RequestForeground(screen);
	}
}
