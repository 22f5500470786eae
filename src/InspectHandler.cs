/*
 * Lets the player pick up an object and hold it in front of the camera to look at it. A click from
 * InteractionManager, or Clicked from another script, records where the object sits; Update then
 * runs a timed fade that moves it to a point ZDistance ahead of the camera, swaps its _static and
 * _rota children halfway, and raises the inspect virtual camera and depth of field. While it is
 * held, the previous/next keys zoom it along the view axis, drags rotate it with inertia or move
 * it across the screen, and a double click eases it back to its held pose. FadeBack or ForceStop
 * return it home. The static activeFadeGO, camera and focus-target references are shared by every
 * handler, so only one object is inspected at a time. StoredTransform keeps local poses,
 * TransformExtensions blends between them, and InspectHandlerParameters turns Weight and Size into
 * durations, speeds and distances.
 */
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.EventSystems;


public class InspectHandler : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler
{
    public string AudioName = "default";
    public GameObject InteractIndicatorPosition;
    /// <summary>
    /// The handler whose object is currently being inspected, shared by all handlers. Each active
    /// handler compares it with its own gameObject every frame and fades back once it no longer
    /// matches. It is cleared by zooming out, free_mouse, ForceStop and the screen manager going
    /// inactive.
    /// </summary>
    public static GameObject activeFadeGO;
    public Size size = Size.Medium;
    public Weight weight = Weight.Medium;
    public float CustomSizeMultiplier = 1f;
    
    /// <summary>
    /// False while another script drives the inspection through Clicked(false). In that case the
    /// range check in StartFade is skipped, no foreground is requested, and the inspect camera
    /// copies the active virtual camera. FadeBack and ForceStop set it back to true.
    /// </summary>
    private bool iAmMaster = true;
    /// <summary>
    /// True while the object rests at its original pose. It makes the pick-up sound play only once
    /// per pickup and the put-down sound only once per return.
    /// </summary>
    private bool inPlace = true;

    private float currentDragDistance;
    /// <summary>
    /// Net count of zoom moves actually applied: zoomIn adds one and zoomOut subtracts one. After
    /// four more zoom-outs than zoom-ins it drops below -3 and the object is put back. Resets and
    /// fades set it to 0.
    /// </summary>
    private float zoomStep;
    private float elapsedTime;
    private float lastClickTime;
    private float inertiaTimer;
    /// <summary>
    /// Diagonal length of the combined MeshRenderer bounds of this object and its children, taken
    /// once in Start. Zoom step, zoom limit and hold distance all scale with it.
    /// </summary>
    private float calculatedSize;
    /// <summary>
    /// Home pose to return to when fading back, taken from the transform on each new pickup.
    /// </summary>
    private StoredTransform originalTransform;
    /// <summary>
    /// Pose in front of the camera, in parent-local space. It is the target of the fade-in and of
    /// resets, and drags during a fade rotate it.
    /// </summary>
    private StoredTransform endTransform;
    /// <summary>
    /// Pose at the moment the current fade or reset began; every lerp starts from here.
    /// </summary>
    private StoredTransform fadeStartTransform;
    [HideInInspector]
    public bool isFading;
    [HideInInspector]
    public bool isActive;
    private bool isReseting;
    private bool isInertia;
    private CinemachineVirtualCamera inspectCamera;
    private static Transform mainCameraTransform;
    private static Transform focusTarget;
    private Vector3 inertiaVelocity;
    private Vector3 initialClickPosition;
    private Vector3 dragOffset;
    private GameObject staticObject;
    private GameObject rotaObject;
    [TooltipAttribute("Target rotation")]
    public Vector3 endRotation = Vector3.zero;
    [HideInInspector]
    public Vector3 TargetScale;
    /// <summary>
    /// Handle of the pending hint-display timeout, cancelled before a new one is scheduled so stale
    /// hints never appear.
    /// </summary>
    private int zoomTimeout;
    /// <summary>
    /// Handle of the pending depth-of-field switch-off, cancelled when the camera priority is
    /// updated again.
    /// </summary>
    private int dofTimeout;
    /// <summary>
    /// When true, dragging with interact moves the object in the screen plane instead of rotating
    /// it, and rotation inertia is off.
    /// </summary>
    public bool ClickDragable;
    private Animation anim;
    public Animation CustomAnim;
    public List<GameObject> ToggleObjects;

    public static event ParamlessFunction GlobalExiting;
    public event ParamlessFunction Exiting;
    public event BoolFunction SwitchingObjects;

