using UnityEngine;

// An object that is picked up into the inventory as the item Name, by interacting with it or by
// code calling Clicked. It stays clickable after code shows it again (the vending machine reuses
// its snack).
public class Obtainable : MonoBehaviour
{
    public string Name;
    public event ParamlessFunction PickedUp;

    void Start()
    {
        // A disabled Obtainable shows no indicator and cannot be taken by the player.
        InteractionManager.AddSlot(gameObject, () => { if (enabled) Clicked(); });
        InteractIndicator.AddSlot(gameObject, null, InteractIndicator.InteractType.Pickup);
    }

    public void Clicked()
    {
        // An inspectable object is inspected right after it is taken (by its own click slot or by
        // the caller), so it is hidden when that inspection ends instead of at once.
        InspectHandler inspect = GetComponent<InspectHandler>();
        if (inspect)
        {
            Inventory.Obtain(Name);
            inspect.Exiting -= hideAfterInspect;
            inspect.Exiting += hideAfterInspect;
        }
        else
        {
            Inventory.Obtain(gameObject);
        }

        // Recorded before PickedUp, because a listener may complete a puzzle, which saves at once.
        ObtainablePersistence.IAmObtained(Helpers.FullPath(gameObject));
        PickedUp?.Invoke();
    }

    void hideAfterInspect()
    {
        GetComponent<InspectHandler>().Exiting -= hideAfterInspect;
        gameObject.SetActive(false);
    }
}
