/*
 * Plays a checkbox sound whenever the attached Toggle changes, choosing the on or off variant from
 * the new value.
 */
using UnityEngine;
using UnityEngine.UI;

public class CheckboxControl : UIControl {

    void Awake() {
        GetComponent<Toggle>().onValueChanged.AddListener(valueChanged);
    }

    //when value changes
    void valueChanged(bool value) {
        SoundManager.Play("event:/SOUND FX/Buttons/Extra UI Buttons", "Button Type", value ? "Checkbox On" : "Checkbox Off");
    }
}
