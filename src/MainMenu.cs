using UnityEngine;

/// <summary>
/// The main menu on the "MainMenu" object: Play, Achievements, More Games and Language.
/// </summary>
public class MainMenu : Menu
{
	private static MainMenu instance;

	public static MainMenu GetInstance()
	{
		if(instance == null) instance = FindMenu<MainMenu>("MainMenu");
		return instance;
	}

	void Button_PlayClick()
	{
		Hide();
		PackSelectMenu.GetInstance().Show();
	}

	void Button_AchievementsClick()
	{
		AchievementManager.instance.ShowAchievements();
	}

	void Button_MoreGamesClick()
	{
		CrossPromoteMenu.GetInstance().Show();
	}

	void Button_LanguageClick()
	{
		LanguageSelectAllPopup.GetInstance().onSelectedLanguage = OnSelectedLanguage;
		LanguageSelectAllPopup.GetInstance().Show(LocalizationManager.GetInstance().language);
	}

	/// <summary>
	/// The language manager keeps the choice; the texts on the screen follow it.
	/// </summary>
	private void OnSelectedLanguage(SystemLanguage language)
	{
		LocalizationManager.GetInstance().OnSelectLanguage(language);
		foreach(Localizer localizer in FindObjectsOfType(typeof(Localizer)))
		{
			localizer.UpdateText();
		}
	}

	protected override void OnBack()
	{
	}
}
