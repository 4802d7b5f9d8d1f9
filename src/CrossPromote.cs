/*
 * Runs cross-promotion: a persistent singleton downloads a JSON settings file, retrying every
 * second until it decodes, then snapshots which promoted games are installed and checks for a
 * pending reward. Opening a promoted game's store link records that game in Prefs. When the app
 * resumes, CheckForRewards grants one reward if that game is now installed and rewards remain.
 * Per-game settings come from the "titles" table under the current game type. Reward counts,
 * rewarded flags and popup history persist in Prefs, and downloaded game images are cached by game
 * name.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using IDictionary = System.Collections.IDictionary;
using System;

public class CrossPromote : MonoBehaviour {
	static readonly string GAME_LIST_KEY = "androidGames";
	/// <summary>
	/// Set in Start; until then GetInstance logs an error and returns null.
	/// </summary>
	static CrossPromote instance;
	
	/// <summary>
	/// Decoded settings JSON; it stays null until a download decodes, and most members return null
	/// or stop early while it is.
	/// </summary>
	Hashtable settings;
	/// <summary>
	/// Filled once in AfterGetSettings; AppIsInstalled reads this snapshot rather than asking the
	/// platform again.
	/// </summary>
	ArrayList installedGames;
	
	string settingsURL;
	
	/// <summary>
	/// Downloaded textures keyed by game name, created lazily in GetImageForGame.
	/// </summary>
	Dictionary<string,Texture> gameImages; 

	public static CrossPromote GetInstance(){
		if( instance == null ) Debug.LogError( "Attempting to get an instance of CrossPromote when there is none" );
		return instance;
	}

	void Start () {
		// A second instance only logs an error; it still takes over the static instance below.
		if( instance != null ) Debug.LogError( "CrossPromote should be a singleton" );
		DontDestroyOnLoad( this );
		instance = this;
		settingsURL = ServerData.instance.crossPromoteURL;
		if( settings == null ) StartCoroutine( GetSettings() );
	}

	/// <summary>
	/// Loops until a download both succeeds and decodes to a Hashtable; after each failure it waits
	/// one second and tries again, and while offline it polls every frame.
	/// </summary>
	IEnumerator GetSettings(){
		while(true){
			while( Application.internetReachability == NetworkReachability.NotReachable ) yield return true;
			if( ServerData.debugLog ) Debug.Log( Time.time + "Getting settings file " + settingsURL + "       attempt : " +attempt );
			var www = new WWW( settingsURL );

			yield return www;
			
			if( !string.IsNullOrEmpty(www.error) ){
				if( ServerData.debugLog ) Debug.Log( Time.time + " Error getting crosspromote file " + www.error );
			} else {
				if( ServerData.debugLog ) Debug.Log( www.text );
				this.settings = ( Hashtable ) MiniJSON.jsonDecode( www.text );
				// A null decode result counts as a failure and leads to another attempt.
				if( settings == null ){
					if( ServerData.debugLog ) Debug.Log( "Error getting crossPromote" );
				} else {
					ready = true;
					if( ServerData.debugLog ) Debug.Log( "CrossPromote Data loaded" );
					
					
					if( ServerData.debugLog ) Debug.LogWarning( "Number of rewards left " + rewardsLeft );
					
					// Runs after ready is set, so an override of AfterGetSettings already sees
					// loaded settings.
					AfterGetSettings();
					
					break;
				}
			}
			yield return new WaitForSeconds(1);
		}


	}
	
	/// <summary>
	/// Virtual hook; an override that skips this base code leaves installedGames null, so
	/// AppIsInstalled returns false and no startup reward check runs.
	/// </summary>
	protected virtual void AfterGetSettings(){
		installedGames = GetInstalledGames();
		StartCoroutine( CheckForRewards() );
	}
	
	public bool ready{
		get{ return isReady; }
		private set{ isReady = value; }
	}
	/// <summary>
	/// Null when settings are not loaded or the androidGames entry is absent or not a list.
	/// </summary>
	public ArrayList games{ get{ return settings == null ? null : ( settings.ContainsKey( GAME_LIST_KEY ) ? settings[ GAME_LIST_KEY ] as ArrayList : null );}}
	
	Hashtable titles{ get{
			if( settings == null ) return null;
			if( !settings.ContainsKey( "titles" ) ){
				Debug.LogError( "Cant find titles in crossPromote settings file" );
				return null;
			}
			return settings[ "titles" ] as Hashtable;
		}
	}
	/// <summary>
	/// Keyed by the game type's string form, the same string used to leave the current game out of
	/// game lists.
	/// </summary>
	public Hashtable gameSettings{ get{ 
			if( titles == null ){
				Debug.LogError( "No titles data" );
				return null;
			}
			if( !titles.ContainsKey( ServerData.instance.gameType.ToString() ) ){
				Debug.LogWarning( "Cant find crosspromotion data for game " + ServerData.instance.gameType.ToString() );
				return null;
			}
			return 	titles[ ServerData.instance.gameType.ToString() ] as Hashtable;
		} 
	}
	
	/// <summary>
	/// The server's "rewards" value is only the default passed to Prefs.GetInt; with rewards 3 and
	/// nothing stored, reading gives 3, and one GiveRewardForGame then stores 2, which later reads
	/// return.
	/// </summary>
	public int rewardsLeft{
		get{ return Prefs.GetInt("numberOfRewardsLeft", ( gameSettings != null ) ? ( gameSettings.ContainsKey("rewards") ? ( int ) UVUtil.ToLong(gameSettings[ "rewards" ]) : 0 ) : 0 ); }
		set{ Prefs.SetInt("numberOfRewardsLeft", value) ; }
	}
	
	/// <summary>
	/// WasGameRewarded tests only that this key exists, so the stored value 1 itself is never read.
	/// </summary>
	void SetGameRewarded( Hashtable game ){
		Prefs.SetInt( "gameWasRewarded" + game["name"].ToString(), 1 );
	}
	
	public bool WasGameRewarded( Hashtable game ){
		return Prefs.HasKey( "gameWasRewarded" + game["name"].ToString() );
	}
	
	/// <summary>
	/// The game entry must hold a boxed bool under "reward"; the unboxing cast throws on a missing
	/// or non-bool value.
	/// </summary>
	public bool CanGameBeRewarded( Hashtable game ){
		return ( bool ) game["reward"] && !WasGameRewarded( game );
	}
	
	/// <summary>
	/// Every listed game except the current one that is flagged for reward and not yet rewarded;
	/// null when the game list is missing.
	/// </summary>
	public ArrayList gamesWithRewards{
		get{
			if( games == null ){
				Debug.LogError( "No Games with rewards found" );
				return null;
			}
			var result = new ArrayList();
			foreach( Hashtable game in games ){
				if( game["name"].ToString() == ServerData.instance.gameType.ToString() ){
					continue;
				}
				
				if( !CanGameBeRewarded( game ) ){
					continue;
				}
				
				result.Add( game );
			}
			return result;
		}
	}
	
	
	/// <summary>
	/// Unlocks one locked pack; returns false when none are locked, which tells GiveRewardForGame
	/// that nothing was given.
	/// </summary>
	public virtual bool GiveReward(){
		var lockedPack = PackManager.GetInstance().GetLockedPack();
		if( lockedPack == null ){
			return false;
		}
		lockedPack.Unlock();
		return true;
	}
	
	/// <summary>
	/// Marking the game, the thanks screen and the decrement all happen only when GiveReward
	/// succeeds, so a failed unlock leaves the game rewardable.
	/// </summary>
	public virtual void GiveRewardForGame( Hashtable game ){
		if( ServerData.debugLog ) Debug.Log( "Give reward for " + game["name"].ToString() );
		if( GiveReward() ){
			SetGameRewarded( game );
			ShowGotRewardScreen( game );
			rewardsLeft--;
		}
	}
	
	/// <summary>
	/// Smallest of locked packs, stored rewards left and rewardable games; with 4 locked packs, 2
	/// rewards left and 3 games it returns 2.
	/// </summary>
	public virtual int GetNumberOfRewardsAvailable(){
		var lockable = PackManager.GetInstance().GetNumberOfLockedPacks();
		lockable = Mathf.Min( lockable, rewardsLeft );
		return Mathf.Min( lockable, gamesWithRewards.Count );
	}
	
	/// <summary>
	/// Keeps only games with a non-empty urlScheme that the platform reports as installed.
	/// </summary>
	public ArrayList GetInstalledGames(){
		var list = new ArrayList();
		foreach( Hashtable game in games ){
			if( !game.ContainsKey("urlScheme") ) continue;
			if( string.IsNullOrEmpty(game["urlScheme"].ToString() ) ){
				continue;
			}
			if( !IsGameInstalled( game ) ) continue;
			list.Add( game );
		}
		
		return list;
	}

	public bool IsGameInstalled( Hashtable game ){
		return UVBinding.IsAppInstalled( game["urlScheme"].ToString() );
	}
	
	/// <summary>
	/// A cache hit calls onGetImage before this method returns; a miss starts a download coroutine.
	/// </summary>
	public void GetImageForGame( Hashtable game, System.Action<Texture> onGetImage ){
		if( gameImages == null ) gameImages = new Dictionary<string, Texture>();
		if( gameImages.ContainsKey( game["name"].ToString() ) ){
			onGetImage( gameImages[ game["name"].ToString() ] );
			return;
		}
		StartCoroutine( GetImage( game, onGetImage ) );
	}
	
	/// <summary>
	/// Number of image downloads in progress.
	/// </summary>
	int getting = 0;
	IEnumerator GetImage( Hashtable game, System.Action<Texture> onComplete ){
		while( Application.internetReachability == NetworkReachability.NotReachable ) yield return true;
		while( getting > 5 ) yield return true;
		getting++;
		var w = new WWW( game[ "imageURL" ].ToString() );
		// Also stops waiting once another request for the same name has filled the cache.
		while( !w.isDone && !gameImages.ContainsKey( game["name"].ToString() ) ){
			yield return true;
		}
		// Another request already cached this game's image, so that texture is used and this
		// download is dropped.
		if( gameImages.ContainsKey( game["name"].ToString() ) ){
			getting--;
			onComplete( gameImages[ game["name"].ToString() ] );
			yield break;
		}
		// On a download error, onComplete is not called.
		if( w.error != null ){
			Debug.Log( "Error loading game picture" );
		} else {
			var texture = w.texture;
			gameImages[ game["name"].ToString() ] = texture;
			if( onComplete != null ) onComplete( texture );
		}
		getting--;
	}
	
	/// <summary>
	/// Checks the snapshot taken in AfterGetSettings, so a game installed after that is not found
	/// here.
	/// </summary>
	public bool AppIsInstalled( Hashtable game ){
		if( installedGames == null ) return false;
		foreach( Hashtable installedGame in installedGames ){
			if( installedGame[ "name" ] == game[ "name" ] ) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Records a rewardable game as pending before leaving for the store, so the check after resume
	/// knows which game to look for.
	/// </summary>
	public void OpenStoreForGame( Hashtable game ){
		if( CanGameBeRewarded( game ) ){
			SetGameForRewardCheck( game );
		}
		Application.OpenURL( game[ "storeLink" ].ToString() );
	}
	
	/// <summary>
	/// Only one pending name is kept; a later store visit overwrites an earlier one.
	/// </summary>
	void SetGameForRewardCheck( Hashtable game ){
		Prefs.SetString( "CheckForReward", game["name"].ToString() );
	}
	
	/// <summary>
	/// Waits for loading to finish, since rewarding may unlock packs or show UI. A reward goes out
	/// only while the server's count has one left. The pending key is deleted whether or not a
	/// reward was given, so each store visit is checked only once.
	/// </summary>
	IEnumerator CheckForRewards(){
		while( !Loader.complete ){
			yield return true;
		}
		if( Prefs.HasKey("CheckForReward") ){
			var rewardedGameName = Prefs.GetString("CheckForReward");
			Hashtable gameToCheck = null;
			// A pending name that is no longer in the game list finds no game and grants nothing.
			foreach( Hashtable game in games ){
				if( game["name"].ToString() == rewardedGameName ){
					gameToCheck = game;
					break;
				}
			}
			if( gameToCheck != null ){
				// Installation is asked of the platform directly here, not read from the startup
				// snapshot.
				if( IsGameInstalled( gameToCheck ) && !WasGameRewarded( gameToCheck ) && rewardsLeft > 0 ){
					GiveRewardForGame( gameToCheck );
					MetricsManager.GetInstance().NotifyCrossPromoteInstall( gameToCheck["name"].ToString() );
				}
			}
			Prefs.DeleteKey( "CheckForReward" );
		}
	}
	
	/// <summary>
	/// Each return from the background re-runs the reward check, but only after settings are
	/// loaded, since the check walks the game list.
	/// </summary>
	void OnApplicationPause( bool paused ){
		if( this.settings == null ) return;
		if( !paused ){
			StartCoroutine( CheckForRewards() );
		}
	}
	
	/// <summary>
	/// Backing field for ready.
	/// </summary>
	bool isReady;
	int attempt;
	
	/// <summary>
	/// Needs gameSettings to be present and to contain a "thanksScreen" table with "title", "body"
	/// and "button" entries.
	/// </summary>
	Hashtable rewardScreenHT{ get{ return gameSettings[ "thanksScreen" ] as Hashtable; } }
	
	/// <summary>
	/// Hides the promotion menu while the thanks popup shows and remembers whether to reopen it
	/// when the popup's button is pressed.
	/// </summary>
	protected virtual void ShowGotRewardScreen( Hashtable game ){
		var popup = AlertPopup.GetInstance();
		popup.onButton += OnRewardScreenButton;
		isCrossPromotionOpen = CrossPromoteMenu.GetInstance().isShowing;
		if( isCrossPromotionOpen ){
			CrossPromoteMenu.GetInstance().Hide();
		}
		
		// "%game" in the body becomes the game's name, so "Thanks for installing %game!" with name
		// "Puzzle" becomes "Thanks for installing Puzzle!".
		var bodyText = rewardScreenHT[ "body" ].ToString().Replace( "%game", game[ "name" ].ToString() );
		popup.Show( rewardScreenHT[ "title" ].ToString(), bodyText, new string[]{ rewardScreenHT[ "button" ].ToString() } );
	}
	
	/// <summary>
	/// Unsubscribes first, so later popups do not reopen the menu.
	/// </summary>
	void OnRewardScreenButton( string button ){
		AlertPopup.GetInstance().onButton -= OnRewardScreenButton;
		if( isCrossPromotionOpen ){
			CrossPromoteMenu.GetInstance().Show();
		}
	}





	
	/// <summary>
	/// Whether the promotion menu was showing when the thanks popup opened.
	/// </summary>
	bool isCrossPromotionOpen;
	
	/// <summary>
	/// Null when ServerData.settings or gameSettings is missing, or gameSettings has no
	/// "popupSettings" table.
	/// </summary>
	Hashtable crossPromotePopupSettings{ get{ return ( ServerData.settings == null || gameSettings == null ) ? null : ( gameSettings.ContainsKey( "popupSettings" ) ?  gameSettings[ "popupSettings" ] as Hashtable : null ); } }
	
	/// <summary>
	/// These three values fall back to -1 when the popup settings are missing.
	/// </summary>
	public int hoursBeforeFirstPopup{ get{ return ( crossPromotePopupSettings != null ? ( int ) UVUtil.ToLong( crossPromotePopupSettings["HoursBeforeFirstShow"] ) : -1 );  } }
	public int maxNumberOfPopupShows{ get{ return ( crossPromotePopupSettings != null ? ( int ) UVUtil.ToLong( crossPromotePopupSettings["MaxNumberOfShows"] ) : -1 );  } }
	public int hoursBetweenPopupShows{ get{ return ( crossPromotePopupSettings != null ? ( int ) UVUtil.ToLong( crossPromotePopupSettings["HoursBetweenShows"] ) : -1 );  } }
	
	/// <summary>
	/// -1 means no limit is configured; otherwise, for example, MaxNumberOfShows 3 with one show so
	/// far leaves 2.
	/// </summary>
	public int numberOfPopupShowsLeft{
		get{
			if( maxNumberOfPopupShows == -1 ){
				return -1;
			}
			return maxNumberOfPopupShows - numberOfPopupShows;
		}
	}
	
	public int numberOfPopupShows{
		get{ return Prefs.GetInt( "NumberOfCrossPromotePopupShows", 0 ); }
		set{ Prefs.SetInt( "NumberOfCrossPromotePopupShows", value ); }
	}
	
	/// <summary>
	/// Counts the show and stores its time, which ShouldShowPopup uses for the next interval.
	/// </summary>
	public void ShowPopup(){
		numberOfPopupShows++;
		CrossPromoteMenu.GetInstance().Show();
		lastTimeShowedPopup = DateTime.Now;
	}
	
	/// <summary>
	/// Stored as a tick count in a string; the default "0" gives tick zero, far in the past, so any
	/// interval has already passed.
	/// </summary>
	DateTime lastTimeShowedPopup{
		get{ 
			return new DateTime( long.Parse ( Prefs.GetString("CrossPromotePopupLasttTime", "0" ) ) );
		}
		set{ 
			Prefs.SetString( "CrossPromotePopupLasttTime", value.Ticks.ToString() );
		}
	}
	
	/// <summary>
	/// Needs network access, popup settings and a show left; the first show waits
	/// HoursBeforeFirstShow from first install, and later ones wait HoursBetweenShows from the last
	/// show, so with 24 hours between shows and a last show 30 hours ago it returns true.
	/// </summary>
	public bool ShouldShowPopup(){
		if( Application.internetReachability == NetworkReachability.NotReachable ){
			return false;
		}
		
		if( crossPromotePopupSettings == null ){
			Debug.LogWarning( "null crossPromotePopupSettings" );
			return false;
		}
		
		if( numberOfPopupShowsLeft <= 0 ){
			return false;
		}

		if( numberOfPopupShows == 0 ){
			var time = DateTime.Now.Subtract( ServerData.instance.firstInstall );
			if( time.TotalHours >= hoursBeforeFirstPopup ){
				return true;
			}
		} else {
			var time = DateTime.Now.Subtract( lastTimeShowedPopup );
			if( time.TotalHours >= hoursBetweenPopupShows ){
				return true;
			}
		}
		return false;
	}
}
