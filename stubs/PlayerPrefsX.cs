// Stand-in for the PlayerPrefsX plug-in: bools and arrays kept in PlayerPrefs, an array as one
// string of values; one stored shorter than the size asked for is padded with the default.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class PlayerPrefsX
{
    public static bool GetBool(string key, bool defaultValue = false)
    {
        return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetInt(key) == 1 : defaultValue;
    }

    public static void SetBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }

    static T[] GetArray<T>(string key, T defaultValue, int size, Func<string, T> parse)
    {
        T[] stored = PlayerPrefs.HasKey(key) ? PlayerPrefs.GetString(key).Split('|').Select(parse).ToArray() : new T[0];
        // Pads a stored array that is too short. The plug-in returns a stored array as it is.
        return stored.Concat(Enumerable.Repeat(defaultValue, Math.Max(0, size - stored.Length))).ToArray();
    }

    static void SetArray<T>(string key, T[] values, Func<T, string> format)
    {
        PlayerPrefs.SetString(key, string.Join("|", values.Select(format)));
    }

    public static int[] GetIntArray(string key, int defaultValue, int size) { return GetArray(key, defaultValue, size, int.Parse); }
    public static void SetIntArray(string key, int[] values) { SetArray(key, values, v => v.ToString()); }
    public static float[] GetFloatArray(string key, float defaultValue, int size) { return GetArray(key, defaultValue, size, s => float.Parse(s, CultureInfo.InvariantCulture)); }
    public static void SetFloatArray(string key, float[] values) { SetArray(key, values, v => v.ToString("R", CultureInfo.InvariantCulture)); }
    public static bool[] GetBoolArray(string key, bool defaultValue, int size) { return GetArray(key, defaultValue, size, s => s == "1"); }
    public static void SetBoolArray(string key, bool[] values) { SetArray(key, values, v => v ? "1" : "0"); }
}
