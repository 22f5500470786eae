/// <summary>
/// Runs a fishing minigame through an Animator state machine. Entering the close-up camera starts
/// it, and interact presses advance it according to the current state name: cast, early fail, reel
/// or restart. Update handles look rotation, the reel timing window and the bobber. A cast launches
/// the bobber as a physics body after 0.6 s and schedules a bite 10–25 s later. Once the bobber
/// drops below -1.3, it turns kinematic and rides the wave displacement. setSpringBobber moves the
/// line's end point between the rod spring and the bobber.
/// </summary>
public class FishingPuzzle : Puzzle
{
    public FishingPuzzle()
    {
        anim = GoFind("fishing_spot_1_CINECAM/pole_hand_cam_container").GetComponent<UnityEngine.Animator>();
        bobberObject = GoFind("fishing_float_container");
        GoFind("fishing_spot_1_CINECAM/fishing_spot_1_zoom_slot").GetComponent<CineCamera>().Entered += enteredCinecam;
        GoFind("fishing_spot_1_CINECAM/fishing_spot_1_zoom_slot").GetComponent<CineCamera>().Exited += exitedCinecam;
        InputManager.SubscribeInteractPress(interactPress);
    }

    public override void Update()
    {
        // Horizontal look spins the whole spot about world Z, and vertical look tilts the camera
        // parent about world X, each scaled by 0.05.
        if (inCinecam)
        {
            var vec = InputManager.LookVector;
            GoFind("fishing_spot_1_CINECAM").transform.Rotate(new UnityEngine.Vector3(0f, 0f, -vec.x) * 0.05f, UnityEngine.Space.World);
            GoFind("fishing_spot_1_CINECAM/pole_hand_cam_container/fishing_spot_1_vcamera_parent").transform.Rotate(new UnityEngine.Vector3(vec.y, 0, 0) * 0.05f, UnityEngine.Space.World);
        }

        if (isState("P3 Reeling Mid"))
        {
            // Reeling only counts during the first 76% of the reel state's normalized time.
            if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.76f)
            {
                if (InputManager.IsKeyPress("interact"))
                    Helpers.HasHappenedNow(ref lastReelClick);

                // With no press for 0.3 s the reel animation freezes, and a new press resumes it.
                if (Helpers.SecondsPassedSince(0.3f, lastReelClick))
                    anim.speed = 0;
                else
                    anim.speed = 1;

                // After 0.7 s without a press the fish is lost. Clearing bobberKurwa stops Update
                // from moving the bobber.
                if (Helpers.SecondsPassedSince(0.7f, lastReelClick))
                {
                    // The rod was frozen 0.3 s after the last press; the fail plays at full speed.
                    anim.speed = 1;
                    setTrigger("FAIL");
                    bobberObject.GetComponent<UnityEngine.Animation>().Play("fishing_float_reeling_fail");
                    setSpringBobber(true);
                    bobberKurwa = false;
                }

                // Pulls the bobber from its landing point toward the spot under the camera at
                // landing height, in step with reel progress. A normalizedTime of 0.38 gives
                // 0.38/0.76 = 0.5 of the way, and the factor is capped at 0.9.
                thrownInBobberPosition = UnityEngine.Vector3.Lerp(firstBobberPosition, Helpers.ReplaceY(QHelpers.MainCamera.transform.position, firstBobberPosition.y), UnityEngine.Mathf.Clamp(anim.GetCurrentAnimatorStateInfo(0).normalizedTime / 0.76f, 0.0f, 0.9f));
            }
        }

