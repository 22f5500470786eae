/*
 * Applies individual graphics options at runtime: ocean variant, Unity quality level, SMAA on the
 * main camera, terrain foliage distances and FPS meter visibility. Initialize must run first. It
 * caches the FPS meter and, in the main scene only, the three ocean objects keyed by quality.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public static class SpecialOptions
{
    private static Dictionary<Quality, GameObject> waters;
    private static GameObject fpsMeter;

    public static void Initialize()
    {
        fpsMeter = GOCache.Find("/CANVAS/fps_meter");
        if (QHelpers.MainScene)
        {
            waters = new Dictionary<Quality, GameObject>()
            {
                {Quality.Low, GOCache.Find("/WORLD_CORE/OCEAN_low") },
                {Quality.Medium, GOCache.Find("/WORLD_CORE/OCEAN_med") },
                {Quality.High, GOCache.Find("/WORLD_CORE/OCEAN_high") }
            };
        }
    }

    public static void SetWaterQuality(Quality value)
    {
        // The ocean objects are only cached in the main scene, so elsewhere there is nothing to
        // switch.
        if (!QHelpers.MainScene)
        {
            return;
        }
        // Exactly one ocean object is active for Low, Medium or High. Any other value, Off
        // included, deactivates all three.
        waters[Quality.Low].SetActive(value == Quality.Low);
        waters[Quality.Medium].SetActive(value == Quality.Medium);
        waters[Quality.High].SetActive(value == Quality.High);
    }

    public static void UpdateShadowQuality(Quality value)
    {
        float lastShadowDistance = QualitySettings.shadowDistance;
        // The enum's numeric value is used directly as the Unity quality level index.
        QualitySettings.SetQualityLevel((int)value);
        QualitySettings.shadowDistance = lastShadowDistance;  // changing settings to high reset custom display settings
    }

    /// <summary>
    /// Off turns SMAA off entirely. Its quality is still written, and any value outside Low, Medium
    /// and High maps to High.
    /// </summary>
    public static void AntiAliasing(Quality value)
    {
        QHelpers.MainCamera.GetComponent<PostProcessLayer>().antialiasingMode =
            value == Quality.Off ? PostProcessLayer.Antialiasing.None : PostProcessLayer.Antialiasing.SubpixelMorphologicalAntialiasing;
        QHelpers.MainCamera.GetComponent<PostProcessLayer>().subpixelMorphologicalAntialiasing.quality =
            value switch { Quality.Low => SubpixelMorphologicalAntialiasing.Quality.Low, Quality.Medium => SubpixelMorphologicalAntialiasing.Quality.Medium, Quality.High => SubpixelMorphologicalAntialiasing.Quality.High, _ => SubpixelMorphologicalAntialiasing.Quality.High };
    }

    public static void FoliageDistance(Quality value)
    {
        // Any value other than Low, Medium or High, Off included, takes the default arm. That arm
        // gives the farthest distances and densest detail: 230, 100, 0.75 and 70.
        Terrain terrain = GOCache.Find("/WorldTerrain").GetComponent<Terrain>();
        terrain.treeDistance = value switch { Quality.Low => 100f, Quality.Medium => 170f, Quality.High => 200f, _ => 230f };
        terrain.detailObjectDistance = value switch { Quality.Low => 30, Quality.Medium => 60, Quality.High => 80, _ => 100 };
        terrain.detailObjectDensity = value switch { Quality.Low => 0.3f, Quality.Medium => 0.4f, Quality.High => 0.5f, _ => 0.75f };
        terrain.treeBillboardDistance = value switch { Quality.Low => 30, Quality.Medium => 43, Quality.High => 55, _ => 70 };
    }

    public static void SetFpsMeter(bool value)
    {
        // Relies on Initialize having cached the meter object.
        fpsMeter.SetActive(value);
    }
}
