/*
 * Singleton popup, added on first use to the scene object Popup_AllLanguageSelect, that lists one
 * button per language in LocalizerDB.supportedLanguages. The list is rebuilt on every Show;
 * choosing an item hides the popup and then reports the language through onSelectedLanguage.
 */
using UnityEngine;
using System;

public class LanguageSelectAllPopup : Menu {
	
	public Action<SystemLanguage> onSelectedLanguage;
	static LanguageSelectAllPopup instance;
	
	public static LanguageSelectAllPopup GetInstance(){
		if( instance == null ){
			instance = MakeInstance();
		}
		return instance;
	}
	
	private static LanguageSelectAllPopup MakeInstance(){
		var go = GameObject.Find("Popup_AllLanguageSelect");
		if( go == null ){
			Debug.LogError( "menu not found!" );
			return null;
		}
		return go.AddComponent<LanguageSelectAllPopup>();
	}
	
	public void Show( SystemLanguage optionalLanguage ){
		if( ServerData.debugLog ) Debug.Log( "Show Language Select".Colored( Colors.aqua ) );
		
		// Cleared first so repeated Show calls do not stack duplicate buttons.
		mapper.scrollList.ClearList( true );
		foreach( SystemLanguage language in LocalizerDB.supportedLanguages ){
			var itemGo = ( GameObject ) GameObject.Instantiate( Resources.Load("MenuItems/Button_Language") );
			var item = itemGo.AddComponent<LanguageSelectItem>();
			item.language = language;
			item.onSelect += OnSelect;
			mapper.scrollList.AddItem( itemGo );
		}
		base.Show();
	}

	public override void Hide(){
		base.Hide();
	} 
	
	void OnSelect( SystemLanguage language ){
		Hide();
		if( onSelectedLanguage != null ){
			onSelectedLanguage( language );
		}
	}
}
