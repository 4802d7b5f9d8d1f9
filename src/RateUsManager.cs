/*
 * Shows a rate prompt through AlertPopup. Pressing Rate records RatedUs, which turns
 * ShouldShowRateUs false, and opens the store page for the bundle id.
 */
using UnityEngine;

/// <summary>
/// Asks for a review until the player chooses to rate.
/// </summary>
public class RateUsManager
{
	private static RateUsManager instance;

	public static RateUsManager GetInstance()
	{
		if(instance == null) instance = new RateUsManager();
		return instance;
	}

	public bool ShouldShowRateUs()
	{
		return !Prefs.GetBool("RatedUs");
	}

	public void AskForReview()
	{
		AlertPopup.GetInstance().onButton += OnButton;
		AlertPopup.GetInstance().Show(
			LocalizerDB.GetInstance().GetText("RateUsTitle"),
			LocalizerDB.GetInstance().GetText("RateUsBody"),
			new string[] { LocalizerDB.GetInstance().GetText("Rate"), LocalizerDB.GetInstance().GetText("Later") });
	}

	private void OnButton(string button)
	{
		// The handler unsubscribes before anything else, so each AskForReview answers a single
		// press. Later leaves RatedUs unset, so the prompt can come again.
		AlertPopup.GetInstance().onButton -= OnButton;
		if(button == LocalizerDB.GetInstance().GetText("Rate"))
		{
			Prefs.SetBool("RatedUs", true);
			Application.OpenURL("market://details?id=" + ServerData.instance.bundleId);
		}
	}
}
