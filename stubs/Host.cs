// Host-facing side of the engine stand-in (not an engine API): runs frames on a simulated clock, presses
// keys, clicks GUI buttons, pauses and resumes, registers prefabs and scenes, stands for the screen, and
// resets the world between tests.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		public static float step = 0.05f;
		internal static HashSet<string> keys = new HashSet<string>();
		internal static HashSet<string> guiClicks = new HashSet<string>();
		internal static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		internal static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		public static List<string> openedURLs = new List<string>();
		public static List<Exception> exceptions = new List<Exception>();
		static Dictionary<FieldInfo, object> initialStatics;

		public static void Frame()
		{
			World.RunFrame();
			keys.Clear();
			guiClicks.Clear();
		}

		public static void Wait(float seconds)
		{
			float end = Time.time + seconds;
			do Frame(); while(Time.time < end);
		}

		/// <summary>
		/// The key is down during the next frame.
		/// </summary>
		public static void PressKey(string name)
		{
			keys.Add(name.ToLowerInvariant());
		}

		/// <summary>
		/// GUILayout.Button with that label answers true during the next frame.
		/// </summary>
		public static void ClickGui(string label)
		{
			guiClicks.Add(label);
		}

		public static void Pause(bool paused)
		{
			foreach(MonoBehaviour b in World.LiveBehaviours()) World.Send(b, "OnApplicationPause", paused);
		}

		/// <summary>
		/// The object leaves the scene and becomes what Resources.Load(path) answers. Build it inactive so
		/// that its components are not woken; its clones are active.
		/// </summary>
		public static void RegisterPrefab(string path, GameObject prefab)
		{
			World.MakeAsset(prefab);
			prefab.activeSelf = true;
			prefabs[path] = prefab;
		}

		public static void RegisterScene(string name, Action build)
		{
			scenes[name] = build;
		}

		public static void UsePrefsFile(string path)
		{
			PlayerPrefs.Load(path);
		}

		/// <summary>
		/// Empties the world and the engine's state, and puts every static field of the given assemblies back
		/// to what it held when first reset.
		/// </summary>
		public static void Reset(params Assembly[] assemblies)
		{
			if(initialStatics == null)
			{
				initialStatics = new Dictionary<FieldInfo, object>();
				foreach(Assembly a in assemblies)
				{
					foreach(Type t in a.GetTypes())
					{
						if(t.ContainsGenericParameters || t.Namespace == "UnityEngine") continue;
						System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
						foreach(FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						{
							if(!f.IsLiteral && !f.IsInitOnly) initialStatics[f] = f.GetValue(null);
						}
					}
				}
			}
			foreach(KeyValuePair<FieldInfo, object> pair in initialStatics) pair.Key.SetValue(null, pair.Value);
			foreach(GameObject go in World.objects.ToArray()) Object.Destroy(go);
			World.objects.Clear();
			World.coroutines.Clear();
			World.frame = 0;
			Time.time = 0;
			Time.deltaTime = 0;
			keys.Clear();
			guiClicks.Clear();
			prefabs.Clear();
			scenes.Clear();
			openedURLs.Clear();
			exceptions.Clear();
			PlayerPrefs.values = new Dictionary<string, object>();
			PlayerPrefs.file = null;
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			Application.systemLanguage = SystemLanguage.English;
			AudioListener.pause = false;
			AudioListener.volume = 1;
		}

		internal static void Fail(Exception e)
		{
			exceptions.Add(e);
			Console.WriteLine("Exception: " + e);
		}

		/// <summary>
		/// The path of names from the root to the object.
		/// </summary>
		public static string PathOf(GameObject go)
		{
			string path = go.name;
			for(Transform t = go.transform.parent; t != null; t = t.parent) path = t.gameObject.name + "/" + path;
			return path;
		}

		/// <summary>
		/// The showing panel that holds the object, or null when the object is not on the screen: no panel
		/// shows it, or the game moved it behind the camera.
		/// </summary>
		public static UIPanel ShownPanel(GameObject go)
		{
			Camera camera = Camera.main;
			if(camera != null && WorldZ(go.transform) < WorldZ(camera.transform)) return null;
			for(Transform t = go.transform; t != null; t = t.parent)
			{
				UIPanel panel = t.gameObject.GetComponent<UIPanel>();
				if(panel != null && panel.IsShowing) return panel;
			}
			return null;
		}

		static float WorldZ(Transform t)
		{
			float z = t.localPosition.z;
			for(Transform p = t.parent; p != null; p = p.parent) z = p.localPosition.z + p.localScale.z * z;
			return z;
		}

		internal static void ShowText(Component label, string text)
		{
			if(ShownPanel(label.gameObject) != null) Console.WriteLine("[text] " + PathOf(label.gameObject) + ": " + text.Replace("\n", "\\n"));
		}

		/// <summary>
		/// The active objects at that path of names, in the order they were made.
		/// </summary>
		public static List<GameObject> FindAll(string path)
		{
			string[] names = path.Trim('/').Split('/');
			List<GameObject> found = new List<GameObject>();
			foreach(GameObject go in World.objects)
			{
				if(!go.activeInHierarchy) continue;
				Transform t = go.transform;
				int i = names.Length - 1;
				while(i >= 0 && t != null && t.gameObject.name == names[i])
				{
					t = t.parent;
					i--;
				}
				if(i < 0 && (!path.StartsWith("/") || t == null)) found.Add(go);
			}
			return found;
		}

		public static List<GameObject> AllObjects()
		{
			return new List<GameObject>(World.objects);
		}
	}
}
