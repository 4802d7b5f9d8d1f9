/*
 * Steps the player through tutorial popups on the first two levels. Show picks the starting popup
 * and subscribes to the game's move and new-board events and to the in-game back event. OnMove
 * then switches between the two popups of the current level. Hide removes those subscriptions once
 * the player goes back, leaves the first pack or passes level 2.
 */
using UnityEngine;

public class Tutorializer {
	private static Tutorializer instance;
	
	private static readonly string tutorial1Name = "Popup_Tutorial_01";
	private static readonly string tutorial2Name = "Popup_Tutorial_02";
	private static readonly string tutorial3Name = "Popup_Tutorial_03";
	private static readonly string tutorial4Name = "Popup_Tutorial_04";
	
	/// <summary>
	/// Created on the first call; every later call returns that same object.
	/// </summary>
	public static Tutorializer GetInstance() {
		if(instance != null) return instance;
		instance = new Tutorializer();
		return instance;
	}
	
	Tutorial tutorial1;
	Tutorial tutorial2;
	Tutorial tutorial3;
	Tutorial tutorial4;
	Tutorial tutorial;
	
	private bool ready;
	
	private void Awake() {
		if(!ready) Setup();
	}
	
	/// <summary>
	/// Builds the four popup instances once; Show calls this on first use.
	/// </summary>
	private void Setup() {
		tutorial1 = Tutorial.MakeInstance(tutorial1Name);
		tutorial2 = Tutorial.MakeInstance(tutorial2Name);
		tutorial3 = Tutorial.MakeInstance(tutorial3Name);
		tutorial4 = Tutorial.MakeInstance(tutorial4Name);
		ready = true;
	}
	
	Game game;
	/// <summary>
	/// Each call adds the three handlers again, so every Show should be paired with exactly one
	/// Hide.
	/// </summary>
	public void Show(Game game) {
		if(!ready) Setup();
		this.game = game;
		game.onMove += OnMove;
		game.onNewBoard += OnNewBoard;
		InGameScreen.onBack += Hide;
		if(game.level == 1) tutorial = tutorial1;
		else if(game.level == 2) tutorial = tutorial3;
		tutorial.Show();
	}

	/// <summary>
	/// Moves of 0 show the level's first popup and 1 its second; from 2 on the popup is hidden.
	/// Levels other than 1 and 2 are ignored.
	/// </summary>
	public void OnMove(int moves) {
		switch(game.level) {
		case 1:
			switch(moves) {
			case 0:	ShowTutorial(tutorial1); break;
			case 1:	ShowTutorial(tutorial2); break;
			default: HideTutorial(); break;
			}
			break;	
		case 2:
			switch(moves) {
			case 0:	ShowTutorial(tutorial3); break;
			case 1:	ShowTutorial(tutorial4); break;
			default: HideTutorial(); break;
			}
			break;	
		}
	}
	
	void ShowTutorial(Tutorial tut) {
		// The current popup is hidden only when switching to a different one, so showing the same
		// popup again does not hide it first.
		if(tutorial != tut) tutorial.Hide();
		tutorial = tut;
		tutorial.Show();
	}
	
	void HideTutorial() {
		tutorial.Hide();	
	}
	
	/// <summary>
	/// Removes the three handlers that Show added, then hides the popup.
	/// </summary>
	void Hide() {
		game.onMove -= OnMove;
		InGameScreen.onBack -= Hide;
		game.onNewBoard -= OnNewBoard;
		HideTutorial();
	}
	
	void OnNewBoard(int level) {
		// Ends the tutorial once the board is outside the pack with order 0, or once the level
		// passes 2.
		if(game.pack.order != 0) Hide();
		if(game.level > 2) Hide();
	}
}
