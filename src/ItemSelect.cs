using UnityEngine;
using UnityEngine.UI;

// The held item is Inventory.CurrentItemId. "previous"/"next" (the scroll wheel) step through the
// items, wrapping, while no screen is open and the photo camera is down, since those use the same
// keys. The display /CANVAS/selected_item shows the held item's name and hides while nothing is
// held. With Config.DevModes.NoItemSelect every carried item counts (Inventory.HasItem), so
// selecting is off and the display hidden.
public static class ItemSelect
{
    private static GameObject display;
    private static Text itemName;

    public static void Start()
    {
        display = GOCache.Find("/CANVAS/selected_item");
        itemName = GOCache.Find("/CANVAS/selected_item/item_name").GetComponent<Text>();
        refresh();
    }

    public static void Update()
    {
        // Also picks up changes nobody reports here, such as a loaded inventory or the console
        // toggling NoItemSelect.
        refresh();

        if (Config.DevModes.NoItemSelect || Inventory.ItemCount < 2 || ScreenManager.SomethingActive || PhotoSystem.IsCameraOpen)
        {
            return;
        }

        // Shown once there is something to choose between; Tutorial ends it on previous/next and
        // never repeats it.
        Tutorial.ShowHint("select_scroll");

        if (InputManager.IsKeyPress("previous"))
        {
            SetItem(Helpers.Previous(Inventory.CurrentItemId, Inventory.ItemCount - 1));
        }
        else if (InputManager.IsKeyPress("next"))
        {
            SetItem(Helpers.Next(Inventory.CurrentItemId, Inventory.ItemCount - 1));
        }
    }

    // Inventory.Obtain inserts the new item at the selected index, so it is the held one now.
    public static void ItemAdded()
    {
        refresh();
    }

    public static void ItemRemoved()
    {
        refresh();
    }

    // Slots without an item are ignored.
    public static void SetItem(int slot)
    {
        if (Inventory.HasItemInSlot(slot))
        {
            Inventory.CurrentItemId = slot;
        }
        refresh();
    }

    private static void refresh()
    {
        bool holding = !Config.DevModes.NoItemSelect && Inventory.ItemCount > 0;
        if (display.activeSelf != holding)
        {
            display.SetActive(holding);
        }
        if (holding)
        {
            string item = Inventory.ActiveItem;
            // Same naming as the 3D inventory: the translation, else underscores become spaces.
            itemName.text = Texts.HasTranslation("item_names." + item) ? Texts.Get("item_names." + item) : item.Replace("_", " ");
        }
    }
}
