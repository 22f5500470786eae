using UnityEngine;

// Enters the close-up camera. A ping-pong trigger alternates Trigger and AntiTrigger, and the
// camera is left through CineManager, so both enter it. Loading never enters it.
public class CineCamResponse : Response {
  public CineCamera CineCamera;

  public override void Trigger() {
    if (!Repeatable && fired) {
      return;
    }
    CineCamera.EnterClicked();
    fired = true;
  }

  public override void AntiTrigger() {
    CineCamera.EnterClicked();
  }
}
