/*
 * Holds the current language's string table, loaded as JSON from one Resources text asset per
 * language, and answers key lookups from it. Each entry is a table with a "text" field and an
 * optional "sourceText" field. A "ToTranslate:" marker in the text flags an untranslated entry.
 * The class also starts machine translation of whole tables, writes tables back into the project's
 * Resources folder, and exports the English table as XML and as an Apple strings file.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Xml;
using System.IO;
using System.Collections.Generic;

[ExecuteInEditMode]
public class LocalizerDB {
	
	public static readonly string PATH = "path";
	public static readonly string TEXT = "text";
	public static readonly string TO_TRANSLATE = "ToTranslate:";
	public static readonly string SOURCE_TEXT = "sourceText";
	
	/// <summary>
	/// This array and the three name arrays below are parallel: index i in each describes the same
	/// language, so all four must keep the same order and length.
	/// </summary>
	public static SystemLanguage[] supportedLanguages = new SystemLanguage[] { 
		SystemLanguage.English,
		SystemLanguage.Russian,
		SystemLanguage.German,
		SystemLanguage.French,
		SystemLanguage.Japanese,
		SystemLanguage.Korean,
		SystemLanguage.Portuguese,
		SystemLanguage.Italian,
		SystemLanguage.Spanish,
		SystemLanguage.Turkish
	};
	
	private static string[] localizedLanguaeName = new string[] {
		"english",
		"русский",
		"deutsch",
		"français",
		"日本の",
		"한국의",
		"português",
		"italiano",
		"español",
		"Türk"
	};
	
	private static string[] automaticTranslationStrings = new string[] {
		"automatic translation",
		"автоматический перевод",
		"automatische Übersetzung",
		"traduction automatique",
		"自動翻訳",
		"자동 번역",
		"tradução automática",
		"traduzione automatica",
		"traducción automática",
		"otomatik çeviri"
	};
	
	
	public static string[] culture = new string[] {
		"en",
		"ru",
		"de",
		"fr",
		"ja",
		"ko",
		"pt",
		"it",
		"es",
		"tr"
	};
	
	private static LocalizerDB instance;
	
	private Hashtable selectedLanguage;					
	SystemLanguage _language;
	
	/// <summary>
	/// Created on first use; as a plain class rather than a component, it needs no scene object.
	/// </summary>
	public static LocalizerDB GetInstance() {
		if (instance == null) {
			instance = new LocalizerDB ();
		}
		return instance;
	}
	
	/// <summary>
	/// Gets or sets the current Language
	/// </summary>
	/// <value>The language.</value>
	public SystemLanguage language {
		get {
			return _language;
		}
		set {
			_language = value;
			// Setting the language loads its whole table at once; GetText then reads only this
			// cached table.
			selectedLanguage = GetHashtable (language);
		}
	}
	
	public string GetPathForLanguage(SystemLanguage language)
	{
		// German maps to "Localizations/German"; Resources paths carry no extension, which is how
		// the ".json" file written by SaveHashtable is found again.
		return "Localizations/" + language.ToString();
	}

	/// <summary>
	/// Loads the language file from the resources
	/// </summary>
	private TextAsset GetLanguageFile(SystemLanguage language)
	{
		TextAsset l = (TextAsset)Resources.Load(GetPathForLanguage(language));
		if (l == null) {
			Debug.Log ("Missing language file for " + language + " Creating a new one");
		}
		return l;		
	}
	
	public void SaveHashtable(SystemLanguage language, Hashtable ht)
	{
		// In the editor, Application.dataPath is the project's Assets folder, so this writes the
		// table beside the files that Resources.Load reads.
		File.WriteAllText(Application.dataPath + "/Resources/" + GetPathForLanguage(language) + ".json", MiniJSON.jsonEncode(ht));
	}

	private Hashtable GetHashtable(SystemLanguage language)
	{
		// The top-level JSON object maps each key to its entry table.
		return (Hashtable)MiniJSON.jsonDecode(GetLanguageFile(language).text);
	}
	
	/// <summary>
	/// Rebuilds the entire DataBase from information in the files
	/// </summary>
	private Dictionary<SystemLanguage, Hashtable> GetDictionaryHT()
	{
		Dictionary<SystemLanguage, Hashtable> hashtable = new Dictionary<SystemLanguage, Hashtable> ();
		foreach (SystemLanguage language in supportedLanguages) {			
			hashtable [language] = GetHashtable (language);
		}
		return hashtable;
	}
	
	
	/// <summary>
	/// Performs the simple encoding of keys.
	/// </summary>
	/// <returns>The key encoding.</returns>
	/// <param name="key">Key.</param>
	public int DBKey(string key)
	{		
		// Returns the runtime's string hash of the key; GetText itself looks entries up by the
		// string key.
		return key.GetHashCode();
	}
	
	public void SaveLocalizers(Localizer[] localizers)
	{
	}
	
	public void TranslateLanguage(SystemLanguage language, bool replaceAll)
	{
		ITranslator  translator = TranslatorGoogle.GetInstance();
		translator.replaceAll = replaceAll;
		// Translation runs as a coroutine on the translator, which saves the updated table when it
		// finishes, so this returns before any text changes.
		translator.TranslateHT(GetHashtable(language), SystemLanguage.English, language);
	}
	
	public static string GetCulture(SystemLanguage language)
	{
		for(int i=0; i<supportedLanguages.Length; i++)
		{
			if(supportedLanguages[i] == language)
			{
				return culture[i];
			}
		}
		// GetCulture(German) returns "de", while a language absent from supportedLanguages falls
		// back to index 0 and returns "en".
		return culture[0];
	}
	
	public static string GetLocalizedLanguageName(SystemLanguage language)
	{
		for(int i=0; i<supportedLanguages.Length; i++)
		{
			if(supportedLanguages[i] == language)
			{
				return localizedLanguaeName[i];
			}
		}
		return localizedLanguaeName[0];
	}
	
	public static string GetAutomaticTranslationString(SystemLanguage language)
	{
		for(int i=0; i<supportedLanguages.Length; i++)
		{
			if(supportedLanguages[i] == language)
			{
				return automaticTranslationStrings[i];
			}
		}
		return automaticTranslationStrings[0];
	}
	
	
	/// <summary>
	/// Gets the text for the key from the selected language.
	/// </summary>
	/// <returns>The text.</returns>
	/// <param name="hash">Hash.</param>
	public string GetText(string hash)
	{
		
		// With no language set, the English table is loaded and cached as the selection, so
		// lookups stay English until a language is assigned.
		if (selectedLanguage == null) {
			selectedLanguage = GetHashtable (SystemLanguage.English);
			Debug.LogWarning("Defaulting to English since no language was set");
		}
		if (selectedLanguage.ContainsKey(hash)) {			
			string text = ((Hashtable)selectedLanguage[hash])[TEXT].ToString();
			// Marked entries return their sourceText, or else the text without the marker:
			// "ToTranslate:Play" with no sourceText returns "Play".
			if (text.Contains(TO_TRANSLATE)) 
			{
				if(((Hashtable)selectedLanguage[hash]).ContainsKey(SOURCE_TEXT))
				{
					return ((Hashtable)selectedLanguage[hash])[SOURCE_TEXT].ToString();
				}
				return ((Hashtable)selectedLanguage[hash])[TEXT].ToString().Replace (TO_TRANSLATE, string.Empty);
			}
			return text;
		} 
		else {			
			Debug.LogWarning("Missing Key " + hash);			
			// The empty result lets callers such as GetTextOrKey and Localizer.text substitute
			// their own fallback.
			return string.Empty;
		}
	}

	public string GetTextOrKey(string hash) {
		string text = GetText (hash);
		if (!string.IsNullOrEmpty (text)) {
			return text;
		} else {
			return hash;
		}
	}
	
	public void AppendHashtable(Hashtable hashtable)
	{
	}
	
	/// <summary>
	/// Exports the language for translation.
	/// </summary>
	public void ExportForTranslation()
	{	
		Hashtable mainLanguage = GetHashtable(SystemLanguage.English);
		
		// Writes an XML resources file with one string element per English key, the text escaped.
		using (XmlWriter xmlWriter = new XmlTextWriter(Application.dataPath + "/Resources/strings.xml", System.Text.Encoding.UTF8)) {
			xmlWriter.WriteStartDocument();
			xmlWriter.WriteStartElement("resources");
			foreach(string key in mainLanguage.Keys)
			{
				Hashtable word = (Hashtable)mainLanguage[key]; 
				string text = word["text"].ToString();
				
				xmlWriter.WriteStartElement("string");
				xmlWriter.WriteAttributeString("name", key);
				xmlWriter.WriteString (text);
				xmlWriter.WriteEndElement();
			}
			xmlWriter.WriteEndElement();
			xmlWriter.WriteEndDocument();		
		}
	}
	
	
	public void ExportForAppleStrings()
	{
		Hashtable mainLanguage = GetHashtable(SystemLanguage.English);
		string path = Application.dataPath + "/Resources/text.strings";
		string fileContent = string.Empty;
		
		// A key title whose text is Say "hi" produces the line "title" = "Say \"hi\"";.
		foreach(string key in mainLanguage.Keys)
			{
				Hashtable word = (Hashtable)mainLanguage[key]; 
				string text = word["text"].ToString();
				// Produces lines of the form "key" = "text"; with backslashes and quotes in the text escaped.
				fileContent += "\"" + key + "\" = \"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\";\n";
			}
		File.WriteAllText(path, fileContent);
	}
	
	
}

/// <summary>
/// On Start, translates one target language or, with translateAll, each supported language except
/// English, which every translation uses as its source.
/// </summary>
public class TranslateAction : MonoBehaviour
{
	public SystemLanguage toLanguage;
	public bool replaceAll;
	public bool translateAll;
	
	void Start ()
	{
		if(!translateAll)
		{
			LocalizerDB.GetInstance().TranslateLanguage(toLanguage, replaceAll);
		}
		else
		{
			foreach(SystemLanguage language in LocalizerDB.supportedLanguages)
			{
				if(language == SystemLanguage.English)
				{
					continue;
				}
				LocalizerDB.GetInstance().TranslateLanguage(language, replaceAll);
			}
		}
	}
}
