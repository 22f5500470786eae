/*
 * Simulates the landing bay power supply. Petrol poured into the generator lets three pulls start
 * it; after that every consumer shows its on, flickering or off lamp according to its own switch
 * and the overall energy level. Energy is Off while the generator is stopped, Flicker while either
 * of the first two consumers is switched on, and On otherwise, and the first time it reaches On
 * the puzzle completes. Switch presses reach updateEnergy through the responses each
 * EnergyConsumer adds to its trigger. A separate boat motor runs on its own fuel, which the petrol
 * tube drains into a petrol can.
 */
using System.Collections.Generic;
using UnityEngine;

public class BenzinPuzzle : Puzzle
{
    [SerializeField] private bool benzinInGenerator;
    [SerializeField] private bool benzinInMotorBoat;
    [SerializeField] private bool boatMotorRunning;
    [SerializeField] private bool generatorOn;
    [SerializeField] private bool suckingInProgress;
    int pullCount;
    /// <summary>
    /// Order matters: updateEnergy looks only at entries 0 and 1 to choose between Flicker and On.
    /// </summary>
    List<EnergyConsumer> consumers;
    EnergyType currentEnergy;
    /// <summary>
    /// Set by UnlimitedPower; it overrides the computed level with On after the completion check
    /// has run.
    /// </summary>
    bool unlimitedPowerCheat;
    bool itsEmptyPlayed;
    /// <summary>
    /// Kept outside consumers, so updateEnergy never changes it. It is set to On wherever the
    /// generator starts, and it has no flickering lamp.
    /// </summary>
    EnergyConsumer ladderButton;
    public bool IsBenzinInGenerator => benzinInGenerator;
    public bool IsGeneratorRunning => generatorOn;
    public bool IsGoodPower => currentEnergy == EnergyType.On;

    enum EnergyType
    {
        Off,
        Flicker,
        On
    }

