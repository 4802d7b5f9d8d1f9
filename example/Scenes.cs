/*
 * Builds in code the object trees that the game's scenes and prefabs would hold, with panels,
 * texts and buttons named as the game looks them up. Program calls FindDataPath, then Prepare,
 * then BuildBoot. Prepare starts StandInServer on the port of the settings URL and sends HTTP
 * through it. BuildBoot registers BuildMenu and the prefabs with Host, then builds and wakes the
 * boot objects. Each root is built inactive and switched on only once its whole tree and fields
 * are set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using UnityEngine;

/// <summary>
/// What the engine's scenes and prefabs would hold, built as the editor would have set them up: objects
/// are built inactive with their fields set, then activated, so Awake sees the set fields.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// The same constant registers BuildMenu and fills the loader's menuScene, so the two names
	/// always agree.
	/// </summary>
	public const string MenuScene = "Menu";

	/// <summary>
	/// Starts the stand-in server, points all HTTP at it (the translator's fixed address included), finds
	/// the game's data folder and resets the world.
	/// </summary>
	public static void Prepare(string dataPath)
	{
		// Only the port of this Uri is used. When LocalSettings.json exists, its SettingsURL
		// decides the port: a SettingsURL on port 9000 starts the server on 9000. Otherwise the
		// fixed fallback's port is used.
		Uri settings = new Uri(File.Exists(Path.Combine(dataPath, "Resources", "LocalSettings.json")) ? LocalSettingsUrl(dataPath) : "http://127.0.0.1:8765/");
		StandInServer.Start(settings.Port);
		// HttpClient.DefaultProxy applies to every HttpClient that sets no proxy of its own, so
		// those requests reach the server whatever host they name.
		HttpClient.DefaultProxy = new WebProxy(StandInServer.Url);
		Host.Reset(typeof(Game).Assembly, typeof(StandInServer).Assembly);
		Application.dataPath = dataPath;
	}

	static string LocalSettingsUrl(string dataPath)
	{
		// The file must decode to a JSON object. A missing SettingsURL gives null from the
		// Hashtable, and ToString then throws out of Prepare before the server starts.
		System.Collections.Hashtable ht = (System.Collections.Hashtable)MiniJSON.jsonDecode(File.ReadAllText(Path.Combine(dataPath, "Resources", "LocalSettings.json")));
		return ht["SettingsURL"].ToString();
	}

	/// <summary>
	/// The folder that holds Resources/: src/ of the checkout, found upward from the program.
	/// </summary>
	public static string FindDataPath()
	{
		// Starts at the program's own folder and climbs one parent at a time; Parent is null past
		// the root, which ends the loop.
		for(DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
		{
			string src = Path.Combine(d.FullName, "src");
			// The nearest match wins, so a src/Resources closer to the program hides any higher
			// up.
			if(Directory.Exists(Path.Combine(src, "Resources"))) return src;
		}
		throw new DirectoryNotFoundException("src/Resources not found");
	}

	/// <summary>
	/// Scenes and prefabs are registered before the boot tree is activated, so they exist before
	/// any component wakes.
	/// </summary>
	public static Loader BuildBoot(bool useCrossPromoteMove)
	{
		Host.RegisterScene(MenuScene, BuildMenu);
		RegisterPrefabs();

		GameObject boot = new GameObject("Boot");
		boot.SetActive(false);
		Child(boot, "Main Camera").AddComponent<Camera>().transform.localPosition = new Vector3(0, 0, -10);

		GameObject splash = Panel(boot, "Splash");
		Child(splash, "Slider").AddComponent<UISlider>();
		Text(splash, "Text_Loading", "Loading", "Loading");

		Child(boot, "ServerData").AddComponent<ServerData>();
		Child(boot, "LocalizationManager").AddComponent<LocalizationManager>();
		Child(boot, "PackManager").AddComponent<PackManager>();
		Child(boot, "AdManager").AddComponent<AdManager>();
		Child(boot, "AdManagerGUI").AddComponent<AdManagerGUI>();
		// Either class sits under the same name "CrossPromote", so a lookup by path finds
		// whichever was chosen.
		if(useCrossPromoteMove) Child(boot, "CrossPromote").AddComponent<CrossPromoteMove>();
		else Child(boot, "CrossPromote").AddComponent<CrossPromote>();
		Child(boot, "AchievementManager").AddComponent<AchievementManager>();
		Child(boot, "InvitesManager").AddComponent<InvitesManager>();
		Child(boot, "AndroidButtonsHandler").AddComponent<AndroidButtonsHandler>();
		Child(boot, "Screenshot").AddComponent<Screenshot>();

		GameObject languages = Panel(boot, "Popup_LanguageSelect");
		Text(languages, "Text_Title", "Select your language", "SelectLanguage");
		Button(languages, "Button_1", "English", "English");
		// No key means no Localizer, so this label keeps its template text.
		Button(languages, "Button_2", "Language", null);
		Button(languages, "Button_Close", "X", null);
		Text(languages, "AutoTranslateText", "automatic translation", null);

		// The loader's fields are set while boot is still inactive. Fields the caller sets after
		// this returns arrive after Awake has already run.
		Loader loader = Child(boot, "Loader").AddComponent<Loader>();
		loader.menuScene = MenuScene;
		loader.splashScreen = splash;
		boot.SetActive(true);
		return loader;
	}

	/// <summary>
	/// Runs when Host loads the scene named MenuScene. Every panel hangs under one inactive root,
	/// which is switched on at the end.
	/// </summary>
	public static void BuildMenu()
	{
		GameObject menu = new GameObject("MenuScene");
		menu.SetActive(false);

		GameObject alert = Panel(menu, "Popup_Generic");
		Text(alert, "Text_Title", "Title", null);
		Body(alert, "Text_Body");
		for(int i = 1; i <= 3; i++)
		{
			// Each button sits 10 lower than the last: Button_1 at y -30, Button_2 at -40,
			// Button_3 at -50.
			Button(alert, "Button_" + i, "Button", null).transform.localPosition = new Vector3(0, -20 - 10 * i, 0);
		}
		Button(alert, "Button_Close", "X", null);

		GameObject moreGames = Panel(menu, "Popup_MoreGames");
		Text(moreGames, "Text_Title", "Title", null);
		Body(moreGames, "Text_Body");
		Child(moreGames, "ScrollList").AddComponent<UIScrollList>();
		Button(moreGames, "Button_Close", "X", null);

		GameObject hints = Panel(menu, "Popup_GetHints");
		Text(hints, "Text_Title", "Get hints", "GetHints");
		for(int i = 1; i <= 4; i++)
		{
			// These buttons get UIButton directly and no label. Their only texts are the left and
			// right ones, named "_01" to "_04" like the button.
			GameObject button = Child(hints, "Button_HintsPack_0" + i);
			button.AddComponent<UIButton>();
			Text(button, "Text_Left_0" + i, string.Empty, null);
			Text(button, "Text_Right_0" + i, string.Empty, null);
		}
		Button(hints, "Button_Close", "X", null);

		Text(Panel(menu, "Popup_HintsTutorial"), "Text_Body", "Stuck? Use a hint.", "HintsTutorial");

		GameObject allLanguages = Panel(menu, "Popup_AllLanguageSelect");
		Text(allLanguages, "Text_Title", "Select your language", "SelectLanguage");
		Child(allLanguages, "ScrollList").AddComponent<UIScrollList>();

		for(int i = 1; i <= 4; i++)
		{
			// The panels are numbered "_01" to "_04", but their keys run "Tutorial1" to
			// "Tutorial4".
			Text(Panel(menu, "Popup_Tutorial_0" + i), "Text_Body", "Tutorial", "Tutorial" + i);
		}

		GameObject inGame = Panel(menu, "InGameScreen");
		Text(inGame, "Text_Moves", string.Empty, null);
		Text(inGame, "Text_Level", string.Empty, null);
		Text(inGame, "Text_Hints", string.Empty, null);
		Button(inGame, "Button_Back", "Back", "Back");
		Button(inGame, "Button_Restart", "Restart", "Restart");
		Button(inGame, "Button_Hint", "Hint", "Hint");

		GameObject levelEnd = Panel(menu, "Popup_LevelEnd");
		Text(levelEnd, "Text_Title", string.Empty, null);
		Text(levelEnd, "Text_Moves", string.Empty, null);
		Text(levelEnd, "Text_Best", string.Empty, null);
		Text(levelEnd, "Text_Stars", string.Empty, null);
		Button(levelEnd, "Button_Again", "Again", "Again");
		Button(levelEnd, "Button_Next", "Next", "Next");

		GameObject trial = Panel(menu, "Popup_TrialComplete");
		Text(trial, "Text_Title", "Trial complete", "TrialComplete");
		Text(trial, "Text_Pack", string.Empty, null);
		Text(trial, "Text_Price", string.Empty, null);
		Text(trial, "Text_AllPrice", string.Empty, null);
		Button(trial, "Button_Buy", "Buy pack", "BuyPack");
		Button(trial, "Button_BuyAll", "Buy all packs", "BuyAllPacks");
		Button(trial, "Button_Close", "X", null);

		GameObject packCompleted = Panel(menu, "Popup_PackCompleted");
		Text(packCompleted, "Text_Title", "Pack completed", "PackCompleted");
		Button(packCompleted, "Button_Next", "Next", "Next");
		Button(packCompleted, "Button_Replay", "Replay", "Replay");

		GameObject unsolvable = Panel(menu, "Popup_StateUnsolvable");
		Body(unsolvable, "Text_Body");
		Button(unsolvable, "Button_Restart", "Restart", "Restart");
		Button(unsolvable, "Button_Close", "X", null);

		GameObject main = Panel(menu, "MainMenu");
		Text(main, "Text_Title", "Pawn Puzzle", "GameTitle");
		Button(main, "Button_Play", "Play", "Play");
		Button(main, "Button_Achievements", "Achievements", "Achievements");
		Button(main, "Button_MoreGames", "More games", "MoreGames");
		Button(main, "Button_Language", "Language", "Language");

		// Both select menus get the same children, except that only LevelSelectMenu has
		// Text_Level.
		foreach(string name in new string[] { "PackSelectMenu", "LevelSelectMenu" })
		{
			GameObject select = Panel(menu, name);
			Text(select, "Text_Pack", string.Empty, null);
			if(name == "LevelSelectMenu") Text(select, "Text_Level", string.Empty, null);
			Text(select, "Text_Stars", string.Empty, null);
			Text(select, "Text_Locked", string.Empty, null);
			Button(select, "Button_Prev", "<", null);
			Button(select, "Button_Next", ">", null);
			Button(select, "Button_Play", "Play", "Play");
			Button(select, "Button_Back", "Back", "Back");
		}

		menu.SetActive(true);
	}

	public static void RegisterPrefabs()
	{
		// Prefabs stay inactive and are registered under the resource paths the game loads them
		// by.
		GameObject boardRenderer = new GameObject("BoardRenderer");
		boardRenderer.SetActive(false);
		boardRenderer.AddComponent<BoardRenderer>();
		Host.RegisterPrefab("GameItems/BoardRenderer", boardRenderer);

		GameObject item = new GameObject("Item_Game");
		item.SetActive(false);
		Child(item, "GamePic").AddComponent<PackedSprite>();
		Text(item, "Game_Name", string.Empty, null);
		Text(item, "Game_Description", string.Empty, null);
		// A null label adds no text child, so the two texts added next are this button's only
		// texts.
		GameObject reward = Button(item, "Button_1", null, null);
		Text(reward, "Text_Earn", string.Empty, null);
		Text(reward, "Text_reward", string.Empty, null);
		Text(Button(item, "Button_2", null, null), "Text_Install", string.Empty, null);
		// The path comes from CrossPromoteMenu.itemPath, so registration and lookup use one
		// string.
		Host.RegisterPrefab(CrossPromoteMenu.itemPath, item);

		GameObject language = new GameObject("Button_Language");
		language.SetActive(false);
		language.AddComponent<UIButton>();
		Text(language, "Text_Language", string.Empty, null);
		Host.RegisterPrefab("MenuItems/Button_Language", language);
	}

	/// <summary>
	/// Only the name and parent are set; the position stays at the default unless the caller sets
	/// it.
	/// </summary>
	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	static GameObject Panel(GameObject parent, string name)
	{
		GameObject go = Child(parent, name);
		go.AddComponent<UIPanel>();
		return go;
	}

	/// <summary>
	/// A text; with a key it carries a Localizer set up as the editor would.
	/// </summary>
	static GameObject Text(GameObject parent, string name, string template, string key)
	{
		GameObject go = Child(parent, name);
		go.AddComponent<TextMesh>().text = template;
		// Setup runs straight after AddComponent, while the tree is still inactive. With a null
		// key the template stays as written.
		if(key != null) go.AddComponent<Localizer>().Setup(key);
		return go;
	}

	/// <summary>
	/// A multiline text that wraps at the width of its template's widest line.
	/// </summary>
	static GameObject Body(GameObject parent, string name)
	{
		GameObject go = Child(parent, name);
		// The first line, "The text of the popup goes", is the widest and sets the wrap width. The
		// localization key is the object's own name, for example "Text_Body".
		go.AddComponent<TextMesh>().text = "The text of the popup goes\nhere";
		go.AddComponent<Localizer>().Setup(name);
		return go;
	}

	static GameObject Button(GameObject parent, string name, string label, string key)
	{
		GameObject go = Child(parent, name);
		go.AddComponent<UIButton>();
		// The label's object is named after the button plus "_Text", for example
		// "Button_Play_Text". A null label leaves a bare button.
		if(label != null) Text(go, name + "_Text", label, key);
		return go;
	}
}
