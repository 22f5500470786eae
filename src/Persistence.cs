/*
 * Saves and loads game state in numbered slot folders. Each save writes a metadata JSON, a full
 * state JSON gathered from each subsystem's SaveGame, and a small PNG screenshot; metadata and
 * screenshot are then cached in a dictionary keyed by slot. Loading spans a scene change:
 * LoadGameOnNewScene or LoadReaderOnNewScene records what to load, and Start, run in the new
 * scene, reads it and hands each part to its subsystem's LoadGame. Slot 0 is used by Autosave,
 * while quick and chapter saves take one more than the highest slot.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cinemachine.PostFX;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class Persistence
{
    // VARIABLES

    private const string VERSION = "v0.1.6";
    /// <summary>
    /// Screenshot size, used both to capture the image and to build the cached Sprite.
    /// </summary>
    private const int PRINTSCREEN_WIDTH = 320;
    private const int PRINTSCREEN_HEIGHT = 180;
    /// <summary>
    /// -1 means no slot is waiting to be loaded.
    /// </summary>
    private int slotToLoad = -1;

    private string readerToLoad;
    private Dictionary<int, SavedGameMetadata> savedGames;

    private static Persistence instance;
    public static Persistence GetInstance
    {
        get
        {
            // Created on first access and reused afterwards, so pending load requests survive a
            // scene change.
            return instance ?? (instance = new Persistence());
        }
    }
    public bool LoadedGame { get; private set; }

    // METHODS
    public void LoadGameOnNewScene(int slot)
    {
        slotToLoad = slot;
        LoadedGame = true;
        // savedGames must already be cached and hold the slot, or the indexer throws.
        LoadScene.Load(savedGames[slot].Scene);
    }

    public void LoadReaderOnNewScene(string reader)
    {
        readerToLoad = reader;
    }

    public void LoadLatestSave()
    {
        // Orders entries by saved Time and takes the last key; on an empty cache Last throws.
        LoadGameOnNewScene(savedGames.OrderBy(save => save.Value.Time).Last().Key);
    }

    public void StartNewGame()
    {
        LoadedGame = false;
    }

    public void Start()
    {
        CacheSavedGames();

        // Set again here, so a scene started with nothing pending counts as a new game.
        LoadedGame = slotToLoad != -1 || readerToLoad != null;

        if(slotToLoad != -1)
        {
            // Cleared after loading so a later scene change does not reload the same slot.
            loadGame(File.ReadAllText(pathForSlot(slotToLoad)), pathForDirectory(slotToLoad));
            slotToLoad = -1;
        }
        else if (readerToLoad != null) 
        {
            // Here the reader string is the save JSON itself; the slot path is built from
            // slotToLoad, which is -1 in this branch.
            loadGame(readerToLoad, pathForDirectory(slotToLoad));
            readerToLoad = null;
        }

    }

    public void SaveGame(int slot, string name, bool saveIcon = true)
    {
        // The slot folder must exist before any of the three files below are written.
        createDirectoryIfNecessary(pathForDirectory(slot));

        SavedGameMetadata gameMetadata = new SavedGameMetadata
        {
            Version = VERSION,
            Name = name,
            Scene = SceneManager.GetActiveScene().name,
            Time = new SerializableDateTime(DateTime.Now),
            Zone = "landing",
            FromCloud = false,
        };

        File.WriteAllText(pathForMetadata(slot), JsonUtility.ToJson(gameMetadata, true));


        SavedGame savedGame = new SavedGame
        {
            Player = PlayerControl.SaveGame(),
            Inventory = Inventory.SaveGame(),
            PuzzleManager = PuzzleManager.SaveGame(),
            TriggerPersistence = TriggerPersistence.SaveGame(),
            ObtainablePersistence = ObtainablePersistence.SaveGame(),
            PhotoSystem = GOCache.Find("/ABEL_PHOTOGRAPHY").GetComponent<PhotoSystem>().SaveGame(parentFolderPath(), pathForDirectory(slot)),
            Tutorial = Tutorial.SaveGame(),
            GameState = GameManager.SaveGame(),
            ProgressHints = ProgressHints.SaveGame(),
        };
        File.WriteAllText(pathForSlot(slot), JsonUtility.ToJson(savedGame, true));

        File.WriteAllBytes(pathForPrintscreen(slot), createPrintscreenPNG());


        // Re-reads the files just written so the cache holds the new entry and screenshot without
        // a full rescan.
        cacheSingleSlot(slot);

        if(saveIcon)
        {
            playSaveIcon(0);
        }

    }

    private void loadGame(string json, string slotPath)
    {
        try
        {
            // If any step throws, the error is logged and the remaining steps are skipped, leaving
            // the subsystems before it already loaded.
            SavedGame savedGame = JsonUtility.FromJson<SavedGame>(json);

            PlayerControl.LoadGame(savedGame.Player);
            Inventory.LoadGame(savedGame.Inventory);
            TriggerPersistence.LoadGame(savedGame.TriggerPersistence);
            ObtainablePersistence.LoadGame(savedGame.ObtainablePersistence);
            GOCache.Find("/ABEL_PHOTOGRAPHY").GetComponent<PhotoSystem>().LoadGame(savedGame.PhotoSystem, parentFolderPath(), slotPath);
            Tutorial.LoadGame(savedGame.Tutorial);
            GameManager.LoadGame(savedGame.GameState);
            PuzzleManager.LoadGame(savedGame.PuzzleManager);
            ProgressHints.LoadGame(savedGame.ProgressHints);
        }
        catch (Exception e)
        {
            Log.Error("Error while loading saved game: " + e.Message + "\n" + e.StackTrace);
        }
    }

    private byte[] createPrintscreenPNG()
    {
        RenderTexture rt = new RenderTexture(PRINTSCREEN_WIDTH, PRINTSCREEN_HEIGHT, 24);
        // Depth of field on the escmenu camera is off during the capture and switched back on
        // after it.
        QHelpers.MainVirtualCamera.transform.parent.Find("escmenu_camera_VC").GetComponent<CinemachinePostProcessing>().m_Profile.GetSetting<DepthOfField>().active = false;
        Camera camera = QHelpers.MainCamera.GetComponent<Camera>();
        camera.targetTexture = rt;
        Texture2D screenShot = new Texture2D(PRINTSCREEN_WIDTH, PRINTSCREEN_HEIGHT, TextureFormat.RGB24, false);
        // ReadPixels copies from the active render texture, so rt is made active after rendering,
        // and both targets are cleared afterwards so the camera draws to screen again.
        camera.Render();
        RenderTexture.active = rt;
        screenShot.ReadPixels(new Rect(0, 0, PRINTSCREEN_WIDTH, PRINTSCREEN_HEIGHT), 0, 0);
        camera.targetTexture = null;
        RenderTexture.active = null;

        QHelpers.MainVirtualCamera.transform.parent.Find("escmenu_camera_VC").GetComponent<CinemachinePostProcessing>().m_Profile.GetSetting<DepthOfField>().active = true;
        byte[] png = screenShot.EncodeToPNG();
        // Both textures serve this capture alone, so they are freed once it is encoded.
        UnityEngine.Object.Destroy(rt);
        UnityEngine.Object.Destroy(screenShot);
        return png;
    }

    public Dictionary<int, SavedGameMetadata> GetCachedSaves()
    {
        CacheSavedGames();
        return savedGames;
    }

    public bool HasAnySavedGame
    {
        get { return savedGames.Count > 0; }
    }

    public void CacheSavedGames()
    {
        // The disk is scanned only once; after that the cache is kept current by cacheSingleSlot
        // and DeleteSavedGame.
        if (savedGames != null) return;

        createDirectoryIfNecessary(parentFolderPath());
        savedGames = new Dictionary<int, SavedGameMetadata>();
        string[] slotFolders = Directory.GetDirectories(parentFolderPath());

        foreach (string folder in slotFolders)
        {
            // Strips the parent path, separators and "Slot" from each folder, e.g. ".../Saved
            // Games/Slot3" becomes "3"; folders that don't parse are skipped.
            if (int.TryParse(folder.Replace(parentFolderPath(), "").Replace(Path.DirectorySeparatorChar.ToString(), "").Replace(Path.AltDirectorySeparatorChar.ToString(), "").Replace("Slot", ""), out int slot))
            {
                cacheSingleSlot(slot);
            }
        }
    }

    private void cacheSingleSlot(int slot)
    {
        try
        {
            SavedGameMetadata metadata = JsonUtility.FromJson<SavedGameMetadata>(File.ReadAllText(pathForMetadata(slot)));

            // A save from another version is removed from disk and cache instead of being listed.
            if (metadata.Version != VERSION)
            {
                Log.Warning("File version mismatch on save " + slot + ". Removing savefile. (This should not happen outside development)");
                DeleteSavedGame(slot);
                return;
            }

            // Replacing the entry lets a re-save of an existing slot update it without Add
            // throwing.
            if (savedGames.ContainsKey(slot))
            {
                savedGames.Remove(slot);
            }
            savedGames.Add(slot, metadata);

            byte[] imageBytes = File.ReadAllBytes(pathForPrintscreen(slot));
            // LoadImage replaces the texture's contents and size with the PNG's.
            Texture2D printscreenTexture = new Texture2D(PRINTSCREEN_WIDTH, PRINTSCREEN_HEIGHT, TextureFormat.RGB24, true);
            printscreenTexture.LoadImage(imageBytes);
            savedGames[slot].Printscreen = Sprite.Create(printscreenTexture, new Rect(0, 0, PRINTSCREEN_WIDTH, PRINTSCREEN_HEIGHT), new Vector2(0.5f, 0.5f));

        }
        catch (Exception e)
        {
            // If the screenshot is missing, the metadata is already in the cache but has no
            // Printscreen.
            Log.Error("Error while caching saved game " + slot + ": " + e.Message + "\n" + e.StackTrace);
        }
    }

    public void DeleteSavedGame(int slot)
    {
        if (Directory.Exists(pathForDirectory(slot)))
        {
            Directory.Delete(pathForDirectory(slot), true);
        }
        // Removing a slot that isn't cached does nothing.
        savedGames.Remove(slot);
    }

    public void Autosave(float delay = 0)
    {
        if (Config.DevModes.TrailerMode) return;

        // The icon is suppressed in SaveGame so playSaveIcon can show it after the given delay.
        SaveGame(0, Texts.Get("miscellaneous.autosave") + " - " + DateTime.Now.ToString("dd/MM/yyyy HH:mm"), false);
        playSaveIcon(delay);
    }

    public void Quicksave()
    {
        // E.g. slots 0, 2 and 5 give a new slot 6.
        SaveGame(maxKey()+1, Texts.Get("miscellaneous.quicksave") + " - " + DateTime.Now.ToString("dd/MM/yyyy HH:mm"));
    }

    public void ChapterSave(string chapterKey, float delay = 0)
    {
        SaveGame(maxKey()+1, Texts.Get("miscellaneous.autosave") + " - " + Texts.Get("chapter_autosaves." + chapterKey), false);
        playSaveIcon(delay);
    }

    private void createDirectoryIfNecessary(string path)
    {
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
    }

    private void playSaveIcon(float delay)
    {
        Timeout.SetTimeout(delay, () =>
        {
            // Shows the save notification by activating the first child of its canvas object.
            GOCache.Find("/CANVAS/save_notification").transform.GetChild(0).gameObject.SetActive(true);
        });
    }

    /// <summary>
    /// With no saves it is 0, the autosave's slot, so the first new slot is 1 as in the save menu.
    /// </summary>
    private int maxKey()
    {
        return savedGames.Keys.DefaultIfEmpty(0).Max();
    }

    /// <summary>
    /// Layout: persistentDataPath/Saved Games/SlotN/ holding prirerex_save.json, save_metadata.json
    /// and screen.png.
    /// </summary>
    public string parentFolderPath() { return Application.persistentDataPath + "/Saved Games"; }
    private string pathForDirectory(int slot) { return parentFolderPath() + "/Slot" + slot; }
    private string pathForPrintscreen(int slot) { return pathForDirectory(slot) + "/screen.png"; }
    private string pathForSlot(int slot) { return pathForDirectory(slot) + "/prirerex_save.json"; }
    private string pathForMetadata(int slot) { return pathForDirectory(slot) + "/save_metadata.json"; }
}
