/*
 * Base class for puzzles held by PuzzleManager. It keeps the saved completed flag, the list of
 * items placed inside the puzzle, and the autosave that completion triggers; subclasses override
 * Update and LoadState.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Puzzle
{
    [SerializeField] protected bool completed;
    [System.NonSerialized]
    public List<string> ItemsInside = new List<string>();
    /// <summary>
    /// Delay used for the next completion autosave only; saveChanges resets it to 1.
    /// </summary>
    private float saveIconDelay = 1.5f;

    public virtual void Update()
    {
    }

    protected void ItemInside(string item, bool inventoryInteraction = false)
    {
        ItemsInside.Add(item);
        if (inventoryInteraction)
        {
            Inventory.RemoveItem(item);
        }
    }

    protected void ItemReobtained(string item, bool inventoryInteraction = false)
    {
        // List.Remove drops only the first matching entry.
        ItemsInside.Remove(item);
        if (inventoryInteraction)
        {
            Inventory.Obtain(item);
        }
    }

    protected void DelaySaveIcon(float time)
    {
        saveIconDelay = time;
    }

    protected void PuzzleCompleted(bool resetItems = true)
    {
        completed = true;
        if (resetItems)
        {
            ItemsInside.Clear();
        }

        saveChanges();
    }

    void saveChanges()
    {
        Persistence.GetInstance.Autosave(saveIconDelay);
        saveIconDelay = 1f;
    }

    public bool IsCompleted => completed;

    public virtual void LoadState()
    {
    }
}
