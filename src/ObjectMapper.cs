using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds the UI parts of an object and its descendants by name: buttons, texts (as Label, added and set
/// up where missing), sliders, sprites, the panel and the scroll list.
/// </summary>
public class ObjectMapper
{
	public Dictionary<string, UIButton> buttons = new Dictionary<string, UIButton>();
	public Dictionary<string, Label> texts = new Dictionary<string, Label>();
	public Dictionary<string, UISlider> sliders = new Dictionary<string, UISlider>();
	public Dictionary<string, PackedSprite> sprites = new Dictionary<string, PackedSprite>();
	public UIPanel popupPanel;
	public UIScrollList scrollList;

	public ObjectMapper()
	{
	}

	public ObjectMapper(GameObject root)
	{
		MapAll(root);
	}

	public void MapAll(GameObject root)
	{
		Map(root);
	}

	private void Map(GameObject go)
	{
		string name = go.name;
		UIButton button = go.GetComponent<UIButton>();
		if(button != null) buttons[name] = button;
		if(go.GetComponent<TextMesh>() != null || go.GetComponent<SpriteText>() != null)
		{
			Label label = go.GetComponent<Label>();
			if(label == null)
			{
				label = go.AddComponent<Label>();
				label.Setup();
			}
			texts[name] = label;
		}
		UISlider slider = go.GetComponent<UISlider>();
		if(slider != null) sliders[name] = slider;
		PackedSprite sprite = go.GetComponent<PackedSprite>();
		if(sprite != null) sprites[name] = sprite;
		if(popupPanel == null) popupPanel = go.GetComponent<UIPanel>();
		if(scrollList == null) scrollList = go.GetComponent<UIScrollList>();

		foreach(Transform child in go.transform)
		{
			Map(child.gameObject);
		}
	}
}
