/*
 * Forwards an event's method name to scriptHolder through SendMessage.
 */
using UnityEngine;
public class triggerPasser : MonoBehaviour
{
    public GameObject scriptHolder;

    public void eventPasser(string whatToCall)
    {
        scriptHolder.SendMessage(whatToCall);
    }
}
