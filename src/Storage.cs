/*
 * Wraps PlayerPrefs with typed getters and setters, and caches best score, sound and vibration in
 * statics that Fetch reloads. Init grants the two starting skins.
 */
using UnityEngine;

public class Storage
{
    public static int sound = 1;
    public static int vibration = 1;

    public static int bestScore;

    public static void Init()
    {
        Save("Ball", true);
        Save("WhiteBall", true);

        Fetch();
    }

    public static void Save(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        Fetch();
    }

    public static void Save(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
        Fetch();
    }

    /// <summary>
    /// Stores 1 or 0; unlike the other overloads, it does not call Fetch.
    /// </summary>
    public static void Save(string key, bool value)
    {
        PlayerPrefs.SetInt(key, ((value) ? 1 : 0));

    }

    public static bool GetBool(string key)
    {
        // A missing key, or any stored value other than 1, reads as false.
        return (PlayerPrefs.GetInt(key, 0) == 1);
    }

    public static int GetInt(string key)
    {
        return PlayerPrefs.GetInt(key, 0);
    }

    public static string GetString(string key, string defVal = "")
    {
        return PlayerPrefs.GetString(key, defVal);
    }

    public static void Fetch()
    {
        bestScore = PlayerPrefs.GetInt("bestScore", 0);
        sound = PlayerPrefs.GetInt("sound", 1);
        vibration = PlayerPrefs.GetInt("vibration", 1);
    }
}
