using System.Collections.Generic;
using UnityEngine;
using static AnimController;
using static GOLib;

/// <summary>
/// Index 0 is the main switch and 1 to 9 are circuits. A circuit has power only while the main is
/// on, and more than MAX_ENERGY circuits on with the main on trips the whole board.
/// </summary>
public class SwitchboardPuzzle : Puzzle
{
    private bool[] switchesOn; // we save the status of every switch with a boolean
    private List<GameObject> ledOns; // and the led status accordingly
    private List<GameObject> ledOffs; // we save on and off leds seperately since they might not all have clear transitions
    private List<GameObject> maxEnergyOn; // and the same for the max energy leds
    private List<GameObject> maxEnergyOff;
    private Dictionary<int, GameObject> electricityUsersOn; // value is usually on because most things don't need transitions
    private Dictionary<int, GameObject> electricityUsersOff; // but we store a linking ID so we know what to switch off
    private int failedSwitchAnimation; // for cancels
    private int MAX_ENERGY = 2; // max amount of simultaneously powered circuits (other than index 0) (0 always allowed)

    public SwitchboardPuzzle()
    {
        // Starts with main, 1 and 3 on: two circuits in use, exactly MAX_ENERGY, so any further
        // circuit trips the board.
        switchesOn = new bool[10];
        switchesOn[0] = true;
        switchesOn[1] = true;
        switchesOn[3] = true;
        ledOns = new List<GameObject>();
        ledOffs = new List<GameObject>();

        // we need to deal with the odd naming conventions here separately since main isn't actually an index but a base switch
        ledOns.Add(GoFind("electric_panel_switch_body_main/tiny_led/tiny_led_on"));
        ledOffs.Add(GoFind("electric_panel_switch_body_main/tiny_led/tiny_led_off"));
        InteractionManager.AddSlot(GoFind("electric_panel_switch_body_main"), () => switchClicked(0));
        
        // then we load in all the switches into the list and assign their slots/interactions
        for (int i = 1; i < 10; i++)
        {
            // The for variable is shared across iterations; without this copy every lambda would
            // see 10.
            var saveI = i;
            ledOns.Add(GoFind($"electric_panel_switch_body_{i}/tiny_led/tiny_led_on"));
            ledOffs.Add(GoFind($"electric_panel_switch_body_{i}/tiny_led/tiny_led_off"));
            InteractionManager.AddSlot(GoFind($"electric_panel_switch_body_{i}"), () => switchClicked(saveI));
        }

        // and then likewise, the max energy led systems
        maxEnergyOn = new List<GameObject>();
        maxEnergyOff = new List<GameObject>();
        // Nine energy LEDs, one per circuit, so MAX_ENERGY 9 can light them all.
        for (int i = 0; i < 9; i++)
        {
            maxEnergyOn.Add(GoFind($"max_energy_leds/tiny_energy_led_{i}/tiny_led_on"));
            maxEnergyOff.Add(GoFind($"max_energy_leds/tiny_energy_led_{i}/tiny_led_off"));
        }
        
        // and sadly now we have to manually store all the electricity receiving things :(
        electricityUsersOn = new Dictionary<int, GameObject>();
        electricityUsersOff = new Dictionary<int, GameObject>();
        electricityUsersOn.Add(2, StuffFind("landing_arrow_lights_left/on"));
        electricityUsersOff.Add(2, StuffFind("landing_arrow_lights_left/off"));
        electricityUsersOn.Add(3, StuffFind("landing_arrow_lights_right/on"));
        electricityUsersOff.Add(3, StuffFind("landing_arrow_lights_right/off"));
        electricityUsersOn.Add(4, StuffFind("landing_arrow_lights_center/on"));
        electricityUsersOff.Add(4, StuffFind("landing_arrow_lights_center/off"));
        electricityUsersOn.Add(6, GOCache.Find("/PUZZLES/LANDING_BAY/bay_energy_puzzle/vending_machine_1/vending_machine_on"));
        electricityUsersOff.Add(6, GOCache.Find("/PUZZLES/LANDING_BAY/bay_energy_puzzle/vending_machine_1/vending_machine_off"));
        
        // Puts switches, LEDs and users into the start state without playing the switch
        // animations.
        loadSwitches();
        updateLeds();
        updateElectricity();
    }

    // called by a weight switch to remove power limitation (to teach the player about the 2x4x boxes in the room)
    public void UnlimitedPower()
    {
        // 9 equals the number of circuits, so with everything on the sum never exceeds it.
        MAX_ENERGY = 9;
        for (int i = 0; i < 10; i++)
        {
            switchesOn[i] = true;
        }
        loadSwitches();
        updateLeds();
        updateElectricity();
    }

