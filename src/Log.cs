using UnityEngine;

/// <summary>
/// The game's log levels, passed on to Unity's console.
/// </summary>
public static class Log
{
    public static void Error(string message) => Debug.LogError(message);

    public static void Warning(string message) => Debug.LogWarning(message);

    public static void Info(string message) => Debug.Log(message);

    /// <summary>
    /// Debug tracing; callers gate it themselves.
    /// </summary>
    public static void Verbose(string message) => Debug.Log(message);
}
