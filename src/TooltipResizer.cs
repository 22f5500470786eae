/*
 * Turns the tooltip's LayoutElement on only when the title or body is longer than WrapLimit
 * characters, rechecked each time the object is enabled. The child text components are looked up
 * on the first enable.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class TooltipResizer : MonoBehaviour
{
    private TextMeshProUGUI Title;
    private TextMeshProUGUI ttText;
    private LayoutElement layoutElement;
    public int WrapLimit;
    void InitializeComponents()
    {
        layoutElement = GetComponent<LayoutElement>();
        Title = transform.Find("Title")?.GetComponent<TextMeshProUGUI>();
        ttText = transform.Find("Text")?.GetComponent<TextMeshProUGUI>();
    }
    void OnEnable()
    {
        if (Title == null)
        {
            InitializeComponents();
        }
        int titleLength = Title.text.Length;
        int textLength = ttText.text.Length;
        // With WrapLimit 40, a 12-character title and 55-character text turn it on.
        layoutElement.enabled = titleLength > WrapLimit || textLength > WrapLimit;
    }
} 
