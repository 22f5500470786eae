using UnityEngine;
using System.Collections.Generic;
using Pixeye.Unity;
using System.Linq;

// Interact with object to make something else happen.
//
// Optionally, to enable an interaction that keeps the mouse button pressed,
// set Hold = true.
// Dragging is allowed, after the first click.
//
// Responses defines what happens.
[HelpURL("https://docs.example/#/trigger-response?id=interacttrigger")]
public class InteractTrigger : Trigger {
  [Foldout("Indicator")]
  [Header("Only matters if Hold is ON")]
  public bool Blocking = true;

  [Foldout("Indicator")]
  public GameObject InteractIndicatorPosition;

  [Foldout("Indicator")]
  public InteractIndicator.InteractType InteractType;

  [Foldout("Indicator")]
  public bool Hold = false;

  [Foldout("Required Item")]
  public string Item = null;
  [Foldout("Required Item")]
  public bool KeepsItem = true;
  [Foldout("Required Item")]
  public List<GameObject> NoItemResponses;
  [Foldout("Required Item")]
  public Animation NoItemAnimation;
  [Foldout("Required Item")]
  public AnimationClip NoItemClip;
  private List<Response> noItemResponses;

  /// <summary>
  /// When a ping-pong trigger is on, the reverse collider is the drag target; otherwise the forward
  /// one is.
  /// </summary>
  private Collider currentDragCollider { get {
    if (!PingPong || !on) { return DragTargetCollider; }
    return ReverseDragTargetCollider;
  } }

  [Foldout("Drag System")]
  public Collider DragTargetCollider;

  // Used for reverse drag on ping-pong objects
  [Foldout("Drag System")]
  public Collider ReverseDragTargetCollider;

  [HideInInspector]
  public bool IsDragging = false;
  Ray dragStartRay;
  Ray lastFrameRay;
  /// <summary>
  /// Dragging only counts once the ray has moved at least this many degrees, or MIN_DRAG_MOVE world
  /// units, from where the drag started.
  /// </summary>
  const float MIN_DRAG_ANGLE = 6;
  const float MIN_DRAG_MOVE = 0.1f;


  public override void Start() {
    if (Started || DevOff) {
      return;
    }
    base.Start();
    if (NoItemResponses == null) {
      NoItemResponses = new List<GameObject>();
    }
    // No caller is passed, so these responses keep whatever Caller they already had.
    noItemResponses = Response.InitResponses(NoItemResponses);

    if (NoItemAnimation) {
      setupNoItemAnimation();
    }

    if (DragTargetCollider) {
      // Enabled when drag starts
      DragTargetCollider.enabled = false;
    }
    if (ReverseDragTargetCollider) {
      ReverseDragTargetCollider.enabled = false;
    }

    InteractionManager.AddSlot(gameObject, clicked);

    // InteractIndicator only if no collider
    if (GetComponent<Collider>() == null) {
      InteractIndicator.AddSlot(gameObject, InteractIndicatorPosition, InteractType, this);
    }
  }

  public void Update() {
    base.Update();

    if (IsDragging) {
      Ray ray = Raycaster.PlayerRay();
      // A ping-pong response flips on, which swaps the current collider. The newly current
      // collider starts disabled, so it is enabled here and the drag start is reset.
      if (currentDragCollider && !currentDragCollider.enabled) {
        currentDragCollider.enabled = true;
        dragStartRay = Raycaster.PlayerRay();
      }
      // Releasing the interact key or moving too far from trigger cancels dragging
      if (InputManager.IsKeyRelease("interact") || Vector3.Distance(ray.origin, gameObject.transform.position) > Config.Constants.InteractRange) {
        endDragging();
        if (currentDragCollider) {
          currentDragCollider.enabled = false;
        }
      } else if (!TriggerInProgress() || Interruptable) {
        if (Vector3.Angle(ray.direction, dragStartRay.direction) > MIN_DRAG_ANGLE || Vector3.Distance(ray.origin, dragStartRay.origin) > MIN_DRAG_MOVE) {
          // false ray movement - needs to move at least a bit in position or angle to register as dragging
          if (Vector3.Angle(ray.direction, lastFrameRay.direction) > 0.05f || Vector3.Distance(ray.origin, lastFrameRay.origin) > 0.001f) {
            // Just care about anything blocking the ray as possible mouse drag collider target
            if (Physics.Raycast(ray, out var hit, 100f, Raycaster.DragMask()) && hit.transform.gameObject == currentDragCollider.gameObject) {
              // This is disabled before Respond, because Respond can flip on and change which
              // collider is current.
              currentDragCollider.enabled = false;

              Respond();
              // Dragging continues only on ping-pong triggers whose responses all allow it, so one
              // held drag can move back and forth.
              if (!ContinouslyDraggable() || !PingPong) {
                endDragging();
              }
            }
          }
        }
      }

      // Keeping the last ray means a frame with almost no movement (under 0.05° and 0.001 units)
      // is not treated as a drag.
      lastFrameRay = ray;
    }

  }

  void OnDrawGizmos() {
    Gizmos.DrawIcon(transform.position, "slot.png");
  }

  // Public API to add dynamic Item consumption!
  public void AddNoItemResponse(Response response) {
    noItemResponses.Add(response);
  }

  void setupNoItemAnimation() {
    var resp = gameObject.AddComponent<AnimationResponse>();
    resp.Animation = NoItemAnimation;
    resp.Clip = NoItemClip;
    noItemResponses.Add(resp);
  }

  bool noItemResponseInProgress() {
    bool inProgress = false;
    foreach (Response resp in noItemResponses) {
      inProgress = inProgress || resp.IsHappening();
    }
    return inProgress;
  }

  void endDragging() {
    IsDragging = false;
  }

  void clicked() {
    // Drag triggers start dragging here and return early, so the Item requirement is never checked
    // on this path.
    if (currentDragCollider) {
      IsDragging = true;
      currentDragCollider.enabled = true;
      dragStartRay = Raycaster.PlayerRay();
      return;
    }

    // A null or empty Item means no item is needed.
    if (Item == null || Item == "") {
      Respond();
      return;
    }

    if (Inventory.HasItem(Item)) {
      // When KeepsItem is true, the item is removed before responding.
      if (KeepsItem) {
        Inventory.RemoveItem(Item);
      }
      Respond();
      return;
    }

    // No-item responses don't restart while the trigger can't run or while one of them is still
    // playing.
    if (NotHappening() || noItemResponseInProgress()) {
     return;
    }

    foreach (Response resp in noItemResponses) {
      resp.Trigger();
    }
  }
}
