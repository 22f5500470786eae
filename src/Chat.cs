/*
 * Keeps the developer console: a log of the most recent lines and an input field whose submitted
 * text goes to CommandLine.Command. Start must run before Log, since it creates the log window. It
 * also registers the console with ScreenManager, whose toggle callback plays the open or close
 * animation and moves input focus.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Chat
{
	/// <summary>
	/// Rebuilds the whole text from the kept lines on each append, so the area shows at most
	/// MAX_LINES lines, oldest first.
	/// </summary>
	private class ChatWindow
	{
		List<string> content;
		TMP_Text TextArea;

		public ChatWindow(TMP_Text textArea)
		{
			content = new List<string>();
			TextArea = textArea;
			TextArea.text = "";
		}

		public void Append(string line)
		{
			content.Add(line);
			// Dropping one line is enough because lines arrive one at a time, so the 26th append
			// removes the first.
			if (content.Count > MAX_LINES)
				content.RemoveAt(0);
			print();
		}

		void print()
		{
			string text = "";
			foreach (string line in content)
			{
				text += line + "\n";
			}

			TextArea.text = text;
		}
	}

	const int MAX_LINES = 25;
	private static GameObject inputField;
	private static TMP_Text textArea;
	static bool active, fadingOut, yesDeveloper;
	static ChatWindow chatWindow;
	static float lastMessage;
	private static int fadeAnimId;
	public static bool AllowedClose;

	public static void Start()
	{
		inputField = GOCache.Find("/CANVAS/console/console_input");
		inputField.GetComponent<TMP_InputField>().onSubmit.AddListener(CommandLine.Command);
		textArea = GOCache.Find("/CANVAS/console/console_text").GetComponent<TMP_Text>();
		active = false;
		chatWindow = new ChatWindow(textArea);

		if (!Config.Cheats.Console)
			Log("Stop right there bucko! You are not a developer!");
		setupDevButtons();

		ScreenManager.NewScreenConsumer("console", toggleChat, false);
	}

	private static bool toggleChat(bool value)
	{
		// Once open, the console refuses any change and returns false unless the escmenu key is
		// pressed or AllowedClose is set. A successful toggle then clears the permission.
		if (active && !InputManager.IsKeyPress("escmenu") && !AllowedClose)
			return false;

		AllowedClose = false;
		active = value;
		if (active)
		{
			Helpers.PlayForward(GOCache.Find("/CANVAS/console").GetComponent<Animation>());
			inputField.GetComponent<TMP_InputField>().Select();
		}
		else
		{
			// Clearing the selection takes focus out of the input field, so typed keys no longer
			// go into it.
			EventSystem.current.SetSelectedGameObject(null);
			Helpers.PlayReverse(GOCache.Find("/CANVAS/console").GetComponent<Animation>());
		}

		return true;
	}

	private static void setupDevButtons()
	{
		// The teleport panel is optional. Its buttons are wired only when the landing button
		// exists, and each one runs a fixed console command.
		if (GOCache.Find("/CANVAS/console/dev_shuff/teleport_panel/zones/landing") != null)
		{
			GOCache.Find("/CANVAS/console/dev_shuff/teleport_panel/zones/landing").GetComponent<Button>().onClick.AddListener(() => { CommandLine.Command("tp landing"); });
			GOCache.Find("/CANVAS/console/dev_shuff/teleport_panel/zones/kishvar").GetComponent<Button>().onClick.AddListener(() => { CommandLine.Command("tp kishvar"); });
			GOCache.Find("/CANVAS/console/dev_shuff/teleport_panel/zones/zacks").GetComponent<Button>().onClick.AddListener(() => { CommandLine.Command("tp zacks"); });
			GOCache.Find("/CANVAS/console/dev_shuff/teleport_panel/scenes/main").GetComponent<Button>().onClick.AddListener(() => { CommandLine.Command("scene Dimhaven_main_scene"); });
			GOCache.Find("/CANVAS/console/dev_shuff/teleport_panel/scenes/night").GetComponent<Button>().onClick.AddListener(() => { CommandLine.Command("scene night_scene"); });
			GOCache.Find("/CANVAS/console/dev_shuff/teleport_panel/scenes/telescope").GetComponent<Button>().onClick.AddListener(() => { CommandLine.Command("scene telescope_scene"); });
			GOCache.Find("/CANVAS/console/dev_shuff/teleport_panel/scenes/temple").GetComponent<Button>().onClick.AddListener(() => { CommandLine.Command("scene temple_scene"); });
		}
	}

	public static void Log(string message)
	{
		chatWindow.Append(message);
	}
}