    private void Start()
    {
        // Objects under a RectTransform or carrying a ButtonEventProxy are not registered with
        // InteractionManager or the interact indicator; they can still be started through Clicked.
        if (!GetComponentInParent<RectTransform>() && !GetComponent<ButtonEventProxy>())
        {
            InteractionManager.AddSlot(gameObject, clicked);
            InteractIndicator.AddSlot(gameObject, InteractIndicatorPosition, InteractIndicator.InteractType.Inspect);
        }

        // Measured before the children are switched, so the _rota child (inactive at that point)
        // is left out if GetComponentsInChildren skips inactive objects, as it does by default.
        calculatedSize = getCalculatedSize();

        //get gameobject with "_static" in its name
        foreach (Transform child in transform)
        {
            // The _static child is shown at rest and the _rota child while held; switchObjects
            // swaps them halfway through each fade.
            if (child.gameObject.name.EndsWith("_static"))
            {
                staticObject = child.gameObject;
                staticObject.SetActive(true);
            }

            if (child.gameObject.name.EndsWith("_rota"))
            {
                rotaObject = child.gameObject;
                rotaObject.SetActive(false);
            }
        }

        inspectCamera = GOCache.Find("/PLAYER/CameraRoot/CameraControls/camera_bob_container/inspect_camera_VC")
            .GetComponent<CinemachineVirtualCamera>();
        mainCameraTransform = QHelpers.MainCamera.transform;
        focusTarget = GOCache.Find("/FOCUSTARGET").transform;
        endTransform = new StoredTransform();
        originalTransform = new StoredTransform(transform);

        // The screen consumer is registered once for all handlers, since its callback only touches
        // the shared static slot.
        if (!ScreenManager.SubscriptionExists("inspect_handler"))
        {
            ScreenManager.NewScreenConsumer("inspect_handler", screenManagerActive, false);
        }

        if (CustomAnim == null)
        {
            anim = transform.GetComponent<Animation>();
        }
        else
        {
            anim = CustomAnim;
        }
    }

    /// <summary>
    /// Merges every child renderer's world bounds and returns the length of the box diagonal. The
    /// first renderer seeds the box, because encapsulating into the zero-size box at the origin
    /// would stretch it to include the origin. Example: a single 0.3 × 0.4 × 0 bounds gives 0.5.
    /// With no renderers the result is 0.
    /// </summary>
    private float getCalculatedSize()
    {
        Bounds combinedBounds = new Bounds(Vector3.zero, Vector3.zero);
        foreach (MeshRenderer renderer in GetComponentsInChildren<MeshRenderer>())
        {
            if (combinedBounds.size == Vector3.zero)
            {
                combinedBounds = renderer.bounds;
            }
            else
            {
                combinedBounds.Encapsulate(renderer.bounds);
            }
        }

        return combinedBounds.size.magnitude;
    }


    private void Update()
    {
        if (isActive)
        {
            // Key handling is skipped while a fade runs, so zooming and double clicks only act on
            // a settled object.
            if (InputManager.IsKeyPress("previous") && !isFading)
            {
                zoomOut();
            }

            if (InputManager.IsKeyPress("next") && !isFading)
            {
                zoomIn();
            }

            if (isInertia && !ClickDragable)
            {
                applyInertia();
            }

            if (InputManager.IsKeyPress("interact") && !isFading)
            {
                checkDoubleClick();
            }

            // Another object took over, or the slot was cleared. FadeBack clears isActive, so this
            // runs once, and not after a zoom out has faded back this frame.
            if (isActive && activeFadeGO != gameObject)
            {
                FadeBack();
            }

            // Runs after the slot check, so a reset is still animated even on the frame the object
            // starts fading back.
            if (isReseting)
            {
                doReset();
            }

            // free_mouse drops the inspection; objects carrying a PhotoIdentifier also switch to
            // free-mouse mode.
            if (InputManager.IsKeyPress("free_mouse"))
            {
                PhotoInteractionCanvasHandler.ForceDrawingOff();
                activeFadeGO = null;
                FadeBack();
                if (gameObject.GetPhotoIdentifier<PhotoIdentifier>() != null)
                {
                    FreeMouse.SetFreeMouse(true);
                }
            }
        }

        // Checked outside isActive so the fade-out after FadeBack keeps running on an inactive
        // handler.
        if (isFading)
        {
            if (isActive)
            {
                doFade(true);
            }
            else
            {
                doFade(false);
            }
        }
    }


