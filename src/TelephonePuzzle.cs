using System.Collections.Generic;
using FMOD.Studio;
using UnityEngine;
using static AnimController;
using static GOLib;

/// <summary>
/// Buttons 0–11 map to characters in buttonDict; 12 is never looked up and ends the call instead.
/// The seventh character dialled starts the recorded call.
/// </summary>
public class TelephonePuzzle : Puzzle
{
    private List<Animation> animations = new List<Animation>();
    private Dictionary<int, string> buttonDict = new Dictionary<int, string>();
    private bool buttonPressing;
    private string stringSequence;
    private int activeButton;
    private float lastPressTime;
    private bool inCall;
    private int timeoutID;
    private int subtitleTOID;
    private int callTOID;
    private int animationID;
    
    private const string TELEPHONE_EVENT = "event:/SOUND FX/Animations/Unique Animation/Telephone/Telephone Mechanical";
    private const string TELEPHONE_BUTTON_EVENT = "event:/SOUND FX/Animations/Unique Animation/Telephone/Telephone Button Tone";

    public TelephonePuzzle()
    {
        for (int i = 0; i < 13; i++)
        {
            // Copy so each lambda keeps its own index instead of the shared loop variable.
            var saveI = i;
            InteractionManager.AddSlot(GoFind("street_phone_panel/button_" + i), () => buttonPress(saveI));
            animations.Add(GoFind("street_phone_panel/button_" + i).GetComponent<Animation>());
        }

        GoFind("street_phone_CINECAM (1)/street_phone_zoom_slot").GetComponent<InteractTrigger>().AddSimpleResponse(pickupPhone, putDownPhone);
        
        fillDictionary();

        SoundManager.Pos(SoundManager.Cache(TELEPHONE_EVENT), GoFind("street_phone_panel"));
        SoundManager.Cache(TELEPHONE_BUTTON_EVENT);

        InputManager.SubscribeInteractRelease(interactRelease); // we want to subscribe to the release event since the ray may leave the button
    }
    
    private void pickupPhone()
    {
        SoundManager.SetVolume(TELEPHONE_BUTTON_EVENT, 1);
        SoundManager.Play(TELEPHONE_EVENT, "Telephone Mechanical", "Phone Up");
        SoundManager.StartPlaying(TELEPHONE_BUTTON_EVENT, "Phone Button", "Dial Tone Start");
        // Cancels a put-down still fading, so picking up within 0.4 s doesn't stop the new dial
        // tone; the volume is set again after the fade stops, since the fade may have lowered it.
        Timeout.CancelTimeout(timeoutID);
        StopAnim(animationID);
        SoundManager.SetVolume(TELEPHONE_BUTTON_EVENT, 1);
    }
    
    private void putDownPhone()
    {
        stringSequence = "";
        // Hanging up ends a call: its recording fades with the tone below, and nothing follows it.
        inCall = false;
        Timeout.CancelTimeout(callTOID);
        Timeout.CancelTimeout(subtitleTOID);
        // Fades the button tone from 1 to 0 over 0.4 s, then stops it and plays the hang-up sound.
        animationID = AnimController.Animation(0.4f, 1, 0, value => {
            SoundManager.SetVolume(TELEPHONE_BUTTON_EVENT, value);
        });
        timeoutID = Timeout.SetTimeout(0.4f, () => {
            SoundManager.StopPlaying(TELEPHONE_BUTTON_EVENT, STOP_MODE.ALLOWFADEOUT);
            SoundManager.Play(TELEPHONE_EVENT, "Telephone Mechanical", "Phone Down");
        });
    }

    // we continue the press as long as the cursor is actually on the button
    private void interactRelease()
    {
        if (buttonPressing) // if buttons aren't even pressed this does nothing
        {
            // Holds the release until 0.2 s after the press: released at 0.05 s, it waits another
            // 0.15 s; later releases go at once. Uses activeButton, as the ray may have left the
            // button.
            float offset = Time.time - lastPressTime;
            Timeout.SetTimeout(Mathf.Max(0.2f - offset, 0), () => buttonRelease(activeButton));
        }
    }

