/*
 * Drives the booted game through its menus, levels and popups with the Play helpers. After each
 * tap, key or wait it checks which panels show, what the texts read and what the Game holds. Each
 * test starts from Play.Reset or Play.Start, so it runs on a fresh copy of the data in a fresh
 * world. Play.Tap and Play.Key advance one frame and fail on any recorded exception. Several tests
 * keep a Game reference across taps to check whether that instance is reused or destroyed.
 */
using System;
using UnityEngine;
using Xunit;

public class FlowTests
{
	[Fact]
	public void BootFillsTheSplashSizesTheCamerasAndShowsTheMainMenu()
	{
		// Reset prepares fresh data without booting, so this test builds the boot scene itself and
		// times each stage with explicit waits.
		Play.Reset();
		Scenes.BuildBoot(false);
		Play.Wait(1.5f);
		Assert.True(Play.Shown("Splash"));
		// At 1.5 seconds the loader is part way through: the splash slider has moved to at least
		// 0.01, but the main menu is not up yet.
		Assert.InRange(GameObject.Find("Splash/Slider").GetComponent<UISlider>().Value, 0.01f, 1f);
		Assert.False(Play.Shown("MainMenu"));

		// Four more seconds, 5.5 in all, let loading finish, the splash hide and the main menu
		// take its place.
		Play.Wait(4);
		Assert.False(Play.Shown("Splash"));
		Assert.True(Play.Shown("MainMenu"));
		// The third argument is a precision in decimal digits, so any camera size that rounds to
		// 118.5 at one place passes.
		Assert.Equal(118.5f, Camera.main.orthographicSize, 1);
		Assert.True(Loader.complete);
		// A single boot queues exactly one session-start event; Play.Events counts the queued
		// events whose id starts with the prefix.
		Assert.Equal(1, Play.Events("SessionStart"));
		Play.NoExceptions();
	}

	[Fact]
	public void MenusLeadToALevelButNotToALockedOne()
	{
		Play.Start();
		Play.Tap("MainMenu/Button_Play");
		Play.Tap("PackSelectMenu/Button_Next");
		Assert.Equal("Three Colours", Play.Text("PackSelectMenu/Text_Pack"));
		Assert.Equal("Locked", Play.Text("PackSelectMenu/Text_Locked"));
		Play.Tap("PackSelectMenu/Button_Prev");
		Play.Tap("PackSelectMenu/Button_Play");
		// On fresh data only level 1 of the first pack is open, so level 2 shows as locked, and
		// tapping Play on it keeps the menu up with no Game created.
		Play.Tap("LevelSelectMenu/Button_Next");
		Assert.Equal("Locked", Play.Text("LevelSelectMenu/Text_Locked"));
		Play.Tap("LevelSelectMenu/Button_Play");
		Assert.True(Play.Shown("LevelSelectMenu"));
		Assert.Null(Game.anInstance);

		Play.Tap("LevelSelectMenu/Button_Prev");
		Play.Tap("LevelSelectMenu/Button_Play");
		// The Game instance appears one frame after the Play tap, the same extra frame that
		// Play.Level waits.
		Host.Frame();
		Assert.True(Play.Shown("InGameScreen"));
		Assert.Equal(1, Game.anInstance.level);
		Assert.Equal("0/8", Play.Text("InGameScreen/Text_Moves"));
	}

	[Fact]
	public void LeavingTheGameReturnsToLevelSelectAndDestroysTheGame()
	{
		Play.Start();
		Play.Unlock(Play.Pack(0), 3);
		Game game = Play.Level(0, 3);
		Play.Key("Escape");
		Assert.True(Play.Shown("LevelSelectMenu"));
		Assert.False(Play.Shown("InGameScreen"));
		// UnityEngine.Object overloads ==, so a destroyed Game compares equal to null; this checks
		// that Escape destroyed the very instance held here.
		Assert.True(game == null);

		Play.Tap("LevelSelectMenu/Button_Play");
		Host.Frame();
		Play.Tap("InGameScreen/Button_Back");
		Assert.True(Play.Shown("LevelSelectMenu"));
		Assert.True(Game.anInstance == null);
	}

	[Fact]
	public void TutorialPopupsFollowTheMovesOfTheFirstTwoLevels()
	{
		Play.Start();
		Game game = Play.Level(0, 1);
		Assert.True(Play.Shown("Popup_Tutorial_01"));
		// Wasted sends the first arrow that moves any pawn, so each tutorial popup is advanced by
		// a real move.
		Play.Key(Play.Wasted(game.board));
		Assert.False(Play.Shown("Popup_Tutorial_01"));
		Assert.True(Play.Shown("Popup_Tutorial_02"));
		Play.Key(Play.Wasted(game.board));
		Assert.False(Play.Shown("Popup_Tutorial_02"));

		// Restart brings the first tutorial popup back, and leaving with Back hides it along with
		// the game screen.
		Play.Tap("InGameScreen/Button_Restart");
		Assert.True(Play.Shown("Popup_Tutorial_01"));
		Play.Tap("InGameScreen/Button_Back");
		Assert.False(Play.Shown("Popup_Tutorial_01"));
	}

