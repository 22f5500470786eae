/*
 * Triggering switches this object's active state away from DefaultOn; anti-triggering or loading
 * an untriggered save restores DefaultOn.
 */
using UnityEngine;

public class ToggleResponse : Response {
  public bool DefaultOn = true;

  public override void Trigger() {
    if (!Repeatable && fired) {
      return;
    }

    gameObject.SetActive(!DefaultOn);
    fired = true;
  }

  public override void AntiTrigger() {
    gameObject.SetActive(DefaultOn);
  }

  public override void LoadTriggered() {
    gameObject.SetActive(!DefaultOn);
    fired = true;
  }

  public override void LoadUnTriggered() {
    gameObject.SetActive(DefaultOn);
  }
}
