/*
 * Shows a warning window when the graphics adapter's name points to an Intel integrated GPU. Start
 * must run first: it caches the window, wires its button to hide it, fills in the texts and hides
 * it. Check only ever shows the window.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class BadPcChecker
{
	private static GameObject badPcNotification;

	public static void Start()
	{
		badPcNotification = GOCache.Find("/CANVAS/bad_pc_window");
		GOCache.Find("/CANVAS/bad_pc_window/popup_buttons/popup_button").GetComponent<Button>().onClick.AddListener(hideNotification);

		GOCache.Find("/CANVAS/bad_pc_window/warning_text_title").GetComponent<TMP_Text>().text = "Your computer might not meet the system requirements.";
		GOCache.Find("/CANVAS/bad_pc_window/warning_text").GetComponent<TMP_Text>().text = "You might experience ingame stuttering or crashes during loadscreen. Try lowering the resolution and graphics settings. If you have a system with two GPUs, Dimhaven might currently be running on the integrated one. In this case, please force Dimhaven to use your dedicated GPU. You can do this in the Catalyst Control Center or NVIDIA Control Panel on Windows systems or by disabling Automatic Graphics Switching on OS X.";

		hideNotification();
	}

	public static void Check()
	{
		if (SystemInfo.graphicsDeviceName.Contains("Intel"))
		{
			// Both tests use case-sensitive substring matches. For example, "Intel(R) HD Graphics
			// 620" matches, but an Intel name without "HD", "Iris" or "Ivy" does not.
			if (SystemInfo.graphicsDeviceName.Contains("HD") || SystemInfo.graphicsDeviceName.Contains("Iris") || SystemInfo.graphicsDeviceName.Contains("Ivy"))
			{
				badPcNotification.SetActive(true);
			}
		}
	}

	private static void hideNotification()
	{
		badPcNotification.SetActive(false);
	}
}
