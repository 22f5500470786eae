using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Opening plays on pointer up. Both a value change and losing selection play the select sound.
/// </summary>
public class DropdownControl : UIControl, IPointerUpHandler, IDeselectHandler {

    void Awake() {
        GetComponent<Dropdown>().onValueChanged.AddListener(valueChanged);
    }

    //clicked to open dropdown
    public void OnPointerUp(PointerEventData eventData) {
        SoundManager.Play("event:/SOUND FX/Buttons/Extra UI Buttons", "Button Type", "Dropdown Open");
    }

    //opens dropdown, closes through clicking away, or selecting something
    void valueChanged(int value) {
        SoundManager.Play("event:/SOUND FX/Buttons/Extra UI Buttons", "Button Type", "Dropdown Select");
    }

    //selected when dropdown is closed
    public void OnDeselect(BaseEventData eventData) {
        SoundManager.Play("event:/SOUND FX/Buttons/Extra UI Buttons", "Button Type", "Dropdown Select");
    }
}