    public BenzinPuzzle()
    {
        GameObject cable = GoFind("arrow_tower_cable_puzzle/cable_end_follow_object_rota_container/cable_end_follow_object/arrow_tower_disconnect_slot");
        // Several entries share one trigger: 0 and 2 the cable, 1 and 3 the right arrow lever, 6
        // and 7 one office switch. Each entry adds its own response, so one press toggles both and
        // calls updateEnergy twice. Entries with a null switch count as always switched on and
        // only follow the energy level.
        consumers = new List<EnergyConsumer>
        {
            new EnergyConsumer(cable, 
                GoFind("landing_arrow_lights_left/on_full"),
                GoFind("landing_arrow_lights_left/on"),
                GoFind("landing_arrow_lights_left/off"),
                reverseSwitch: true, puzzle: this) { OnDelay = .75f },
            // arrow lever right full
            new EnergyConsumer(GoFind("hv_lever_arrow_3/hv_lever_rota_part/hv_lever/hv_lever_arrow_trigger"), 
                GoFind("landing_arrow_lights_right/on_full"),
                GoFind("landing_arrow_lights_right/on"),
                GoFind("landing_arrow_lights_right/off"),
                reverseSwitch: true, puzzle: this),
            // arrow 1 lever
            new EnergyConsumer(cable,
                GoFind("hv_lever_arrow_1/lever_box_light_on/lever_box_light_on_working"),
                GoFind("hv_lever_arrow_1/lever_box_light_on/lever_box_light_on_flickering"),
                GoFind("hv_lever_arrow_1/lever_box_light_off"),
                reverseSwitch: true, puzzle: this),
            // arrow lever right
            new EnergyConsumer(GoFind("hv_lever_arrow_3/hv_lever_rota_part/hv_lever/hv_lever_arrow_trigger"), 
                GoFind("hv_lever_arrow_3/lever_box_light_on_working/lever_box_light_on"),
                GoFind("hv_lever_arrow_3/lever_box_light_on_working/lever_box_light_on_flickering"),
                GoFind("hv_lever_arrow_3/lever_box_light_off"),
                reverseSwitch: true, puzzle: this),
            // ceiling lamp_1 (14)
            new EnergyConsumer(GoFind("lifeguard_tower_lights/switches/light_switch/light_switch_rota_1/light_switch_slot"), 
                GoFind("lifeguard_tower_lights/ceiling_hanging_lamp_1 (14)/light/bulb_on"),
                GoFind("lifeguard_tower_lights/ceiling_hanging_lamp_1 (14)/light/bulb_on_flickering"),
                GoFind("lifeguard_tower_lights/ceiling_hanging_lamp_1 (14)/light/bulb_off"),
                reverseSwitch: false, puzzle: this),
            // ceiling lamp_1 (13)
            new EnergyConsumer(GoFind("visa_office_lights/switches/light_switch_2/light_switch_rota_1/light_switch_slot"), 
                GoFind("visa_office_lights/ceiling_hanging_lamp_1 (13)/light/bulb_on"),
                GoFind("visa_office_lights/ceiling_hanging_lamp_1 (13)/light/bulb_on_flickering"),
                GoFind("visa_office_lights/ceiling_hanging_lamp_1 (13)/light/bulb_off"),
                reverseSwitch: false, puzzle: this),
            // ceiling lamp_1 (11)
            new EnergyConsumer(GoFind("visa_office_lights/switches/light_switch_1/light_switch_rota_1/light_switch_slot"), 
                GoFind("visa_office_lights/ceiling_hanging_lamp_1 (11)/light/bulb_on"),
                GoFind("visa_office_lights/ceiling_hanging_lamp_1 (11)/light/bulb_on_flickering"),
                GoFind("visa_office_lights/ceiling_hanging_lamp_1 (11)/light/bulb_off"),
                reverseSwitch: false, puzzle: this),
            // ceiling lamp_1 (12)
            new EnergyConsumer(GoFind("visa_office_lights/switches/light_switch_1/light_switch_rota_1/light_switch_slot"), 
                GoFind("visa_office_lights/ceiling_hanging_lamp_1 (12)/light/bulb_on"),
                GoFind("visa_office_lights/ceiling_hanging_lamp_1 (12)/light/bulb_on_flickering"),
                GoFind("visa_office_lights/ceiling_hanging_lamp_1 (12)/light/bulb_off"),
                reverseSwitch: false, puzzle: this),
            // office desk lamp
            new EnergyConsumer(null, 
                GoFind("office_desk_lamp_1/lamp_element_1/lamp_element_2/lamp_head/lamp_lights/on"),
                GoFind("office_desk_lamp_1/lamp_element_1/lamp_element_2/lamp_head/lamp_lights/on_flickering"),
                GoFind("office_desk_lamp_1/lamp_element_1/lamp_element_2/lamp_head/lamp_lights/off"),
                reverseSwitch: false, puzzle: this),
            // balcony desk lamp
            new EnergyConsumer(null, 
                GoFind("bay_tower_desk_lamp_1/lamp_element_1/lamp_element_2/lamp_head/lamp_lights/on"),
                GoFind("bay_tower_desk_lamp_1/lamp_element_1/lamp_element_2/lamp_head/lamp_lights/on_flickering"),
                GoFind("bay_tower_desk_lamp_1/lamp_element_1/lamp_element_2/lamp_head/lamp_lights/off"),
                reverseSwitch: false, puzzle: this),
            // vending machine
            new EnergyConsumer(null, 
                GoFind("vending_machine_1/vending_machine_on"),
                GoFind("vending_machine_1/vending_machine_on_flickering"),
                GoFind("vending_machine_1/vending_machine_off"),
                reverseSwitch: false, puzzle: this),
            // phone
            new EnergyConsumer(null, 
                GOCache.Find("/PUZZLES/LANDING_BAY/street_phone_booth_1/electricity_on/light_on_working/lever_box_light_on"),
                GOCache.Find("/PUZZLES/LANDING_BAY/street_phone_booth_1/electricity_on/light_on_working/lever_box_light_on_flickering"),
                GOCache.Find("/PUZZLES/LANDING_BAY/street_phone_booth_1/electricity_off"),
                reverseSwitch: false, puzzle: this)
        };
        ladderButton = new EnergyConsumer(null,
                GOCache.Find("/PUZZLES/LANDING_BAY/ladder_motor_controller_container/ladder_motor_controller_on"),
                null,
                GOCache.Find("/PUZZLES/LANDING_BAY/ladder_motor_controller_container/ladder_motor_controller_off"),
                reverseSwitch: false, puzzle: this);

        GoFind("hv_lever_arrow_3/hv_lever_rota_part/hv_lever").SetActive(false);
        GoFind("office_desk_lamp_1/lamp_element_1/lamp_element_2/lamp_head/lamp_lights").SetActive(false);
        cable.SetActive(false);
        cable.GetComponent<ToggleResponse>().DefaultOn = false;

        // The boat motor starts out fuelled; only boatMotorSucky empties it.
        benzinInMotorBoat = true;
        GoFind("generator_1_container/generator_1/pull_cord_1/pull_cord_rota_pivot/pull_cord_handle/bay_generator_cord_slot")
            .GetComponent<InteractTrigger>().
            AddSimpleResponse(generatorPullPress)
            .ContinouslyDraggableOverride = false;
        GoFind("boat_motor_1_container/boat_motor_1/pull_cord_1/pull_cord_rota_pivot/pull_cord_handle/boat_motor_cord_slot")
            .GetComponent<InteractTrigger>().
            AddSimpleResponse(boatMotorPull)
            .ContinouslyDraggableOverride = false;
        GoFind("generator_1_container/generator_1/generator_tank_1/tank_body_cap_container/bay_generator_hole_slot")
            .GetComponent<InteractTrigger>().AddSimpleResponse(generatorPour);
        GoFind("boat_motor_petrol_tube/boat_petrol_tube_end_slot").
            GetComponent<InteractTrigger>().AddSimpleResponse(boatMotorSucky);
        GoFind("boat_motor_1_container/boat_motor_1/propeller_container/boat_motor_handle_rod/boat_motor_handle_slot")
            .GetComponent<InteractTrigger>().AddSimpleResponse(boatMotorRotate);
        // The boat switch gets no press response in the night scene, so the motor cannot be
        // stopped from its switch there.
        if (!QHelpers.NightScene)
        {
            GoFind("boat_motor_1_container/boat_motor_1/boat_rota_switch_1/rota_switch_rota/boat_rota_switch").
                GetComponent<InteractTrigger>().AddSimpleResponse(boatMotorSwitchPress);
        }
    }

