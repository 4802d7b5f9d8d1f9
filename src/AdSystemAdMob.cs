/*
 * Adapts the AdMob plugin's static API to IAdSystem for banners and interstitials. Init subscribes
 * to the plugin's receive events and initialises the plugin. Show creates a bottom-centre banner
 * or displays an interstitial, Hide destroys the banner, and CacheAd requests interstitials only.
 * Banners are treated as always cached, and the interstitial completion callback runs right after
 * the display request with the reason "NO".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AdSystemAdMob : IAdSystem {
	private static readonly string NAME = "AdMob";
	public string service { get { return NAME; } }

	private Hashtable settings;
	//Currently only used by interstital just sends close string
	public Action<string> onComplete;

	private bool bannerShowing;
	private bool interstitialShowing;
	/// <summary>
	/// Starts true, so AdManager's first banner request shows without a prior cache step; CacheAd
	/// never requests banners.
	/// </summary>
	private bool hasBannerInCache = true;

	/// <summary>
	/// These read the Hashtable passed to Init and throw if their key is missing.
	/// </summary>
	private string publisherId { get { return settings["PublisherId"].ToString(); } }
	private string adUnitId { get { return settings["AdUnitId"].ToString(); } }
	private string interstitialUnitId { get { return settings["InterstitialUnitId"].ToString(); } }

	public void Init(Hashtable _settings) {
		settings = _settings;
		AdMob.receivedAdEvent += ReceivedBanner;
		AdMob.interstitialReceivedAdEvent += ReceivedInterstitial;

		AdMob.init(publisherId, publisherId);
	}

	public void Show(AdType adType, Dictionary<string, object> parameters, Action<string> onComplete) {
		switch (adType) {
			case AdType.Banner:
				this.onComplete = onComplete;
				AdMob.createBanner(adUnitId, adUnitId, AdMobBanner.Banner, AdMobLocation.BottomCenter);
				bannerShowing = true;
				break;

			case AdType.Interstitial:
				this.onComplete = onComplete;
				AdMob.displayInterstital();
				// Completion is reported at once rather than from a plugin event, so AdManager's
				// FinishedInterstitial runs immediately.
				FinishedInterstitial("NO");
				break;

			default:
				Debug.LogWarning("Unsupported Adtype requested " + adType.ToString() + " from " + service);
				break;
		}
	}

	public void Hide(AdType adType) {
		switch (adType) {
			case AdType.Banner:
				AdMob.destroyBanner();
				bannerShowing = false;
				break;
		}
	}

	public bool HasAdInCache(AdType adType, Dictionary<string, object> parameters) {
		switch (adType) {
			case AdType.Banner:
				return hasBannerInCache;
			case AdType.Interstitial:
				return AdMob.isInterstitalReady();

			default:
				return false;
		}
	}

	public void CacheAd(AdType adType, Dictionary<string, object> parameters) {
		switch (adType) {
			case AdType.Interstitial:
				AdMob.requestInterstital(interstitialUnitId, interstitialUnitId);
				break;
		}
	}

	private void FinishedInterstitial(string reason) {
		if (onComplete != null) {
			onComplete(reason);
			// Cleared so that the callback runs at most once per Show.
			onComplete = null;
		}
	}

	public bool Showing(AdType adType) {
		switch (adType) {
			case AdType.Banner:
				return bannerShowing;
			case AdType.Interstitial:
				return interstitialShowing;
			default:
				return false;
		}
	}

	private void ReceivedBanner() {
		Debug.Log("Received banner admob");
		hasBannerInCache = true;
	}

	private void ReceivedInterstitial() {
		Debug.Log("Received interstitial admob");
	}
}
