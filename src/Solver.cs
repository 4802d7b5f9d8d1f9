using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds a list of movements that solves a board from its current position.
/// </summary>
public class Solver : MonoBehaviour
{
	public List<Board.Movement> solution;

	public virtual void Solve(Board board)
	{
	}
}
