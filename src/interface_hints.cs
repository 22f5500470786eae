/*
 * Fills and shows the input hint panel, which has up to five right-side hints, a leave hint and a
 * photo hint. Start must run first to find the canvas objects. SetUI animates the panel in or out
 * when its state changes, and when it shows the panel it fills each HintObject from
 * InterfaceInputHint data. Each HintObject drives two KeyObjects, and each of those shows a
 * gesture image, a mouse-button image or a sized key button with the binding's display name.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Input and AltInput name input actions or the drag, middle_drag and scroll gestures, with an
/// empty AltInput meaning none; TextKey is looked up under interface_hints.
/// </summary>
[System.Serializable]
public class InterfaceInputHint
{
    public string Input;
    public string TextKey = "";
    public string AltInput = "";
}

public static class InterfaceHints
{
    #region Static variables
    private static List<HintObject> rightHints;
    private static GameObject leaveHint;
    private static KeyObject leaveHintSecondButton;
    private static TMP_Text leaveHintText;
    private static HintObject photoHint;
    
    /// <summary>
    /// The last value passed to SetUI, so the panel animation only plays when the state changes.
    /// </summary>
    private static bool active;
    #endregion

    public static void Start()
    {
        leaveHint = GOCache.Find("/CANVAS/interface_hints/left_hints/interface_hint_element_container_left/interface_hint_element_back");
        // Only the key image group of the leave hint is driven here; its text is set directly.
        leaveHintSecondButton = new KeyObject(leaveHint.transform.Find("interface_hint_images/interface_hint_images"));
        leaveHintText = leaveHint.transform.Find("interface_hint_text").GetComponent<TMP_Text>();
        photoHint = new HintObject(GOCache.Find("/CANVAS/interface_hints/left_hints/interface_hint_element_container_left/interface_hint_element_left"));
        
        rightHints = new List<HintObject>
        {
            new HintObject(GOCache.Find("/CANVAS/interface_hints/right_hints/interface_hint_element_container_right/interface_hint_element_right")),
            new HintObject(GOCache.Find("/CANVAS/interface_hints/right_hints/interface_hint_element_container_right/interface_hint_element_right (1)")),
            new HintObject(GOCache.Find("/CANVAS/interface_hints/right_hints/interface_hint_element_container_right/interface_hint_element_right (2)")),
            new HintObject(GOCache.Find("/CANVAS/interface_hints/right_hints/interface_hint_element_container_right/interface_hint_element_right (3)")),
            new HintObject(GOCache.Find("/CANVAS/interface_hints/right_hints/interface_hint_element_container_right/interface_hint_element_right (4)"))
        };
        active = false;
    }

    #region Setup

    /// <summary>
    /// Wraps one icon group. Self-defined gesture names are matched first, then the bound action's
    /// first control by its Input System name, such as leftButton, and only then is a key button
    /// shown.
    /// </summary>
    private class KeyObject
    {
        private readonly GameObject parent;
        private readonly Dictionary<string, GameObject> selfDefinedSpecials;
        private readonly Dictionary<string, GameObject> unitySpecialInputs;

        public KeyObject(Transform Parent)
        {
            parent = Parent.gameObject;
            selfDefinedSpecials = new Dictionary<string, GameObject>
            {
                {"middle_drag", Parent.Find("mouse_move").gameObject},
                {"drag",         Parent.Find("click_mouse_move").gameObject},
                {"scroll",       Parent.Find("scroll").gameObject}
            };
            unitySpecialInputs = new Dictionary<string, GameObject>
            {
                {"rightButton", Parent.Find("right_click").gameObject},
                {"leftButton", Parent.Find("left_click").gameObject},
                {"middleButton", Parent.Find("middle_click").gameObject}
            };
        }

        /// <summary>
        /// An empty input hides the whole group. The scroll gesture, for example, shows its image
        /// and hides the mouse images and all key buttons. An action with no controls calls
        /// setButtons with empty strings, so one button still shows, with blank text.
        /// </summary>
        public void Setup(string input)
        {
            if (input == "")
            {
                parent.SetActive(false);
                return;
            }
            parent.SetActive(true);
            if (setImages(input, selfDefinedSpecials))
            {
                setImages("", unitySpecialInputs);
                disableAllButtons();
                return;
            }

            var controls = InputManager.GetInputAction(input).controls;
            if (controls.Count == 0)
            {
                setImages("", unitySpecialInputs);
                setButtons("", "");
                return;
            }

            var mainInput = controls[0].name;

            if (setImages(mainInput, unitySpecialInputs))
            {
                disableAllButtons();
                return;
            }

            setButtons(mainInput.ToLower(), controls[0].displayName.Parasztba());   
        }

        /// <summary>
        /// Activates only the image whose key equals input and hides the rest, returning whether
        /// one matched; an empty input hides them all.
        /// </summary>
        private bool setImages(string input, Dictionary<string, GameObject> specials)
        {
            var isSpecial = false;
            foreach (var special in specials.Keys)
            {
                specials[special].SetActive(input == special);
                if (input == special)
                {
                    isSpecial = true;
                }
            }
            return isSpecial;
        }

        private void disableAllButtons()
        {
            foreach (var buttonName in new[]{"key", "tab_ctrl_alt", "space"})
            {
                parent.transform.Find(buttonName).gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The space check comes last, so it wins over Helpers.IsLongButton; otherwise the long
        /// button or the plain key button is shown.
        /// </summary>
        private void setButtons(string input, string displayName)
        {
            disableAllButtons();
            var buttonName = "key";
            if (Helpers.IsLongButton(input))
            {
                buttonName = "tab_ctrl_alt";
            }

            if (input == "space")
            {
                buttonName = "space";
            }

            parent.transform.Find(buttonName).gameObject.SetActive(true);
            parent.transform.Find(buttonName).Find("key_text").GetComponent<TMP_Text>().text = displayName;
        }
    }

    public class HintObject
    {
        private readonly GameObject parent;
        private readonly GameObject per;
        private readonly TMP_Text hintText;
        private readonly TMP_Text altHintText;
        private readonly KeyObject keyObject;
        private readonly KeyObject altKeyObject;

        public HintObject(GameObject parent)
        {
            this.parent = parent;
            keyObject = new KeyObject(parent.transform.Find("interface_hint_images"));
            altKeyObject = new KeyObject(parent.transform.Find("interface_hint_images_alt"));
            per = parent.transform.Find("per_text").gameObject;
            hintText = parent.transform.Find("interface_hint_text").GetComponent<TMP_Text>();
            altHintText = parent.transform.Find("interface_hint_text_double").GetComponent<TMP_Text>();
        }

        /// <summary>
        /// With an alt input, the double text and the per separator show, the alt input goes into
        /// the first key group and the main input into the second. Without one, the second group
        /// gets an empty input and hides.
        /// </summary>
        public void Setup(InterfaceInputHint inputHint)
        {
            parent.SetActive(true);
            // An empty TextKey leaves the text blank instead of looking up a key.
            hintText.text = inputHint.TextKey == "" ? "" : Texts.Get("interface_hints." + inputHint.TextKey);
            altHintText.text = hintText.text;
            
            var hasAlt = inputHint.AltInput != "";
            altHintText.gameObject.SetActive(hasAlt);
            hintText.gameObject.SetActive(!hasAlt);
            per.SetActive(hasAlt);
            keyObject.Setup(hasAlt ? inputHint.AltInput : inputHint.Input);
            altKeyObject.Setup(hasAlt ? inputHint.Input : inputHint.AltInput);
        }
        
        public void Setup(string input)
        {
            Setup(new InterfaceInputHint {Input = input});
        }

        public void Disable()
        {
            parent.SetActive(false);
        }
    }

    #endregion

    #region Functions
    /// <summary>
    /// Right hints fill from the end of the list: with three hints, slot 0 shows the third and slot
    /// 2 the first, while slots 3 and 4 are hidden. With more than five, only the last five are
    /// shown.
    /// </summary>
    public static void SetUI(bool value, List<InterfaceInputHint> inputHints=null, bool includeLeave=true, bool includePhoto=true)
    {
        if (value != active)
            Helpers.ForwardReverse(GOCache.Find("/CANVAS/interface_hints").GetComponent<Animation>(), value);

        // Hiding only plays the panel animation and leaves each child hint as it was.
        if (value)
        {
            for (int i = 0; i < 5; i++)
            {
                if (inputHints == null || inputHints.Count <= i)
                {
                    rightHints[i].Disable();
                }
                else
                {
                    rightHints[i].Setup(inputHints[inputHints.Count - i - 1]); // counter = Count - 1 - i, i.e. 0 -> last and last -> 0
                }
            }
            
            leaveHint.SetActive(includeLeave);
            if (includeLeave)
            {
                leaveHintSecondButton.Setup("free_mouse");
                leaveHintText.text = Texts.Get("interface_hints.leave");
            }

            // The photo hint needs both the flag and a camera the player already has.
            if (includePhoto && !PhotoSystem.DontHaveCameraYet)
            {
                photoHint.Setup(new InterfaceInputHint{Input = "photo", TextKey = "take_photo"});
            }
            else
            {
                photoHint.Disable();
            }
        }
        
        active = value;
    }
    #endregion
}
