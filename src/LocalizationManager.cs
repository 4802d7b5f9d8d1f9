/*
 * Picks the game's display language when the object starts and passes it to LocalizerDB. A choice
 * saved in PlayerPrefs comes first. Without one, English is used when the system language is
 * English or is not in LocalizerDB.supportedLanguages. A supported non-English system language is
 * offered through LanguageSelectPopup, and its callback saves the answer. The ready flag becomes
 * true once a language is applied.
 */
using UnityEngine;
using System.Collections;

public class LocalizationManager : MonoBehaviour {
	private static LocalizationManager instance;
	public SystemLanguage	language;

	string	culture;
	public bool	ready = false;
	public bool canTranslate
	{
		get
		{
			SystemLanguage systemLanguage = Application.systemLanguage;
			if (systemLanguage == SystemLanguage.English) return false;
			bool supported = false;
			foreach (SystemLanguage l in LocalizerDB.supportedLanguages)
			{
				if (systemLanguage == l)
				{
					supported = true;
					break;
				}
			}
			return supported;
		}
	}
	public static LocalizationManager GetInstance()
	{
		return instance;
	}
	
	public	 IEnumerator	Start()
	{
		// GetInstance returns this object from the first frame, but the language is set only after
		// the short wait.
		instance = this;

		yield return new WaitForSeconds(0.1f);
		GetLanguage();
		if (ServerData.debugLog) Debug.Log ("System Language " + language);
	}

	private SystemLanguage selectedLanguage {
		// With no saved key this yields English; a saved string that is not a SystemLanguage name
		// makes Enum.Parse throw.
		get { return (SystemLanguage)System.Enum.Parse(typeof(SystemLanguage), PlayerPrefs.GetString("LanguageSelected",SystemLanguage.English.ToString())); }
		set { PlayerPrefs.SetString("LanguageSelected", value.ToString()); }
	}

	public void RemoveLanguageSelect() {
		PlayerPrefs.DeleteKey("LanguageSelected");
	}

	void GetLanguage()
	{
		if(!PlayerPrefs.HasKey("LanguageSelected")) {
			// Use system language
			language = Application.systemLanguage;
			bool supported = false;
			foreach (SystemLanguage l in LocalizerDB.supportedLanguages)
			{
				if (language == l)
				{
					supported = true;
					break;
				}
			}
			if(!supported || language == SystemLanguage.English) {
				// System language is English or not supported: use English
				selectedLanguage = SystemLanguage.English;
				language = SystemLanguage.English;
				LocalizerDB.GetInstance().language = language;
				ready = true;
			}
			else {
				// System Language Found
				LanguageSelectPopup.GetInstance().onSelectedLanguage += OnSelectLanguage;
				LanguageSelectPopup.GetInstance().Show(language);
			}
		} else {
			// Use selected language
			language = selectedLanguage;
			LocalizerDB.GetInstance().language = language;
			ready = true;
		}
		if (ServerData.debugLog) Debug.Log ("Language : " + language);
	}

	public void OnSelectLanguage(SystemLanguage selected) {
		language = selectedLanguage = selected;
		LocalizerDB.GetInstance().language = selected;
		ready = true;
	}
}