    /// <summary>
    /// Spins the object around the camera's up and right axes by the release velocity scaled by
    /// 1/500 each frame. The velocity is then pulled toward zero with a lerp factor that grows over
    /// RotationOvershootTime, so it dies out faster than linearly. Example: Medium weight has 1.5
    /// s, so after 0.75 s the factor is 0.5 each frame, and inertia ends once 1.5 s have passed.
    /// Unrotatable never reaches here, because OnEndDrag skips a zero rotation speed.
    /// </summary>
    private void applyInertia()
    {
        transform.Rotate(mainCameraTransform.up, inertiaVelocity.x / -500f, Space.World);
        transform.Rotate(mainCameraTransform.right, inertiaVelocity.y / 500f, Space.World);

        inertiaTimer += Time.deltaTime;
        float t = Mathf.Clamp01(inertiaTimer / InspectHandlerParameters.RotationOvershootTime(weight));
        inertiaVelocity = Vector3.Lerp(inertiaVelocity, Vector3.zero, t);

        if (t >= 1f)
        {
            isInertia = false;
        }
    }

    /// <summary>
    /// Pushes the object away along the camera forward by a tenth of its size; Unrotatable objects
    /// use a fixed 0.08. Example: size 0.5 moves it 0.05 per step. The move, and the step count,
    /// only happen while the new spot stays within InteractRange of the camera.
    /// </summary>
    private void zoomOut()
    {
        // Ignored while interact is held, so zooming cannot fight a drag.
        if (InputManager.IsKeyDown("interact"))
        {
            return;
        }

        isReseting = false;
        Vector3 zoomPosition = transform.position +
                               mainCameraTransform.forward *
                               InspectHandlerParameters.ZoomSensitivity(weight == Weight.Unrotatable
                                   ? 0.08f
                                   : calculatedSize);

        if (Vector3.Distance(zoomPosition, mainCameraTransform.position) < Config.Constants.InteractRange)
        {
            transform.position = zoomPosition;
            PositionFocusTarget(transform);
            zoomStep--;
        }

        // Four net steps out, leaving zoomStep at -4, counts as putting the object down, so it
        // fades back home.
        if (zoomStep < -3)
        {
            activeFadeGO = null;
            PhotoInteractionCanvasHandler.ForceDrawingOff();
            FadeBack();
        }
    }

    /// <summary>
    /// Pulls the object toward the camera along the line joining them. The move is refused if the
    /// new spot's depth along the camera forward would be at most MaxZoom. Example: size 0.5 moves
    /// it 0.05 per step and stops it at a depth of 0.1; Unrotatable uses fixed 0.07 and 0.075.
    /// </summary>
    private void zoomIn()
    {
        if (InputManager.IsKeyDown("interact"))
        {
            return;
        }

        isReseting = false;
        Vector3 towardsCam = transform.position - mainCameraTransform.position;
        towardsCam.Normalize();
        Vector3 zoomPosition = transform.position - towardsCam *
            InspectHandlerParameters.ZoomSensitivity(weight == Weight.Unrotatable ? 0.07f : calculatedSize);

        Vector3 camToZoomPositionProjection = mainCameraTransform.position +
                                              Vector3.Dot(zoomPosition - mainCameraTransform.position,
                                                  mainCameraTransform.forward) * mainCameraTransform.forward;
        if (Vector3.Distance(camToZoomPositionProjection, mainCameraTransform.position) >
            InspectHandlerParameters.MaxZoom(weight == Weight.Unrotatable ? 0.075f : calculatedSize))
        {
            transform.position = zoomPosition;
            PositionFocusTarget(transform);
            zoomStep++;
        }
    }

    /// <summary>
    /// Puts the shared focus target on the camera's forward axis at the object's depth, which is
    /// its projection onto that axis. Example: camera at the origin looking along +z and object at
    /// (1, 0, 2) gives a target at (0, 0, 2). This overload also passes the straight-line distance
    /// to SSAOManager.
    /// </summary>
    public static void PositionFocusTarget(Transform focusPos)
    {
        focusTarget.position = mainCameraTransform.position +
                               Vector3.Dot(focusPos.position - mainCameraTransform.position,
                                   mainCameraTransform.forward) * mainCameraTransform.forward;

        SSAOManager.CheckTooCloseObject(Vector3.Distance(focusPos.position, mainCameraTransform.position));
    }

