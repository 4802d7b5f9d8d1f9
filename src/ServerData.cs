/*
 * Holds game configuration and persisted player preferences behind one MonoBehaviour singleton. On
 * Awake it sets the static instance, increments a launch counter and starts coroutines that
 * download the server settings JSON into the shared static settings table and fetch the invite
 * texts, retrying while offline or after errors. Getters read from three sources: bundled local
 * settings, the downloaded settings, or Prefs. The product getters turn settings lists into
 * product objects and cache them statically on first use. Callers should wait for ready or
 * onReceiveSettings before using getters that read settings, since several of them dereference
 * settings without a null check.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Text;


public class ServerData : MonoBehaviour {
	
	/// <summary>
	/// Invoked from GetSettings only after a non-maintenance payload is decoded, and only once per
	/// run; subscribers that register later are not called.
	/// </summary>
	public static System.Action onReceiveSettings;

	public static readonly bool debugLog = true;
	public static ServerData instance;
    /// <summary>
    /// Decoded server JSON shared by every instance. It stays null until a download decodes, and
    /// while the server reports maintenance it holds that maintenance response.
    /// </summary>
    public static Hashtable settings;

    /// <summary>
    /// Set true only on the non-maintenance path of GetSettings; nothing here resets it.
    /// </summary>
    public static bool ready;
	public static bool isDownForMaintenance;
	
	/// <summary>
	/// Reads the bundled settings afresh on each access. The string getters below call ToString on
	/// the indexed value, so a missing key throws NullReferenceException instead of returning null.
	/// </summary>
	public Hashtable localSettings {
        get {
			return LocalSettings.GetSettings();	
		}
	}
	
	public string crossPromoteURL {
		get {
			return localSettings["CrossPromoteURL"].ToString();	
		}
	}
	private Hashtable facebookSettings {
		get {
			return (Hashtable) localSettings["Facebook"];
		}
	}
	public string FACEBOOK_APP_ID {
		get {
			return facebookSettings["AppId"].ToString();	
		}
	}
	public string FACEBOOK_APP_SECRET {
		get {
			return facebookSettings["Secret"].ToString();	
		}
	}
	public string FACEBOOK_REDIRECT_URL {
		get {
			return facebookSettings["RedirectURL"].ToString();	
		}
	}
	public int HINTS_AT_START {
		get {
			// Defaults to 10 when the key is absent; the stored number goes through UVUtil.ToLong
			// and is then narrowed to int.
			if(!localSettings.ContainsKey("HintsAtStart")) return 10;
			return (int) UVUtil.ToLong(localSettings["HintsAtStart"]);	
		}
	}
	public Hashtable metricsSettings {
		get {
			return (Hashtable) localSettings["Metrics"];
		}
	}
	public string IN_APP_BILLING_PUBLIC_KEY {
		get {
			return localSettings["IABKey"].ToString();	
		}
	}
	
	public string supportEmail {
		get {
			return localSettings["SupportEmail"].ToString();
		}
	}
	public string bundleId {
		get {
			return localSettings["BundleId"].ToString();
		}
	}
	public string version {
		get {
			return localSettings["Version"].ToString();
		}
	}
	public GameType gameType {
		get {
			// Enum.Parse throws if the stored text is not the name of a GameType member.
			return (GameType) Enum.Parse(typeof(GameType), localSettings["GameType"].ToString());
		}
	}
	public string settingsURL {
		get {
			return localSettings["SettingsURL"].ToString();
		}
	}
	public static string inviteTextsURL {
		get {
			return LocalSettings.GetSettings()["InviteTextsURL"].ToString();
		}
	}


    /// <summary>
    /// Keys into the server settings. They are protected and not readonly, so a subclass can
    /// reassign them, for example from SetupConsts.
    /// </summary>
    protected static string HINT_PACK_KEY = "HintPacksAndroid";
    protected static string LEVEL_PACKS_PRODUCT_KEY = "LevelPacksAndroid";
    protected static string SPECIAL_SALE_KEY = "SaleAndroid";
    protected static string PROMO_KEY = "PromoAndroid";
    protected static string FIRST_INSTALL_DATA_KEY = "FirstInstallAndroid";
    protected static string NO_ADS_PRODUCT_KEY = "RemoveAdsAndroid";
	/// <summary>
	/// GetAllPacksProduct uses this value as the identifier to look up in the level pack
	/// dictionary.
	/// </summary>
	private string ALL_PACKS_KEY {
		get {
			return LocalSettings.GetSettings()["AllPacksKeyAndroid"].ToString();	
		}
	}
	
	/// <summary>
	/// Static caches are filled on the first request and never cleared, so they keep the first
	/// parsed result for the rest of the session.
	/// </summary>
	private static Dictionary<string, DorberiaProduct> levelPacksForSale;
    private static DorberiaProduct[] hintPacksForSale;
	private static Dictionary<string, Hashtable> salePacks;
	private static DorberiaProduct noAdsProduct;
	
	public string itemRemoveAdsPath;
	
	public static bool allPacksUnlocked;
	
	public static bool testInApp;
	
	public static string audioMood {
		get {
			return Prefs.GetString("AudioMood", "MAJOR");
		}
		set {
			Prefs.SetString("AudioMood", value);
		}
	}
	
	public int launchCount {
		get {
			return Prefs.GetInt("LaunchCount", 0);
		}
		set {
			Prefs.SetInt("LaunchCount", value);
		}
	}
	
	/// <summary>
	/// Stored as the DateTime tick count in string form. Reading before any value exists records
	/// the current time first, so the getter does not parse the "0" default.
	/// </summary>
	public DateTime firstInstall {
		get {
			if(!Prefs.HasKey("FirstInstall")) {
				Prefs.SetString("FirstInstall", DateTime.Now.Ticks.ToString());
			}
			return new DateTime(long.Parse(Prefs.GetString("FirstInstall", "0")));
		}
		set {
			Prefs.SetString("FirstInstall", value.Ticks.ToString());
		}
	}
	
	public ArrayList promoData {
		get {
			// Null when settings have not arrived, lack the entry, or hold something other than a
			// JSON array there.
			if(ServerData.settings == null) return null;
			if(!ServerData.settings.ContainsKey(PROMO_KEY)) return null;
			return ServerData.settings[PROMO_KEY] as ArrayList;
		}
	}
	
	public DorberiaProduct[] GetHintPacksForSale() {
		// This needs settings to be loaded, because settings is dereferenced here without a null
		// check.
		if(hintPacksForSale != null) return hintPacksForSale;
		if(settings.ContainsKey(HINT_PACK_KEY)) {
			ArrayList list = (ArrayList) settings[HINT_PACK_KEY];
			// The array is sized from the list and filled in list order, one product per JSON
			// object.
			hintPacksForSale = new DorberiaProduct[list.Count];
			int i = 0;
			foreach(Hashtable ht in list) {
				DorberiaProduct p = new DorberiaProduct(ht);
				hintPacksForSale[i++] = p;
			}
			if (debugLog) Debug.Log (hintPacksForSale.Length + " Hint Packs found");
			return hintPacksForSale;
		}

		if (debugLog) Debug.LogWarning("NO Hint Packs found");
		return null; 
	}
	
	public Dictionary<string, DorberiaProduct> GetLevelPacksForSale() {
		if(debugLog) Debug.Log("GetLevelPacksForSale");
		if(levelPacksForSale != null) return levelPacksForSale;
		if(settings == null) {
			Debug.Log("Null settings");
			return null;
		}
		
		// The cache is created before any key is checked. If neither list exists, this call
		// returns null, but later calls return the empty dictionary.
		levelPacksForSale = new Dictionary<string, DorberiaProduct>();
		
		if(settings.ContainsKey(LEVEL_PACKS_PRODUCT_KEY)) {
			ArrayList list = (ArrayList) settings[LEVEL_PACKS_PRODUCT_KEY];

			foreach(Hashtable ht in list) {
				DorberiaProduct p = new DorberiaProduct(ht);
				levelPacksForSale.Add(p.getProductIdentifier(), p);
				if(debugLog) Debug.Log(p.getProductIdentifier());
			}
			if (debugLog) Debug.Log(levelPacksForSale.Count + " Level Packs found");
		}
		
		// Sale items go into the same dictionary as level packs. Identifiers must be unique across
		// both lists, because Dictionary.Add throws on a repeated key.
		if(settings.ContainsKey(SPECIAL_SALE_KEY)) {
			ArrayList list = (ArrayList) settings[SPECIAL_SALE_KEY];

			foreach(Hashtable ht in list) {
				DorberiaProduct p = new DorberiaProduct(ht);
				levelPacksForSale.Add(p.getProductIdentifier(), p);
				if(debugLog) Debug.Log(p.getProductIdentifier());
			}
			if (debugLog) Debug.Log(levelPacksForSale.Count + " Level Packs found");
		}
		
		if(levelPacksForSale.Count > 0) return levelPacksForSale;
		return null;
	}
	
	public Dictionary<string, Hashtable> GetSalePacks() {
		if(salePacks != null) return salePacks;
		if(settings == null) {
			Debug.Log("Null settings");
			return null;
		}
		
		if(settings.ContainsKey(SPECIAL_SALE_KEY)) {
			ArrayList list = (ArrayList) settings[SPECIAL_SALE_KEY];
			salePacks = new Dictionary<string, Hashtable>();

			foreach(Hashtable ht in list) {
				// Keyed by each item's "id" field, and holding the raw JSON object rather than a
				// product wrapper.
				salePacks.Add(ht["id"].ToString(), ht);
			}
			if (debugLog) Debug.Log(salePacks.Count + " Special Sale Items found");
			return salePacks;
		}
		return null;
	}
	
	public DorberiaProduct GetNoAdsForSale() {
		if(noAdsProduct != null) return noAdsProduct;
		if(settings == null) {
			Debug.Log("Null settings");
			return null;
		}
		
		if(settings.ContainsKey(NO_ADS_PRODUCT_KEY)) {
			ArrayList list = (ArrayList) settings[NO_ADS_PRODUCT_KEY];

			// Only the first array entry is used because the loop returns on its first pass; an
			// empty array yields null.
			foreach(Hashtable ht in list) {
				DorberiaProduct p = new DorberiaProduct(ht);
				if(debugLog) Debug.Log(p.getProductIdentifier());
				noAdsProduct = p;
				return noAdsProduct;
			}
			
		}
		return null;
	}
	
	public DorberiaProduct GetAllPacksProduct() {
		// Because this goes through GetLevelPacksForSale, the product is also found when it is
		// listed among the sale items.
		var products = GetLevelPacksForSale();
		if(products != null && products.ContainsKey(ALL_PACKS_KEY)) {
			return products[ALL_PACKS_KEY];
		}
		return null;
	}
	
	/// <summary>
	/// Counts the settings requests made by this instance. GetSettings compares it with a saved
	/// serial to tell whether a newer request has started.
	/// </summary>
	int attempt = 0;
	private IEnumerator GetSettings () {
	    while (true) {
	        // Yields once per frame while offline, so no request is made without connectivity.
	        while (Application.internetReachability == NetworkReachability.NotReachable) {
	            yield return true;
	        }
	        if (debugLog) Debug.Log (Time.time + "Getting settings file " + settingsURL + "       attempt : " + attempt);
	        int serial = ++attempt;
	        WWW www = new WWW (settingsURL);
	        yield return www;
	        // After a network error, control falls through to the 1 second wait and the request is
	        // retried with no attempt limit.
	        if (!String.IsNullOrEmpty (www.error)) {
	            if (debugLog) Debug.Log (Time.time + " Error getting settings file " + www.error);
	        } else {
	            if (debugLog) Debug.Log (www.text);
	            settings = (Hashtable)MiniJSON.jsonDecode (www.text);
	            // A null decode result also leads to a retry after 1 second.
	            if (settings == null) {
	                if (debugLog) Debug.Log ("Error getting settings");
	            } else {
	                // The presence of the key alone marks maintenance. The coroutine then polls
	                // again after 60 seconds with ready still false. If another request started
	                // during the wait, attempt no longer equals serial and this run ends.
	                if (settings.ContainsKey ("DownForMaintenance")) {
	                    isDownForMaintenance = true;
	                    yield return new WaitForSeconds (60);
	                    if (attempt != serial) {
	                        yield break;
	                    }
	                    continue;
	                } else {
	                    isDownForMaintenance = false;
	                }
                    // Ready and the callback are set only on this path, after which polling stops.
                    ready = true;
	                if (debugLog) Debug.Log ("Settings loaded");
					if(onReceiveSettings != null) onReceiveSettings();
	                yield break;
	                // break out of while (true) when we receive settings successfuly  
	            }
	        }
	        yield return new WaitForSeconds (1);
	    }
	}
	
	public bool IsColorBlind() {
		return (Prefs.GetInt("ColorBlind", 0) == 1);
	}
	
	public void SetColorBlind(bool colorBlind) {
		Prefs.SetInt("ColorBlind", (colorBlind)?1:0);
	}	
	
	public bool IsMute() {
		return (Prefs.GetInt("Mute", 0) == 1);
	}
	
	public void SetMute(bool mute) {
		Prefs.SetInt("Mute", (mute)?1:0);
		UpdateMute();
	}
	
	/// <summary>
	/// Applies the stored mute flag both by pausing the listener and by setting its volume to 0 or
	/// 1.
	/// </summary>
	void UpdateMute() {
		AudioListener.pause = IsMute();
		AudioListener.volume = ((IsMute())?0:1);
	}
	
	public float GetAdMinutes() {
		// Defaults to 5 minutes when settings are missing or lack the key.
		if(settings == null) return 5;
		if(!settings.ContainsKey("AdMinAndroid")) return 5;
		return (float) UVUtil.ToDouble(settings["AdMinAndroid"]);
	}
	
	public bool GetPack1Unlock() {
		// Only the presence of the key matters and its value is ignored; settings must already be
		// loaded.
		if(!settings.ContainsKey("P1UL")) return false;
		return true;
	}
	
	public bool GetPack2Unlock() {
		if(!settings.ContainsKey("P2UL")) return false;
		return true;
	}
	
	public static bool MetricsOff() {
		return false;
	}
	
	public string getPromo() {
		if(settings == null) return null;
		// Reads the same entry as promoData, but converts it to text.
		string key = "PromoAndroid";
		if(!settings.ContainsKey(key)) return null;
		return settings[key].ToString();
	}
	
	public string getPromoCode() {
		if(settings == null) return null;
		string key = "PromoCodeAndroid";
		if(!settings.ContainsKey(key)) return null;
		return settings[key].ToString();
	}
	
	public bool shouldShowAppGratisAds() {
		// Defaults to true until settings are loaded and carry the key; after that only a value of
		// 1 gives true.
		if(settings == null) return true;
		string key = "AppGratisAds";
		if(!settings.ContainsKey(key)) return true;
		if (debugLog) Debug.Log("settings[key] " + settings[key]);
		return (UVUtil.ToLong(settings[key]) == 1);
	}
	
	/// <summary>
	/// Unity calls this both on pause and on resume, and the stored mute state is reapplied each
	/// time.
	/// </summary>
	void OnApplicationPause(bool pauseStatus) {
		UpdateMute();
	}
	
	private string _inviteJSON;
	public string inviteJSON {
		get {
			// Falls back to the bundled Texts/inviteTexts resource whenever no non-empty text is
			// set, including after an empty download.
			if(string.IsNullOrEmpty(_inviteJSON))
			{
				TextAsset t = (TextAsset)Resources.Load("Texts/inviteTexts");
				_inviteJSON = t.text;
			}
			return _inviteJSON;
		}
		private set{ _inviteJSON = value;}
	}
	
	/// <summary>
	/// Awake this instance. Get settings from server
	/// </summary>
	void Awake () {
		// A second instance only logs an error, then replaces the static instance.
		if(instance != null) Debug.LogError("Server Data should be a singleton");
		// Persisted counter, incremented once per Awake.
		launchCount++;
		if (debugLog) Debug.Log ("Launch Count: " + launchCount);
		instance = this;
	    // Settings are static, so a later instance skips the download when an earlier one has
	    // already loaded them.
	    if (settings == null) {
	        StartCoroutine (GetSettings ());
	    }
		StartCoroutine(GetInviteTexts());
		if(allPacksUnlocked) Debug.LogWarning("ALL PACKS UNLOCKED!");
		// Records the first install time on the first launch, rather than leaving the firstInstall
		// getter to set it lazily.
		if(!Prefs.HasKey("FirstInstall")) firstInstall = DateTime.Now;
		UpdateMute();	
		
		// Runs after the instance is set and the downloads have started.
		SetupConsts();
	}
	
	/// <summary>
	/// Hook for subclasses; it does nothing here.
	/// </summary>
	protected virtual void SetupConsts() {
	}
	
	private IEnumerator GetInviteTexts() {
		int getInvitesAttempts = 0;
		// At most 10 requests are made. Waiting offline does not use up attempts, since the
		// counter advances only once per outer pass.
		while (getInvitesAttempts++ < 10) {
			while (Application.internetReachability == NetworkReachability.NotReachable) {
				yield return true;
			}
			if (debugLog) Debug.Log (Time.time + "Getting invite texts file " + inviteTextsURL + "       attempt : " + getInvitesAttempts);
			WWW www = new WWW (inviteTextsURL);
			yield return www;
			if (!String.IsNullOrEmpty (www.error)) {
				Debug.Log (Time.time + " Error getting invite texts file " + www.error);
			} else {
				// Any response without an error ends the loop, even an empty one.
				inviteJSON = www.text;
				if (debugLog) Debug.Log("Received invite JSON : " + inviteJSON);
				if (String.IsNullOrEmpty (inviteJSON)) {
					Debug.Log ("Error getting inviteJSON");
				}
				break;
			}
			yield return new WaitForSeconds(1);
		}
	}
	
	public Hashtable GetFBPostHT() {
		string key = "AndroidPost";
		if(settings == null) return null;
		if(!settings.ContainsKey(key)) return null;
		return (Hashtable) settings[key];
	}
	
	public int GetHints() {
		// The unlimited flag overrides the stored count with 10000, whatever value the flag holds.
		if(Prefs.HasKey("UnlimitedHints")) return 10000;
		// Until SetHints is first called, the count starts at HINTS_AT_START.
		return Prefs.GetInt("Hints", HINTS_AT_START);
	}

	public void SetHints(int num) {
		Prefs.SetInt("Hints", num);

	}

	public void SetHintsUnlimited() {
		Prefs.SetInt("UnlimitedHints", 1);
	}
	
	public Hashtable firstInstallData {
		get {
			// Settings must already be loaded, and the entry must be a JSON object or the cast
			// throws.
			if(!settings.ContainsKey(FIRST_INSTALL_DATA_KEY)) return null;
			return (Hashtable) settings[FIRST_INSTALL_DATA_KEY];
		}
	}
	public static ServerData GetInstance() {
		// Logs the error but still returns null when no component has woken yet.
		if(instance == null) Debug.LogError("Server Data not active");
		return instance;
	}
}
