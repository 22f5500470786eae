/*
 * Drives the 3D inventory screen: a row of 15 slots, each holding one hidden model for every valid
 * item. Each slot shows the model for the item at that slot's index plus a developer paging
 * offset. Valid item names come from the children of slot 0's item container. SetActive opens and
 * closes the screen with animations and a camera priority change, and it is registered as a screen
 * consumer only in OldInventory mode. Pointer events on the slot colliders drive the hover name
 * and click-to-inspect through InspectHandler, and inspectExit restores state when an inspection
 * ends.
 */
using UnityEngine;
using UnityEngine.UI;
using Cinemachine;

using System.Collections.Generic;
using System.Linq;

public static class InventoryGUI {
  #region Constants
  private const int MAX_SLOT_NUM = 15;
  #endregion Constants

  #region Refs
  private static GameObject inventoryParent;
  private static GameObject equipButton;
  private static GameObject itemNameObject;
  /// <summary>
  /// One dictionary per slot, mapping an item name to that slot's model for the item; every slot
  /// needs a child for each name found under slot 0.
  /// </summary>
  private static List<Dictionary<string, GameObject>> slots;
  private static List<GameObject> inventorySlots;
  #endregion Refs

  #region Runtime
  private static bool active = false;
  /// <summary>
  /// Set for the frame in which an inspection ends, so the same free_mouse press does not also
  /// close the inventory.
  /// </summary>
  private static bool inspectExitFrame = false;
  public static List<string> validItems;
  /// <summary>
  /// The on-screen slot being inspected, or −1; lastInspectingSlot instead stores the inventory
  /// index with DEVitemOffset included.
  /// </summary>
  private static int inspectingSlot = -1;

  private static int closeAnimTimeout;
  private static int mouseOverTimeout;
  /// <summary>
  /// A paging offset, changed only with the console cheat and when more than 15 items are held.
  /// </summary>
  private static int DEVitemOffset = 0;
  private static int lastInspectingSlot = -1;
  #endregion Runtime

  #region Callbacks
  public static void Start() {
    slots = new List<Dictionary<string, GameObject>>();
    validItems = new List<string>();
    inventorySlots = new List<GameObject>();

    // Get valid items
    foreach(Transform t in GOFind("inventory_slots/inventory_slot_0/inventory_slot_item").transform) {
      validItems.Add(t.name);
    }

    for(int i = 0; i < MAX_SLOT_NUM; i++) {
      slots.Add(new Dictionary<string, GameObject>());
      foreach(string thing in validItems) {
        slots[i].Add(thing,
          GOFind(string.Format("inventory_slots/inventory_slot_{0}/inventory_slot_item/{1}", i, thing)));
      }
      inventorySlots.Add(GOFind(string.Format("inventory_slots/inventory_slot_{0}", i)));

      // Copied on each iteration so that each handler captures its own slot number rather than the
      // shared for-loop variable.
      int saveI = i;
      GOFind(string.Format("inventory_slots/inventory_slot_{0}/inventory_slot_collider", i)).GetComponent<ButtonEventProxy>().PointerEnter += () => mouseOver(saveI, true);
      GOFind(string.Format("inventory_slots/inventory_slot_{0}/inventory_slot_collider", i)).GetComponent<ButtonEventProxy>().PointerExit += () => mouseOver(saveI, false);
      GOFind(string.Format("inventory_slots/inventory_slot_{0}/inventory_slot_collider", i)).GetComponent<ButtonEventProxy>().PointerDown += () => click(saveI);
    }

    foreach(Transform t in GOFind("inventory_exit_colliders").transform) {
      t.GetComponent<ButtonEventProxy>().PointerClick += exitClicked;
    }

    inventoryParent = GOFind("");
    inventoryParent.SetActive(false);

    equipButton = GOCache.Find("/CANVAS/select_item_gui");
    GOCache.Find("/CANVAS/select_item_gui/pickup_button").GetComponent<Button>().onClick.AddListener(ScreenManager.RequestBackground);
    equipButton.SetActive(false);

    itemNameObject = GOCache.Find("/CANVAS/inventory_item_name");
    itemNameObject.SetActive(false);

    inspectingSlot = -1;
    lastInspectingSlot = -1;

    // Inspect takes priority over inventory
    if(Config.DevModes.OldInventory) {
      ScreenManager.NewScreenConsumer("inventory", SetActive);
    }
  }

