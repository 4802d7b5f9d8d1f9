/*
 * Offers free hints for inviting friends by email, with its counters and flags kept in Prefs
 * through properties. Start waits for ServerData and grants any reward left pending from a
 * previous run. About three seconds later it may show the invite popup: hints not yet received,
 * shown fewer than 5 times, at least 4 launches, and not within the last day. Choosing Invite
 * opens the email composer and starts a delayed AfterInvite("Sent"), which grants NUMBER_OF_HINTS
 * once and then shows a success popup. Popup texts come from the server's invite JSON, and two
 * popups are overridden with localized strings.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;

public class InvitesManager : MonoBehaviour
{
	public System.Action onInvited;
	public System.Action onCanceled;

	private static InvitesManager instance;
	private static readonly int NUMBER_OF_INVITEES = 10;
	private static readonly int NUMBER_OF_HINTS = 10;
	
	private int invitesSent
	{
		get
		{
			return Prefs.GetInt("InvitesSent", 0);
		}
		
		set
		{
			Prefs.SetInt ("InvitesSent", value);
		}
	}

	/// <summary>
	/// Stored as a string of DateTime ticks, so the 64-bit value round-trips through the string
	/// accessor. The default "0" lets the first daily check pass.
	/// </summary>
	private long lastPopupShowed
	{
		get
		{
			return Int64.Parse(Prefs.GetString ("LastPopupShowed", "0"));
		}
		
		set
		{
			Prefs.SetString ("LastPopupShowed", value.ToString());
		}
	}
	
	public bool receivedFreeHints
	{
		get
		{
			return Prefs.HasKey("ReceivedHints");
		}
		
		set
		{
			if(value)
			Prefs.SetInt("ReceivedHints", 1);
			else
			Prefs.DeleteKey("ReceivedHints");
		}
	}

	private int timesPopupShowed
	{
		get
		{
			return Prefs.GetInt("TimesPopupShowed", 0);
		}
		
		set
		{
			Prefs.SetInt("TimesPopupShowed", value);
		}
	}

	/// <summary>
	/// Set before the email composer opens, so a run that ends before the delayed grant still pays
	/// out at the next Start.
	/// </summary>
	private bool shouldGetReward
	{
		get
		{
			return Prefs.HasKey("ShouldGetHintsReward");
		}
		
		set
		{
			if(value) Prefs.SetInt("ShouldGetHintsReward", 1);
			else
			{
				Debug.Log("Clearing reward");
				Prefs.DeleteKey("ShouldGetHintsReward");
			}
		}
	}

	/// <summary>
	/// Awake runs during AddComponent and assigns instance, so the return value is set on the first
	/// call.
	/// </summary>
	public static InvitesManager GetInstance()
	{
		if (instance == null) {
			GameObject go = new GameObject("InvitesManager");
			go.AddComponent<InvitesManager>();
		}
		
		return instance;
	}

	void Awake()
	{
		// A second component only logs here and leaves the first as the instance.
		if(instance != null)
		{
			Debug.LogError("Singleton violation InvitesManager");
			return;
		}

		instance = this;
	}

	IEnumerator Start()
	{
		while(ServerData.instance == null)
		{
			yield return true;
		}

		if(ServerData.debugLog) Debug.Log("shouldGetReward Start" + shouldGetReward);

		if(shouldGetReward)
		{
			// Grants the pending reward after 3 s, through the same path as a fresh invite.
			StartCoroutine(AfterInviteWindowClosed(3));
		}

		yield return new WaitForSeconds(3);

		if(!receivedFreeHints && timesPopupShowed < 5 && ServerData.instance.launchCount >= 4)
		{
			// The popup appears at most once per 24 hours.
			if(lastPopupShowed+TimeSpan.TicksPerDay > DateTime.Now.Ticks)
			{
				if(ServerData.debugLog)Debug.LogWarning("Showed today " + lastPopupShowed + "+" + TimeSpan.TicksPerDay + " > " + DateTime.Now.Ticks);
				yield break;
			}
			
			if(ServerData.debugLog) Debug.LogWarning("Should Show invite popup");
			
			// HandleInvitesPopup re-checks receivedFreeHints, so direct callers get the same
			// guard.
			HandleInvitesPopup();
		}
	}

	public void HandleInvitesPopup()
	{
		if(receivedFreeHints)
		{
			Debug.Log("Received Hints");
			return;
		}

		ShowInvitesPopupNew();
	}

	public void ShowInvitesPopupNew()
	{
		if(AlertPopup.GetInstance() != null)
		{
			AlertPopup.GetInstance().onButton += InvitePopupClick;
			// The time and count are recorded when the popup is shown, not when a button is
			// pressed.
			lastPopupShowed = DateTime.Now.Ticks;
			timesPopupShowed++;
			
			ShowWindow("InvitePopupNew");
		}
	}

	private void ShowInvitesPopupPartial()
	{

	}

	private System.Collections.Hashtable inviteTexts;

	/// <summary>
	/// Looks up the popup by id in the server JSON. LocalizeHT then replaces only InvitePopupNew
	/// and SuccessPopup, so other ids show the server texts. The Buttons entry must be a list of
	/// strings.
	/// </summary>
	private void ShowWindow(string id)
	{
		inviteTexts = (Hashtable)MiniJSON.jsonDecode(ServerData.instance.inviteJSON);

		Hashtable ht = inviteTexts[id] as Hashtable;

		ht = LocalizeHT(ht, id);
		
		string title = FormatText(ht["Title"].ToString());
		string body = FormatText(ht["Body"].ToString());
		ArrayList buttonsAL = ht["Buttons"] as ArrayList;
		string[] formatedButtons = new string[buttonsAL.Count];
		int i = 0;
		foreach(string button in buttonsAL)
		{
			formatedButtons[i++] = FormatText(button);
		}
		AlertPopup.GetInstance().Show(title, body, formatedButtons);
	}
	
	private void ShowSuccessWindow(bool reward)
	{
		if(reward) ShowWindow("SuccessPopup");
		else ShowWindow("SuccessPopupNoReward");

		if(onInvited != null) onInvited();
	}

	private void InvitePopupClick(string button)
	{
		// The handler is removed first, so it handles exactly one click. Unmatched labels do
		// nothing.
		AlertPopup.GetInstance().onButton -= InvitePopupClick;

		// Labels are matched against both the English literal and the localized text.
		if(button == "Later" || button == "No Thanks" || button == "Close" || button == LocalizerDB.GetInstance().GetText("Later"))
		{
			if(onCanceled != null) onCanceled();
		}
		else if(button == "Invite" || button == LocalizerDB.GetInstance().GetText("Invite"))
		{
			ShowInviteWindow();
		}
	}

	public void ShowInviteWindow()
	{
		inviteTexts = (Hashtable)MiniJSON.jsonDecode(ServerData.instance.inviteJSON);

		if(ServerData.debugLog) Debug.Log("ShowInviteWindow");
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			ShowNoInternetConnectionWindow();
		}
		else
		{	
			StartCoroutine(AfterInviteWindowClosed(1));

			if(!receivedFreeHints)
			{
				// Marked only when the reward is still unclaimed, which the pending-reward check
				// at Start relies on.
				shouldGetReward = true;
			}
			
			EtceteraAndroid.showEmailComposer(null, 
			                                  inviteTexts["EmailTitle"].ToString(), 
			                                  inviteTexts["EmailBody"].ToString(), 
			                                  false);
		}
	}	
	
	private void ShowNoInternetConnectionWindow()
	{
		ShowWindow("NoInternetConnection");
	}

	IEnumerator AfterInviteWindowClosed(float delay)
	{
		yield return new WaitForSeconds(delay);
		AfterInvite("Sent");
	}
	
	private void AfterInvite(string message)
	{
		if(ServerData.debugLog) Debug.Log("AfterInvite " + message);

		// Already-rewarded users still get a success popup, without hints. onInvited fires in both
		// cases.
		if(message == "Sent")
		{
			if(!receivedFreeHints)
			{
				ServerData.instance.SetHints(ServerData.instance.GetHints() + NUMBER_OF_HINTS);
				shouldGetReward = false;
				if(ServerData.debugLog) Debug.Log("shouldGetReward " + shouldGetReward);
				receivedFreeHints = true;
				ShowSuccessWindow(true);
			}
			else
			{
				shouldGetReward = false;
				ShowSuccessWindow(false);
			}
		}
	}
	
	Hashtable LocalizeHT(Hashtable ht, string id)
	{
		switch(id)
		{
			case "InvitePopupNew" :
			ht = new Hashtable();
			ht["Title"] = LocalizerDB.GetInstance().GetText("InvitePopupTitle");
			ht["Body"] = LocalizerDB.GetInstance().GetText("InvitePopupBody");
			ht["Buttons"] = new ArrayList();
			(ht["Buttons"] as ArrayList).Add(LocalizerDB.GetInstance().GetText("Later"));
			(ht["Buttons"] as ArrayList).Add(LocalizerDB.GetInstance().GetText("Invite"));
			break;

			case "SuccessPopup" :
			ht = new Hashtable();
			ht["Title"] = LocalizerDB.GetInstance().GetText("InviteSuccessTitle");
			ht["Body"] = LocalizerDB.GetInstance().GetText("InviteSuccessBody");
			ht["Buttons"] = new ArrayList();
			(ht["Buttons"] as ArrayList).Add(LocalizerDB.GetInstance().GetText("Collect"));
			break;
		}

		return ht;
	}

	/// <summary>
	/// Besides placeholders, this replaces the numbers 5 and 10 standing alone in the text, not
	/// the digits inside longer numbers.
	/// </summary>
	string FormatText(string original)
	{
		// With 3 invites sent, "%needsToBeInvited" becomes 10 - 3 = 7. With 12 sent, Mathf.Max
		// keeps it at 0. The standalone-10 pass runs after the placeholders and the 5 swap, so it
		// also re-matches the 10s they insert.
		string text = original.Replace("%numFriends", NUMBER_OF_INVITEES.ToString());
		text = Regex.Replace(text, @"(?<!\d)5(?!\d)", NUMBER_OF_INVITEES.ToString())
					.Replace("%numFreeHints", NUMBER_OF_HINTS.ToString());
		return Regex.Replace(text, @"(?<!\d)10(?!\d)", NUMBER_OF_HINTS.ToString())
					.Replace("%invited", invitesSent.ToString())
					.Replace("%needsToBeInvited", Mathf.Max(NUMBER_OF_INVITEES-invitesSent, 0).ToString());
	}

	// Level End
	public Hashtable GetPostLevelEndHT()
	{
		return null;
	}
}
