/*
 * Boots the game behind a splash screen. It sizes all cameras, waits for localization, loads the
 * menu scene additively, and creates the purchase, level-select and pack-select singletons.
 * Progress goes 0 to 0.6 during the scene load, then 0.7, 0.8 and 1. Update eases the slider
 * toward it each frame. The loader then opens either a chosen pack or JSON level, or the main
 * menu.
 */
using UnityEngine;
using System.Collections;

public class Loader : MonoBehaviour
{
	public static bool complete;
	public string menuScene;
	public GameObject graphics;
	public bool startWithLevel;
	public int level;
	public string leveJson;
	public int hintsAtStartInEditor;

	public GameObject splashScreen;

	private ObjectMapper mapper;

	private float progress = 0;

	private UISlider slider;

	private float orthographicSize;

	IEnumerator Start()
	{
		Application.targetFrameRate = 60;

		mapper = new ObjectMapper();
		mapper.MapAll(splashScreen);

		slider = mapper.sliders["Slider"];

		SetupSize();

		yield return new WaitForSeconds(0.2f);

		while(!LocalizationManager.GetInstance().ready)
		{
			yield return true;
		}

		mapper.popupPanel.BringIn();
		yield return new WaitForSeconds(0.3f);

		progress = 0;

		AsyncOperation async = Application.LoadLevelAdditiveAsync(menuScene);
		while(!async.isDone)
		{
			progress = async.progress * 0.6f;
			yield return true;
		}

		// Cameras arriving with the additive scene get the same size.
		UpdateCameras();

		yield return new WaitForSeconds(0.2f);

		yield return true;

		InAppPurchasesManagerAndroid.GetInstance();

		progress = 0.7f;
		
		yield return true;

		LevelSelectMenu.GetInstance();

		progress = 0.8f;

		yield return true;

		PackSelectMenu.GetInstance();

		progress = 1;

		yield return new WaitForSeconds(2);

		// Start with level 
		if(startWithLevel)
		{
			if(string.IsNullOrEmpty(leveJson))
			{
				mapper.popupPanel.Dismiss();
				// level indexes PackManager's levelPacks, and play starts at that pack's level 1.
				InGameScreen.GetInstance().Show(PackManager.GetInstance().levelPacks[level], 1);
			}
			else
			{
				mapper.popupPanel.Dismiss();
				InGameScreen.GetInstance().Show(leveJson);
			}
		}
		else
		{
			mapper.popupPanel.Dismiss();
			MainMenu.GetInstance().Show();
		}

		MetricsManager.GetInstance().NotifySessionStart();

		complete = true;
		enabled = false;
	}

	void SetupSize()
	{
		orthographicSize = 100;

		float minWidth = orthographicSize * 2.0f / 3.0f;
		float currentLandscapeWidth = orthographicSize * Camera.main.aspect;
		float landscapeDifference = minWidth - currentLandscapeWidth;
		
		// Keeps the visible half-width at least 2/3 of 100, and never lets the size fall below
		// 100. For aspect 0.5 that gives 66.7 / 0.5 = 133.3, while for aspect 0.75 it gives 88.9,
		// which becomes 100.
		orthographicSize = Mathf.Max((currentLandscapeWidth + landscapeDifference) / Camera.main.aspect, 100);
		
		if(ServerData.debugLog) Debug.Log("Camera aspect : " + Camera.main.aspect);

		UpdateCameras();
	}

	void UpdateCameras()
	{
		foreach(Camera c in FindObjectsOfType(typeof(Camera)))
		{
			c.orthographicSize = orthographicSize;
		}
	}

	void Update()
	{
		if(!slider) return;

		// Each frame the slider moves by a deltaTime fraction of the remaining gap, about 1/60 at
		// 60 fps.
		slider.Value = Mathf.Lerp(slider.Value, progress, Time.deltaTime);
	}
}
