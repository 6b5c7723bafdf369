using UnityEngine;

/// <summary>
/// Settings kept across starts, in the player preferences.
/// </summary>
public static class Configuration
{
    public static string GetValue(string key)
    {
        return PlayerPrefs.GetString(key, string.Empty);
    }

    public static void SetValue(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }

    public static bool GetBool(string key)
    {
        bool value;
        return bool.TryParse(GetValue(key), out value) && value;
    }
}