	[Fact]
	public void LevelEndAgainReplaysAndNextGoesOn()
	{
		Play.Start();
		Game game = Play.Level(0, 1);
		// Finish solves with the solver, waits 1.5 seconds and asserts the level-end popup; a
		// finished level 1 must not go on to the second tutorial popup.
		Play.Finish(game);
		Assert.False(Play.Shown("Popup_Tutorial_02"));
		Play.Tap("Popup_LevelEnd/Button_Again");
		Assert.False(Play.Shown("Popup_LevelEnd"));
		// Again replays the same level from zero moves on the same Game object.
		Assert.Equal(0, game.moves);
		Assert.Equal(1, game.level);

		Play.Finish(game);
		Play.Tap("Popup_LevelEnd/Button_Next");
		Assert.Equal(2, game.level);
		Assert.True(Play.Shown("Popup_Tutorial_03"));
		Assert.Equal("2", Play.Text("InGameScreen/Text_Level"));
	}

	[Fact]
	public void NextAsksForAReviewFromLevelTenAfterAnOptimalSolve()
	{
		Play.Start();
		Play.Unlock(Play.Pack(0), 10);
		// An optimal solve on level 10 followed by Next brings up the review prompt, while the
		// game still moves on to level 11.
		Game game = Play.Level(0, 10);
		Play.Finish(game);
		Play.Tap("Popup_LevelEnd/Button_Next");
		Assert.Equal("Enjoying the game?", Play.Text("Popup_Generic/Text_Title"));
		Assert.Equal(11, game.level);

		// Accepting the prompt opens the store page and stops the prompt from being due again.
		Play.Tap("Popup_Generic/Button_1");
		Assert.Contains("market://details?id=com.example.pawnpuzzle", Host.openedURLs);
		Assert.False(RateUsManager.GetInstance().ShouldShowRateUs());
	}

	[Fact]
	public void NextShowsTheCrossPromotionFromLevelFiveOnThenAnInterstitial()
	{
		Play.Start();
		Play.Unlock(Play.Pack(0), 5);
		// From level 4 with level 5 unlocked, the first Next lands on level 5 with no promotion;
		// the second Next, from 5 to 6, shows it.
		Game game = Play.Level(0, 4);
		Play.Finish(game);
		Play.Tap("Popup_LevelEnd/Button_Next");
		Assert.False(Play.Shown("Popup_MoreGames"));

		Play.Finish(game);
		Play.Tap("Popup_LevelEnd/Button_Next");
		Assert.True(Play.Shown("Popup_MoreGames"));
		Assert.Equal(6, game.level);
		Play.Wait(1.1f);
		// After 1.1 seconds the game's controls are off while the promotion covers the board.
		Assert.False(game.activeControls);

		Play.Tap("Popup_MoreGames/Button_Close");
		// Closing the promotion leaves an interstitial cached for the home-screen location, and
		// the next Next uses it up instead of showing the promotion again.
		Assert.True(ChartboostAndroid.hasCachedInterstitial(CBLocation.HomeScreen));
		Play.Finish(game);
		Play.Tap("Popup_LevelEnd/Button_Next");
		Assert.False(Play.Shown("Popup_MoreGames"));
		Assert.False(ChartboostAndroid.hasCachedInterstitial(CBLocation.HomeScreen));

		// Closed at once, or opened over a board in play and closed a second later, the menu gives
		// the controls back.
		Prefs.SetString("CrossPromotePopupLasttTime", DateTime.Now.AddHours(-25).Ticks.ToString());
		// With the stored last-shown time pushed 25 hours back, this Next shows the promotion
		// again, and it is closed at once.
		Play.Finish(game);
		Play.Tap("Popup_LevelEnd/Button_Next");
		Play.Tap("Popup_MoreGames/Button_Close");
		Play.Wait(1.1f);
		Assert.True(game.activeControls);
		// Opening the menu directly over a board in play and closing it 1.1 seconds later must
		// also give the controls back, since the final Finish needs them.
		CrossPromote.GetInstance().ShowPopup();
		Play.Wait(1.1f);
		Play.Tap("Popup_MoreGames/Button_Close");
		Play.Finish(game);
	}

