// Stand-in for Unity's uGUI (UnityEngine.UI controls and graphics, and UnityEngine.Canvas).
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public float scaleFactor = 1f;
        public static void ForceUpdateCanvases() { }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        public virtual Color color { get => m_Color; set => m_Color = value; }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        [SerializeField] float m_FillAmount = 1f;
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value; }
    }

    public class LayoutElement : UIBehaviour { }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
        public Vector2 normalizedPosition;
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, ISelectHandler, IDeselectHandler
    {
        [SerializeField] bool m_Interactable = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public virtual bool IsInteractable() => m_Interactable;

        public virtual void Select() => EventSystem.current.SetSelectedGameObject(gameObject);

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsInteractable())
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
        }
        // Nothing to do, but as in Unity the pointer up stops here (ExecuteHierarchy goes no higher).
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable()) m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] bool m_IsOn;

        public bool isOn
        {
            get => m_IsOn;
            set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable()) isOn = !isOn;
        }
    }

    // The value is clamped to [minValue, maxValue] (rounded with wholeNumbers); changing a bound
    // re-clamps it. onValueChanged fires only when the value changes.
    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();
        public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        [SerializeField] float m_MinValue, m_MaxValue = 1f, m_Value;
        public bool wholeNumbers;

        public float minValue { get => m_MinValue; set { if (m_MinValue != value) { m_MinValue = value; set(m_Value); } } }
        public float maxValue { get => m_MaxValue; set { if (m_MaxValue != value) { m_MaxValue = value; set(m_Value); } } }
        public virtual float value { get => m_Value; set => set(value); }

        void set(float input)
        {
            var v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (wholeNumbers) v = Mathf.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            m_OnValueChanged.Invoke(v);
        }
    }

    // The list that opens on a click is not rebuilt: the player's choice is `value = index`.
    public class Dropdown : Selectable, IPointerClickHandler
    {
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] int m_Value;
        [SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();
        public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public List<OptionData> options { get => m_Options; set => m_Options = value; }

        // Clamped to the options; ignored with no options or no change.
        public int value
        {
            get => m_Value;
            set
            {
                if (m_Options.Count == 0 || (value = Mathf.Clamp(value, 0, m_Options.Count - 1)) == m_Value) return;
                m_OnValueChanged.Invoke(m_Value = value);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData) { }
    }

    // Hits the active, enabled Graphics below this object whose RectTransform contains
    // eventData.position, topmost (last drawn) first. Stand-in convention: screen and world are the
    // same plane, so a graphic covers its rect (pivot-relative, unscaled) around the x/y of its world
    // position. Graphics on plain Transforms are never hit.
    public class GraphicRaycaster : BaseRaycaster
    {
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var graphics = GetComponentsInChildren<Graphic>();
            for (int i = graphics.Length - 1; i >= 0; i--)
            {
                if (!graphics[i].isActiveAndEnabled || !(graphics[i].transform is RectTransform rt)) continue;
                var r = rt.rect;
                var p = eventData.position - (Vector2)rt.position;
                if (p.x >= r.xMin && p.x <= r.xMax && p.y >= r.yMin && p.y <= r.yMax)
                    resultAppendList.Add(new RaycastResult { gameObject = graphics[i].gameObject });
            }
        }
    }
}
