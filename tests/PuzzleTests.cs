/*
 * Covers solving, failing, restarting and hinting on levels in play. It also tests Board and
 * AStarSolver directly on DeadEndLevel: pawn sliding, the solved check, load checks, random setup
 * and the solver's shortest path. Board-only tests load through Load and need no booted game; the
 * others start the game with Play and drive it with keys and taps.
 */
using System.Collections;
using UnityEngine;
using Xunit;

public class PuzzleTests
{
	// Two pawns on a 3x3 board: Left then Down solves it; Up leaves pawn A where no sequence can help.
	public const string DeadEndLevel = "{\"width\":3,\"height\":3,\"numberOfPawns\":2,\"numberOfColors\":2,\"items\":[{\"type\":\"Block\",\"x\":2,\"y\":0},{\"type\":\"Block\",\"x\":2,\"y\":2},{\"type\":\"Goal\",\"x\":0,\"y\":0,\"color\":0},{\"type\":\"Goal\",\"x\":1,\"y\":0,\"color\":1},{\"type\":\"Pawn\",\"x\":0,\"y\":1,\"color\":0},{\"type\":\"Pawn\",\"x\":2,\"y\":1,\"color\":1}]}";

	static Board Load(string json)
	{
		// The constructor sizes match DeadEndLevel, three by three with two pawns and two colours,
		// and LoadHT must accept the level.
		Board board = new Board(3, 3, 2, 2, 0);
		Assert.True(board.LoadHT((Hashtable)MiniJSON.jsonDecode(json)));
		return board;
	}

	[Fact]
	public void SolvingALevelStoresStarsUnlocksTheNextAndRaisesComplete()
	{
		Play.Start();
		int completed = 0;
		// The handler records the stars passed on completion; an optimal solve by Play.Finish
		// gives 3.
		Game.onLevelComplete += (pack, level, stars) => completed = stars;
		Game game = Play.Level(0, 1);
		Assert.True(Play.Pack(0).IsLevelLocked(2));

		Play.Finish(game);

		Assert.Equal(3, completed);
		Assert.Equal(3, Play.Pack(0).GetStarsForLevel(1));
		Assert.False(Play.Pack(0).IsLevelLocked(2));
		Assert.True(Play.Shown("Popup_LevelEnd"));
		Assert.Equal("Level complete", Play.Text("Popup_LevelEnd/Text_Title"));
		// Event ids name the pack by its id and the level, so pack index 0 appears as pack1.
		Assert.Equal(1, Play.Events("LevelStart:pack1:1"));
		Assert.Equal(1, Play.Events("LevelComplete:pack1:1"));
		Play.NoExceptions();
	}

	[Fact]
	public void ReachingTheGoalPastTheMoveCapFails()
	{
		Play.Start();
		Game game = Play.Level(0, 1);
		while(game.moves <= game.GetMaxMovesForLevel()) Play.Key(Play.Wasted(game.board));
		// The moves were already over the cap before the solve, so reaching the goal scores 0
		// stars, keeps level 2 locked and logs one LevelFail.
		Play.Finish(game);

		Assert.Equal(0, Play.Pack(0).GetStarsForLevel(1));
		Assert.True(Play.Pack(0).IsLevelLocked(2));
		Assert.Equal("Too many moves", Play.Text("Popup_LevelEnd/Text_Title"));
		Assert.Equal(1, Play.Events("LevelFail:pack1:1"));
	}

	[Fact]
	public void EveryFifthRestartPromptsHintsOnce()
	{
		Play.Start();
		Play.Unlock(Play.Pack(0), 3);
		Game game = Play.Level(0, 3);
		// One wasted move comes first, so each restart resets a board that has moves on it.
		Play.Key(Play.Wasted(game.board));
		for(int i = 0; i < 4; i++) Play.Tap("InGameScreen/Button_Restart");
		Assert.False(Play.Shown("Popup_HintsTutorial"));

		// The fifth restart opens the hints tutorial with moves at 0, and the tutorial closes by
		// itself within three seconds.
		Play.Tap("InGameScreen/Button_Restart");
		Assert.True(Play.Shown("Popup_HintsTutorial"));
		Assert.Equal(0, game.moves);
		Play.Wait(3);
		Assert.False(Play.Shown("Popup_HintsTutorial"));

		// Five more restarts, ten in all, do not open it again, but each restart is still logged.
		for(int i = 0; i < 5; i++) Play.Tap("InGameScreen/Button_Restart");
		Assert.False(Play.Shown("Popup_HintsTutorial"));
		Assert.Equal(10, Play.Events("LevelRestart:pack1:3"));
	}

	[Fact]
	public void AHintChargesOneAndMakesTheBestMove()
	{
		Play.Start();
		Play.Unlock(Play.Pack(0), 7);
		Game game = Play.Level(0, 7);
		// A best solution of at least four moves ensures that one hint cannot finish the level.
		int best = game.GetBestForLevel();
		Assert.True(best >= 4);

		Play.Tap("InGameScreen/Button_Hint");

		// The hint spends one of the three starting hints and makes one move, after which the
		// solver's shortest path is one shorter than best.
		Assert.Equal(1, game.moves);
		Assert.Equal(2, ServerData.instance.GetHints());
		Assert.Equal("2", Play.Text("InGameScreen/Text_Hints"));
		AStarSolver solver = game.gameObject.AddComponent<AStarSolver>();
		solver.Solve(game.board);
		Assert.Equal(best - 1, solver.solution.Count);
		Assert.Equal(1, Play.Events("LevelHint:pack1:7"));
	}

