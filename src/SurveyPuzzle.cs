using System.Collections.Generic;
using FMOD.Studio;
using FMODUnity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static AnimController;
using static GOLib;

// select correct answer for desired option in combination with emilys final answer
public class SurveyPuzzle : Puzzle
{
    private TMP_Text question; // textfield we write the current talking point to
    private List<TMP_Text> answers; // field of textfields we write current options to
    private Dictionary<string, GameObject> answerImages; // field of images where we write current options to
    private Dialogue surveyDialogue; // containing the talking points
    private bool isDragging; // is the player currently dragging the cable?
    private bool animInProgress; // is an animation in progress that should be waited for before calling next block of dialogue
    private bool ticketGiven; // was the ticket already given? if so we don't want people to get a second one.
    private bool tutorialComplete; // only for the first setup
    public bool SmallDoorOpen; // because its accessed from somewhere else
    private GameObject cableEnd; // field so we don't have an object with an object path 100 times
    private GameObject grabHintArrow;
    private GameObject putHintArrow; // hint arrows for when you first interact with the puzzle
    private int cablePosition; // position of source cable 0 left 1 mid 2 right
    private int timeoutId; // to cancel animations
    private EventInstance audioEmitter; // used for FMOD Audio

    /// <summary>
    /// Looks up every scene object once and wires all triggers; the starting talking point is
    /// printed at the end so the panels are filled before any press.
    /// </summary>
    public SurveyPuzzle()
    {
        question = GoFind("survey_puzzle_panel_1/question_text").GetComponent<TMP_Text>();
        answers = new List<TMP_Text> {
            GoFind("survey_puzzle_panel_2/answer_text_left").GetComponent<TMP_Text>(),
            GoFind("survey_puzzle_panel_2/answer_text_mid").GetComponent<TMP_Text>(),
            GoFind("survey_puzzle_panel_2/answer_text_right").GetComponent<TMP_Text>()
        };

        answerImages = new Dictionary<string, GameObject> {
            { "captcha", GoFind("survey_puzzle_panel_2/answer_captha_image_1") },
            { "date", GoFind("survey_puzzle_panel_2/answer_captha_image_2") },
            { "math", GoFind("survey_puzzle_panel_2/answer_this_image") }
        };

        foreach (var value in answerImages.Values)
        {
            value.SetActive(false);
        }

        cableEnd = GoFind("survey_cables/survey_cable_left_follow_object");
        grabHintArrow = GoFind("survey_cables/puzzle_hint_direction_arrow_container_grab");
        putHintArrow = GoFind("survey_cables/puzzle_hint_direction_arrow_container_put");
        grabHintArrow.SetActive(false);
        putHintArrow.SetActive(false);

        // The voice event comes from the scene emitter's reference and is positioned at that
        // object once; it is not moved afterwards.
        audioEmitter = RuntimeManager.CreateInstance(GoFind("FMOD_audio").GetComponent<StudioEventEmitter>().EventReference);
        audioEmitter.set3DAttributes(RuntimeUtils.To3DAttributes(GoFind("FMOD_audio")));

        cablePosition = 0;
        surveyDialogue = DialogueManager.GetDialogue("survey");
        printDialogueText();
        
        GoFind("survey_puzzle_CINECAM/survey_puzzle_zoom_slot").GetComponent<CineCamera>().Entered += cineCameraEnter;
        GoFind("survey_puzzle_CINECAM/survey_puzzle_zoom_slot").GetComponent<CineCamera>().Exited += () => {
            grabHintArrow.SetActive(false);
        };
        // The normal and zoomed-in triggers both go to the same handler, so the animInProgress
        // guard covers both.
        GoFind("survey_button_left/survey_button/survey_button_trigger").GetComponent<InteractTrigger>().AddSimpleResponse(leftButtonPressed);
        GoFind("survey_button_left/survey_button/survey_button_trigger_zoomin").GetComponent<InteractTrigger>().AddSimpleResponse(leftButtonPressed);

        InteractionManager.AddSlot(GoFind("survey_cables/survey_cable_left_follow_object/cable_end_slot"), cableColliderPress);

        GoFind("ticket_printer_component/ticket_obtainable").GetComponent<Obtainable>().PickedUp += ticketObtained;

    }
    
