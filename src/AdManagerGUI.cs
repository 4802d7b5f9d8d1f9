/*
 * Debug overlay built with Unity's immediate-mode GUI. Each frame, OnGUI lays out five buttons,
 * and a click calls the matching AdManager method through its static instance, which must already
 * be set.
 */
using UnityEngine;

public class AdManagerGUI : MonoBehaviour {

	private void OnGUI() {
		if(GUILayout.Button("Show Interstitial", GUILayout.Width(200), GUILayout.Height(100))) {
			// This button goes through the no-ads and interval checks; the others call their
			// methods directly.
			AdManager.instance.ShowInterstitialAd();
		}

		if (GUILayout.Button("Show Bottom Banner", GUILayout.Width(200), GUILayout.Height(100))) {
			AdManager.instance.ShowBottomBanner();
		}

		if (GUILayout.Button("Hide Banner", GUILayout.Width(200), GUILayout.Height(100))) {
			AdManager.instance.HideBanner();
		}

		if (GUILayout.Button("Show Video", GUILayout.Width(200), GUILayout.Height(100))) {
			AdManager.instance.ShowVideo();
		}

		if (GUILayout.Button("Show V4C", GUILayout.Width(200), GUILayout.Height(100))) {
			AdManager.instance.ShowV4C();
		}
	}
}
