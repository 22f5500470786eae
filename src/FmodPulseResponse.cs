using FMODUnity;
using UnityEngine;

// Added by Response.InitResponses to an object with exactly one StudioEventEmitter. Each change
// of the trigger, either way, plays the emitter's event once; loading stays silent.
public class FmodPulseResponse : Response {
  public override void Trigger() {
    if (!Repeatable && fired) {
      return;
    }
    GetComponent<StudioEventEmitter>().Play();
    fired = true;
  }

  public override void AntiTrigger() {
    GetComponent<StudioEventEmitter>().Play();
  }
}
