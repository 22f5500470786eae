using UnityEngine;

/// <summary>
/// Shared easing curves over 0..1. Past the ends they hold the end value.
/// </summary>
public class VisualConfig
{
    public static readonly VisualConfig X = new VisualConfig();

    /// <summary>
    /// Eases in and out.
    /// </summary>
    public AnimationCurve NiceCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 0f), new Keyframe(1f, 1f, 0f, 0f));

    /// <summary>
    /// Starts slow and speeds up (t squared).
    /// </summary>
    public AnimationCurve ExponentialCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 0f), new Keyframe(1f, 1f, 2f, 2f));

    /// <summary>
    /// Starts fast and slows down, the mirror of ExponentialCurve.
    /// </summary>
    public AnimationCurve ReverseExponentialCurve = new AnimationCurve(new Keyframe(0f, 0f, 2f, 2f), new Keyframe(1f, 1f, 0f, 0f));
}
