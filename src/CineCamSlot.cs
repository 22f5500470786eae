using UnityEngine;

// Marks a clickable collider inside a close-up view. InteractIndicator.SetupMissingInteractSlots
// places its indicator at InteractIndicatorPosition (the collider itself when null), and
// CrosshairAndCursor shows InteractType as the cursor while it is hovered.
public class CineCamSlot : MonoBehaviour
{
    public GameObject InteractIndicatorPosition;
    public InteractIndicator.InteractType InteractType = InteractIndicator.InteractType.Hand;
}
