// Plain stand-ins for services and the device that cannot run here: the ad networks (AdMob, Chartboost),
// sign-in and achievements (PlayGameServices), the e-mail composer (EtceteraAndroid), installed apps
// (UVBinding) and in-app billing (GoogleIAB: every purchase answers unpaid unless a test says otherwise).
using System;
using System.Collections.Generic;

namespace P31RestKit
{
	/// <summary>
	/// The namespace is named by the game's scripts; nothing in it is called.
	/// </summary>
	internal static class Namespace
	{
	}
}

public enum AdMobBanner
{
	Banner
}

public enum AdMobLocation
{
	BottomCenter
}

/// <summary>
/// Caching makes one interstitial ready; showing prints it.
/// </summary>
public class AdMob
{
	public static Action receivedAdEvent;
	public static Action interstitialReceivedAdEvent;
	static bool interstitialReady;

	public static void init(string publisherId, string interstitialPublisherId)
	{
	}

	public static void createBanner(string adUnitId, string tabletAdUnitId, AdMobBanner type, AdMobLocation location)
	{
		Console.WriteLine("[ad] AdMob banner shown");
		if(receivedAdEvent != null) receivedAdEvent();
	}

	public static void destroyBanner()
	{
		Console.WriteLine("[ad] AdMob banner hidden");
	}

	public static void requestInterstital(string adUnitId, string tabletAdUnitId)
	{
		interstitialReady = true;
		if(interstitialReceivedAdEvent != null) interstitialReceivedAdEvent();
	}

	public static bool isInterstitalReady()
	{
		return interstitialReady;
	}

	public static void displayInterstital()
	{
		if(!interstitialReady) return;
		interstitialReady = false;
		Console.WriteLine("[ad] AdMob interstitial shown");
	}
}

public class CBLocation
{
	public const string HomeScreen = "Home Screen";
}

/// <summary>
/// Caching makes one interstitial ready for its location; showing prints it and reports its end.
/// </summary>
public class ChartboostAndroid
{
	static HashSet<string> cached;

	public static void init(string appId, string appSignature, bool shouldRequestInterstitialsInTestMode)
	{
	}

	public static void cacheInterstitial(string location)
	{
		if(cached == null) cached = new HashSet<string>();
		cached.Add(location);
	}

	public static bool hasCachedInterstitial(string location)
	{
		return cached != null && cached.Contains(location);
	}

	public static void showInterstitial(string location)
	{
		if(!hasCachedInterstitial(location)) return;
		cached.Remove(location);
		Console.WriteLine("[ad] Chartboost interstitial shown at " + location);
		if(ChartboostAndroidManager.didFinishInterstitialEvent != null) ChartboostAndroidManager.didFinishInterstitialEvent("dismiss");
	}
}

public class ChartboostAndroidManager
{
	public static Action<string> didFinishInterstitialEvent;
}

/// <summary>
/// Sign-in succeeds unless a test says otherwise; unlocked achievements are kept.
/// </summary>
public class PlayGameServices
{
	public static bool signInFails;
	static bool signedIn;
	public static List<string> unlocked;

	public static bool isSignedIn()
	{
		return signedIn;
	}

	internal static bool SignIn()
	{
		signedIn = !signInFails;
		return signedIn;
	}

	public static void unlockAchievement(string id, bool showsCompletionNotification)
	{
		if(!signedIn) return;
		if(unlocked == null) unlocked = new List<string>();
		if(!unlocked.Contains(id)) unlocked.Add(id);
	}

	public static void showAchievements()
	{
		if(!signedIn)
		{
			Console.WriteLine("[achievements] not signed in");
			return;
		}
		Console.WriteLine("[achievements] unlocked: " + (unlocked == null ? string.Empty : string.Join(", ", unlocked)));
	}
}

public class PlayGameServicesManager
{
	static PlayGameServicesManager own;
	public Action onSignedIn;
	public Action onLoginFailed;

	public static PlayGameServicesManager instance
	{
		get
		{
			if(own == null) own = new PlayGameServicesManager();
			return own;
		}
	}

	public void SignIn(bool silently)
	{
		if(PlayGameServices.SignIn())
		{
			if(onSignedIn != null) onSignedIn();
		}
		else if(onLoginFailed != null) onLoginFailed();
	}
}

public class EtceteraAndroid
{
	public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML)
	{
		Console.WriteLine("[mail] to: " + toAddress + " | " + subject + " | " + text);
	}
}

/// <summary>
/// Installed apps are known by their URL schemes, which the host fills.
/// </summary>
public class UVBinding
{
	public static HashSet<string> installedSchemes;

	public static bool IsAppInstalled(string urlScheme)
	{
		return installedSchemes != null && installedSchemes.Contains(urlScheme);
	}

	public static void Install(string urlScheme)
	{
		if(installedSchemes == null) installedSchemes = new HashSet<string>();
		installedSchemes.Add(urlScheme);
	}
}

/// <summary>
/// In-app billing: every purchase answers unpaid. Only a test's own call to AnswerPaidInTest makes it
/// answer paid.
/// </summary>
public class GoogleIAB
{
	static bool paidInTest;

	public static void init(string publicKey)
	{
	}

	public static void AnswerPaidInTest(bool paid)
	{
		paidInTest = paid;
	}

	public static void purchaseProduct(string sku)
	{
		if(paidInTest)
		{
			if(GoogleIABManager.purchaseSucceededEvent != null) GoogleIABManager.purchaseSucceededEvent(sku);
		}
		else if(GoogleIABManager.purchaseFailedEvent != null) GoogleIABManager.purchaseFailedEvent("unpaid: " + sku);
	}
}

public class GoogleIABManager
{
	public static Action<string> purchaseSucceededEvent;
	public static Action<string> purchaseFailedEvent;
}