    /// <summary>
    /// Same projection as the Transform overload, without the SSAOManager distance check.
    /// </summary>
    public static void PositionFocusTarget(Vector3 focusPos)
    {
        focusTarget.position = mainCameraTransform.position +
                               Vector3.Dot(focusPos - mainCameraTransform.position, mainCameraTransform.forward) *
                               mainCameraTransform.forward;
    }

    /// <summary>
    /// Two interact presses no more than DoubleClickThreshold apart start a reset, unless the photo
    /// canvas is drawing. The time is stored after the check, so a third quick press counts as
    /// another double click.
    /// </summary>
    private void checkDoubleClick()
    {
        if (Time.time - lastClickTime <= Config.Constants.DoubleClickThreshold && !PhotoInteractionCanvasHandler.IsDrawing)
        {
            rotaReset();
        }

        lastClickTime = Time.time;
    }

    /// <summary>
    /// Eases the object from where the reset began back to endTransform over ResetDurationR, shaped
    /// by NiceCurve, keeping the focus target in step. zoomStep is cleared because the zoom moves
    /// are undone.
    /// </summary>
    private void doReset()
    {
        elapsedTime += Time.deltaTime;
        if (elapsedTime >= InspectHandlerParameters.ResetDurationR(weight))
        {
            isReseting = false;
        }

        float t = VisualConfig.X.NiceCurve.Evaluate(elapsedTime / InspectHandlerParameters.ResetDurationR(weight));
        transform.LerpTowards(fadeStartTransform, endTransform, t);
        PositionFocusTarget(transform);

        zoomStep = 0f;
    }

    private void doFade(bool fadeIn)
    {
        // The object switch fires on the one frame where elapsed time crosses the midpoint.
        // Example: 0.45 s for Medium swaps at 0.225 s, while the object is still in motion.
        float fadeDuration = InspectHandlerParameters.FadeDuration(weight);
        
        if (elapsedTime < fadeDuration / 2 && elapsedTime + Time.deltaTime >= fadeDuration / 2)
        {
            switchObjects(fadeIn);
        }

        elapsedTime += Time.deltaTime;
        float t = VisualConfig.X.NiceCurve.Evaluate(elapsedTime / fadeDuration);

        if (fadeIn)
        {
            // Recomputed every frame so the target follows camera movement during the fade. The
            // rotation is kept, as a drag during the fade turns the target (OnBeginDrag, OnDrag).
            Quaternion targetRotation = endTransform.Rotation;
            ForceResetTarget();
            endTransform.Rotation = targetRotation;
            transform.LerpTowards(fadeStartTransform, endTransform, t);
        }
        else
        {
            transform.LerpTowards(fadeStartTransform, originalTransform, t, true);
            // The put-down sound plays in the last 0.15 s of the fade-out, once, guarded by
            // inPlace.
            if (!inPlace && fadeDuration - elapsedTime < 0.15f)
            {
                InspectAudio.PutDown(AudioName);
                inPlace = true;
            }
        }

        // Tracks the inspected object if there is one, so a handler fading out does not pull focus
        // away from a newly picked object.
        PositionFocusTarget(activeFadeGO ? activeFadeGO.transform : transform);

        if (elapsedTime >= fadeDuration)
        {
            isFading = false;
            // After a ClickDragable fade-in the drag anchor is reset with zero offset, so the next
            // drag moves the object's centre with the pointer.
            if (fadeIn && ClickDragable)
            {
                clickPositionStore(new PointerEventData(EventSystem.current), true);
            }
        }
    }

    /// <summary>
    /// Screen-manager callback: losing the screen clears the shared slot, so the active handler
    /// fades back on its next Update.
    /// </summary>
    private static bool screenManagerActive(bool value)
    {
        if (!value)
        {
            activeFadeGO = null;
        }

        return true;
    }

    /// <summary>
    /// rota true shows the held look and false the resting look. The _static/_rota swap needs both
    /// children; ToggleObjects and SwitchingObjects subscribers follow the same flag.
    /// </summary>
    private void switchObjects(bool rota)
    {
        if (staticObject != null && rotaObject != null)
        {
            staticObject.SetActive(!rota);
            rotaObject.SetActive(rota);
        }

        foreach (GameObject o in ToggleObjects)
        {
            o.SetActive(rota);
        }

        SwitchingObjects?.Invoke(rota);
    }

