/*
 * Runs the close-up camera mode. ActivateCamera makes a CineCamera the single active camera,
 * claims the "cinemanager" screen slot and shows the left and right buttons for the neighbour
 * cameras that exist. While a camera is active, Update raycasts each frame to drive hover and
 * interaction, and free_mouse leaves the mode unless the camera or BlockRightClickDeactivate
 * prevents it. Start must run first, because the other methods use the objects it looks up.
 */
using System.Collections.Generic;
using FMODUnity;
using TMPro;
using UnityEngine;

public static class CineManager {
	private static CineCamera activeCamera;
	private static Dictionary<Side, GameObject> panelNavigations;
	public static bool BlockRightClickDeactivate;
	public static GameObject CurrentMouseOver { get; private set; }
	private static GameObject eyeLevelCursor;
	
	public static void Start() {
		activeCamera = null;
		
		panelNavigations = new Dictionary<Side, GameObject>() {
			{Side.Left, GOCache.Find("/CANVAS/panel_navigation/left_nav_button")},
			{Side.Right, GOCache.Find("/CANVAS/panel_navigation/right_nav_button")}
		};
		
		foreach(Side side in new List<Side> {Side.Left, Side.Right}) {
			// The loop variable is copied so each lambda captures its own side.
			var sideSave = side;
			panelNavigations[side].GetComponent<ButtonEventProxy>().PointerClick += () => navigationClicked(sideSave);
			panelNavigations[side].GetComponent<ButtonEventProxy>().PointerEnter += () => navigationMouseOver(sideSave, true);
			panelNavigations[side].GetComponent<ButtonEventProxy>().PointerExit += () => navigationMouseOver(sideSave, false);
			panelNavigations[side].SetActive(false);
		}
		
		eyeLevelCursor = GOCache.Find("/CANVAS/CROSSHAIRS/default/camera_height_crosshair");
		eyeLevelCursor.SetActive(false);
		
		ScreenManager.NewScreenConsumer("cinemanager", outsideDeactivate, false);
	}
	
	/// <summary>
	/// This is the screen-consumer callback. Returning false keeps the mode open when an outside
	/// deactivation hits a camera that blocks exit. Because activeCamera is cleared first, the
	/// DeactivateCamera call here only hides the buttons and cursor.
	/// </summary>
	private static bool outsideDeactivate(bool active) {
		if(!active && activeCamera && activeCamera.IsExitBlocked()) {
			return false;
		}
		if(activeCamera != null) {
			activeCamera.SetActive(false);
			activeCamera = null;
			DeactivateCamera();
		}
		return true;
	}
	
	public static void Update() {
        if(activeCamera != null) {
			if(InputManager.IsKeyPress("free_mouse") && !BlockRightClickDeactivate && !activeCamera.IsExitBlocked()) {
				activeCamera.SetActive(false);
				DeactivateCamera();
			}
			Raycast();
		}
	}
	
	public static void Raycast(bool limitedRange = false) {
		RaycastHit hit;
		// With limitedRange the short interact ray is used, otherwise the full one. Either hit
		// drives the same hover and click handling.
		if(limitedRange && Raycaster.ShortRangeInteractRay(out hit) || !limitedRange && Raycaster.InteractRay(out hit)) {
			if(InputManager.IsKeyPress("interact")) {
				InteractionManager.Interact(hit.collider.gameObject);
		        CrosshairAndCursor.Interacted(hit.collider.gameObject);
			}
			InteractionManager.MouseOver(hit.collider.gameObject);
			CrosshairAndCursor.MouseOver(hit.collider.gameObject);
			CurrentMouseOver = hit.collider.gameObject;
		}
        else {
	        InteractionManager.MouseNotOver();
			CrosshairAndCursor.MouseOver(null);
			CurrentMouseOver = null;
        }
    }
	
    public static bool ScrollableCineCam {
	    get {
			if(activeCamera != null) {
				// A camera that lists its own "scroll" input hint takes the wheel, so scrolling is
				// free only without such a hint. With no active camera this is false.
				return !activeCamera.InputHints.Exists(ih => ih.Input == "scroll");
			}
			return false;
		}
	}

	public static void ActivateCamera(CineCamera camera) {
		// Only the first activation requests the foreground and may lock the cursor. A later call
		// keeps the current camera and only refreshes the buttons.
		if(activeCamera == null) {
			ScreenManager.RequestForeground("cinemanager");
			if(camera.DontGiveCursor) {
				CursorLock.LockCursor(true);
				eyeLevelCursor.SetActive(true);
			}
			activeCamera = camera;
		}
		panelNavigations[Side.Left].SetActive(camera.LeftCamera != null);
		panelNavigations[Side.Right].SetActive(camera.RightCamera != null);
	}
	
	public static void DeactivateCamera() {
		if(activeCamera != null) {
			activeCamera = null;
			ScreenManager.RequestBackground("cinemanager");
		}
		panelNavigations[Side.Left].SetActive(false);
		panelNavigations[Side.Right].SetActive(false);
		eyeLevelCursor.SetActive(false);
    }

    public static bool ShouldIndicateSlots => activeCamera != null && activeCamera.IndicateSlots;

    /// <summary>
    /// Replaces the active camera without touching the screen slot, so a sideways move keeps the
    /// mode open.
    /// </summary>
    public static void SwitchCamera(CineCamera camera) {
		activeCamera = camera;
		panelNavigations[Side.Left].SetActive(camera.LeftCamera != null);
		panelNavigations[Side.Right].SetActive(camera.RightCamera != null);
		eyeLevelCursor.SetActive(camera.DontGiveCursor);
	}

	private static void navigationClicked(Side side) {
		panelNavigations[side].GetComponent<Animation>().Play("nav_button_click");
        switch (side) {
	        case Side.Left:
		        activeCamera.LeftClicked();
				break;
	        default:
		        activeCamera.RightClicked();
		        break;
        }
	}
	
	private static void navigationMouseOver(Side side, bool over) {
		// Hover animations are skipped while the click animation plays, so it is not cut off.
		if(panelNavigations[side].GetComponent<Animation>().IsPlaying("nav_button_click")) return;
		panelNavigations[side].GetComponent<Animation>().ForwardReverse("nav_button_mouseover", over);
	}
}
