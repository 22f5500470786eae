using TMPro;
using UnityEngine;

/// <summary>
/// Sits on /CANVAS/fps_meter, which the fps_meter setting shows and hides, and writes the frame
/// rate into its text.
/// </summary>
public class FPSMeter : MonoBehaviour
{
    /// <summary>
    /// Toggled by the console ("dfi"): adds the frame time in milliseconds.
    /// </summary>
    public static bool DisplayFrameInformation;

    void Update()
    {
        float frameTime = Time.unscaledDeltaTime;
        string text = Mathf.RoundToInt(1f / frameTime) + " FPS";
        if (DisplayFrameInformation) text += $" ({frameTime * 1000f:0.0} ms)";
        GetComponent<TMP_Text>().text = text;
    }
}
