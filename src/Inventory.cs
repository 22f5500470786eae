/*
 * Holds the collected item names in an ordered list with a selected index, where −1 means nothing
 * is selected. Obtaining an item inserts it at the selection, and removal pulls the selection back
 * into range. Save and load pass the list and the index through InventoryDTO.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public static class Inventory {
  private static List<string> items;
  public static int CurrentItemId;

  public static void Start() {
    items = new List<string>();
    CurrentItemId = -1;
  }

  public static void Obtain(string item) {
    if(! InventoryGUI.IsValidItem(item)) {
      throw new Exception("Trying to pick up non-existing item: " + item);
    }
    if(items.Contains(item)) { return; }
    if(CurrentItemId == -1) {
      CurrentItemId = 0;
    }
    // New items go in at the selected index and push later items to the right; with nothing held,
    // index 0 is selected first. Duplicates are ignored and invalid names throw.
    items.Insert(CurrentItemId, item);
    ItemSelect.ItemAdded();
    Tutorial.ShowHint("inventory");
    GOCache.Find("/CANVAS/pickup_notification").GetComponent<Animation>().Play();
  }

  public static void Obtain(GameObject obtainable) {
    obtainable.SetActive(false);
    Obtain(obtainable.GetComponent<Obtainable>().Name);
  }

  public static bool HasItem(string name) {
    if(Config.DevModes.NoItemSelect) {
      return items.Contains(name);
    } else {
      // Outside NoItemSelect mode, an item counts only when it is the one currently selected.
      return HasItemInSlot(CurrentItemId) && ItemInSlot(CurrentItemId) == name;
    }
  }

  public static bool HasItemAnywhere(string name) {
    return items.Contains(name);
  }

  public static string ActiveItem {
    get { return items.Count == 0 ? "" : ItemInSlot(CurrentItemId); }
  }

  public static void RemoveItem(string name) {
    if(items.Contains(name)) {
      items.Remove(name);
    }
    // Keeps the selection in range: with 3 items and index 2, removing one leaves 2 items and
    // index 1. If the list becomes empty, the index stays unchanged.
    if(CurrentItemId >= ItemCount && ItemCount > 0) {
      CurrentItemId--;
    }
    ItemSelect.ItemRemoved();
  }

  public static bool TryRemoveItem(string name) {
    if(HasItem(name)) {
      RemoveItem(name);
      return true;
    }
    return false;
  }

  public static bool HasItemInSlot(int slot) {
    return slot != -1 && items.Count > slot;
  }

  public static string ItemInSlot(int slot) {
    return items[slot];
  }

  public static int ItemCount {
    get { return items.Count; }
  }

  #region SaveLoad

  public static InventoryDTO SaveGame() {
    // The items returned by PuzzleManager.AllInsideIntems are saved after the held ones.
    return new InventoryDTO() {
      Items = Enumerable.Concat(items, PuzzleManager.AllInsideIntems()).ToList(),
      CurrentItemId = CurrentItemId
    };
  }

  public static void LoadGame(InventoryDTO dto) {
    items = dto.Items;
    CurrentItemId = dto.CurrentItemId;
  }

  #endregion
}

[Serializable]
public class InventoryDTO {
  public List<string> Items;
  public int CurrentItemId;
}
