/*
 * Plays an animation forward when an object on the named layer enters this trigger and backward
 * when it leaves. StartsReverse swaps the two directions and parks the clip at its end on Start.
 */
using UnityEngine;

public class AreaBasedAnimation : MonoBehaviour
{
    public Animation Animation;
    public string Layer = "PLAYER";
    [Tooltip("Optional")]
    public AnimationClip Clip;
    [Tooltip("Optional")]
    public AnimationClip ReverseClip;
    public bool StartsReverse;

    string clipName => Helpers.GetOrAddOrDefault(Animation, Clip).name;
    string reverseClipName => Helpers.GetOrAddOrDefault(Animation, ReverseClip).name;

    /// <summary>
    /// Without a ReverseClip, the forward clip is run backwards; with one, ReverseClip is played
    /// forward instead.
    /// </summary>
    void playReverse()
    {
        if (ReverseClip == null)
        {
            Helpers.PlayReverse(Animation, clipName);
            return;
        }

        Helpers.PlayForward(Animation, reverseClipName);
    }

    void Start()
    {
        if (StartsReverse)
        {
            Helpers.End(Animation, clipName);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // The layer is looked up by name on every contact; an unknown name gives -1, which no
        // object's layer matches.
        if (other.gameObject.layer == LayerMask.NameToLayer(Layer)) {
            if (StartsReverse)
            {
                playReverse();
                return;
            }

            Helpers.PlayForward(Animation, clipName);
        }
    }


    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer(Layer)) {
            if (StartsReverse)
            {
                Helpers.PlayForward(Animation, clipName);
                return;
            }

            playReverse();
        }
    }
}