    /// <summary>
    /// Starts a fade in the direction of isActive. The target is computed first so the distance
    /// from home to the held spot can be checked. A master pickup whose home lies farther than
    /// InteractRange plus the grace window is sent straight back through FadeBack, which re-enters
    /// here with isActive false. fadeStartTransform is captured before that check so either fade
    /// starts from the current pose.
    /// </summary>
    private void StartFade()
    {
        endTransform.SetFromWorld(transform.parent,
            mainCameraTransform.position + mainCameraTransform.forward *
            InspectHandlerParameters
                .ZDistance(calculatedSize, size, CustomSizeMultiplier),
            mainCameraTransform.rotation * Quaternion.Euler(endRotation),
            TargetScale == Vector3.zero ? transform.localScale : TargetScale);

        float fadeRange = Vector3.Distance(originalTransform.GlobalPosition, endTransform.GlobalPosition);
        fadeStartTransform = new StoredTransform(transform);

        if (iAmMaster && isActive && fadeRange > Config.Constants.InteractRange + Config.Constants.InspectHandlerRangeGraceWindow)
        {
            FadeBack();
            return;
        }

        isFading = true;
        elapsedTime = 0f;

        // The optional Animation plays forward on pickup and in reverse on return.
        if (anim != null)
        {
            Helpers.ForwardReverse(anim, isActive);
        }

        UpdateCameraPriority();
        // Hints are only changed by the handler that owns the slot, or when the slot is empty, so
        // a handler fading out does not hide hints that another object just opened.
        if (activeFadeGO == gameObject || activeFadeGO == null)
        {
            updateGui(isActive);
        }
    }

    /// <summary>
    /// Replaces the control hints; the list depends on ClickDragable. When opening, it shows them
    /// FadeDuration − 0.35 s later (0.1 s for Medium), after cancelling any pending show. When
    /// closing, it hides them at once.
    /// </summary>
    public void updateGui(bool open)
    {
        Timeout.CancelTimeout(zoomTimeout);

        List<InterfaceInputHint> inputHints;
        if (!ClickDragable)
        {
            inputHints = new List<InterfaceInputHint>
            {
                new InterfaceInputHint() {Input = "drag", TextKey = "rotate"},
                new InterfaceInputHint() {Input = "scroll", TextKey = "zoom"},
                new InterfaceInputHint() {Input = "middle_drag", TextKey = "drag"},
            };
        }

        else
        {
            inputHints = new List<InterfaceInputHint>
            {
                new InterfaceInputHint
                    {Input = "scroll", TextKey = "zoom"},
                new InterfaceInputHint() {Input = "drag", TextKey = "drag"},
            };
        }

        if (open)
        {
            // The extra switch hint depends on the exact clone name.
            if (name == "polaroid_base(Clone)")
            {
                inputHints.Add(new InterfaceInputHint
                    {Input = "left", TextKey = "switch", 
                        AltInput = "right"});
            }

            zoomTimeout = Timeout.SetTimeout(InspectHandlerParameters.FadeDuration(weight) - 0.35f, () =>
            {
                InterfaceHints.SetUI(true, inputHints, true, !ClickDragable);
            });
        }
        else
        {
            InterfaceHints.SetUI(false);
        }
    }

