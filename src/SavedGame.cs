using System;

/// <summary>
/// Root of prirerex_save.json. Each field is filled by the matching SaveGame call and read back by
/// its LoadGame.
/// </summary>
[Serializable]
public class SavedGame
{
    // VARIABLES
    public PlayerDTO Player;
    public InventoryDTO Inventory;
    public TriggerPersistenceDTO TriggerPersistence;
    public ObtainablePersistenceDTO ObtainablePersistence;
    public PhotoSystemDTO PhotoSystem;
    public TutorialDTO Tutorial;
    public ProgressHintsDTO ProgressHints;
    public GameStateDTO GameState;
    public PuzzleManagerDTO PuzzleManager;
}
