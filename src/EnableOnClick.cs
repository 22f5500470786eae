/*
 * On a left click aimed at this object within Range, flips ObjectToToggle and NegativeObject to
 * opposite active states. With Repeatable off, only the first click counts.
 */
using UnityEngine;

public class EnableOnClick : MonoBehaviour
{
    public bool Repeatable = true;
    public float Range = 3;
    public GameObject ObjectToToggle, NegativeObject;
    bool fired;

    void Update()
    {
        if (fired && !Repeatable) return;

        if (Input.GetMouseButtonDown(0))
        {
            if (Physics.Raycast(Camera.main.transform.position, Camera.main.transform.forward, out RaycastHit hit, Range))
            {
                if (hit.transform == transform)
                {
                    toggle();
                }
            }
        }
    }

    void toggle()
    {
        if (ObjectToToggle != null)
        {
            // fired is read before it flips, so the first click deactivates ObjectToToggle and
            // activates NegativeObject.
            ObjectToToggle.SetActive(fired);
        }
        if (NegativeObject != null)
        {
            NegativeObject.SetActive(!fired);
        }

        fired = !fired;
    }
}