    // Update is run every frame
    public override void Update()
    {
        // if there is a drag in progress whe check for its finish and update the cable position accordingly
        if (isDragging)
        {
            if (InputManager.IsKeyRelease("interact")) // if the player releases interact they desire to end the drag
            {
                endDragging();
            }
            else if (Raycaster.DragRaycast(out var hit)) // else we check if the mouse is still hovering over an interact collider
            {
                // Only X of the local hit is applied, so the cable end slides along one axis of
                // survey_cables and keeps its Y and Z.
                var localHitPoint = GoFind("survey_cables").transform.InverseTransformPoint(hit.point); // we need to convert from world position of the hit to the local offset
                cableEnd.transform.localPosition = cableEnd.transform.localPosition.ReplaceX(localHitPoint.x); // and apply said local hit offset
            }
            else // if we didn't hit an interact collider, we end the drag
            {
                endDragging();
            }
        }
    }

    // cleanup function to make sure update doesn't run unnecessarily
    private void endDragging()
    {
        isDragging = false;

        // we get the closest hover object
        int closestI = 0;
        // Starting at infinity makes slot 0 win the first comparison; with strict < a tie keeps
        // the lower index.
        float closestDistance = float.PositiveInfinity;
        for (int i = 0; i < 3; i++)
        {
            if (Vector3.Distance(GoFind("survey_cables/cable_slot_hover_" + positionText(i)).transform.position, cableEnd.transform.position) < closestDistance)
            {
                closestI = i;
                closestDistance = Vector3.Distance(GoFind("survey_cables/cable_slot_hover_" + positionText(i)).transform.position, cableEnd.transform.position);
            }
        }

        // Always 0, 1 or 2 here, which is what positionText, mistakeMade and Choose expect.
        cablePosition = closestI;

        // isDragging is already false, so this relights the button unless an answer sequence is
        // still running.
        Timeout.SetTimeout(0.2f, updateButtonLights);
            
        // Drops a reverse still pending from an earlier release, so a quick second release doesn't
        // queue it twice.
        Timeout.CancelTimeout(timeoutId); // we save the timeoutId for easier cancel
        // Moves X from where the cable was let go to the chosen slot's X in 0.1 s; the reverse
        // below starts as this ends.
        AnimController.Animation(0.1f, cableEnd.transform.localPosition.x, GoFind("survey_cables/cable_slot_hover_" + positionText(cablePosition)).transform.localPosition.x, value => {
            cableEnd.transform.localPosition = cableEnd.transform.localPosition.ReplaceX(value);
        });
        // and wait for  a little to give a delayed release feeling
        timeoutId = Timeout.SetTimeout(0.1f, () => {
            Helpers.PlayReverse(cableEnd.GetComponent<Animation>(), "survey_cable_" + positionText(cablePosition) + "_out");
        });
            
        Timeout.SetTimeout(0.1f, () => {
            SoundManager.TwoD(SoundManager.Param(SoundManager.Play("event:/SOUND FX/Animations/Reusable/Unplug"), "Cable Type",  "Big Cable"));
        });
            
        GoFind("survey_cables/survey_cable_left_follow_object/cable_end_slot").GetComponent<CineCamSlot>().InteractType = InteractIndicator.InteractType.Grab;

        // Only leaving slot 0 completes the tutorial, and nothing here clears the flag, so
        // dragging back left doesn't bring the hints back.
        if (closestI > 0) // if we're not on the first slot anymore we count the tutorial as done and remove the arrow
        {
            tutorialComplete = true;
        }

        // After a release the put arrow always hides; the grab arrow returns only while the
        // tutorial is unfinished.
        putHintArrow.SetActive(false);
        if (!tutorialComplete)
        {
            grabHintArrow.SetActive(true);
        }
    }

    // initiated by button being pressed.
    private void leftButtonPressed()
    {
        // animInProgress is cleared only in printDialogueText's 0.2 s timeout, so the button stays
        // dead until the next point's text is on the panel.
        if (animInProgress) return; // we want the players to wait till the current block of dialogue is over.
        
        animInProgress = true;
        Timeout.SetTimeout(0.1f, updateButtonLights);
        // if we made a mistake we should reset the dialogue
        if (mistakeMade(surveyDialogue.CurrentTalkingPoint, cablePosition))
        {
            playTalkingPoint(17, true);
            waitAudioEndThen(reset);
        }
        else
        {
            // playResponse must come before Choose, since it looks up the point being answered;
            // Choose then moves CurrentTalkingPoint on.
            playResponse(surveyDialogue.CurrentTalkingPoint, cablePosition);
            surveyDialogue.Choose(cablePosition);
            // Waits for the response to finish, or goes on at once when the emitter is not
            // playing.
            waitAudioEndThen(() => playTalkingPoint(surveyDialogue.CurrentTalkingPoint));
        }
    }

