// Stand-in for the outside game-analytics SDK: the queue keeps the events in a list instead of sending
// them; the fields are named by plain strings.
using System;
using System.Collections;
using System.Collections.Generic;

public class GA
{
	public static void LogWarning(string message)
	{
		Console.WriteLine("GA Warning: " + message);
	}
}

public class GA_Submit
{
	public enum CategoryType
	{
		GA_User,
		GA_Event
	}
}

public class GA_Queue
{
	public static List<KeyValuePair<GA_Submit.CategoryType, Hashtable>> queued;

	public static void AddItem(Hashtable parameters, GA_Submit.CategoryType type, bool stack)
	{
		if(queued == null) queued = new List<KeyValuePair<GA_Submit.CategoryType, Hashtable>>();
		queued.Add(new KeyValuePair<GA_Submit.CategoryType, Hashtable>(type, parameters));
	}
}

public class GA_ServerFieldTypes
{
	public enum FieldType
	{
		UserID, SessionID, EventID, Value, Level, Gender, Birth_year, Friend_Count, Ios_id, Android_id,
		Platform, Device, Os, OsVersion, Sdk, InstallPublisher, InstallSite, InstallCampaign,
		InstallAdgroup, InstallAd, InstallKeyword
	}

	public static readonly Dictionary<FieldType, string> Fields = new Dictionary<FieldType, string>()
	{
		{ FieldType.UserID, "user_id" },
		{ FieldType.SessionID, "session_id" },
		{ FieldType.EventID, "event_id" },
		{ FieldType.Value, "value" },
		{ FieldType.Level, "area" },
		{ FieldType.Gender, "gender" },
		{ FieldType.Birth_year, "birth_year" },
		{ FieldType.Friend_Count, "friend_count" },
		{ FieldType.Ios_id, "ios_id" },
		{ FieldType.Android_id, "android_id" },
		{ FieldType.Platform, "platform" },
		{ FieldType.Device, "device" },
		{ FieldType.Os, "os_major" },
		{ FieldType.OsVersion, "os_minor" },
		{ FieldType.Sdk, "sdk_version" },
		{ FieldType.InstallPublisher, "install_publisher" },
		{ FieldType.InstallSite, "install_site" },
		{ FieldType.InstallCampaign, "install_campaign" },
		{ FieldType.InstallAdgroup, "install_adgroup" },
		{ FieldType.InstallAd, "install_ad" },
		{ FieldType.InstallKeyword, "install_keyword" }
	};
}
