using System;
using UnityEngine;

/// <summary>
/// Shown after the last level of a pack: Next goes on, Replay plays the pack again.
/// </summary>
public class PackCompletedMenu : Menu
{
	private static PackCompletedMenu instance;
	private static Action onNext;
	private static Action onReplay;

	public static PackCompletedMenu GetInstance()
	{
		if(instance == null) instance = FindMenu<PackCompletedMenu>("Popup_PackCompleted");
		return instance;
	}

	public static void SetOnNext(Action action)
	{
		onNext = action;
	}

	public static void SetOnReplay(Action action)
	{
		onReplay = action;
	}

	void Button_NextClick()
	{
		Hide();
		if(onNext != null) onNext();
	}

	void Button_ReplayClick()
	{
		Hide();
		if(onReplay != null) onReplay();
	}
}
