/*
 * Publishes the most recently awakened instance statically, giving global access to two scene
 * objects.
 */
using UnityEngine;

public class NotebookObjects : MonoBehaviour
{
    public GameObject NotebookParent;
    public GameObject FullscreenGui;

    public static NotebookObjects Objects { get; private set; }
    public void Awake()
    {
        Objects = this;
    }
}
