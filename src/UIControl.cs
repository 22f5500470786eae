/*
 * Base class for every menu control: it plays a hover sound on pointer enter, using the default
 * event or the optional FMOD override from the inspector.
 */
using UnityEngine;
using FMODUnity;
using UnityEngine.EventSystems;

public abstract class UIControl : MonoBehaviour, IPointerEnterHandler {
    
    [Header("These may be left empty, then default sounds will play")]
    public EventReference PointerEnterOverride;

    //mouse hover over anything selectable
    public void OnPointerEnter(PointerEventData eventData) {
        if (PointerEnterOverride.IsNull) {
            SoundManager.Play("event:/SOUND FX/Buttons/MouseOver");
        } else {
            RuntimeManager.PlayOneShot(PointerEnterOverride, new Vector3());
        }
    }
}
