using FMOD.Studio;
using FMODUnity;
using UnityEngine;

// Built by EmilyVoicePlayer from its own fields. Param's value is the index of an "Emily
// Voiceline" label; with RandomSoundCount above 1 one of that many labels from there is picked.
public class EmilyVoiceResponse : Response {
  public EventReference Event;
  public ParamRef Param;
  public float Delay;
  public int RandomSoundCount;
  public float Cooldown;

  private float cooldownEnd = 0f;

  // The cooldown counts from the trigger, not from the end of the line. A trigger during the
  // cooldown is dropped, not queued.
  public override void Trigger() {
    if ((!Repeatable && fired) || Time.time < cooldownEnd) {
      return;
    }
    fired = true;
    cooldownEnd = Time.time + Cooldown;
    Timeout.SetTimeout(Delay, play);
  }

  public override void LoadTriggered() {
    fired = true;
  }

  // Same as EmilyVoicePlayer.Play, which takes the label instead of its index.
  private void play() {
    RuntimeManager.GetEventDescription(Event).getParameterLabelByName("Emily Voiceline",
      (int) Param.Value + Random.Range(0, RandomSoundCount), out string label);
    EventInstance instance = SoundManager.Param(SoundManager.Play(Event), "Emily Voiceline", label);
    if (Texts.HasTranslation("landing_bay." + label)) {
      SubtitleManager.ShowSubtitle("landing_bay." + label, instance);
    }
  }
}
