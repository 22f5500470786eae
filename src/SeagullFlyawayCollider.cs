/*
 * Manages a flock of gull children and reset triggers under this object. Touching a gull plays its
 * scare trigger and sound, and 0.3 s later Update flies it forward and upward each frame; it is
 * hidden after duration seconds. Touching a reset collider cancels every pending timer and
 * restores each gull. Colliders go into a static list so PlayerContact can route contacts to their
 * flock.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using FMODUnity;
using FMOD.Studio;

public class SeagullFlyawayCollider : MonoBehaviour
{
    List<Collider> ResetColliders = new List<Collider>();
    List<Seagull> seagulls = new List<Seagull>();
    /// <summary>
    /// Filled from each flock's Start and shared by all flocks, so PlayerContact can tell whether a
    /// touched collider belongs to any flock.
    /// </summary>
    public static List<Collider> AllColliders = new List<Collider>();
    public float maxSpeed = 5f;
    public float maxDistance = 3f;
    public float speed = 1f;
    public float angle = 15f;
    public float duration = 10f;
    public float swayFrequency = 3f;
    public float swayAmplitude = 0.1f;

    [SerializeField]
    private EventReference _seagullEvent;

    private class Seagull
    {
        public StoredTransform OriginalTransform;
        public EventInstance Sound;
        public bool IsScared;
        public Animator Animator;
        /// <summary>
        /// The pending hide and scare timeouts, cancelled by a reset.
        /// </summary>
        public List<int> Timeouts = new List<int>();
    }

    /// <summary>
    /// On the player: a touched gull or reset collider is handed to its flock.
    /// </summary>
    public class PlayerContact : MonoBehaviour
    {
        void OnTriggerEnter(Collider other)
        {
            // GetComponentInParent searches from the collider upward, so the flock component must
            // be on the collider or one of its parents.
            if (AllColliders.Contains(other)) other.GetComponentInParent<SeagullFlyawayCollider>().TriggerHandler(other);
        }
    }

    void Start()
    {
        fillLists();
        foreach (var seagull in seagulls)
        {
            seagull.Animator.Play("IDLE", 0, Random.Range(0, 1f));
        }
    }

    void Update()
    {
        foreach (var seagull in seagulls)
        {
            if (seagull.IsScared)
            {
                flyAway(seagull);
            }
        }
    }

    /// <summary>
    /// A reset collider resets the whole flock, and anything else is treated as a gull. Every gull
    /// touch schedules another hide timer, but the scare trigger, sound and flight start only while
    /// the gull is not yet scared.
    /// </summary>
    public void TriggerHandler(Collider collider = null)
    {
        if (ResetColliders.Contains(collider))
        {
            foreach (var seagull in seagulls)
            {
                resetScare(seagull);
            }
        }
        else
        {
            int hide = Timeout.SetTimeout(duration, () => { collider.gameObject.SetActive(false); });
            var animator = collider.GetComponent<Animator>();
            var currentSeagull = seagulls.FirstOrDefault(s => s.Animator == animator);
            currentSeagull.Timeouts.Add(hide);
            if (!currentSeagull.IsScared)
            {
                animator.ResetTrigger("SCARE");
                animator.SetTrigger("SCARE");
                currentSeagull.Sound = SoundManager.Pos(SoundManager.Play(_seagullEvent), collider.gameObject);
                // The flight flag is set 0.3 s after the scare trigger. Its timer id is kept so a
                // reset can stop it.
                currentSeagull.Timeouts.Add(Timeout.SetTimeout(0.3f, () => { currentSeagull.IsScared = true; }));
            }
        }
    }

    /// <summary>
    /// The heading is the gull's forward tilted up by tan(angle) along its up axis, plus a sideways
    /// sine sway. With angle 15, tan ≈ 0.27, so it climbs about 0.27 per unit forward before
    /// normalizing.
    /// </summary>
    void flyAway(Seagull seagull)
    {
        Transform gullTransform = seagull.Animator.transform;
        Vector3 forwardDirection = Vector3.forward;

        // Calculate the sway based on the sine function
        float sway = Mathf.Sin(Time.time * swayFrequency) * swayAmplitude;
        Vector3 swayOffset = gullTransform.right * sway;
        swayOffset.y = 0f; // Prevent vertical sway

        // Calculate the direction with the sway
        Vector3 directionWithSway = gullTransform.TransformDirection(forwardDirection) + gullTransform.up * Mathf.Tan(angle * Mathf.Deg2Rad) + swayOffset;
        directionWithSway.Normalize();

        // Within maxDistance of the start, speed rises linearly from speed to maxSpeed and the
        // local X angle drops up to 0.75 degrees each frame. Halfway, 1.5 of 3, gives a speed of 3
        // with the defaults.
        float distance = Vector3.Distance(gullTransform.position, seagull.OriginalTransform.GlobalPosition);

        if (distance <= maxDistance)
        {
            // Calculate the new velocity based on the distance
            float velocity = Mathf.Lerp(speed, maxSpeed, Mathf.Clamp01(distance / maxDistance));

            // Calculate the movement offset
            Vector3 movementOffset = directionWithSway * velocity * Time.deltaTime;

            // Apply the movement offset
            gullTransform.position += movementOffset;

            // Calculate the change in rotation slowly
            float rotationChange = Mathf.Lerp(0f, -0.75f, Mathf.Clamp01(distance / maxDistance));

            // Calculate the new rotation
            Vector3 newRotation = new Vector3(gullTransform.localEulerAngles.x + rotationChange, gullTransform.localEulerAngles.y, gullTransform.localEulerAngles.z);

            // Apply the new rotation
            gullTransform.localRotation = Quaternion.Euler(newRotation);
        }
        else
        {
            // Move at max speed when beyond the maximum distance
            Vector3 movementOffset = directionWithSway * maxSpeed * Time.deltaTime;
            gullTransform.position += movementOffset;
        }
        // The sound instance is moved to the gull on every frame of flight.
        SoundManager.Pos(seagull.Sound, seagull.Animator.gameObject);
    }

    /// <summary>
    /// Cancels and forgets the timers first so a pending hide or scare cannot fire after the
    /// restore. It then reactivates the gull, clears its trigger and restarts idle at a random
    /// point.
    /// </summary>
    void resetScare(Seagull seagull)
    {
        seagull.Timeouts.ForEach(Timeout.CancelTimeout);
        seagull.Timeouts.Clear();
        seagull.IsScared = false;
        var animator = seagull.Animator;
        animator.gameObject.SetActive(true);
        animator.ResetTrigger("SCARE");
        seagull.Animator.Play("IDLE", 0, Random.Range(0, 1f));
        seagull.OriginalTransform.ApplyTo(seagull.Animator.transform);
    }

    /// <summary>
    /// Sorts direct children by name prefix and ignores other children. Each gull entry keeps the
    /// child's starting transform for resets.
    /// </summary>
    void fillLists()
    {
        var seagullColliders = new List<Collider>();
        foreach (Transform child in transform)
        {
            if (child.name.StartsWith("reset"))
            {
                ResetColliders.Add(child.GetComponent<Collider>());
            }
            else if (child.name.StartsWith("seagull"))
            {
                seagulls.Add(new Seagull { Animator = child.GetComponent<Animator>(),
                    OriginalTransform = new StoredTransform(child),
                    });
                seagullColliders.Add(child.GetComponent<Collider>());
            }
        }
        AllColliders.AddRange(ResetColliders);
        AllColliders.AddRange(seagullColliders);
    }
}
