using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A* over the pawn positions. solution is a shortest list of movements, empty when the board is solved
/// and null when no sequence solves it. The board is left as it was.
/// </summary>
public class AStarSolver : Solver
{
	public override void Solve(Board board)
	{
		int[] start = board.GetPawnCells();
		Dictionary<string, List<Board.Movement>> paths = new Dictionary<string, List<Board.Movement>>();
		PriorityQueue<int[], int> open = new PriorityQueue<int[], int>();
		paths[Key(start)] = new List<Board.Movement>();
		open.Enqueue(start, Estimate(board));
		solution = null;

		while(open.Count > 0)
		{
			int[] state = open.Dequeue();
			List<Board.Movement> path = paths[Key(state)];
			board.SetPawnCells(state);
			if(board.IsSolved())
			{
				solution = path;
				break;
			}
			foreach(Board.Movement movement in Enum.GetValues(typeof(Board.Movement)))
			{
				board.SetPawnCells(state);
				if(!board.Move(movement)) continue;
				int[] next = board.GetPawnCells();
				string key = Key(next);
				if(paths.ContainsKey(key)) continue;
				List<Board.Movement> nextPath = new List<Board.Movement>(path);
				nextPath.Add(movement);
				paths[key] = nextPath;
				open.Enqueue(next, nextPath.Count + Estimate(board));
			}
		}
		board.SetPawnCells(start);
	}

	/// <summary>
	/// At least one more move is needed while the board is not solved.
	/// </summary>
	private int Estimate(Board board)
	{
		return board.IsSolved() ? 0 : 1;
	}

	private string Key(int[] state)
	{
		return string.Join(",", state);
	}
}
