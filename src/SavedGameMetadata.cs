/*
 * Per-slot header stored in save_metadata.json and cached by Persistence; Printscreen is built
 * from screen.png and kept out of the JSON.
 */
using System;
using UnityEngine;

[Serializable]
public class SavedGameMetadata
{
    /// <summary>
    /// Compared with Persistence's VERSION; a mismatching save is deleted.
    /// </summary>
    public string Version;
    public string Name;
    public string Scene;
    public string Zone;
    public SerializableDateTime Time;
    [NonSerialized]
    public Sprite Printscreen;
    public bool FromCloud;
}
