/*
 * Shows the list of promoted games as a singleton menu that is added, on first use, to the scene
 * object named Popup_MoreGames. Show refuses with a no-internet alert until the network is
 * reachable and CrossPromote has loaded its settings. Otherwise it suspends game controls,
 * rebuilds the list and texts and opens the panel. When rewards are available the list holds only
 * rewardable games with reward texts; otherwise it holds every game except the current one. Row
 * clicks grant a reward for an installed game or open the store, and closing gives controls back.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Hashtable = System.Collections.Hashtable;
using System;

public class CrossPromoteMenu : Menu {
	public static readonly string itemPath = "MenuItems/Item_Game";
	public Action<Hashtable> onSelectGame;
	public Action onClose;
	
	CrossPromote crossPromote;
	
	static CrossPromoteMenu instance;
	
	public bool isShowing{ get{ return mapper.popupPanel.IsShowing; } }
	
	public static CrossPromoteMenu GetInstance(){
		if( instance == null ){
			instance = MakeInstance();
		}
		return instance;
	}
	
	/// <summary>
	/// Game controls as they were before the menu took them away; restored on close.
	/// </summary>
	bool activeControls;
	
	private static CrossPromoteMenu MakeInstance(){
		var go = GameObject.Find("Popup_MoreGames");
		if( go == null ){
			Debug.LogError( "menu not found!" );
			return null;
		}
		return go.AddComponent<CrossPromoteMenu>();
	}
	
	void UpdateScreen(){
		FillGameList();
		UpdateTexts();
	}
	
	void UpdateTexts(){
		if( crossPromote.GetNumberOfRewardsAvailable() > 0 ){
			mapper.texts[ "Text_Title" ].Text = LocalizerDB.GetInstance().GetText("PromoTitleReward");
			mapper.texts[ "Text_Body" ].Text = LocalizerDB.GetInstance().GetText( "PromoTitleRewardBody" );
		} else {
			mapper.texts[ "Text_Title" ].Text = LocalizerDB.GetInstance().GetTextOrKey( crossPromote.gameSettings[ "titleNoReward" ].ToString() );
			mapper.texts[ "Text_Body" ].Text = LocalizerDB.GetInstance().GetTextOrKey( crossPromote.gameSettings[ "bodyNoReward" ].ToString() );
		}
	}
	
	void FillGameList(){
		ArrayList clist = null;
		
		if( crossPromote.GetNumberOfRewardsAvailable() > 0 ){
			clist = crossPromote.gamesWithRewards;
		} else {
			clist = crossPromote.games;
		}

		mapper.scrollList.ClearList( true );
		// The full game list can include the current game, so it is skipped here.
		foreach( Hashtable game in clist ){
			if( game[ "name" ].ToString() == ServerData.instance.gameType.ToString() ){
				continue;
			}
			var item = mapper.scrollList.CreateItem( Resources.Load( itemPath ) as GameObject );
			var menuItem = item.gameObject.AddComponent<CrossPromoteGameItem>();
			menuItem.onRewardClick += OnRewardClick;
			menuItem.onInstallClick += OnInstallClick;
			menuItem.LoadGame( game );
		}
	}
	
	public override void Show(){
		crossPromote = CrossPromote.GetInstance();
		if( Application.internetReachability == NetworkReachability.NotReachable || !CrossPromote.GetInstance().ready ){
			UVUtil.ShowAlert( LocalizerDB.GetInstance().GetText( "NoInternetTitle" ), 
				LocalizerDB.GetInstance().GetText( "NoInternetBody"), LocalizerDB.GetInstance().GetText( "OK" )  );
			return;
		}
		if( Game.anInstance != null ){
			Debug.Log( "activeControls" );
			activeControls = Game.anInstance.activeControls;
			Game.anInstance.activeControls = false;
		}
		UpdateScreen();
		base.Show();
		StartCoroutine( VerifyNoControls() );
	}
	
	/// <summary>
	/// Turns controls off again a second later, in case something turned them back on while the
	/// menu opened; those controls are then given back on close.
	/// </summary>
	IEnumerator VerifyNoControls(){
		yield return new WaitForSeconds(1);
		if( Game.anInstance != null && isShowing ){
			Debug.Log( "activeControls" );
			activeControls = activeControls || Game.anInstance.activeControls;
			Game.anInstance.activeControls = false;
		}
	}

	void Button_CloseClick( ){
		Hide();
		if( Game.anInstance != null ){
			// Controls come back on if they were on before opening or were turned on meanwhile.
			Game.anInstance.activeControls = activeControls || Game.anInstance.activeControls;
		}
		if( onClose != null ) onClose();
	}
	
	void OnRewardClick( Hashtable game ){
		if( ServerData.debugLog ) Debug.Log( "OnRewardClick " + game[ "name" ].ToString() );
		// AppIsInstalled uses the startup snapshot, so a game installed later goes to the store
		// path, which records it for the check after resume.
		if( crossPromote.AppIsInstalled( game ) ){
			if( !crossPromote.CanGameBeRewarded( game ) ){
				if( ServerData.debugLog ) Debug.LogWarning( "Game cant be rewarded" );
				return;
			}
			crossPromote.GiveRewardForGame( game );
		} else {
			crossPromote.OpenStoreForGame( game );
		}
	}
	
	void OnInstallClick( Hashtable game ){
		crossPromote.OpenStoreForGame( game );
	}
}
