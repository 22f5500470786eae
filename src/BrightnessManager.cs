/*
 * Sets brightness as the post-exposure of one global post-processing volume, and fades it to and
 * from a dark level.
 */
using UnityEngine.Rendering.PostProcessing;

public static class BrightnessManager
{
	private static float userBrightness;

	public static void SetBrightness(int value)
	{
		// For example, a slider value of 2 gives DefaultBrightness plus twice
		// BrightnessSliderStrength. The result is kept as the level that fades start from or
		// return to.
		userBrightness = Config.Constants.DefaultBrightness + value * Config.Constants.BrightnessSliderStrength;
		apply(userBrightness);
	}

	public static void FadeToBlack(float time)
	{
		AnimController.Animation(time, userBrightness, -7f, apply);
	}

	public static void FadeFromBlack(float time)
	{
		apply(-100f);
		AnimController.Animation(time, -7f, userBrightness, apply);
	}

	private static void apply(float value)
	{
		GOCache.Find("/POST_PROCESSING_VOLUMES/forest_day_post_processing_layer_volume_GLOBAL").GetComponent<PostProcessVolume>().profile.GetSetting<ColorGrading>().postExposure.value = value;
	}
}
