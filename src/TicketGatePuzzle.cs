/*
 * Runs a landing bay gate with two card readers: a ticket in reader 1 plus its button opens the
 * gate, and a card in reader 2 plus its button opens it and completes the puzzle. Putting either
 * card in disables both slot triggers until the ticket is picked up again. Picking up the ticket
 * closes the gate, and walking into the gate collider also closes it unless the puzzle is
 * complete. All progress lives in the serialized flags, which LoadState turns back into finished
 * animations.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TicketGatePuzzle : Puzzle {

    /// <summary>
    /// These serialized flags are the saved state that LoadState replays. ticketOutside marks a
    /// ticket that was pushed back out after the gate opened and has not been picked up yet.
    /// </summary>
    [SerializeField] private bool ticketInside = false;
    [SerializeField] private bool medCardInside = false;
    [SerializeField] private bool doorOpen = false;
    [SerializeField] private bool ticketOutside = false;

    /// <summary>
    /// Set on first use so the reminder in outsideWalkIntoTrigger plays only once.
    /// </summary>
    [SerializeField] private bool dontLeaveTicketPlayed = false;

    public TicketGatePuzzle()
    {
        GoFind("card_reader_1/card_reader_ticket_slot_inside").GetComponent<InteractTrigger>().AddSimpleResponse(ticketInserted);
        GoFind("card_reader_2/card_reader_ticket_slot_inside").GetComponent<InteractTrigger>().AddSimpleResponse(insideColliderPress);
        GoFind("card_reader_1/card_reader_button_slot/card_reader_survey_button/card_button_slot_inside").GetComponent<InteractTrigger>().AddSimpleResponse(outsideButtonPress);
        GoFind("card_reader_2/card_reader_button_slot/card_reader_survey_button/card_button_slot_inside").GetComponent<InteractTrigger>().AddSimpleResponse(insideButtonPress);
        GoFind("card_reader_gate_close_collider").GetComponent<WalkIntoTrigger>().AddSimpleResponse(outsideWalkIntoTrigger);

        GoFind("card_reader_1/ticket").GetComponent<Obtainable>().PickedUp += ticketPickedUp;
    }

    private void ticketInserted() {
        ticketInside = true;
        GoFind("card_reader_1").GetComponent<Animation>().Play("card_reader_card_insert");
        // Disabling both slot triggers keeps a second card from going in. Only ticketPickedUp
        // turns them back on.
        setTriggersInteractable(false);
    }

    private void insideColliderPress() {
        medCardInside = true;
        GoFind("card_reader_2").GetComponent<Animation>().Play("card_reader_med_card_insert_outside");
        setTriggersInteractable(false);
    }

    private void outsideButtonPress() {
        // Presses are ignored while reader 1 still animates, so a press cannot cut the insert
        // animation short.
        if (GoFind("card_reader_1").GetComponent<Animation>().isPlaying)
            return;
        
        // With a ticket in and the gate shut, the press opens the gate and moves the ticket to the
        // outside state, where it waits to be picked up.
        if (ticketInside && !doorOpen) {
            GoFind("card_reader_1").GetComponent<Animation>().Play("card_reader_button_push");
            doorAnim(true);
            ticketInside = false;
            ticketOutside = true;
        } else {
            GoFind("card_reader_1").GetComponent<Animation>().Play("card_reader_button_push_no_card");
        }
    }

    private void ticketPickedUp() {
        // Picking the ticket up closes an open gate and reopens both slots, which returns the
        // puzzle to its start state.
        if (doorOpen)
            doorAnim(false);

        setTriggersInteractable(true);
        ticketOutside = false;
    }

    private void insideButtonPress() {
        if (GoFind("card_reader_2").GetComponent<Animation>().isPlaying)
            return;
        
        // The completed check makes every later press play the no-card animation.
        if (medCardInside && !completed) {
            GoFind("card_reader_2").GetComponent<Animation>().Play("card_reader_med_card_button_push");
            doorAnim(true);
            PuzzleCompleted(true);
        } else {
            GoFind("card_reader_2").GetComponent<Animation>().Play("card_reader_button_push_no_card");
        }
    }

    private void outsideWalkIntoTrigger() {
        // Once the puzzle is complete, the gate stays open.
        if (!completed)
            doorAnim(false);
        
        if(!dontLeaveTicketPlayed && ticketOutside) {
            dontLeaveTicketPlayed = true;
            PuzzleManager.GetPuzzle<SurveyPuzzle>().PlayDontForgetAudio();
        }
    }

    private void setTriggersInteractable(bool value) {
        GoFind("card_reader_2/card_reader_ticket_slot_inside").GetComponent<InteractTrigger>().enabled = value;
        GoFind("card_reader_1/card_reader_ticket_slot_inside").GetComponent<InteractTrigger>().enabled = value;
    }

    private void doorAnim(bool open) {
        // Returns early when the gate is already in the wanted state, so repeated calls do not
        // restart the gate animation.
        if (open == doorOpen)
            return;
        
        doorOpen = open;
        if (open) {
            Helpers.PlayForward(GoFind("platform_rod_gate_1_container/platform_rod_gate_1").GetComponent<Animation>());
            Helpers.PlayForward(GoFind("platform_rod_gate_1_container/platform_rod_gate_2").GetComponent<Animation>());
        } else {
            Helpers.PlayReverse(GoFind("platform_rod_gate_1_container/platform_rod_gate_1").GetComponent<Animation>(), "platform_rod_gate_close");
            Helpers.PlayReverse(GoFind("platform_rod_gate_1_container/platform_rod_gate_2").GetComponent<Animation>(), "platform_rod_gate_close");
        }
    }

    public override void LoadState() {
        // Jumps animations straight to their end instead of playing them. The slots stay disabled
        // while any card is in or a ticket is out.
        if (doorOpen) {
            Helpers.End(GoFind("platform_rod_gate_1_container/platform_rod_gate_1").GetComponent<Animation>());
            Helpers.End(GoFind("platform_rod_gate_1_container/platform_rod_gate_2").GetComponent<Animation>());
        }
        if (ticketInside || medCardInside || ticketOutside) {
            setTriggersInteractable(false);
        }
        if (ticketOutside) {
            Helpers.End(GoFind("card_reader_1").GetComponent<Animation>(), "card_reader_button_push");
        }
        if (ticketInside) {
            Helpers.End(GoFind("card_reader_1").GetComponent<Animation>(), "card_reader_card_insert");
        }
        if (medCardInside) {
            Helpers.End(GoFind("card_reader_2").GetComponent<Animation>(), "card_reader_med_card_insert_outside");
        }
    }

    private GameObject GoFind(string path) {
        // Every path is relative to the card reader puzzle root.
        return GOCache.Find("/PUZZLES/LANDING_BAY/bay_card_reader_puzzle/" + path);
    }
}
