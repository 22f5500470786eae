/*
 * Shows one shared tooltip label for any UI element or collider carrying this component. Hovering
 * for 0.7 seconds shows the element's localized text and optional title, and the label then
 * follows the mouse. The first instance to wake finds the label and its text fields, stored
 * statically. Each instance looks up its own text a frame later, keyed by its lookup string or
 * object name. Only the instance that showed the label moves or hides it, tracked through
 * activeTooltip.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

public class TooltipManager : MonoBehaviour,  IPointerEnterHandler, IPointerExitHandler
{
    [HideInInspector]
    public static Transform labelMouseOver;
    [HideInInspector]
    public static TextMeshProUGUI labelText;
    [HideInInspector]
    public static TextMeshProUGUI labelTitle;
    [HideInInspector]
    public static bool isHovering = false;
    /// <summary>
    /// Set by the first instance to wake so later ones reuse the static references; OnDestroy on
    /// any instance clears it.
    /// </summary>
    static bool alreadySetup = false;
    [HideInInspector]
    static Transform activeTooltip;
    static RectTransform rectTransform;
    int timeoutID;

    public string TooltipLookup = "";
    string gotText = "";
    string gotTitle = "";

    void Awake()
    {
        // Scheduled before the setup check, so every instance loads its own text a frame later.
        Timeout.NextFrame(forceSetup);
        if (alreadySetup)
        {
            return;
        }
        labelMouseOver = GOCache.Find("/CANVAS/tooltip").transform;
        
        labelText = labelMouseOver.Find("Text").GetComponent<TextMeshProUGUI>();
        labelTitle = labelMouseOver.Find("Title").GetComponent<TextMeshProUGUI>();
        alreadySetup = true;
        rectTransform = labelMouseOver.GetComponent<RectTransform>();

    }
    public void forceSetup()
    {
        if (TooltipLookup == "") TooltipLookup = gameObject.name;
        // Text is loaded only when a body or title translation exists; otherwise both stay empty.
        if (Texts.HasTranslation("interface_hints.tooltips." + TooltipLookup) || Texts.HasTranslation("interface_hints.tooltips." + TooltipLookup + "_title"))
        {
            gotText = Texts.Get("interface_hints.tooltips." + TooltipLookup);
            var lookupTitle = Texts.Get("interface_hints.tooltips." + TooltipLookup + "_title");
            // A missing title becomes empty so that SetText hides the title row.
            gotTitle = string.IsNullOrEmpty(lookupTitle) || lookupTitle == "Missing Translation" ? "" : lookupTitle;
        }
    }
    public static void Show(string content, string header = "")
    {
        SetText(content, header);
        labelMouseOver.gameObject.SetActive(true);
    }
    public static void Hide()
    {
        if (labelMouseOver != null)
            labelMouseOver.gameObject.SetActive(false);
    }
    public static void SetText(string content, string header = "")
    {
        if (string.IsNullOrEmpty(header))
        {
            labelTitle.gameObject.SetActive(false);
        }
        else
        {
            labelTitle.gameObject.SetActive(true);
            labelTitle.text = header;
        }
        labelText.text = content;
    }
    void Update()
    {
        if (activeTooltip != transform) return;
        var position = Mouse.current.position.ReadValue();

        // The pivot is the mouse's screen fraction: at (1800, 200) on 1920×1080 it is about (0.94,
        // 0.19), so the label extends left and up from the cursor.
        float PivotX = position.x / Screen.width;
        float PivotY = position.y / Screen.height;

        rectTransform.pivot = new Vector2(PivotX, PivotY);
        float labelOffset = 0f;
        // Below mid-screen the label shifts 20 up; above it, 20 down.
        if (position.y < (Screen.height / 2))
        {
            labelOffset = 20f;
        }
        else
        {
            labelOffset = -20f;
        }
        labelMouseOver.position = position + new Vector2(0f, labelOffset);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        enterCall();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        exitCall();
    }


    /// <summary>
    /// Disabling hides its tooltip and cancels its pending show.
    /// </summary>
    public void OnDisable()
    {
        exitCall();
    }
    public void OnMouseEnter()
    {
        enterCall();
    }

    public void OnMouseExit()
    {
        exitCall();
    }

    void enterCall()
    {
        // After 0.7 seconds of hover, this instance becomes the owner and shows its text.
        timeoutID = Timeout.SetTimeout(0.7f, () => { activeTooltip = transform; Show(gotText, gotTitle); });
    }
    void exitCall()
    {
        // Only the instance showing the label hides it; each cancels only its own pending show.
        if (activeTooltip == transform)
        {
            Hide();
            activeTooltip = null;
        }
        Timeout.CancelTimeout(timeoutID);
    }
    void OnDestroy() { 
        alreadySetup = false;
    }


} 
