using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// The host's typed commands: wait SECONDS, tap PATH [N], key NAME, gui LABEL, look, offline, online, pause,
/// resume, install SCHEME, quit. Each command but wait is followed by one frame.
/// </summary>
public static class Commands
{
	public static bool Run(string line)
	{
		line = line.Trim();
		if(line.Length == 0 || line.StartsWith("#")) return true;
		int space = line.IndexOf(' ');
		string command = space < 0 ? line : line.Substring(0, space);
		string argument = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
		Console.WriteLine("> " + line);
		switch(command)
		{
			case "wait": Host.Wait(float.Parse(argument, CultureInfo.InvariantCulture)); return true;
			case "tap": Tap(argument); break;
			case "key": Host.PressKey(argument); break;
			case "gui": Host.ClickGui(argument); break;
			case "look": Look(); return true;
			case "offline": Application.internetReachability = NetworkReachability.NotReachable; break;
			case "online": Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; break;
			case "pause": Host.Pause(true); break;
			case "resume": Host.Pause(false); break;
			case "install": UVBinding.Install(argument); break;
			case "quit": return false;
			default: Console.WriteLine("unknown command " + command); return true;
		}
		Host.Frame();
		return true;
	}

	/// <summary>
	/// Taps the button at the path when it is on the screen; "PATH N" taps the Nth button on the screen at
	/// that path (rows of a list share one name), counted from 1.
	/// </summary>
	public static bool Tap(string path)
	{
		int n;
		int space = path.LastIndexOf(' ');
		if(space > 0 && int.TryParse(path.Substring(space + 1), out n)) path = path.Substring(0, space);
		else n = 1;
		List<GameObject> shown = Host.FindAll(path).FindAll(go => go.GetComponent<UIButton>() != null && Host.ShownPanel(go) != null);
		if(n < 1 || n > shown.Count)
		{
			Console.WriteLine("no button on the screen at " + path);
			return false;
		}
		shown[n - 1].GetComponent<UIButton>().Tap();
		return true;
	}

	/// <summary>
	/// Prints the shown objects with their positions and texts, and the board being played.
	/// </summary>
	public static void Look()
	{
		foreach(GameObject go in Host.AllObjects())
		{
			if(!go.activeInHierarchy || Host.ShownPanel(go) == null) continue;
			TextMesh text = go.GetComponent<TextMesh>();
			string shown = text != null && text.text.Length > 0 ? " \"" + text.text.Replace("\n", "\\n") + "\"" : string.Empty;
			Console.WriteLine("  " + Host.PathOf(go) + " " + go.transform.localPosition + shown);
		}
		if(Game.anInstance != null && Game.anInstance.board != null) Console.Write(Draw(Game.anInstance.board));
	}

	/// <summary>
	/// The board, top row first: # block, a..c goal of that colour, A..C pawn of that colour.
	/// </summary>
	public static string Draw(Board board)
	{
		char[,] cells = new char[board.width, board.height];
		for(int x = 0; x < board.width; x++) for(int y = 0; y < board.height; y++) cells[x, y] = '.';
		foreach(Item item in board.items)
		{
			char c = item.itemType == ItemType.Block ? '#' : item.itemType == ItemType.Goal ? (char)('a' + ((Goal)item).color) : (char)('A' + ((Pawn)item).color);
			if(item.itemType != ItemType.Goal || cells[board.GetX(item), board.GetY(item)] == '.') cells[board.GetX(item), board.GetY(item)] = c;
		}
		StringBuilder s = new StringBuilder();
		for(int y = board.height - 1; y >= 0; y--)
		{
			s.Append("  ");
			for(int x = 0; x < board.width; x++) s.Append(cells[x, y]);
			s.Append('\n');
		}
		return s.ToString();
	}
}