  private static bool SetActive(bool value) {
    // Returns false while flying, and also when opening while the mover reports no ground contact;
    // closing is still allowed in the air.
    if(QHelpers.Player.GetComponent<FreeFlight>() && QHelpers.Player.GetComponent<FreeFlight>().Flying) { return false; }
    if(value && !QHelpers.Player.GetComponent<CMF.Mover>().IsGrounded()) { return false; }
    QHelpers.Player.GetComponent<Rigidbody>().isKinematic = value;

    // If something lies within 0.3 units along the player ray, the player is pushed back by a
    // tenth of the camera's forward vector flattened onto the horizontal plane.
    if(Physics.Raycast(Raycaster.PlayerRay(), 0.3f)) {
      QHelpers.Player.transform.position -= Vector3.ProjectOnPlane(QHelpers.MainCamera.transform.forward, Vector3.up) / 10;
    }

    active = value;
    // Cancelling the pending hide means that reopening within 0.33 s is not undone by the close
    // timer.
    Timeout.CancelTimeout(closeAnimTimeout);

    if(active) {
      inventoryParent.SetActive(true);

      Helpers.PlayForward(inventoryParent.GetComponent<Animation>());
      foreach(GameObject t in inventorySlots) {
        Helpers.PlayForward(t.GetComponent<Animation>());
      }

      setup();
    } else {
      Helpers.PlayReverse(inventoryParent.GetComponent<Animation>());
      foreach(GameObject t in inventorySlots) {
        Helpers.PlayReverse(t.GetComponent<Animation>());
      }

      closeAnimTimeout = Timeout.SetTimeout(0.33f, () => inventoryParent.SetActive(false));

      if(!nothingIsInspected) {
        currentlyInspectingObject.GetComponent<InspectHandler>().ForceStop();
      }


      // Closing after an inspection makes that item the selected one, using the offset-inclusive
      // index.
      if(lastInspectingSlot != -1) {
        ItemSelect.SetItem(lastInspectingSlot);
        lastInspectingSlot = -1;
      }
    }

    // Priority 7 while open makes the inventory virtual camera win over lower-priority cameras; 0
    // gives control back to them.
    QHelpers.HeadBobContainer.transform
      .Find("inventory_camera_VC").GetComponent<CinemachineVirtualCamera>().Priority = active ? 7 : 0;
    CMF.AnimationControl.OutsideBob(value ? "INVENTORY_BOB" : "REVERSE_INVENTORY_BOB");

    IngameMenu.SetMenu(value, "inventory");
    return true;
  }

  public static void Update() {
    if(!active) { return; }

    if(InputManager.IsKeyPress("free_mouse") && !inspectExitFrame) {
      ScreenManager.RequestBackground("inventory");
    }

    inspectExitFrame = false;
    // Each press pages by 5 items: previous raises the offset, and next lowers it with a floor of
    // 0.
    if(nothingIsInspected && Config.Cheats.Console && Inventory.ItemCount > MAX_SLOT_NUM) {
      if(InputManager.IsKeyPress("previous")) {
        DEVitemOffset += 5;
        setup();
      }
      if(InputManager.IsKeyPress("next")) {
        DEVitemOffset -= 5;
        if(DEVitemOffset < 0) { DEVitemOffset = 0; }
        setup();
      }
    }

    CineManager.Raycast(true);
  }
  #endregion Callbacks

  #region Internals
  private static void setup() {
    for(int i = 0; i < MAX_SLOT_NUM; i++) {
      foreach(string thing in validItems) {
        // A slot's model for an item is active only when that slot is filled with exactly that
        // item.
        slots[i][thing].SetActive(
          hasObjectInSlot(i) &&
          Inventory.ItemInSlot(i + DEVitemOffset) == thing
        );
        if(slots[i][thing].activeSelf && slots[i][thing].transform.GetChild(0).GetComponent<Collider>() != null) {
          // Shown models keep their first child's collider off; click turns it on for the
          // inspection.
          slots[i][thing].transform.GetChild(0).GetComponent<Collider>().enabled = false;
        }
      }
    }
  }

  private static void exitClicked() {
    if(nothingIsInspected) {
      ScreenManager.RequestBackground("inventory");
    } else {
      currentlyInspectingObject.GetComponent<InspectHandler>().FadeBack();
    }
  }

