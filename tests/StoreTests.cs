/*
 * Checks how ServerData fetches and applies server settings and how the stores sell through the
 * purchaser. Unparseable settings are retried, a maintenance answer holds the game back, and
 * products, hints and options come from settings and prefs. Invite texts fall back to a bundled
 * copy. The hint and trial-complete stores change state only when GoogleIAB answers paid.
 * StandInServer answers are queued before boot, and ServerData.ready gates the buying paths.
 */
using System;
using System.Collections;
using UnityEngine;
using Xunit;

public class StoreTests
{
	[Fact]
	public void SettingsAreRetriedUntilTheyParseAndThenAnnounced()
	{
		Play.Reset();
		int received = 0;
		// The handler is added before boot so that the announcement is counted.
		ServerData.onReceiveSettings += () => received++;
		// An error status, then unparseable text, are answered first. Settings are not ready after
		// 1.5 s but are ready a second later, so the third fetch parses, and onReceiveSettings
		// fires once with the defaults of 3 hints and 2 ad minutes.
		StandInServer.AnswerNext("settings.json", "500", "not json");
		Scenes.BuildBoot(false);
		Play.Wait(1.5f);
		Assert.False(ServerData.ready);
		Play.Wait(1);
		Assert.True(ServerData.ready);
		Assert.Equal(1, received);
		Assert.False(ServerData.isDownForMaintenance);
		Assert.Equal(3, ServerData.instance.GetHints());
		Assert.Equal(2, ServerData.instance.GetAdMinutes());
	}

	[Fact]
	public void MaintenanceSetsTheFlagAndAnnouncesNothing()
	{
		Play.Reset();
		int received = 0;
		ServerData.onReceiveSettings += () => received++;
		// A maintenance answer sets the flag, leaves ready false and announces nothing. Sixty
		// seconds later settings are ready and the flag is clear.
		StandInServer.AnswerNext("settings.json", "{\"DownForMaintenance\":true}");
		Play.Boot();
		Assert.True(ServerData.isDownForMaintenance);
		Assert.False(ServerData.ready);
		Assert.Equal(0, received);
		Play.Wait(60);
		Assert.True(ServerData.ready);
		Assert.False(ServerData.isDownForMaintenance);
	}

	[Fact]
	public void ProductsHintsLaunchesAndOptionsComeFromSettingsAndPrefs()
	{
		Play.Start();
		ServerData data = ServerData.instance;
		Assert.Equal(4, data.GetHintPacksForSale().Length);
		Assert.Equal(3, data.GetLevelPacksForSale().Count);
		Assert.Equal(1.99f, Play.Pack(1).GetPrice());
		Assert.True(data.GetSalePacks().ContainsKey("sale1"));
		Assert.Equal("com.example.pawnpuzzle.noads", data.GetNoAdsForSale().getProductIdentifier());
		Assert.Equal("2.99", data.GetAllPacksProduct().getPrice());
		// firstInstall is kept to check that the second boot, which raises launchCount to 2,
		// leaves it unchanged.
		Assert.Equal(1, data.launchCount);
		DateTime installed = data.firstInstall;

		data.SetHintsUnlimited();
		Assert.Equal(10000, data.GetHints());
		data.SetColorBlind(true);
		Assert.True(data.IsColorBlind());
		// Mute pauses the listener and is applied again on resume. A pause cleared by hand comes
		// back, and the volume is 0.
		data.SetMute(true);
		Assert.True(AudioListener.pause);
		AudioListener.pause = false;
		Host.Pause(false);
		Assert.True(AudioListener.pause);
		Assert.Equal(0, AudioListener.volume);

		Play.Boot();
		Assert.Equal(2, ServerData.instance.launchCount);
		Assert.Equal(installed, ServerData.instance.firstInstall);
	}

	[Fact]
	public void InviteTextsComeFromTheServerOrTheBundledFallback()
	{
		Play.Start();
		Assert.Contains("online", ServerData.instance.inviteJSON);

		Play.Reset();
		// After ten failed answers for the invite texts and 10 seconds of waiting, inviteJSON
		// holds the bundled text rather than the server's.
		string[] failures = new string[10];
		for(int i = 0; i < failures.Length; i++) failures[i] = "500";
		StandInServer.AnswerNext("inviteTexts.json", failures);
		Play.Boot();
		Play.Wait(10);
		Assert.Contains("Try this puzzle", ServerData.instance.inviteJSON);
		Assert.DoesNotContain("online", ServerData.instance.inviteJSON);
	}

