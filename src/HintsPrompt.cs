using UnityEngine;
using System.Collections;

/// <summary>
/// Tutorial popup on "Popup_HintsTutorial" that hides itself.
/// </summary>
public class HintsPrompt : Menu {

	private static HintsPrompt instance;
	
	public static HintsPrompt GetInstance() {
		if (instance == null) {
			instance = HintsPrompt.MakeInstance();
		}
		return instance;
	}
	
	private static HintsPrompt MakeInstance()
	{
		GameObject menu = GameObject.Find("Popup_HintsTutorial");
		
		if(menu == null)
		{
			Debug.LogError("menu not found!");
			return null;
		}
		
		return menu.AddComponent<HintsPrompt>();
		
	}
	
	public override void Show ()
	{
		base.Show ();
		StopAllCoroutines();
		StartCoroutine(DoHide());
	}
	
	/// <summary>
	/// Hides the popup 2.5 seconds after the last Show; calling Show again stops the earlier timer.
	/// </summary>
	IEnumerator DoHide()
	{
		yield return new WaitForSeconds(2.5f);
		Hide();
	}
}
