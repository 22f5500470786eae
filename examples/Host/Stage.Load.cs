/*
 * Builds the load screen from paths: one Image and two TextMeshProUGUI objects under
 * /CANVAS_load_screen, each with a RectTransform, then /LOAD_SCREEN carrying LoadScene.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GameHost
{
    public static partial class Stage
    {
        static void Load()
        {
            Build.Make("/CANVAS_load_screen/load_line/load_line_line", typeof(RectTransform), typeof(Image));
            Build.Make("/CANVAS_load_screen/loading_texts/load_text_0", typeof(RectTransform), typeof(TextMeshProUGUI));
            Build.Make("/CANVAS_load_screen/press_any_key", typeof(RectTransform), typeof(TextMeshProUGUI));
            Build.Make("/LOAD_SCREEN", typeof(LoadScene));
        }
    }
}
