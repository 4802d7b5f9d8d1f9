/*
 * Covers the language prompt at first start, the full language list, and text lookup with its
 * fallbacks. It also checks label wrapping and right-to-left reversal, the export and
 * machine-translation writers, and some small helpers: the MD5 string, the screenshot key, the
 * back-handler stack and the generic alert's button layout. Tests that need a first start call
 * Play.Reset and build the boot scene themselves, so the system language is set before the loader
 * runs.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using Xunit;

public class LocalisationTests
{
	[Fact]
	public void AFirstStartInASupportedLanguageAsksAndKeepsTheChoice()
	{
		Play.Reset();
		string prefs = Path.Combine(Play.dataPath, "prefs.json");
		// An empty prefs file means a first start with no saved language; the host then reads and
		// writes prefs through this file.
		File.WriteAllText(prefs, string.Empty);
		Host.UsePrefsFile(prefs);
		// German is supported, so after two seconds the language popup is up instead of the
		// splash, with its labels in German.
		Application.systemLanguage = SystemLanguage.German;
		Scenes.BuildBoot(false);
		Play.Wait(2);
		Assert.True(Play.Shown("Popup_LanguageSelect"));
		Assert.False(Play.Shown("Splash"));
		Assert.Equal("deutsch", Play.Text("Popup_LanguageSelect/Button_2/Button_2_Text"));
		Assert.Equal("automatische Übersetzung", Play.Text("Popup_LanguageSelect/AutoTranslateText"));
		// Button_2 is the entry for the system language; choosing it goes on to a main menu with
		// German texts.
		Play.Tap("Popup_LanguageSelect/Button_2");
		Play.Wait(5);
		Assert.True(Play.Shown("MainMenu"));
		Assert.Equal(SystemLanguage.German, LocalizerDB.GetInstance().language);
		Assert.Equal("Spielen", Play.Text("MainMenu/Button_Play/Button_Play_Text"));
		// Saving writes the choice to the prefs file, so the second boot can read it back; that
		// boot rebuilds the scenes on the same data and file.
		PlayerPrefs.Save();

		Scenes.Prepare(Play.dataPath);
		Host.UsePrefsFile(prefs);
		Application.systemLanguage = SystemLanguage.German;
		// With the choice kept, the second boot skips the popup and goes straight to a German main
		// menu.
		Play.Boot();
		Assert.True(Play.Shown("MainMenu"));
		Assert.Equal(SystemLanguage.German, LocalizerDB.GetInstance().language);
	}

	[Fact]
	public void ClosingTheLanguagePopupOrGoingBackMeansEnglishAndOtherLanguagesAreNotAsked()
	{
		Play.Reset();
		Application.systemLanguage = SystemLanguage.French;
		Scenes.BuildBoot(false);
		Play.Wait(1);
		// French is also asked, but closing the popup stores English as the choice.
		Play.Tap("Popup_LanguageSelect/Button_Close");
		Assert.Equal("English", PlayerPrefs.GetString("LanguageSelected"));

		Play.Reset();
		Application.systemLanguage = SystemLanguage.French;
		Play.Boot();
		// Escape on the popup has the same effect as Close.
		Play.Key("Escape");
		Play.Wait(5);
		Assert.True(Play.Shown("MainMenu"));
		Assert.Equal("English", PlayerPrefs.GetString("LanguageSelected"));

		Play.Reset();
		Application.systemLanguage = SystemLanguage.Chinese;
		// Chinese gets no popup at all, so boot reaches the main menu in English.
		Play.Boot();
		Assert.True(Play.Shown("MainMenu"));
		Assert.Equal(SystemLanguage.English, LocalizerDB.GetInstance().language);
	}

	[Fact]
	public void TheAllLanguagesPopupListsTheLanguagesByTheirOwnNamesAndApplies()
	{
		Play.Start();
		Play.Tap("MainMenu/Button_Language");
		Host.Frame();
		Transform list = GameObject.Find("Popup_AllLanguageSelect/ScrollList").transform;
		// Ten languages are listed, each by its own name: child 1 holds Russian and child 9 holds
		// Turkish.
		Assert.Equal(10, list.childCount);
		Assert.Equal("русский", list.GetChild(1).GetChild(0).GetComponent<TextMesh>().text);
		Assert.Equal("Türk", list.GetChild(9).GetChild(0).GetComponent<TextMesh>().text);

		// The clone with suffix 10 is the tenth entry, child 9 above; tapping it closes the list,
		// stores Turkish and rewrites the visible texts.
		Play.Tap("Popup_AllLanguageSelect/ScrollList/Button_Language(Clone) 10");
		Assert.False(Play.Shown("Popup_AllLanguageSelect"));
		Assert.Equal(SystemLanguage.Turkish, LocalizerDB.GetInstance().language);
		Assert.Equal("Turkish", PlayerPrefs.GetString("LanguageSelected"));
		Assert.Equal("Oyna", Play.Text("MainMenu/Button_Play/Button_Play_Text"));
	}

	[Fact]
	public void TextsFallBackToTheSourceTextOrTheKey()
	{
		Play.Reset();
		// Four cases: A has the ToTranslate: marker with nothing after it, so GetText falls back
		// to sourceText; B loses the marker; C is used as written; D is absent, so GetText returns
		// empty and GetTextOrKey returns the key.
		File.WriteAllText(Path.Combine(Play.dataPath, "Resources/Localizations/Spanish.json"),
			"{\"A\":{\"text\":\"ToTranslate:\",\"sourceText\":\"Hello\"},\"B\":{\"text\":\"ToTranslate:Hola\"},\"C\":{\"text\":\"Adiós\"}}");
		LocalizerDB db = LocalizerDB.GetInstance();
		db.language = SystemLanguage.Spanish;
		Assert.Equal("Hello", db.GetText("A"));
		Assert.Equal("Hola", db.GetText("B"));
		Assert.Equal("Adiós", db.GetTextOrKey("C"));
		Assert.Equal(string.Empty, db.GetText("D"));
		Assert.Equal("D", db.GetTextOrKey("D"));
		// An unsupported language such as Chinese falls back to the English culture code, language
		// name and auto-translation label.
		Assert.Equal("en", LocalizerDB.GetCulture(SystemLanguage.Chinese));
		Assert.Equal("ko", LocalizerDB.GetCulture(SystemLanguage.Korean));
		Assert.Equal("english", LocalizerDB.GetLocalizedLanguageName(SystemLanguage.Chinese));
		Assert.Equal("automatic translation", LocalizerDB.GetAutomaticTranslationString(SystemLanguage.Chinese));
	}

	/// <summary>
	/// The object stays inactive while the TextMesh, the optional DontTranslate and a Localizer for
	/// the key Play are added, so Awake runs on activation with all of them present.
	/// </summary>
	static Label MakeLabel(string template, bool dontTranslate)
	{
		GameObject go = new GameObject("Label");
		go.SetActive(false);
		go.AddComponent<TextMesh>().text = template;
		if(dontTranslate) go.AddComponent<DontTranslate>();
		go.AddComponent<Localizer>().Setup("Play");
		go.SetActive(true);
		return go.GetComponent<Label>();
	}

	[Fact]
	public void LocalizersWriteTheirTextUnlessMarkedAndLabelsWrap()
	{
		Play.Start();
		Assert.Equal("Play", Play.Text("MainMenu/Button_Play/Button_Play_Text"));
		// DontTranslate keeps the template text instead of the Play translation.
		Assert.Equal("Template", MakeLabel("Template", true).Text);

		Label words = MakeLabel("0123456789\nx", false);
		Assert.Equal("Play", words.Text);
		// Fifteen Latin characters wrap at a space into two lines of seven.
		words.Text = "aaa bbb ccc ddd";
		Assert.Equal("aaa bbb\nccc ddd", words.Text);

		LocalizerDB.GetInstance().language = SystemLanguage.Japanese;
		// Japanese has no spaces, so the label breaks between characters: fifteen characters
		// become lines of nine and six.
		words.Text = "あいうえおかきくけこさしすせそ";
		Assert.Equal("あいうえおかきくけ\nこさしすせそ", words.Text);

		Label single = MakeLabel("one line", false);
		// On a one-line label the Hebrew run is reversed for display, while the Latin part and the
		// word order stay as they are.
		single.Text = "abc שלום";
		Assert.Equal("abc םולש", single.Text);
	}

	[Fact]
	public void ExportsWriteTheirFiles()
	{
		Play.Reset();
		// Both exports write into the copied Resources folder: an Android-style strings.xml and an
		// Apple-style text.strings, each holding the Play key.
		LocalizerDB.GetInstance().ExportForTranslation();
		LocalizerDB.GetInstance().ExportForAppleStrings();
		Assert.Contains("<string name=\"Play\">Play</string>", File.ReadAllText(Path.Combine(Play.dataPath, "Resources/strings.xml")));
		Assert.Contains("\"Play\" = \"Play\";", File.ReadAllText(Path.Combine(Play.dataPath, "Resources/text.strings")));
	}

	static string German()
	{
		return File.ReadAllText(Path.Combine(Play.dataPath, "Resources/Localizations/German.json"));
	}

	[Fact]
	public void MachineTranslationIsSavedBackOrNotAtAllOnFailure()
	{
		Play.Reset();
		string before = German();
		// Ten 500 answers are queued for the translate endpoint, so no translation arrives and
		// German.json stays exactly as before.
		string[] failures = new string[10];
		for(int i = 0; i < failures.Length; i++) failures[i] = "500";
		StandInServer.AnswerNext("translate_a/t", failures);
		TranslateAction action = new GameObject("Translate").AddComponent<TranslateAction>();
		action.toLanguage = SystemLanguage.German;
		Play.Wait(5);
		Assert.Equal(before, German());

		Play.Reset();
		// With no failures queued, translations are saved back: PromoBody gains a German text, and
		// the existing Play translation is kept.
		action = new GameObject("Translate").AddComponent<TranslateAction>();
		action.toLanguage = SystemLanguage.German;
		Play.Wait(10);
		LocalizerDB.GetInstance().language = SystemLanguage.German;
		Assert.Equal("[de] try our other puzzles.", LocalizerDB.GetInstance().GetText("PromoBody"));
		Assert.Equal("Spielen", LocalizerDB.GetInstance().GetText("Play"));

		Play.Reset();
		// translateAll works through every language file, so Spanish gets its own tagged text as
		// well.
		new GameObject("Translate").AddComponent<TranslateAction>().translateAll = true;
		Play.Wait(10);
		Assert.Contains("[de] please rate us", German());
		LocalizerDB.GetInstance().language = SystemLanguage.Spanish;
		Assert.Equal("[es] please rate us in the store.", LocalizerDB.GetInstance().GetText("RateUsBody"));
	}

	[Fact]
	public void Md5SumIsLowercaseHex()
	{
		// The expected value is the lowercase hex MD5 digest of abc.
		Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MD5Wrapper.Md5Sum("abc"));
	}

	[Fact]
	public void PressingSTakesAScreenshot()
	{
		Play.Start();
		// Deleting the file first lets the later existence check prove that the s key wrote it.
		File.Delete("screenshot.png");
		Play.Key("s");
		Assert.True(File.Exists("screenshot.png"));
		File.Delete("screenshot.png");
	}

	[Fact]
	public void OnlyTheNewestBackHandlerRunsAndIgnoringPassesItDown()
	{
		Play.Start();
		string called = string.Empty;
		Action first = () => called += "1";
		Action second = () => called += "2";
		AndroidButtonsHandler.SetOnBack(first);
		AndroidButtonsHandler.SetOnBack(second);
		// Only the newest handler runs on Escape; calling OnBackIgnore from it hands the press to
		// the previous handler, giving 21, and the main menu stays.
		Play.Key("Escape");
		Assert.Equal("2", called);
		AndroidButtonsHandler.OnBackIgnore(second);
		Assert.Equal("21", called);
		Assert.True(Play.Shown("MainMenu"));
	}

	[Fact]
	public void TheAlertLaysOutItsButtonsAndReportsTheChoice()
	{
		Play.Start();
		AlertPopup alert = AlertPopup.GetInstance();
		string chosen = null;
		alert.onButton += b => chosen = b;
		Transform b1 = GameObject.Find("Popup_Generic/Button_1").transform;
		Transform b2 = GameObject.Find("Popup_Generic/Button_2").transform;
		Transform b3 = GameObject.Find("Popup_Generic/Button_3").transform;

		// Three buttons stack from y -30 down to -50.
		alert.Show("T", "B", new[] { "Yes", "No", "Maybe" });
		Assert.Equal(new Vector3(0, -30, 0), b1.localPosition);
		Assert.Equal(new Vector3(0, -50, 0), b3.localPosition);
		Play.Tap("Popup_Generic/Button_3");
		Assert.Equal("Maybe", chosen);

		// Two buttons sit at -45 and -35, and the unused third is pushed to z -10000, so
		// Commands.Tap finds no button there.
		alert.Show("T", "B", new[] { "Yes", "No" });
		Assert.Equal(new Vector3(0, -45, 0), b1.localPosition);
		Assert.Equal(new Vector3(0, -35, 0), b2.localPosition);
		Assert.Equal(-10000, b3.localPosition.z);
		Assert.False(Commands.Tap("Popup_Generic/Button_3"));
		Play.Tap("Popup_Generic/Button_2");
		Assert.Equal("No", chosen);

		// A single button goes to -40; Close reports Close to the listeners and hides the alert.
		alert.Show("T", "B", new[] { "OK" });
		Assert.Equal(new Vector3(0, -40, 0), b1.localPosition);
		Assert.Equal(-10000, b2.localPosition.z);
		Play.Tap("Popup_Generic/Button_Close");
		Assert.Equal("Close", chosen);
		Assert.False(Play.Shown("Popup_Generic"));
	}
}
