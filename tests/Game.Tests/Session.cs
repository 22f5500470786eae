using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GameHost;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A launch of the game as a player starts it, from a fresh temp folder that holds its data and is
/// its working folder (the dev keys' captures go there): the process-wide
/// state a new process would not have is reset, the scenes are registered and the menu loads.
/// </summary>
public static class Session
{
    public static string DataPath { get; private set; }

    public static void Launch(string dataPath = null)
    {
        DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataPath);
        Directory.SetCurrentDirectory(DataPath);
        Application.dataPath = Path.Combine(DataPath, "Game_Data");
        Restart();
    }

    /// <summary>
    /// Quits and starts the game again on the same data folder, as a new process would.
    /// </summary>
    public static void Restart()
    {
        Application.persistentDataPath = DataPath;
        InputSystem.Reset();
        foreach (Type t in new[] { typeof(Persistence), typeof(MenuEventHandler) })
            t.GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        // A new process has no timeouts or tweens pending from the last run, a locked mouse and time at normal speed.
        foreach (var (t, list) in new[] { (typeof(Timeout), "pending"), (typeof(AnimController), "tweens") })
            ((System.Collections.IList)t.GetField(list, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        typeof(MainMenu).GetField("alreadyStarted", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        RagequitPreventer.QuitPermitted = false;
        typeof(FreeMouse).GetField("freeMouse", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        typeof(Application).GetProperty("HasQuit").SetValue(null, false);
        Time.timeScale = 1;
        FMODUnity.RuntimeManager.Started.Clear();
        Host.Start();
    }

    /// <summary>
    /// A new game as the player starts one: a launch, New game on the title menu, the load screen
    /// until it asks for a key, then a key.
    /// </summary>
    public static void NewGame()
    {
        Launch();
        EnterGame("save_button");
    }

    /// <summary>
    /// A new launch on the same data that continues from the newest save.
    /// </summary>
    public static void Continue()
    {
        Restart();
        EnterGame("resume_button");
    }

    /// <summary>
    /// Saves to a new slot through the esc menu.
    /// </summary>
    public static void SaveInEscMenu()
    {
        Play.Press("escmenu");
        Play.Wait(0.4f);
        Play.Click(Stage.EscMenu + "buttons/save_button");
        Play.Wait(0.4f);
        Play.Click(Stage.EscMenu + "save_load/bottom_buttons/save_button");
        Play.Wait(0.4f);
    }

    static void EnterGame(string menuButton)
    {
        Play.Click(Stage.EscMenu + "buttons/" + menuButton);
        ThroughLoadScreen();
    }

    /// <summary>
    /// Waits out a load screen until it asks for a key, then presses one.
    /// </summary>
    public static void ThroughLoadScreen()
    {
        Play.Wait(6.5f);
        Play.Key(Key.Space);
        Play.Frames(3);
    }
}

/// <summary>
/// A test class: it keeps the errors and exceptions the game logs during a test, with their stacks.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly List<string> errors = new List<string>();
    protected GameTest() => Application.logMessageReceived += Collect;
    public virtual void Dispose() => Application.logMessageReceived -= Collect;

    void Collect(string message, string stack, LogType type)
    {
        if (type == LogType.Error || type == LogType.Exception) errors.Add(message + "\n" + stack);
    }

    protected void NoErrors() => Assert.True(errors.Count == 0, string.Join("\n", errors));
}
