/*
 * Triggering shows the tutorial hint named by Input.
 */
using UnityEngine;

public class TutorialResponse : Response {
  public string Input = "crouch";

  public override void Trigger() {
    Tutorial.ShowHint(Input);
  }
}