    // the main switchboard code, we switch the needed switch, and the leds and check whether the electricity is legal
    private void switchClicked(int switchNum)
    {
        if (Timeout.IsTimeoutInProgress(failedSwitchAnimation)) return; // we cancel when the overheat animation is in progress

        // Toggled before the check, so the sum already includes this switch; turning the main back
        // on with more than MAX_ENERGY circuits set also trips.
        switchesOn[switchNum] = !switchesOn[switchNum]; // general logic
        
        // With main, 1 and 3 on, turning on 5 gives 3 > 2 and trips.
        if (switchesOn[0] && sumUsedElectricity() > MAX_ENERGY) // we want to check for overheat if the switch was turned on and overheat is true
        {
            // The clicked switch still animates on, and 0.16 s later every switch, main included,
            // drops back off.
            Helpers.PlayForward(SwitchAnim(switchNum)); // we play the animation, but immediately call the failed status
            failedSwitchAnimation = Timeout.SetTimeout(0.16f, () => // we wait 0.16 seconds before switching everything off
            {
                for (int i = 0; i < 10; i++) // we loop through all of them
                {
                    if (switchesOn[i]) // if one was on before this we want to switch them off
                    {
                        switchesOn[i] = false;
                        Helpers.PlayReverse(SwitchAnim(i)); // we play it in reverse and we are done now
                    }
                }
                updateLeds();
                updateElectricity();
            });
        }
        else // yay, nothing overheated
        {
            Helpers.ForwardReverse(SwitchAnim(switchNum), switchesOn[switchNum]); // we play the standard on or off animation for the correct switch
            updateLeds();
            updateElectricity();    
        }
    }

    // we go through our led lists and either switch on the correct led
    private void updateLeds()
    {
        // we check all the switch leds if the switch is on AND the main switch is on then the "on" is active
        for (int i = 0; i < 10; i++) 
        {
            ledOns[i].SetActive(switchesOn[i] && switchesOn[0]);
            // Must follow the line above, since it reads the state just set.
            ledOffs[i].SetActive(!ledOns[i].activeSelf);
        }
        
        // we repeat that for the led lights showing how much energy is left
        for (int i = 0; i < 9; i++)
        {
            // Lit count is MAX_ENERGY minus circuits used: with one circuit on, 2 − 1 lights LED 0
            // only; at or over the limit none are lit, and none with the main off.
            maxEnergyOn[i].SetActive(switchesOn[0] && MAX_ENERGY - sumUsedElectricity() > i);
            maxEnergyOff[i].SetActive(!maxEnergyOn[i].activeSelf);
        }
    }

    // because so many things need electricity unlike the switches, we gotta go through all these electricity users and update them
    private void updateElectricity()
    {
        // we go through all the electricity receiving objects
        for (int i = 0; i < 9; i++)
        {
            // The loop stops at 8, so circuit 9 is never checked; a key present here must also
            // exist in electricityUsersOff.
            if (electricityUsersOn.ContainsKey(i)) // some electricity users don't actually need to be dealt with so they aren't in the dict
            {
                electricityUsersOn[i].SetActive(hasElectricity(i));
                electricityUsersOff[i].SetActive(!hasElectricity(i));
            }
        }
    }
    
    // simply goes through all our switches and either instarts or forward/reverse them at which point the script ends when the puzzle is loaded
    private void loadSwitches()
    {
        for (int i = 0; i < 10; i++)
        {
            if (switchesOn[i])
            {
                // End and WorkingRewind set the pose without playing, so loading shows no
                // movement.
                Helpers.End(SwitchAnim(i));
            }
            else
            {
                Helpers.WorkingRewind(SwitchAnim(i));
            }
        }
    }

    // important code that does the electricity calculation
    private int sumUsedElectricity()
    {
        int usedCircuits = 0;
        // Starts at 1, so the main switch never counts; circuits left on while the main is off
        // still count once it comes back on.
        for (int i = 1; i < 10; i++)
        {
            usedCircuits += switchesOn[i] ? 1 : 0;
        }

        return usedCircuits;
    }

    // important code that computes whether an electricity receiving thing has electricity
    private bool hasElectricity(int circuit)
    {
        return switchesOn[0] && switchesOn[circuit];
    }
    
    // to reduce the amount of code we gotta write
    private GameObject GoFind(string path)
    {
        return GOCache.Find("/PUZZLES/electric_box_1/" + path);
    }
    
    // this one is for more distant/standalone things
    private GameObject StuffFind(string path)
    {
        return GOCache.Find("/PUZZLES/landing_patform_electric_box_stuff/" + path);
    }

    // we get the animation object needed to switch a specific switch
    private Animation SwitchAnim(int switchNum)
    {
        // The (object) cast gives the conditional a common type for string and int; index 0 maps
        // to the "main" object.
        return GoFind($"electric_panel_switch_body_{(switchNum == 0 ? "main" : (object)switchNum)}").GetComponent<Animation>();
    }
}
