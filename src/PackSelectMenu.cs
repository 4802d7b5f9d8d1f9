/*
 * Lets the player browse PackManager's packs one at a time. index picks the pack; Prev and Next
 * wrap it around the list and refresh the texts, and Play opens the level select at level 1.
 */
using UnityEngine;

/// <summary>
/// Pack select on the "PackSelectMenu" object: one pack at a time, Prev and Next to browse, Play opens
/// its level select.
/// </summary>
public class PackSelectMenu : Menu
{
	private static PackSelectMenu instance;

	private int index;

	public static PackSelectMenu GetInstance()
	{
		if(instance == null) instance = FindMenu<PackSelectMenu>("PackSelectMenu");
		return instance;
	}

	/// <summary>
	/// The pack is read from PackManager on every use, so PackManager's Awake must have run and the
	/// list must not be empty.
	/// </summary>
	private LevelPack pack { get { return PackManager.GetInstance().levelPacks[index]; } }

	public override void Show()
	{
		UpdateTexts();
		base.Show();
	}

	private void UpdateTexts()
	{
		mapper.texts["Text_Pack"].Text = pack.name;
		mapper.texts["Text_Stars"].Text = pack.GetNumberOfStars() + "/" + pack.MaxNumberOfStars();
		mapper.texts["Text_Locked"].Text = pack.IsLocked() ? LocalizerDB.GetInstance().GetText("Locked") : string.Empty;
	}

	void Button_PrevClick()
	{
		// Adding Count before subtracting 1 keeps the value from going negative: with 4 packs,
		// index 0 becomes (0 + 4 - 1) % 4 = 3.
		index = (index + PackManager.GetInstance().levelPacks.Count - 1) % PackManager.GetInstance().levelPacks.Count;
		UpdateTexts();
	}

	void Button_NextClick()
	{
		index = (index + 1) % PackManager.GetInstance().levelPacks.Count;
		UpdateTexts();
	}

	void Button_PlayClick()
	{
		Hide();
		LevelSelectMenu.GetInstance().Show(pack, 1);
	}

	void Button_BackClick()
	{
		Hide();
		MainMenu.GetInstance().Show();
	}

	protected override void OnBack()
	{
		Button_BackClick();
	}
}
