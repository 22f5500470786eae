/*
 * On a left click aimed at this object within Range, plays the clip forward, or alternately
 * forward and back with PingPong. Repeatable and Interruptable gate further clicks.
 */
using UnityEngine;

public class PlayAnimationOnClick : MonoBehaviour
{
    public bool Interruptable = true;
    public bool Repeatable = false;
    public Animation Animation;
    public float Range = 3;
    [Tooltip("Optional")]
    public AnimationClip Clip;
    [Tooltip("Optional")]
    public AnimationClip ReverseClip;
    bool fired;
    public bool PingPong;
    bool pong;

    string clipName => Helpers.GetOrAddOrDefault(Animation, Clip).name;
    string reverseClipName => Helpers.GetOrAddOrDefault(Animation, ReverseClip).name;

    /// <summary>
    /// Runs the forward clip backwards when no ReverseClip is set; otherwise plays ReverseClip
    /// forward.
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

    void Update()
    {
        if (fired && !Repeatable) return;
        // With Interruptable off, clicks are ignored while any clip on the Animation is playing.
        if (!Interruptable && Animation.isPlaying) return;

        if (Input.GetMouseButtonDown(0))
        {
            if (Physics.Raycast(Camera.main.transform.position, Camera.main.transform.forward, out RaycastHit hit, Range))
            {
                if (hit.transform == transform)
                {
                    if (pong) playReverse();
                    else
                        Helpers.PlayForward(Animation, clipName);

                    // pong flips after each play, so with PingPong the clicks alternate forward
                    // and reverse. Without it, every click plays forward.
                    if (PingPong) pong = !pong;
                    fired = true;
                }
            }
        }
    }
}
