using UnityEngine;
using FMODUnity;
 /// <summary>
 /// Plays FMOD one-shots from animation events. The event's intParameter indexes _oneShot and must
 /// be in range.
 /// </summary>
 public class EasyFmodPlayer : MonoBehaviour
{
    [SerializeField]
    private EventReference[] _oneShot;
    private FMOD.Studio.EventInstance oneShot;
    public Transform soundTransform;
    private Animation animation;
    private string currentlyPlayingClip;

    private void Awake()
    {
        if (soundTransform == null)
            soundTransform = transform;  // Kind of a convenience so you don't have to pass in the transform you want if you're 'playing' this script on your object already
        animation = GetComponent<Animation>();
    }
    // Plays assigned oneShot sound
	private void playSound(AnimationEvent animationEvent) {
        // "forward" plays only at positive speed and "reverse" only at negative speed. An empty
        // string always plays. Any other string plays nothing.
        if (animationEvent.animationState.speed > 0 && animationEvent.stringParameter == "forward") {
            soundCreator(animationEvent.intParameter);
        }
         
        if (animationEvent.animationState.speed < 0 && animationEvent.stringParameter == "reverse") {
            soundCreator(animationEvent.intParameter);
        }

        if (animationEvent.stringParameter == "") {
            soundCreator(animationEvent.intParameter);
        }

        print(animationEvent.animationState.clip.name + animationEvent.animationState.speed.ToString());
    }
    // creates FMOD Instance & Plays sound
	private void soundCreator(int selected) {
        oneShot =   RuntimeManager.CreateInstance(_oneShot[selected]);
        // The position is set once at start, so the sound does not follow the transform
        // afterwards.
        oneShot.set3DAttributes(RuntimeUtils.To3DAttributes(soundTransform.position));
        oneShot.start();
        // Releasing right after start lets FMOD free the instance once it finishes playing.
        oneShot.release();
        print("ISHOULDPLAY "+ selected.ToString());
    }

    // gets current playing animation
	private string GetCurrentlyPlayingClip()
    {
        foreach (AnimationState state in animation)
        {
            if (state.enabled)
            {
                return state.clip.name;
            }
        }
        return null;
    }
} 
