using UnityEngine;

// Tells whether the player is inside this trigger collider. The player is the object named
// "PLAYER", as WalkIntoTrigger and FastTravel recognise it.
public class TriggerEnterExitProxy : MonoBehaviour
{
    public bool PlayerInside { get; private set; }

    void OnTriggerEnter(Collider other)
    {
        if (other.name == "PLAYER")
        {
            PlayerInside = true;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.name == "PLAYER")
        {
            PlayerInside = false;
        }
    }
}
