/*
 * Holds one level pack: a JSON array of level tables whose first entry supplies the board size,
 * pawn and colour counts. Its length is the level count. Progress is kept in Prefs under keys
 * built from id, such as "Pack1:4Stars", "Pack1:4Unlocked", "Pack1Unlocked" and
 * "Pack1CompletedLevels". The id "Random" skips unlock writes and reports every level unlocked.
 */
using System;
using System.Collections;
using UnityEngine;

public class LevelPack
{
	public Action<LevelPack, int, int> onLevelComplete;
	public string id = "Random";

	public int width = 3;
	public int height = 3;
	public int numberOfColors = 3;
	public int numberOfBlocksMax = 4;
	public int numberOfBlocksMin = 2;
	public int numberOfPawns = 3;
	public int numberOfLevels;
	public int trialLevels = 10;

	private bool locked;
	public string name = "Regular Pack";
	public string packId;
	public string bundleIdentifier;
	public string bottomText = string.Empty;
	
	public int order = 0;

	private ArrayList packAL;

	/// <summary>
	/// This constructor leaves id as "Random" and packAL unset, so GetLevel returns null and Game
	/// builds random boards.
	/// </summary>
	public LevelPack(int id, int width, int height, int numberOfPawns, int numberOfColors, int numberOfBlocksMin, int numberOfBlocksMax, int numberOfLevels)
	{
		this.width = width;
		this.height = height;
		this.numberOfPawns = numberOfPawns;
		this.numberOfColors = numberOfColors;
		this.numberOfBlocksMin = numberOfBlocksMin;
		this.numberOfBlocksMax = numberOfBlocksMax;
		this.numberOfLevels = numberOfLevels;
	}

	public LevelPack(string json)
	{
		LoadJson(json);
	}

	public LevelPack(int order, TextAsset jsonTA)
	{
		this.order = order;
		LoadJson(jsonTA);
	}

	public LevelPack(int order, TextAsset jsonTA, TextAsset meta)
	{
		// The meta asset's name, minus ".meta", becomes packId. The id itself comes from the level
		// asset's name.
		packId = meta.name.Replace(".meta", string.Empty);
		this.order = order;

		LoadJson(jsonTA);
		
		Hashtable metaHT = (Hashtable)MiniJSON.jsonDecode(meta.ToString());
		name = metaHT["name"].ToString();
		bottomText = metaHT["bottomText"].ToString();
		locked = (bool)metaHT["locked"];
		if(metaHT.ContainsKey("androidProductId")) bundleIdentifier = metaHT["androidProductId"].ToString();

		// A pack the metadata marks as locked starts unlocked if Prefs already holds its unlock
		// key.
		if(locked) locked = IsLocked();
	}

	void LoadJson(string json)
	{
		packAL = (ArrayList)MiniJSON.jsonDecode(json);
		Hashtable ht = (Hashtable)packAL[0];
		width = (int)UVUtil.ToLong(ht["width"]);
		height = (int)UVUtil.ToLong(ht["height"]);
		numberOfPawns = (int)UVUtil.ToLong(ht["numberOfPawns"]);
		numberOfColors = (int)UVUtil.ToLong(ht["numberOfColors"]);

		numberOfLevels = packAL.Count;
	}

	void LoadJson(TextAsset jsonTA)
	{
		LoadJson(jsonTA.ToString());
		id = jsonTA.name;
	}

	public Hashtable GetLevel(int level)
	{
		if(packAL == null) return null;
		// Levels are 1-based, so level 1 reads entry 0.
		return (Hashtable)packAL[level-1];
	}
	
	public void Unlock()
	{
		if(id == "Random") return;
		
		Prefs.SetInt(id + "Unlocked", 1);
		locked = false;
	}
	
	public bool IsLocked()
	{
		if(!locked) return false;
		
		return !Prefs.HasKey(id + "Unlocked");
	}

	public void UnlockLevel(int level)
	{
		if(id == "Random") return;

		Prefs.SetInt(id + ":" + level + "Unlocked", 1);
	}

	public int GetStarsForLevel(int level)
	{
		return Prefs.GetInt(id + ":" + level + "Stars", 0);
	}
	
	public void SetStarsForLevel(int level, int stars)
	{
		string key = id + ":" + level + "Stars";
		// Stars only go up. For example, a stored 3 followed by a new 1 stays 3.
		Prefs.SetInt(key, Mathf.Max(stars, GetStarsForLevel(level)));
		// Holds the highest level completed, not a count. Finishing level 7 after level 2 stores
		// 7.
		Prefs.SetInt(id + "CompletedLevels", Mathf.Max(GetCompletedLevels(), level));
		
		if(onLevelComplete != null) onLevelComplete(this, level, stars);
	}

	public int GetCompletedLevels()
	{
		return Prefs.GetInt(id + "CompletedLevels", 0);
	}

	public bool IsLevelLocked(int level)
	{
		// random pack is always unlocked
		if(id == "Random") return false;
		
		// first level of every pack is unlocked
		if(level == 1) return false;
		
		if(Prefs.HasKey(id + ":" + level + "Unlocked"))
		{
			return false;
		}
		else
		{
			return true;
		}
	}

	public float GetPrice()
	{
		if(ServerData.instance.GetLevelPacksForSale() == null) return -1;

		if(ServerData.instance.GetLevelPacksForSale().ContainsKey(bundleIdentifier)) return ServerData.instance.GetLevelPacksForSale()[bundleIdentifier].getFloatPrice();

		return -1;
	}

	public bool IsCompleted()
	{
		// True once the highest completed level equals the level count.
		return GetCompletedLevels() == numberOfLevels;
	}

	public int GetNumberOfStars()
	{
		int count = 0;

		// Sums stars for levels 1 up to the highest completed level.
		for(int i = 1; i <= GetCompletedLevels(); i++)
		{
			count+=GetStarsForLevel(i);
		}

		return count;
	}

	public int MaxNumberOfStars()
	{
		return numberOfLevels * 3;
	}
}
