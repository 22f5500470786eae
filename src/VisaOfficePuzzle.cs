using TMPro;
using UnityEngine;

// The visa printer in the office. With the ink ribbon inserted, the player types the application
// number from the visa ticket and presses enter, and the printer hands out the visa. Any other
// number also prints one, but in someone else's name: the photo booth rejects it.
public class VisaOfficePuzzle : Puzzle
{
    private const string APPLICATION_NUMBER = "2718";
    private const string VISA = "visa_done_1";

    // Both describe the last printed visa and are read by PhotoBoothPuzzle. Neither is set before
    // the first print.
    public bool CorrectNumber;
    public bool StolenVisa;

    private string enteredNumber = "";
    private bool printing;
    private readonly InteractTrigger ribbonSlot;
    private readonly TMP_Text display;

    public VisaOfficePuzzle()
    {
        ribbonSlot = GoFind("visa_key_pad_1/visa_key_pad_body/visa_key_pad_ribbon_slot_1").GetComponent<InteractTrigger>();
        display = GoFind("visa_key_pad_1/visa_key_pad_body/display").GetComponent<TMP_Text>();
        display.text = "";

        foreach (string key in new[] { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "clear", "enter" })
        {
            InteractionManager.AddSlot(GoFind("visa_key_pad_1/visa_key_pad_body/buttons/button_" + key), () => keyPressed(key));
        }
    }

    // The keys do nothing until the ribbon slot's trigger is on, while printing, and once the
    // right visa is out. Digits beyond the number's length are dropped.
    private void keyPressed(string key)
    {
        if (completed || printing || !ribbonSlot.on)
            return;

        if (key == "enter")
        {
            // A visa still inside the booth's reader must be taken back first, so only one visa
            // ever exists.
            if (enteredNumber.Length == APPLICATION_NUMBER.Length && !PuzzleManager.AllInsideIntems().Contains(VISA))
                printVisa(enteredNumber == APPLICATION_NUMBER);
            enteredNumber = "";
        }
        else if (key == "clear")
            enteredNumber = "";
        else if (enteredNumber.Length < APPLICATION_NUMBER.Length)
            enteredNumber += key;

        display.text = enteredNumber;
    }

    // A reprint replaces the visa the player holds. The visa is given, and the puzzle completed
    // (autosave), when the print animation ends.
    private void printVisa(bool correct)
    {
        printing = true;
        CorrectNumber = correct;
        StolenVisa = !correct;
        Inventory.RemoveItem(VISA);

        Animation printer = GoFind("visa_key_pad_1").GetComponent<Animation>();
        printer.Play();
        Timeout.SetTimeout(Helpers.DefaultState(printer).length, () =>
        {
            printing = false;
            Inventory.Obtain(VISA);
            if (correct)
                PuzzleCompleted(true);
        });
    }

    public void CheatSolveVisa()
    {
        printVisa(true);
    }

    private GameObject GoFind(string path)
    {
        return GOCache.Find("/PUZZLES/LANDING_BAY/visa_ticket_puzzle/" + path);
    }
}