	[Fact]
	public void NextAfterAFailShowsTheLockedLevelAlert()
	{
		Play.Start();
		Game game = Play.Level(0, 1);
		while(game.moves <= game.GetMaxMovesForLevel()) Play.Key(Play.Wasted(game.board));
		// The loop above runs until the moves pass the cap, so this solve counts as a failure and
		// Next refuses the still-locked level 2.
		Play.Finish(game);
		Play.Tap("Popup_LevelEnd/Button_Next");
		Assert.Equal("Level locked", Play.Text("Popup_Generic/Text_Title"));
		Assert.Equal(1, game.level);
	}

	[Fact]
	public void TheLastLevelLeadsToPackCompleted()
	{
		Play.Start();
		// Level 12 is the last level here: Next after it opens the pack-completed popup, and
		// Replay returns to level select at level 1.
		Play.Unlock(Play.Pack(0), 12);
		Game game = Play.Level(0, 12);
		Play.Finish(game);
		Play.Tap("Popup_LevelEnd/Button_Next");
		Assert.True(Play.Shown("Popup_PackCompleted"));
		Play.Tap("Popup_PackCompleted/Button_Replay");
		Assert.True(Play.Shown("LevelSelectMenu"));
		Assert.Equal("1", Play.Text("LevelSelectMenu/Text_Level"));

		// Prev from level 1 wraps to the last level, whose finish reaches the same popup; its Next
		// goes to pack select and destroys the Game.
		Play.Tap("LevelSelectMenu/Button_Prev");
		Play.Tap("LevelSelectMenu/Button_Play");
		Host.Frame();
		game = Game.anInstance;
		Play.Finish(game);
		Play.Tap("Popup_LevelEnd/Button_Next");
		Play.Tap("Popup_PackCompleted/Button_Next");
		Assert.True(Play.Shown("PackSelectMenu"));
		Assert.True(game == null);
	}

	[Fact]
	public void PastTheTrialTheTrialCompleteMenuShowsPricesAndCloses()
	{
		Play.Start();
		Play.Unlock(Play.Pack(1), 10);
		// Level 10 of the second pack ends the trial, so Next shows the purchase popup with both
		// prices, and closing it leaves for pack select and destroys the Game.
		Game game = Play.Level(1, 10);
		Play.Finish(game);
		Play.Tap("Popup_LevelEnd/Button_Next");
		Assert.True(Play.Shown("Popup_TrialComplete"));
		Assert.Equal("$1.99", Play.Text("Popup_TrialComplete/Text_Price"));
		Assert.Equal("$2.99", Play.Text("Popup_TrialComplete/Text_AllPrice"));

		Play.Tap("Popup_TrialComplete/Button_Close");
		Assert.True(Play.Shown("PackSelectMenu"));
		Assert.True(game == null);

		Play.Tap("PackSelectMenu/Button_Play");
		// Two Prev taps reach level 11, which stays locked past the trial, so Play keeps level
		// select showing.
		Play.Tap("LevelSelectMenu/Button_Prev");
		Play.Tap("LevelSelectMenu/Button_Prev");
		Assert.Equal("11", Play.Text("LevelSelectMenu/Text_Level"));
		Assert.Equal("Locked", Play.Text("LevelSelectMenu/Text_Locked"));
		Play.Tap("LevelSelectMenu/Button_Play");
		Assert.True(Play.Shown("LevelSelectMenu"));
	}

	[Fact]
	public void EscapeClosesOnlyTheTopPopup()
	{
		Play.Start();
		// With no hints left, the hint button opens the get-hints popup instead of spending a
		// hint.
		ServerData.instance.SetHints(0);
		Play.Unlock(Play.Pack(0), 3);
		Game game = Play.Level(0, 3);
		Play.Tap("InGameScreen/Button_Hint");
		Assert.True(Play.Shown("Popup_GetHints"));

		Play.Key("Escape");
		Assert.False(Play.Shown("Popup_GetHints"));
		Assert.True(Play.Shown("InGameScreen"));

		// Back on a popup does what its close button does.
		CrossPromoteMenu.GetInstance().Show();
		// Showing the promotion menu over the game turns the controls off; Escape closes it as its
		// close button would and turns them back on.
		Assert.False(game.activeControls);
		Play.Key("Escape");
		Assert.False(Play.Shown("Popup_MoreGames"));
		Assert.True(game.activeControls);
		string chosen = null;
		AlertPopup.GetInstance().onButton += b => chosen = b;
		AlertPopup.GetInstance().Show("T", "B", new[] { "OK" });
		// Escape on the alert reports Close to onButton even though only OK was offered.
		Play.Key("Escape");
		Assert.Equal("Close", chosen);
		// With no popup left, Escape leaves the game for level select.
		Play.Key("Escape");
		Assert.True(Play.Shown("LevelSelectMenu"));
	}
}
