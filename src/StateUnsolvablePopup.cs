using System;
using UnityEngine;

/// <summary>
/// Tells that the board can't be solved from here; Restart calls onRestart.
/// </summary>
public class StateUnsolvablePopup : Menu
{
	private static StateUnsolvablePopup instance;

	public Action onRestart;

	public static StateUnsolvablePopup GetInstance()
	{
		if(instance == null) instance = FindMenu<StateUnsolvablePopup>("Popup_StateUnsolvable");
		return instance;
	}

	public void Show(string text)
	{
		mapper.texts["Text_Body"].Text = text;
		base.Show();
	}

	void Button_RestartClick()
	{
		Hide();
		if(onRestart != null) onRestart();
	}

	void Button_CloseClick()
	{
		Hide();
	}
}
