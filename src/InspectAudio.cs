/*
 * Plays FMOD inspect sounds. Each sound is either a shared basic event chosen by label, or an
 * item-specific "Inspect" event when one exists for the item type. Most entry points share a 0.2
 * second throttle on lastSoundPlay.
 */
using FMODUnity;
using FMOD.Studio;
using UnityEngine;

public static class InspectAudio
{
    private static float lastSoundPlay;

    private static EventReference _inspectSoundsBasic;
    private static EventReference _inspectSoundsSpecific;
    
    private static EventInstance inspectSoundsBasic;
    private static EventInstance inspectSoundsSpecific;
    
    
    public static void Start() {
        lastSoundPlay = 0;
    }


    public static void PickUp(string itemType)
    {
        // The basic event reference is assigned only here, so basic sounds from the other methods
        // depend on PickUp having run once.
        _inspectSoundsBasic = RuntimeManager.PathToEventReference("event:/SYSTEMS/inspectSounds");
        
        // A throttled call within 0.2 seconds of the last one is dropped. The throttle is shared
        // by PickUp, PutDown, ZoomOut and ResetSound.
        if(lastSoundPlay > Time.time - 0.2f) return;
        lastSoundPlay = Time.time;
        soundPlayer(true, itemType, "Up");
        soundPlayer(false, "ZoomIn", "");
        soundPlayer(false, "default", "");
    }
    
    public static void PutDown(string itemType)
    {
        if(lastSoundPlay > Time.time - 0.2f) return;
        lastSoundPlay = Time.time;
        soundPlayer(true, itemType, "Down");
    }

    
    public static void ZoomOut()
    {
        if(lastSoundPlay > Time.time - 0.2f) return;
        lastSoundPlay = Time.time;
        soundPlayer(false, "ZoomOut", "");
    }
    public static void ResetSound()
    {
        if(lastSoundPlay > Time.time - 0.2f) return;
        lastSoundPlay = Time.time;
        soundPlayer(false, "RotaReset", "");
    }
    
    public static void Drag(string itemType)
    {

    }

    public static void Obtained(string itemType)
    {
        // Obtained skips the throttle and leaves lastSoundPlay unchanged.
        soundPlayer(false, "Obtain", "");
        soundPlayer(true, itemType, "Up");
        
    }

    
    //doesnt check if can play here, done before calling it  
    private static void soundPlayer(bool isSpecific, string itemType, string motionType)
    {
        if (!isSpecific)
        {
            inspectSoundsBasic = RuntimeManager.CreateInstance(_inspectSoundsBasic);
            // The label joins item type and motion, so "ZoomIn" plus "" gives "ZoomIn".
            inspectSoundsBasic.setParameterByNameWithLabel("inspectSounds", itemType + motionType);
            inspectSoundsBasic.start();
            // Releasing right after start lets FMOD free the instance once it finishes, so the
            // fields hold only the latest instance.
            inspectSoundsBasic.release();
        }
        
        
        // The specific sound plays only if the studio system finds an event at that path for the
        // item type.
        if (isSpecific && RuntimeManager.StudioSystem.getEvent(("event:/SYSTEMS/Inspect" + itemType), out _) == FMOD.RESULT.OK)
        {
            _inspectSoundsSpecific = RuntimeManager.PathToEventReference("event:/SYSTEMS/Inspect" + itemType);
            inspectSoundsSpecific = RuntimeManager.CreateInstance(_inspectSoundsSpecific);
            inspectSoundsSpecific.setParameterByNameWithLabel("ItemInspectPreset", motionType);
            inspectSoundsSpecific.start();
            inspectSoundsSpecific.release();
        }
    }
}
