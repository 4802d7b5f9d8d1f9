// Stand-in for the outside UI kit (EZ GUI style): buttons that call a method by name, panels brought in
// and dismissed, scroll lists, sprite texts, sliders and packed sprites. Only the members the game calls.
using System;
using System.Reflection;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke;

	/// <summary>
	/// A tap calls methodToInvoke on scriptWithMethodToInvoke.
	/// </summary>
	public void Tap()
	{
		if(scriptWithMethodToInvoke == null || string.IsNullOrEmpty(methodToInvoke)) return;
		MethodInfo m = World.FindMethod(scriptWithMethodToInvoke.GetType(), methodToInvoke, Type.EmptyTypes);
		if(m == null)
		{
			Debug.LogWarning("No method " + methodToInvoke + " on " + scriptWithMethodToInvoke.GetType().Name);
			return;
		}
		World.Call(m, scriptWithMethodToInvoke, null);
	}
}

public class UIPanel : MonoBehaviour
{
	bool showing;

	public bool IsShowing { get { return showing; } }

	public void BringIn()
	{
		if(showing) return;
		showing = true;
		Console.WriteLine("[shown] " + Host.PathOf(gameObject) + Texts());
	}

	public void Dismiss()
	{
		if(!showing) return;
		showing = false;
		Console.WriteLine("[dismissed] " + Host.PathOf(gameObject));
	}

	string Texts()
	{
		string texts = string.Empty;
		foreach(GameObject go in Host.AllObjects())
		{
			if(Host.ShownPanel(go) != this) continue;
			TextMesh t = go.GetComponent<TextMesh>();
			SpriteText s = go.GetComponent<SpriteText>();
			string text = t != null ? t.text : s != null ? s.Text : null;
			if(!string.IsNullOrEmpty(text)) texts += " | " + go.name + ": " + text.Replace("\n", "\\n");
		}
		return texts;
	}
}

public class UIScrollList : MonoBehaviour
{
	public void ClearList(bool destroy)
	{
		foreach(Transform item in transform)
		{
			item.parent = null;
			if(destroy) Destroy(item.gameObject);
		}
	}

	public GameObject CreateItem(GameObject prefab)
	{
		GameObject item = (GameObject)Instantiate(prefab);
		AddItem(item);
		return item;
	}

	public void AddItem(GameObject item)
	{
		item.transform.parent = transform;
		item.transform.localPosition = new Vector3(0, -10 * (transform.childCount - 1), 0);
	}
}

public class SpriteText : MonoBehaviour
{
	string value = string.Empty;

	public string Text
	{
		get { return value; }
		set
		{
			this.value = value;
			Host.ShowText(this, value);
		}
	}
}

public class UISlider : MonoBehaviour
{
	public float Value;
}

[RequireComponent(typeof(Renderer))]
public class PackedSprite : MonoBehaviour
{
}
