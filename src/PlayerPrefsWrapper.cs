using UnityEngine;

public static class PlayerPrefsWrapper
{
    /// <summary>
    /// 0 when the key was never set.
    /// </summary>
    public static int GetInt(string key)
    {
        return PlayerPrefs.GetInt(key, 0);
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    public static void Save()
    {
        PlayerPrefs.Save();
    }
}
