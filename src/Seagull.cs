/*
 * Moves a perched gull through a cycle of states. When the player comes within ScareDistance of
 * the perch, it turns and accelerates along the take-off spline, then loops a closed cruise spline
 * built from the take-off and landing spline ends. When the loop reaches the landing start with
 * the player far enough away, it follows the landing spline, slows down and turns back to its rest
 * rotation. Update checks each transition once per frame from clip and spline progress.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Splines;

public class Seagull : MonoBehaviour
{
    public float ScareDistance = 4f;
    public float MaxSpeed = 3f;

    [Pixeye.Unity.Foldout("Timings", false)]
    public float TAKEOFF_CROSSFADE = 0.1f;
    [Pixeye.Unity.Foldout("Timings", false)]
    public float TAKEOFF_ROTA = 0.5f;
    [Pixeye.Unity.Foldout("Timings", false)]
    public float TAKEOFF_SPLINE_DELAY = 0.5f;
    [Pixeye.Unity.Foldout("Timings", false)]
    public float TAKEOFF_SPLINE_SPEEDUP = 2f;
    [Pixeye.Unity.Foldout("Timings", false)]
    public float TAKEOFF_FLY_ANIM_DELAY = 0.9f;
    [Pixeye.Unity.Foldout("Timings", false)]
    public float TAKEOFF_FLY_ANIM_CROSSFADE = 0.2f;
    [Pixeye.Unity.Foldout("Timings", false)]
    public float LAND_ANIM_DELAY = 1f;
    [Pixeye.Unity.Foldout("Timings", false)]
    public float LAND_SLOW_DOWN = 0.5f;
    [Pixeye.Unity.Foldout("Timings", false)]
    public float LAND_ANIM_CROSSFADE = 0.3f;
    [Pixeye.Unity.Foldout("Timings", false)]
    public float LAND_ROTA = 0.5f;

    private enum Status
    {
        Idle,
        Cruising,
        TakeOff,
        Final,
        Landing,
    }


    private Status status;
    private SplineContainer CruiseSpline;
    [Header("TakeOff and Land splines should have the same transform")]
    public SplineContainer TakeOffSpline;
    public SplineContainer LandSpline;
    private Animation anim;
    private NemBugosSplineAnimate splineAnimate;
    /// <summary>
    /// Distance is measured from the perch, not from the gull, so flying away does not end the
    /// scare.
    /// </summary>
    private Vector3 perchPosition;
    private Quaternion defaultRotation;


    void Start()
    {
        status = Status.Idle;
        anim = GetComponent<Animation>();
        splineAnimate = GetComponent<NemBugosSplineAnimate>();
        perchPosition = transform.position;
        defaultRotation = transform.localRotation;
        generateCruiseSpline();
    }

    void Update()
    {
        if (status == Status.Idle && distanceToPlayer < ScareDistance) { 
            status = Status.TakeOff;
            anim.CrossFade("seagull_takeoff_1", TAKEOFF_CROSSFADE);

            var startRota = transform.rotation;
            var targetRota = TakeOffSpline.transform.rotation * (Quaternion)(TakeOffSpline.Spline.Knots.First()).Rotation;
            AnimController.Animation(TAKEOFF_ROTA, (value) =>
            {
                transform.rotation = Quaternion.Lerp(startRota, targetRota, value);
            }
            );

            // The spline starts paused at speed 0, so the gull holds still until the delayed ramp
            // raises MaxSpeed from 0 over TAKEOFF_SPLINE_SPEEDUP seconds.
            splineAnimate.Container = TakeOffSpline;
            splineAnimate.ElapsedTime = 0;
            splineAnimate.NormalizedTime = 0;
            splineAnimate.MaxSpeed = 0;
            splineAnimate.Pause();

            Timeout.SetTimeout(TAKEOFF_SPLINE_DELAY, () =>
            {
                AnimController.Animation(TAKEOFF_SPLINE_SPEEDUP, 0f, MaxSpeed, setSpeedKeepTime);
                splineAnimate.Play();
            });

            Timeout.SetTimeout(TAKEOFF_FLY_ANIM_DELAY, () =>
            {
                anim.CrossFade("seagull_flying_idle_2", TAKEOFF_FLY_ANIM_CROSSFADE);
            });

        } else if (status == Status.TakeOff
                    && !anim.IsPlaying("seagull_takeoff_1")
                    && splineAnimate.NormalizedTime > usefulSplineRatio(TakeOffSpline)) {
            // The cruise loop's first knot is the take-off spline's second-to-last knot. Switching
            // once the gull passes the start of the last take-off curve and restarting at elapsed
            // time 0 keeps its position.
            status = Status.Cruising;
            splineAnimate.Container = CruiseSpline;
            splineAnimate.Loop = NemBugosSplineAnimate.LoopMode.Loop;
            splineAnimate.ElapsedTime = 0;

        } else if (status == Status.Cruising
                    && splineAnimate.NormalizedTime > usefulClosedSplineRatio(CruiseSpline)
                    && splineAnimate.NormalizedTime < usefulClosedSplineRatio(CruiseSpline) + 0.05f
                    && distanceToPlayer > ScareDistance) {
            // The cruise loop's fourth knot is the landing spline's first knot, reached at
            // usefulClosedSplineRatio. Switching within 0.05 after it starts the landing where the
            // gull is; otherwise another lap is flown.
            status = Status.Final;
            splineAnimate.Container = LandSpline;
            splineAnimate.Loop = NemBugosSplineAnimate.LoopMode.Once;
            splineAnimate.ElapsedTime = 0;

        } else if (status == Status.Final
                    && splineAnimate.NormalizedTime > 0.9f
                    && !anim.IsPlaying("seagull_land_1")) {
            // The land clip starts after LAND_ANIM_DELAY, while speed ramps from MaxSpeed down to
            // 1 over LAND_SLOW_DOWN.
            status = Status.Landing;
            Timeout.SetTimeout(LAND_ANIM_DELAY, () =>
            {
                anim.CrossFade("seagull_land_1", 0.1f);
            });
            AnimController.Animation(LAND_SLOW_DOWN, MaxSpeed, 1f, setSpeedKeepTime);
        } else if (status == Status.Landing && splineAnimate.NormalizedTime == 1f)
        {
            // Idle resumes once the single-pass landing spline reaches normalized time 1. The gull
            // then eases back to its starting local rotation.
            status = Status.Idle;
            anim.CrossFade("seagull_test_idle", LAND_ANIM_CROSSFADE);
            var startRota = transform.localRotation;
            AnimController.Animation(LAND_ROTA, (value) =>
            {
                transform.localRotation = Quaternion.Lerp(startRota, defaultRotation, value);
            }
            );
        }
    }

    /// <summary>
    /// Keeps the gull's spline position across a speed change by writing back the normalized time
    /// read before it. A saved time of 0 is not written back.
    /// </summary>
    void setSpeedKeepTime(float speed)
    {
        var lastTime = splineAnimate.NormalizedTime;
        splineAnimate.MaxSpeed = speed;
        if (lastTime != 0) splineAnimate.NormalizedTime = lastTime;
    }

    float distanceToPlayer => Vector3.Distance(perchPosition, QHelpers.Player.transform.position);

    /// <summary>
    /// Clones the take-off spline object, so the cruise path shares its parent and transform. The
    /// closed loop runs take-off's last two knots, an auto-smoothed middle knot, then landing's
    /// first two knots.
    /// </summary>
    void generateCruiseSpline()
    {
        var obj = Instantiate(TakeOffSpline.gameObject, TakeOffSpline.transform.parent);
        CruiseSpline = obj.GetComponent<SplineContainer>();

        var spline = new Spline
        {
            TakeOffSpline.Spline.Knots.Reverse().Skip(1).First(),
            TakeOffSpline.Spline.Knots.Reverse().First(),
            smoothKnot(TakeOffSpline.Spline.Knots.Reverse().First(), LandSpline.Spline.Knots.First()),
            LandSpline.Spline.Knots.First(),
            LandSpline.Spline.Knots.Skip(1).First(),
        };
        spline.SetTangentMode(2, TangentMode.AutoSmooth);
        spline.Closed = true;

        CruiseSpline.Spline = spline;
    }

    /// <summary>
    /// Takes the midpoint of the two knots pushed by 5× the first knot's in-tangent; tangents and
    /// rotation stay default. Positions (0,0,0) and (10,0,0) with TangentIn (0,1,0) give (5,5,0).
    /// </summary>
    BezierKnot smoothKnot(BezierKnot before, BezierKnot after)
    {
        var smoothKnot = new BezierKnot();
        smoothKnot.Position = (before.Position + after.Position) / 2;
        smoothKnot.Position += before.TangentIn * 5;
        return smoothKnot;
    }

    /// <summary>
    /// Gives the fraction of an open spline's length before its last curve. Three curves of 10 give
    /// (30−10)/30 ≈ 0.67.
    /// </summary>
    float usefulSplineRatio(SplineContainer spline)
    {
        return (spline.Spline.GetLength()
                - spline.Spline.GetCurveLength(spline.Spline.Knots.Count() - 2))
                / spline.Spline.GetLength();
    }

    /// <summary>
    /// For a closed spline, gives the fraction before its last two curves, including the closing
    /// curve.
    /// </summary>
    float usefulClosedSplineRatio(SplineContainer spline)
    {
        return (spline.Spline.GetLength()
                - spline.Spline.GetCurveLength(spline.Spline.Knots.Count() - 2)
                - spline.Spline.GetCurveLength(spline.Spline.Knots.Count() - 1))
                / spline.Spline.GetLength();
    }

}
