/*
 * Machine-translates single strings or whole localization tables through the Google Translate web
 * endpoint, one request at a time, on coroutines. DoTranslate leaves its result in the shared
 * translatedText and error fields, and DoTranslateHT reads them after each awaited call, so table
 * translations must not overlap. Finished tables go to LocalizerDB.SaveHashtable.
 */
using UnityEngine;
using System.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public interface ITranslator
{
	bool replaceAll
	{
		get;
		set;
	}
	void Translate(string sourceText, SystemLanguage fromLanguage, SystemLanguage toLanguage);
	
	void TranslateHT(Hashtable ht, SystemLanguage fromLanguage, SystemLanguage toLanguage);
	
	
	///translate callback
	Action<Hashtable> onComplete
	{
		get;
		set;
	}
}


public class TranslatorGoogle : MonoBehaviour, ITranslator
{
	private static TranslatorGoogle instance;
	
	bool _replaceAll;
	
	public string translatedText;
	bool error;
	
    private Action<Hashtable> onTranslateComplete = null;
	
	public bool replaceAll
	{
		get
		{
			return _replaceAll;
		}
		set
		{
			_replaceAll = value;
		}
	}
	
	public static TranslatorGoogle GetInstance()
	{
		if(instance == null)
		{
			// The singleton lives on its own new GameObject because coroutines need a
			// MonoBehaviour to run on.
			GameObject gameObject = new GameObject("TranslatorGoogle");
			instance = gameObject.AddComponent<TranslatorGoogle>();
		}
		return instance;
	}
	
	public Action<Hashtable> onComplete
	{
		get
		{
			return onTranslateComplete;
		}
		set
		{
			onTranslateComplete = value;
		}
	}
	
	public void Translate(string sourceText, SystemLanguage fromLanguage, SystemLanguage toLanguage)
	{
		StartCoroutine(DoTranslate(sourceText, fromLanguage, toLanguage));
	}
	
	public void TranslateHT(Hashtable ht, SystemLanguage fromLanguage, SystemLanguage toLanguage)
	{
		StartCoroutine(DoTranslateHT(ht, fromLanguage, toLanguage));
	}
	

	
	public IEnumerator DoTranslateHT(Hashtable ht, SystemLanguage fromLanguage, SystemLanguage toLanguage)
	{
		Debug.Log(MiniJSON.jsonEncode(ht));
		// Entries are translated one after another; without replaceAll, only those whose text
		// carries the "ToTranslate:" marker are sent.
		foreach(Hashtable word in ht.Values)
		{
			string text = word[LocalizerDB.TEXT].ToString();
			
			if (!replaceAll) {
				if(!text.Contains(LocalizerDB.TO_TRANSLATE))
				{
					continue;
				}
			}
			// The request always uses the entry's sourceText, so every entry that is sent must
			// have that field.
			text = word[LocalizerDB.SOURCE_TEXT].ToString();
			yield return StartCoroutine(DoTranslate(text, fromLanguage, toLanguage));
			if (error) {
				Debug.LogError("Error in translation service");
				// An error stops the whole table without saving, so entries translated so far stay
				// only in memory.
				yield break;
			}
			//get rid of translate text
			word[LocalizerDB.TEXT] = this.translatedText;
			
			Debug.Log ("Translated " + text + " to " + translatedText);
		}
		// Writes the full table, including untouched entries, over the target language's file.
		LocalizerDB.GetInstance().SaveHashtable(toLanguage, ht);
	}

	
	public IEnumerator DoTranslate(string sourceText, SystemLanguage fromLanguage, SystemLanguage toLanguage)
	{

		string fromCulture= LocalizerDB.GetCulture(fromLanguage);
		string toCulture = LocalizerDB.GetCulture(toLanguage);
		
		error = false;
		
		//strip new line characters	
		sourceText = System.Text.RegularExpressions.Regex.Replace(sourceText, @"\t|\n|\r", " ");	
		
       	//to lower
        sourceText = sourceText.ToLower();   
        // The text is URL-escaped as UTF-8 and the languages go in as two-letter cultures; English
        // to German sends sl=en and tl=de.
        string url = string.Format("http://translate.google.com/translate_a/t?client=j&text={0}&hl=en&sl={1}&tl={2}", WWW.EscapeURL(sourceText, Encoding.UTF8), fromCulture, toCulture);
       	Hashtable headers = new Hashtable();
		headers.Add("User-Agent", "Mozilla/5.0");
        headers.Add("Accept-Charset", "UTF-8");
		
		int attempts = 10;
		// The post-decrement lets the body run at most 10 times, while attempts goes from 10 down
		// to 1.
		while (attempts-->0) {
			
			WWW www = new WWW(url, null, headers);
			yield return www;
			
			// A transport error or an undecodable body uses up one attempt and retries at once.
			if (!string.IsNullOrEmpty(www.error)) {
				Debug.LogWarning ("error retry");
				continue;
			}
			
			Hashtable response = (Hashtable)MiniJSON.jsonDecode(www.text);	
			if(response == null)
			{	
				Debug.LogWarning("response error");
                continue;
			}
			// The translation is the concatenation of each sentence's "trans" field, in order.
			ArrayList sentenses = (ArrayList)response["sentences"];
            translatedText = string.Empty;
            foreach (Hashtable ht in sentenses)
            {
                translatedText += ht["trans"].ToString();
            }
			if (onTranslateComplete != null) {
                onTranslateComplete(response);
			}
			yield break;
		}
		
		// After ten failures, error is set and onComplete receives a table holding only an "Error"
		// entry.
		Hashtable errorHT = new Hashtable();
		errorHT.Add("Error", "Error");
		error = true;
		if(onTranslateComplete != null)
		{
			onTranslateComplete(errorHT);
		}
	}
}