    // eventsubscriber that handles the intended tutorial arrow change
    private void cineCameraEnter()
    {
        if (!tutorialComplete)
        {
            grabHintArrow.SetActive(true);
        }
    }

    // we need to check the audio source until its done because the subtitle also ends when the audio ends
    private void waitAudioEndThen(ParamlessFunction next)
    {
        // STARTING counts as playing so an event started this frame isn't taken as finished; the
        // check repeats every frame until the emitter reports another state.
        audioEmitter.getPlaybackState(out var state);
        if (state == PLAYBACK_STATE.PLAYING || state == PLAYBACK_STATE.STARTING)
        {
            Timeout.NextFrame(() => {
                waitAudioEndThen(next);
            });
        }
        else
        {
            next();
        }
    }

    // initiates the dragging process since the examined object is the cable.
    private void cableColliderPress()
    {
        isDragging = true; // do on every frame

        // The arrow swap from grab to put happens only while the tutorial is unfinished.
        if (!tutorialComplete) // yes this is needed do not attempt to remove else the tutorial will permanently behave weird
        {
            grabHintArrow.SetActive(false);
            putHintArrow.SetActive(true);
        }
        
        // isDragging is already true, so this turns the button lights off for the drag.
        updateButtonLights();

        // Stops a reverse of the out animation still pending from the last release, which would
        // otherwise play over this forward one.
        Timeout.CancelTimeout(timeoutId);
        Helpers.PlayForward(cableEnd.GetComponent<Animation>(), "survey_cable_" + positionText(cablePosition) + "_out");
        SoundManager.TwoD(SoundManager.Param(SoundManager.Play("event:/SOUND FX/Animations/Reusable/Plug"), "Cable Type",  "Big Cable"));
        GoFind("survey_cables/survey_cable_left_follow_object/cable_end_slot").GetComponent<CineCamSlot>().InteractType = InteractIndicator.InteractType.Grabbing;
    }

    /// <summary>
    /// Points not in the map can never be wrong. The values are enum casts compared with
    /// cablePosition, so those enums must number left, mid and right as 0, 1 and 2.
    /// </summary>
    private bool mistakeMade(int currentTalkingPoint, int choice)
    {
        // only these talking points have a single correct answer
        Dictionary<int, int> mistakes = new Dictionary<int, int> {
            { 10, (int) LeftMidRight.Left },
            { 11, (int) LeftMidRight.Right },
            { 13, (int) LeftMidRight.Mid }
        };
        // Checking ContainsKey first keeps the indexer from throwing for the other points.
        return mistakes.ContainsKey(currentTalkingPoint) && mistakes[currentTalkingPoint] != choice; // we check if the selected choice differs from the correct one
    }

    // there are a few pieces of dialogue that have a special animation or time delay so we implement those here
    private void specialStuff(int currentTalkingPoint)
    {
        switch (currentTalkingPoint)
        {
            case 5:
                // Point 5 runs the tower sequence: voice 18 after 2 s, boot-in when the alarm clip
                // ends, text at clip length + 17.5 s and the hatch swap at + 20 s. With a 3 s
                // clip, text comes at 20.5 s and the hatch at 23 s.
                var alarmAnim = GOCache.Find("/PUZZLES/LANDING_BAY/bay_tower_alarm_container").GetComponent<Animation>();
                alarmAnim.Play();
                var alarmAnimTime = alarmAnim.DefaultState().length;

                // sequence for the tower win
                Timeout.SetTimeout(2f, () => playTalkingPoint(18, true ));
                Timeout.SetTimeout(alarmAnimTime, () => GoFind("").GetComponent<Animation>().Play("survey_puzzle_boot_in"));
                // Set at once, so the text printed later shows point 1 again.
                surveyDialogue.CurrentTalkingPoint = 1;

                Timeout.SetTimeout(alarmAnimTime + 17.5f, printDialogueText);
                Timeout.SetTimeout(alarmAnimTime + 20f, () => {
                    // The clone must be made before the original is hidden, since Instantiate
                    // copies the source's active state; the renamed clone stands in as the open
                    // hatch.
                    GameObject newHatch = Object.Instantiate(GoFind("survey_puzzle_body_hatch_panel"), GoFind("survey_puzzle_body_hatch_panel").transform.parent);
                    GoFind("survey_puzzle_body_hatch_panel").SetActive(false);
                    newHatch.name = "survey_puzzle_body_hatch_panel_open";
                    SmallDoorOpen = true;
                });
                break;
            case 15:
                // The printer pushes the ticket out; once given, no second one is printed.
                if (!ticketGiven) GoFind("ticket_printer_component").GetComponent<Animation>().Play();
                Timeout.SetTimeout(1f, () => ticketGiven = true); // delayed so you can't change your mind anymore
                break;
            default:
                // The default branch also serves point 1 after a reset: swap animation, new text
                // 0.5 s later, and the button unlocked 0.2 s after that.
                if (currentTalkingPoint == 13)
                {
                    EmilyVoicePlayer.Play("event:/DIALOG/Emily Voice", "Really");
                }
                GoFind("").GetComponent<Animation>().Play("survey_puzzle_text_swap");
                Timeout.SetTimeout(0.5f, printDialogueText);
                break;
        }
    }
    
