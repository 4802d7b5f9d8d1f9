/*
 * Builds one analytics event for each game notification and puts it on the GA queue. Every public
 * method builds an event id from a prefix, and level events add the pack and level. Each then
 * hands it to the private Notify, which drops the event while ServerData.MetricsOff() is true.
 */
using System.Collections;

/// <summary>
/// Turns each notification into an analytics event on the queue, unless metrics are off.
/// </summary>
public class MetricsManager
{
	private static MetricsManager instance;

	public static MetricsManager GetInstance()
	{
		if(instance == null) instance = new MetricsManager();
		return instance;
	}

	private void Notify(string eventId, object value)
	{
		if(ServerData.MetricsOff()) return;
		Hashtable ht = new Hashtable();
		ht[GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.EventID]] = eventId;
		// Only NotifyLevelCompleted passes a value, the star count; the others pass null, so their
		// events carry the event id alone.
		if(value != null) ht[GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.Value]] = value;
		GA_Queue.AddItem(ht, GA_Submit.CategoryType.GA_Event, false);
	}

	private string Level(LevelPack pack, int level)
	{
		// A null pack is written as Random, so level 3 of a null pack gives "Random:3", and
		// NotifyLevelStart then sends "LevelStart:Random:3".
		return (pack == null ? "Random" : pack.id) + ":" + level;
	}

	public void NotifyLevelStart(LevelPack pack, int level)
	{
		Notify("LevelStart:" + Level(pack, level), null);
	}

	public void NotifyLevelRestart(LevelPack pack, int level)
	{
		Notify("LevelRestart:" + Level(pack, level), null);
	}

	public void NotifyLevelCompleted(LevelPack pack, int level, int stars)
	{
		Notify("LevelComplete:" + Level(pack, level), stars);
	}

	public void NotifyLevelFail(LevelPack pack, int level)
	{
		Notify("LevelFail:" + Level(pack, level), null);
	}

	public void NotifyLevelUseHint(LevelPack pack, int level)
	{
		Notify("LevelHint:" + Level(pack, level), null);
	}

	public void NotifySessionStart()
	{
		Notify("SessionStart", null);
	}

	public void NotifyCrossPromoteInstall(string game)
	{
		Notify("CrossPromoteInstall:" + game, null);
	}
}
