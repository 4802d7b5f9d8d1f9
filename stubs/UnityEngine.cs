// Stand-in for the game engine's object model: Object, Component, Behaviour, MonoBehaviour, GameObject,
// Transform and coroutines, with the engine's life cycle (Awake, Start, Update, OnGUI, OnApplicationPause).
// Only the members that the game's scripts call. Not the engine: Host runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string objectName;
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		internal static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.destroyed;
		}

		public static void Destroy(Object o)
		{
			if(IsNull(o)) return;
			GameObject go = o as GameObject;
			if(go != null) World.DestroyTree(go);
			else
			{
				Component c = (Component)o;
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
		}

		public static void DontDestroyOnLoad(Object o)
		{
		}

		public static Object Instantiate(Object original)
		{
			GameObject go = original as GameObject;
			if(go == null) go = ((Component)original).gameObject;
			return World.Clone(go);
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach(GameObject go in World.objects.ToArray())
			{
				if(!go.activeInHierarchy) continue;
				foreach(Component c in go.components)
				{
					if(type.IsInstanceOfType(c)) found.Add(c);
				}
			}
			return found.ToArray();
		}

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if(an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}
	}

	public class Component : Object
	{
		internal GameObject owner;
		internal bool awoken;
		internal bool started;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		public Renderer renderer { get { return owner.GetComponent<Renderer>(); } }
		public AudioSource audio { get { return owner.GetComponent<AudioSource>(); } }
		public override string name { get { return owner.name; } set { owner.name = value; } }

		public T GetComponent<T>() where T : Component
		{
			return owner.GetComponent<T>();
		}

		/// <summary>
		/// Calls the method of that name on every component of the object that has one.
		/// </summary>
		public void SendMessage(string methodName)
		{
			foreach(Component c in owner.components.ToArray()) World.Send(c, methodName);
		}
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return World.StartCoroutine(this, routine);
		}

		public void StopAllCoroutines()
		{
			foreach(Coroutine c in World.coroutines) if(c.owner == this) c.done = true;
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool activeSelf = true;
		internal bool asset;
		readonly Transform own;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			own = new Transform();
			own.owner = this;
			components.Add(own);
			World.objects.Add(this);
		}

		public Transform transform { get { return own; } }
		public GameObject gameObject { get { return this; } }

		public bool activeInHierarchy
		{
			get
			{
				for(Transform t = own; t != null; t = t.parent)
				{
					if(!t.gameObject.activeSelf) return false;
				}
				return !asset && !destroyed;
			}
		}

		public void SetActive(bool value)
		{
			activeSelf = value;
			if(value) World.WakeTree(this);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			foreach(RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach(Type needed in new Type[] { r.m_Type0, r.m_Type1, r.m_Type2 })
				{
					if(needed != null && GetComponent(needed) == null) AddComponent(needed);
				}
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.owner = this;
			components.Add(c);
			if(activeInHierarchy) World.Awake(c);
			return c;
		}

		public T GetComponent<T>() where T : Component
		{
			return (T)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach(Component c in components)
			{
				if(type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		/// <summary>
		/// An active object by name, or by a path of names ("A/B") that ends at it.
		/// </summary>
		public static GameObject Find(string path)
		{
			List<GameObject> found = Host.FindAll(path);
			return found.Count > 0 ? found[0] : null;
		}
	}

	public class Transform : Component, IEnumerable
	{
		Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		Vector3 position;
		Vector3 scale = Vector3.one;

		public Vector3 localPosition { get { return position; } set { position = value; } }
		public Vector3 localScale { get { return scale; } set { scale = value; } }
		public int childCount { get { return children.Count; } }

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				if(parentTransform != null) parentTransform.children.Remove(this);
				parentTransform = value;
				if(value == null) return;
				value.children.Add(this);
				if(value.gameObject.asset) World.MakeAsset(gameObject);
			}
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		public IEnumerator GetEnumerator()
		{
			return new List<Transform>(children).GetEnumerator();
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal float waitUntil;
		internal int lastFrame = -1;
		internal bool done;
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public Type m_Type1;
		public Type m_Type2;

		public RequireComponent(Type requiredComponent)
		{
			m_Type0 = requiredComponent;
		}

		public RequireComponent(Type requiredComponent, Type requiredComponent2)
		{
			m_Type0 = requiredComponent;
			m_Type1 = requiredComponent2;
		}

		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3)
		{
			m_Type0 = requiredComponent;
			m_Type1 = requiredComponent2;
			m_Type2 = requiredComponent3;
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.All)]
	public sealed class NotConverted : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.All)]
	public sealed class NotRenamed : Attribute
	{
	}

	/// <summary>
	/// The scene graph, messages by name and the coroutine scheduler behind the objects above.
	/// </summary>
	internal static class World
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static int frame;
		static Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();

		internal static MethodInfo FindMethod(Type type, string name, Type[] parameters)
		{
			string key = type.FullName + ":" + name + ":" + parameters.Length;
			MethodInfo m;
			if(messages.TryGetValue(key, out m)) return m;
			for(Type t = type; m == null && t != null && t != typeof(object); t = t.BaseType)
			{
				m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, parameters, null);
			}
			messages[key] = m;
			return m;
		}

		internal static object Send(Component c, string message, params object[] args)
		{
			Type[] types = new Type[args.Length];
			for(int i = 0; i < args.Length; i++) types[i] = args[i].GetType();
			MethodInfo m = FindMethod(c.GetType(), message, types);
			if(m == null) return null;
			return Call(m, c, args);
		}

		internal static object Call(MethodInfo m, object target, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch(TargetInvocationException e)
			{
				Host.Fail(e.InnerException);
				return null;
			}
		}

		internal static void Awake(Component c)
		{
			if(c.awoken || !(c is MonoBehaviour)) return;
			c.awoken = true;
			Send(c, "Awake");
		}

		internal static void WakeTree(GameObject go)
		{
			if(!go.activeInHierarchy) return;
			foreach(Component c in go.components.ToArray()) Awake(c);
			foreach(Transform child in go.transform) WakeTree(child.gameObject);
		}

		internal static void MakeAsset(GameObject go)
		{
			go.asset = true;
			objects.Remove(go);
			foreach(Transform child in go.transform) MakeAsset(child.gameObject);
		}

		internal static void DestroyTree(GameObject go)
		{
			if(go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
			Mark(go);
		}

		static void Mark(GameObject go)
		{
			go.destroyed = true;
			objects.Remove(go);
			foreach(Component c in go.components) c.destroyed = true;
			foreach(Transform child in go.transform.children) Mark(child.gameObject);
		}

		internal static GameObject Clone(GameObject original)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CloneTree(original, map);
			copy.name = original.name + "(Clone)";
			foreach(KeyValuePair<Object, Object> pair in map)
			{
				if(pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
			}
			WakeTree(copy);
			return copy;
		}

		static GameObject CloneTree(GameObject original, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(original.name);
			copy.activeSelf = original.activeSelf;
			map[original] = copy;
			map[original.transform] = copy.transform;
			copy.transform.localPosition = original.transform.localPosition;
			copy.transform.localScale = original.transform.localScale;
			foreach(Component c in original.components)
			{
				if(c is Transform) continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.owner = copy;
				copy.components.Add(cc);
				map[c] = cc;
			}
			foreach(Transform child in original.transform.children)
			{
				CloneTree(child.gameObject, map).transform.parent = copy.transform;
			}
			return copy;
		}

		static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
		{
			for(Type t = from.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach(FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					if(!Serialized(f.FieldType)) continue;
					object value = f.GetValue(from);
					Object o = value as Object;
					Object mapped;
					if(o != null && map.TryGetValue(o, out mapped)) value = mapped;
					f.SetValue(to, value);
				}
			}
		}

		/// <summary>
		/// As the engine, a clone gets the public fields of the kinds it serializes; others start anew.
		/// </summary>
		static bool Serialized(Type type)
		{
			if(type.IsArray) return Serialized(type.GetElementType());
			if(type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Serialized(type.GetGenericArguments()[0]);
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(Vector2) || type == typeof(Vector3) || typeof(Object).IsAssignableFrom(type);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine();
			c.owner = owner;
			c.stack.Push(routine);
			coroutines.Add(c);
			Step(c, true);
			return c;
		}

		static bool Ready(Coroutine c)
		{
			if(c.lastFrame == frame) return false;
			object w = c.wait;
			if(w is WaitForSeconds) return Time.time >= c.waitUntil;
			if(w is Coroutine) return ((Coroutine)w).done;
			if(w is WWW) return ((WWW)w).isDone;
			if(w is AsyncOperation) return ((AsyncOperation)w).isDone;
			return true;
		}

		internal static void Step(Coroutine c, bool first)
		{
			if(c.done) return;
			if(Object.IsNull(c.owner))
			{
				c.done = true;
				return;
			}
			if(!first && !Ready(c)) return;
			c.lastFrame = frame;
			try
			{
				while(true)
				{
					IEnumerator top = c.stack.Peek();
					if(!top.MoveNext())
					{
						c.stack.Pop();
						if(c.stack.Count == 0)
						{
							// As in the engine, a coroutine waiting on this one goes on at once.
							c.done = true;
							foreach(Coroutine waiting in coroutines.ToArray())
							{
								if(waiting.wait == c) Step(waiting, true);
							}
							return;
						}
						continue;
					}
					object y = top.Current;
					if(y is IEnumerator)
					{
						c.stack.Push((IEnumerator)y);
						continue;
					}
					c.wait = y;
					if(y is WaitForSeconds) c.waitUntil = Time.time + ((WaitForSeconds)y).seconds;
					return;
				}
			}
			catch(Exception e)
			{
				c.done = true;
				Host.Fail(e);
			}
		}

		internal static void RunFrame()
		{
			frame++;
			Time.deltaTime = Host.step;
			Time.time += Host.step;
			List<MonoBehaviour> live = LiveBehaviours();
			foreach(MonoBehaviour b in live)
			{
				if(b.started || !Runs(b)) continue;
				b.started = true;
				IEnumerator routine = Send(b, "Start") as IEnumerator;
				if(routine != null) StartCoroutine(b, routine);
			}
			foreach(MonoBehaviour b in live)
			{
				if(Runs(b)) Send(b, "Update");
			}
			foreach(Coroutine c in coroutines.ToArray()) Step(c, false);
			coroutines.RemoveAll(c => c.done);
			foreach(MonoBehaviour b in live)
			{
				if(Runs(b)) Send(b, "OnGUI");
			}
		}

		static bool Runs(MonoBehaviour b)
		{
			return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
		}

		internal static List<MonoBehaviour> LiveBehaviours()
		{
			List<MonoBehaviour> live = new List<MonoBehaviour>();
			foreach(GameObject go in objects.ToArray())
			{
				if(!go.activeInHierarchy) continue;
				foreach(Component c in go.components)
				{
					if(c is MonoBehaviour) live.Add((MonoBehaviour)c);
				}
			}
			return live;
		}
	}
}
