/*
 * Shows the input hints of whichever panel is under the drag ray, rechecking at most every 0.2
 * seconds of game time. The state is static, so all panels share one active flag and one
 * activeSystem, and Active is true only on that panel.
 */
using System.Collections.Generic;
using UnityEngine;

public class BigPanelHintSystem : MonoBehaviour
{
	public bool Active => active && activeSystem == this;
	public List<InterfaceInputHint> InputHints;

	public static bool active;
	static float lastRaycast;
	static BigPanelHintSystem activeSystem;

	public static void Update()
	{
		if (Time.time - lastRaycast < 0.2f)
			return;

		if (ScreenManager.SomethingActive)
		{
			if (active)
				InterfaceHints.SetUI(active = false);
			// Returning here skips the timestamp below, so the check repeats on every call while a
			// screen is open.
			return;
		}

		if (Raycaster.DragRaycast(out RaycastHit hit))
		{
			BigPanelHintSystem panel = hit.transform.GetComponent<BigPanelHintSystem>();
			// Moving straight from one panel to another shows the new panel's hints.
			if (panel && (!active || panel != activeSystem))
			{
				InterfaceHints.SetUI(active = true, panel.InputHints, false, false);
				activeSystem = panel;
			}
			else if (!panel && active)
			{
				InterfaceHints.SetUI(active = false);
			}
		}
		else if (active)
		{
			InterfaceHints.SetUI(active = false);
		}

		lastRaycast = Time.time;
	}
}
