using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using UnityEngine.InputSystem;
using TMPro;

/// <summary>
/// Shows up to two keyboard bindings per entry in buttonNames on button_1/button_2 under rootPath,
/// rebinds them on click and saves overrides as JSON in PlayerPrefs.
/// </summary>
public class BindingsManager {

    /// <summary>
    /// Each name must match an action from InputManager.GetInputAction and have button_1 and
    /// button_2 children under rootPath.
    /// </summary>
    private List<string> buttonNames = new List<string>{
        "interact",
        "forward",
        "backward",
        "strafe_left",
        "turn_left",
        "strafe_right",
        "turn_right",
        "jump",
        "sprint",
        "crouch",
        "zoom",
        "free_mouse",
        "next",
        "previous",
        "inventory",
        "notebook",
        "photo",
        "undo",
        "reset",
        "map",
        "flash",
        "interact_helper",
        "ingame_menu",
        "photo_hand_inspect"
    };

    // Holds the current inputactions and a string how to display it
    private Dictionary<string, List<ButtonKeybind>> currentKeybinds;
    // Will cause bugs if the rootpath doesnt exist in any button names
    private string rootPath;
    private GameObject bindGui;

    /// <summary>
    /// rootPath is prefixed directly to the button name, so it must end with a slash, giving for
    /// example rootPath + "forward/button_1".
    /// </summary>
    public BindingsManager(string rootPath) { 

        this.rootPath = rootPath;
        foreach (string button in buttonNames) {
            // on function needs hard copy of string buttonName, otherwise button/2 = button/4 = button/6
            string buttonSave = button;
            // The second argument is the slot index into currentKeybinds[evt], not the binding
            // index.
            GOCache.Find(rootPath + button + "/button_1").GetComponent<Button>().onClick.AddListener(() => changeBinding(buttonSave, 0));
            GOCache.Find(rootPath + button + "/button_2").GetComponent<Button>().onClick.AddListener(() => changeBinding(buttonSave, 1));
        }
        bindGui = GOCache.Find("/CANVAS/keybind_window");
        bindGui.SetActive(false);
        // currentKeybinds is only built by SetupButtons, which has to run before any button click
        // reaches changeBinding.
        loadRebinds();
    }


    /// <summary>
    /// A missing or empty "rebinds" preference leaves the default bindings in place.
    /// </summary>
    private void loadRebinds() {
        var rebinds = PlayerPrefs.GetString("rebinds");
        if (!string.IsNullOrEmpty(rebinds)) {
            InputSystem.actions.LoadBindingOverridesFromJson(rebinds);
        }
    }

    private void saveRebinds() {
        var rebinds = InputSystem.actions.SaveBindingOverridesAsJson();
        PlayerPrefs.SetString("rebinds", rebinds);
    } 


    // This function is called when any of the rebinds are called
    private void keybindsChanged() {
        // Reset keybind labels and write them to PlayerPrefs
        SetupButtons();
        // Update tutorial labels. Could've used callbacks too
        Tutorial.UpdateTexts();
        saveRebinds();
    }

    /// <summary>
    /// evt is a buttonNames entry and button is slot 0 or 1; a slot with no keyboard binding behind
    /// it does nothing.
    /// </summary>
    private void changeBinding(String evt, int button) {
        if (currentKeybinds[evt].Count > button) {
            InputAction action = currentKeybinds[evt][button].InputAction;
            int bindingId = currentKeybinds[evt][button].BindingNum;
            // Disable action while rebinding
            action.Disable();
            // https://forum.unity.com/threads/new-input-system-binding-devices-and-the-paths.914567/ Newer version doesnt have keyboard etc
            action.PerformInteractiveRebinding(bindingId)
                .WithCancelingThrough("<Keyboard>/escape")
                .OnCancel(operation => {
                    // Cancelling only re-enables the action, hides the popup and frees the
                    // operation, so nothing is saved.
                    action.Enable();
                    setBindGui(false);
                    operation.Dispose();
                })
                .OnComplete(operation => {
                    // If the binding is delete remove it by applying empty path to override
                    if (action.bindings[bindingId].overridePath == "<Keyboard>/delete")
                        action.ApplyBindingOverride(bindingId, "");
                    // The move remap runs before keybindsChanged, so the save happens after it.
                    remapMovementsIfApplicable(evt, button);
                    keybindsChanged();
                    action.Enable();
                    setBindGui(false);
                    operation.Dispose();
                    // Runs last, so a duplicate prompt appears after labels are refreshed and the
                    // new binding is saved.
                    checkDuplicateButtons(action, action.bindings[bindingId].effectivePath);
                }).Start();
            setBindGui(true);
        }
    }