    private void buttonPress(int button)
    {
        // While in a call only button 12 gets through; the 0.2 s gap matches the minimum hold in
        // interactRelease.
        if (buttonPressing || Time.time - lastPressTime < 0.2f || (inCall && button != 12)) return; // no new button presses can disrupt the flow of the function
        SoundManager.StopPlaying(TELEPHONE_BUTTON_EVENT, STOP_MODE.IMMEDIATE);
        lastPressTime = Time.time; // we store the time of this button so releases can't come too early on
        buttonPressing = true; 
        // Set on the clip's state, so it applies to this and later plays.
        animations[button][animations[button].clip.name].speed = 10; // we need to manually speed up the animation since its still the original speed
        animations[button].Play();
        activeButton = button; // for the release event
        if (button != 12) // if its not one of the characters then these sounds should occur. const stuff
        {
            SoundManager.StartPlaying(TELEPHONE_BUTTON_EVENT, "Phone Button", buttonDict[button]);
            SoundManager.Play(TELEPHONE_EVENT, "Telephone Mechanical", "Phone Button Down");
        }
        else // but for the  # int the same but slightly modified
        {
            SoundManager.Play(TELEPHONE_EVENT, "Telephone Mechanical", "Phone Dial End Button Down");
        }
    }

    // this triggers on a full button press
    private void buttonRelease(int button)
    {
        // buttonPressing is cleared here, so a second delayed release for the same press does
        // nothing.
        if (!buttonPressing) return; // unnecessary since most times an extra buttonPress call does not occur
        buttonPressing = false;
        Helpers.PlayReverse(animations[button]); // we play the animation backwards since its just a depress and lift animation per key
        if (button == 12) // # ends the call
        {
            // endCall clears stringSequence, so the check below never starts a call after 12.
            endCall();
        }
        else
        {
            SoundManager.StopPlaying(TELEPHONE_BUTTON_EVENT, STOP_MODE.ALLOWFADEOUT);
            stringSequence += buttonDict[button]; // this whole puzzle is just a string manipulation
        }
        
        checkSequence(); // we check if the sequence is the desired code

        if (button != 12) // check scroll up for standard sfx
        {
            SoundManager.Play(TELEPHONE_EVENT, "Telephone Mechanical", "Phone Button Up");
        }
        else
        {
            SoundManager.Play(TELEPHONE_EVENT, "Telephone Mechanical", "Phone Dial End Button Up");
        }
    }

    // to stop a call huge surprise
    private void endCall()
    {
        SoundManager.StopPlaying(TELEPHONE_BUTTON_EVENT, STOP_MODE.IMMEDIATE); // ends all dial sfx
        stringSequence = "";
        inCall = false;
        // A call still waiting for its recording does not get it.
        Timeout.CancelTimeout(callTOID);
        // a dial tone starts playing again (to simulate emily vanishing)
        if (!buttonPressing)
        {
            SoundManager.StartPlaying(TELEPHONE_BUTTON_EVENT, "Phone Button", "Dial Tone");
        }
        Debug.Log("callended");
    }

    // checks for correct sequence
    private void checkSequence()
    {
        // Counts characters, so "x" counts too: the seventh press, e.g. "1234567", starts the
        // call.
        if (stringSequence.Length > 6) // once more than 6 digits have been dialed the call starts
        {
            // Set at once so presses other than 12 are blocked during the 0.3 s before the
            // recording.
            inCall = true;
            stringSequence = ""; // reset the string since screen clearing may not be available
            // then we play the pick up sound, which cuts dial sfx and more importantly the subtitle
            callTOID = Timeout.SetTimeout(0.3f, () => {
                // Shows 2.3 s after the release for 2.5 s; cancelled below if the recording ends
                // first.
                subtitleTOID = Timeout.SetTimeout(2f, () => { // after 2 seconds the subtitles appear
                    SubtitleManager.ShowSubtitle("telephone.Please Insert Your Card", 2.5f);
                });
                // since the subtitles end but the audio keeps playing for a solid while we wait for end before endint the call, nice timed good sfx
                var sfx = SoundManager.Param(SoundManager.Play(TELEPHONE_BUTTON_EVENT), "Phone Button", "Please Insert Your Card");
                // The call ends only when the recording finishes, which runs past the subtitle.
                SoundManager.WaitForEndThen(sfx, () => {
                    if (!inCall) return; // already ended by the hang-up
                    Timeout.CancelTimeout(subtitleTOID);
                    endCall(); // audible and visible end
                    EmilyVoicePlayer.Play("event:/DIALOG/Emily Voice", "Great Negative");
                });
            });
        }
    }

    // sets up the dictionary with all the button inputs
    private void fillDictionary()
    {
        for (int i = 0; i < 9; i++)
        {
            // Buttons 0–8 give "1"–"9".
            buttonDict.Add(i, (i+1).ToString());
        }
        buttonDict.Add(9, "x");
        buttonDict.Add(10, "0");
        buttonDict.Add(11, "#");
    }

    private GameObject GoFind(string path)
    {
        return GOCache.Find("/PUZZLES/LANDING_BAY/street_phone_booth_1/" + path);
    }
}