    // upon button press emily will give responses accordingly by playing audio matching the choice
    private void playResponse(int currentTalkingPoint, int choice)
    {
        // this is a complex dictionary of dictionaries in which we can look up prerequisite choices and their result directly. essentially a decision tree flat mapped into a 2d matrix
        var responses = new Dictionary<int, Dictionary<int, string>> { 
                { 2, new Dictionary<int, string> { { (int) HappyNeutralSad.Neutral, "We are glad you enjoyed it a medium amount" }, { (int) HappyNeutralSad.Positive, "We are glad you enjoyed it" } } },
                { 3, new Dictionary<int, string> { { (int) HappyNeutralSad.Neutral, "We are sorry to hear that, unfortunately" }, { (int) HappyNeutralSad.Positive, "We will look into your problem" } } },
                { 4, new Dictionary<int, string> { { (int) HappyNeutralSad.Neutral, "Please visit our resident medic" }, { (int) HappyNeutralSad.Positive, "We wish you a quick recovery" } } },
                { 12, new Dictionary<int, string> { { (int) LeftMidRight.Left, "Hmm, Fine I guess" }, { (int) LeftMidRight.Mid, "Hmm, Fine I guess" }, { (int) LeftMidRight.Right, "Hmm, Fine I guess" } } },
                { 14, new Dictionary<int, string> { { (int) LeftMidRight.Right, "I am sorry to hear that" } } }
            };
        if (responses.ContainsKey(currentTalkingPoint) && responses[currentTalkingPoint].ContainsKey(choice)) // if it isn't in here thats because no response is needed
        {
            // Inner keys are enum casts matched against cablePosition; 12 answers the same for all
            // three choices, 14 only for right.
            playAudio(responses[currentTalkingPoint][choice]);
        }
    }
    
    /// <summary>
    /// Points missing from the map, such as 1, play nothing and skip specialStuff; final suppresses
    /// the specialStuff step, as for 17 and 18.
    /// </summary>
    private void playTalkingPoint(int currentTalkingPoint, bool final = false)
    {
        var talkingPoints = new Dictionary<int, string> { // dictionary of all the talking points
            { 2, "Welcome to Dimhaven" },
            { 3, "Oh No" },
            { 4, "That's terrible" },
            { 5, "Oh no, please stand by" },
            { 10, "The following questions will" },
            { 11, "Good" },
            { 12, "Hmm... Interesting" },
            { 13, "There is a ship on the ocean" },
            { 14, "Hmm, Fine I guess" },
            { 15, "Thank you for your feedback" },
            { 16, "Great! Please take your Visa Application Ticket" },
            { 17, "That is not the correct answer" },
            { 18, "Our Emergency Team Is" }
        };
        if (talkingPoints.ContainsKey(currentTalkingPoint))
        {
            playAudio(talkingPoints[currentTalkingPoint]);
            if (!final)
            {
                // Reads CurrentTalkingPoint when the audio ends, not the argument, so it sees any
                // change made meanwhile by Choose or reset.
                waitAudioEndThen(() => specialStuff(surveyDialogue.CurrentTalkingPoint));
            }
        }
    }

    // we play the audio here including a smooth mouth movement
    private void playAudio(string line)
    {
        // The mouth loops while the line plays; once the audio ends it is set to Once so the
        // running cycle finishes and stops.
        GoFind("mouth_container").GetComponent<Animation>().Play();
        GoFind("mouth_container").GetComponent<Animation>().DefaultState().wrapMode = WrapMode.Loop;
        
        // line must match a label of "Welcome Machine Voice" and, with the "welcome_machine."
        // prefix, a subtitle key.
        audioEmitter.setParameterByNameWithLabel("Welcome Machine Voice", line);
        audioEmitter.start();
        // This line's subtitles run on fixed times: 0–7 s, 7–12.5 s, then 18.5–25 s, leaving a 6 s
        // gap; other lines follow the emitter.
        if (line == "There is a ship on the ocean") // only one talking point is 3 parts long
        {
            SubtitleManager.ShowSubtitle("welcome_machine.There is a ship on the ocean", 7f);
            Timeout.SetTimeout(7f, () => {
                SubtitleManager.ShowSubtitle("welcome_machine.There is a ship second part", 5.5f);
            });
            Timeout.SetTimeout(18.5f, () => {
                SubtitleManager.ShowSubtitle("welcome_machine.There is a ship third part", 6.5f);
            });
        }
        else
        {
            SubtitleManager.ShowSubtitle("welcome_machine." + line, audioEmitter);
        }
        
        waitAudioEndThen(() => {
            GoFind("mouth_container").GetComponent<Animation>().DefaultState().wrapMode = WrapMode.Once;
        });
    }
    
