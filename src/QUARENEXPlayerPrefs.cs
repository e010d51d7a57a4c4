using UnityEngine;

public static class QUARENEXPlayerPrefs
{

    public static string GetString(string key,string defvalue = null)
    {
        string res=null;
        res = PlayerPrefs.GetString(key,defvalue);
        return res;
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
