/*
 * Thin wrappers over PlayerPrefs that supply defaults: 0 for ints and an empty string for strings.
 */
using UnityEngine;

/// <summary>
/// The game's stored values, kept in PlayerPrefs; booleans are stored as 0 or 1.
/// </summary>
public static class Prefs
{
	public static int GetInt(string key, int defaultValue = 0)
	{
		return PlayerPrefs.GetInt(key, defaultValue);
	}

	public static void SetInt(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
	}

	public static string GetString(string key, string defaultValue = "")
	{
		return PlayerPrefs.GetString(key, defaultValue);
	}

	public static void SetString(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
	}

	public static bool GetBool(string key)
	{
		// A missing key reads as 0, and any stored value other than 1 reads as false.
		return PlayerPrefs.GetInt(key, 0) == 1;
	}

	public static void SetBool(string key, bool value)
	{
		PlayerPrefs.SetInt(key, value ? 1 : 0);
	}

	public static bool HasKey(string key)
	{
		return PlayerPrefs.HasKey(key);
	}

	public static void DeleteKey(string key)
	{
		PlayerPrefs.DeleteKey(key);
	}

	public static void Save()
	{
		PlayerPrefs.Save();
	}
}
