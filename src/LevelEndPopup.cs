using System;
using UnityEngine;

/// <summary>
/// Shown when a board ends: solved with its stars, or failed past the move cap. Again and Next call the
/// actions set by the game.
/// </summary>
public class LevelEndPopup : Menu
{
	private static LevelEndPopup instance;
	private static Action onAgain;
	private static Action onNext;

	public static LevelEndPopup GetInstance()
	{
		if(instance == null) instance = FindMenu<LevelEndPopup>("Popup_LevelEnd");
		return instance;
	}

	public static void SetOnAgain(Action action)
	{
		onAgain = action;
	}

	public static void SetOnNext(Action action)
	{
		onNext = action;
	}

	public void Show(bool solved, int moves, int best, int maxMoves, int stars, LevelPack pack, int level)
	{
		LocalizerDB db = LocalizerDB.GetInstance();
		mapper.texts["Text_Title"].Text = db.GetText(solved ? "LevelComplete" : "LevelFailed");
		mapper.texts["Text_Moves"].Text = moves + "/" + maxMoves;
		mapper.texts["Text_Best"].Text = best.ToString();
		mapper.texts["Text_Stars"].Text = new string('*', stars);
		base.Show();
	}

	void Button_AgainClick()
	{
		Hide();
		if(onAgain != null) onAgain();
	}

	void Button_NextClick()
	{
		Hide();
		if(onNext != null) onNext();
	}
}
