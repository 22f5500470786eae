/*
 * Checks a set of child PuzzlePart components and fires this trigger once they all report correct.
 * The check runs either on every part change or only when CheckOnClick's collider is clicked.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class PuzzleGroup : Trigger
{
    public Collider CheckOnClick;
    private List<PuzzlePart> parts;

    void Reset()
    {
        Repeatable = false;
    }

    public override void Start()
    {
        base.Start();
        if (CheckOnClick)
        {
            InteractionManager.AddSlot(CheckOnClick.gameObject, checkComplete);
        }
        // Each child part gets this group, which its Changed calls then notify.
        parts = GetComponentsInChildren<PuzzlePart>().ToList();
        foreach (PuzzlePart p in parts)
        {
            p.Group = this;
        }
    }

    public void PartChanged()
    {
        // With a click collider, a part change does not check anything; the player has to click.
        if (CheckOnClick == null)
        {
            checkComplete();
        }
    }

    void checkComplete()
    {
        if (NotHappening())
        {
            return;
        }

        bool success = true;
        foreach (PuzzlePart p in parts)
        {
            // There is no early exit, so Correct runs on every part.
            if (!p.Correct())
            {
                success = false;
            }
        }
        if (success)
        {
            SimpleTrigger();
            Persistence.GetInstance.Autosave(1f);
        }
    }
}
