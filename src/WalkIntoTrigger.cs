using UnityEngine;

// Trigger when walking into this collider
public class WalkIntoTrigger: Trigger {
  [Header("If used, collider forward must be correctly setup")]
  public float MaxHorizontalAngle = 0;
  private bool triggeredOnThisEnter = false;

  public override void Start() {
    base.Start();
  }

  public void OnTriggerEnter(Collider other) {
    // While a scene is loading, entering marks this visit as already handled. A player placed
    // inside does not fire the trigger until they leave and come back in.
    if (QHelpers.LoadScene) {
      // Avoid double triggering
      triggeredOnThisEnter = true;
      return;
    }
    if (other.name == "PLAYER" && goodAngle()) {
      doTrigger();
    }
  }

  public void OnTriggerExit(Collider other) {
    if (other.name == "PLAYER") {
      triggeredOnThisEnter = false;
      if (PingPong) {
        // Leaving the collider reverses a ping-pong trigger.
        AntiTrigger();
      }
    }
  }

  // A problem with triggering only on-enter and on-exit was that it could fail to trigger
  // due to race conditions of angles specially.
  public void OnTriggerStay(Collider other) {
    // Stay keeps retrying until the angle fits, but fires at most once per entry.
    if (triggeredOnThisEnter) { return; }

    if (other.name == "PLAYER" && goodAngle()) {
      doTrigger();
    }
  }

  private void doTrigger() {
    SimpleTrigger();
    triggeredOnThisEnter = true;
  }

  private bool goodAngle() {
    // A value of 0 turns the angle check off. Otherwise the camera forward must be within
    // MaxHorizontalAngle degrees of the collider forward.
    return MaxHorizontalAngle == 0 || Vector3.Angle(QHelpers.CameraControllerTransform.forward, this.transform.forward) < MaxHorizontalAngle;
  }
}