    /// <summary>
    /// Two modes. Holding zoom, or interact on a ClickDragable object that is not fading, moves the
    /// object across the screen at its drag-start distance and cancels any reset or fade. Holding
    /// interact on a rotatable object turns it by the pointer movement since the last event. Both
    /// require this object to own the slot.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        if (InputManager.IsKeyDown("zoom") || (!isFading &&
                                               InputManager.IsKeyDown("interact") &&
                                               ClickDragable))
        {
            if (activeFadeGO != gameObject)
            {
                return;
            }

            isReseting = false;
            isFading = false;

            // Keeps the object at currentDragDistance from the camera; dragOffset keeps it from
            // jumping so its centre sits under the pointer.
            var mousePos = new Vector3(eventData.position.x, eventData.position.y, currentDragDistance);
            transform.position = mainCameraTransform.GetComponent<Camera>().ScreenToWorldPoint(mousePos) + dragOffset;
        }
        else if(InputManager.IsKeyDown("interact") &&
                activeFadeGO == gameObject && !ClickDragable)
        {
            isReseting = false;

            // Only the vertical change has RotationSpeed and deltaTime folded in here; the
            // horizontal one gets them on the next line, negated so dragging right spins the
            // object the matching way.
            float horizontalChange = eventData.position.x - initialClickPosition.x;
            float verticalChange = (eventData.position.y - initialClickPosition.y) *
                                   InspectHandlerParameters.RotationSpeed(weight) * Time.deltaTime;
            float horizontalRotation = -horizontalChange * InspectHandlerParameters.RotationSpeed(weight) *
                                       Time.deltaTime;

            // During a fade the rotation is added to the fade target, which doFade keeps, so the
            // drag shows once the object arrives instead of being overwritten by the lerp.
            if (isFading)
            {
                Quaternion additionalRotation = Quaternion.Euler(verticalChange, horizontalRotation, 0f);
                endTransform.Rotation *= additionalRotation;
            }
            else
            {
                transform.Rotate(mainCameraTransform.up, horizontalRotation, Space.World);
                transform.Rotate(mainCameraTransform.right, verticalChange, Space.World);
            }
            // The reference point moves with each event, so every call turns the object only by
            // the latest movement.
            initialClickPosition = eventData.position;

            InspectAudio.Drag(AudioName);
        }
    }

    /// <summary>
    /// Releasing interact after a rotation drag starts inertia from the last pointer delta in
    /// pixels per second. Zoom drags, fades and zero-speed (Unrotatable) objects get none.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        if (InputManager.IsKeyRelease("interact") && !isFading &&
            InspectHandlerParameters.RotationSpeed(weight) != 0f && !InputManager.IsKeyDown("zoom"))
        {
            inertiaVelocity = eventData.delta / Time.deltaTime;
            inertiaTimer = 0f;
            isInertia = true;
        }
    }

    /// <summary>
    /// Starts an eased return to the held pose in front of the current camera, from wherever the
    /// object has been turned or zoomed; doReset animates it.
    /// </summary>
    private void rotaReset()
    {
        fadeStartTransform = new StoredTransform(transform);
        endTransform.SetFromWorld(transform.parent,
            mainCameraTransform.position + mainCameraTransform.forward *
            InspectHandlerParameters
                .ZDistance(calculatedSize, size, CustomSizeMultiplier),
            mainCameraTransform.rotation * Quaternion.Euler(endRotation),
            TargetScale == Vector3.zero ? transform.localScale : TargetScale);

        isReseting = true;
        elapsedTime = 0f;
        InspectAudio.ResetSound();
    }

    /// <summary>
    /// If a drag begins mid-fade, the fade target first takes the current local rotation, so later
    /// drag turns build on what the player sees.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        clickPositionStore(eventData);
        if (isFading && !ClickDragable)
        {
            endTransform.Rotation = transform.localRotation;
        }
    }

    /// <summary>
    /// Records the pointer position, the object's distance from the camera and the offset between
    /// the object and the pointer's world point at that distance. OnDrag uses these three to move
    /// it without a jump.
    /// </summary>
    private void clickPositionStore(PointerEventData eventData, bool zeroOffset = false)
    {
        initialClickPosition = eventData.position;
        currentDragDistance = Vector3.Distance(mainCameraTransform.position, gameObject.transform.position);
        dragOffset = zeroOffset
            ? Vector3.zero
            : transform.position - mainCameraTransform.GetComponent<Camera>().ScreenToWorldPoint(
                new Vector3(initialClickPosition.x, initialClickPosition.y,
                    currentDragDistance));
        PositionFocusTarget(activeFadeGO ? activeFadeGO.transform : transform);
    }

    /// <summary>
    /// Rebuilds the held pose from the current camera: ZDistance along its forward axis,
    /// endRotation relative to its rotation, and TargetScale unless that is zero.
    /// </summary>
    public void ForceResetTarget()
    {
        endTransform.SetFromWorld(transform.parent,
            mainCameraTransform.position + mainCameraTransform.forward * InspectHandlerParameters
                .ZDistance(calculatedSize, size, CustomSizeMultiplier),
            mainCameraTransform.rotation * Quaternion.Euler(endRotation),
            TargetScale == Vector3.zero ? transform.localScale : TargetScale);
    }

    /// <summary>
    /// Entry for other scripts; passing false makes this a non-master inspection (see iAmMaster).
    /// The value stays until FadeBack or ForceStop.
    /// </summary>
    public void Clicked(bool asMaster = false)
    {
        iAmMaster = asMaster;
        clicked();
    }

    private void clicked()
    {
        if (!isActive)
        {
            // During a fade-out the current pose is mid-flight, so the earlier home is kept
            // instead.
            if (!isFading)
            {
                originalTransform = new StoredTransform(transform);
            }

            activeFadeGO = gameObject;
            isActive = true;
            StartFade();
            // StartFade faded back a pickup out of range.
            if (!isActive)
            {
                return;
            }

            if (!ScreenManager.IsActive("inspect_handler") && iAmMaster)
            {
                ScreenManager.RequestForeground("inspect_handler");
            }

            if (inPlace)
            {
                InspectAudio.PickUp(AudioName);
            }

            inPlace = false;

            if (gameObject.layer != LayerMask.NameToLayer("slot"))
            {
                gameObject.layer = LayerMask.NameToLayer("slot");
            }
        }
    }

    /// <summary>
    /// Drops the inspection at once with no fade: the object snaps to its home pose, the camera and
    /// focus are restored, the animation is rewound and exit events fire. The GUI and children are
    /// only switched back if it was active.
    /// </summary>
    public void ForceStop()
    {
        if (isActive)
        {
            updateGui(false);
            switchObjects(false);
        }

        activeFadeGO = null;
        isActive = false;
        iAmMaster = true;
        isFading = false;
        zoomStep = 0f;
        originalTransform.ApplyTo(transform);
        UpdateCameraPriority();
        PositionFocusTarget(transform);

        if (anim != null)
        {
            Helpers.WorkingRewind(anim);
        }

        Exiting?.Invoke();
        GlobalExiting?.Invoke();

        if (ScreenManager.IsActive("inspect_handler"))
        {
            ScreenManager.RequestBackground("inspect_handler");
        }
    }

    /// <summary>
    /// Gives the inspect virtual camera priority 10 while active and 0 otherwise. Depth of field
    /// turns on immediately, but it turns off only after a fade duration, so it stays on during the
    /// return. Any pending switch-off is cancelled first, so a quick re-pick keeps it on.
    /// </summary>
    private void UpdateCameraPriority()
    {
        Timeout.CancelTimeout(dofTimeout);
        if (isActive)
        {
            if (!iAmMaster)
            {
                //if we're inspecting from another script (like scanner handler)
                //we select the currently active virtual camera and match the inspect camera to its transform
                CinemachineVirtualCamera activeCamera =
                    QHelpers.MainCamera.GetComponent<CinemachineBrain>().ActiveVirtualCamera as
                        CinemachineVirtualCamera;
                inspectCamera.transform.position = activeCamera.transform.position;
                inspectCamera.transform.rotation = activeCamera.transform.rotation;
                inspectCamera.m_Lens.FieldOfView = activeCamera.m_Lens.FieldOfView;
            }
            else
            {
                inspectCamera.transform.localPosition = Vector3.zero;
                inspectCamera.transform.localRotation = Quaternion.identity;
                inspectCamera.m_Lens.FieldOfView = 60f;
            }

            QHelpers.MainCamera.GetComponent<PostProcessLayer>().GetSettings<DepthOfField>().enabled.value = true;
        }
        else
        {
            dofTimeout = Timeout.SetTimeout(GetFadeDuration(),
                () => { QHelpers.MainCamera.GetComponent<PostProcessLayer>().GetSettings<DepthOfField>().enabled.value = false; });
        }

        inspectCamera.Priority = isActive ? 10 : 0;
    }

    public float GetFadeDuration()
    {
        return InspectHandlerParameters.FadeDuration(weight);
    }

    /// <summary>
    /// Starts the fade home and signals that inspection has ended. iAmMaster is restored first;
    /// because isActive is already false, StartFade skips its range check. The shared slot is left
    /// to the caller.
    /// </summary>
    public void FadeBack()
    {
        isActive = false;
        iAmMaster = true;
        zoomStep = 0f;
        StartFade();
        Exiting?.Invoke();
        GlobalExiting?.Invoke();
        if (ScreenManager.IsActive("inspect_handler"))
        {
            ScreenManager.RequestBackground("inspect_handler");
        }

        InspectAudio.ZoomOut();
    }

    public enum Size
    {
        Small,
        Medium,
        Large,
        Reading
    }

    public enum Weight
    {
        Heavy,
        Medium,
        Light,
        Unrotatable
    }
}