    /// <summary>
    /// Mirrors the four direction actions onto the composite "move" action. Its bindings are taken
    /// to sit in pairs from index 2, so strafe_left slot 1 writes binding 6 + 1 = 7.
    /// </summary>
    private void remapMovementsIfApplicable(string evt, int button) {
        Dictionary<string, int> wasdMapping = new Dictionary<string, int>{
            {"forward", 2},
            {"backward", 4},
            {"strafe_left", 6},
            {"strafe_right", 8}
        };

        if (!wasdMapping.ContainsKey(evt))
            return;

        ButtonKeybind key = currentKeybinds[evt][button];
        string path = key.InputAction.bindings[key.BindingNum].effectivePath;
        // An empty path from a cleared binding is copied too, which clears the matching move
        // binding.
        int bindingId = wasdMapping[evt] + button;

        // get 2d action
        var inputAction = InputManager.GetInputAction("move");
        inputAction.ApplyBindingOverride(bindingId, path);
    }

    private void setBindGui(bool value) {
        // To tell that clicking on some window is rebindable / make sure you know youre changing keybinds tho
        bindGui.SetActive(value);
        if (value) {
            bindGui.transform.Find("popup_text").GetComponent<TMP_Text>().text = Texts.Get("menu.rebind");
        }
    }


    /// <summary>
    /// Prompts once, on the first conflict found. Empty paths are skipped so cleared bindings never
    /// count as duplicates of each other.
    /// </summary>
    private void checkDuplicateButtons(InputAction action, string newEffectivePath) {
        // Can be delete key to remove binds from buttons
        if (newEffectivePath == "")
            return;

        foreach (List<ButtonKeybind> keybinds in currentKeybinds.Values) {
            foreach (ButtonKeybind key in keybinds) {
                // Found ones with identical paths but a different action bound
                if (key.InputAction.bindings[key.BindingNum].effectivePath == newEffectivePath && key.InputAction != action) {
                    // Ask for confirmation
                    ConfirmationDialog.ConfirmYesNo(ConfirmationType.duplicate_bindings, () => removeDuplicateButtons(action, newEffectivePath), () => {});
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Clears every binding of another action that uses the same path; the rebound action keeps
    /// both of its slots.
    /// </summary>
    private void removeDuplicateButtons(InputAction action, string newEffectivePath) {
        foreach (string evt in currentKeybinds.Keys) {
            for (int i = 0; i < currentKeybinds[evt].Count; i++) {
                ButtonKeybind key = currentKeybinds[evt][i];
                // Found ones with identical paths and same event but different buttons bound, user wants (at least ask) delete it, reset it to default
                if (key.InputAction.bindings[key.BindingNum].effectivePath == newEffectivePath && key.InputAction != action) {
                    key.InputAction.ApplyBindingOverride(key.BindingNum, "");
                    remapMovementsIfApplicable(evt, i);
                }
            }
        }
        keybindsChanged();
    }


    // Resets the labels
    public void SetupButtons() {
        // Reset keybind UI
        KeyNames.UpdateKeyNames();
        // Rebuilt from scratch on each call, so BindingNum always reflects the current bindings.
        currentKeybinds = new Dictionary<string, List<ButtonKeybind>>();
        foreach (string buttonName in buttonNames) {
            currentKeybinds.Add(buttonName, new List<ButtonKeybind>());

            // Get the inputaction by name from string name. Its MUCH better to have event IDs https://forum.unity.com/threads/getting-inputaction-by-name.989737/
            InputAction inputAction = InputManager.GetInputAction(buttonName);
            if (inputAction != null) {
                for (int i = 0; i < inputAction.bindings.Count; i++) {
                    InputBinding binding = inputAction.bindings[i];

                    // Only add keyboard buttons, checked by the bindings group
                    if (binding.groups.Contains("Keyboard")) {
                        // Get the keybind/bind path to show on the GUI with textbox readable names 
                        currentKeybinds[buttonName].Add(new ButtonKeybind{
                            InputAction = inputAction,
                            BindingNum = i,
                            DisplayString = inputAction.GetBindingDisplayString(i)
                        });
                        // Max keybind count 2, no more needed (probably)
                        if (currentKeybinds[buttonName].Count == 2)
                            break;
                    }
                        
                }
            }
        }

        // Refresh the interface labels
        foreach (string buttonName in buttonNames) {
            // Slots beyond the stored binding count get an empty label.
            for (int i = 0; i < 2; i++) {
                GOCache.Find($"{rootPath}{buttonName}/button_{i+1}/Text").GetComponent<Text>().text
                    = currentKeybinds[buttonName].Count > i ? currentKeybinds[buttonName][i].DisplayString : "";
            }
        }
    }

    /// <summary>
    /// Removes overrides in every map, including the "move" remaps, then saves the now-empty
    /// override set.
    /// </summary>
    public void ResetKeyBindings() {
        foreach (InputActionMap map in InputSystem.actions.actionMaps)
            map.RemoveAllBindingOverrides();
        keybindsChanged();
    }

    /// <summary>
    /// BindingNum indexes InputAction.bindings; the slot is its position in the list.
    /// </summary>
    private class ButtonKeybind {
        public InputAction InputAction;
        public int BindingNum;
        public string DisplayString;
    }
}
