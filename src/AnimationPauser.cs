using UnityEngine;

// Receives the "Pause" animation events of this object's Animation and stops the playing state
// there, so a looping clip can be stepped from one event to the next (Dial).
public class AnimationPauser : MonoBehaviour
{
    private bool ignoreNext;

    public void IgnoreNextSignal()
    {
        ignoreNext = true;
    }

    void Pause(AnimationEvent e)
    {
        if (ignoreNext)
        {
            ignoreNext = false;
            return;
        }

        e.animationState.speed = 0;
        // The state has run a little past the event this frame. Snapping back to the event's time
        // lets the next turn in either direction start exactly at this stop; setting the time makes
        // the same event fire once more on the next step, and that repeat is skipped.
        e.animationState.time = e.time;
        ignoreNext = true;
    }
}