/// <summary>
/// Pose snapshot in local position, rotation and scale, which ApplyTo and LerpTowards use. It also
/// keeps the world position, which StartFade uses to measure how far the object would travel.
/// </summary>
public class StoredTransform
{
    public Vector3 Position;
    public Vector3 Scale;
    public Vector3 GlobalPosition;
    public Quaternion Rotation;

    public StoredTransform() { }
    
    public StoredTransform(Transform transform)
    {
        Position = transform.localPosition;
        Scale = transform.localScale;
        Rotation = transform.localRotation;
        GlobalPosition = transform.position;
    }

    /// <summary>
    /// Converts a world position and rotation into the reference's local space, so the pose can be
    /// applied as local values; a null reference keeps world values. Scale is stored as given.
    /// </summary>
    public void SetFromWorld(Transform reference, Vector3 position, Quaternion rotation, Vector3 scale)
    {
        Position = reference == null ? position : reference.InverseTransformPoint(position);
        Rotation = reference == null ? rotation : (Quaternion.Inverse(reference.rotation) * rotation);
        Scale = scale;
        GlobalPosition = position;
    }
    
    public void ApplyTo(Transform transform)
    {
        transform.localPosition = Position;
        transform.localScale = Scale;
        transform.localRotation = Rotation;
    }
}

