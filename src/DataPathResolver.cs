/*
 * Reads Unity's persistent data directory from Application on every access.
 */
using UnityEngine;

public static class DataPathResolver
{
    public static string persistentDataPath
    {
        get { return Application.persistentDataPath; }
    }
}
