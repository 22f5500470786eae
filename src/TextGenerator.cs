/*
 * Places a colored TextMeshPro label in the world. TextAdder spawns the prefab and enters Adding
 * mode, Update then moves the label each frame to where the interact ray hits, and TextTyping sets
 * its text and moves the Quad child just past the last character. A click fixes the label in
 * place, while free_mouse or escmenu cancels it. The mode is a static field, so every instance
 * shares it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using FMODUnity;

public class TextGenerator : MonoBehaviour
{
    // VARIABLES

    [HideInInspector]
    public enum TextMode
    {
        Moving,
        Adding,
        Editing
    }

    [HideInInspector]
    public static TextMode currentTextMode;
    public GameObject textPrefab;
    private Ray ray;
    private RaycastHit initialHit;

    private GameObject currentText;
    private GameObject textQuad;

    // METHODS

    void Start()
    {
        currentTextMode = TextMode.Moving;
    }

    void Update()
    {
        if(currentTextMode == TextMode.Adding)
        {
            if(Raycaster.InteractRay(out initialHit))
            {
                if(currentText != null)
                {
                    currentText.transform.position = initialHit.point;
                }
            }
            
            // A click leaves the label where it is and drops the reference, so the label stays in
            // the scene.
            if(InputManager.IsKeyPress("click"))
            {
                currentTextMode = TextMode.Moving;
                currentText = null;
            }

            // Leaving the mouse mode or opening the menu removes the label that has not been
            // placed yet.
            if(InputManager.IsKeyPress("free_mouse") || InputManager.IsKeyPress("escmenu"))
            {
                Cancel();
            }

        }
    }

    public void TextAdder(Color color)
    {
        currentTextMode = TextMode.Adding;
        currentText = Instantiate(textPrefab, transform);
        textQuad = currentText.transform.Find("Quad").gameObject;
        currentText.GetComponent<TextMeshPro>().color = color;

        // Centres the mouse so placement starts from the middle of the screen.
        Mouse.current.WarpCursorPosition(new Vector2(Screen.width / 2, Screen.height / 2));
        
    }

    public void TextTyping(string text)
    {
        // Ignored unless a label is being placed, which also means currentText is set.
        if(currentTextMode != TextMode.Adding) return;

        TextMeshPro tmp = currentText.GetComponent<TextMeshPro>();

        tmp.text = text;
        // The text info is rebuilt with the mesh, so it is forced now to describe the new text.
        tmp.ForceMeshUpdate();

        TMP_TextInfo textInfo = tmp.textInfo;

        // -1 for empty text, in which case the quad is not moved.
        int lastCharIndex = textInfo.characterCount - 1;

        if(lastCharIndex >= 0)
        {
            // xAdvance is the pen position after the last character in the label's local space;
            // e.g. 4.2 puts the quad at local x 5.2.
            float lastCharavance = textInfo.characterInfo[lastCharIndex].xAdvance;

            Vector3 quadLocalPosition = new Vector3(lastCharavance + 1, 0, 0);
            Vector3 quadWorldPosition = tmp.transform.TransformPoint(quadLocalPosition);
            textQuad.transform.position = quadWorldPosition;
        }

    }

    public void Cancel()
    {
        Destroy(currentText);
        currentText = null;
        // Adding ends with the label, so typing stops and the notebook can close again.
        currentTextMode = TextMode.Moving;
    }

    public bool IsActive()
    {
        return currentTextMode == TextMode.Adding;
    }

}
