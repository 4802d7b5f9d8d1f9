using System.Collections;
using UnityEngine;

/// <summary>
/// The settings shipped with the game in Resources/LocalSettings, read once.
/// </summary>
public static class LocalSettings
{
	private static Hashtable settings;

	public static Hashtable GetSettings()
	{
		if(settings == null)
		{
			settings = (Hashtable)MiniJSON.jsonDecode(((TextAsset)Resources.Load("LocalSettings")).text);
		}
		return settings;
	}
}
