using UnityEngine;
using UnityEngine.Splines;

// Moves this transform along Container's spline at MaxSpeed (world units per second), facing along
// it. It starts paused; Play and Pause start and stop it. ElapsedTime is in seconds and
// NormalizedTime is the share of the spline covered: with Loop it wraps to 0 at the end, with Once
// it stops at exactly 1 and the transform is left alone from then on. A MaxSpeed of 0 holds it in
// place. As a SplineAnimate, it is the one that DisableSplineAnimateIfNotVisible switches.
public class NemBugosSplineAnimate : SplineAnimate
{
    public enum LoopMode
    {
        Once,
        Loop
    }

    public SplineContainer Container;
    public float MaxSpeed = 10f;
    public LoopMode Loop = LoopMode.Loop;
    public float ElapsedTime;
    private bool playing;

    // Seconds for one pass; infinite at speed 0.
    private float duration => MaxSpeed > 0 ? Container.CalculateLength() / MaxSpeed : float.PositiveInfinity;

    public float NormalizedTime
    {
        get
        {
            float t = ElapsedTime / duration;
            return Loop == LoopMode.Loop ? t - Mathf.Floor(t) : Mathf.Min(t, 1f);
        }
        // Keeps the place on the spline when the speed has changed (Seagull.setSpeedKeepTime).
        set { ElapsedTime = MaxSpeed > 0 ? value * duration : 0; }
    }

    public void Play()
    {
        playing = true;
    }

    public void Pause()
    {
        playing = false;
    }

    void Update()
    {
        if (!playing || Loop == LoopMode.Once && ElapsedTime >= duration)
        {
            return;
        }

        ElapsedTime += Time.deltaTime;
        if (Loop == LoopMode.Once && ElapsedTime > duration)
        {
            ElapsedTime = duration;
        }

        float t = NormalizedTime;
        transform.position = Container.EvaluatePosition(t);
        Vector3 tangent = Container.EvaluateTangent(t);
        if (tangent != Vector3.zero)
        {
            transform.rotation = Quaternion.LookRotation(tangent);
        }
    }
}
