/*
 * Save wrapper; SerializeReference keeps each puzzle's concrete subclass in the list.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PuzzleManagerDTO
{
    [SerializeReference] public List<Puzzle> Puzzles;
}
