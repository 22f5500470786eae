/*
 * Each frame, activates ObjectToToggle and deactivates NegativeObject while the camera looks at
 * this object within Range, and does the reverse otherwise.
 */
using UnityEngine;

public class EnableOnMouseOver : MonoBehaviour
{
    public float Range = 3;
    public GameObject ObjectToToggle, NegativeObject;

    void Update()
    {
        // Only the first hit is compared, so a nearer collider in the way counts as looking away.
        if (Physics.Raycast(Camera.main.transform.position, Camera.main.transform.forward, out RaycastHit hit, Range))
        {
            if (hit.transform == transform)
            {
                toggle(true);
            }
            else
            {
                toggle(false);
            }
        }
        else { toggle(false); }
    }

    void toggle(bool value)
    {
        if (ObjectToToggle != null)
        {
            ObjectToToggle.SetActive(value);
        }
        if (NegativeObject != null)
        {
            NegativeObject.SetActive(!value);
        }
    }
}
