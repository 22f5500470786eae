/*
 * Sets the screen-space ambient occlusion intensity and thickness on the global post-processing
 * volume from the screen height, and lowers that intensity when an object comes very close.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public static class SSAOManager
{
    private static float defaultIntensity;

    public static void SetFromResolution()
    {
        // At 1080 the values stay 1.2 and 1.0. Below that, intensity is 0.7 + (h-720)/720, so 900
        // gives 0.95. Above it, 1440 gives about 0.97 intensity and thickness 2.
        defaultIntensity = 1.2f;
        float thicknessModifier = 1.0f;
        if (Screen.height < 1080)
        {
            defaultIntensity = 0.7f + (Screen.height - 720) / 720.0f;
        }
        else if (Screen.height > 1080)
        {
            defaultIntensity = 1.2f - (Screen.height - 1080) / 1542.0f;
            thicknessModifier = 1.0f + (Screen.height - 1080) / 360.0f;
        }
        setIntensity(defaultIntensity);
        setThickness(thicknessModifier);
    }

    public static void CheckTooCloseObject(float distance)
    {
        // Starts from the resolution-based value, which is 0 until SetFromResolution has run.
        // Distances above 0.05 keep it unchanged, and 0.022 gives a quarter of it.
        float value = defaultIntensity;
        if(distance <= 0.015f)
        {
            value = 0.0f;
        }
        else if (distance <= 0.02f)
        {
            value /= 8;
        }
        else if (distance <= 0.025f)
        {
            value /= 4;
        }
        else if (distance <= 0.03f)
        {
            value /= 3;
        }
        else if (distance <= 0.04f)
        {
            value /= 2;
        }
        else if (distance <= 0.05f)
        {
            value /= 1.5f;
        }
        setIntensity(value);
    }

    private static void setIntensity(float value)
    {
        GOCache.Find("/POST_PROCESSING_VOLUMES/forest_day_post_processing_layer_volume_GLOBAL").GetComponent<PostProcessVolume>().profile.GetSetting<AmbientOcclusion>().intensity.value = value;
    }

    private static void setThickness(float value)
    {
        GOCache.Find("/POST_PROCESSING_VOLUMES/forest_day_post_processing_layer_volume_GLOBAL").GetComponent<PostProcessVolume>().profile.GetSetting<AmbientOcclusion>().thicknessModifier.value = value;
    }
}
