/*
 * Draws screen-space indicators over interactable objects and starts their interactions. Slots are
 * registered through AddSlot, AddPrioritySlot or SetupMissingInteractSlots. Start must run before
 * Update, because it creates the prefab reference, the closeSlots list and the animation table.
 * Each Update refreshes the periodic closeSlots subset and picks a target visibility (Far, Dot or
 * Close) for each slot in it. It then promotes at most one Dot slot to Close and creates,
 * animates, positions and scales the indicators. Pressing interact on the Close slot calls
 * InteractionManager and plays a click or hold clip; a held slot stays in CurrentInteractSlot
 * until its trigger ends, while a grab line can follow the mouse.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using TMPro;


public static class InteractIndicator
{
    #region Static variables
    /// <summary>
    /// Registry of all slots, created lazily by AddSlot or AddPrioritySlot; there is one entry per
    /// collider because AddSlot ignores a collider already present.
    /// </summary>
    private static List<Slot> slots;
    /// <summary>
    /// Subset of slots that Update works on, rebuilt by updateCloseSlots at most once per
    /// CloseSlotUpdateTime.
    /// </summary>
    private static List<Slot> closeSlots;
    /// <summary>
    /// Hidden template; every slot indicator is a clone placed under the same parent.
    /// </summary>
    private static GameObject prefab;
    /// <summary>
    /// Slot whose hold interaction is running; while it is Blocking no slot can become Close or be
    /// interacted with, and Update clears it through interactOver once its trigger is neither in
    /// progress nor dragging.
    /// </summary>
    private static Slot CurrentInteractSlot; 
    /// <summary>
    /// Clip lookup by current visibility, then new visibility; animate only runs when the two
    /// differ, and all six differing pairs are present.
    /// </summary>
    private static Dictionary<Visibility, Dictionary<Visibility, IndicatorAnimation>> animationsFromTo;
    /// <summary>
    /// Starting at -100 makes the first updateCloseSlots call rebuild at once unless
    /// CloseSlotUpdateTime is 100 seconds or more.
    /// </summary>
    private static float lastCloseSlotUpdate = -100f;
    /// <summary>
    /// Set by PlayCustomReleaseAnim and reset by each new hold; while true, interactOver skips its
    /// own reverse clip, the held slot may change visibility again, and the grab line stops
    /// tracking it.
    /// </summary>
    private static bool customReleaseAnimPlayed;
    /// <summary>
    /// When true, non-cinecam slots are forced to Far; Start sets it to true, so they show nothing
    /// until other code clears it.
    /// </summary>
    public static bool Overridden;
    /// <summary>
    /// log writes messages only for a slot whose collider has this exact name.
    /// </summary>
    private const string DEBUG_SLOT = "mobile_toilet_knock_slot";
    #endregion

    #region Slot classes
    /// <summary>
    /// Per-collider state: CurrentVisibility is what the indicator shows, and NewVisibility is the
    /// target that Update computes each frame.
    /// </summary>
    private class Slot
    {
        public GameObject ColliderGameObject;
        public Transform IndicatorTransform;
        
        public Visibility CurrentVisibility;
        public Visibility NewVisibility;
        public GameObject CurrentIndicator;

        public InteractType InteractType;

        public InteractTrigger InteractTrigger;

        public float RangeOverride;
        public float AngleOverride;

        /// <summary>
        /// True while a Far fade-out clip plays; Update destroys the indicator once its Animation
        /// stops playing.
        /// </summary>
        public bool Destroying;
        public bool CinecamSlot;
        
        public bool Hold => InteractTrigger != null && InteractTrigger.Hold;
        /// <summary>
        /// Blocking needs Hold as well, so a non-hold trigger never blocks other slots.
        /// </summary>
        public bool Blocking => InteractTrigger != null && InteractTrigger.Hold && InteractTrigger.Blocking;
        public string InteractName => InteractType.ToString().ToLower();
        /// <summary>
        /// A positive RangeOverride replaces both the interact and dot ranges, and it also keeps
        /// the slot in closeSlots at any distance.
        /// </summary>
        public bool CustomRange => RangeOverride > 0f;
        public float InteractRange => CustomRange ? RangeOverride : Config.Constants.InteractRange;
        public float InteractDotRange => CustomRange ? RangeOverride : Config.Constants.InteractDotRange;
        /// <summary>
        /// Any nonzero AngleOverride wins; otherwise cinecam slots use the cinecam dot radius.
        /// </summary>
        public float DotAngle => AngleOverride != 0f ? AngleOverride : (CinecamSlot ? Config.Constants.CineCamDotCircleRadius : Config.Constants.InteractDotCircleRadius);
        
        /// <summary>
        /// Fetched on every access, so it needs a live CurrentIndicator.
        /// </summary>
        public Animation Anim => CurrentIndicator.GetComponent<Animation>();
    }
    #endregion

    #region Animation Setup
    /// <summary>
    /// A clip name with the slot_indicator_ prefix plus a reverse flag; TYPE in the name is later
    /// replaced by the slot's InteractName, so TYPE_awake becomes slot_indicator_grab_awake for a
    /// Grab slot.
    /// </summary>
    private class IndicatorAnimation
    {
        public string Name;
        public bool Reverse;

        public IndicatorAnimation(string Name, bool Reverse = false)
        {
            this.Name = "slot_indicator_" + Name;
            this.Reverse = Reverse;
        }
    }
    #endregion

    public enum InteractType
    {
        Hand,
        Grab,
        Pickup,
        Inspect,
        Talk,
        Back,
        ClimbUp,
        ClimbDown,
        Read,
        SitDown,
        Knock,
        Cursor,
        Grabbing,
        Dot,
        Dev,
        SmallInteract,
        Click
    }
    /// <summary>
    /// Far hides the indicator or fades it out, Dot shows the small marker, and Close shows the
    /// type icon.
    /// </summary>
    private enum Visibility
    {
        Far,
        Dot,
        Close
    }
    
    #region Adding slots // grep: create
    public static void Start()  // Will be run on start
    {
        prefab =  GOCache.Find("/CANVAS/interact_indicators/slot_indicator_hand");
        // Deactivated so the template itself is never shown; each clone is activated when it is
        // created.
        prefab.SetActive(false);
        Overridden = true;
        closeSlots = new List<Slot>();
        setupAnimations();
    }
    
    /// <summary>
    /// A second call for a registered collider is ignored, whatever its arguments. A null
    /// indicatorPosition places the indicator on the collider. A RangeAngleOverride on the collider
    /// is read only here.
    /// </summary>
    public static void AddSlot(GameObject collider, GameObject indicatorPosition, InteractType interactType = InteractType.Hand, InteractTrigger interactTrigger=null, bool cinecamSlot = false)
    {
        if (slots == null)
        {
            slots = new List<Slot>();
        }
        
        if (slots.Find(s => s.ColliderGameObject == collider) != null)
        {
            return;
        }

        Slot slot = new Slot
        {
            ColliderGameObject = collider,
            IndicatorTransform = indicatorPosition == null ? collider.transform : indicatorPosition.transform,
            CurrentVisibility = Visibility.Far,
            InteractType = interactType,
            InteractTrigger = interactTrigger,
            CinecamSlot = cinecamSlot
        };

        if (collider.GetComponent<RangeAngleOverride>())
        {
            slot.RangeOverride = collider.GetComponent<RangeAngleOverride>().RangeOverride;
            slot.AngleOverride = collider.GetComponent<RangeAngleOverride>().AngleOverride;
        }
        slots.Add(slot);
    }
    
    /// <summary>
    /// Replaces any slot for the collider by destroying its indicator, removing it from both lists
    /// and adding it again with no trigger and as a non-cinecam slot, so Hold, Blocking and the
    /// cinecam rules no longer apply to it.
    /// </summary>
    public static void AddPrioritySlot(GameObject collider, GameObject indicatorPosition, InteractType interactType = InteractType.Hand)
    {
        if (slots == null)
        {
            slots = new List<Slot>();
        }
        var slot = slots.Find(s => s.ColliderGameObject == collider);
        if (slot != null)
        {
            if (slot.CurrentIndicator != null)
            {
                Object.Destroy(slot.CurrentIndicator);
            }
            slots.Remove(slot);
            // closeSlots is null until Start has run, hence the null-conditional.
            closeSlots?.Remove(slot);
        }
        AddSlot(collider, indicatorPosition, interactType);
    }

    /// <summary>
    /// Registers each slot object from InteractionManager that has a Collider and whose name lacks
    /// EXIT as a cinecam slot, using its CineCamSlot position and type when it has one and Hand on
    /// itself otherwise; colliders already registered are skipped by AddSlot.
    /// </summary>
    public static void SetupMissingInteractSlots()
    {
        foreach (var slot in InteractionManager.GetAllSlotObjects())
        {
            if (slot.GetComponent<Collider>() && !slot.name.Contains("EXIT"))
            {
                var cinecam = slot.GetComponent<CineCamSlot>();
                if (cinecam)
                {
                    AddSlot(slot, cinecam.InteractIndicatorPosition, cinecam.InteractType, null, true);
                }
                else
                {
                    AddSlot(slot, slot, InteractType.Hand, null, true);
                }
            }
        }
    }

    #endregion


    #region Update logic
    public static void Update()
    {
        updateCloseSlots();
        
        // Tracks the Dot slot with the smallest view angle; starting at 180, the largest angle
        // Vector3.Angle returns, means any qualifying slot under 180 degrees replaces it.
        Slot slotToShowDot = null;
        var angleToShowDot = 180f;
        foreach (var slot in closeSlots)
        {
            if (slot.CinecamSlot && CineManager.ShouldIndicateSlots) 
            {
                // CineCam slots has another mechanics
                if (slot.ColliderGameObject == CineManager.CurrentMouseOver) 
                    slot.NewVisibility = Visibility.Far;
                else
                    slot.NewVisibility = visibility(slot, true);
            }            
            else if (Overridden || slot.CinecamSlot) slot.NewVisibility = Visibility.Far;
            else
            {
                // visibility can only give Dot or Far, and Close is assigned below.
                slot.NewVisibility = visibility(slot);

                // To be a Close candidate, a Dot slot must also be within InteractRange, not just
                // InteractDotRange, and within InteractionCircleRadius degrees; for example, with
                // slots at 10 and 4 degrees that both qualify, the 4-degree slot wins.
                if (slot.NewVisibility == Visibility.Dot && goodDistance(slot) && angle(slot) < angleToShowDot && angle(slot) < Config.Constants.InteractionCircleRadius)
                {
                    slotToShowDot = slot;
                    angleToShowDot = angle(slot);
                }
            }
        }
        
        // A blocking hold in progress keeps every slot at Dot or below.
        if (slotToShowDot != null && (CurrentInteractSlot == null || !CurrentInteractSlot.Blocking))
        {
            slotToShowDot.NewVisibility = Visibility.Close;
        }

        foreach (var slot in closeSlots)
        {
            if (slot.CurrentVisibility != slot.NewVisibility)
            {
                // The held slot keeps its shown state until PlayCustomReleaseAnim sets
                // customReleaseAnimPlayed.
                if (slot != CurrentInteractSlot || customReleaseAnimPlayed)
                {
                    // If the collider is inactive or destroyed, the indicator is removed at once
                    // without the fade-out.
                    if (slot.NewVisibility == Visibility.Far && (slot.ColliderGameObject == null || !slot.ColliderGameObject.activeInHierarchy))
                    {
                        Object.Destroy(slot.CurrentIndicator);
                    }
                    else if (slot.CurrentIndicator != null && slot.NewVisibility == Visibility.Far)
                    {
                        // Starts a fade-out: animate plays the reverse clip, and the indicator is
                        // destroyed further down once that clip stops.
                        slot.Destroying = true;
                    }

                    // A slot that becomes visible again during its fade-out cancels the pending
                    // destroy and keeps its indicator.
                    if (slot.Destroying && slot.NewVisibility != Visibility.Far)
                    {
                        slot.Destroying = false;
                    }

                    if (slot.CurrentIndicator == null && slot.NewVisibility != Visibility.Far)
                    {
                        slot.CurrentIndicator =
                            Object.Instantiate(prefab, prefab.transform.parent);
                            slot.CurrentIndicator.name = "slot_indicator_" + slot.ColliderGameObject.name;
                        slot.CurrentIndicator.SetActive(true);
                    }

                    animate(slot);
                    // Assigned after animate, which looks up its clip by the old and new
                    // visibility pair.
                    slot.CurrentVisibility = slot.NewVisibility;
                }
            }

            // Shown or fading indicators follow their target in screen space; WorldToScreenPoint
            // gives z <= 0 for points behind the camera, which hides the indicator.
            if ((slot.CurrentVisibility != Visibility.Far || slot.Destroying) && slot.ColliderGameObject != null)
            {
                slot.CurrentIndicator.transform.position =
                    QHelpers.MainCamera.GetComponent<Camera>().WorldToScreenPoint(slot.IndicatorTransform.position);
                slot.CurrentIndicator.SetActive(slot.CurrentIndicator.transform.position.z > 0);
                scaleSlot(slot);
            }

            // Destroys the indicator once its fade clip has finished.
            if (slot.Destroying && !slot.CurrentIndicator.GetComponent<Animation>().isPlaying)
            {
                Object.Destroy(slot.CurrentIndicator);
                slot.Destroying = false;
            }
        }
        
        // Uses the same blocking guard as the Close promotion, so interact only fires on the slot
        // that is shown as Close.
        if (InputManager.IsKeyPress("interact") && slotToShowDot != null && (CurrentInteractSlot == null || !CurrentInteractSlot.Blocking))
        {
            InteractionManager.Interact(slotToShowDot.ColliderGameObject);
            interact(slotToShowDot);
        }

        if (CurrentInteractSlot != null && !CurrentInteractSlot.InteractTrigger.TriggerInProgress() && !CurrentInteractSlot.InteractTrigger.IsDragging)
        {
            interactOver();
        }

        // Runs every frame so the grab line is shown or hidden even when no slot changed.
        updateGrabLine();
    }

    /// <summary>
    /// Returns Dot only when the collider is active, the slot is within DotAngle and
    /// InteractDotRange, any trigger is not reporting NotHappening, any Obtainable is enabled, and
    /// the camera has a clear line to the indicator; cinecam slots skip the line check.
    /// </summary>
    private static Visibility visibility(Slot slot, bool cineCam=false)
    {
        if (slot.ColliderGameObject != null && slot.ColliderGameObject.activeInHierarchy && 
            goodAngle(slot) && distanceFromPlayer(slot) < slot.InteractDotRange)
        {
            if (slot.InteractTrigger == null || !slot.InteractTrigger.NotHappening())
            {
                if (slot.ColliderGameObject.GetComponent<Obtainable>() == null || slot.ColliderGameObject.GetComponent<Obtainable>().enabled)
                {
                    if (cineCam || playerCanSee(slot))
                    {
                        return Visibility.Dot;
                    }
                }
            }
        }
        return Visibility.Far;
    }
    
    private static bool goodDistance(Slot slot)
    { 
        return distanceFromPlayer(slot) < slot.InteractRange;
    }

    #endregion

    #region Animation logic
    /// <summary>
    /// Reverse entries replay a forward clip backwards, so Close to Dot plays dot_to_TYPE in
    /// reverse.
    /// </summary>
    private static void setupAnimations()
    {
        animationsFromTo = new Dictionary<Visibility, Dictionary<Visibility, IndicatorAnimation>>
        {
            // What animations works in FROM Far
            {Visibility.Far, new Dictionary<Visibility, IndicatorAnimation>
                {
                    {Visibility.Dot, new IndicatorAnimation("dot_awake")},
                    {Visibility.Close, new IndicatorAnimation("TYPE_awake")},
                }
            },
            
            // What animations works in FROM Dot
            {Visibility.Dot, new Dictionary<Visibility, IndicatorAnimation>()
                {
                    {Visibility.Far, new IndicatorAnimation("dot_awake", true)},  // This is needed when player looks away
                    {Visibility.Close, new IndicatorAnimation("dot_to_TYPE")},
                }
            },
            
            // What animations works in FROM Close
            {Visibility.Close, new Dictionary<Visibility, IndicatorAnimation>()
                {
                    {Visibility.Far, new IndicatorAnimation("TYPE_awake", true)},
                    {Visibility.Dot, new IndicatorAnimation("dot_to_TYPE", true)}
                }
            }
        };
    }

    /// <summary>
    /// Returns early while a fading slot's click clip still plays, so the click runs to its end.
    /// TYPE becomes the lowercased InteractType, and cinecam slots swap dot for cinedot, so Dot to
    /// Close on a cinecam Grab slot plays slot_indicator_cinedot_to_grab. A clip the prefab lacks
    /// is skipped.
    /// </summary>
    private static void animate(Slot slot)
    {
        if (slot.Destroying && slot.Anim.IsPlaying("slot_indicator_" + slot.InteractName + "_click"))
        {
            return;
        }

        string animName = animationsFromTo[slot.CurrentVisibility][slot.NewVisibility].Name;
        animName = animName.Replace("TYPE", slot.InteractName);
        if (slot.CinecamSlot)
        {
            animName = animName.Replace("dot", "cinedot");
        }
        
        if (slot.Anim[animName] == null)
        {
            return;
        }

        if (animationsFromTo[slot.CurrentVisibility][slot.NewVisibility].Reverse)
        {
            Helpers.PlayReverse(slot.Anim, animName);
        }
        else
        {
            Helpers.PlayForward(slot.Anim, animName);
        }
        
        log(slot, animName + ", reverse: " + animationsFromTo[slot.CurrentVisibility][slot.NewVisibility].Reverse);
    }

    /// <summary>
    /// A hold slot plays its _hold clip and becomes CurrentInteractSlot; any other slot plays
    /// _click only when the prefab has that clip.
    /// </summary>
    private static void interact(Slot slot)
    {
        if (slot.Hold)
        {
            Helpers.PlayForward(slot.Anim, "slot_indicator_" + slot.InteractName + "_hold");
            CurrentInteractSlot = slot;
            customReleaseAnimPlayed = false;
            log(slot, "Interact, slot_indicator_" + slot.InteractName + "_hold");
        }
        else if (slot.Anim["slot_indicator_" + slot.InteractName + "_click"])
        {
            Helpers.PlayForward(slot.Anim, "slot_indicator_" + slot.InteractName + "_click");
            log(slot, "Interact, slot_indicator_" + slot.InteractName + "_click");
        }
    }
    #endregion
    private static void updateCloseSlots()
    {
        // Should be updated periodically, because close slots are searched in every frame
        if (Time.time - lastCloseSlotUpdate < Config.Constants.CloseSlotUpdateTime)
        {
            return;
        }
        
        // Keeps slots that are shown, fading, range-overridden or within five times the default
        // dot range of the camera; with a dot range of 3, that is 15 units. Other slots are
        // ignored by Update until a later rebuild.
        closeSlots.Clear();
        foreach (var slot in slots)
        {
            if (slot.CurrentVisibility != Visibility.Far || slot.Destroying || slot.CustomRange ||
                slot.ColliderGameObject != null && distanceFromPlayer(slot) < 5 * Config.Constants.InteractDotRange)
            {
                closeSlots.Add(slot);
            }
        }

        lastCloseSlotUpdate = Time.time;
    }

    /// <summary>
    /// Reverses the hold clip unless the custom release already did, then clears
    /// CurrentInteractSlot so other slots can be promoted again.
    /// </summary>
    private static void interactOver()
    {
        if (!customReleaseAnimPlayed)
        {
            Helpers.PlayReverse(CurrentInteractSlot.Anim, "slot_indicator_" + CurrentInteractSlot.InteractName + "_hold");
            log(CurrentInteractSlot, "Interact over, reverse slot_indicator_" + CurrentInteractSlot.InteractName + "_hold");
        }

        CurrentInteractSlot = null;
    }

    /// <summary>
    /// Needs a held slot. Plays the reverse hold clip early and records that it did, so
    /// interactOver will not play it again.
    /// </summary>
    public static void PlayCustomReleaseAnim()
    {
        Helpers.PlayReverse(CurrentInteractSlot.Anim, "slot_indicator_" + CurrentInteractSlot.InteractName + "_hold");
        customReleaseAnimPlayed = true;
        log(CurrentInteractSlot, "CUSTOM interact over, reverse slot_indicator_" + CurrentInteractSlot.InteractName + "_hold");
    }

    private static void log(Slot slot, string message)
    {
        if (slot.ColliderGameObject != null && slot.ColliderGameObject.name == DEBUG_SLOT)
        {
            Log.Verbose(message);
        }
    }

    /// <summary>
    /// Below 2 units the scale is 4 minus the distance, so 1.5 units gives 2.5 and the camera
    /// position gives 4; from 2 units on, the scale stays 2, which matches at the boundary.
    /// </summary>
    private static void scaleSlot(Slot slot)
    {
        if (distanceFromPlayer(slot) < 2)
        {
            slot.CurrentIndicator.transform.localScale = Helpers.ToVector3(2 - distanceFromPlayer(slot) + 2);
        } 
        else
        {
            slot.CurrentIndicator.transform.localScale = Helpers.ToVector3(2);
        }
    }

    #region Grab things

    /// <summary>
    /// The line starts at the held slot's indicator while its trigger drags and no custom release
    /// has played; otherwise it starts at DragManager's start point projected to screen, and with
    /// no drag at all it is hidden.
    /// </summary>
    private static void updateGrabLine()
    {
        if (CurrentInteractSlot != null && CurrentInteractSlot.InteractTrigger && 
            CurrentInteractSlot.InteractTrigger.IsDragging && !customReleaseAnimPlayed)
        {
            drawGrabLine(CurrentInteractSlot.CurrentIndicator.transform.position);
        }
        else if (DragManager.IsDragging())
        {
            drawGrabLine(QHelpers.MainCamera.GetComponent<Camera>().WorldToScreenPoint(DragManager.DragStartPoint));
        }
        else
        {
            GOCache.Find("/CANVAS/ui_line_renderer").SetActive(false);
        }
    }

    /// <summary>
    /// Pixel length is divided by the canvas scale factor, so 300 pixels at a factor of 2 gives
    /// 150. The line shows only in front of the camera and between 20 and half the screen height in
    /// length, and it is rotated by the negated signed angle from the origin-to-mouse vector to
    /// Vector3.left.
    /// </summary>
    private static void drawGrabLine(Vector3 screenPosition)
    {
        var p = screenPosition;
     
        var angle = Vector3.SignedAngle(CursorLock.MousePosition - p, Vector3.left, Vector3.forward);
        var length = Vector3.Distance(p, CursorLock.MousePosition) / GOCache.Find("/CANVAS").GetComponent<Canvas>().scaleFactor;

        GOCache.Find("/CANVAS/ui_line_renderer").SetActive(p.z > 0 && length < Screen.height / 2 && length > 20);
        GOCache.Find("/CANVAS/ui_line_renderer").GetComponent<RectTransform>().position = p;
        GOCache.Find("/CANVAS/ui_line_renderer").GetComponent<RectTransform>().sizeDelta = new Vector2(length, 21);
        GOCache.Find("/CANVAS/ui_line_renderer").GetComponent<RectTransform>().eulerAngles = new Vector3(0, 0, -angle);
    }
    #endregion

    private static bool goodAngle(Slot slot)
    {
        return angle(slot) < slot.DotAngle;
    }

    /// <summary>
    /// In free-mouse or cine indication mode, the angle is measured from the ray through the
    /// cursor, using a point on the near plane, to the indicator; otherwise it is measured from the
    /// camera's forward direction. The result is in degrees, from 0 to 180.
    /// </summary>
    private static float angle(Slot slot)
    {
        if (FreeMouse.Active || CineManager.ShouldIndicateSlots)
        {
            return Vector3.Angle(
            QHelpers.MainCamera.GetComponent<Camera>().ScreenToWorldPoint(
                new Vector3(Mouse.current.position.x.value, Mouse.current.position.y.value,
                            QHelpers.MainCamera.GetComponent<Camera>().nearClipPlane)) - QHelpers.MainCamera.transform.position,
            slot.IndicatorTransform.position - QHelpers.MainCamera.transform.position);
        }
        
        return Vector3.Angle(QHelpers.MainCamera.transform.forward, 
                             slot.IndicatorTransform.position - QHelpers.MainCamera.transform.position);
    }

    /// <summary>
    /// Only colliders in Raycaster.StaticObjectsMask block sight.
    /// </summary>
    private static bool playerCanSee(Slot slot)
    {
        return !Physics.Linecast(QHelpers.MainCamera.transform.position, slot.IndicatorTransform.position,
            Raycaster.StaticObjectsMask());
    }
    
    /// <summary>
    /// Every range check measures from the main camera.
    /// </summary>
    private static float distanceFromPlayer(Slot slot)
    {
        return Vector3.Distance(slot.IndicatorTransform.position, QHelpers.MainCamera.transform.position);
    }

    /// <summary>
    /// Clears only the registry; closeSlots is rebuilt from it at the next periodic update.
    /// </summary>
    public static void Destroy()
    {
        slots.Clear();
    }
}
