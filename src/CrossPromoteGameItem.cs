/*
 * Fills one promoted-game row: LoadGame keeps the game table, maps the row's child objects,
 * requests its picture from CrossPromote, writes title and description, and sets up the buttons.
 * Only one of the two buttons is brought forward and wired: to the reward action if the game can
 * be rewarded and rewards remain, otherwise to the install action. Clicks go to the owner through
 * onRewardClick or onInstallClick with the game table.
 */
using UnityEngine;
using System.Collections;
using System;

public class CrossPromoteGameItem : MonoBehaviour {
	ObjectMapper mapper;
	public Hashtable game;
	
	public Action<Hashtable> onRewardClick;
	public Action<Hashtable> onInstallClick;
	public Action onClose;
	
	public void LoadGame( Hashtable game ){
		this.game = game;
		mapper = new ObjectMapper( gameObject );
		// mapper is created first because a cached image calls OnImageLoad before GetImageForGame
		// returns.
		CrossPromote.GetInstance().GetImageForGame( game, OnImageLoad );
		FillTexts();
		UpdateButtons();
	}
	
	void OnImageLoad( Texture texture ){
		// Clamp stops the UV range, which the 1.07 scale pushes past 1, from wrapping back to the
		// opposite edge.
		texture.wrapMode = TextureWrapMode.Clamp;
		mapper.sprites[ "GamePic" ].renderer.material.mainTexture = texture;
		mapper.sprites[ "GamePic" ].renderer.material.mainTextureScale = new Vector2( 1.07f, 1.07f );
	}
	
	void FillTexts(){
		mapper.texts[ "Game_Name" ].Text = game[ "title" ].ToString();
		mapper.texts[ "Game_Description" ].Text = game[ "description" ].ToString();
	}
	
	void UpdateButtons(){
		var button1 = mapper.buttons["Button_1"].transform;
		var button2 = mapper.buttons["Button_2"].transform;
		
		if( CrossPromote.GetInstance().CanGameBeRewarded( game ) && CrossPromote.GetInstance().GetNumberOfRewardsAvailable() > 0 ){
			// Both buttons take Button_1's x and y and differ only in z; the one at -5 sits in
			// front and gets the handler, and the other's target is cleared.
			button1.localPosition = new Vector3( button1.localPosition.x, button1.localPosition.y, -5 );
			button2.localPosition = new Vector3( button1.localPosition.x, button1.localPosition.y, -1 );
			// Needs gameSettings to hold a "rewardButton" table with "text1" and "text2" keys.
			var rewardHT = CrossPromote.GetInstance().gameSettings[ "rewardButton" ] as Hashtable ;
			mapper.texts[ "Text_Earn" ].Text = LocalizerDB.GetInstance().GetTextOrKey( rewardHT[ "text1" ].ToString() );
			mapper.texts[ "Text_reward" ].Text = LocalizerDB.GetInstance().GetTextOrKey( rewardHT[ "text2" ].ToString() );
			mapper.buttons[ "Button_1" ].scriptWithMethodToInvoke = this;
			mapper.buttons[ "Button_1" ].methodToInvoke = "OnRewardClick";
			mapper.buttons[ "Button_2" ].scriptWithMethodToInvoke = null;
		} else {
			var installHt = CrossPromote.GetInstance().gameSettings[ "noRewardButton" ] as Hashtable ;
			button2.localPosition = new Vector3( button1.localPosition.x, button1.localPosition.y, -5 );
			button1.localPosition = new Vector3( button1.localPosition.x, button1.localPosition.y, -1 );
			mapper.texts[ "Text_Install" ].Text = LocalizerDB.GetInstance().GetTextOrKey( installHt[ "text1" ].ToString() );
			mapper.buttons[ "Button_2" ].scriptWithMethodToInvoke = this;
			mapper.buttons[ "Button_2" ].methodToInvoke = "OnInstallClick";
			mapper.buttons[ "Button_1" ].scriptWithMethodToInvoke = null;
		}
	}
	
	void OnRewardClick(){
		if( ServerData.debugLog ) Debug.Log( "Reward Click " + game[ "name" ].ToString() );
		if( onRewardClick != null ) onRewardClick( game );
	}
	
	void OnInstallClick(){
		if( ServerData.debugLog ) Debug.Log( "Install Click " + game[ "name" ].ToString() );
		if( onInstallClick != null ) onInstallClick( game );
	}
}
