/*
 * Singleton MonoBehaviour that waits for the server ad settings, builds one IAdSystem per
 * configured provider name, and runs a waterfall for each ad type. Providers are tried in their
 * configured order. A provider without a cached ad is told to cache one, and the first provider
 * that has one is shown. Banner state is shared across ad types: a full-screen ad hides a visible
 * banner and records that in bannerWasDisplayed, and the matching Finished callback shows the
 * banner again. The per-type arrays stay null until Start has run LoadAdSystems, and until then
 * the show methods return early.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AdManager : MonoBehaviour {
	/// <summary>
	/// Set once in Start; any later AdManager destroys itself instead of replacing it.
	/// </summary>
	public static AdManager instance;
	/// <summary>
	/// Keyed by provider name; a value is null when the factory has no implementation for that
	/// name.
	/// </summary>
	public Dictionary<string, IAdSystem> adSystems;
	/// <summary>
	/// Each per-type array holds only non-null providers, in the order the server lists them.
	/// </summary>
	public IAdSystem[] interstitials;
	public IAdSystem[] banners;
	public IAdSystem[] videos;
	public IAdSystem[] v4cs;
	/// <summary>
	/// Each showing flag is set when a provider is asked to show and cleared in the matching
	/// Finished callback.
	/// </summary>
	public bool showingInterstitial;
	public bool showingVideo;
	public bool showingV4C;
	/// <summary>
	/// Records whether a banner was up when the last full-screen ad started, so the Finished
	/// callback can restore it.
	/// </summary>
	private bool bannerWasDisplayed;
	/// <summary>
	/// The ShouldShow checks read these times to enforce the minimum interval between ads.
	/// </summary>
	public DateTime lastInterstitialDisplay;
	public DateTime lastVideoDisplay;
	public DateTime lastV4CDisplay;
	private ServerDataAdSettings settings;
	/// <summary>
	/// Each dismiss action is invoked after the matching Finished handler has reset state.
	/// </summary>
	public Action onDismissIntersistial;
	public Action onDismissVideo;
	public Action onDismissV4C;

	public string version { get { return ServerDataAdSettings.instance.version; } }

	/// <summary>
	/// The presence of the NO_ADS pref is the flag, and its stored value is never read. Setting the
	/// property to false deletes the key.
	/// </summary>
	public bool noAds {
		get { return Prefs.HasKey("NO_ADS"); }
		set {
			if (value) {
				Prefs.SetInt("NO_ADS", 1);
			}
			else {
				Prefs.DeleteKey("NO_ADS");
			}
		}
	}

	/// <summary>
	/// Called last in Start, after the providers are loaded and the first interstitial caching has
	/// been scheduled.
	/// </summary>
	virtual protected void Init() { } // For Hooks

	IEnumerator Start() {
		// An epoch start makes the first interval check pass, because the elapsed time is decades,
		// far above any adSeconds.
		lastVideoDisplay = lastV4CDisplay = lastInterstitialDisplay = new DateTime(1970, 1, 1, 0, 0, 0, 0);

		if (instance != null) {
			Destroy(gameObject);
			yield break;
		}

		DontDestroyOnLoad(gameObject);

		if(settings == null) {
			// Unity runs Awake on the added component right away, and that Awake registers
			// ServerDataAdSettings.instance.
			settings = gameObject.AddComponent<ServerDataAdSettings>();
		}

		instance = this;

		// Yielding a plain value resumes on the next frame, so these loops poll once per frame
		// until the settings exist and report ready.
		while (ServerDataAdSettings.instance == null) {
			yield return true;
		}

		while(!ServerDataAdSettings.instance.ready) {
			yield return true;
		}

		// The provider lists come from server data, so loading must wait for ready.
		LoadAdSystems();

		StartCoroutine(CacheInterstitial(0.2f));
		Init();
    }

	private void LoadAdSystems() {
		AdSystemFactory adSystemFactory;
		List<string> asl;

		adSystemFactory = new AdSystemFactory();
		// This is the union of all per-type lists, so each provider is made and initialised once
		// even when it serves several types.
		asl = ServerDataAdSettings.instance.GetAdSystems();
		adSystems = new Dictionary<string, IAdSystem>();
		foreach (string adSystemName in asl) {
			adSystems[adSystemName] = adSystemFactory.Make(adSystemName);
			// The name stays in the dictionary even when the factory returns null; the per-type
			// arrays below leave such names out.
			if (adSystems[adSystemName] == null) {
				Debug.LogWarning("Missing implementation for " + adSystemName);
			} else {
				// Provider settings come from the local settings table, not from the server data.
				adSystems[adSystemName].Init(settings.GetAdSystemSettings(adSystemName));
			}
		}

		// The per-type loaders index adSystems, so they must run after the dictionary is filled.
		LoadInterstitials();
		LoadBanners();
		LoadVideos();
		LoadV4C();
	}

	/// <summary>
	/// Yielding the nested coroutine waits for it to finish, so providers cache one after another,
	/// each after its own delay. With three providers and 0.2 s, caching starts at about 0.2, 0.4
	/// and 0.6 s.
	/// </summary>
	IEnumerator CacheInterstitial(float delay) {
		foreach (IAdSystem adSystem in interstitials) {
			yield return CacheInterstitial(adSystem, delay);
		}
	}

	IEnumerator CacheInterstitial(IAdSystem adSystem, float delay) {
		yield return new WaitForSeconds(delay);
		adSystem.CacheAd(AdType.Interstitial, null);
	}

	IEnumerator CacheVideo(float delay) {
		foreach (IAdSystem adSystem in videos) {
			yield return CacheInterstitial(adSystem, delay);
		}
	}

	IEnumerator CacheVideo(IAdSystem adSystem, float delay) {
		yield return new WaitForSeconds(delay);
		adSystem.CacheAd(AdType.Video, null);
	}

	IEnumerator CacheV4C(float delay) {
		foreach (IAdSystem adSystem in v4cs) {
			yield return CacheV4C(adSystem, delay);
		}
	}

	IEnumerator CacheV4C(IAdSystem adSystem, float delay) {
		yield return new WaitForSeconds(delay);
		adSystem.CacheAd(AdType.V4C, null);
	}

	private void ShowInterstitial() {
		// When the device is offline, nothing is shown or cached.
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			return;
		}
		if (interstitials == null) {
			return;
		}
		foreach (IAdSystem adsystem in interstitials) {
			if (!adsystem.HasAdInCache(AdType.Interstitial, null)) {
				if (settings.debugLog) { Debug.Log("No ad in cache for " + adsystem.service + " caching"); }
				// The loop moves on to the next provider, so a later call may find this one ready.
				adsystem.CacheAd(AdType.Interstitial, null);
			} else {
				showingInterstitial = true;
				if (settings.debugLog) { Debug.Log(adsystem.service + " Interstitial show"); }
				// The banner state is recorded before hiding, because HideBanner clears
				// bannerDisplayed.
				bannerWasDisplayed = bannerDisplayed;
				if (bannerDisplayed) { HideBanner(); }
				adsystem.Show(AdType.Interstitial, null, FinishedInterstitial);
				// Schedules a recache of this provider for the next call.
				StartCoroutine(CacheInterstitial(adsystem, 0.2f));
				// FinishedInterstitial resets this time again, so the interval is finally counted
				// from dismissal.
				lastInterstitialDisplay = DateTime.Now;
				break;
			}
		}

		if(settings.debugLog && !showingInterstitial) { Debug.Log("No ad in cache for any system"); }
	}

	private void FailedToLoad(string location) {
		showingInterstitial = false;
	}

	public void ShowInterstitialAd() {
		// Only the interstitial path goes through the no-ads and interval checks; ShowVideo and
		// ShowV4C call the providers directly.
		if(!ShouldShowInterstitial()) {
			if (settings.debugLog) { Debug.Log("Not showing Ad"); }
			return;
		}

		if(settings.debugLog) { Debug.Log("Show Ad " + ServerDataAdSettings.instance.adSeconds); }
		ShowInterstitial();
	}

	private bool ShouldShowInterstitial() {
		TimeSpan delta;

		if (noAds) {
			return false;
		}

		// Example: with adSeconds 120 and the last interstitial 90 s ago, 90 < 120, so the result
		// is false; at 120 s or more it is true.
		delta = DateTime.Now - lastInterstitialDisplay;
		if (delta.TotalSeconds >= ServerDataAdSettings.instance.adSeconds) {
			return true;
		}

		if (settings.debugLog) { Debug.Log("Should not show ad since " + delta.Seconds + " seconds has passed from " + lastInterstitialDisplay.ToString() + "  to  " + DateTime.Now.ToString()); }
		return false;
	}

	private bool ShouldShowVideo() {
		TimeSpan delta;

		if (noAds) {
			return false;
		}

		delta = DateTime.Now - lastVideoDisplay;
		if (delta.TotalSeconds >= ServerDataAdSettings.instance.adSeconds) {
			return true;
		}

		if (settings.debugLog) { Debug.Log("Should not show video since " + delta.Seconds + " seconds has passed from " + lastVideoDisplay.ToString() + "  to  " + DateTime.Now.ToString()); }
		return false;
	}

	/// <summary>
	/// True from a successful banner Show until HideBanner runs.
	/// </summary>
	protected bool bannerDisplayed;

	private void FinishedInterstitial(string reason) {
		// ShowBottomBanner rechecks connectivity, no-ads and the cache, so the banner may not come
		// back.
		if (bannerWasDisplayed) {  ShowBottomBanner(); }

		showingInterstitial = false;
		lastInterstitialDisplay = DateTime.Now;
		if(onDismissIntersistial != null) {
			onDismissIntersistial();
		}
	}

	private void FinishedVideo(string reason) {
		if (bannerWasDisplayed) { ShowBottomBanner(); }

		showingVideo = false;
		lastVideoDisplay = DateTime.Now;
		if (onDismissVideo != null) {
			onDismissVideo();
		}
	}

	private void FinishedV4C(string reason) {
		if (bannerWasDisplayed) { ShowBottomBanner(); }

		showingV4C = false;
		lastV4CDisplay = DateTime.Now;
		if (onDismissV4C != null) {
			onDismissV4C();
		}
	}

	public virtual void ShowBottomBanner() {
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			return;
		}
		if(noAds) {
			return;
		}
		if (banners == null) {
			return;
		}
		foreach (IAdSystem adsystem in banners) {
			// Same waterfall as for interstitials, but banners are not recached after showing and
			// get no completion callback.
			if (!adsystem.HasAdInCache(AdType.Banner, null)) {
				if (settings.debugLog) { Debug.Log("No banner in cache for " + adsystem.service + " caching"); }
				adsystem.CacheAd(AdType.Banner, null);
			} else {
				bannerDisplayed = true;
				if (settings.debugLog) { Debug.Log(adsystem.service + " Banner show"); }
				adsystem.Show(AdType.Banner, null, null);
				break;
			}
		}

		if (settings.debugLog && !bannerDisplayed) { Debug.Log("No ad in cache for any system"); }
	}

	public virtual void HideBanner() {
		if(banners != null) {
			foreach (IAdSystem adsystem in banners) {
				// Every banner provider that reports itself showing is hidden, not only the one
				// last shown.
				if (adsystem.Showing(AdType.Banner)) {
					adsystem.Hide(AdType.Banner);
				}
			}			
		}

		// Cleared even when banners is null or no provider was showing.
		bannerDisplayed = false;
	}

	/// <summary>
	/// Unlike the interstitial path, there is no connectivity check here, and lastVideoDisplay is
	/// set only in FinishedVideo.
	/// </summary>
	public virtual void ShowVideo() {
		if (videos == null) {
			return;
		}
		foreach (IAdSystem adsystem in videos) {
			if (!adsystem.HasAdInCache(AdType.Video, null)) {
				if (settings.debugLog) { Debug.Log("No ad in cache for " + adsystem.service + " caching"); }
				adsystem.CacheAd(AdType.Video, null);
			} else {
				showingVideo = true;
				if (settings.debugLog) { Debug.Log(adsystem.service + " Video show"); }
				bannerWasDisplayed = bannerDisplayed;
				if (bannerDisplayed) { HideBanner(); }
				adsystem.Show(AdType.Video, null, FinishedVideo);
				StartCoroutine(CacheVideo(adsystem, 0.2f));
				break;
			}
		}

		if (settings.debugLog && !showingVideo) { Debug.Log("No video in cache for any system"); }
	}

	public virtual void ShowV4C() {
		if (v4cs == null) {
			return;
		}
		foreach (IAdSystem adsystem in v4cs) {
			if (!adsystem.HasAdInCache(AdType.V4C, null)) {
				if (settings.debugLog) { Debug.Log("No v4c in cache for " + adsystem.service + " caching"); }
				adsystem.CacheAd(AdType.V4C, null);
			} else {
				showingV4C = true;
				if (settings.debugLog) { Debug.Log(adsystem.service + " V4C show"); }
				bannerWasDisplayed = bannerDisplayed;
				if (bannerDisplayed) { HideBanner(); }
				adsystem.Show(AdType.V4C, null, FinishedV4C);
				StartCoroutine(CacheV4C(adsystem, 0.2f));
				break;
			}
		}

		if (settings.debugLog && !showingV4C) { Debug.Log("No V4C in cache for any system"); }
	}

	/// <summary>
	/// Every name in this list has to be in adSystems, which GetAdSystems guarantees; otherwise the
	/// lookup throws. Names with no implementation are left out.
	/// </summary>
	private void LoadInterstitials() {
		List<string> vl;
		IAdSystem[] ia;

		vl = settings.GetInterstitialsAdSystems();
		ia = new IAdSystem[vl.Count];
		int n = 0;
		foreach (string s in vl) {
			if (adSystems[s] == null) { continue; }
			ia[n] = adSystems[s];
			n++;
		}
		// Example: the list [AdMob, X], where X has no implementation, gives an array of length 2
		// with n ending at 1, and the resize leaves [AdMob].
		Array.Resize(ref ia, n);

		interstitials = ia;
	}

	private void LoadBanners() {
		List<string> vl;
		IAdSystem[] ia;

		// Same filtering and resizing as LoadInterstitials, applied to the banner list.
		vl = settings.GetBannersAdSystems();
		ia = new IAdSystem[vl.Count];
		int n = 0;
		foreach (string s in vl) {
			if (adSystems[s] == null) { continue; }
			ia[n] = adSystems[s];
			n++;
		}
		Array.Resize(ref ia, n);

		banners = ia;
	}

	private void LoadVideos() {
		List<string> vl;
		IAdSystem[] ia;

		vl = settings.GetVideosAdSystems();
		ia = new IAdSystem[vl.Count];
		int n = 0;
		foreach (string s in vl) {
			if (adSystems[s] == null) { continue; }
			ia[n] = adSystems[s];
			n++;
		}
		Array.Resize(ref ia, n);

		videos = ia;
	}

	private void LoadV4C() {
		List<string> vl;
		IAdSystem[] ia;

		vl = settings.GetV4CAdSystems();
		ia = new IAdSystem[vl.Count];
		int n = 0;
		foreach (string s in vl) {
			if (adSystems[s] == null) { continue; }
			ia[n] = adSystems[s];
			n++;
		}
		Array.Resize(ref ia, n);

		v4cs = ia;
	}
}
