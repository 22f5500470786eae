using UnityEngine;

// Added by Response.InitResponses to an object with an AudioSource. Each change of the trigger,
// either way, plays the source once; loading stays silent.
public class AudioResponse : Response {
  public override void Trigger() {
    if (!Repeatable && fired) {
      return;
    }
    GetComponent<AudioSource>().Play();
    fired = true;
  }

  public override void AntiTrigger() {
    GetComponent<AudioSource>().Play();
  }
}
