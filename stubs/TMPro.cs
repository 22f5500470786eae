// Stand-in for TextMeshPro (TMP_Text, TextMeshProUGUI, TextMeshPro, TMP_TextInfo, TMP_InputField).
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public struct TMP_CharacterInfo
    {
        public float xAdvance;
    }

    public class TMP_TextInfo
    {
        public int characterCount;
        public TMP_CharacterInfo[] characterInfo;
    }

    // Layout is monospace: each character advances 0.5 x fontSize (in points, x 0.1 for 3D
    // TextMeshPro, whose world units are a tenth of a point); a newline returns to x 0.
    public class TMP_Text : Graphic
    {
        [SerializeField] protected string m_text = "";
        public virtual string text { get => m_text; set => m_text = value; }
        const float fontSize = 36f;
        protected virtual float unitsPerPoint => 1f;

        public TMP_TextInfo textInfo
        {
            get
            {
                var s = m_text ?? "";
                var info = new TMP_TextInfo { characterCount = s.Length, characterInfo = new TMP_CharacterInfo[s.Length] };
                float x = 0, advance = 0.5f * fontSize * unitsPerPoint;
                for (int i = 0; i < s.Length; i++)
                {
                    x = s[i] == '\n' ? 0 : x + advance;
                    info.characterInfo[i] = new TMP_CharacterInfo { xAdvance = x };
                }
                return info;
            }
        }

        // textInfo above is laid out from the text when read, so there is no mesh to bring up to date.
        public virtual void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false) { }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text
    {
        protected override float unitsPerPoint => 0.1f;
    }

    // Focus follows selection as in TMP: selecting (Select, a click, ActivateInputField) focuses it,
    // deselecting ends the edit. The stand-in player types by setting `text` (which raises
    // onValueChanged on a change) and presses Enter with Submit() (onSubmit, while focused).
    public class TMP_InputField : Selectable, IPointerClickHandler
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = "";
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] SubmitEvent m_OnSubmit = new SubmitEvent();
        bool m_Focused;

        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public SubmitEvent onSubmit { get => m_OnSubmit; set => m_OnSubmit = value; }

        public string text
        {
            get => m_Text;
            set
            {
                value ??= "";
                if (m_Text == value) return;
                m_Text = value;
                m_OnValueChanged.Invoke(value);
            }
        }

        public void ActivateInputField()
        {
            m_Focused = true;
            EventSystem.current.SetSelectedGameObject(gameObject);
        }

        public void DeactivateInputField() => m_Focused = false;

        public void Submit()
        {
            if (!m_Focused) return;
            m_OnSubmit.Invoke(m_Text);
            DeactivateInputField();
        }

        public override void OnSelect(BaseEventData eventData) => ActivateInputField();
        public override void OnDeselect(BaseEventData eventData) => DeactivateInputField();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) ActivateInputField();
        }
    }
}
