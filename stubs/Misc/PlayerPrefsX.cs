// Stand-in for PlayerPrefsX (the community ArrayPrefs2 script): bools kept as ints 1/0 in PlayerPrefs.
using UnityEngine;

public class PlayerPrefsX
{
    public static bool SetBool(string name, bool value)
    {
        PlayerPrefs.SetInt(name, value ? 1 : 0);
        return true;
    }

    public static bool GetBool(string name, bool defaultValue)
    {
        return PlayerPrefs.GetInt(name, defaultValue ? 1 : 0) == 1;
    }
}