        if (bobberKurwa)
        {
            if (!bobberObject.GetComponent<UnityEngine.Rigidbody>().isKinematic)
            {
                // Below -1.3 the bobber counts as landed. Physics stop, the drop-in clip plays,
                // and the landing point becomes both the rest position and the start of the reel.
                if (bobberObject.transform.position.y < -1.3f)
                {
                    bobberObject.GetComponent<UnityEngine.Rigidbody>().isKinematic = true;
                    bobberObject.GetComponent<UnityEngine.Animation>().Play("fishing_float_drop_in");
                    thrownInBobberPosition = bobberObject.transform.position;
                    firstBobberPosition = thrownInBobberPosition;
                    Helpers.HasHappenedNow(ref bobberLanded);
                }
            }
            else
            {
                // While kinematic, the bobber is placed each frame from thrownInBobberPosition
                // plus the wave offset. The offset fades in over 0.5 s after landing, since (now −
                // bobberLanded) × 2 reaches 1 then and Lerp clamps it.
                var normalDisplacement = LuxWaterUtils.GetGestnerDisplacement(bobberObject.transform.position, GOCache.Find("/sea_bouy_1").GetComponent<LuxWater_SetToGeristnerHeight>().Description, 0f);
                var targetPosition = thrownInBobberPosition + UnityEngine.Vector3.Lerp(UnityEngine.Vector3.zero, normalDisplacement, (UnityEngine.Time.time - bobberLanded) * 2);
                bobberObject.transform.position = targetPosition;
            }
        }
    }

    private void interactPress()
    {
        if (!inCinecam)
            return;

        // Each branch keys off the Animator's current state name on layer 0, so a press during a
        // transition acts on the state being left.
        if (isState("P1 Loop"))
        {
            setTrigger("THROW");
            // The bite is scheduled at a random 10–25 s. Its id is kept so an early press or
            // leaving the camera can cancel it.
            Timeout.SetTimeout(0.6f, throwIn);
            biteTimeout = Timeout.SetTimeout(UnityEngine.Random.Range(10f, 25f), bite);
        }
        else if (isState("P2 Loop"))
        {
            // Pressing before the bite fails the cast, and its fish no longer bites.
            setTrigger("FAIL");
            Timeout.CancelTimeout(biteTimeout);
        }
        else if (isState("P2 Start Catch Indication"))
        {
            // Starting the reel stamps lastReelClick, so Update's 0.3 s and 0.7 s windows count
            // from here.
            setTrigger("REEL");
            Helpers.HasHappenedNow(ref lastReelClick);
            bobberObject.GetComponent<UnityEngine.Animation>().Play("fishing_float_reeling");
        }
        else if (isState("P3 Have a Fish loop"))
        {
            enteredCinecam();
        }
    }

    /// <summary>
    /// Clears every other trigger so one left set from an earlier session cannot fire. The line is
    /// then handed back to the rod spring.
    /// </summary>
    private void enteredCinecam()
    {
        setTrigger("START");
        inCinecam = true;
        anim.ResetTrigger("EXIT");
        anim.ResetTrigger("CATCH");
        anim.ResetTrigger("FAIL");
        anim.ResetTrigger("THROW");
        anim.ResetTrigger("REEL");
        setSpringBobber(true);
    }

    private void exitedCinecam()
    {
        setTrigger("EXIT");
        inCinecam = false;
        Timeout.CancelTimeout(biteTimeout);
    }

    /// <summary>
    /// Starts the bobber at the rod's line end point and throws it along the camera's forward with
    /// a spin, then re-anchors the line to the bobber.
    /// </summary>
    private void throwIn()
    {
        bobberObject.transform.position = GoFind("fishing_spot_1_CINECAM/pole_hand_cam_container/line_renderer_point_end").transform.position;
        var rigidbody = bobberObject.GetComponent<UnityEngine.Rigidbody>();
        rigidbody.isKinematic = false;
        rigidbody.AddForce(QHelpers.MainCamera.transform.forward * 2000 + QHelpers.MainCamera.transform.up * 0);
        rigidbody.AddTorque(new UnityEngine.Vector3(-150f, 0f, 0f));
        setSpringBobber(false);
        bobberKurwa = true;
    }

    private void bite()
    {
        setTrigger("CATCH");
        bobberObject.GetComponent<UnityEngine.Animation>().Play("fishing_float_catch");
    }


    /// <summary>
    /// Point 9 of the line is set to the spring's bait point when true and to the bobber's when
    /// false, so the line's end follows whichever holds it.
    /// </summary>
    private void setSpringBobber(bool value)
    {
        var spring = GoFind("fishing_spot_1_CINECAM/pole_hand_cam_container/fishing_pole_1/fishing_pole_telescope_0/fishing_pole_telescope_1/fishing_pole_telescope_2/fishing_pole_telescope_3/fishing_pole_telescope_4/fishing_pole_telescope_5/fishing_pole_telescope_6/rod_spring_system");
        spring.SetActive(value);
        var lr = GoFind("fishing_spot_1_CINECAM/pole_hand_cam_container/fishing_pole_1/mechanism/fising_pole_line_renderer").GetComponent<TransformLineRenderer>();
        if (value)
        {
            lr.Points[9] = spring.transform.Find("fishing_pole_end_spring/line_renderer_bait_point");
        }
        else
        {
            lr.Points[9] = bobberObject.transform.Find("fishing_float/line_renderer_bait_point");
        }
    }

    private void customSplineLine()
    {
        var lineRenderer = GoFind("fishing_spot_1_CINECAM/pole_hand_cam_container/fishing_pole_1/mechanism/fising_pole_line_renderer").GetComponent<TransformLineRenderer>();
    }


    /// <summary>
    /// Resetting first re-arms a trigger that may still be pending from an earlier call.
    /// </summary>
    private void setTrigger(string trigger)
    {
        anim.ResetTrigger(trigger);
        anim.SetTrigger(trigger);
    }

    private bool isState(string state)
    {
        return anim.GetCurrentAnimatorStateInfo(0).IsName(state);
    }


    private enum States
    {
        NotFishing,
        WindingUp,
        Aiming,
        Throwing,
        Waiting,
        Reeling,
        Inspecting,
        Failed,
    }

    private UnityEngine.GameObject GoFind(string path)
        => GOCache.Find("/PUZZLES/LANDING_BAY/FISHING/" + path);

    private UnityEngine.Animator anim;
    private States currentState = States.NotFishing;
    private float lastReelClick;
    private int biteTimeout;
    private float bobberLanded;
    private bool inCinecam;
    private UnityEngine.GameObject bobberObject;
    private UnityEngine.Vector3 thrownInBobberPosition;
    private UnityEngine.Vector3 firstBobberPosition;
    private bool bobberKurwa;
}
