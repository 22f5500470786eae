/*
 * Shows one tutorial key hint at a time and hides it when the player performs the matching input
 * or after 30 seconds. ShowHint sets currentHint and either runs one of three special setups or
 * fills the generic key panel. Update then checks every frame for the completing input, and hide
 * records the hint so ShowHint never shows it again. The shown-hint list is saved and loaded
 * through TutorialDTO, and texts are re-applied whenever Texts notifies its subscribers. Start
 * must run before the other methods.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public static class Tutorial
{
    static InterfaceHints.HintObject hintObject;
    static GameObject hintParent;
    /// <summary>
    /// An empty string means no hint is showing; while a hint is showing, it also blocks every
    /// other ShowHint call.
    /// </summary>
    static string currentHint;
    static List<string> alreadyShownHints;

    static Vector3 playerPosition;
    static Vector3 cameraForward;
    static bool cameraMovementOK;

    enum KeyType
    {
        Small,
        Medium,
        Space,
        StartMovement
    }

    public static void Start()
    {
        hintParent = GOCache.Find("/CANVAS/tutorial/any_key_hint");
        hintObject = new(GOCache.Find("/CANVAS/tutorial/any_key_hint/key"));
        alreadyShownHints = new();
        currentHint = "";
        cameraMovementOK = false;

        Texts.Subscribe(UpdateTexts);
    }

    public static void Update()
    {
        if (!string.IsNullOrEmpty(currentHint))
        {
            if (currentHint == "start_movement")
            {
                // The movement hint needs a camera turn of more than 60 degrees from the starting
                // direction and player movement of more than 0.5 units. The turn is remembered, so
                // the two need not happen at the same moment.
                if (Vector3.Angle(cameraForward, QHelpers.MainCamera.transform.forward) > 60)
                {
                    cameraMovementOK = true;
                }

                if (Vector3.Distance(playerPosition, QHelpers.Player.transform.position) > 0.5f && cameraMovementOK)
                {
                    hide();
                }
            }
            else if (currentHint == "select_scroll")
            {
                if (InputManager.IsKeyPress("previous") || InputManager.IsKeyPress("next"))
                {
                    hide();
                }
            }
            else if (currentHint == "progress_hints" && InputManager.IsKeyPress("inventory"))
            {
                hide();
            }
            else if (InputManager.IsKeyPress(currentHint))
            {
                // Completing the notebook hint also calls leafletClicked one second later.
                if (currentHint == "notebook")
                    Timeout.SetTimeout(1f, PhotoSystem.Instance.leafletClicked);

                hide();
            }
        }
    }

    public static void ShowHint(string hint)
    {
        if (Config.DevModes.NoTutorial) return;
        // Completed hints are skipped, and a request made while another hint is showing is dropped
        // rather than queued.
        if (alreadyShownHints.Contains(hint) || currentHint != "") return;

        currentHint = hint;

        // For the three special hints, specialHint plays their animations and sets their texts as
        // a side effect.
        if (!specialHint(hint))
        {
            // A hint whose input has no bound control is not shown, and does not block later ones.
            if (InputManager.GetInputAction(hint).controls.Count < 1 || InputManager.GetInputAction(hint).controls[0] == null)
            {
                currentHint = "";
                return;
            }

            Helpers.PlayForward(hintParent.GetComponent<Animation>());
            UpdateTexts();
        }

        // The timeout hides only this hint, so a hint shown later is not closed by it.
        Timeout.SetTimeout(30, () => hide(hint));
    }

    public static void UpdateTexts()
    {
        // Special hints are skipped because calling specialHint again would replay their
        // animations.
        if (string.IsNullOrEmpty(currentHint) || specialHint(currentHint)) return;

        hintObject.Setup(currentHint);
        // Example: the hint notebook reads the text key tutorial.notebook.
        hintParent.transform.Find("keys_text").GetComponent<TMP_Text>().text = Texts.Get("tutorial." + currentHint);
    }

    public static void SetHintCompleted(string hint)
    {
        // Marks a hint done without showing it; a hint already in the list is not added again.
        if (!alreadyShownHints.Contains(hint))
            alreadyShownHints.Add(hint);
    }

    public static bool IsHintCompleted(string hint)
    {
        return alreadyShownHints.Contains(hint);
    }

    public static TutorialDTO SaveGame()
    {
        // The DTO holds the live list object, not a copy.
        return new()
        {
            ShownHints = alreadyShownHints
        };
    }

    public static void LoadGame(TutorialDTO dto)
    {
        alreadyShownHints = dto.ShownHints;
    }


    /// <summary>
    /// Returns true if a hint is special and therefore handled differently than the ordinary ones.
    /// For example, by using another text GameObject and an animation playing instead of the instant switch.
    /// 
    /// Also sets up the texts, so shouldn't happen every frame.
    /// </summary>
    static bool specialHint(string hint)
    {
        if (hint == "start_movement")
        {
            var parent = GOCache.Find("/CANVAS/tutorial/start_movement_hints");
            Helpers.PlayForward(parent.GetComponent<Animation>());

            parent.transform.Find("wasd_keys/keys_text").GetComponent<TMP_Text>().text = Texts.Get("tutorial.move_around");
            parent.transform.Find("mouse_look/keys_text").GetComponent<TMP_Text>().text = Texts.Get("tutorial.look_around");

            // Maps each movement action to the key object under wasd_keys that displays its
            // binding.
            Dictionary<string, string> keyObjects = new()
            {
                { "forward", "w" },
                { "backward", "s" },
                { "left", "a" },
                { "right", "d" },
            };

            foreach (var key in keyObjects.Keys)
            {
                var obj = parent.transform.Find("wasd_keys/" + keyObjects[key]).gameObject;
                new InterfaceHints.HintObject(obj).Setup(key);
            }

            // Records the start position and camera direction from which Update measures movement
            // and turning.
            playerPosition = QHelpers.Player.transform.position;
            cameraForward = QHelpers.MainCamera.transform.forward;
            return true;
        }
        else if (hint == "select_scroll")
        {
            Helpers.PlayForward(hintParent.GetComponent<Animation>());
            // The scroll hint displays the scroll binding; Update completes it on previous or
            // next.
            hintObject.Setup("scroll");
            hintParent.transform.Find("keys_text").GetComponent<TMP_Text>().text = Texts.Get("tutorial." + hint);
            return true;
        }
        else if (hint == "progress_hints")
        {
            Helpers.PlayForward(hintParent.GetComponent<Animation>());
            // The progress hint displays the inventory binding; Update completes it on the
            // inventory key.
            hintObject.Setup("inventory");
            hintParent.transform.Find("keys_text").GetComponent<TMP_Text>().text = Texts.Get("tutorial." + hint);
            return true;
        }

        return false;
    }

    static void hide()
    {
        if (currentHint == "start_movement")
        {
            Helpers.PlayReverse(GOCache.Find("/CANVAS/tutorial/start_movement_hints").GetComponent<Animation>());
        }
        else
        {
            Helpers.PlayReverse(hintParent.GetComponent<Animation>());
        }

        // Recording the hint here is what stops ShowHint from showing it again, whether the player
        // completed it or the 30-second timeout fired.
        alreadyShownHints.Add(currentHint);
        currentHint = "";
    }

    static void hide(string hint)
    {
        if (currentHint == hint)
            hide();
    }
}

[Serializable]
public class TutorialDTO
{
    public List<string> ShownHints;
}
