/*
 * Runs a staged hint system for the main scene, built from an ordered list of steps. A step is
 * active while all of its preconditions hold and none of its postconditions do, and the first
 * active step in list order is the player's current one. A panel with six slots reveals that
 * step's texts one by one, and each step counts how many of its hints have been revealed. A timer
 * re-armed through Timeout.SetTimeout re-evaluates the step and calls Tutorial.ShowHint when the
 * step has not changed for 1200 seconds and the player has not yet used the panel. Counts are
 * saved and restored by hint key, and initialize must run before the panel, timer or saving are
 * used, either from Start for a new game or from LoadGame for a loaded one.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class ProgressHints
{
    /// <summary>
    /// One hint step. Both condition lists must be non-null because AllConditionsSatisfied iterates
    /// them. HintsAsked is both the number of hints already revealed and the number of the next
    /// hint to reveal.
    /// </summary>
    private class ProgressHint
    {
        public List<Condition> PreConditions;
        public List<Condition> PostConditions;
        
        public string HintKey;
        public int HintsAsked = 0;

        /// <summary>
        /// An empty precondition list passes and an empty postcondition list passes. One fulfilled
        /// postcondition is enough to end the step: arrow_tower_ladder stops being current as soon
        /// as either good power is reached or the ladder controller trigger is on.
        /// </summary>
        public bool AllConditionsSatisfied()
        {
            foreach (var c in PreConditions)
            {
                if (!c.Fulfilled())
                    return false;
            }

            foreach (var c in PostConditions)
            {
                if (c.Fulfilled())
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Hint 0 uses the bare key and hint n from 1 upward appends "_n". For "engineers_box",
        /// hint 0 reads "progress_hints.engineers_box" and hint 2 reads
        /// "progress_hints.engineers_box_2".
        /// </summary>
        private string firstHintText => "progress_hints."+HintKey;
        private string hintText(int num) => firstHintText + "_" + num;

        /// <summary>
        /// The first hint is taken to exist without a lookup. After that, a further hint exists
        /// only if the numbered key for the current count has a translation: with HintsAsked at 1
        /// it checks the "_1" key. A step therefore has as many hints as there are consecutively
        /// numbered translations.
        /// </summary>
        public bool HasNextHint() => HintsAsked == 0 || Texts.HasTranslation(hintText(HintsAsked));

        public void AskHint()
        {
            HintsAsked++;
        }

        /// <summary>
        /// Takes a hint number, not a count. panelOpenButton passes slot indices below HintsAsked,
        /// and hintButton passes HintsAsked before incrementing it.
        /// </summary>
        public string HintText(int hintNum) => hintNum switch
        {
            0 => Texts.Get(firstHintText),
            var n => Texts.Get(hintText(n)),
        };
    }

    private abstract class Condition
    {
        /// <summary>
        /// Evaluated afresh each time a step is tested, so every result reflects live game state.
        /// </summary>
        public abstract bool Fulfilled();
    }

    private class ItemObtainCondition : Condition
    {
        private string itemPath;

        public ItemObtainCondition(string path) => itemPath = path;
        /// <summary>
        /// Checks by path string through ObtainablePersistence, so it needs no scene object at
        /// construction.
        /// </summary>
        public override bool Fulfilled() => ObtainablePersistence.HasBeenObtained(itemPath);
    }

    private class PuzzleCompletedCondition : Condition
    {
        private Puzzle puzzle;

        /// <summary>
        /// Keeps the puzzle instance fetched when initialize ran, whereas CustomCondition lambdas
        /// call PuzzleManager.GetPuzzle on every evaluation.
        /// </summary>
        public PuzzleCompletedCondition(Puzzle puzzle) => this.puzzle = puzzle;
        public override bool Fulfilled() => puzzle.IsCompleted;
    }
    
    private class TriggerCondition : Condition
    {
        private Trigger trigger;

        /// <summary>
        /// The Trigger component is resolved once here, so an object at that path carrying a
        /// Trigger must exist when initialize builds the list.
        /// </summary>
        public TriggerCondition(string trigger) => this.trigger = GOCache.Find(trigger).GetComponent<Trigger>();
        public override bool Fulfilled() => trigger.EditorOn;
    }

    private delegate bool BoolReturningVoid();
    private class CustomCondition : Condition
    {
        private BoolReturningVoid interrogator;

        public CustomCondition(BoolReturningVoid interrogator) => this.interrogator = interrogator;
        /// <summary>
        /// Runs the supplied delegate on each check, covering puzzle flags that have no dedicated
        /// condition type.
        /// </summary>
        public override bool Fulfilled() => interrogator();
    }

    /// <summary>
    /// Step order is significant because getCurrentProgressHint takes the first active step.
    /// </summary>
    private static List<ProgressHint> hints;
    /// <summary>
    /// The step found by the last updateCurrentProgressHint call, or null when no step was active
    /// then.
    /// </summary>
    private static ProgressHint currentProgressHint;

    /// <summary>
    /// Six slot objects indexed by hint number, so slot i shows hint i of the current step.
    /// </summary>
    private static List<GameObject> hintObjects;
    /// <summary>
    /// Tracks the panel toggle; SetUi resets it to closed.
    /// </summary>
    private static bool hintWindowOpen = false;

    /// <summary>
    /// Once true, checkProgression stops re-arming itself. It is set by any panel button click that
    /// reaches the end of panelOpenButton, or by loading a save that has any revealed hint.
    /// </summary>
    private static bool knowsAboutHints;
    /// <summary>
    /// Passed by reference to Helpers.HasHappenedNow whenever the current step changes, and read by
    /// checkProgression against the 1200-second threshold.
    /// </summary>
    private static float lastProgression;

    /// <summary>
    /// For a new game in the main scene the system is built here; for a loaded game LoadGame builds
    /// it instead.
    /// </summary>
    public static void Start()
    {
        if (!Persistence.GetInstance.LoadedGame)
        {
            if (QHelpers.MainScene)
            {
                initialize();
            }
        }
        // Outside the main scene the hint UI is hidden if its root object is found, and no steps
        // or timer are set up.
        if (!QHelpers.MainScene)
        {
            if (GoFind("") != null)
                SetUi(false);
        }
    }

    /// <summary>
    /// Calls PuzzleManager.GetPuzzle and does GOCache lookups, so puzzles and scene objects must be
    /// available when this runs.
    /// </summary>
    private static void initialize()
    {
        // Order decides ties. The three coin_any_forget entries share preconditions, so the first
        // coin not yet obtained, in list order, selects which entry is current. map_forget comes
        // before toilet_code, and map_forget ends when the jigsaw is completed, which is exactly
        // when toilet_code can start.
        hints = new()
        {
            new()
            {
                PreConditions = new()
                {
                    new CustomCondition(() => PuzzleManager.GetPuzzle<SurveyPuzzle>().SmallDoorOpen),
                },
                PostConditions = new()
                {
                    new PuzzleCompletedCondition(PuzzleManager.GetPuzzle<SurveyPuzzle>()),
                },
                HintKey = "welcome_machine",
            },
            new()
            {
                PreConditions = new()
                {
                    new PuzzleCompletedCondition(PuzzleManager.GetPuzzle<SurveyPuzzle>()),
                },
                PostConditions = new()
                {
                    new PuzzleCompletedCondition(PuzzleManager.GetPuzzle<EngineerBoxPuzzle>()),
                },
                HintKey = "engineers_box",
            },
            new()
            {
                PreConditions = new()
                {
                    new TriggerCondition("/PUZZLES/LANDING_BAY/office_room_stuff/booth_door_office/key_container_office/door_key_slot_collider"),
                },
                PostConditions = new()
                {
                    new ItemObtainCondition("/OBTAINABLES/beach_tower_key")
                },
                HintKey = "tower_key_forget",
            },
            new()
            {
                PreConditions = new()
                {
                    new TriggerCondition("/PUZZLES/LANDING_BAY/medical_tower_1/booth_door/key_container/door_key_slot_collider"),
                },
                PostConditions = new()
                {
                    new ItemObtainCondition("/INTERACTABLES/LANDING_BAY/office_desk_2/drawer_upper_right/content/med_card")
                },
                HintKey = "med_card_forget",
            },
            new()
            {
                PreConditions = new()
                {
                    new ItemObtainCondition("/INTERACTABLES/LANDING_BAY/office_desk_2/drawer_upper_right/content/med_card")
                },
                PostConditions = new()
                {
                    new PuzzleCompletedCondition(PuzzleManager.GetPuzzle<TicketGatePuzzle>()),
                },
                HintKey = "med_card_insert",
            },
            new()
            {
                PreConditions = new()
                {
                    new PuzzleCompletedCondition(PuzzleManager.GetPuzzle<TicketGatePuzzle>()),
                },
                PostConditions = new()
                {
                    new ItemObtainCondition("/OBTAINABLES/petrol_tube_1"),
                },
                HintKey = "tube_forget",
            },
            new()
            {
                PreConditions = new()
                {
                    new ItemObtainCondition("/OBTAINABLES/petrol_tube_1"),
                },
                PostConditions = new()
                {
                    new ItemObtainCondition("/OBTAINABLES/petrol_can"),
                },
                HintKey = "petrol_can_forget",
            },
            new()
            {
                PreConditions = new()
                {
                    new ItemObtainCondition("/OBTAINABLES/petrol_tube_1"),
                    new ItemObtainCondition("/OBTAINABLES/petrol_can"),
                },
                PostConditions = new()
                {
                    new CustomCondition(() => PuzzleManager.GetPuzzle<BenzinPuzzle>().IsBenzinInGenerator),
                },
                HintKey = "benzin_to_generator",
            },
            new()
            {
                PreConditions = new()
                {
                    new CustomCondition(() => PuzzleManager.GetPuzzle<BenzinPuzzle>().IsBenzinInGenerator),
                },
                PostConditions = new()
                {
                    new CustomCondition(() => PuzzleManager.GetPuzzle<BenzinPuzzle>().IsGeneratorRunning),
                },
                HintKey = "generator_pull",
            },
            new()
            {
                PreConditions = new()
                {
                    new CustomCondition(() => PuzzleManager.GetPuzzle<BenzinPuzzle>().IsGeneratorRunning),
                },
                PostConditions = new()
                {
                    new CustomCondition(() => PuzzleManager.GetPuzzle<BenzinPuzzle>().IsGoodPower),
                    new TriggerCondition("/PUZZLES/LANDING_BAY/ladder_motor_controller_container/ladder_motor_controller_on/ladder_motor_controller_slot"),
                },
                HintKey = "arrow_tower_ladder",
            },
            new()
            {
                PreConditions = new()
                {
                    new TriggerCondition("/PUZZLES/LANDING_BAY/ladder_motor_controller_container/ladder_motor_controller_on/ladder_motor_controller_slot"),
                },
                PostConditions = new()
                {
                    new CustomCondition(() => PuzzleManager.GetPuzzle<BenzinPuzzle>().IsGoodPower),
                    new ItemObtainCondition("/OBTAINABLES/arrow_3_lever_container"),
                },
                HintKey = "missing_lever_forget",
            },
            new()
            {
                PreConditions = new()
                {
                    new ItemObtainCondition("/OBTAINABLES/arrow_3_lever_container"),
                },
                PostConditions = new()
                {
                    new CustomCondition(() => PuzzleManager.GetPuzzle<BenzinPuzzle>().IsGoodPower),
                },
                HintKey = "arrow_turnoff",
            },
            new()
            {
                PreConditions = new()
                {
                    new CustomCondition(() => PuzzleManager.GetPuzzle<BenzinPuzzle>().IsGoodPower),
                },
                PostConditions = new()
                {
                    new PuzzleCompletedCondition(PuzzleManager.GetPuzzle<JigsawPuzzle>()),
                },
                HintKey = "map_forget",
            },
            new()
            {
                PreConditions = new()
                {
                    new CustomCondition(() => PuzzleManager.GetPuzzle<BenzinPuzzle>().IsGoodPower),
                    new PuzzleCompletedCondition(PuzzleManager.GetPuzzle<JigsawPuzzle>()),
                },
                PostConditions = new()
                {
                    new TriggerCondition("/PUZZLES/LANDING_BAY/mobil_toilet_dial_puzzle/mobile_toilet_dial_closed/toilet_dial_container/lock_dial_1_high"),
                },
                HintKey = "toilet_code",
            },
            new()
            {
                PreConditions = new()
                {
                    new CustomCondition(() => PuzzleManager.GetPuzzle<BenzinPuzzle>().IsGoodPower),
                    new TriggerCondition("/PUZZLES/LANDING_BAY/mobil_toilet_dial_puzzle/mobile_toilet_dial_closed/toilet_dial_container/lock_dial_1_high"),
                },
                PostConditions = new()
                {
                    new ItemObtainCondition("/PUZZLES/LANDING_BAY/mobil_toilet_dial_puzzle/mobile_toilet_dial_open/wc_panel_3_CINECAM/pickup_coin_50")
                },
                HintKey = "coin_any_forget",
            },
            new()
            {
                PreConditions = new()
                {
                    new CustomCondition(() => PuzzleManager.GetPuzzle<BenzinPuzzle>().IsGoodPower),
                    new TriggerCondition("/PUZZLES/LANDING_BAY/mobil_toilet_dial_puzzle/mobile_toilet_dial_closed/toilet_dial_container/lock_dial_1_high"),
                },
                PostConditions = new()
                {
                    new ItemObtainCondition("/INTERACTABLES/LANDING_BAY/pickup_coin_20"),
                },
                HintKey = "coin_any_forget",
            },
            new()
            {
                PreConditions = new()
                {
                    new CustomCondition(() => PuzzleManager.GetPuzzle<BenzinPuzzle>().IsGoodPower),
                    new TriggerCondition("/PUZZLES/LANDING_BAY/mobil_toilet_dial_puzzle/mobile_toilet_dial_closed/toilet_dial_container/lock_dial_1_high"),
                },
                PostConditions = new()
                {
                    new ItemObtainCondition("/PUZZLES/LANDING_BAY/engineers_box_1/pickup_coin_100"),
                },
                HintKey = "coin_any_forget",
            },
            new()
            {
                PreConditions = new()
                {
                    new CustomCondition(() => PuzzleManager.GetPuzzle<BenzinPuzzle>().IsGoodPower),
                    new ItemObtainCondition("/PUZZLES/LANDING_BAY/engineers_box_1/pickup_coin_100"),
                    new ItemObtainCondition("/PUZZLES/LANDING_BAY/mobil_toilet_dial_puzzle/mobile_toilet_dial_open/wc_panel_3_CINECAM/pickup_coin_50"),
                    new ItemObtainCondition("/INTERACTABLES/LANDING_BAY/pickup_coin_20"),
                },
                PostConditions = new()
                {
                    new TriggerCondition("/PUZZLES/LANDING_BAY/seagull_boss_puzzle/seagull_boss_jeno/seagull_boss_jeno_collider"),
                },
                HintKey = "feed_seagull",
            },
            new()
            {
                PreConditions = new()
                {
                    new TriggerCondition("/PUZZLES/LANDING_BAY/seagull_boss_puzzle/seagull_boss_jeno/seagull_boss_jeno_collider"),
                },
                PostConditions = new()
                {
                    new ItemObtainCondition("/sponge_pickup")
                },
                HintKey = "sponge_forget",
            },
            new()
            {
                PreConditions = new()
                {
                    new ItemObtainCondition("/sponge_pickup"),
                },
                PostConditions = new()
                {
                    new CustomCondition(() => PuzzleManager.GetPuzzle<PhotoBoothPuzzle>().IsCleaningDone),
                },
                HintKey = "clean_camera_screen",
            },
            new()
            {
                PreConditions = new()
                {
                    new CustomCondition(() => PuzzleManager.GetPuzzle<PhotoBoothPuzzle>().IsCleaningDone),
                },
                PostConditions = new()
                {
                    new CustomCondition(() => PuzzleManager.GetPuzzle<PhotoBoothPuzzle>().GoodPhotoTakenAtLeastOnce),
                },
                HintKey = "good_photo",
            },
            new()
            {
                PreConditions = new()
                {
                    new CustomCondition(() => PuzzleManager.GetPuzzle<PhotoBoothPuzzle>().GoodPhotoTakenAtLeastOnce),
                },
                PostConditions = new()
                {
                    new TriggerCondition("/PUZZLES/LANDING_BAY/office_document_drawer/drawer_2_container_dummy/drawer/doc_drawer_dial"),
                },
                HintKey = "drawer_open",
            },
            new()
            {
                PreConditions =  new(){
                    new TriggerCondition("/PUZZLES/LANDING_BAY/office_document_drawer/drawer_2_container_dummy/drawer/doc_drawer_dial"),
                },
                PostConditions = new()
                {
                    new TriggerCondition("/PUZZLES/LANDING_BAY/visa_ticket_puzzle/visa_key_pad_1/visa_key_pad_body/visa_key_pad_ribbon_slot_1")
                },
                HintKey = "ribbon_insert",
            },
            new()
            {
                PreConditions = new()
                {
                    new TriggerCondition("/PUZZLES/LANDING_BAY/visa_ticket_puzzle/visa_key_pad_1/visa_key_pad_body/visa_key_pad_ribbon_slot_1"),
                    new CustomCondition(() => PuzzleManager.GetPuzzle<PhotoBoothPuzzle>().GoodPhotoTakenAtLeastOnce),
                },
                PostConditions = new()
                {
                    new PuzzleCompletedCondition(PuzzleManager.GetPuzzle<PhotoBoothPuzzle>()),
                },
                HintKey = "visa_puzzle",
            },
        };

        hintObjects = new();
        // Finds hint_0 to hint_5, wires every slot's button to the same hintButton handler, and
        // hides all the slots.
        for (int i = 0; i < 6; i++)
        {
            hintObjects.Add(GoFind("hints_window/hints/hint_"+i));
            hintObjects[i].transform.Find("hint_button").GetComponent<Button>().onClick.AddListener(hintButton);
            hintObjects[i].SetActive(false);
        }

        GoFind("hints_window/hints_button/hint_button").GetComponent<Button>().onClick.AddListener(panelOpenButton);

        // Starts with the hint UI hidden and the panel marked closed.
        SetUi(false);

        // Starts the idle clock from initialization and re-arms the nudge, so a loaded game also
        // gets a fresh clock.
        Helpers.HasHappenedNow(ref lastProgression);
        knowsAboutHints = false;

        // Starts the periodic checkProgression chain.
        Timeout.SetTimeout(60, checkProgression);
    }

    /// <summary>
    /// Shows or hides the whole hint UI. Hiding or showing always marks the panel closed.
    /// </summary>
    public static void SetUi(bool value)
    {
        GoFind("").SetActive(value);
        hintWindowOpen = false;

        if (value)
        {
            // Rewinds the panel animation on showing, so the visual state matches the closed flag.
            Helpers.WorkingRewind(GoFind("hints_window").GetComponent<Animation>());
        }
    }

    /// <summary>
    /// Toggles the panel and plays its animation forward or backward to match. Slots are laid out
    /// only on opening, and closing only plays the animation back.
    /// </summary>
    private static void panelOpenButton()
    {
        hintWindowOpen = !hintWindowOpen;
        Helpers.ForwardReverse(GoFind("hints_window").GetComponent<Animation>(), hintWindowOpen);

        if (hintWindowOpen)
        {
            GoFind("hints_window/hints/hint_tip/popup_text").GetComponent<TMP_Text>().text = Texts.Get("progress_hints.general_tip");

            // Re-evaluates the step when the panel opens. If the step changed, this also restarts
            // the idle clock.
            updateCurrentProgressHint();

            // With no current step, no slot is left showing an earlier step's hints.
            if (currentProgressHint == null)
            {
                hintObjects.ForEach(hintObject => hintObject.SetActive(false));
                // This early return also skips setting knowsAboutHints, so opening the panel with
                // no active step leaves the idle nudge running.
                return;
            }

            for (int i = 0; i < 6; i++)
            {
                // Example: with HintsAsked at 2, slots 0 and 1 show hints 0 and 1 already
                // revealed; slot 2 is shown only if a "_2" translation exists, offering the next
                // hint; slots 3 to 5 are hidden.
                if (currentProgressHint.HintsAsked > i)
                {
                    hintObjects[i].SetActive(true);
                    // Jumps the reveal animation to its end so that hints revealed earlier appear
                    // at once, without replaying.
                    Helpers.End(hintObjects[i].GetComponent<Animation>(), "hint_reveal_1");
                    hintObjects[i].transform.Find("popup_text").GetComponent<TMP_Text>().text = currentProgressHint.HintText(i);
                }
                else if (currentProgressHint.HintsAsked == i && currentProgressHint.HasNextHint())
                {
                    hintObjects[i].SetActive(true);
                }
                else
                {
                    hintObjects[i].SetActive(false);
                }
            }
        }

        // Reached by both opening and closing clicks, which ends the idle nudge for the rest of
        // the session.
        knowsAboutHints = true;
    }

    /// <summary>
    /// Tests every step in list order and returns the first active one. Returns null when none is
    /// active or the list is empty.
    /// </summary>
    private static ProgressHint getCurrentProgressHint()
    {
        foreach (var hint in hints)
        {
            if (hint.AllConditionsSatisfied())
                return hint;
        }

        return null;
    }

    private static void updateCurrentProgressHint()
    {
        var newHint = getCurrentProgressHint();
        // The idle clock restarts only when the step actually changes, not on each check.
        if (currentProgressHint != newHint)
        {
            currentProgressHint = newHint;
            Helpers.HasHappenedNow(ref lastProgression);
        }
    }

    /// <summary>
    /// Works on the step found when the panel was last opened or at the last timer check, not one
    /// re-evaluated at the click. Every slot button ends up here, and the slot revealed is always
    /// the one at index HintsAsked, which is the one whose button is visible.
    /// </summary>
    private static void hintButton()
    {
        if (currentProgressHint == null)
            return;

        if (!currentProgressHint.HasNextHint())
            return;

        // Fills the slot with the hint numbered by the count before incrementing, so the first
        // click reveals hint 0 with the bare key.
        hintObjects[currentProgressHint.HintsAsked].GetComponent<Animation>().Play("hint_reveal_1");
        hintObjects[currentProgressHint.HintsAsked].transform.Find("popup_text").GetComponent<TMP_Text>().text = currentProgressHint.HintText(currentProgressHint.HintsAsked);

        currentProgressHint.AskHint();

        // After incrementing, the next slot is shown only if a translation exists for the new
        // count. With no further translation, no button remains.
        if (currentProgressHint.HasNextHint())
        {
            hintObjects[currentProgressHint.HintsAsked].SetActive(true);
        }
    }

    /// <summary>
    /// Returns "SHOW SOLUTION" only for the visa_puzzle step after four hints, and "SHOW HINT"
    /// otherwise. It reads currentProgressHint without a null check, so a step must be current when
    /// it is called.
    /// </summary>
    private static void updateButtonText(int hintId)
    {
        string text = currentProgressHint.HintKey == "visa_puzzle" && currentProgressHint.HintsAsked == 4 ? "SHOW SOLUTION" : "SHOW HINT";
        hintObjects[hintId].transform.Find("hint_button/Text").GetComponent<Text>().text = text;
    }

    private static void checkProgression()
    {
        // Returns without re-arming, so the periodic chain ends for good once the player knows
        // about the panel.
        if (knowsAboutHints)
            return;

        updateCurrentProgressHint();
        
        // Past the threshold, each later check calls Tutorial.ShowHint again until the step
        // changes or knowsAboutHints is set.
        if (Helpers.SecondsPassedSince(1200, lastProgression))
            Tutorial.ShowHint("progress_hints");

        // Re-arms itself, so the check runs repeatedly rather than once.
        Timeout.SetTimeout(60, checkProgression);
    }

    /// <summary>
    /// Stores one count per hint key, read from the step list that initialize or LoadGame built.
    /// </summary>
    public static ProgressHintsDTO SaveGame()
    {
        var dto = new ProgressHintsDTO() { AskedHints = new() };

        foreach (var hint in hints)
        {
            // Three entries share the key "coin_any_forget", so TryAdd keeps the count of the
            // first of them in list order instead of throwing on the duplicate key, unless a later
            // one is the step the panel last showed, whose count is kept.
            if (!dto.AskedHints.TryAdd(hint.HintKey, hint.HintsAsked) && hint == currentProgressHint)
                dto.AskedHints[hint.HintKey] = hint.HintsAsked;
        }

        return dto;
    }

    public static void LoadGame(ProgressHintsDTO dto)
    {
        // Loading builds the hint list here, which is why Start skips initialize for a loaded
        // game; a null AskedHints leaves every count at zero. Outside the main scene there are no
        // hint steps, as in Start.
        if (!QHelpers.MainScene)
        {
            hints = new();
            return;
        }
        initialize();

        if (dto.AskedHints == null)
            return;

        // Entries that share a key all receive the same saved count, so after loading, every coin
        // hint resumes at the count saved for the key.
        foreach (var hint in hints)
        {
            if (dto.AskedHints.ContainsKey(hint.HintKey))
                hint.HintsAsked = dto.AskedHints[hint.HintKey];

            // Any step with a revealed hint counts as knowing about hints. The timer that
            // initialize just armed then returns on its first tick without re-arming.
            if (hint.HintsAsked > 0)
                knowsAboutHints = true;
        }
    }

    /// <summary>
    /// Every UI lookup resolves under the hint_system canvas path through GOCache.
    /// </summary>
    private static GameObject GoFind(string path) => GOCache.Find("/CANVAS/hint_system/" + path);
}
