/*
 * TriggerPersistence keeps a registry of triggers keyed by scene path, plus the order in which
 * OrderedSave triggers fired. SaveGame snapshots each registered trigger's on flag; LoadGame first
 * replays ordered triggers in firing order, then applies the remaining flags. Trigger is the base:
 * Start builds its responses, Respond toggles between SimpleTrigger and AntiTrigger, and
 * NotHappening gates each of them. The on property mirrors into EditorOn, so Update reloads state
 * only when EditorOn is changed from outside. Registration runs on Program.start, so
 * TriggerPersistence.Start must already have created the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class TriggerPersistence {
  private static Dictionary<string, Trigger> triggers;
  private static List<string> triggerOrder;

  public static void Start() {
    triggers = new Dictionary<string, Trigger>();
    triggerOrder = new List<string>();
  }

  public static void Register(Trigger trigger, string path) {
    // Sometimes objects between two scenes have successive IDs with EmilyVoicePlayer override
    if (triggers.ContainsKey(path) && triggers[path].GetType() == typeof(EmilyVoicePlayer)) {
      triggers.Remove(path);
    }

    triggers.TryAdd(path, trigger);
  }

  // Register trigger has having fired in a specific order and not as part of a reset
  public static void OrderedTrigger(string path) {
    if (triggerOrder == null) {
      triggerOrder = new List<string>();
    }
    // Removing before adding moves a re-fired path to the end, so each path appears once, ordered
    // by its latest firing.
    triggerOrder.Remove(path);
    triggerOrder.Add(path);
  }


  // Called before scene load
  public static TriggerPersistenceDTO SaveGame() {
    var triggerOns = new SerializableDictionary<string, bool>();
    foreach (string key in triggers.Keys) {
      // Every registered trigger is saved, including those never fired.
      triggerOns.Add(key, triggers[key].on);
    }

    return new TriggerPersistenceDTO() {
      TriggerOrder = triggerOrder,
      TriggerOns = triggerOns,
    };
  }

  // Called after scene load
  public static void LoadGame(TriggerPersistenceDTO dto) {
    triggerOrder = dto.TriggerOrder;

    // Every path in the saved order must be registered in this scene, or the indexer throws.
    foreach (string path in triggerOrder) {
      triggers[path].LoadGame(true);
    }

    foreach (string path in dto.TriggerOns.Keys) {
      // Paths already replayed above are skipped, and paths not registered here are ignored.
      if (triggers.ContainsKey(path) && !triggerOrder.Contains(path)) {
        triggers[path].LoadGame(dto.TriggerOns[path]);
      }
    }
  }
}

[Serializable]
public class TriggerPersistenceDTO {
  public List<string> TriggerOrder;
  public SerializableDictionary<string, bool> TriggerOns;
}

public abstract class Trigger : MonoBehaviour {
  public List<GameObject> Responses;
  public bool EditorOn;
  public bool OrderedSave;
  public bool Cutscene;
  public bool DevTrigger;
  public bool DontSave;
  public List<Trigger> ConnectedTriggers;

  public List<Animation> BlockingAnimations;
  private List<Response> responses;

  // FOR TRIGGERS ONLY, the only way to copy the values without getters/setters is to break
  // the naming convention :(
  public bool on {
    get {
      return _internalOn;
    }

    set {
      // Writing on also updates EditorOn, so Update's comparison stays equal and does not reload.
      _internalOn = value;
      EditorOn = value;
    }
  }

  protected bool Started = false;
  public bool Repeatable = true;
  public bool PingPong = true;
  public bool Interruptable = true;
  private bool fired = false;
  private bool _internalOn = false;

  private bool cutsceneHappening = false;

  public Trigger() {
    // Initialize unsubscribes itself, so each instance registers at most once.
    Program.start += Initialize;
  }

  void Initialize() {
    Program.start -= Initialize;

    // Unity's overloaded equality makes a destroyed trigger compare equal to null, so it is not
    // registered.
    if (this != null && !DevTrigger && !DontSave) {
      TriggerPersistence.Register(this, Helpers.FullPath(this.gameObject));
    }
  }

  public virtual void Start() {
    if (Responses == null) {
      Responses = new List<GameObject>();
    }
    if (ConnectedTriggers == null) {
      ConnectedTriggers = new List<Trigger>();
    }
    if (BlockingAnimations == null) {
      BlockingAnimations = new List<Animation>();
    }
    // Lists are ensured before this guard; Started makes repeat calls from loadTriggered and
    // AddSimpleResponse do nothing more.
    if (Started) {
      return;
    }
    if (DevOff) {
      return;
    }
    Started = true;

    responses = Response.InitResponses(Responses, caller: this);
    initBlockingAnimations();
    // A trigger marked on in the scene starts in its triggered state through LoadTriggered on each
    // response.
    if (EditorOn) {
      loadTriggered();
    }
  }

  public void Update() {
    // Only an external change to EditorOn gets here; loadValue then applies the triggered or
    // untriggered state.
    if (on != EditorOn) {
      loadValue();
    }

    // The cutscene ends once no response reports IsHappening.
    if (cutsceneHappening && !TriggerInProgress()) {
      cutsceneHappening = false;
      CutsceneManager.SetCutscene(false);
    }
  }

  /// Basic responding, toggle the trigger
  public void Respond() {
    // Basic checks
    if (NotHappening()) {
      return;
    }

    // Example: off calls SimpleTrigger and ends on; on calls AntiTrigger, which for a non-PingPong
    // trigger runs SimpleTrigger again.
    if (!on) {
      SimpleTrigger();
      return;
    }

    AntiTrigger();
  }

  protected void SimpleTrigger() {
    // Checked again because AntiTrigger and subclasses call SimpleTrigger directly.
    if (NotHappening()) return;

    foreach (Response response in responses) {
      response.Trigger();
    }
    on = true;
    // Connected triggers only get their flag set; their responses do not run.
    foreach (Trigger connected in ConnectedTriggers) {
      connected.on = true;
    }
    fired = true;
    if (OrderedSave) {
      TriggerPersistence.OrderedTrigger(Helpers.FullPath(this.gameObject));
    }
    if (Cutscene) {
      CutsceneManager.SetCutscene(true);
      cutsceneHappening = true;
    }
  }

  public void AntiTrigger() {
    // Basic checks
    if (NotHappening()) {
      return;
    }
    // Without PingPong a second activation fires the responses again instead of undoing them.
    if (!PingPong) {
      SimpleTrigger();
      return;
    }

    foreach (Response response in responses) {
      response.AntiTrigger();
    }

    on = false;
    foreach (Trigger connected in ConnectedTriggers) {
      connected.on = false;
    }
  }

  public void LoadGame(bool triggered) {
    if (DevOff) { return; }
    if (triggered) {
      loadTriggered();
      return;
    }
    // A non-PingPong trigger saved as off is left as it is.
    if (PingPong) {
      loadUnTriggered();
    }
  }

  private void loadTriggered() {
    // Ensures responses exist, since loading can run before Unity calls Start.
    Start();
    foreach (Response response in responses) {
      response.LoadTriggered();
    }
    on = true;
    fired = true;
  }

  private void loadUnTriggered() {
    Start();
    foreach (Response response in responses) {
      response.LoadUnTriggered();
    }
    on = false;
  }

  public bool TriggerInProgress() {
    bool inProgress = false;
    // ORs every response; with no responses the result is false.
    foreach (Response response in responses) {
      inProgress = inProgress || response.IsHappening();
    }
    return inProgress;
  }

  // Mainly for runtime use, adds a response AFTER Start
  // Mostly to facilitate tutorials without messing with the observer pattern
  public void AddResponse(Response response) {
    responses.Add(response);
  }

  public ProxyResponse AddSimpleResponse(ParamlessFunction callback, ParamlessFunction antiCallback = null) {
    Start();
    // With no anti-callback the same callback runs on both trigger and anti-trigger.
    if (antiCallback == null) {
      antiCallback = callback;
    }
    ProxyResponse response = gameObject.AddComponent<ProxyResponse>();
    response.Triggering = callback;
    response.AntiTriggering = antiCallback;
    response.Caller = this;
    AddResponse(response);
    return response;
  }

  private void loadValue() {
    if (DevOff) { return; }
    if (EditorOn) {
      loadTriggered();
      return;
    }
    loadUnTriggered();
  }

  private void initBlockingAnimations() {
    if (BlockingAnimations == null) {
      BlockingAnimations = new List<Animation>();
    }

    foreach(Animation animation in BlockingAnimations) {
      BlockingAnimationResponse response = gameObject.AddComponent<BlockingAnimationResponse>();
      response.Animation = animation;
      responses.Add(response);
    }
  }

  protected bool ContinouslyDraggable() {
    // All over an empty list is true.
    return responses.All((response) => {
      return response.ContinouslyDraggable();
    });
  }

  protected bool DevOff { get {
    // A DevTrigger is active only when the DevTriggers cheat is on.
    return DevTrigger && !Config.Cheats.DevTriggers;
  } }

  /// <summary>
  /// Checked in order: disabled component, spent non-repeatable trigger, busy non-interruptable
  /// trigger, then dev-off. Example: with Repeatable false, every call after the first firing
  /// returns true.
  /// </summary>
  public bool NotHappening() {
    if (!enabled) {
      return true;
    }
    if (fired && !Repeatable) {
      return true;
    }
    if (!Interruptable && !DevOff && TriggerInProgress()) {
      return true;
    }
    if (DevOff) {
      return true;
    }
    return false;
  }

  /// <summary>
  /// Ends the cutscene immediately instead of waiting for the responses in Update.
  /// </summary>
  public void EndCutscene() {
    cutsceneHappening = false;
    CutsceneManager.SetCutscene(false);
  }
}
