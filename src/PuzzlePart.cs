/*
 * Base for one piece of a PuzzleGroup: subclasses define Correct and call Changed so the group
 * rechecks.
 */
using UnityEngine;

public abstract class PuzzlePart : MonoBehaviour
{
    public PuzzleGroup Group;
    public int CurrentNumber;
    public int CorrectNumber;


    public abstract bool Correct();

    protected void Changed()
    {
        Group.PartChanged();
    }
}
