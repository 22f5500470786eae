/*
 * Plays a sound on press and release of a UI button, adding to the hover sound it inherits from
 * UIControl; each sound uses the default event unless its override is set in the inspector.
 */
using UnityEngine;
using FMODUnity;
using UnityEngine.EventSystems;

public class ButtonControl : UIControl, IPointerDownHandler, IPointerUpHandler {

    public EventReference PointerUpOverride;
    public EventReference PointerDownOverride;

    //clicked
    public void OnPointerDown(PointerEventData eventData) {
        if (PointerDownOverride.IsNull) {
            SoundManager.Play("event:/SOUND FX/Buttons/MouseDown");
        } else {
            // A set override is played as a one-shot at the world origin, because a new Vector3 is
            // all zeros.
            RuntimeManager.PlayOneShot(PointerDownOverride, new Vector3());
        }
    }

    //release
    public void OnPointerUp(PointerEventData eventData) {
        if (PointerUpOverride.IsNull) {
            SoundManager.Play("event:/SOUND FX/Buttons/MouseUp");
        } else {
            RuntimeManager.PlayOneShot(PointerUpOverride, new Vector3());
        }
    }
}
