using UnityEngine;

// Runs callbacks given in code, built by Trigger.AddSimpleResponse. Loading calls neither
// callback: the puzzle that registered them restores its own state.
public class ProxyResponse : Response {
  public ParamlessFunction Triggering;
  public ParamlessFunction AntiTriggering;
  // Set by the owner to keep the trigger busy, or to stop a drag after one response.
  public bool InProgressOverride = false;
  public bool ContinouslyDraggableOverride = true;

  public override void Trigger() {
    Triggering();
  }

  public override void AntiTrigger() {
    AntiTriggering();
  }

  public override bool IsHappening() {
    return InProgressOverride;
  }

  public override bool ContinouslyDraggable() {
    return ContinouslyDraggableOverride;
  }
}
