using FMODUnity;
using UnityEngine;
using FMOD.Studio;
using CMF;
using UnityEngine.SceneManagement;

/// <summary>
/// Plays FMOD footstep events from animation events. The surface label comes from a tag set by a
/// trigger or from the ground below.
/// </summary>
public class FootstepManager : MonoBehaviour
{
    // VARIABLES

    private Animator animator;
    private Mover mover;
    [SerializeField]
    private EventReference _footsteps;
    private EventInstance footsteps;
    private EventInstance jumpsounds;
    public string[] validTags;
    private GameObject player;

    [HideInInspector]
    public string outsideTriggerStay;

    private void Awake()
    {
        
        // jumpsounds is one instance reused for every jump. Without an event reference it stays
        // invalid, and jump and land clips fall through to the normal step logic.
        if (!_footsteps.IsNull)
        {
            jumpsounds = RuntimeManager.CreateInstance(_footsteps);
        }
    }

    private void OnDestroy()
    {
        jumpsounds.release();
    }

    private void Start()
    {
        // Used as the surface label only while it matches an entry in validTags.
        outsideTriggerStay = "left";
        player = GOCache.Find("/PLAYER");
        mover = player.GetComponent<Mover>();
        animator = GetComponent<Animator>();
    }

    // Function to play a footstep sound
    private void PlayFootstep(AnimationEvent animationEvent)
    {
        // check for the jumping and landing sounds before the normal footsteps

        if (jumpsounds.isValid())
        {
            //FootstepJump
            if (animationEvent.animatorClipInfo.clip.name == "basic_jump_anim")
            {
                
                jumpsounds.setParameterByNameWithLabel("Footsteps", "FootstepJump");
                jumpsounds.start();

                // Each step gets a fresh instance released right after start, so FMOD frees it
                // once the sound ends.
                footsteps = RuntimeManager.CreateInstance(_footsteps);
                footsteps.setParameterByNameWithLabel("Footsteps", footMaterialCheck(), false);
                footsteps.setVolume(0.5f);
                footsteps.start();
                footsteps.release();
                return;
            }
        }

        //FootstepLand if the player is in the air
        if (jumpsounds.isValid())
        {
            // A landing plays the land label, then a surface step at 0.7 volume.
            if (animationEvent.animatorClipInfo.clip.name == "basic_land_anim")
            {
                footsteps = RuntimeManager.CreateInstance(_footsteps);
                footsteps.setParameterByNameWithLabel("Footsteps", "FootstepLand",false);
                footsteps.start();
                footsteps.release();

                footsteps = RuntimeManager.CreateInstance(_footsteps);
                footsteps.setParameterByNameWithLabel("Footsteps", footMaterialCheck(), false);
                footsteps.setVolume(0.7f);
                footsteps.start();
                footsteps.release();
                return;
            }
        }

        // normal foostep logic
        if (animationEvent.animatorClipInfo.weight > 0.5f)
        {
            // Clips weighted 0.5 or less are skipped, so in a blend only the dominant clip makes a
            // sound.
            FootstepPlayer();
        }
    }

    /// <summary>
    /// Plays a step with an explicit label. Null picks the label from the surface.
    /// </summary>
    public void FootstepPlayer(string material = null)
    {
        if(material == null)
        {
           material = footMaterialCheck();
        }
        footsteps = RuntimeManager.CreateInstance(_footsteps);
        footsteps.setParameterByNameWithLabel("Footsteps", material, false);
        footsteps.start();
        footsteps.release();
    }

    //Check wherever the player is
    private string footMaterialCheck()
    {
        bool isInside = false;

        //if the triggerenter end exit is active the player is inside
        //the triggerenter send the tag for the material type for the footsteps to pass to the play footstep
        foreach (string tag in validTags)
        {
            // A trigger-set label beats the ground, but only when it is one of the valid tags.
            if (tag == outsideTriggerStay)
            {
                isInside = true;
                break;
            }
        }
        if (isInside)
        {
            return outsideTriggerStay;
        }

        // The player is outside of a triggerenter end exit
        // a raycast that goes out from player.
        // Then we check if the object has the desired tag
        // finally it returns the material and if none is found then the default one
        RaycastHit hit;
        // -1 covers all layers. Trigger colliders are ignored, and the ray reaches 5 units down.
        int layerMask = -1;
        if (Physics.Raycast(new Ray(transform.position, -Vector3.up), out hit, 5f, layerMask, QueryTriggerInteraction.Ignore))
        {
            GameObject collisionsObject = hit.collider.gameObject;
            if (collisionsObject)
            {
                foreach (string tag in validTags)
                {
                    if (tag == collisionsObject.tag)
                    {
                        isInside = true;
                        break;
                    }
                }

                if (isInside)
                {
                    // Ground tags not in validTags fall back to "Default".
                    return collisionsObject.tag;
                }
            }
        }
        
        return "Default";
    }
}
