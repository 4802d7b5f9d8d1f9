using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The screen around a game on the "InGameScreen" object: moves, level and hints, and the Back, Restart
/// and Hint buttons. Leaving the game raises onBack first, which clears the game and what hangs on it.
/// </summary>
public class InGameScreen : Menu
{
	public static Action onBack;

	private static InGameScreen instance;
	private static System.Random random = new System.Random();

	private Game game;

	public static InGameScreen GetInstance()
	{
		if(instance == null) instance = FindMenu<InGameScreen>("InGameScreen");
		return instance;
	}

	public bool isShowing { get { return mapper.popupPanel.IsShowing; } }

	public void Show(LevelPack pack, int level)
	{
		GameObject go = new GameObject("Game");
		game = go.AddComponent<Game>();
		game.pack = pack;
		game.level = level;
		game.width = pack.width;
		game.height = pack.height;
		game.numberOfPawns = pack.numberOfPawns;
		game.numberOfColors = pack.numberOfColors;
		game.numberOfBlocks = random.Next(pack.numberOfBlocksMin, pack.numberOfBlocksMax + 1);
		game.onMove += OnGameChanged;
		game.onNewBoard += OnGameChanged;
		base.Show();
	}

	/// <summary>
	/// Plays the one level of the JSON text, with a pack made from it, since the game reads its pack.
	/// </summary>
	public void Show(string json)
	{
		LevelPack pack = new LevelPack("[" + json + "]");
		pack.order = PackManager.GetInstance().levelPacks.Count;
		Show(pack, 1);
	}

	private void OnGameChanged(int value)
	{
		UpdateVisual();
	}

	public void UpdateVisual()
	{
		if(game == null) return;
		mapper.texts["Text_Moves"].Text = game.moves + "/" + game.GetMaxMovesForLevel();
		mapper.texts["Text_Level"].Text = game.level.ToString();
		int hints = ServerData.instance.GetHints();
		mapper.texts["Text_Hints"].Text = hints >= 10000 ? LocalizerDB.GetInstance().GetText("Unlimited") : hints.ToString();
	}

	public void DoHintAnimation()
	{
		StartCoroutine(HintAnimation());
	}

	IEnumerator HintAnimation()
	{
		Transform hint = mapper.buttons["Button_Hint"].transform;
		for(int i = 0; i < 3; i++)
		{
			hint.localScale = Vector3.one * 1.2f;
			yield return new WaitForSeconds(0.2f);
			hint.localScale = Vector3.one;
			yield return new WaitForSeconds(0.2f);
		}
	}

	private void Leave()
	{
		if(onBack != null) onBack();
		game = null;
		Hide();
	}

	public void GoToPackSelect()
	{
		Leave();
		PackSelectMenu.GetInstance().Show();
	}

	public void GoToLevelSelect(LevelPack pack, int level)
	{
		Leave();
		LevelSelectMenu.GetInstance().Show(pack, level);
	}

	void Button_BackClick()
	{
		GoToLevelSelect(game.pack, game.level);
	}

	void Button_RestartClick()
	{
		game.RestartBoard();
	}

	void Button_HintClick()
	{
		if(ServerData.instance.GetHints() > 0)
		{
			game.UseHint();
			UpdateVisual();
		}
		else if(!ServerData.ready)
		{
			// The hint store lists the packs of the server's settings.
			UVUtil.ShowAlert(LocalizerDB.GetInstance().GetText("NoInternetTitle"), LocalizerDB.GetInstance().GetText("NoInternetBody"), LocalizerDB.GetInstance().GetText("OK"));
		}
		else
		{
			GetHintsPopup.GetInstance().Show();
		}
	}

	protected override void OnBack()
	{
		Button_BackClick();
	}
}
