// Stand-in for UnityEngine.EventSystems (EventSystem, pointer event data, ExecuteEvents, handler interfaces, UIBehaviour).
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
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
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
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

    // One per scene in Unity; here `current` also makes one on first use when the scene has none.
    // The static Hover/Unhover/Click/BeginDrag/DragTo/EndDrag are the stand-in's player: they send the
    // events the way Unity's input module does for a mouse over, press and release on a target.
    public class EventSystem : UIBehaviour
    {
        static EventSystem s_Current;
        public static EventSystem current
        {
            get
            {
                if (s_Current == null) s_Current = new GameObject("EventSystem").AddComponent<EventSystem>();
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

        void press(GameObject target, Vector2 position, PointerEventData.InputButton button)
        {
            var e = pointer;
            e.position = e.pressPosition = position;
            e.delta = Vector2.zero;
            e.button = button;
            e.eligibleForClick = true;
            e.clickCount = 1;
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

        public static void Hover(GameObject target) => current.enter(target);
        public static void Unhover() => current.enter(null);

        // Pointer enter, down, up, click (when down and up are on the same click handler), then exit
        // unless the target was hovered before.
        public static void Click(GameObject target, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
        {
            var es = current;
            bool hovered = es.pointer.pointerEnter == target;
            es.enter(target);
            es.press(target, es.pointer.position, button);
            es.release(target);
            if (!hovered) es.enter(null);
        }

        // Press on target at position and start dragging; DragTo moves (delta = the move); EndDrag releases.
        public static void BeginDrag(GameObject target, Vector2 position)
        {
            var es = current;
            es.enter(target);
            es.press(target, position, PointerEventData.InputButton.Left);
            var e = es.pointer;
            e.eligibleForClick = false;
            e.dragging = e.pointerDrag != null;
            ExecuteEvents.Execute(e.pointerDrag, e, ExecuteEvents.beginDragHandler);
        }

        public static void DragTo(Vector2 position)
        {
            var e = current.pointer;
            e.delta = position - e.position;
            e.position = position;
            if (e.dragging) ExecuteEvents.Execute(e.pointerDrag, e, ExecuteEvents.dragHandler);
        }

        public static void EndDrag()
        {
            var es = current;
            es.release(es.pointer.pointerEnter);
            es.enter(null);
        }
    }
}
