/*
 * Keeps a static stack of back actions and, when Escape is pressed, runs only the most recently
 * registered one. Callers push with SetOnBack and pop with RemoveOnBack, which removes every copy
 * of an action.
 */
using UnityEngine;
using System.Collections.Generic;

public class AndroidButtonsHandler : MonoBehaviour {
		
	private static List<System.Action> onBacks;
	
	public static AndroidButtonsHandler instance;
	
	private void Awake()
	{
		if(instance != null)
		{
			Debug.LogError("Singleton violation in AndroidButtonsHandler");
		}
		instance = this;
	}
	
	void Update () {
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			OnBack();
		}
	}
	
	private static void OnBack()
	{
		if(onBacks != null && onBacks.Count > 0)
		{
			onBacks[onBacks.Count - 1]();
		}
	}
	
	public static void SetOnBack(System.Action onBack)
	{
		if(onBacks == null)
		{
			onBacks = new List<System.Action>();
		}
		onBacks.Add(onBack);
	}
	
	public static void RemoveOnBack(System.Action action)
	{
		if(onBacks == null)
		{
			return;
		}
		while(onBacks.Contains(action))
		{
			onBacks.Remove(action);
		}
	}
	
	
	public static void OnBackIgnore(System.Action action)
	{
		// Drops the given action, then immediately runs whatever is now on top.
		RemoveOnBack(action);
		OnBack();
	}
}
