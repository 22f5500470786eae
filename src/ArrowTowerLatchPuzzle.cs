/*
 * Runs a four-dial latch where each dial has six 60-degree positions. Dragging a dial turns it one
 * step and also turns every dial linked to it in connections. Pressing the latch opens it only
 * when dials 0 to 3 all sit at position 0; otherwise it plays the fail clip and sound for the
 * first dial, counting from 0, that is not at 0. Drags and presses are ignored while the root
 * animation plays or once the puzzle is completed.
 */
using System.Collections.Generic;

using UnityEngine;

public class ArrowTowerLatchPuzzle : Puzzle
{
    /// <summary>
    /// Key is the dragged dial and each value lists the dials turned with it. A negative entry
    /// turns dial |n| the opposite way, so turning 2 turns 1 and 3 against it. Dial 0 can only be
    /// linked turning the same way, since -0 is 0.
    /// </summary>
    Dictionary<int, int[]> connections = new() {
        {0, new[] {2}},
        {1, new[] {2}},
        {2, new[] {0, -1, -3}},
        {3, new[] {2}}
    };

    /// <summary>
    /// Current position of each dial, 0 to 5; the latch opens when all four are 0.
    /// </summary>
    Dictionary<int, int> dials = new() {
        {0, 5}, {1, 2}, {2, 2}, {3, 3}
    };

    public ArrowTowerLatchPuzzle() 
    {
        setupDefaultRotations();
        SoundManager.Cache("event:/SOUND FX/Animations/Reusable/Little Clicks");
        for (int i = 0; i < 4; i++)
        {
            SoundManager.Cache($"event:/SOUND FX/Animations/Puzzles/Arrow Dial/arrow_dial_{i}");
        }
        for (int i = 0; i < 4; i++)
        {
            // Each lambda needs its own copy of the index: the for variable is shared, so every
            // callback would read 4.
            int saveI = i;
            DragManager.AddSlot(GoFind($"latch_dial_slots/lock_dial_{i}"), (bool value) => dragComplete(saveI, value));
        }
        InteractionManager.AddSlot(GoFind("latch/latch_slot"), latchPress);
    }

    void setupDefaultRotations()
    {
        foreach (int key in dials.Keys)
        {
            GoFind($"latch_dials/lock_dial_{key}").transform.localEulerAngles = Vector3.right * dials[key] * 60;
        }
    }

    void latchPress()
    {
        if (GoFind("").GetComponent<Animation>().isPlaying || completed)
        {
            return;
        }
        if (goodUntil(3))
        {
            GoFind("").GetComponent<Animation>().Play("arrow_dial_open");
            SoundManager.Play("event:/SOUND FX/Animations/Puzzles/Arrow Dial/arrow_dial_open", AudioPosition);
            PuzzleCompleted();
        }
        else
        {
            // goodUntil(-1) is always true, so some fail clip always plays. Example: dials 0 and 1
            // at 0 and dial 2 not at 0 makes i=1 match, playing fail_dial_2 and arrow_dial_2.
            for (int i = 2; i >= -1; i--)
            {
                if (goodUntil(i))
                {
                    GoFind("").GetComponent<Animation>().Play($"arrow_dial_fail_dial_{i + 1}");
                    SoundManager.Play($"event:/SOUND FX/Animations/Puzzles/Arrow Dial/arrow_dial_{i + 1}", AudioPosition);
                    break;
                }
            }
        }
    }

    void dragComplete(int draggedDial, bool direction)
    {
        if (GoFind("").GetComponent<Animation>().isPlaying || completed)
        {
            return;
        }
        SoundManager.Play("event:/SOUND FX/Animations/Reusable/Little Clicks", AudioPosition);
        rotate(draggedDial, direction ? Helpers.Previous(dials[draggedDial], 5) : Helpers.Next(dials[draggedDial], 5));
        if (connections.ContainsKey(draggedDial))
        {
            foreach (int connectedDial in connections[draggedDial])
            {
                // Example: dragging dial 2 with direction true sends dials 2 and 0 to Previous and
                // dials 1 and 3 to Next.
                rotate(Mathf.Abs(connectedDial), direction == isPositive(connectedDial) ? Helpers.Previous(dials[Mathf.Abs(connectedDial)], 5) : Helpers.Next(dials[Mathf.Abs(connectedDial)], 5));
            }
        }
    }

    bool isPositive(int value) => value >= 0;

    void rotate(int dial, int newPosition)
    {
        int startPosition = dials[dial];
        // Wrap cases: going 0 to 5 animates 6→5 (360° to 300°), one step back instead of five
        // forward. Going 5 to 0 animates -1→0 the same way.
        if (startPosition == 0 && newPosition == 5)
        {
            startPosition = 6;
        }
        if (startPosition == 5 && newPosition == 0)
        {
            startPosition = -1;
        }

        AnimController.CurvedAnimation(0.2f, startPosition, newPosition,
            (float value) => GoFind($"latch_dials/lock_dial_{dial}").transform.localEulerAngles = Vector3.right * value * 60);
        // The new position is stored before the 0.2 s tween ends, so goodUntil and the next drag
        // already read the target.
        dials[dial] = newPosition;
    }

    bool goodUntil(int dial)
    {
        // Checks dials 0 up to the given index; a negative index checks nothing and returns true.
        for (int j = 0; j <= dial; j++)
        {
            if (dials[j] != 0)
            {
                return false;
            }
        }
        return true;
    }

    public override void LoadState()
    {
        // A completed latch is shown open with all dials reset to 0; an unfinished one is left as
        // it is.
        if (completed)
        {
            Helpers.End(GoFind("").GetComponent<Animation>(), "arrow_dial_open");
            dials = new() {
                {0, 0}, {1, 0}, {2, 0}, {3, 0}
            };
            setupDefaultRotations();
        }
    }

    GameObject AudioPosition => GoFind("dial_audio_source");

    GameObject GoFind(string path) => GOCache.Find("/PUZZLES/LANDING_BAY/bay_arrow_dial/" + path);
}