    // called by another object in the scene since puzzles can't call things outside of the puzzle
    public void PlayDontForgetAudio()
    {
        playAudio("Dont forget your ticket at the gate");
    }

    // for debugging purposes
    public void pauseTest(bool value)
    {
        audioEmitter.setPaused(value);
    }

    // called if ticket is obtained to mark the puzzle as completed
    private void ticketObtained()
    {
        PuzzleCompleted(true);
    }

    // writes the necessary information of the currentTalkingPoint into the fields
    private void printDialogueText()
    {
        if (!surveyDialogue.HasCurrentTalkingPoint) return;
        question.text = surveyDialogue.GetCurrentMainText();
        var choices = surveyDialogue.GetCurrentChoices();
        // Expects at least three choices, one per answer field from left to right.
        for (int i = 0; i < 3; i++)
        {
            answers[i].text = choices[i];
        }
        printImages();
        Timeout.SetTimeout(0.2f, () => {
            animInProgress = false;
            updateButtonLights();
        });
    }
    
    // this deals with the textboxes regarding image buttons
    private void printImages()
    {
        // Each image is shown only on its own talking point and hidden on all others.
        answerImages["captcha"].SetActive(surveyDialogue.CurrentTalkingPoint == 10);
        answerImages["date"].SetActive(surveyDialogue.CurrentTalkingPoint == 12);
        answerImages["math"].SetActive(surveyDialogue.CurrentTalkingPoint == 13);
    }
    
    private void updateButtonLights()
    {
        // Lit only when neither an answer sequence nor a drag is running; 2 and 0 are light
        // intensities.
        bool on = !animInProgress && !isDragging;
        GoFind("survey_button_left/survey_button/survey_button_light").GetComponent<Light>().intensity = on ? 2 : 0;
        GoFind("survey_button_left/survey_button/survey_button_light_2").GetComponent<Light>().intensity = on ? 2 : 0;
        GoFind("survey_button_left/survey_button").GetComponent<MeshRenderer>().material.SetColor("_EmissionColor", on ? new Color(1.0f, 0.9f, 0.85f) : Color.black);
    }
    
    private void reset()
    {
        // Point 1 is not in the talking point map, so this goes through specialStuff's default
        // branch straight to the text swap.
        surveyDialogue.CurrentTalkingPoint = 1;
        specialStuff(1);
    }
    
    // refactored function for position cable text retrieval
    private string positionText(int position)
    {
        // Any value besides 0 and 1 gives "right".
        switch (position)
        {
            case 0:
                return "left";
            case 1:
                return "mid";
            default:
                return "right";
        }
    }
    
    // here be the special LoadState adjustments that any puzzle might need
    public override void LoadState()
    {
        // Restores the end state of the point 5 sequence without replaying it: boot-in jumped to
        // its end and the hatch swapped and marked open the same way. Once completed, both flags
        // are set so the hint arrows stay hidden and no second ticket prints.
        if (completed || SmallDoorOpen)
        {
            GoFind("").GetComponent<Animation>().End("survey_puzzle_boot_in");
            
            GameObject newHatch = Object.Instantiate(GoFind("survey_puzzle_body_hatch_panel"), GoFind("survey_puzzle_body_hatch_panel").transform.parent);
            GoFind("survey_puzzle_body_hatch_panel").SetActive(false);
            newHatch.name = "survey_puzzle_body_hatch_panel_open";
            SmallDoorOpen = true;
        }
        if (completed)
        {
            ticketGiven = true;
            tutorialComplete = true;
        }
    }
    
    /// <summary>
    /// Paths are relative to the survey_puzzle root; GoFind("") passes only that root prefix.
    /// </summary>
    private GameObject GoFind(string path)
    {
        return GOCache.Find("/PUZZLES/LANDING_BAY/survey_puzzle/" + path);
    }
}
