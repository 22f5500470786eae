/*
 * Base for the actions a Trigger fires. InitResponses turns a list of GameObjects into Response
 * components, adding one by what each object carries: an animation, audio source, a single FMOD
 * emitter, a cine camera, or else a toggle. Every Response on each object is collected and given
 * the caller. Response components on the caller's own object that no earlier call claimed are
 * added too.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class Response : MonoBehaviour {
  public bool Repeatable = true;
  protected bool fired = false;
  [HideInInspector] public Trigger Caller;

  public abstract void Trigger();

  public virtual void AntiTrigger() {}
  public virtual void LoadTriggered() {}
  public virtual void LoadUnTriggered() {}
  public virtual bool IsHappening() { return false; }
  public virtual bool ContinouslyDraggable() { return true; }

  public static List<Response> InitResponses(List<GameObject> responseObjects, Trigger caller = null) {
    List<Response> responses = new List<Response>();
    foreach (GameObject obj in responseObjects) {
      if (obj == null) {
        Log.Warning("Null object in Trigger!" + (caller != null ? Helpers.FullPath(caller.transform) : ""));
        continue;
      }

      // The caller must be an InteractTrigger here; such objects get no automatic
      // AnimationResponse.
      if (obj.GetComponent<TwoPartAnimationResponse>()) {
        obj.GetComponent<TwoPartAnimationResponse>().SetCaller((InteractTrigger) caller);
      } else if (obj.GetComponent<Animation>() && !obj.GetComponent<AnimationResponse>()) {
        obj.AddComponent<AnimationResponse>();
      }

      if (obj.GetComponent<AudioSource>() && !obj.GetComponent<AudioResponse>()) {
        obj.AddComponent<AudioResponse>();
      }

      // Only added when the object has exactly one emitter.
      if (obj.GetComponent<FMODUnity.StudioEventEmitter>() && obj.GetComponents<FMODUnity.StudioEventEmitter>().Length == 1 && !obj.GetComponent<FmodPulseResponse>()) {
        obj.AddComponent<FmodPulseResponse>();
      }

      if (obj.GetComponent<CineCamera>() && !obj.GetComponent<CineCamResponse>()) {
        obj.AddComponent<CineCamResponse>().CineCamera = obj.GetComponent<CineCamera>();
      }

      // Runs after the checks above, so a ToggleResponse is added only when nothing else supplied
      // a Response; DefaultOn captures the current active state, so the first Trigger flips it.
      if (!obj.GetComponent<Response>()) {
        obj.AddComponent<ToggleResponse>().DefaultOn = obj.activeSelf;
      }


      // Caller is assigned even when null, as for InteractTrigger's no-item responses.
      foreach (Response response in obj.GetComponents<Response>()) {
        response.Caller = caller;
        responses.Add(response);
      }
    }

    if (caller != null && !responseObjects.Contains(caller.gameObject)) {
      foreach (Response response in caller.gameObject.GetComponents<Response>()) {
        // Responses already given a Caller by an earlier call are left to that trigger.
        if (response.Caller == null) {
          response.Caller = caller;
          responses.Add(response);
        }
      }
    }
    return responses;
  }
}
