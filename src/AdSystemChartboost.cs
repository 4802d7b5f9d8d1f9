/*
 * Adapts the Android Chartboost plugin to IAdSystem for interstitials at the home-screen location
 * only. Show stores the callback, and the plugin's finish event passes its reason to that callback
 * once. Hide does nothing and Showing is always false, so AdManager's banner code never acts on
 * this provider.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AdSystemChartboost : IAdSystem {
	private static readonly string NAME = "Chartboost";
	public string service { get { return NAME; } }

	private Action<string> onComplete;
	private Hashtable settings;

	public void Hide(AdType adType) {
		
	}

	public void Init(Hashtable _settings) {
		settings = _settings;
		// Reads AppKey and Secret from the provider settings; a missing key throws.
		ChartboostAndroid.init(settings["AppKey"].ToString(), settings["Secret"].ToString(), true);

		ChartboostAndroidManager.didFinishInterstitialEvent += FinishedInterstitial;
	}

	public void Show(AdType adType, Dictionary<string, object> parameters, Action<string> onComplete) {
		if(adType == AdType.Interstitial) {
			this.onComplete = onComplete;
			ChartboostAndroid.showInterstitial(CBLocation.HomeScreen);
		}
		else {
			Debug.LogWarning("Unsupported Adtype requested " + adType.ToString() + " from " + service);
		}
	}

	public bool HasAdInCache(AdType adType, Dictionary<string, object> parameters) {
		switch (adType) {
			case AdType.Interstitial:
				return ChartboostAndroid.hasCachedInterstitial(CBLocation.HomeScreen);

			default:
				return false;
		}
	}

	public void CacheAd(AdType adType, Dictionary<string, object> parameters) {
		switch (adType) {
			case AdType.Interstitial:
				ChartboostAndroid.cacheInterstitial(CBLocation.HomeScreen);
				break;
		}
	}

	private void FinishedInterstitial(string reason) {
		if (onComplete != null) {
			onComplete(reason);
			// Reset so that a finish event after one completion calls nothing.
			onComplete = null;
		}
	}

	public bool Showing(AdType adType) {
		return false;
	}
}
