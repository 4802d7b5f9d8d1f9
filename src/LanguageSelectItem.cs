using System;
using UnityEngine;

/// <summary>
/// One row of the all-languages list: shows the language's own name; a click selects it.
/// </summary>
public class LanguageSelectItem : MonoBehaviour
{
	public SystemLanguage language;
	public Action<SystemLanguage> onSelect;

	void Start()
	{
		ObjectMapper mapper = new ObjectMapper(gameObject);
		foreach(Label label in mapper.texts.Values)
		{
			label.Text = LocalizerDB.GetLocalizedLanguageName(language);
		}
		foreach(UIButton button in mapper.buttons.Values)
		{
			button.scriptWithMethodToInvoke = this;
			button.methodToInvoke = "Click";
		}
	}

	void Click()
	{
		if(onSelect != null) onSelect(language);
	}
}
