using UnityEngine;

/// <summary>
/// Level select on the "LevelSelectMenu" object: one level at a time, Prev and Next to browse, Play starts
/// the level when it is unlocked. While the pack is locked, the levels past its trial are locked too.
/// </summary>
public class LevelSelectMenu : Menu
{
	private static LevelSelectMenu instance;

	private LevelPack pack;
	private int level;

	public static LevelSelectMenu GetInstance()
	{
		if(instance == null) instance = FindMenu<LevelSelectMenu>("LevelSelectMenu");
		return instance;
	}

	public void Show(LevelPack pack, int level)
	{
		this.pack = pack;
		this.level = level;
		UpdateTexts();
		base.Show();
	}

	private void UpdateTexts()
	{
		mapper.texts["Text_Pack"].Text = pack.name;
		mapper.texts["Text_Level"].Text = level.ToString();
		mapper.texts["Text_Stars"].Text = new string('*', pack.GetStarsForLevel(level));
		mapper.texts["Text_Locked"].Text = IsLocked() ? LocalizerDB.GetInstance().GetText("Locked") : string.Empty;
	}

	private bool IsLocked()
	{
		return pack.IsLevelLocked(level) || (pack.IsLocked() && level > pack.trialLevels);
	}

	void Button_PrevClick()
	{
		level = level > 1 ? level - 1 : pack.numberOfLevels;
		UpdateTexts();
	}

	void Button_NextClick()
	{
		level = level < pack.numberOfLevels ? level + 1 : 1;
		UpdateTexts();
	}

	void Button_PlayClick()
	{
		if(IsLocked()) return;
		Hide();
		InGameScreen.GetInstance().Show(pack, level);
	}

	void Button_BackClick()
	{
		Hide();
		PackSelectMenu.GetInstance().Show();
	}

	protected override void OnBack()
	{
		Button_BackClick();
	}
}
