/*
 * Shows a generic alert with a title, a body and one to three labeled buttons, then passes the
 * chosen label to onButton. GetInstance adds this component to the "Popup_Generic" scene object on
 * first use. The first Show records the buttons' authored positions. Each Show then centers the
 * buttons in use and shifts the rest aside.
 */
using UnityEngine;
using System;

public class AlertPopup : Menu 
{
	
	/// <summary>
	/// Receives the clicked button's label, or "Close" from the close button; each click hides the
	/// popup before invoking this.
	/// </summary>
	public Action<string> onButton;
	
	private static AlertPopup instance;
	private string[] buttons;
	Vector3[] buttonPositions;
	bool ready;
	float totalSpace;
	public static AlertPopup GetInstance() {
		if (instance == null) {
			// If the scene object is missing, MakeInstance returns null, so instance stays null
			// and the next call searches again.
			instance = AlertPopup.MakeInstance();
		}
		return instance;
	}
	
	private static AlertPopup MakeInstance()
	{
		GameObject menu = GameObject.Find("Popup_Generic");
		
		if(menu == null)
		{
			Debug.LogError("menu not found!");
			return null;
		}
		
		return menu.AddComponent<AlertPopup>();
		
	}
	
	private void Setup()
	{
		buttonPositions = new Vector3[3];
		buttonPositions[0] = mapper.buttons["Button_1"].gameObject.transform.localPosition;
		buttonPositions[1] = mapper.buttons["Button_2"].gameObject.transform.localPosition;
		buttonPositions[2] = mapper.buttons["Button_3"].gameObject.transform.localPosition;
		// This runs once, before any Show moves the buttons, so these are the authored slots;
		// totalSpace is the span from the first slot to the third.
		totalSpace = Vector3.Distance(buttonPositions[0], buttonPositions[2]);
		ready = true;
	}
		
	public void Show(string title, string body, string[] buttons)
	{
		if(!ready)
		{
			Setup();
		}
		mapper.texts["Text_Title"].Text = title;
		mapper.texts["Text_Body"].Text = body;
		this.buttons = buttons;
		mapper.texts["Button_1_Text"].Text = buttons[0];
		if(buttons.Length > 1)
		{
			mapper.texts["Button_2_Text"].Text = buttons[1];
			if(buttons.Length > 2)
			{
				mapper.texts["Button_3_Text"].Text = buttons[2];
			}
		}
		if(buttons.Length >= 3)
		{
			mapper.buttons["Button_1"].gameObject.transform.localPosition = buttonPositions[0];
			mapper.buttons["Button_2"].gameObject.transform.localPosition = buttonPositions[1];
			mapper.buttons["Button_3"].gameObject.transform.localPosition = buttonPositions[2];
		}
		else if(buttons.Length == 2)
		{
			// Two buttons sit a quarter of totalSpace either side of the middle slot: slots at y
			// -100, 0 and 100 give totalSpace 200, placing them at y -50 and 50.
			mapper.buttons["Button_1"].gameObject.transform.localPosition = buttonPositions[1] - Vector3.up * totalSpace * 0.25f;
			mapper.buttons["Button_2"].gameObject.transform.localPosition = buttonPositions[1] + Vector3.up * totalSpace * 0.25f;
			// Unused buttons are not disabled; they are moved 10000 units along local negative z.
			mapper.buttons["Button_3"].gameObject.transform.localPosition = buttonPositions[2] + Vector3.forward * -10000;
		}
		else
		{
			mapper.buttons["Button_1"].gameObject.transform.localPosition = buttonPositions[1];
			mapper.buttons["Button_2"].gameObject.transform.localPosition = buttonPositions[1] + Vector3.forward * -10000;
			mapper.buttons["Button_3"].gameObject.transform.localPosition = buttonPositions[2] + Vector3.forward * -10000;
		}
		base.Show();
	}
	
	public override void Hide()
	{
		
		base.Hide();
	}
	
	void Button_1Click()
	{
		Hide();
		if (onButton != null) {
			onButton(buttons[0]);
		}
	}
	
	void Button_2Click()
	{
		Hide();
		if (onButton != null) {
			onButton(buttons[1]);
		}
	}
	
	void Button_3Click()
	{
		Hide();
		if (onButton != null) {
			onButton(buttons[2]);
		}
	}
	
	void Button_CloseClick()
	{
		Hide();
		if (onButton != null) {
			onButton("Close");
		}
	}
}
