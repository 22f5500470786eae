/*
 * Gives gamepad users a virtual cursor on the 3D canvas. SetStatus turns it on or off, and only
 * when a controller is in use. While it is on, Update moves the cursor point with the look stick
 * and raycasts the canvas at that point. When "interact" is pressed over a UI element, it sends
 * that element the click, down and up pointer events. MousePosition and EventPosition return the
 * cursor point on a controller and the real mouse position otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using System.Collections.Generic;

// https://forum.unity.com/threads/raycast-for-ui-in-3d.549319/

public class ControllerMenu {
    private static bool Active = false;

    // controller mouse
    private static Vector2 point;
    private static GameObject cursor;

    public static void Start() {
        cursor = GameObject.Find("/3d_canvas_camera/3d_canvas/3d_canvas_middle/controller_cursor");
        cursor.SetActive(false);
    }

    private static void inputDeviceSwitched(bool controller) {
        if (Active && !controller)
            cursor.SetActive(false);
        Active = false;
    }

    public static void SetStatus(bool value) {
        if (!InputManager.IsController())
            return;

        // Resetting the point to (0, 0) puts the cursor at the centre, because scalePoint adds
        // half the screen size.
        Active = value;
        cursor.SetActive(value);
        point = new Vector2(0, 0);
    }

    public static Vector2 EventPosition() {
        if (InputManager.IsController())
            return new Vector2(point.x, Screen.height - point.y);
        return Event.current.mousePosition;
    }

    public static Vector2 MousePosition() {
        if (InputManager.IsController())
            return point;
        return Mouse.current.position.ReadValue();
    }

    public static void Update() {
        if (Active) {

            // Full stick deflection for one second moves the point by a third of the screen width;
            // on a 1920-wide screen that is 640 units, using integer division.
            point += InputManager.LookVector * Time.deltaTime * (Screen.width / 3);

            // Update controller cursor
            cursor.transform.localPosition = new Vector3(point.x, point.y, 0);



            // Raycast on 'controller cursor' thingy
            PointerEventData pointerData = new PointerEventData(EventSystem.current) { position = scalePoint(point) };
            List<RaycastResult> results = new List<RaycastResult>();

            // https://forum.unity.com/threads/raycast-for-ui-in-3d.549319/
            // Auto converts to screen space and lets me find the UI button
            GOCache.Find("/3d_canvas_camera/3d_canvas/3d_canvas_middle").GetComponent<GraphicRaycaster>().Raycast(pointerData, results);

            // The stick only moves the cursor; nothing is pressed unless the raycast hit at least
            // one UI element.
            if (results.Count > 0)
            {

                if (InputManager.IsKeyPress("interact")) {
                    pointerData.pressPosition = scalePoint(point);
                    pointerData.button = PointerEventData.InputButton.Left;
                    pointerData.clickCount = 1;
                    pointerData.eligibleForClick = true;
                    // The events go to the first hit and bubble up its hierarchy, so a Button
                    // found on a parent object still receives the click.
                    ExecuteEvents.ExecuteHierarchy(results[0].gameObject, pointerData, ExecuteEvents.pointerClickHandler);
                    ExecuteEvents.ExecuteHierarchy(results[0].gameObject, pointerData, ExecuteEvents.pointerDownHandler);
                    ExecuteEvents.ExecuteHierarchy(results[0].gameObject, pointerData, ExecuteEvents.pointerUpHandler); 
                }
            }
        }
    }

    private static Vector2 scalePoint(Vector2 point) {
        // Turns the centred cursor point into screen pixels; on a 1920x1080 screen, (100, 50)
        // becomes (1054, 587).
        return new Vector2(point.x * 0.94f + Screen.width / 2, point.y * 0.94f + Screen.height / 2);
    }
}