    public void UnlimitedPower()
    {
        // The cheat keeps energy On even while entry 0 or 1 is switched on, but it cannot complete
        // the puzzle by itself, because it is applied after the completion check.
        unlimitedPowerCheat = true;
        LimitedPower();
    }

    public void LimitedPower()
    {
        // Starts the generator at once, skipping the fuel and the three pulls.
        generatorOn = true;
        ladderButton.SetLamps(EnergyType.On);
        updateEnergy();
    }

    void generatorPour()
    {
        // A full can is used up only once: the slot then stops being repeatable, so the generator
        // keeps its fuel.
        if (Inventory.TryRemoveItem("petrol_can_full"))
        {
            benzinInGenerator = true;
            GoFind("generator_1_petrol_can_fill").GetComponent<Animation>().Play();
            GoFind("generator_1_container/generator_1/generator_tank_1/tank_body_cap_container/bay_generator_hole_slot")
                .GetComponent<InteractTrigger>().Repeatable = false;
        }
        else if (!benzinInGenerator && Inventory.HasItem("petrol_can") && !itsEmptyPlayed)
        {
            itsEmptyPlayed = true;
        }
    }

    void generatorPullPress()
    {
        Animation anim = GoFind("generator_1_container").GetComponent<Animation>();
        // Pulls are ignored while the generator clip or the can-filling clip plays, so they cannot
        // overlap.
        if (anim.isPlaying)
        {
            return;
        }
        if (GoFind("generator_1_petrol_can_fill").GetComponent<Animation>().isPlaying)
        {
            return;
        }
        // A dry pull plays the same clip and leaves pullCount unchanged, so only pulls made after
        // fuelling count.
        if (!benzinInGenerator)
        {
            anim.Play($"generator_off_pullup_1");
        }
        else
        {
            pullCount++;
            anim.Play($"generator_pullup_{pullCount}");
        }
        // On the third fuelled pull, once generator_pullup_3 finishes the generator runs in
        // overload and the ladder lamps light. One second later the consumer lamps are worked out.
        if (pullCount == 3)
        {
            Timeout.SetTimeout(anim["generator_pullup_3"].length, () =>
            {
                anim.Play("generator_overload_1");
                generatorOn = true;
                ladderButton.SetLamps(EnergyType.On);
                Timeout.SetTimeout(1.0f, updateEnergy);
            });
        }
    }

