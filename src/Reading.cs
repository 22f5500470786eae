/*
 * Shows translated text on the child TMP_Text objects named line_0, line_1 and so on, hidden until
 * the object's camera or inspect handler switches to it. Start hooks both switch events and
 * registers an inspect indicator slot. setTexts then enables or disables every line and fills each
 * with the translation keyed by the text asset's name and the line's index.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class Reading : MonoBehaviour
{
    public GameObject InteractIndicatorPosition;
    public TextAsset TextFileName;

    List<TMP_Text> texts;

    void Start()
    {
        if (GetComponent<CineCamera>())
        {
            GetComponent<CineCamera>().ObjectSwitch += setTexts;
        }
        if (GetComponent<InspectHandler>())
        {
            GetComponent<InspectHandler>().SwitchingObjects += setTexts;
        }


        InteractIndicator.AddPrioritySlot(gameObject, InteractIndicatorPosition, InteractIndicator.InteractType.Inspect);

        setupTextboxes();
    }

    void setupTextboxes()
    {
        texts = new List<TMP_Text>();

        int index = 0;
        // Collects consecutive line_N children until the first missing index, so a gap in
        // numbering hides every later line from this component.
        while (true)
        {
            Transform line = Helpers.RecursiveFindChild(transform, "line_" + index);
            if (line == null)
            {
                break;
            }
            texts.Add(line.GetComponent<TMP_Text>());
            line.GetComponent<TMP_Text>().enabled = false;
            index++;
        }
    }

    void setTexts(bool value)
    {
        foreach ((TMP_Text text, int index) in texts.WithIndex())
        {
            text.enabled = value;

            // A line with no translation keeps whatever text it already had.
            if (value && Texts.HasTranslation(textKey(index)))
            {
                text.GetComponent<TMP_Text>().text = Texts.Get(textKey(index));
            }
        }
    }

    string textKey(int index)
    {
        // Example: an asset named note and index 2 give the key note_2.
        return TextFileName.name + "_" + index;
    }
}
