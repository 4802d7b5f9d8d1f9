using UnityEngine;

/// <summary>
/// One tutorial popup, found by its object name. It only points the way, so it leaves the back button
/// alone.
/// </summary>
public class Tutorial : Menu
{
	public static Tutorial MakeInstance(string name)
	{
		return FindMenu<Tutorial>(name);
	}

	public override void Show()
	{
		mapper.popupPanel.BringIn();
	}

	public override void Hide()
	{
		mapper.popupPanel.Dismiss();
	}
}