    void boatMotorPull()
    {
        if (boatMotorRunning || suckingInProgress)
        {
            return;
        }
        // The motor starts only when it has fuel and the rota switch's on flag is false.
        bool reverse = !GoFind("boat_motor_1_container/boat_motor_1/boat_rota_switch_1/rota_switch_rota/boat_rota_switch")
            .GetComponent<InteractTrigger>().on;
        Animation anim = GoFind("boat_motor_1_container").GetComponent<Animation>();
        if (benzinInMotorBoat && reverse)
        {
            // Loop mode is set here each time because turnOffBoatMotor switches it to Once.
            anim["boat_motor_working_loop"].wrapMode = WrapMode.Loop;
            anim.Play($"boat_motor_start_1");
            Timeout.SetTimeout(anim["boat_motor_start_1"].length, () =>
            {
                anim.Play("boat_motor_working_loop");
            });
            // The flag is set at once, so a second pull during the start clip is ignored.
            boatMotorRunning = true;
        }
    }

    void boatMotorRotate()
    {
        Animation animation = GoFind("boat_motor_1_container/boat_motor_1/propeller_container").GetComponent<Animation>();
        if (boatMotorRunning)
        {
            animation.Play("boat_motor_propeller_on_timed");
        }
        else
        {
            animation.Play("boat_Motor_propeller_on_timed_no_petrol");
        }
    }

    void boatMotorSwitchPress()
    {
        // Stops a running motor when the press finds the switch's on flag false, which is the same
        // reading boatMotorPull needs to start it.
        if (!GoFind("boat_motor_1_container/boat_motor_1/boat_rota_switch_1/rota_switch_rota/boat_rota_switch").
                GetComponent<InteractTrigger>().on && boatMotorRunning)
        {
            turnOffBoatMotor();
        }
    }

    void boatMotorSucky()
    {
        // The fuel is gone as soon as the tube is used. suckingInProgress blocks boatMotorPull
        // until the petrol can is obtained and inspected, 0.1 s after the tube clip's length.
        benzinInMotorBoat = false;
        suckingInProgress = true;
        Timeout.SetTimeout(GoFind("boat_motor_petrol_tube").GetComponent<Animation>()["boat_motor_petrol_tube_can_fill"].length + .1f, () =>
        {
            GoFind("boat_motor_petrol_tube/petrol_can").GetComponent <Obtainable>().Clicked();
            GoFind("boat_motor_petrol_tube/petrol_can").GetComponent<InspectHandler>().Clicked(true);
            suckingInProgress = false;
        });
        // A motor that was running is stopped 5 s later.
        if (boatMotorRunning)
        {
            Timeout.SetTimeout(5.0f, turnOffBoatMotor);
        }
    }

    void turnOffBoatMotor()
    {
        // Once lets the current loop cycle finish instead of cutting it off. Smoke and the motor
        // sound object are switched off 0.4 s later, while boatMotorRunning clears immediately.
        GoFind("boat_motor_1_container").GetComponent<Animation>()["boat_motor_working_loop"].wrapMode = WrapMode.Once;
        Timeout.SetTimeout(.4f, () => { Helpers.EnableEmission(GoFind("boat_motor_1_container/boat_motor_1/generator_smoke")
            .GetComponent<ParticleSystem>(), false); });
        Timeout.SetTimeout(.4f, () => { GoFind("boat_motor_1_container/boat_motor_1/boat_motor_on_loop_FMOD").SetActive(false);});
        boatMotorRunning = false;
    }

    void lightSwitchPressed(EnergyConsumer lightSwitch)
    {
        // Toggles the consumer's own state and then recomputes lamps for every consumer.
        lightSwitch.PressSwitch();
        updateEnergy();
    }