	[Fact]
	public void TheHintStoreListsPacksAndBuysThroughThePurchaser()
	{
		Play.Start();
		ServerData.instance.SetHints(0);
		Play.Unlock(Play.Pack(0), 3);
		Play.Level(0, 3);
		// With ready false, the hint button shows the no-internet alert instead of the store.
		ServerData.ready = false;
		Play.Tap("InGameScreen/Button_Hint");
		Assert.Equal("No internet", Play.Text("Popup_Generic/Text_Title"));
		Play.Tap("Popup_Generic/Button_1");
		ServerData.ready = true;
		Play.Tap("InGameScreen/Button_Hint");
		Assert.Equal("10 Hints", Play.Text("Popup_GetHints/Button_HintsPack_01/Text_Left_01"));
		Assert.Equal("$0.99", Play.Text("Popup_GetHints/Button_HintsPack_01/Text_Right_01"));
		Assert.Equal("Unlimited", Play.Text("Popup_GetHints/Button_HintsPack_03/Text_Left_03"));
		Assert.Equal("5 Hints", Play.Text("Popup_GetHints/Button_HintsPack_04/Text_Left_04"));

		int failed = 0;
		// Without a paid answer the purchase fails once, the hints stay at 0 and the store closes.
		// After AnswerPaidInTest(true), the second pack adds 50 hints, and the in-game count shows
		// them.
		Purchaser.GetInstance().onPurchaseFailed += () => failed++;
		Play.Tap("Popup_GetHints/Button_HintsPack_02");
		Assert.Equal(1, failed);
		Assert.Equal(0, ServerData.instance.GetHints());
		Assert.False(Play.Shown("Popup_GetHints"));

		GoogleIAB.AnswerPaidInTest(true);
		Play.Tap("InGameScreen/Button_Hint");
		Play.Tap("Popup_GetHints/Button_HintsPack_02");
		Assert.Equal(50, ServerData.instance.GetHints());
		Assert.Equal("50", Play.Text("InGameScreen/Text_Hints"));
	}

	/// <summary>
	/// Finishing level 10 of the locked pack 1 and going next shows the trial-complete popup. The
	/// returned game is still at level 10.
	/// </summary>
	static Game TrialComplete()
	{
		Play.Unlock(Play.Pack(1), 10);
		Game game = Play.Level(1, 10);
		Play.Finish(game);
		Play.Tap("Popup_LevelEnd/Button_Next");
		Assert.True(Play.Shown("Popup_TrialComplete"));
		return game;
	}

	/// <summary>
	/// Buys from the trial complete menu unpaid (nothing changes), then paid, and goes on to level 11.
	/// </summary>
	static void BuyUnpaidThenPaid(string button)
	{
		// The unpaid tap closes the popup and unlocks nothing. NextLevel and a frame bring the
		// popup back, so the paid tap can move on to level 11.
		Play.Start();
		Game game = TrialComplete();
		Play.Tap(button);
		Assert.True(Play.Pack(1).IsLocked());
		Assert.Equal(10, game.level);

		Assert.False(Play.Shown("Popup_TrialComplete"));
		game.NextLevel();
		Host.Frame();
		GoogleIAB.AnswerPaidInTest(true);
		Play.Tap(button);
		Assert.Equal(11, game.level);
	}

	[Fact]
	public void BuyingThePackUnlocksItOnlyWhenPaid()
	{
		BuyUnpaidThenPaid("Popup_TrialComplete/Button_Buy");
		Assert.False(Play.Pack(1).IsLocked());
		Play.Tap("InGameScreen/Button_Back");
		// An unlocked pack leaves the level select's locked text empty.
		Assert.Equal(string.Empty, Play.Text("LevelSelectMenu/Text_Locked"));
	}

	[Fact]
	public void BuyingAllPacksUnlocksThemOnlyWhenPaid()
	{
		BuyUnpaidThenPaid("Popup_TrialComplete/Button_BuyAll");
		Assert.Equal(0, PackManager.GetInstance().GetNumberOfLockedPacks());
	}

	[Fact]
	public void BuyingWithoutSettingsShowsTheNoInternetAlert()
	{
		Play.Start();
		Game game = TrialComplete();
		// With ready false, buying shows an alert asking for the internet instead of a purchase.
		ServerData.ready = false;
		Play.Tap("Popup_TrialComplete/Button_Buy");
		Assert.Equal("Connect to the internet to buy this pack.", Play.Text("Popup_Generic/Text_Body").Replace("\n", " "));
	}

	[Fact]
	public void AHintStoreItemShowsItsProduct()
	{
		Play.Start();
		GameObject item = new GameObject("Item");
		// The checks below read the texts by child index, so the three texts are created first and
		// the button last.
		foreach(string name in new[] { "Number_Hints", "Text_Description", "Number_Price" })
		{
			GameObject text = new GameObject(name);
			text.transform.parent = item.transform;
			text.AddComponent<TextMesh>();
		}
		GameObject button = new GameObject("Button_HintsPack_01");
		button.transform.parent = item.transform;
		button.AddComponent<UIButton>();
		// The third hint pack is the unlimited one. LoadProduct fills in its count, description
		// and price, and a tap passes that same product to onClick.
		DorberiaProduct product = ServerData.instance.GetHintPacksForSale()[2];
		DorberiaProduct clicked = null;
		HintStoreItem store = item.AddComponent<HintStoreItem>();
		store.onClick = p => clicked = p;
		store.LoadProduct(product);

		Assert.Equal("Unlimited Hints", item.transform.GetChild(0).GetComponent<TextMesh>().text);
		Assert.Equal("Hints forever", item.transform.GetChild(1).GetComponent<TextMesh>().text);
		Assert.Equal("$4.99", item.transform.GetChild(2).GetComponent<TextMesh>().text);
		button.GetComponent<UIButton>().Tap();
		Assert.Same(product, clicked);
	}
}
