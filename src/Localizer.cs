/*
 * Makes a label translatable. Setup stores the label's current text, normalized to single-spaced
 * one-line form, as the fallback, and remembers the lookup key. UpdateText writes the current
 * language's text into the label. Objects that carry a DontTranslate component skip translation
 * and report English.
 */
using UnityEngine;
using System;

public class Localizer : MonoBehaviour {

	public string key;
	public string sourceText;
	public string translatedText;
	public Label label;	
	private bool dontTranslate;

	public string hash {
		get {
			return key;
		}
	}

	/// <summary>
	/// Fetch Localized String
	/// </summary>
	public string text {
		get {
			// LocalizerDB.GetText returns an empty string for missing keys, so those fall back to
			// sourceText.
			if (!dontTranslate) {
				string localized = LocalizerDB.GetInstance ().GetText (hash);
				if (!string.IsNullOrEmpty (localized)) {
					return localized;
				}
			}
			return sourceText;
		}
	}

	private void Awake()
	{
		DontTranslate dontTranslateComponent = gameObject.GetComponent<DontTranslate>();
		dontTranslate = (dontTranslateComponent != null);
		if(!dontTranslate)
		{
			UpdateText();			
		}
	}
	
	public void Setup (string key)
	{
		Label label = gameObject.GetComponent<Label> ();
		if (label == null) {			
			label = gameObject.AddComponent<Label> ();
		}
        Debug.Log("Setup " + key);
		label.localizer = this;
		label.Setup ();
		sourceText = label.Text;
		// First turns literal backslash-r-backslash-n sequences into spaces, then real tabs and
		// line breaks, then collapses runs of spaces: "A\tB  C" becomes "A B C".
		sourceText = sourceText.Replace ("\\r\\n", " ");
		
		//strip new line characters	
		sourceText = System.Text.RegularExpressions.Regex.Replace(sourceText, @"\t|\n|\r", " ");
		
		
		//strip double spaces
		sourceText = System.Text.RegularExpressions.Regex.Replace(sourceText, @"  +", " ");
		
		this.label = label;
		this.key = key;
	}

	public void UpdateText ()
	{
		string localized = text;
		label.Text = localized;
		translatedText = localized;
	}
	
	
	public SystemLanguage language {
		get {
			if (dontTranslate) {
				return SystemLanguage.English;
			}
			return LocalizerDB.GetInstance ().language;
		}
	}
	
	public bool letterWordWrap {
		get {
			if (language == SystemLanguage.Korean)
			{
				return true;				
			}
			if (language == SystemLanguage.Japanese)
			{
				return true;
			}
			return false;
		}
	}
}
