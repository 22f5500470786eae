using UnityEngine;
using UnityEngine.EventSystems;

// Hands the EventSystem's pointer events on this object (a 3D collider or a UI element) on as
// parameterless events, so callers can subscribe without implementing the handler interfaces.
public class ButtonEventProxy : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
{
    public event ParamlessFunction PointerClick;
    public event ParamlessFunction PointerEnter;
    public event ParamlessFunction PointerExit;
    public event ParamlessFunction PointerDown;

    public void OnPointerClick(PointerEventData eventData)
    {
        PointerClick?.Invoke();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        PointerEnter?.Invoke();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        PointerExit?.Invoke();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        PointerDown?.Invoke();
    }
}
