using UnityEngine;

/// <summary>
/// The game's log calls; a message is a string or an exception.
/// </summary>
public static class DebugLog
{
    public static void Log(object message)
    {
        Debug.Log(message);
    }

    public static void LogWarning(object message)
    {
        Debug.LogWarning(message);
    }

    public static void LogError(object message)
    {
        Debug.LogError(message);
    }
}
