/*
 * Supplies ad configuration to AdManager from two sources. Server data under the AdManagerAndroid
 * key gives the per-type provider lists and the ad interval, and local settings give each
 * provider's own settings. Awake registers the static instance and reads the local table, while
 * readiness and debug logging pass through from ServerData. Missing server data yields empty
 * provider lists and a 120 s interval, so AdManager then loads no providers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ServerDataAdSettings : MonoBehaviour {
	private static readonly string AD_MANAGER_KEY = "AdManagerAndroid";
	public static ServerDataAdSettings instance;
	private Hashtable localSettings;

	public Hashtable settings {
		get {
			if(ServerData.settings == null) {
				return null;
			}
			// Null when the key is missing or its value is not a Hashtable.
			return ServerData.settings[AD_MANAGER_KEY] as Hashtable;
		}
	}
	
	public bool debugLog { get { return ServerData.debugLog; } }
	public bool ready { get { return ServerData.ready; } }
	public string version { get { return ServerData.instance.version; } }

	void Awake() {
		if (instance != null) {
			// Only logs; the newer component still replaces instance.
			Debug.LogError("Singleton violation ServerData Settings");
		}

		localSettings = (Hashtable)LocalSettings.GetSettings()[AD_MANAGER_KEY];

		instance = this;
	}

	/// <summary>
	/// Order-preserving union of the four lists, interstitials first. Example: Interstitials
	/// [Chartboost, AdMob] and Banners [AdMob] give [Chartboost, AdMob].
	/// </summary>
	public List<string> GetAdSystems() {
		List<string> l;

		l = new List<string>();
		foreach (string a in GetInterstitialsAdSystems()) {
			if(!l.Contains(a)) {
				l.Add(a);
			}
		}

		foreach (string a in GetBannersAdSystems()) {
			if (!l.Contains(a)) {
				l.Add(a);
			}
		}

		foreach (string a in GetVideosAdSystems()) {
			if (!l.Contains(a)) {
				l.Add(a);
			}
		}

		foreach (string a in GetV4CAdSystems()) {
			if (!l.Contains(a)) {
				l.Add(a);
			}
		}


		return l;
	}

	public List<string> GetInterstitialsAdSystems() {
		return GetStringList("Interstitials");
	}

	public List<string> GetBannersAdSystems() {
		return GetStringList("Banners");
	}

	public List<string> GetVideosAdSystems() {
		return GetStringList("Videos");
	}

	public List<string> GetV4CAdSystems() {
		return GetStringList("V4C");
	}

	/// <summary>
	/// This returns an empty list when the server settings or the key are missing. The entries must
	/// be strings, or the foreach cast throws.
	/// </summary>
	private List<string> GetStringList(string key) {
		List<string> r;
		ArrayList al;

		if (settings == null) {
			return new List<string>();
		}

		if (!settings.ContainsKey(key)) {
			return new List<string>();
		}

		r = new List<string>();
		al = (ArrayList)settings[key];
		foreach (string s in al) {
			r.Add(s);
		}

		return r;
	}

	/// <summary>
	/// Minimum seconds between ads for the interstitial and video checks. The value is AdMin from
	/// the server, or 2 * 60 = 120 when it is absent.
	/// </summary>
	public int adSeconds {
		get {
			if(settings == null) {
				return 2 * 60;
			}

			if(!settings.ContainsKey("AdMin")) {
				return 2 * 60;
			}

			return (int)UVUtil.ToLong(settings["AdMin"]);
		}
	}

	public Hashtable GetAdSystemSettings(string adSystemName) {
		// Reads local settings, not server data. A name absent under AdProviders yields null,
		// which is passed on to the provider's Init.
		return (Hashtable)(localSettings["AdProviders"] as Hashtable)[adSystemName];
	}
}
