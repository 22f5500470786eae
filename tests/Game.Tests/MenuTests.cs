using System;
using System.IO;
using System.Linq;
using GameHost;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Jobs A1-A10: the title menu, saving and loading, settings, key bindings, language, the esc menu
/// and the quit guard, run as the player runs them.
/// </summary>
public class MenuTests : IDisposable
{
    // Errors and exceptions the game logs during a test.
    readonly System.Collections.Generic.List<string> errors = new System.Collections.Generic.List<string>();
    public MenuTests() => Application.logMessageReceived += collect;
    public void Dispose() => Application.logMessageReceived -= collect;
    void collect(string message, string stack, LogType type)
    {
        if (type == LogType.Error || type == LogType.Exception) errors.Add(message);
    }

    static GameObject Find(string path) => Play.Find(path.StartsWith("/") ? path : Stage.EscMenu + path);
    static string Label(string path) => Find(path + "/Text").GetComponent<Text>().text;
    static bool Interactable(string path) => Find(path).GetComponent<Button>().interactable;
    static void Click(string path) => Play.Click(Find(path));

    /// <summary>
    /// A slot's metadata as the game writes it (only loading reads the rest).
    /// </summary>
    static void WriteSave(int slot, DateTime time, string version = "v0.1.6")
    {
        string dir = Path.Combine(Session.DataPath, "Saved Games", "Slot" + slot);
        Directory.CreateDirectory(dir);
        var meta = new SavedGameMetadata { Version = version, Name = "save " + slot, Scene = "main_scene", Zone = "landing", Time = new SerializableDateTime(time) };
        File.WriteAllText(Path.Combine(dir, "save_metadata.json"), JsonUtility.ToJson(meta, true));
        File.WriteAllBytes(Path.Combine(dir, "screen.png"), new Texture2D(320, 180).EncodeToPNG());
    }

    [Fact]
    public void A1_MenuStartsWithTextsContinueIntroAndGpuWarning()
    {
        SystemInfo.graphicsDeviceName = "NVIDIA GeForce RTX 3060";
        Session.Launch();
        Assert.Equal("Continue", Label("buttons/resume_button"));
        Assert.Equal("New game", Label("buttons/save_button"));
        var texts = Play.Find("/CANVAS").GetComponentsInChildren<Text>(true).Select(t => t.text)
            .Concat(Play.Find("/CANVAS").GetComponentsInChildren<TMPro.TMP_Text>(true).Select(t => t.text));
        Assert.DoesNotContain("Missing Translation", texts);
        Assert.False(Interactable("buttons/resume_button"));
        Assert.True(Play.Find("/CANVAS_mm_stuff").GetComponent<Animation>().IsPlaying("main_menu_intro"));
        Assert.False(Play.Find("/CANVAS/bad_pc_window").activeSelf);

        // Next launch: one save, and an Intel HD device gets the warning, which its button closes.
        WriteSave(1, DateTime.Now);
        SystemInfo.graphicsDeviceName = "Intel(R) HD Graphics 620";
        Session.Restart();
        SystemInfo.graphicsDeviceName = "Stand-in GPU";
        Assert.True(Interactable("buttons/resume_button"));
        Assert.True(Play.Find("/CANVAS/bad_pc_window").activeSelf);
        Play.Click("/CANVAS/bad_pc_window/popup_buttons/popup_button");
        Assert.False(Play.Find("/CANVAS/bad_pc_window").activeSelf);
        Assert.Empty(errors);
    }
}