  private static void mouseOver(int slot, bool over) {
    Animation slotAnimation = GOFind(string.Format("inventory_slots/inventory_slot_{0}", slot)).GetComponent<Animation>();

    if(inspectingSlot != -1) { return; }

    if(!over) { Timeout.CancelTimeout(mouseOverTimeout); }
    if(over && hasObjectInSlot(slot)) {
      itemNameObject.SetActive(true);
      itemNameObject.GetComponent<Text>().text = itemDisplayName(objectInSlot(slot).name);
    } else {
      itemNameObject.SetActive(false);
    }

    // If the hovered model is still fading, the hover is retried next frame while the pointer
    // stays over it; a pointer exit cancels that retry above.
    if(hasObjectInSlot(slot) && objectInSlot(slot).GetComponent<InspectHandler>().isFading) {
      if(over) {
        mouseOverTimeout = Timeout.NextFrame(() => mouseOver(slot, over));
      }
      return;
    }

    SoundManager.Play("event:/SOUND FX/Buttons/MouseOver");
    Helpers.ForwardReverse(slotAnimation, "inventory_slot_select", over);
  }

  private static void click(int slot) {
    if(inspectingSlot != -1 || !active) { return; }

    // The hover highlight is reversed even for an empty slot, before returning.
    Helpers.PlayReverse(GOFind(string.Format("inventory_slots/inventory_slot_{0}", slot)).GetComponent<Animation>(), "inventory_slot_select");

    if(!hasObjectInSlot(slot)) { return; }

    GameObject currentObject = objectInSlot(slot);

    currentObject.GetComponent<InspectHandler>().Clicked();
    if(currentObject.transform.GetChild(0).GetComponent<Collider>() != null) {
      currentObject.transform.GetChild(0).GetComponent<Collider>().enabled = true;
    }

    inspectingSlot = slot;
    // Subscribed on each click and removed in inspectExit, so each inspection has a single
    // handler.
    currentObject.GetComponent<InspectHandler>().Exiting += inspectExit;
    AnimController.Animation(0.1f, (v) => {
      currentObject.GetComponent<InspectHandler>().ForceResetTarget();
    });

    lastInspectingSlot = slot + DEVitemOffset;

    equipButton.SetActive(true);

    itemNameObject.SetActive(true);
    itemNameObject.GetComponent<Text>().text = itemDisplayName(objectInSlot(slot).name);

    SoundManager.Play("event:/SOUND FX/Buttons/MouseDown");
  }

  private static void inspectExit() {
    if(nothingIsInspected) { return; }

    GameObject inspected = currentlyInspectingObject;

    inspected.GetComponent<InspectHandler>().Exiting -= inspectExit;

    if(inspected.transform.GetChild(0).GetComponent<Collider>() != null) {
      inspected.transform.GetChild(0).GetComponent<Collider>().enabled = false;
    }
    // When the inspection ended on an escmenu key press, it is also force-stopped.
    if(InputManager.IsKeyPress("escmenu")) {
      inspected.GetComponent<InspectHandler>().ForceStop();
    }
    equipButton.SetActive(false);
    itemNameObject.SetActive(false);
    inspectingSlot = -1;
    inspectExitFrame = true;
  }
  #endregion Internals

  #region Getters
  private static GameObject currentlyInspectingObject {
    get { return objectInSlot(inspectingSlot); }
  }

  private static GameObject objectInSlot(int slot) {
    // The slot shows the item at its index plus the developer offset, which must be below
    // Inventory.ItemCount.
    return slots[slot][Inventory.ItemInSlot(slot + DEVitemOffset)];
  }

  private static bool hasObjectInSlot(int slot) {
    return Inventory.HasItemInSlot(slot + DEVitemOffset);
  }

  private static string itemDisplayName(string item) {
    // Without a translation, the raw name is shown with underscores as spaces, e.g. "red_key"
    // becomes "red key".
    return Texts.HasTranslation("item_names." + item) ? Texts.Get("item_names." + item) : item.Replace("_", " ");
  }

  private static bool nothingIsInspected {
    get { return inspectingSlot == -1; }
  }

  public static bool IsValidItem(string name) {
    return validItems.Contains(name);
  }

  private static GameObject GOFind(string path) {
    return GOCache.Find("/PLAYER/CameraRoot/CameraControls/camera_bob_container/3D_CANVAS/inventory/" + path);
  }

  /// <summary>
  /// Returns one model per slot, 15 in all, in slot order.
  /// </summary>
  public static List<GameObject> GetAllObjectsFor(string item) {
    List<GameObject> list = new List<GameObject>();
    foreach(Dictionary<string, GameObject> slot in slots) {
      list.Add(slot[item]);
    }

    return list;
  }

  public static void DisableBackgroundForPhoto(bool disable) {
    for(int i = 0; i < MAX_SLOT_NUM; i++) {
      // Hides or shows each filled slot's model except the one being inspected.
      if(i == inspectingSlot || !hasObjectInSlot(i)) { continue; }
      objectInSlot(i).SetActive(!disable);
    }
  }
  #endregion Getters
}
