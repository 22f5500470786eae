using UnityEngine;

// Read once by InteractIndicator.AddSlot. A positive RangeOverride replaces the dot and interact
// ranges of this slot; a nonzero AngleOverride replaces its dot angle.
public class RangeAngleOverride : MonoBehaviour
{
    public float RangeOverride;
    public float AngleOverride;
}
