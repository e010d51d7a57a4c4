/*
 * A thin static wrapper that passes string reads, writes and saves straight to Unity PlayerPrefs;
 * GetString returns defvalue when the key is absent.
 */
using UnityEngine;

public static class QUARENEXPlayerPrefs
{

    public static string GetString(string key,string defvalue = null)
    {
        return PlayerPrefs.GetString(key,defvalue);
     }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }

    public static void Save()
    {
        PlayerPrefs.Save();
    }
}
