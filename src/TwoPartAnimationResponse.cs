/*
 * Splits an animation into press and release for an InteractTrigger. SetCaller adds
 * FirstPartClicked as an interaction on the caller's object; pressing starts the clip, or its
 * reverse when the caller is on with PingPong, and marks a click in progress. Animation events
 * call Pause variants to hold the clip midway. If the caller's Trigger or AntiTrigger runs during
 * the press, the animation resumes or continues to the end and the click is cleared; otherwise
 * releasing interact sends it back. ignorePause makes the next pause event be skipped when the
 * animation was already moving.
 */
using FMODUnity;
using UnityEngine;

// This is a ripoff of the DragAnimationResponse but the drag part is replaced by a simpler interaction
// drag pulls one way, drop another
//     -1              1
//   reverse          forward

[HelpURL("https://docs.example/#/trigger-response?id=two-part-animation-response")]
public class TwoPartAnimationResponse : Response {
  // Initialize these in Unity
  public Animation Animation;
  public AnimationClip Clip;
  public AnimationClip ReverseClip;
  public EventReference PressAudio;
  public EventReference ReleaseAudio;
  public GameObject AudioPosition;

  private bool ignorePause = false;
  private bool clickInProgress = false;

  private string clipName { get {
    return Helpers.GetOrAddOrDefault(Animation, Clip).name;
  } }

  private string reverseClipName { get {
    if (!ReverseClip) {
      // Without a reverse clip the forward clip is used for both directions, played backwards.
      return clipName;
    }
    return Helpers.GetOrAddOrDefault(Animation, ReverseClip).name;
  } }


  public void Awake() {
    // Load methods call Awake again, so these fallbacks are filled even if loading runs before
    // Unity's Awake.
    if (!Animation) {
      Animation = GetComponent<Animation>();
    }

    // In case we don't have audio source in the scene (or don't care if we do (plural))
    if (AudioPosition == null) {
      AudioPosition = this.gameObject;
    }
  }

  public void Start() {
    InputManager.SubscribeInteractRelease(interactReleased);
  }

  private void interactReleased() {
    if (clickInProgress) {
      clickInProgress = false;
      // In the reverse direction: with a reverse clip, play it backwards; without one, the clip
      // was running backwards, so speed 1 returns it toward the on pose. Otherwise speed -1
      // returns the clip toward its start.
      if (Caller.PingPong && Caller.on) {
        if (ReverseClip) {
          Animation[reverseClipName].speed = -1.0f;
        } else {
          Animation[clipName].speed = 1.0f;
        }
      }
      else {
        Animation[clipName].speed = -1.0f;
      }
      if (!ReleaseAudio.IsNull) {
        SoundManager.Pos(SoundManager.Play(ReleaseAudio), AudioPosition);
      }
    }
  }

  public void SetCaller(InteractTrigger caller) {
    InteractionManager.AddSlot(caller.gameObject, FirstPartClicked, false);
    Caller = caller;
  }

  private void FirstPartClicked() {
    if (Caller.PingPong && Caller.on) {
      if (ReverseClip) {
        Helpers.PlayForward(Animation, reverseClipName);
      }
      else {
        Helpers.PlayReverse(Animation, clipName);
      }

    } else {
      Helpers.PlayForward(Animation, clipName);
    }

    if (!PressAudio.IsNull) {
      SoundManager.Pos(SoundManager.Play(PressAudio), AudioPosition);
    }

    // Read by Trigger, AntiTrigger, interactReleased and IsHappening.
    clickInProgress = true;
  }

  public override void Trigger() {
    if (!Repeatable && fired) {
      return;
    }
    // Acts only during a press; a speed of 0 means a Pause event held the clip, so it restarts
    // forward; otherwise the next pause event is skipped.
    if (!clickInProgress) { return; }
    if (Animation[clipName].speed == 0f) {
      Helpers.PlayForward(Animation, clipName);
    } else {
      ignorePause = true;
    }
    // Clearing this makes the following interact release do nothing.
    clickInProgress = false;
  }

  public override void AntiTrigger() {
    if (Animation[reverseClipName].speed == 0f) {
      if (ReverseClip) {
        Helpers.PlayForward(Animation, reverseClipName);
      } else {
        Helpers.PlayReverse(Animation, clipName);
      }
    } else {
      ignorePause = true;
    }
    clickInProgress = false;
  }

  public override void LoadTriggered() {
    Awake();
    Helpers.End(Animation, clipName);
    fired = true;
  }

  public override void LoadUnTriggered() {
    Awake();
    Helpers.WorkingRewind(Animation, clipName);
  }

  public override bool IsHappening() {
    // While a press is held this reports false, so the caller's checks do not count the held
    // animation.
    return !clickInProgress && (isReallyPlaying(clipName) || isReallyPlaying(reverseClipName));
  }

  private bool isReallyPlaying(string clip) {
    // A clip paused by speed 0 still counts as playing to Animation.IsPlaying, so speed is checked
    // as well.
    return Animation.IsPlaying(clip) && Animation[clip].speed != 0f;
  }

  public override bool ContinouslyDraggable() {
    // Through Trigger.ContinouslyDraggable, any caller holding this response is not continuously
    // draggable.
    return false;
  }

  // Pause the animation, through an animation event
  // (Prevents sound from being played again on unpause)
  public void Pause() {
    // Skips exactly one pause event, then resets.
    if (ignorePause) {
      ignorePause = false;
      return;
    }
    Animation[clipName].speed = 0f;
  }

  // Use same pause animation event for different speeds
  public void ForwardPause() {
    // The speed sign gives the direction, so forward events act only while the clip plays forward.
    if (Animation[clipName].speed > 0f) {
      Pause();
    }
  }

  // Use same pause animation event for different speeds
  public void ReversePause() {
    // Acts only while the clip runs backwards.
    if (Animation[clipName].speed < 0f) {
      Pause();
    }
  }

  public void ReleaseHand() {
    InteractIndicator.PlayCustomReleaseAnim();
  }

  public void ForwardReleaseHand() {
    // Same direction rule as ForwardPause, for the release-hand event.
    if (Animation[clipName].speed > 0f) {
      ReleaseHand();
    }
  }

  public void ReverseReleaseHand() {
    if (Animation[clipName].speed < 0f) {
      ReleaseHand();
    }
  }
}