	[Fact]
	public void AHintWithTooFewMovesLeftOffersARestart()
	{
		Play.Start();
		Play.Unlock(Play.Pack(0), 7);
		Game game = Play.Level(0, 7);
		while(game.moves < game.GetMaxMovesForLevel() - 2) Play.Key(Play.Wasted(game.board));

		// With only two moves left the hint is refused through the unsolvable popup and no hint is
		// charged; its Restart sets moves back to 0.
		Play.Tap("InGameScreen/Button_Hint");
		Assert.True(Play.Shown("Popup_StateUnsolvable"));
		Assert.Equal("Not enough moves left", Play.Text("Popup_StateUnsolvable/Text_Body").Replace("\n", " "));
		Assert.Equal(3, ServerData.instance.GetHints());

		Play.Tap("Popup_StateUnsolvable/Button_Restart");
		Assert.False(Play.Shown("Popup_StateUnsolvable"));
		Assert.Equal(0, game.moves);
	}

	[Fact]
	public void ABoardFromJsonPlaysAndAHintInADeadEndOffersARestart()
	{
		Play.Reset();
		// startWithLevel with leveJson boots straight into DeadEndLevel, whose best is the two
		// moves Left and Down.
		Play.Boot(false, loader => { loader.startWithLevel = true; loader.leveJson = DeadEndLevel; });
		Game game = Game.anInstance;
		Assert.Equal(3, game.board.width);
		Assert.Equal(2, game.GetBestForLevel());

		// Up leads into the dead end, so the hint popup asks for a restart, and after it the level
		// can still be finished.
		Play.Key("UpArrow");
		Play.Tap("InGameScreen/Button_Hint");
		Assert.Equal("Restart the level to try again", Play.Text("Popup_StateUnsolvable/Text_Body").Replace("\n", " "));
		Play.Tap("Popup_StateUnsolvable/Button_Restart");
		Play.Finish(game);
	}

	[Fact]
	public void ARandomBoardComesFromTheRandomPack()
	{
		Play.Reset();
		// With startWithLevel and a level number but no JSON, a board from the Random pack starts:
		// four by four, three pawns and unsolved.
		Play.Boot(false, loader => { loader.startWithLevel = true; loader.level = 2; });
		Game game = Game.anInstance;
		Assert.Equal("Random", game.pack.id);
		Assert.Equal(4, game.board.width);
		Assert.Equal(3, game.board.pawns.Count);
		Assert.False(game.board.IsSolved());
		Assert.InRange(game.GetBestForLevel(), 1, 12);
		Play.Finish(game);

		for(int i = 0; i < 1000; i++)
		{
			// The fifth argument cycles through 2, 3 and 4 over the loop; every setup must succeed
			// and give an unsolved board.
			Board board = new Board(4, 4, 3, 3, 2 + i % 3);
			Assert.True(board.SetupNewRandom());
			Assert.False(board.IsSolved());
		}
	}

	[Fact]
	public void PawnsSlideAndStackAgainstEachOtherAndBlocks()
	{
		Board board = Load(DeadEndLevel);
		// pawns[0] already lies at x 0, and pawns[1] slides from x 2 to x 1, stopping against it;
		// a second Left moves nothing and returns false.
		Assert.True(board.Move(Board.Movement.Left));
		Assert.Equal(0, board.GetX(board.pawns[0]));
		Assert.Equal(1, board.GetX(board.pawns[1]));
		Assert.False(board.Move(Board.Movement.Left));

		// Down then brings both pawns onto their goals in row 0, and Restart puts pawns[1] back at
		// x 2.
		Assert.True(board.Move(Board.Movement.Down));
		Assert.True(board.IsSolved());
		board.Restart();
		Assert.Equal(2, board.GetX(board.pawns[1]));
	}

	[Fact]
	public void SolvedNeedsEachPawnOnAGoalOfItsColour()
	{
		// The goal colours are swapped, so the same two moves leave each pawn on a goal of the
		// other colour.
		Board board = Load(DeadEndLevel.Replace("\"x\":0,\"y\":0,\"color\":0", "\"x\":0,\"y\":0,\"color\":1").Replace("\"x\":1,\"y\":0,\"color\":1", "\"x\":1,\"y\":0,\"color\":0"));
		board.Move(Board.Movement.Left);
		board.Move(Board.Movement.Down);
		Assert.False(board.IsSolved());
	}

	[Fact]
	public void LoadingRejectsItemsOffTheBoardOrSharingACell()
	{
		Board board = new Board(3, 3, 2, 2, 0);
		// First a block sits at x 3 off the three-wide board, then pawns[1] sits on the block at
		// (2,2); both loads fail and leave no items or pawns.
		Assert.False(board.LoadHT((Hashtable)MiniJSON.jsonDecode(DeadEndLevel.Replace("\"x\":2,\"y\":0", "\"x\":3,\"y\":0"))));
		Assert.False(board.LoadHT((Hashtable)MiniJSON.jsonDecode(DeadEndLevel.Replace("\"x\":2,\"y\":1", "\"x\":2,\"y\":2"))));
		Assert.Empty(board.items);
		Assert.Empty(board.pawns);
	}

	[Fact]
	public void TheSolverFindsTheShortestWayAndLeavesTheBoard()
	{
		Board board = Load(DeadEndLevel);
		AStarSolver solver = new GameObject("Solver").AddComponent<AStarSolver>();
		// The solver returns Left then Down and leaves the board as it was, with pawns[1] still at
		// x 2.
		solver.Solve(board);
		Assert.Equal(new[] { Board.Movement.Left, Board.Movement.Down }, solver.solution);
		Assert.Equal(2, board.GetX(board.pawns[1]));

		board.Move(Board.Movement.Up);
		// From the dead end after Up the solver finds no way, and the solution is null.
		solver.Solve(board);
		Assert.Null(solver.solution);
	}
}
