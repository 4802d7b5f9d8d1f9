using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A width x height grid of blocks, pawns and goals; x grows right and y grows up. A move tilts the board:
/// every pawn slides until the next cell is off the board, a block or another pawn.
/// </summary>
public class Board
{
	public enum Movement
	{
		Up,
		Down,
		Left,
		Right
	}

	private static System.Random random = new System.Random();

	public int width;
	public int height;
	public int numberOfPawns;
	public int numberOfColors;
	public int numberOfBlocks;

	public List<Item> items = new List<Item>();
	public List<Pawn> pawns = new List<Pawn>();
	private Dictionary<Item, int> cells = new Dictionary<Item, int>();
	private Dictionary<Pawn, int> startCells = new Dictionary<Pawn, int>();

	public Board(int width, int height, int numberOfPawns, int numberOfColors, int numberOfBlocks)
	{
		this.width = width;
		this.height = height;
		this.numberOfPawns = numberOfPawns;
		this.numberOfColors = numberOfColors;
		this.numberOfBlocks = numberOfBlocks;
	}

	public int GetX(Item item)
	{
		return cells[item] % width;
	}

	public int GetY(Item item)
	{
		return cells[item] / width;
	}

	private void Clear()
	{
		items.Clear();
		pawns.Clear();
		cells.Clear();
		startCells.Clear();
	}

	private void Add(Item item, int cell)
	{
		items.Add(item);
		cells[item] = cell;
		if(item.itemType == ItemType.Pawn)
		{
			pawns.Add((Pawn)item);
			startCells[(Pawn)item] = cell;
		}
	}

	private bool IsSolid(int cell)
	{
		foreach(Item item in items)
		{
			if(item.itemType != ItemType.Goal && cells[item] == cell) return true;
		}
		return false;
	}

	/// <summary>
	/// Reads a level: size, counts and items with their cells. False, with the board left empty, when an
	/// item falls off the board or two solid items (blocks, pawns) share a cell.
	/// </summary>
	public bool LoadHT(Hashtable level)
	{
		Clear();
		width = (int)UVUtil.ToLong(level["width"]);
		height = (int)UVUtil.ToLong(level["height"]);
		if(level.ContainsKey("numberOfPawns")) numberOfPawns = (int)UVUtil.ToLong(level["numberOfPawns"]);
		if(level.ContainsKey("numberOfColors")) numberOfColors = (int)UVUtil.ToLong(level["numberOfColors"]);
		numberOfBlocks = 0;

		foreach(Hashtable entry in (ArrayList)level["items"])
		{
			int x = (int)UVUtil.ToLong(entry["x"]);
			int y = (int)UVUtil.ToLong(entry["y"]);
			if(x < 0 || y < 0 || x >= width || y >= height) return Reject();

			Item item;
			switch(entry["type"].ToString())
			{
				case "Pawn": item = new Pawn(entry); break;
				case "Goal": item = new Goal(entry); break;
				default: item = new Block(entry); numberOfBlocks++; break;
			}
			if(item.itemType != ItemType.Goal && IsSolid(y * width + x)) return Reject();
			Add(item, y * width + x);
		}
		return true;
	}

	private bool Reject()
	{
		Clear();
		return false;
	}

	public Hashtable ToHashtable()
	{
		Hashtable level = new Hashtable();
		level["width"] = width;
		level["height"] = height;
		level["numberOfPawns"] = numberOfPawns;
		level["numberOfColors"] = numberOfColors;
		ArrayList list = new ArrayList();
		foreach(Item item in items)
		{
			Hashtable ht = item.ToHashtable();
			ht["x"] = GetX(item);
			ht["y"] = GetY(item);
			list.Add(ht);
		}
		level["items"] = list;
		return level;
	}

	/// <summary>
	/// Places the blocks and pawns on distinct random cells, walks a few random moves, puts each pawn's
	/// goal where it ended and puts the pawns back, trying again while that leaves the board solved. False
	/// when the items don't fit or no try made a board to play.
	/// </summary>
	public bool SetupNewRandom()
	{
		for(int tries = 0; tries < 1000; tries++)
		{
			if(!TryNewRandom()) return false;
			if(!IsSolved()) return true;
		}
		return false;
	}

	private bool TryNewRandom()
	{
		Clear();
		if(numberOfBlocks + numberOfPawns > width * height) return false;

		List<int> free = new List<int>();
		for(int i = 0; i < width * height; i++) free.Insert(random.Next(free.Count + 1), i);

		for(int i = 0; i < numberOfBlocks; i++) Add(new Block(), free[i]);
		for(int i = 0; i < numberOfPawns; i++) Add(new Pawn(i % numberOfColors), free[numberOfBlocks + i]);

		for(int walk = 0; walk < 12; walk++)
		{
			Move((Movement)random.Next(4));
		}

		foreach(Pawn pawn in pawns)
		{
			Add(new Goal(pawn.color), cells[pawn]);
		}
		Restart();
		return true;
	}

	/// <summary>
	/// Tilts the board; the pawn nearest the edge moves first, so pawns stack. True when any pawn moved.
	/// </summary>
	public bool Move(Movement movement)
	{
		int dx = movement == Movement.Right ? 1 : movement == Movement.Left ? -1 : 0;
		int dy = movement == Movement.Up ? 1 : movement == Movement.Down ? -1 : 0;

		List<Pawn> order = new List<Pawn>(pawns);
		order.Sort((a, b) => (GetX(b) * dx + GetY(b) * dy).CompareTo(GetX(a) * dx + GetY(a) * dy));

		bool moved = false;
		foreach(Pawn pawn in order)
		{
			int x = GetX(pawn);
			int y = GetY(pawn);
			while(x + dx >= 0 && x + dx < width && y + dy >= 0 && y + dy < height && !IsSolid((y + dy) * width + x + dx))
			{
				x += dx;
				y += dy;
				cells[pawn] = y * width + x;
				moved = true;
			}
		}
		return moved;
	}

	/// <summary>
	/// Every pawn stands on a goal of its colour.
	/// </summary>
	public bool IsSolved()
	{
		foreach(Pawn pawn in pawns)
		{
			bool onGoal = false;
			foreach(Item item in items)
			{
				if(item.itemType == ItemType.Goal && ((Goal)item).color == pawn.color && cells[item] == cells[pawn]) onGoal = true;
			}
			if(!onGoal) return false;
		}
		return true;
	}

	public void Restart()
	{
		foreach(Pawn pawn in pawns) cells[pawn] = startCells[pawn];
	}

	/// <summary>
	/// The cells of the pawns, in order; the solver searches over these.
	/// </summary>
	public int[] GetPawnCells()
	{
		int[] state = new int[pawns.Count];
		for(int i = 0; i < pawns.Count; i++) state[i] = cells[pawns[i]];
		return state;
	}

	public void SetPawnCells(int[] state)
	{
		for(int i = 0; i < pawns.Count; i++) cells[pawns[i]] = state[i];
	}
}
