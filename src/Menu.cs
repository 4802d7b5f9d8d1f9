using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every popup and screen: maps its object, routes each button to this menu's
/// &lt;ButtonName&gt;Click method, and takes the back button while it shows.
/// </summary>
public class Menu : MonoBehaviour
{
	protected ObjectMapper mapper;

	/// <summary>
	/// Adds the menu to the scene's object of that name.
	/// </summary>
	protected static T FindMenu<T>(string objectName) where T : Menu
	{
		GameObject go = GameObject.Find(objectName);
		if(go == null)
		{
			Debug.LogError("menu not found!");
			return null;
		}
		return go.AddComponent<T>();
	}

	protected virtual void Awake()
	{
		mapper = new ObjectMapper(gameObject);
		foreach(KeyValuePair<string, UIButton> button in mapper.buttons)
		{
			button.Value.scriptWithMethodToInvoke = this;
			button.Value.methodToInvoke = button.Key + "Click";
		}
	}

	public virtual void Show()
	{
		mapper.popupPanel.BringIn();
		AndroidButtonsHandler.SetOnBack(OnBack);
	}

	public virtual void Hide()
	{
		mapper.popupPanel.Dismiss();
		AndroidButtonsHandler.RemoveOnBack(OnBack);
	}

	/// <summary>
	/// Back does what the menu's close button does; a menu without one hides.
	/// </summary>
	protected virtual void OnBack()
	{
		if(mapper.buttons.ContainsKey("Button_Close")) SendMessage("Button_CloseClick");
		else Hide();
	}
}
