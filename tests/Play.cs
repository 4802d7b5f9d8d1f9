using System;
using System.Collections;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the game as the host does: the same scenes, taps, keys and frames, on a copy of the game's
/// data so that tests may write to it.
/// </summary>
public static class Play
{
	public static string dataPath;

	/// <summary>
	/// A fresh world on a fresh copy of the data, not yet booted.
	/// </summary>
	public static void Reset()
	{
		string source = Scenes.FindDataPath();
		if(dataPath != null && Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
		dataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Copy(Path.Combine(source, "Resources"), Path.Combine(dataPath, "Resources"));
		Scenes.Prepare(dataPath);
		StandInServer.ClearAnswers();
	}

	static void Copy(string from, string to)
	{
		Directory.CreateDirectory(to);
		foreach(string file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
		foreach(string dir in Directory.GetDirectories(from)) Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
	}

	/// <summary>
	/// Boots to the main menu (or what the loader is told to start with).
	/// </summary>
	public static Loader Boot(bool movePromote = false, Action<Loader> setup = null)
	{
		Loader loader = Scenes.BuildBoot(movePromote);
		if(setup != null) setup(loader);
		Host.Wait(5);
		return loader;
	}

	public static void Start(bool movePromote = false)
	{
		Reset();
		Boot(movePromote);
		Assert.True(Shown("MainMenu"));
	}

	public static void Tap(string path)
	{
		Assert.True(Commands.Tap(path), "no button on the screen at " + path);
		Host.Frame();
		NoExceptions();
	}

	public static void Key(string name)
	{
		Host.PressKey(name);
		Host.Frame();
		NoExceptions();
	}

	public static void Wait(float seconds)
	{
		Host.Wait(seconds);
	}

	public static bool Shown(string panel)
	{
		GameObject go = GameObject.Find(panel);
		return go != null && go.GetComponent<UIPanel>().IsShowing;
	}

	public static string Text(string path)
	{
		return GameObject.Find(path).GetComponent<TextMesh>().text;
	}

	/// <summary>
	/// Opens a level from level select as the player does, and waits for its board.
	/// </summary>
	public static Game Level(int pack, int level)
	{
		Tap("MainMenu/Button_Play");
		for(int i = 0; i < pack; i++) Tap("PackSelectMenu/Button_Next");
		Tap("PackSelectMenu/Button_Play");
		for(int i = 1; i < level; i++) Tap("LevelSelectMenu/Button_Next");
		Tap("LevelSelectMenu/Button_Play");
		Host.Frame();
		Assert.NotNull(Game.anInstance);
		return Game.anInstance;
	}

	public static LevelPack Pack(int index)
	{
		return PackManager.GetInstance().levelPacks[index];
	}

	public static void Unlock(LevelPack pack, int upTo)
	{
		for(int i = 2; i <= upTo; i++) pack.UnlockLevel(i);
	}

	/// <summary>
	/// Swipes the solver's solution from the current position, one swipe a frame.
	/// </summary>
	public static void Solve(Game game)
	{
		AStarSolver solver = game.gameObject.AddComponent<AStarSolver>();
		solver.Solve(game.board);
		foreach(Board.Movement m in solver.solution) Key(m + "Arrow");
	}

	/// <summary>
	/// Solves the board and waits for the level end popup.
	/// </summary>
	public static void Finish(Game game)
	{
		Solve(game);
		Wait(1.5f);
		Assert.True(Shown("Popup_LevelEnd"));
		NoExceptions();
	}

	/// <summary>
	/// A swipe that moves some pawn, or null when none does.
	/// </summary>
	public static string Wasted(Board board)
	{
		foreach(Board.Movement m in Enum.GetValues(typeof(Board.Movement)))
		{
			int[] before = board.GetPawnCells();
			bool moved = board.Move(m);
			board.SetPawnCells(before);
			if(moved) return m + "Arrow";
		}
		return null;
	}

	public static int Events(string prefix)
	{
		int count = 0;
		if(GA_Queue.queued == null) return 0;
		foreach(var item in GA_Queue.queued)
		{
			object id = item.Value["event_id"];
			if(id != null && id.ToString().StartsWith(prefix)) count++;
		}
		return count;
	}

	public static void NoExceptions()
	{
		Assert.Empty(Host.exceptions);
	}
}
