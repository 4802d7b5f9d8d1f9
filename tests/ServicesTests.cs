/*
 * Drives the game through the Play and Host helpers to check its service integrations end to end:
 * interstitial cooldown and banner state, the debug ad panel, the more-games list with its install
 * rewards and popup schedule, achievements reported on sign-in, the invite popup and its hint
 * reward, and the fields of a new-user analytics event. Most tests begin with Play.Start. Those
 * that need prefs or server answers in place at launch call Play.Reset, arrange that state, then
 * call Play.Boot, so startup code sees it.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using Xunit;

public class ServicesTests
{
	[Fact]
	public void AnInterstitialShowsPastTheCooldownAndRestoresTheBanner()
	{
		Play.Start();
		AdManager ads = AdManager.instance;
		Assert.Equal(2, ads.adSystems.Count);
		Assert.Equal("Chartboost", ads.interstitials[0].service);
		Assert.True(ChartboostAndroid.hasCachedInterstitial(CBLocation.HomeScreen));

		ads.ShowBottomBanner();
		Assert.True(ads.adSystems["AdMob"].Showing(AdType.Banner));
		// The first interstitial uses up the cached one and stamps lastInterstitialDisplay with
		// the current time. Afterwards showingInterstitial is already false and the banner is
		// still up.
		ads.ShowInterstitialAd();
		Assert.False(ChartboostAndroid.hasCachedInterstitial(CBLocation.HomeScreen));
		Assert.False(ads.showingInterstitial);
		Assert.True(ads.adSystems["AdMob"].Showing(AdType.Banner));
		Assert.True((DateTime.Now - ads.lastInterstitialDisplay).TotalSeconds < 5);

		// Half a second is enough for the cache to refill. A second call inside the cooldown
		// leaves that cache untouched.
		Play.Wait(0.5f);
		Assert.True(ChartboostAndroid.hasCachedInterstitial(CBLocation.HomeScreen));
		ads.ShowInterstitialAd();
		Assert.True(ChartboostAndroid.hasCachedInterstitial(CBLocation.HomeScreen));

		// Moving the last display three minutes back passes the two ad minutes the default
		// settings give. The next two refusals then come only from missing reachability and from
		// noAds, and once both are cleared the interstitial shows.
		ads.lastInterstitialDisplay = DateTime.Now.AddMinutes(-3);
		Application.internetReachability = NetworkReachability.NotReachable;
		ads.ShowInterstitialAd();
		Assert.True(ChartboostAndroid.hasCachedInterstitial(CBLocation.HomeScreen));
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		ads.noAds = true;
		ads.ShowInterstitialAd();
		Assert.True(ChartboostAndroid.hasCachedInterstitial(CBLocation.HomeScreen));
		ads.noAds = false;
		ads.ShowInterstitialAd();
		Assert.False(ChartboostAndroid.hasCachedInterstitial(CBLocation.HomeScreen));

		// A network the game has no implementation for, and a missing list, leave the others working.
		Play.Reset();
		string settings = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "server", "settings.json"));
		// The replacements must match the file's exact spacing, or they change nothing and the
		// checks below fail. An unknown network is put ahead of the known two and the V4C entry is
		// removed, so the interstitial list keeps only the two known networks and v4cs is empty.
		StandInServer.AnswerNext("settings.json", settings.Replace("[ \"Chartboost\", \"AdMob\" ]", "[ \"Unknown\", \"Chartboost\", \"AdMob\" ]").Replace("\"V4C\": [ \"Chartboost\" ],", string.Empty));
		Play.Boot();
		ads = AdManager.instance;
		Assert.Equal(2, ads.interstitials.Length);
		Assert.Empty(ads.v4cs);
		ads.ShowInterstitialAd();
		Assert.False(ChartboostAndroid.hasCachedInterstitial(CBLocation.HomeScreen));
		// Any exception raised while the unknown network was skipped fails the test here.
		Play.NoExceptions();
	}

	[Fact]
	public void TheDebugPanelShowsAndHidesAdsAndAsksForVideos()
	{
		Play.Start();
		AdManager ads = AdManager.instance;
		// Each click is followed by Host.Frame before its effect is checked.
		Host.ClickGui("Show Bottom Banner");
		Host.Frame();
		Assert.True(ads.adSystems["AdMob"].Showing(AdType.Banner));
		Host.ClickGui("Hide Banner");
		Host.Frame();
		Assert.False(ads.adSystems["AdMob"].Showing(AdType.Banner));
		Host.ClickGui("Show Interstitial");
		Host.Frame();
		Assert.False(ChartboostAndroid.hasCachedInterstitial(CBLocation.HomeScreen));

		// Both video buttons are pressed before one frame, and neither showingVideo nor showingV4C
		// is left set.
		Host.ClickGui("Show Video");
		Host.ClickGui("Show V4C");
		Host.Frame();
		Assert.False(ads.showingVideo);
		Assert.False(ads.showingV4C);
		Play.NoExceptions();

		// Before the server's settings arrive, the video buttons do nothing.
		Play.Reset();
		// With no reachability at boot the settings never arrive, and the test only requires that
		// both buttons raise no exception.
		Application.internetReachability = NetworkReachability.NotReachable;
		Play.Boot();
		Host.ClickGui("Show Video");
		Host.ClickGui("Show V4C");
		Host.Frame();
		Play.NoExceptions();
	}

	/// <summary>
	/// Returns the more-games entry at index, in the scroll list's child order.
	/// </summary>
	static GameObject GameItem(int index)
	{
		return GameObject.Find("Popup_MoreGames/ScrollList").transform.GetChild(index).gameObject;
	}

	/// <summary>
	/// Button names are numbered from 1, so index 0 taps "Button_1 1".
	/// </summary>
	static void TapReward(int index)
	{
		Play.Tap("Item_Game(Clone)/Button_1 " + (index + 1));
	}

	[Fact]
	public void TheMenuListsRewardableGamesAndRewardsAnInstalledOne()
	{
		Play.Reset();
		// Marking the game installed before boot lets the first tap reward it at once.
		UVBinding.Install("linepuzzle");
		Play.Boot();
		Play.Tap("MainMenu/Button_MoreGames");
		Assert.True(Play.Shown("Popup_MoreGames"));
		Assert.Equal("Free packs", Play.Text("Popup_MoreGames/Text_Title"));
		Assert.Equal(2, GameObject.Find("Popup_MoreGames/ScrollList").transform.childCount);
		GameObject item = GameItem(0);
		// An entry's second child holds the game's title and its first child renders the icon
		// texture.
		Assert.Equal("Line Puzzle", item.transform.GetChild(1).GetComponent<TextMesh>().text);
		Assert.NotNull(item.transform.GetChild(0).GetComponent<Renderer>().material.mainTexture);

		// Rewarding unlocks pack 1, leaves rewardsLeft at 1 and replaces the list with a thank-you
		// popup. Dismissing that popup brings the list back.
		TapReward(0);
		Assert.False(Play.Pack(1).IsLocked());
		Assert.Equal("Thank you!", Play.Text("Popup_Generic/Text_Title"));
		Assert.Equal(1, CrossPromote.GetInstance().rewardsLeft);
		Assert.False(Play.Shown("Popup_MoreGames"));
		Play.Tap("Popup_Generic/Button_1");
		Assert.True(Play.Shown("Popup_MoreGames"));
	}

	[Fact]
	public void TheHintsVariantRewardsHints()
	{
		Play.Reset();
		UVBinding.Install("linepuzzle");
		// Boot(true) starts the hints variant. There the same reward raises the hints to 13 and
		// leaves pack 1 locked.
		Play.Boot(true);
		Play.Tap("MainMenu/Button_MoreGames");
		TapReward(0);
		Assert.Equal(13, ServerData.instance.GetHints());
		Assert.True(Play.Pack(1).IsLocked());
	}

	[Fact]
	public void AGameInstalledFromTheStoreIsRewardedOnResume()
	{
		Play.Start();
		Play.Tap("MainMenu/Button_MoreGames");
		// The second game is not installed, so the tap opens its store page, and a pause and
		// resume without an install unlocks nothing.
		TapReward(1);
		Assert.Contains("market://details?id=com.example.wordpuzzle", Host.openedURLs);
		Host.Pause(true);
		Host.Pause(false);
		Play.Wait(0.1f);
		Assert.True(Play.Pack(1).IsLocked());

		// With no rewards left on the server's count, the install unlocks nothing.
		CrossPromote.GetInstance().rewardsLeft = 0;
		TapReward(1);
		Host.Pause(true);
		UVBinding.Install("wordpuzzle");
		Host.Pause(false);
		Play.Wait(0.1f);
		Assert.True(Play.Pack(1).IsLocked());
		Assert.Equal(0, CrossPromote.GetInstance().rewardsLeft);

		// The game is already installed, so raising the count to 2 lets the next resume reward it,
		// and the install event is recorded once.
		CrossPromote.GetInstance().rewardsLeft = 2;
		TapReward(1);
		Host.Pause(true);
		Host.Pause(false);
		Play.Wait(0.1f);
		Assert.False(Play.Pack(1).IsLocked());
		Assert.Equal(1, Play.Events("CrossPromoteInstall:WordPuzzle"));
	}

	[Fact]
	public void ThePopupFollowsItsScheduleAndNeedsTheInternet()
	{
		Play.Start();
		CrossPromote promote = CrossPromote.GetInstance();
		// The popup is due at first and stops being due once shown. A last show 25 hours back
		// makes it due again, and a show count of 3 stops it.
		Assert.True(promote.ShouldShowPopup());
		promote.ShowPopup();
		Assert.True(Play.Shown("Popup_MoreGames"));
		Assert.False(promote.ShouldShowPopup());
		Prefs.SetString("CrossPromotePopupLasttTime", DateTime.Now.AddHours(-25).Ticks.ToString());
		Assert.True(promote.ShouldShowPopup());
		Prefs.SetInt("NumberOfCrossPromotePopupShows", 3);
		Assert.False(promote.ShouldShowPopup());
		Play.Tap("Popup_MoreGames/Button_Close");

		Application.internetReachability = NetworkReachability.NotReachable;
		Play.Tap("MainMenu/Button_MoreGames");
		Assert.False(Play.Shown("Popup_MoreGames"));
		Assert.Equal("No internet", Play.Text("Popup_Generic/Text_Title"));
	}

	[Fact]
	public void AchievementsCompleteOnTheirEventsAndUnlockThroughSignIn()
	{
		Play.Start();
		Game game = Play.Level(0, 1);
		// Finishing the first level stores the achievement in prefs but reports nothing to
		// PlayGameServices before sign-in.
		Play.Finish(game);
		Assert.True(Prefs.GetBool("Achievementfirst_level"));
		Assert.Null(PlayGameServices.unlocked);

		Play.Tap("InGameScreen/Button_Back");
		Play.Tap("LevelSelectMenu/Button_Back");
		Play.Tap("PackSelectMenu/Button_Back");
		// Opening achievements signs in and reports the achievement stored earlier.
		Play.Tap("MainMenu/Button_Achievements");
		Assert.True(PlayGameServices.isSignedIn());
		Assert.Equal(new[] { "first_level" }, PlayGameServices.unlocked);

		Play.Unlock(Play.Pack(0), 5);
		game = Play.Level(0, 5);
		// Once signed in, perfect_level_5 is reported straight away, after first_level.
		Play.Finish(game);
		Assert.Equal(new[] { "first_level", "perfect_level_5" }, PlayGameServices.unlocked);
	}

	[Fact]
	public void TheInvitePopupComesFromTheFourthLaunchOnceADay()
	{
		// Boot adds one launch, so a count of 2 becomes 3 and is too early. A count of 3 reaches
		// the fourth launch, but a show an hour ago still blocks it. Without that, the popup shows
		// and TimesPopupShowed goes from 4 to 5.
		Play.Reset();
		Prefs.SetInt("LaunchCount", 2);
		Play.Boot();
		Assert.False(Play.Shown("Popup_Generic"));

		Play.Reset();
		Prefs.SetInt("LaunchCount", 3);
		Prefs.SetString("LastPopupShowed", DateTime.Now.AddHours(-1).Ticks.ToString());
		Play.Boot();
		Assert.False(Play.Shown("Popup_Generic"));

		Play.Reset();
		Prefs.SetInt("LaunchCount", 3);
		Prefs.SetInt("TimesPopupShowed", 4);
		Play.Boot();
		Assert.Equal("Invite your friends", Play.Text("Popup_Generic/Text_Title"));
		Assert.Equal(5, Prefs.GetInt("TimesPopupShowed"));
	}

	[Fact]
	public void InvitingOpensTheMailAndGrantsHintsOnce()
	{
		Play.Start();
		InvitesManager invites = InvitesManager.GetInstance();
		invites.ShowInvitesPopupNew();
		// Inviting raises the hints to 13 about a second later and shows a thank-you popup.
		Play.Tap("Popup_Generic/Button_2");
		Play.Wait(1.1f);
		Assert.Equal(13, ServerData.instance.GetHints());
		Assert.Equal("Thank you!", Play.Text("Popup_Generic/Text_Title"));
		Play.Tap("Popup_Generic/Button_1");

		// A second invite grants no more hints and shows a thanks body instead.
		invites.ShowInviteWindow();
		Play.Wait(1.1f);
		Assert.Equal(13, ServerData.instance.GetHints());
		Assert.Equal("Thanks for inviting your friends.", Play.Text("Popup_Generic/Text_Body").Replace("\n", " "));

		Application.internetReachability = NetworkReachability.NotReachable;
		invites.ShowInviteWindow();
		Assert.Equal("No connection", Play.Text("Popup_Generic/Text_Title"));
	}

	[Fact]
	public void ANewUserEventHoldsOnlyTheGivenFields()
	{
		Play.Reset();
		// With no details given, nothing is queued. The second call's table holds exactly four
		// entries, with gender stored as the char 'F' and a friend count of 0 as the string "0".
		new GA_User().NewUser(GA_User.Gender.Unknown, 0, null);
		Assert.Null(GA_Queue.queued);

		new GA_User().NewUser(GA_User.Gender.Female, 1990, 0, null, "device", null, null, null, null, null);
		Hashtable user = GA_Queue.queued[0].Value;
		Assert.Equal(GA_Submit.CategoryType.GA_User, GA_Queue.queued[0].Key);
		Assert.Equal(4, user.Count);
		Assert.Equal('F', user["gender"]);
		Assert.Equal("0", user["friend_count"]);
	}
}