public static class TransformExtensions
{
    /// <summary>
    /// Blends local position, rotation and scale with one factor. If the scales differ, the factor
    /// first goes through the exponential curve, or the reverse curve when returning home;
    /// otherwise t is used as passed in.
    /// </summary>
    public static void LerpTowards(this Transform self, StoredTransform start, StoredTransform target, float t, bool reverse = false)
    {
        float exponentialT = reverse
            ? VisualConfig.X.ReverseExponentialCurve.Evaluate(t)
            : VisualConfig.X.ExponentialCurve.Evaluate(t);
        
        if (start.Scale != target.Scale)
        {
            t = exponentialT;
        }

        self.localPosition = Vector3.Lerp(start.Position, target.Position, t);
        self.localRotation = Quaternion.Lerp(start.Rotation, target.Rotation, t);
        self.localScale    = Vector3.Lerp(start.Scale, target.Scale, t);
    }
}

/// <summary>
/// Lookup tables keyed by Weight and Size. Heavier objects get longer reset and fade times, slower
/// rotation and a shorter inertia time.
/// </summary>
public static class InspectHandlerParameters
{
    public static float ResetDurationR(InspectHandler.Weight weight)
    {
        return weight switch
        {
            InspectHandler.Weight.Heavy => 0.8f,
            InspectHandler.Weight.Medium => 0.5f,
            InspectHandler.Weight.Light => 0.3f,
            InspectHandler.Weight.Unrotatable => 0.5f,
            _ => 0.5f
        };
    }

    public static float FadeDuration(InspectHandler.Weight weight)
    {
        return weight switch
        {
            InspectHandler.Weight.Light => 0.4f,
            InspectHandler.Weight.Medium => 0.45f,
            InspectHandler.Weight.Heavy => 0.5f,
            InspectHandler.Weight.Unrotatable => 0.2f,
            _ => 0.5f
        };
    }

    public static float RotationOvershootTime(InspectHandler.Weight weight)
    {
        return weight switch
        {
            InspectHandler.Weight.Heavy => 1f,
            InspectHandler.Weight.Medium => 1.5f,
            InspectHandler.Weight.Light => 2f,
            InspectHandler.Weight.Unrotatable => 0f,
            _ => 2f
        };
    }

    public static float RotationSpeed(InspectHandler.Weight weight)
    {
        return weight switch
        {
            InspectHandler.Weight.Heavy => 8,
            InspectHandler.Weight.Medium => 14,
            InspectHandler.Weight.Light => 20,
            InspectHandler.Weight.Unrotatable => 0,
            _ => 20
        };
    }

    /// <summary>
    /// Hold distance in front of the camera: object size times the Size factor, divided by the
    /// custom multiplier. Example: size 0.5 that is Small at multiplier 1 sits 0.665 away, and
    /// Reading sits 0.306 away.
    /// </summary>
    public static float ZDistance(float objectSize, InspectHandler.Size size, float customSizeMultiplier)
    {
        float multiplier = size switch
        {
            InspectHandler.Size.Small => 1.33f,
            InspectHandler.Size.Medium => 1.136f,
            InspectHandler.Size.Large => 1f,
            InspectHandler.Size.Reading => 0.612f,
            _ => 1f
        };

        return (objectSize * multiplier)/customSizeMultiplier;
    }

    public static float ZoomSensitivity(float objectSize)
    {
        return objectSize / 10f;
    }

    /// <summary>
    /// Closest allowed depth: a fifth of the size, but never under 0.01. Example: size 0.5 gives
    /// 0.1.
    /// </summary>
    public static float MaxZoom(float objectSize)
    {
        return Mathf.Max(0.01f, objectSize / 5f);
    }
}
