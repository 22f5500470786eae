/*
 * Handles developer keyboard shortcuts each frame, only while the console cheat is on. It logs the
 * object under the interaction ray on interact, toggles the canvas with Insert, and saves normal,
 * double-resolution or 360-degree screenshots from the numpad.
 */
using System;
using System.IO;
using FMODUnity;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

public class Teleport : MonoBehaviour
{
	void Start()
	{
		
	}

	void Update()
	{
		if (!Config.Cheats.Console)
			return;

		if (Config.Logging.ColliderClicks && InputManager.IsKeyPress("interact"))
		{
			if (Raycaster.InteractRay(out RaycastHit hit))
			{
				Log.Info(Helpers.FullPath(hit.transform.gameObject));
			}
		}

		if (UnityEngine.InputSystem.Keyboard.current.insertKey.wasPressedThisFrame)
		{
			GameObject.Find("/CANVAS").GetComponent<Canvas>().enabled = !GameObject.Find("/CANVAS").GetComponent<Canvas>().enabled;
		}

		if (UnityEngine.InputSystem.Keyboard.current.numpad8Key.wasPressedThisFrame)
		{
			ScreenCapture.CaptureScreenshot("Recordings/screenshot_lr_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss") + ".png", 1);
		}
		// The last argument is the supersize factor, so this shot is twice the screen resolution.
		// The timestamp keeps shots apart unless two are taken within one second.
		if (UnityEngine.InputSystem.Keyboard.current.numpad9Key.wasPressedThisFrame)
		{
			ScreenCapture.CaptureScreenshot("Recordings/screenshot_hr_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss") + ".png", 2);
		}

		if (UnityEngine.InputSystem.Keyboard.current.numpad7Key.wasPressedThisFrame)
		{
			byte[] dat = I360Render.Capture(Config.Constants.VrPhotoWidth, false, null, true);
			// Removing "/Assets" puts the file in a Recordings folder beside Assets.
			Directory.CreateDirectory(Path.Combine(Application.dataPath.Replace("/Assets", ""), "Recordings"));
			File.WriteAllBytes(Path.Combine(Application.dataPath.Replace("/Assets", ""), "Recordings", "360_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss") + ".png"), dat);
		}
	}
}
