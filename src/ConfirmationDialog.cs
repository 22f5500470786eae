/*
 * Drives the single shared yes/no popup under /CANVAS/popup_window through static state. Start
 * must run first, because it looks up the text and button objects and wires the two buttons.
 * Confirm or ConfirmYesNo then fills in the texts, stores the two callbacks and shows the popup.
 * The left button runs the confirm callback and the right button runs the cancel callback. Only
 * one question can be open at a time, so opening another replaces the stored callbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public static class ConfirmationDialog {
    static GameObject confirmParent;
    static TMP_Text question;
    static Text back;
    static Text confirm;
    
    static ParamlessFunction confirmCallback;
    static ParamlessFunction cancelCallback;

    static bool on = false;
    /// <summary>
    /// True from the moment a question opens until it is confirmed or cancelled.
    /// </summary>
    public static bool Active { get => on; }

    public static void Start() {
        confirmParent = GoFind("");
        question = GoFind("popup_text").GetComponent<TMP_Text>();
        back = GoFind("popup_buttons/popup_button_right/Text").GetComponent<Text>();
        confirm = GoFind("popup_buttons/popup_button_left/Text").GetComponent<Text>();
        // The right button is the back/no button, so it goes through CancelDialog and runs the
        // cancel callback.
        GoFind("popup_buttons/popup_button_right").GetComponent<Button>().onClick.AddListener(CancelDialog);
        GoFind("popup_buttons/popup_button_left").GetComponent<Button>().onClick.AddListener(ConfirmClicked);
        confirmParent.SetActive(false);
    }

    public static void Confirm(ConfirmationType type, ParamlessFunction onConfirm, ParamlessFunction onCancel) {
        setupConfirmation(type, onConfirm, onCancel);
        back.text = Texts.Get("menu.confirmations.back");
        // The confirm label comes from a key built from the type, so duplicate_bindings reads
        // "menu.confirmations.duplicate_bindings_confirm".
        confirm.text = Texts.Get("menu.confirmations." + type.ToString() + "_confirm");
    }

    public static void ConfirmYesNo(ConfirmationType type, ParamlessFunction onConfirm, ParamlessFunction onCancel) {
        setupConfirmation(type, onConfirm, onCancel);
        back.text = Texts.Get("miscellaneous.no");
        confirm.text = Texts.Get("miscellaneous.yes");
    }

    private static void setupConfirmation(ConfirmationType type, ParamlessFunction onConfirm, ParamlessFunction onCancel) {
        on = true;
        confirmCallback = onConfirm;
        cancelCallback = onCancel;
        // The question text is looked up with the type's enum name, for example
        // "menu.confirmations.duplicate_bindings".
        question.text = Texts.Get("menu.confirmations." + type.ToString());
        confirmParent.SetActive(true);
        Helpers.PlayForward(confirmParent.GetComponent<Animation>());
    }

    public static void Confirm(ConfirmationType type, ParamlessFunction onConfirm) {
        // An empty cancel action is passed so that cancelCallback is never left unset by this
        // overload.
        Confirm(type, onConfirm, () => {});
    }

    public static void CancelDialog() {
        // The guard lets callers such as EscMenu cancel even when no dialog is open, without
        // running a stale cancel callback again.
        if (!on) {
            return;
        }
        // The flag is cleared before the callback runs, so a callback that opens a new question
        // leaves it set and the delayed hide skips it.
        on = false;
        Helpers.PlayReverse(confirmParent.GetComponent<Animation>());
        // The window is hidden only after the reverse clip has had time to play, and not when a
        // new question has opened meanwhile.
        Timeout.SetTimeout(Helpers.DefaultState(confirmParent.GetComponent<Animation>()).length,
            () => { if (!on) confirmParent.SetActive(false); });
        cancelCallback();
    }

    public static void ConfirmClicked() {
        if (!on) {
            return;
        }
        on = false;
        // Unlike cancelling, confirming hides the window at once, with no reverse animation.
        confirmParent.SetActive(false);
        confirmCallback();
    }

    static GameObject GoFind(string path) {
        return GOCache.Find("/CANVAS/popup_window/" + path);
    }

}
