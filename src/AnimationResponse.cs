using UnityEngine;

// Plays Clip forward on Trigger and backwards on AntiTrigger, each from the current point.
// Without a Clip the Animation's default clip is used. Loading jumps to the end or the start.
public class AnimationResponse : Response {
  public Animation Animation;
  public AnimationClip Clip;

  private string clipName { get {
    return Helpers.GetOrAddOrDefault(Animation, Clip).name;
  } }

  // Added at runtime by Response.InitResponses with no fields set, so the Animation on the same
  // object is taken. The load paths call this too, in case Awake has not run yet.
  public void Awake() {
    if (!Animation) {
      Animation = GetComponent<Animation>();
    }
  }

  public override void Trigger() {
    if (!Repeatable && fired) {
      return;
    }
    Helpers.PlayForward(Animation, clipName);
    fired = true;
  }

  public override void AntiTrigger() {
    Helpers.PlayReverse(Animation, clipName);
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
    // A clip held at speed 0 by a pause event still reports as playing, so it does not count.
    return Animation.IsPlaying(clipName) && Animation[clipName].speed != 0f;
  }
}
