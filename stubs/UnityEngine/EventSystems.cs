// Stand-in for UnityEngine.EventSystems (EventSystem with its input module's mouse pointer, pointer event data, ExecuteEvents,
// handler interfaces, raycasters, UIBehaviour).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Mouse input runs as a small pipeline: EventSystem.Update reads the pointer, RaycastAll
    /// collects objects under it, and enter, press and release turn the topmost hit into calls
    /// found through ExecuteEvents. ExecuteEvents climbs parents to the first active component
    /// implementing each handler interface. Pointer data and the pressed click handler stay on the
    /// current system between frames, so each release pairs with the last press.
    /// </summary>
    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is dropped; Unity's BaseEventData keeps it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        /// <summary>
        /// Only the left button exists here; Unity's enum also has Right and Middle.
        /// </summary>
        public enum InputButton { Left = 0 }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
        public Vector2 delta { get; set; }
        public InputButton button { get; set; }
        public int clickCount { get; set; }
        public bool eligibleForClick { get; set; }
        public bool dragging { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
    }

    // The colliders under the pointer through the camera on this object, nearest first.
    public class PhysicsRaycaster : BaseRaycaster
    {
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            // Unity's PhysicsRaycaster sorts hits by distance and filters them by its event mask
            // and the camera's culling mask; here hits are added unfiltered, in the order
            // Physics.RaycastAll returns them.
            foreach (var hit in Physics.RaycastAll(GetComponent<Camera>().ScreenPointToRay(eventData.position)))
                resultAppendList.Add(new RaycastResult { gameObject = hit.collider.gameObject });
        }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static readonly EventFunction<IPointerEnterHandler> pointerEnterHandler = (h, e) => h.OnPointerEnter((PointerEventData)e);
        public static readonly EventFunction<IPointerExitHandler> pointerExitHandler = (h, e) => h.OnPointerExit((PointerEventData)e);
        public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, e) => h.OnPointerDown((PointerEventData)e);
        public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, e) => h.OnPointerUp((PointerEventData)e);
        public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, e) => h.OnPointerClick((PointerEventData)e);
        public static readonly EventFunction<IBeginDragHandler> beginDragHandler = (h, e) => h.OnBeginDrag((PointerEventData)e);
        public static readonly EventFunction<IDragHandler> dragHandler = (h, e) => h.OnDrag((PointerEventData)e);
        public static readonly EventFunction<IEndDragHandler> endDragHandler = (h, e) => h.OnEndDrag((PointerEventData)e);
        public static readonly EventFunction<ISelectHandler> selectHandler = (h, e) => h.OnSelect(e);
        public static readonly EventFunction<IDeselectHandler> deselectHandler = (h, e) => h.OnDeselect(e);

        // As Unity: every active and enabled component of the object implementing T gets the event.
        static List<T> handlers<T>(GameObject target) where T : IEventSystemHandler
        {
            var list = new List<T>();
            if (target == null || !target.activeInHierarchy) return list;
            foreach (var c in target.GetComponents<Component>())
                if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled)) list.Add(h);
            return list;
        }

        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            var list = handlers<T>(target);
            foreach (var h in list)
                try { functor(h, eventData); } catch (Exception e) { Debug.LogException(e); }
            return list.Count > 0;
        }

        // Walks up from root to the first object that handles T, sends it the event and returns it.
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            GameObject handler = GetEventHandler<T>(root);
            Execute(handler, eventData, callbackFunction);
            return handler;
        }

        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (var t = root == null ? null : root.transform; t != null; t = t.parent)
                if (handlers<T>(t.gameObject).Count > 0) return t.gameObject;
            return null;
        }
    }

    // One per scene in Unity; here `current` also makes one on first use when no scene has one.
    // Each frame the current one does its input module's part for the mouse: with a free cursor the
    // topmost object under the pointer (UI before 3D) gets enter and exit, and the left button presses,
    // clicks and drags (past 10 pixels) on it; a locked cursor points at nothing, as in Unity.
    // The static Click/BeginDrag/EndDrag are the stand-in's player: they send the events the way the
    // input module does for a press and release on a target, wherever the pointer is.
    public class EventSystem : UIBehaviour
    {
        static EventSystem s_Current;
        public static EventSystem current
        {
            get
            {
                if (s_Current == null) s_Current = FindObjectsOfType<EventSystem>().FirstOrDefault() ?? new GameObject("EventSystem").AddComponent<EventSystem>();
                return s_Current;
            }
        }

        GameObject m_Selected;
        PointerEventData m_Pointer;
        GameObject m_ClickHandler;

        public GameObject currentSelectedGameObject => m_Selected;

        void OnEnable() { s_Current = this; }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer = null)
        {
            if (m_Selected == selected) return;
            var data = pointer ?? new BaseEventData(this);
            ExecuteEvents.Execute(m_Selected, data, ExecuteEvents.deselectHandler);
            m_Selected = selected;
            ExecuteEvents.Execute(m_Selected, data, ExecuteEvents.selectHandler);
        }

        PointerEventData pointer => m_Pointer ??= new PointerEventData(this);

        // Exit goes to the old hovered object and its parents, enter to the new one and its parents,
        // both up to (not including) the parent they share.
        void enter(GameObject target)
        {
            var e = pointer;
            var old = e.pointerEnter;
            if (old == target) return;
            Transform common = null;
            if (old != null && target != null)
                for (var t = old.transform; t != null && common == null; t = t.parent)
                    if (target.transform.IsChildOf(t)) common = t;
            for (var t = old == null ? null : old.transform; t != null && t != common; t = t.parent)
                ExecuteEvents.Execute(t.gameObject, e, ExecuteEvents.pointerExitHandler);
            e.pointerEnter = target;
            for (var t = target == null ? null : target.transform; t != null && t != common; t = t.parent)
                ExecuteEvents.Execute(t.gameObject, e, ExecuteEvents.pointerEnterHandler);
        }

        // The left button: the only one the stand-in presses.
        void press(GameObject target, Vector2 position)
        {
            var e = pointer;
            e.position = e.pressPosition = position;
            e.delta = Vector2.zero;
            e.eligibleForClick = true;
            if (ExecuteEvents.GetEventHandler<ISelectHandler>(target) != m_Selected) SetSelectedGameObject(null, e);
            var pressed = ExecuteEvents.ExecuteHierarchy(target, e, ExecuteEvents.pointerDownHandler);
            m_ClickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            e.pointerPress = pressed != null ? pressed : m_ClickHandler;
            e.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(target);
        }

        void release(GameObject target)
        {
            var e = pointer;
            ExecuteEvents.Execute(e.pointerPress, e, ExecuteEvents.pointerUpHandler);
            if (e.eligibleForClick && m_ClickHandler != null && m_ClickHandler == ExecuteEvents.GetEventHandler<IPointerClickHandler>(target))
                ExecuteEvents.Execute(m_ClickHandler, e, ExecuteEvents.pointerClickHandler);
            if (e.dragging) ExecuteEvents.Execute(e.pointerDrag, e, ExecuteEvents.endDragHandler);
            e.eligibleForClick = e.dragging = false;
            e.pointerPress = e.pointerDrag = m_ClickHandler = null;
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            // Unity sorts results from all raycasters by priority, depth and distance; here
            // results from physics raycasters simply come after the others, each keeping its own
            // order.
            foreach (var r in FindObjectsOfType<BaseRaycaster>().OrderBy(r => r is PhysicsRaycaster))
                if (r.isActiveAndEnabled) r.Raycast(eventData, raycastResults);
        }

        void Update()
        {
            if (current != this) return;
            var e = pointer;
            var left = Mouse.current.leftButton;
            bool locked = Cursor.lockState == CursorLockMode.Locked;
            Vector2 at = locked ? new Vector2(-1, -1) : Mouse.current.position.ReadValue();
            e.delta = at - e.position;
            e.position = at;
            var hits = new List<RaycastResult>();
            if (!locked) RaycastAll(e, hits);
            GameObject over = hits.Count > 0 ? hits[0].gameObject : null;
            enter(over);
            if (left.wasPressedThisFrame) press(over, at);
            else if (left.wasReleasedThisFrame) release(over);
            if (!left.isPressed || e.pointerDrag == null || e.delta == Vector2.zero || locked) return;
            if (!e.dragging && (at - e.pressPosition).sqrMagnitude >= 100)
            {
                e.dragging = true;
                ExecuteEvents.Execute(e.pointerDrag, e, ExecuteEvents.beginDragHandler);
            }
            if (!e.dragging) return;
            if (e.pointerPress != e.pointerDrag)
            {
                ExecuteEvents.Execute(e.pointerPress, e, ExecuteEvents.pointerUpHandler);
                e.eligibleForClick = false;
                e.pointerPress = null;
            }
            ExecuteEvents.Execute(e.pointerDrag, e, ExecuteEvents.dragHandler);
        }

        // Pointer enter, down, up, click (when down and up are on the same click handler), then exit
        // unless the target was hovered before.
        public static void Click(GameObject target)
        {
            var es = current;
            bool hovered = es.pointer.pointerEnter == target;
            es.enter(target);
            es.press(target, es.pointer.position);
            es.release(target);
            if (!hovered) es.enter(null);
        }

        // Press on target at position and start dragging; EndDrag releases.
        public static void BeginDrag(GameObject target, Vector2 position)
        {
            var es = current;
            es.enter(target);
            es.press(target, position);
            var e = es.pointer;
            e.eligibleForClick = false;
            e.dragging = e.pointerDrag != null;
            ExecuteEvents.Execute(e.pointerDrag, e, ExecuteEvents.beginDragHandler);
        }

        public static void EndDrag()
        {
            var es = current;
            es.release(es.pointer.pointerEnter);
            es.enter(null);
        }
    }
}
