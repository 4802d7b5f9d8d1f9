/*
 * Runs one puzzle board at a time. It builds the board from a JSON string, from a level of the
 * current pack, or at random, and attaches a renderer. It runs the solver to find the fewest
 * moves, then counts the player's moves and turns them into stars when the board is solved. The
 * fields solved, moves, minMovesForLevel and activeControls tie Move, RestartBoard, NewBoard and
 * BoardSolved together. Start must create the solver and audio sources before its first NewBoard
 * call, because NewBoard plays the swish sound and runs the solver. After a level ends, the popup
 * callbacks lead to the next level, a locked-pack purchase flow or the pack menus.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class Game : MonoBehaviour
{
	/// <summary>
	/// Set in Start, so it points at the most recently started Game.
	/// </summary>
	public static Game anInstance;

	/// <summary>
	/// Static, so subscribers stay attached across Game instances. It receives the pack, the level
	/// and the star count.
	/// </summary>
	public static Action<LevelPack, int, int> onLevelComplete;
	public Action<int> onNewBoard;
	public Action<int> onMove;

	/// <summary>
	/// Set from the solver's solution length in NewBoard. It feeds the star rating, the move cap
	/// and GetBestForLevel.
	/// </summary>
	private int minMovesForLevel;
	public static readonly int minMaxMoves = 8;

	public LevelPack pack;
	public int level;
	public int moves;
	public Board board;
	public GameObject boardRendererPrefab;
	public BoardRenderer boardRenderer;
	public Solver solver;
	public int width = 3;
	public int height = 3;
	public int numberOfColors = 3;
	public int numberOfBlocks = 4;
	public int numberOfPawns = 3;
	public string json;
	/// <summary>
	/// Once true, Move rejects input until RestartBoard or NewBoard resets it.
	/// </summary>
	private bool solved;
	public bool activeControls;
	/// <summary>
	/// Reset to zero by NewBoard, so every fifth restart of the same board triggers PromptHints.
	/// </summary>
	private int restarts;
	private AudioClip successAudioClip;
	private AudioClip failAudioClip;
	private AudioSource successAudio;
	private AudioSource swishInAudio;

	void Start()
	{
		anInstance = this;
		InGameScreen.onBack += Clear;

		solver = gameObject.AddComponent<AStarSolver>();
		successAudio = gameObject.AddComponent<AudioSource>();
		successAudio.playOnAwake = false;
		
		if(ServerData.audioMood == "MAJOR")
		{
			successAudioClip = (AudioClip)Resources.Load("Audio/SFX/Major/Success C Maj");
			failAudioClip = (AudioClip)Resources.Load("Audio/SFX/Fail");
		}
		else if(ServerData.audioMood == "MINOR")
		{
			successAudioClip = (AudioClip)Resources.Load("Audio/SFX/Minor/Success Min");
			failAudioClip = (AudioClip)Resources.Load("Audio/SFX/Fail");
		}
		
		swishInAudio = gameObject.AddComponent<AudioSource>();
		swishInAudio.playOnAwake = false;
		
		swishInAudio.clip = (AudioClip)Resources.Load("Audio/SFX/Swoosh");

		// Runs after the audio sources and solver exist, since NewBoard uses both.
		NewBoard();
	}

	IEnumerator DoFailAudio()
	{
		yield return new WaitForSeconds(0.5f);
		audio.PlayOneShot(failAudioClip);
	}
	
	/// <summary>
	/// The move cap is four over the optimum, but never below minMaxMoves. With an optimum of 2 the
	/// cap is max(8, 6) = 8, and with an optimum of 6 it is 10.
	/// </summary>
	public int GetMaxMovesForLevel()
	{
		return Mathf.Max(minMaxMoves, minMovesForLevel + 4);
	}

	/// <summary>
	/// Returns whether the board actually changed, and only changed moves are counted.
	/// </summary>
	public bool Move(Board.Movement movement)
	{
		if(!activeControls) return false;

		if(board == null) return false;
		
		if(solved)	return false;

		bool moved = board.Move(movement);

		if(moved)
		{
			moves++;
			if(onMove != null) onMove(moves);
		}

		// Re-checked after every attempt. BoardSolved fires only when this move both changed the
		// board and solved it.
		solved = board.IsSolved();

		if(moved && solved)
		{
			BoardSolved();
		}

		return moved;
	}
	
	/// <summary>
	/// Clears the move counter and solved flag and re-enables input. The board's level stays the
	/// same.
	/// </summary>
	public void RestartBoard()
	{
		activeControls = true;
		
		solved = false;
		moves = 0;
		restarts++;

		if(restarts % 5 == 0)
		{
			PromptHints();
		}

		board.Restart();
		boardRenderer.Restart();
		
		// Reports zero moves so move displays reset.
		if(onMove != null) onMove(moves);

		MetricsManager.GetInstance().NotifyLevelRestart(pack, level);
	}

	/// <summary>
	/// The source order is the json field first, then the pack level, then a random board when
	/// there is no pack or the pack returns no level.
	/// </summary>
	public void NewBoard()
	{
		swishInAudio.Play();

		solved = false;
		moves = 0;

		board = new Board(width, height, numberOfPawns, numberOfColors, numberOfBlocks);

		bool loaded = true;

		if(string.IsNullOrEmpty(json))
		{
			Hashtable levelHT = null;

			if(pack != null)
			{
				levelHT = pack.GetLevel(level);
				if(levelHT != null)
				{
					loaded = board.LoadHT(levelHT);
				}
			}

			// Also reached when the pack has no parsed level list, because GetLevel then returns
			// null.
			if(levelHT == null)
			{
				Debug.Log("Randomize board");
				loaded = board.SetupNewRandom();
			}
		}
		else
		{
			Debug.Log("Load board");
			loaded = board.LoadHT((Hashtable)MiniJSON.jsonDecode(json));
		}

		// The renderer is created only for a successfully loaded board, but the solver below runs
		// either way.
		if(loaded)
		{
			GameObject go = (GameObject)Instantiate (Resources.Load ("GameItems/BoardRenderer"));
			go.transform.parent = transform;
			boardRenderer = go.GetComponent<BoardRenderer>();
			boardRenderer.Setup (board);
			boardRenderer.onNewBoardTransitionEnd += OnNewBoardTransitionEnd;
			// Scales the board so that width 3 keeps scale 1. For example, width 5 gives 0.6.
			transform.localScale = Vector3.one * 3f / width;
		}
		else
		{
			Debug.LogWarning("I cound'nt create a borad with the current setup");
		}

		activeControls = true;

		// Solves from the starting position, so solution.Count is the optimum used for stars.
		solver.Solve(board);
		minMovesForLevel = solver.solution.Count;

		restarts = 0;

		// A board with no pack (randomized or loaded from json) gets no tutorial.
		if(pack != null && pack.order == 0 && level < 3) Tutorializer.GetInstance().Show(this);
		
		if(onNewBoard != null) onNewBoard(level);
		
		User.me.SetLevel(pack, level);
		MetricsManager.GetInstance().NotifyLevelStart(pack, level);
	}
	
	private void OnNewBoardTransitionEnd()
	{
	}

	/// <summary>
	/// Input is turned off first, so no move can land while the end sequence plays.
	/// </summary>
	public void BoardSolved()
	{
		int stars = GetStarsForLevel(moves, minMovesForLevel);

		activeControls = false;

		boardRenderer.BoardSolved();

		// A solved board that went over the move cap counts as a failure, and no stars are saved.
		if(stars == 0)
		{
			BoardFailed();
			return;
		}

		// Stored stars never decrease. The next level is unlocked only on a star-earning finish.
		pack.SetStarsForLevel(level, stars);
		pack.UnlockLevel(level+1);

		StartCoroutine(BoardSolvedPart2(0.8f, true));
	}

	/// <summary>
	/// The solved parameter here is the outcome passed in, not the field. The sequence waits 0.3 s,
	/// plays the sound and reports metrics, waits 0.5 s more, then shows the end popup.
	/// </summary>
	IEnumerator BoardSolvedPart2(float t, bool solved)
	{
		yield return new WaitForSeconds(0.3f);
		if(solved)
		{
			successAudio.PlayOneShot(successAudioClip);
			MetricsManager.GetInstance().NotifyLevelCompleted(pack, level, GetStarsForLevel(moves, minMovesForLevel));
			if(onLevelComplete != null) onLevelComplete(pack, level, GetStarsForLevel(moves, minMovesForLevel));
		}
		else
		{
			// DoFailAudio adds its own 0.5 s delay before the fail sound.
			StartCoroutine(DoFailAudio());
			MetricsManager.GetInstance().NotifyLevelFail(pack, level);
		}
		yield return new WaitForSeconds(0.5f);
		// Callbacks are re-registered each time, so the popup's Again and Next buttons call this
		// Game.
		LevelEndPopup.SetOnAgain(OnButtonAgain);
		LevelEndPopup.SetOnNext(OnButtonNext);
		int stars = GetStarsForLevel(moves, minMovesForLevel);
		LevelEndPopup.GetInstance().Show(solved, moves, minMovesForLevel, GetMaxMovesForLevel(), stars, pack, level);
	}
	
	private void PromptHints ()
	{
		if (!Prefs.HasKey("PromptHints")) {
			Prefs.SetInt("PromptHints", 1);
			HintsPrompt.GetInstance().Show();
		}
		InGameScreen.GetInstance().DoHintAnimation();
	}

	private void BoardFailed()
	{
		StartCoroutine(BoardSolvedPart2(0.3f, false));
	}

	void OnButtonAgain()
	{
		RestartBoard();

		if(onNewBoard != null) onNewBoard(level);
	}

	void OnButtonNext()
	{
		// Unity's overloaded equality reports a destroyed Game as null. The popup callback can
		// outlive the object that Clear destroyed.
		if(this == null)
		{
			Debug.LogWarning("Game has been destroyed");
			return;
		}

		StartCoroutine(Next());
	}

	/// <summary>
	/// A locked pack past its trial levels goes to the purchase menu. Otherwise at most one of
	/// review, cross-promotion or interstitial is shown, then play advances.
	/// </summary>
	private IEnumerator Next()
	{
		Prefs.Save();

		// if pack is locked, show trial complete menu
		if(pack.IsLocked() && level >= pack.trialLevels)
		{
			string allPacksPrice = string.Empty;
			
			DorberiaProduct allPacksProduct = ServerData.instance.GetAllPacksProduct();
			if(allPacksProduct != null) allPacksPrice = "$" + allPacksProduct.getPrice();

			TrialCompleteMenu.GetInstance().onBuy += OnBuyPack;
			TrialCompleteMenu.GetInstance().onBuyAll += OnBuyAllPacks;
			TrialCompleteMenu.GetInstance().onDismiss += OnDismissTrialComplete;

			TrialCompleteMenu.GetInstance().Show(pack, "$" + pack.GetPrice(), allPacksPrice);
		}
		else
		{
			// A review is asked for only from level 10 on, and only after a finish at the optimum
			// move count.
			if(level >= 10 && RateUsManager.GetInstance().ShouldShowRateUs() && GetBestForLevel() == moves)
			{
				if(ServerData.debugLog) Debug.Log("Next ask review");
				RateUsManager.GetInstance().AskForReview();
			}
			else if(pack.order == 0 && level < 5)
			{
				// don't show interstitial
			}
			else if(CrossPromote.GetInstance().ShouldShowPopup())
			{
				CrossPromote.GetInstance().ShowPopup();
			}
			else if(AdManager.instance != null)
			{
				AdManager.instance.ShowInterstitialAd();
			}
			
			// Levels are 1-based, so level equal to numberOfLevels means the last level is done.
			if(level < pack.numberOfLevels)
			{
				if(pack.IsLevelLocked(level+1))
				{
					AlertPopup.GetInstance().Show(
					                              LocalizerDB.GetInstance().GetText("NextLevelLocked"), 
					                              LocalizerDB.GetInstance().GetText("NextLevelLockedBody"), 
					                              new string[]{LocalizerDB.GetInstance().GetText("OK")}
					);
				}
				else
				{
					// The old renderer is hidden before NewBoard creates a fresh one.
					board = null;
					boardRenderer.HideBoard();
					level++;
					NewBoard();
					if(onNewBoard != null) onNewBoard(level);
				}
				yield return true;
			}
			else
			{
				// The pack-completed menu appears only if the last level has stars saved.
				if(pack.GetStarsForLevel(pack.numberOfLevels) > 0)
				{
					PackCompletedMenu.SetOnNext(OnEndLevelPackNext);
					PackCompletedMenu.SetOnReplay(OnEndLevelPackReplay);
					PackCompletedMenu.GetInstance().Show();
				}
			}
		}
	}

	/// <summary>
	/// Any of the three trial-menu outcomes removes all three handlers, so only one outcome is
	/// acted on.
	/// </summary>
	void UnregisterTrialCompleteDelegates()
	{
		TrialCompleteMenu.GetInstance().onBuy -= OnBuyPack;
		TrialCompleteMenu.GetInstance().onBuyAll -= OnBuyAllPacks;
		TrialCompleteMenu.GetInstance().onDismiss -= OnDismissTrialComplete;
	}

	void OnBuyAllPacks()
	{
		UnregisterTrialCompleteDelegates();

		if(ServerData.ready)
		{
			// Purchase handlers are added per purchase, and both the success and failure paths
			// remove them.
			Purchaser.GetInstance().onPurchaseFailed += OnPurchasePackFailed;
			Purchaser.GetInstance().onPurchaseSuceeded += OnPurchasePackSucceeded;

			DorberiaProduct product = ServerData.instance.GetAllPacksProduct();
			Purchaser.GetInstance().PurchaseProduct(product, true);
		}
		else
		{
			UVUtil.ShowAlert(LocalizerDB.GetInstance().GetText("BuyPack"), LocalizerDB.GetInstance().GetText("BuyPackNoInternet"), LocalizerDB.GetInstance().GetText("OK"));
		}
	}

	void OnBuyPack(LevelPack pack)
	{
		UnregisterTrialCompleteDelegates();

		if(ServerData.ready)
		{
			Dictionary<string, DorberiaProduct> packsForSale = ServerData.instance.GetLevelPacksForSale();

			Purchaser.GetInstance().onPurchaseFailed += OnPurchasePackFailed;
			Purchaser.GetInstance().onPurchaseSuceeded += OnPurchasePackSucceeded;

			// The store product is looked up by the pack's bundleIdentifier in the server's price
			// list.
			Purchaser.GetInstance().PurchaseProduct(packsForSale[pack.bundleIdentifier], true);
		}
		else
		{
			UVUtil.ShowAlert(LocalizerDB.GetInstance().GetText("BuyPack"), LocalizerDB.GetInstance().GetText("BuyPackNoInternet"), LocalizerDB.GetInstance().GetText("OK"));
		}
	}

	void UnregisterPurchaseEvents()
	{
		Purchaser.GetInstance().onPurchaseFailed -= OnPurchasePackFailed;
		Purchaser.GetInstance().onPurchaseSuceeded -= OnPurchasePackSucceeded;
	}

	void OnPurchasePackFailed()
	{
		UnregisterPurchaseEvents();
	}

	/// <summary>
	/// After a purchase, Next runs again, which re-checks whether the pack is still locked.
	/// </summary>
	void OnPurchasePackSucceeded(DorberiaProduct product)
	{
		UnregisterPurchaseEvents();

		// We don't want to clear the level if we switched places (e.g. by selecting a different pack)
		if(this != null) 
		{
			NextLevel();
		}
	}

	void OnDismissTrialComplete()
	{
		UnregisterTrialCompleteDelegates();

		InGameScreen.GetInstance().GoToPackSelect();
	}

	public void OnEndLevelPackNext()
	{
		InGameScreen.GetInstance().GoToPackSelect();
	}

	public void OnEndLevelPackReplay()
	{
		InGameScreen.GetInstance().GoToLevelSelect(pack, 1);
	}

	/// <summary>
	/// Undoes the onBack subscription made in Start before destroying the object.
	/// </summary>
	public void Clear()
	{
		InGameScreen.onBack -= Clear;

        Destroy(gameObject);
    }

    public int GetBestForLevel()
    {
 		return minMovesForLevel;
    }

	/// <summary>
	/// Solves from the current position rather than the start, so the hint fits the player's moves
	/// so far.
	/// </summary>
	public void UseHint()
	{
		if(board.IsSolved()) return;

		// If the moves so far plus the remaining solution exceed the cap, a popup is shown. For
		// example, 6 moves plus 4 remaining gives 10, which exceeds a cap of 9.
		solver.Solve(board);

		if(solver.solution == null)
		{
			StateUnsolvablePopup.GetInstance().onRestart += StateUnsolvableRestart;
			StateUnsolvablePopup.GetInstance().Show(LocalizerDB.GetInstance().GetTextOrKey("Restart the level to try again"));
			return;
		}

		// not enough moves left?
		if(moves + solver.solution.Count > GetMaxMovesForLevel())
		{
			StateUnsolvablePopup.GetInstance().onRestart += StateUnsolvableRestart;
			StateUnsolvablePopup.GetInstance().Show(LocalizerDB.GetInstance().GetTextOrKey("Not enough moves left"));
			return;
		}

		if(solver.solution.Count == 0)
		{
			return;
		}

		Board.Movement solution = solver.solution[0];

		// One hint is spent. The first solution step then goes through Move, so counting and the
		// solve check apply as for a player move.
		ServerData.instance.SetHints(ServerData.instance.GetHints()-1);

		Move(solution);

		MetricsManager.GetInstance().NotifyLevelUseHint(pack, level);
	}

	public void NextLevel()
	{
		StartCoroutine(Next());
	}
	
	/// <summary>
	/// With best 5 the cap is 9. Then 5 moves gives 3 stars, 7 moves gives 2 because 7 - 2 ≤ 5, 9
	/// moves gives 1, and 10 moves gives 0.
	/// </summary>
	int GetStarsForLevel(int moves, int best)
	{
		if(moves <= best) 
		{
			return 3;
		}
		else if(moves-2 <= best)
		{
			return 2;
		}
		else if(moves <= GetMaxMovesForLevel()) 
		{
			return 1;
		}
		else
		{
			return 0;
		}
	}
	
	/// <summary>
	/// Removes itself, so a later popup restart is not handled twice.
	/// </summary>
	void StateUnsolvableRestart()
	{
		StateUnsolvablePopup.GetInstance().onRestart -= StateUnsolvableRestart;
		RestartBoard();
	}
}
