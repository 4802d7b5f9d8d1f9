/*
 * Builds the pack list once, in Awake, from LocalSettings. Each id in the LevelPacks array becomes
 * a pack read from two text assets, and an optional RandomPack table adds one generated pack at
 * the end. GetInstance gives null until this Awake has run, and IsReady turns true only after the
 * whole list is built.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads the level packs that LocalSettings names (Resources/LevelPacks/&lt;id&gt; and &lt;id&gt;.meta), in
/// order, and the random pack when LocalSettings describes one.
/// </summary>
public class PackManager : MonoBehaviour
{
	private static PackManager instance;

	public List<LevelPack> levelPacks;
	private bool ready;

	public static PackManager GetInstance()
	{
		return instance;
	}

	public static bool IsReady()
	{
		return instance != null && instance.ready;
	}

	void Awake()
	{
		instance = this;
		levelPacks = new List<LevelPack>();
		Hashtable settings = LocalSettings.GetSettings();

		foreach(object id in (ArrayList)settings["LevelPacks"])
		{
			TextAsset json = (TextAsset)Resources.Load("LevelPacks/" + id);
			TextAsset meta = (TextAsset)Resources.Load("LevelPacks/" + id + ".meta");
			// levelPacks.Count, read before Add, is the new pack's position, so the packs are
			// numbered 0, 1, 2 in the settings order.
			levelPacks.Add(new LevelPack(levelPacks.Count, json, meta));
		}

		Hashtable random = settings["RandomPack"] as Hashtable;
		if(random != null)
		{
			// JSON numbers arrive as double, hence ToLong and then the int cast. The random pack
			// gets levelPacks.Count as both its first argument and its order, so after three
			// listed packs both are 3.
			LevelPack pack = new LevelPack(levelPacks.Count,
				(int)UVUtil.ToLong(random["width"]),
				(int)UVUtil.ToLong(random["height"]),
				(int)UVUtil.ToLong(random["numberOfPawns"]),
				(int)UVUtil.ToLong(random["numberOfColors"]),
				(int)UVUtil.ToLong(random["numberOfBlocksMin"]),
				(int)UVUtil.ToLong(random["numberOfBlocksMax"]),
				(int)UVUtil.ToLong(random["numberOfLevels"]));
			pack.order = levelPacks.Count;
			pack.name = random["name"].ToString();
			levelPacks.Add(pack);
		}
		ready = true;
	}

	public LevelPack GetPack(string id)
	{
		foreach(LevelPack pack in levelPacks)
		{
			if(pack.id == id) return pack;
		}
		return null;
	}

	/// <summary>
	/// Gives the first locked pack in list order, or null when none is locked.
	/// </summary>
	public LevelPack GetLockedPack()
	{
		foreach(LevelPack pack in levelPacks)
		{
			if(pack.IsLocked()) return pack;
		}
		return null;
	}

	public int GetNumberOfLockedPacks()
	{
		int count = 0;
		foreach(LevelPack pack in levelPacks)
		{
			if(pack.IsLocked()) count++;
		}
		return count;
	}
}
