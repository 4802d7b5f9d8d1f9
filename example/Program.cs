using System;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// Starts the game on the engine stand-in and reads typed commands, one a line, until end of input.
/// Options: --language NAME, --level N, --json LEVEL, --prefs FILE, --move-promote, --offline.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		string dataPath = Scenes.FindDataPath();
		Scenes.Prepare(dataPath);

		string prefs = null;
		int level = -1;
		string json = null;
		bool movePromote = false;
		for(int i = 0; i < args.Length; i++)
		{
			switch(args[i])
			{
				case "--language": Application.systemLanguage = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), args[++i], true); break;
				case "--level": level = int.Parse(args[++i], CultureInfo.InvariantCulture); break;
				case "--json": json = args[++i]; break;
				case "--prefs": prefs = args[++i]; break;
				case "--move-promote": movePromote = true; break;
				case "--offline": Application.internetReachability = NetworkReachability.NotReachable; break;
				default:
					Console.Error.WriteLine("unknown option " + args[i]);
					return 2;
			}
		}
		if(prefs != null) Host.UsePrefsFile(prefs);

		Loader loader = Scenes.BuildBoot(movePromote);
		if(level >= 0 || json != null)
		{
			loader.startWithLevel = true;
			loader.level = Math.Max(level, 0);
			loader.leveJson = json;
		}

		string line;
		while((line = Console.ReadLine()) != null)
		{
			if(!Commands.Run(line)) break;
		}
		PlayerPrefs.Save();
		return Host.exceptions.Count == 0 ? 0 : 1;
	}
}
