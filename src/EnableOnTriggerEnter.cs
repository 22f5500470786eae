/*
 * Shows ObjectWhenInside while an object with the given tag is inside this trigger, and
 * ObjectWhenOutside while it is not.
 */
using UnityEngine;

public class EnableOnTriggerEnter : MonoBehaviour
{
    public string Tag;
    public GameObject ObjectWhenInside, ObjectWhenOutside;

    void Start()
    {
        // Only the inside object is hidden at start; ObjectWhenOutside keeps its scene state.
        ObjectWhenInside.SetActive(false);
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag(Tag))
        {
            ObjectWhenInside?.SetActive(true);
            ObjectWhenOutside?.SetActive(false);
        }
    }


    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.CompareTag(Tag))
        {
            ObjectWhenInside?.SetActive(false);
            ObjectWhenOutside?.SetActive(true);
        }
    }

}
