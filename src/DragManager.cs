/*
 * Turns registered colliders into drag controls. Pressing interact on one starts a drag. Once the
 * view ray has turned or moved far enough, hitting a collider named up/right or down/left calls
 * the slot's callback with true or false. Releasing interact ends the drag at any time.
 */
using System.Collections.Generic;
using UnityEngine;

public static class DragManager {
	
	public static Vector3 DragStartPoint { get; private set; }
	
	private class Draggable {
		public GameObject ColliderObject;
		public BoolFunction Callback;
	}
	private static List<Draggable> draggables;
	
	private static Draggable currentlyDragging;
	
	private static Ray dragStartRay;
	
	private static Vector3 originalDragCollPosition;
	private static Transform dragColl;

	public static void Destroy() {
		draggables = null;
		currentlyDragging = null;
    }

    public static void AddSlot(GameObject collider, BoolFunction callback) {
		if(draggables == null) draggables = new List<Draggable>();
		
		var newDraggable = new Draggable {ColliderObject = collider, Callback = callback};
		
		draggables.Add(newDraggable);
		
		InteractionManager.AddSlot(collider, () => startDragging(newDraggable), false);
	}
	
	public static void Update() {
		if(draggables == null) draggables = new List<Draggable>();
		
		if(currentlyDragging != null) {
			if(InputManager.IsKeyRelease("interact")) {
				stopDragging();
				return;
			}
			var ray = Raycaster.PlayerRay();
			// Nothing is evaluated until the ray turns past MinDragAngle degrees or its origin
			// moves past MinDragMovement, so a plain click completes no drag.
			if(Vector3.Angle(ray.direction, dragStartRay.direction) > Config.Constants.MinDragAngle || Vector3.Distance(ray.origin, dragStartRay.origin) > Config.Constants.MinDragMovement) {
				if(Raycaster.DragRaycast(out var hit)) {
					// Up/right is tested first, so a name matching both groups counts as up.
					if(upHit(hit)) {
						dragComplete(true);
						return;
					}
					if(downHit(hit)) {
						dragComplete(false);
					}
				}
			}
		}
	}
	
	public static void ActLikeDraggingSomething() {
		// The callback-less entry makes IsDragging true until interact is released.
		currentlyDragging = new Draggable();
	}
	
	public static bool IsDraggable(GameObject collider) {
		return draggables != null && draggables.Exists(d => d.ColliderObject == collider);
	}
	
	public static bool IsDragging() {
		return currentlyDragging != null;
    }

    private static void startDragging(Draggable draggable) {
		currentlyDragging = draggable;
		
		dragStartRay = Raycaster.PlayerRay();

		var p = draggable.ColliderObject.transform.parent;
		
		// The drag_colliders group is either the parent itself or a child of it. It is moved to
		// the grab point so the direction colliders surround that point, and stopDragging puts it
		// back.
		if(p.name == "drag_colliders") 
			dragColl = p;
		else if(p.Find("drag_colliders") != null)
			dragColl = p.Find("drag_colliders");
		
		if(Raycaster.InteractRay(out var hit)) {
			DragStartPoint = hit.point;
			if (dragColl != null) {
				originalDragCollPosition = dragColl.position;
				dragColl.position = hit.point;
			}
		}
    }
	
	private static bool upHit(RaycastHit hit) {
		return hit.collider.name.Contains("up") || hit.collider.name.Contains("right");
	}
	
    private static bool downHit(RaycastHit hit) {
        return hit.collider.name.Contains("down") || hit.collider.name.Contains("left");
    }

    private static void dragComplete(bool up) {
		// A drag with no callback (ActLikeDraggingSomething) lasts until interact is released.
		if(currentlyDragging.Callback == null) return;
		currentlyDragging.Callback(up);
        stopDragging();
	}

    private static void stopDragging() {
		currentlyDragging = null;
		if (dragColl != null) {
            dragColl.position = originalDragCollPosition;
            dragColl = null;
        }
	}
}
