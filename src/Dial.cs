/*
 * Drives a numbered dial whose turning is one looping animation clip. Start adds a Pause event at
 * each number's position and freezes the clip at the current number. Clicked steps the number and
 * sets the clip speed to +1 or -1 so it turns toward a neighbour. Correct compares the number with
 * the target.
 */
using UnityEngine;
using static Helpers;

public class Dial : PuzzlePart
{
    public int NumbersCount;
    public Collider Collider;
    private Animation anim;

    private void Start()
    {
        anim = GetComponent<Animation>();
        initAnimEvents();
        setPosition();

        // Falls back to this object's own collider when none is assigned; the next line
        // dereferences Collider, so one of the two must exist.
        if (Collider == null && GetComponent<Collider>() != null) Collider = GetComponent<Collider>();
        DragManager.AddSlot(Collider.gameObject, Clicked);
    }

    public void Clicked(bool up)
    {
        // A non-zero speed means the dial is still turning, so clicks are ignored until it has
        // stopped again.
        if (DefaultState(anim).speed != 0) return;

        SoundManager.Play("event:/SOUND FX/Animations/Reusable/Dial Lock Click", gameObject);

        if (up)
        {
            Decrease(ref CurrentNumber, NumbersCount - 1);
            DefaultState(anim).speed = -1;
        }
        else
        {
            Increase(ref CurrentNumber, NumbersCount - 1);
            DefaultState(anim).speed = 1;
        }

        Timeout.SetTimeout(0.1f, Changed);
    }

    public override bool Correct()
    {
        return CurrentNumber == CorrectNumber;
    }

    private void initAnimEvents()
    {
        anim.wrapMode = WrapMode.Loop;
        gameObject.AddComponent<AnimationPauser>().IgnoreNextSignal();
        AnimationClip clip = DefaultState(anim).clip;
        // A clip that already carries Pause events is left unchanged, so the events are never
        // added twice.
        foreach (AnimationEvent e in clip.events)
            if (e.functionName == "Pause")
                return;
        for (int i = 0; i < NumbersCount; i++)
        {
            AnimationEvent e = new AnimationEvent();
            // Example: with 10 numbers and a 2 s clip, events sit at 0, 0.2, ... 1.8 s;
            // CurrentNumber 3 then starts at 0.6 s.
            e.time = i * (DefaultState(anim).length / NumbersCount);
            e.functionName = "Pause";
            clip.AddEvent(e);
        }
    }

    private void setPosition()
    {
        DefaultState(anim).time = CurrentNumber * (DefaultState(anim).length / NumbersCount);
        DefaultState(anim).speed = 0;
        anim.Play();
    }
}
