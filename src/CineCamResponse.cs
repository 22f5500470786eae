using UnityEngine;

// Enters the close-up camera. The view is left through CineManager, and leaving reverses the
// ping-pong trigger that entered it (CineCamera), so reversing leaves the view alone: entering
// again there would undo the leave. Loading never enters it.
public class CineCamResponse : Response {
  public CineCamera CineCamera;

  public override void Trigger() {
    if (!Repeatable && fired) {
      return;
    }
    CineCamera.EnterClicked();
    fired = true;
  }
}
