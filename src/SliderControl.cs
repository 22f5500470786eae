/*
 * Plays a tick while a slider's value changes, and shows its handle once the slider is pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SliderControl : UIControl, IPointerDownHandler {

    /// <summary>
    /// Holds the time the last tick played. Its start value of 0 also silences changes made within
    /// the first 0.06 s of game time.
    /// </summary>
    float sliderTickCooldown = 0;

    void Awake() {
        GetComponent<Slider>().onValueChanged.AddListener(valueChanged);
    }

    //changed
    void valueChanged(float value) {
        //cooldown
        if (Time.time - sliderTickCooldown < 0.06f) {
            return;
        }
        // The timestamp moves only when a tick plays, so changes at 0.00, 0.03 and 0.07 s give
        // ticks at 0.00 and 0.07 s.
        sliderTickCooldown = Time.time;
        SoundManager.Play("event:/SOUND FX/Buttons/Extra UI Buttons", "Button Type", "Slider Tick");
    }

    //dragging
    public void OnPointerDown(PointerEventData eventData) {
        // The handle image is only ever switched on here, so after the first press it stays
        // visible.
        transform.Find("Handle Slide Area").Find("Handle").GetComponent<Image>().enabled = true;
    }
}
