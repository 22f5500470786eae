/*
 * Shows one pointer graphic at a time: a fixed crosshair while the cursor is locked, or a
 * hand-indicator parent that follows the mouse while it is free. Start must run first, because it
 * looks up the canvas objects and builds the table of indicator children, one per interaction
 * type. Each indicator is shown or hidden through the alpha of its Image. MouseOver picks the
 * indicator for the object under the pointer and cross-fades to it, Interacted briefly swaps in
 * the click indicator, and FreeMouseSwitched, called from CursorLock, swaps between crosshair and
 * hand parent; all of them share the static fields below.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public static class CrosshairAndCursor
{
    private static GameObject crosshair;

    private static GameObject cursorParent;

    /// <summary>
    /// Type whose indicator is currently at full alpha; MouseOver compares the wanted type against
    /// it to decide whether a cross-fade is needed.
    /// </summary>
    private static InteractIndicator.InteractType currentInteract;

    private static Dictionary<InteractIndicator.InteractType, GameObject> indicators;

    private static bool cursorLocked;

    private static bool hidden;

    /// <summary>
    /// Id of the latest fade-in animation, kept so the next change or a lock switch can stop it
    /// before it finishes.
    /// </summary>
    private static int alphaAnimId;

    public static void Start()
    {
        cursorLocked = true;
        // The menu scene hides the pointers; a new scene starts with them shown.
        hidden = false;
        currentInteract = InteractIndicator.InteractType.Dot;
        // Both pointer objects start inactive; only the one chosen by currentPointerObject is
        // switched on at the end of Start.
        crosshair = GOCache.Find("/CANVAS/CROSSHAIRS/default");
        crosshair.SetActive(false);
        cursorParent = GOCache.Find("/CANVAS/interact_indicators/cursor_mouse_indicator_hand");
        cursorParent.SetActive(false);

        indicators = new Dictionary<InteractIndicator.InteractType, GameObject>
        {
            { InteractIndicator.InteractType.Dot, GOCache.Find("/CANVAS/interact_indicators/cursor_mouse_indicator_hand/slot_indicator_dot") },
            { InteractIndicator.InteractType.Cursor, GOCache.Find("/CANVAS/interact_indicators/cursor_mouse_indicator_hand/slot_indicator_cursor") },
            { InteractIndicator.InteractType.Hand, GOCache.Find("/CANVAS/interact_indicators/cursor_mouse_indicator_hand/slot_indicator_hand") },
            { InteractIndicator.InteractType.Inspect, GOCache.Find("/CANVAS/interact_indicators/cursor_mouse_indicator_hand/slot_indicator_zoom") },
            { InteractIndicator.InteractType.Grab, GOCache.Find("/CANVAS/interact_indicators/cursor_mouse_indicator_hand/slot_indicator_hand_open") },
            { InteractIndicator.InteractType.Grabbing, GOCache.Find("/CANVAS/interact_indicators/cursor_mouse_indicator_hand/slot_indicator_hand_grab") },
            { InteractIndicator.InteractType.Back, GOCache.Find("/CANVAS/interact_indicators/cursor_mouse_indicator_hand/slot_indicator_back") },
            { InteractIndicator.InteractType.Click, GOCache.Find("/CANVAS/interact_indicators/cursor_mouse_indicator_hand/slot_indicator_hand_click") },
        };
        // cursorLocked was set to true above, so this activates the crosshair.
        currentPointerObject.SetActive(true);
    }

    public static void Update()
    {
        if (!cursorLocked)
        {
            // Moves the whole indicator parent to the mouse position in screen pixels; while
            // locked nothing moves and the crosshair stays where the canvas places it.
            GOCache.Find("/CANVAS/interact_indicators/cursor_mouse_indicator_hand").transform.position = Mouse.current.position.ReadValue();
        }
    }

    public static void Hide(bool hidden)
    {
        // Only the object for the current lock state is toggled; the other one stays inactive.
        currentPointerObject.SetActive(!hidden);
        CrosshairAndCursor.hidden = hidden;
    }

    public static void MouseOver(GameObject colliderObject)
    {
        if (hidden) return;

        // Each later check overrides the earlier result, so an active drag wins over everything,
        // then a CineCamSlot's own type, then a name containing EXIT, then draggable, then
        // interactable as Dot, else Cursor; e.g. a draggable interactable named "EXIT_door" ends
        // as Back.
        InteractIndicator.InteractType shouldBeInteract = InteractionManager.IsInteractable(colliderObject) ? InteractIndicator.InteractType.Dot : InteractIndicator.InteractType.Cursor;
        if (shouldBeInteract == InteractIndicator.InteractType.Dot && DragManager.IsDraggable(colliderObject))
        {
            shouldBeInteract = InteractIndicator.InteractType.Grab;
        }
        if (colliderObject != null && colliderObject.name.Contains("EXIT"))
        {
            shouldBeInteract = InteractIndicator.InteractType.Back;
        }
        if (colliderObject != null && colliderObject.GetComponent<CineCamSlot>())
        {
            shouldBeInteract = colliderObject.GetComponent<CineCamSlot>().InteractType;
        }
        if (DragManager.IsDragging())
        {
            shouldBeInteract = InteractIndicator.InteractType.Grabbing;
        }

        if (currentInteract != shouldBeInteract)
        {
            // The previous fade-in is stopped so two fade-ins don't run at once; the new indicator
            // ramps in over 0.1 s while the old one fades from 1 to 0.
            AnimController.StopAnim(alphaAnimId);
            alphaAnimId = AnimController.Animation(0.1f, (value) => { setAlpha(shouldBeInteract, value); });
            // Copied into a local so the fade-out lambda keeps the old type after currentInteract
            // is reassigned below.
            InteractIndicator.InteractType lastInteract = currentInteract;
            AnimController.Animation(0.1f, 1, 0, (value) => { setAlpha(lastInteract, value); }, false);

            currentInteract = shouldBeInteract;
        }

    }

    public static void Interacted(GameObject colliderObject)
    {
        // Click feedback only plays on plain interactable objects while Dot is showing and nothing
        // is being dragged.
        if (DragManager.IsDraggable(colliderObject) || colliderObject.name.Contains("EXIT") || DragManager.IsDragging() || currentInteract != InteractIndicator.InteractType.Dot) return;
        setAlpha(currentInteract, 0);
        setAlpha(InteractIndicator.InteractType.Click, 1);
        // After 0.15 s the click indicator is hidden and whatever type is current at that moment
        // is restored, which can differ from the one hidden above if MouseOver changed it
        // meanwhile.
        Timeout.SetTimeout(0.15f, () => { setAlpha(InteractIndicator.InteractType.Click, 0); setAlpha(currentInteract, 1); });
    }

    private static void setAlpha(InteractIndicator.InteractType type, float value)
    {
        // Color is reset to white each time; only alpha carries the state.
        indicators[type].GetComponent<Image>().color = new Color(1, 1, 1, value);
    }

    public static void FreeMouseSwitched()
    {
        // Acts only on a real change of lock state, so repeated LockCursor calls with the same
        // value do nothing here.
        if (cursorLocked != CursorLock.IsLocked)
        {
            AnimController.StopAnim(alphaAnimId);
            // Deactivated before cursorLocked changes so the old object is turned off, then the
            // object for the new state is turned on.
            currentPointerObject.SetActive(false);
            cursorLocked = CursorLock.IsLocked;
            currentPointerObject.SetActive(true);
            setAlpha(currentInteract, 0);
            // A free cursor in the menu scene or with escmenu open shows Back, otherwise Cursor.
            currentInteract = QHelpers.MenuScene || ScreenManager.IsActive("escmenu") ? InteractIndicator.InteractType.Back : InteractIndicator.InteractType.Cursor;
            if (!cursorLocked)
            {
                // When locking, the indicator stays at alpha 0 and the crosshair alone shows; when
                // freeing, the new indicator is made visible and Update snaps the parent to the
                // mouse at once.
                setAlpha(currentInteract, 1);
                Update();
            }
        }
    }

    public static GameObject currentPointerObject
    {
        get { return cursorLocked ? crosshair : cursorParent; }
    }
}