    void updateEnergy()
    {
        // Example: with the generator on and the left arrow lights' entry switched on, energy is
        // Flicker; once entries 0 and 1 are both off, it becomes On.
        if (!generatorOn)
        {
            currentEnergy = EnergyType.Off;
        }
        else if (consumers[0].SwitchOn || consumers[1].SwitchOn)
        {
            currentEnergy = EnergyType.Flicker;
        }
        else
        {
            currentEnergy = EnergyType.On;
            // completed is set here rather than in PuzzleCompleted, so the second updateEnergy
            // call from a shared trigger does not schedule a second completion.
            if (!completed)
            {
                // A switch's trigger takes its new state after its responses, so the autosave
                // waits a frame to keep the switch that brought full power.
                completed = true;
                Timeout.NextFrame(() => PuzzleCompleted());
            }
        }
        if (unlimitedPowerCheat)
        {
            currentEnergy = EnergyType.On;
        }
        foreach (EnergyConsumer consumer in consumers)
        {
            consumer.SetLamps(currentEnergy);
        }
        if (currentEnergy == EnergyType.On)
        {
            // At full power the generator eases from its overload clip into the smooth loop over 1
            // s.
            GoFind("generator_1_container").GetComponent<Animation>().CrossFade("generator_smooth_loop_1", 1f);
        }
    }

    public override void LoadState()
    {
        // Visuals are rebuilt from the saved flags: the boat loop resumes, switches are reread
        // from their triggers, and the energy level is recomputed before the generator clip is
        // chosen.
        if (boatMotorRunning)
        {
            GoFind("boat_motor_1_container").GetComponent<Animation>().Play("boat_motor_working_loop");
        }
        foreach (EnergyConsumer consumer in consumers)
        {
            consumer.LoadSwitch();
        }
        updateEnergy();
        if (generatorOn)
        {
            // Flicker keeps the generator in overload; full power uses the smooth loop.
            if (currentEnergy == EnergyType.Flicker)
            {
                GoFind("generator_1_container").GetComponent<Animation>().Play("generator_overload_1");
            }
            else
            {
                GoFind("generator_1_container").GetComponent<Animation>().Play("generator_smooth_loop_1");
            }
            ladderButton.SetLamps(EnergyType.On);
        }
    }

    GameObject GoFind(string path) => GOCache.Find("/PUZZLES/LANDING_BAY/bay_energy_puzzle/" + path);

    /// <summary>
    /// One powered device with three lamp objects, of which SetLamps shows one. It has an optional
    /// switch trigger whose on flag, XORed with reverseSwitch, gives SwitchOn.
    /// </summary>
    class EnergyConsumer
    {
        public bool SwitchOn;
        public GameObject On;
        public GameObject Flickering;
        public GameObject Off;
        bool reverseSwitch;
        InteractTrigger interactTrigger;
        public float OnDelay;

        public EnergyConsumer(GameObject lightSwitch, GameObject on, GameObject flickering, GameObject off, bool reverseSwitch, BenzinPuzzle puzzle)
        {
            On = on;
            Flickering = flickering;
            Off = off;
            this.reverseSwitch = reverseSwitch;
            if (lightSwitch != null)
            {
                interactTrigger = lightSwitch.GetComponent<InteractTrigger>();
                interactTrigger.AddSimpleResponse(
                    () => 
                    {
                        // OnDelay delays only switching on; switching off goes through at once.
                        // SwitchOn itself changes only when the delayed call runs.
                        if (OnDelay > 0 && !SwitchOn)
                        {
                            Timeout.SetTimeout(OnDelay, () =>
                            {
                                puzzle.lightSwitchPressed(this);
                            });
                        } 
                        else
                        {
                            puzzle.lightSwitchPressed(this);
                        }
                    });
                // Example: reverseSwitch true and trigger on false give SwitchOn true.
                SwitchOn = interactTrigger.on ^ reverseSwitch;
            }
            else
            {
                // Without a switch the device counts as switched on for good.
                SwitchOn = true;
            }
            // Every device starts with its off lamp shown until energy is worked out.
            SetLamps(EnergyType.Off);
        }

        public void LoadSwitch()
        {
            // Consumers without a trigger stay switched on after loading, as they are in the
            // constructor.
            SwitchOn = interactTrigger ? interactTrigger.on ^ reverseSwitch : true;
        }

        public void SetLamps(EnergyType energy)
        {
            // A switched-off device always shows Off. A switched-on device shows On, Flickering or
            // Off by the energy level. Flickering may be null, as it is for ladderButton.
            On.SetActive(SwitchOn && energy == EnergyType.On);
            Flickering?.SetActive(SwitchOn && energy == EnergyType.Flicker);
            Off.SetActive(!SwitchOn || energy == EnergyType.Off);
        }

        public void PressSwitch()
        {
            // Flipped rather than read from the trigger, whose on flag takes its new value only
            // after its responses run.
            SwitchOn = !SwitchOn;
        }
    }
}
