using UnityEngine;

// Added by Trigger for each of its BlockingAnimations. It does nothing itself and only reports
// the trigger busy while the animation plays.
public class BlockingAnimationResponse : Response {
  public Animation Animation;

  public override void Trigger() {}

  public override bool IsHappening() {
    return Animation.isPlaying;
  }
}
