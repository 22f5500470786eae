/*
 * Tracks which side of a rotating gate the player is on and restores it on load. Walking through
 * either exit trigger flips the flag, and LoadState swaps the inside door object for the outside
 * one when it is set.
 */
using UnityEngine;

public class RotatingDoorPuzzle : Puzzle
{
    [SerializeField] private bool playerOutsideRotatingGate;

    public RotatingDoorPuzzle()
    {
        GoFind("landing_bay_rotating_door_ins/exit_door_trigger_collider").GetComponent<WalkIntoTrigger>().AddSimpleResponse(() =>
        {
            playerOutsideRotatingGate = !playerOutsideRotatingGate;
        }, null);
        GoFind("landing_bay_rotating_door_outs/exit_door_trigger_collider").GetComponent<WalkIntoTrigger>().AddSimpleResponse(() =>
        {
            playerOutsideRotatingGate = !playerOutsideRotatingGate;
        }, null);
    }

    public override void LoadState()
    {
        if (playerOutsideRotatingGate)
        {
            GoFind("landing_bay_rotating_door_ins").SetActive(false);
            GoFind("landing_bay_rotating_door_outs").SetActive(true);
        }
    }

    private GameObject GoFind(string path)
    {
        return GOCache.Find($"/PUZZLES/LANDING_BAY/landing_bay_rotating_door_puzzle/{path}");
    }
}
