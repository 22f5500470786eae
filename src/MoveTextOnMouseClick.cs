/*
 * Pushes the assigned text down by moveAmount while the pointer is held on this element, and puts
 * it back on release or when the component is disabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MoveTextOnMouseClick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public float moveAmount = 10f;
    public Transform text;

    /// <summary>
    /// Captured in Start, so text must be assigned before then.
    /// </summary>
    private Vector3 originalLocalPosition;

    private void Start()
    {
        originalLocalPosition = text.localPosition;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        text.localPosition = text.localPosition.ReplaceY(text.localPosition.y - moveAmount);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        text.localPosition = originalLocalPosition;
    }

    private void OnDisable()
    {
        text.localPosition = originalLocalPosition;
    }
}
