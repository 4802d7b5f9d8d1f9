using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows a board: one child object per item at its cell, pawns following the board every frame. The
/// arrow keys stand for the swipes that move the game.
/// </summary>
public class BoardRenderer : MonoBehaviour
{
	public static readonly float cellSize = 10f;

	public Action onNewBoardTransitionEnd;

	private Board board;
	private Dictionary<Item, GameObject> views = new Dictionary<Item, GameObject>();
	private bool solved;

	public void Setup(Board board)
	{
		this.board = board;
		foreach(Item item in board.items)
		{
			string name = item.itemType.ToString();
			if(item is Pawn) name += ((Pawn)item).color;
			if(item is Goal) name += ((Goal)item).color;
			GameObject view = new GameObject(name);
			view.transform.parent = transform;
			views[item] = view;
		}
		Restart();
		StartCoroutine(NewBoardTransition());
	}

	IEnumerator NewBoardTransition()
	{
		yield return new WaitForSeconds(0.3f);
		if(onNewBoardTransitionEnd != null) onNewBoardTransitionEnd();
	}

	/// <summary>
	/// Puts every view back on the cell its item stands on.
	/// </summary>
	public void Restart()
	{
		solved = false;
		foreach(KeyValuePair<Item, GameObject> pair in views)
		{
			float z = pair.Key.itemType == ItemType.Goal ? 1 : 0;
			pair.Value.transform.localPosition = new Vector3(board.GetX(pair.Key) * cellSize, board.GetY(pair.Key) * cellSize, z);
		}
	}

	public void BoardSolved()
	{
		solved = true;
	}

	public void HideBoard()
	{
		Destroy(gameObject);
	}

	void Update()
	{
		if(board == null) return;
		Restart();
		if(solved) return;

		Game game = transform.parent == null ? null : transform.parent.gameObject.GetComponent<Game>();
		if(game == null) return;
		if(Input.GetKeyDown(KeyCode.UpArrow)) game.Move(Board.Movement.Up);
		if(Input.GetKeyDown(KeyCode.DownArrow)) game.Move(Board.Movement.Down);
		if(Input.GetKeyDown(KeyCode.LeftArrow)) game.Move(Board.Movement.Left);
		if(Input.GetKeyDown(KeyCode.RightArrow)) game.Move(Board.Movement.Right);
	}
}
