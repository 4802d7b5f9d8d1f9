/*
 * Singleton popup, added on first use to the scene object Popup_LanguageSelect, that offers
 * English or one other language passed to Show. Show labels the second button with that language's
 * localized name and an automatic-translation note. Each button hides the popup before reporting a
 * choice, and both the first button and the close button report English.
 */
using UnityEngine;
using System;

public class LanguageSelectPopup : Menu {
	
	public Action<SystemLanguage> onSelectedLanguage;
	static LanguageSelectPopup instance;
	
	public static LanguageSelectPopup GetInstance(){
		if( instance == null ){
			instance = MakeInstance();
		}
		return instance;
	}
	
	private static LanguageSelectPopup MakeInstance(){
		var go = GameObject.Find("Popup_LanguageSelect");
		if( go == null ){
			Debug.LogError( "menu not found!" );
			return null;
		}
		return go.AddComponent<LanguageSelectPopup>();
	}

	
	/// <summary>
	/// Kept from the last Show so Button_2Click can report it.
	/// </summary>
	SystemLanguage optionalLanguage;
	public void Show( SystemLanguage optionalLanguage ){
		if( ServerData.debugLog ) Debug.Log( "Show Language Select".Colored( Colors.cyan ) );
		this.optionalLanguage = optionalLanguage;
		mapper.texts[ "Button_2_Text" ].Text = LocalizerDB.GetLocalizedLanguageName( optionalLanguage );
		mapper.texts[ "AutoTranslateText" ].Text = LocalizerDB.GetAutomaticTranslationString( optionalLanguage );
		base.Show();
	}

	public override void Hide(){
		base.Hide();
	} 
	
	void Button_1Click(){
		Hide();
		if( onSelectedLanguage != null ){
			onSelectedLanguage( SystemLanguage.English );
		}
	}
	
	void Button_2Click(){
		Hide();
		if( onSelectedLanguage != null ){
			onSelectedLanguage( optionalLanguage );
		}
	}
	
	void Button_CloseClick(){
		Hide();
		if( onSelectedLanguage != null ){
			onSelectedLanguage( SystemLanguage.English );
		}
	}
}
