/*
 * Simulates a vending machine with a three-digit seven-segment display, a keypad, a coin slot, a
 * change tray and a snack tray. Coins taken from the inventory add to moneyInside, and a two-digit
 * code is checked against the price and snack tables. If the code is valid and enough money is in,
 * the price is deducted, the rest goes to the change slot and the spiral delivers the snack. Timed
 * display sequences set inAnimation, which blocks keypad input and the coin display update until
 * the last callback of the sequence clears it. The off and flickering panels only animate, apart
 * from their cancel buttons.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class VendingMachinePuzzle : Puzzle {

    /// <summary>
    /// displays[0] is the hundreds digit and displays[2] the units. Each inner list holds the seven
    /// segment objects number_part_0 to number_part_6.
    /// </summary>
    private List<List<GameObject>> displays;
    private string enteredNumber;
    /// <summary>
    /// Set while a timed display sequence runs. Each sequence clears it in its final callback.
    /// </summary>
    private bool inAnimation;
    /// <summary>
    /// Money is counted in the same units as the coin names: 20, 50 and 100.
    /// </summary>
    [SerializeField] private int moneyInside = 0;
    [SerializeField] private int moneyInChangeSlot = 0;
    private Dictionary<int, GameObject> changeObjects;
    /// <summary>
    /// Item name of the snack waiting in the tray. An empty string means nothing can be taken.
    /// </summary>
    [SerializeField] private string snackInside = "";
    private GameObject takeableSnack;
    private GameObject pickupSnack;
    private Dictionary<string, string> snacks;

    public VendingMachinePuzzle()
    {
        displays = new List<List<GameObject>>();
        for(int i = 1; i < 4; i++) {
            List<GameObject> partDisplays = new List<GameObject>();
            for(int j = 0; j < 7; j++)
                partDisplays.Add(GoFind($"vending_machine_on/number_display_1/display_numbers_{i}/number_part_{j}"));
            displays.Add(partDisplays);
        }

        changeObjects = new Dictionary<int, GameObject>{
            {50, GoFind("coin_drop_component/coin_50")},
            {20, GoFind("coin_drop_component/coin_20")},
            {100, GoFind("coin_drop_component/coin_100")}
        };

        // Only codes listed here can be bought. Every code except 09 maps to an empty item name,
        // so buying one turns its spiral but leaves snackInside empty, and the tray then plays its
        // empty animation.
        snacks = new Dictionary<string, string>{
            {"01", ""},
            {"03", ""},
            {"05", ""},
            {"06", ""},
            {"07", ""},
            {"09", "sinister_snack_0"},
            {"10", ""},
        };

        foreach(var coin in changeObjects.Values)
            coin.SetActive(false);

        takeableSnack = GoFind("take_item/vending_machine_snack_1");
        takeableSnack.SetActive(false);

        pickupSnack = GoFind("take_item/vending_machine_snack_1_pickup");
        pickupSnack.SetActive(false);

        Transform onPanel = GoFind("vending_machine_on/vending_machine_number_panel").transform;
        Transform offPanel = GoFind("vending_machine_off/vending_machine_number_panel").transform;
        Transform flickerPanel = GoFind("vending_machine_on_flickering/vending_machine_number_panel").transform;

        for(int i = 0; i < 10; i++) {
            // Copied so each lambda captures its own button number rather than the shared loop
            // variable.
            int saveI = i;
            InteractionManager.AddSlot(onPanel.Find($"button_{i}").gameObject, () => numberButtonPress(saveI));
            InteractionManager.AddSlot(offPanel.Find($"button_{i}").gameObject, () => dummyButtonPress(offPanel.Find($"button_{saveI}").gameObject));
            InteractionManager.AddSlot(flickerPanel.Find($"button_{i}").gameObject, () => dummyButtonPress(flickerPanel.Find($"button_{saveI}").gameObject));
        }

        InteractionManager.AddSlot(onPanel.Find("button_cancle_base").gameObject, cancelButtonPress);
        // Cancel on the inactive panels still returns inserted money and clears the display.
        InteractionManager.AddSlot(offPanel.Find("button_cancle_base").gameObject, () => dummyCancelPress(offPanel.Find("button_cancle_base/button_cancle").gameObject));
        InteractionManager.AddSlot(flickerPanel.Find("button_cancle_base").gameObject, () => dummyCancelPress(flickerPanel.Find("button_cancle_base/button_cancle").gameObject));
        
        InteractionManager.AddSlot(GoFind("vending_machine_coin_insert_slot"), insertCoin);
        InteractionManager.AddSlot(GoFind("vending_machine_coin_drop_slot"), takeChange);
        InteractionManager.AddSlot(GoFind("vending_machine_take_snack_slot"), takeSnack);

        enteredNumber = "";
        printNumber(enteredNumber);
    }

    private void dummyButtonPress(GameObject dummyButton) {
        dummyButton.GetComponent<Animation>().Play();
    }

    private void dummyCancelPress(GameObject dummyButton) {
        dummyButtonPress(dummyButton);
        giveChange();
        printNumber("");
    }

    private void numberButtonPress(int number) {
        // The button animates on every press, even one that is ignored because inAnimation is set.
        GoFind($"vending_machine_on/vending_machine_number_panel/button_{number}").GetComponent<Animation>().Play();

        if (inAnimation)
            return;
        
        enteredNumber += number.ToString();
        printNumber(enteredNumber);

        // A code is checked as soon as it has two digits; for example, pressing 0 then 9 gives
        // "09".
        if (enteredNumber.Length == 2)
            validateNumber();
    }

    private void cancelButtonPress() {
        GoFind("vending_machine_on/vending_machine_number_panel/button_cancle_base/button_cancle").GetComponent<Animation>().Play();

        if (inAnimation)
            return;
        
        // Inserted money moves to the change slot before "bye" is shown for two seconds.
        giveChange();

        enteredNumber = "";
        printBye();
        printNumber(enteredNumber);
    }

    private void insertCoin() {
        // Only the 50 coin insert animation is checked to block overlapping inserts.
        if (GoFind("coin_insert_component/coin_50").GetComponent<Animation>().isPlaying)
            return;
        
        int money = 0;
        // One coin is taken per use, tried in the order 50, 100, 20.
        if (Inventory.TryRemoveItem("coin_50"))
            money = 50;
        else if (Inventory.TryRemoveItem("coin_100")) 
            money = 100;
        else if (Inventory.TryRemoveItem("coin_20"))
            money = 20;
        else
            return; // no coin in inventory

        GoFind($"coin_insert_component/coin_{money}").GetComponent<Animation>().Play();
        moneyInside += money;

        // The voice line names the new total. Totals not listed in numberName, such as 40, get the
        // "What" line.
        EmilyVoicePlayer.Play("event:/DIALOG/Emily Voice", numberName(moneyInside));

        // After half a second the total replaces whatever the display showed and any half-typed
        // code is dropped, unless a sequence is running. Totals above 999 show o0o because only
        // three digits fit.
        Timeout.SetTimeout(0.5f, () => {
            if (!inAnimation) {
                if (moneyInside > 999) {
                    printDick();
                } else {
                    printNumber(moneyInside.ToString());
                }
                enteredNumber = "";
            }
        });
    }

    private string numberName(int number) {
        switch (number) {
            case 20:    return "Twenty";
            case 50:    return "Fifty";
            case 100:   return "Hundred";
            case 70:    return "Seventy";
            case 120:   return "Hundred and twenty";
            case 150:   return "Hundred and fifty";
            case 170:   return "Hundred and seventy";

            default:    return "What";
        }
    }

    private void takeChange() {
        // Hides every tray coin, then gives one coin of each denomination that fits, largest
        // first; for example, 170 gives 100, 50 and 20. The slot is then emptied.
        foreach(var coin in changeObjects.Values)
            coin.SetActive(false);

        foreach(int val in new int[]{100, 50, 20}) {
            if (moneyInChangeSlot >= val) {
                Inventory.Obtain("coin_" + val.ToString());
                moneyInChangeSlot -= val;
            }
        }

        moneyInChangeSlot = 0;
    }

    private void takeSnack() {
        // GoFind("") resolves to the vending machine root, which holds the tray animations.
        // spirals_9 is the spiral for the only code with a non-empty snack.
        if (GoFind("").GetComponent<Animation>().isPlaying || GoFind("spirals/spirals_9").GetComponent<Animation>().isPlaying)
            return;
        
        if (snackInside != "") {
            GoFind("").GetComponent<Animation>().Play("vending_machine_take_snack");
            // The pickup object appears near the end of the take animation and is then clicked
            // automatically so it is obtained and inspected.
            Timeout.SetTimeout(0.53f, () => pickupSnack.SetActive(true));
            Timeout.SetTimeout(0.6f, pickupSnack.GetComponent<Obtainable>().Clicked);
            Timeout.SetTimeout(0.6f, () => pickupSnack.GetComponent<InspectHandler>().Clicked(true));
            snackInside = "";
        } else {
            GoFind("").GetComponent<Animation>().Play("vending_machine_take_snack_empty");
        }
    }

    private void validateNumber() {
        var prices = new Dictionary<string, string>{
            {"01", "280"},
            {"02", "375"},
            {"03", "300"},
            {"04", "210"},
            {"05", "270"},
            {"06", "290"},
            {"07", "320"},
            {"08", "200"},
            {"09", "170"},
            {"10", "300"},
            {"11", "350"},
            {"12", "185"},
            {"13", "285"},
            {"14", "195"},
            {"15", "300"},
        };

        // An unknown code, such as 02, which has a price but no snack entry, blanks the display
        // and then shows --- for 1.5 seconds.
        if (!prices.ContainsKey(enteredNumber) || !snacks.ContainsKey(enteredNumber)) { // either price is not listed in prices or there is no snack, given the entered number
            enteredNumber = "";
            inAnimation = true;

            Timeout.SetTimeout(0.4f, () => printNumber(""));
            Timeout.SetTimeout(0.6f, printError);
        } else {
            inAnimation = true;
            // enteredNumber must survive until the delayed check below reads it. Meanwhile
            // inAnimation stops new digits from changing it.
            int price = int.Parse(prices[enteredNumber]);

            Timeout.SetTimeout(0.8f, () => {
                // Example: with 200 inserted and code 09 at 170, moneyInside becomes 30, which
                // giveChange then moves to the change slot.
                if (moneyInside >= price) {
                    moneyInside -= price;
                    giveChange();
                    printNumber("");
                    giveSnack(enteredNumber);
                } else {
                    printNumber("");
                    Timeout.SetTimeout(0.2f, () => {
                        printNumber(prices[enteredNumber]);
                        Timeout.SetTimeout(2, () => {
                            enteredNumber = "";
                            printDefault();
                            inAnimation = false;
                        });
                    });
                }
            });
        }
    }

    private void giveSnack(string code) {
        // The spiral number comes from enteredNumber, so "09" turns spirals_9. The snack lands
        // when the spiral animation ends, and input reopens one second later.
        int spiralNum = int.Parse(enteredNumber);
        GoFind($"spirals/spirals_{spiralNum}").GetComponent<Animation>().Play();
        Timeout.SetTimeout(Helpers.DefaultState(GoFind($"spirals/spirals_{spiralNum}").GetComponent<Animation>()).length, () => {
            snackInside = snacks[code];
            takeableSnack.SetActive(true);
        });
        Timeout.SetTimeout(Helpers.DefaultState(GoFind($"spirals/spirals_{spiralNum}").GetComponent<Animation>()).length + 1, () => {
            enteredNumber = "";
            printNumber(enteredNumber);
            inAnimation = false;
        });

        // The dashes fill in one by one while the spiral turns.
        Timeout.SetTimeout(0.2f, () => printText("-  "));
        Timeout.SetTimeout(1.1f, () => printText("-- "));
        Timeout.SetTimeout(2, () => printText("---"));
    }

    private void giveChange() {
        if (moneyInside > 0) {
            // Change accumulates, so money from earlier cancels stays in the slot until it is
            // taken.
            moneyInChangeSlot += moneyInside;
            moneyInside = 0;
            changeSlotObjects();
        }
    }

    private void changeSlotObjects() {
        // Only activates coin objects, one per denomination that fits, largest first; takeChange
        // is what hides them again.
        int change = moneyInChangeSlot;

        foreach(int val in new int[]{100, 50, 20}) {
            if (change >= val) {
                changeObjects[val].SetActive(true);
                change -= val;
            }
        }
    }

    private void printError() {
        inAnimation = true;

        printText("---");
        Timeout.SetTimeout(1.5f, () => {
            inAnimation = false;
            printDefault();
        });
    }

    private void printDick() {
        printText("o0o");
    }

    private void printBye() {
        inAnimation = true;

        Timeout.SetTimeout(0.2f, () => {
            printText("bye");
        });
        Timeout.SetTimeout(2.2f, () => {
            printDefault();
        });
        Timeout.SetTimeout(2.2f, () => {
            inAnimation = false;
        });
    }

    private void printDefault() {
        // Blanks the display for 0.2 seconds, then shows the inserted total, or the typed code
        // when no money is in.
        printNumber("");
        Timeout.SetTimeout(0.2f, () => {
            if (moneyInside == 0) {
                printNumber(enteredNumber);
            } else {
                printNumber(moneyInside.ToString());
            }
        });
    }

    private void printNumber(string number) {
        // Digits are right aligned from the end of the string: "170" puts 0 in displays[2], 7 in
        // displays[1] and 1 in displays[0], and characters before the last three are not shown.
        // Each shown character is parsed, so it must be a digit.
        if(number.Length > 0)
            printDigit(2, int.Parse(number.Substring(number.Length-1)));
        else
            clearDigit(2);

        if(number.Length > 1)
            printDigit(1, int.Parse(number.Substring(number.Length-2, 1)));
        else
            clearDigit(1);

        if(number.Length > 2)
            printDigit(0, int.Parse(number.Substring(number.Length-3, 1)));
        else
            clearDigit(0);
    }

    private void printDigit(int significance, int digit) {
        // encoding[i] lists the digits that light segment i, so a digit's segments are the rows
        // that contain it. For example, 1 appears only in rows 1 and 2.
        int[][] encoding = new int[][] {
            new int[]{0, 2, 3, 5, 6, 7, 8, 9},
            new int[]{0, 1, 2, 3, 4, 7, 8, 9},
            new int[]{0, 1, 3, 4, 5, 6, 7, 8, 9},
            new int[]{0, 2, 3, 5, 6, 8, 9},
            new int[]{0, 2, 6, 8},
            new int[]{0, 4, 5, 6, 8, 9},
            new int[]{2, 3, 4, 5, 6, 8, 9},
        };

        for (int i = 0; i < 7; i++) {
            displays[significance][i].SetActive(encoding[i].Contains(digit));
        }
    }

    private void printText(string text) {
        // Needs a string of at least three characters, placed left to right onto the hundreds,
        // tens and units positions.
        printCharacter(0, text[0].ToString());
        printCharacter(1, text[1].ToString());
        printCharacter(2, text[2].ToString());
    }

    private void printCharacter(int significance, string character) {
        int[] parts = characterTo7segment(character);

        for (int i = 0; i < 7; i++) {
            displays[significance][i].SetActive(parts.Contains(i));
        }
    }

    private void clearDigit(int significance) {
        for (int i = 0; i < 7; i++) {
            displays[significance][i].SetActive(false);
        }
    }

    private int[] characterTo7segment(string character) {
        Dictionary<string, int[]> characters = new Dictionary<string, int[]> {
            { "o", new int[]{2,3,4,6} },
            { "0", new int[]{0,1,2,3,4,5} },
            { "b", new int[]{2,3,4,5,6} },
            { "y", new int[]{1,2,3,5,6} },
            { "e", new int[]{0,3,4,5,6} },
            { "-", new int[]{6} },
            { " ", new int[]{} },
        };

        // Characters without an entry show as a blank digit.
        if (characters.ContainsKey(character)) {
            return characters[character];
        } else {
            return new int[]{};
        }
    }

    public override void LoadState() {
        // Restores the display, the change coins and the tray snack from the serialized fields.
        // With no money in, the display stays as the constructor cleared it.
        if (moneyInside > 0) {
            printNumber(moneyInside.ToString());
        }
        changeSlotObjects();
        if (snackInside != "") {
            takeableSnack.SetActive(true);
        }
    }

    private GameObject GoFind(string path) {
        // Every path is relative to the vending machine root, and an empty path returns that root
        // itself.
        return GOCache.Find("/PUZZLES/LANDING_BAY/bay_energy_puzzle/vending_machine_1/" + path);
    }
}
