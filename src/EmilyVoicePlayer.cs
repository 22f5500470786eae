/*
 * Builds an EmilyVoiceResponse from this trigger's fields to play an FMOD voice event. Play sends
 * a voiceline with its subtitle.
 */
using FMODUnity;
using FMOD.Studio;
using UnityEngine;

public class EmilyVoicePlayer : Trigger
{
	public EventReference	Event;
	public ParamRef			Param;
	public int				RandomSoundCount;
	public float			Delay;
	public float			Cooldown;

	void Awake()
	{
		var emilyVoiceResponse = gameObject.AddComponent<EmilyVoiceResponse>();
		emilyVoiceResponse.Event             = Event;
		emilyVoiceResponse.Param             = Param;
		emilyVoiceResponse.Delay             = Delay;
		emilyVoiceResponse.RandomSoundCount  = RandomSoundCount;
		emilyVoiceResponse.Repeatable        = Repeatable;
		emilyVoiceResponse.Cooldown          = Cooldown;
		if(Started) AddResponse(emilyVoiceResponse);
	}

    private void OnEnable() {
		Start();
		// Enabling fires the trigger only outside scene loading and after a level's first second.
		if(!QHelpers.LoadScene && Time.timeSinceLevelLoad > 1f) SimpleTrigger();
    }

    public static void Play(string voiceEvent, string param) {
        var inst = SoundManager.Param(SoundManager.Play(voiceEvent), "Emily Voiceline", param);
        // The subtitle key is "landing_bay." plus the param, shown only if translated.
        if(Texts.HasTranslation("landing_bay." + param)) SubtitleManager.ShowSubtitle("landing_bay." + param, inst);
	}
}
