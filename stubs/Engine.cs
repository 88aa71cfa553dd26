// Stand-in for the game engine's object model (UnityEngine): objects, components, transforms,
// the script lifecycle, messages and coroutines, run in one process. No rendering, physics or sound.
// Engine.Load, Engine.Frame and Engine.Quit are the host's hook, for the example and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object
	{
		string mName;
		public virtual string name { get { return mName; } set { mName = value; } }

		public static Object Instantiate(Object original)
		{
			// Only a GameObject can be copied here. Passing a component fails the cast, unlike
			// Unity, which copies that component's game object and returns the matching component
			// of the copy.
			return Engine.Clone((GameObject)original);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject copy = Engine.Clone((GameObject)original);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return copy;
		}

		/// <summary>Deferred to the end of the frame; only game objects leave the scene.</summary>
		public static void Destroy(Object obj)
		{
			if (obj is GameObject)
			{
				Engine.destroyQueue.Add((GameObject)obj);
			}
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			IEnumerable<GameObject> live = Engine.objects.Where(g => g.inScene && g.activeInHierarchy);
			if (type == typeof(GameObject))
			{
				return live.ToArray();
			}
			return live.SelectMany(g => g.components).Where(type.IsInstanceOfType).ToArray();
		}

		public override string ToString()
		{
			// Gives the bare name, whereas Unity appends the object's type in parentheses.
			return name;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool asset;
		internal bool destroyed;
		bool mActive = true;
		public string tag = "Untagged";
		public Transform transform { get; private set; }

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			Engine.objects.Add(this);
		}

		public bool activeSelf { get { return mActive; } }
		public bool activeInHierarchy { get { return mActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		/// <summary>In the scene: not destroyed and not below a template held outside it.</summary>
		internal bool inScene
		{
			get
			{
				Transform root = transform;
				while (root.parent != null) root = root.parent;
				return !destroyed && !root.gameObject.asset;
			}
		}

		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		internal Component AddComponent(Type type)
		{
			foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (!components.Any(required.type.IsInstanceOfType)) AddComponent(required.type);
			}
			Component component = Engine.Attach(this, type);
			if (!Engine.loading && inScene && activeInHierarchy)
			{
				Engine.Wake(component);
			}
			return component;
		}

		public T GetComponent<T>() where T : Component
		{
			return components.OfType<T>().FirstOrDefault();
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			return GetComponentsInChildren<T>().FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return Engine.Tree(this).Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
		}

		public void SetActive(bool value)
		{
			Engine.ChangeActive(this, () => mActive = value);
		}

		public void SetActiveRecursively(bool value)
		{
			Engine.ChangeActive(this, () => { foreach (GameObject g in Engine.Tree(this)) g.mActive = value; });
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		/// <summary>Calls every method of that name on this object's components; inactive objects get nothing.</summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!activeInHierarchy) return;
			bool received = false;
			foreach (Component component in components.ToArray())
			{
				received |= Engine.Invoke(component, methodName, value, true);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError(string.Format("SendMessage {0} has no receiver!", methodName), this);
			}
		}

		public static GameObject Find(string name)
		{
			// Matches the name only, so a path such as "Parent/Child" finds nothing, unlike Unity,
			// which follows such a path down the hierarchy.
			return Engine.objects.FirstOrDefault(g => g.name == name && g.inScene && g.activeInHierarchy);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			return FindGameObjectsWithTag(tag).FirstOrDefault();
		}

		public static GameObject FindWithTag(string tag)
		{
			return FindGameObjectWithTag(tag);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// A tag that no object uses gives an empty array here, whereas Unity throws for a tag
			// that is not defined in its tag list.
			return Engine.objects.Where(g => g.tag == tag && g.inScene && g.activeInHierarchy).ToArray();
		}
	}

	public class Component : Object
	{
		internal bool awoken;
		internal bool started;
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public AudioSource audio { get { return gameObject.audio; } }

		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return gameObject.GetComponentsInChildren<T>(); }
		public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObject.SendMessage(methodName, value, options); }
	}

	public class Transform : Component
	{
		Transform mParent;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		/// <summary>Keeps the world position, as the engine does.</summary>
		public Transform parent
		{
			get { return mParent; }
			set
			{
				Vector3 world = position;
				if (mParent != null) mParent.children.Remove(this);
				mParent = value;
				if (value != null) value.children.Add(this);
				position = world;
			}
		}

		public Vector3 position
		{
			// Adds only the parent's position and ignores its rotation and scale, which Unity
			// applies to the local position.
			get { return mParent == null ? localPosition : mParent.position + localPosition; }
			set { localPosition = mParent == null ? value : value - mParent.position; }
		}

		/// <summary>
		/// Returns the local rotation, so a parent's rotation never counts, unlike Unity's world
		/// rotation.
		/// </summary>
		public Quaternion rotation { get { return localRotation; } set { localRotation = value; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				t = t.children.FirstOrDefault(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}
	}

	public class Behaviour : Component
	{
		bool mEnabled = true;
		public bool enabled
		{
			get { return mEnabled; }
			set
			{
				if (mEnabled == value) return;
				mEnabled = value;
				if (awoken && gameObject.activeInHierarchy) Engine.Invoke(this, value ? "OnEnable" : "OnDisable", null, false);
			}
		}
	}

	public class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal int resumeFrame;
		internal double resumeTime;
		internal bool stopped;
	}

	public sealed class WaitForEndOfFrame { }
	public sealed class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class MonoBehaviour : Behaviour
	{
		/// <summary>Runs to the first yield at once.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine co = new Coroutine { owner = this, routine = routine };
			Engine.Step(co);
			return co;
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine((IEnumerator)Engine.Methods(GetType(), methodName)[0].Invoke(this, null));
		}

		public void StopAllCoroutines()
		{
			Engine.StopCoroutines(this);
		}
	}

	public static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Component> components = new List<Component>();
		internal static List<GameObject> destroyQueue = new List<GameObject>();
		static List<Coroutine> waiting = new List<Coroutine>();
		static List<Coroutine> endOfFrame = new List<Coroutine>();
		static List<Coroutine> running = new List<Coroutine>();
		static Dictionary<string, MethodInfo[]> methods = new Dictionary<string, MethodInfo[]>();
		internal static bool loading;
		internal static int frame;
		internal static double time;

		/// <summary>A template held outside the scene, as a prefab asset is.</summary>
		public static GameObject Template(string name)
		{
			return new GameObject(name) { asset = true };
		}

		/// <summary>Builds a scene as loading it does: Awake and OnEnable run once everything exists.</summary>
		public static void Load(Action build)
		{
			loading = true;
			try { build(); }
			finally { loading = false; }
			foreach (Component c in components.ToArray())
			{
				if (!c.awoken && c.gameObject.inScene && c.gameObject.activeInHierarchy) Wake(c);
			}
		}

		/// <summary>One frame: pending starts, updates, coroutines, end-of-frame coroutines, deferred destroys.</summary>
		public static void Frame(float deltaTime)
		{
			frame++;
			time += deltaTime;
			Time.time = (float)time;
			Time.deltaTime = deltaTime;
			for (int i = 0; i < components.Count; i++)
			{
				Component c = components[i];
				if (c.awoken && !c.started && Live(c))
				{
					c.started = true;
					Invoke(c, "Start", null, false);
				}
			}
			foreach (Component c in components.ToArray())
			{
				if (c.started && Live(c)) Invoke(c, "Update", null, false);
			}
			foreach (Coroutine co in waiting.ToArray())
			{
				if (!co.stopped && frame >= co.resumeFrame && time + 1e-6 >= co.resumeTime)
				{
					waiting.Remove(co);
					Step(co);
				}
			}
			List<Coroutine> ending = endOfFrame;
			endOfFrame = new List<Coroutine>();
			foreach (Coroutine co in ending)
			{
				if (!co.stopped) Step(co);
			}
			List<GameObject> doomed = destroyQueue;
			destroyQueue = new List<GameObject>();
			foreach (GameObject g in doomed) DestroyNow(g);
		}

		/// <summary>Quitting: every object is destroyed, so the scripts' saves run; the scene is left empty.</summary>
		public static void Quit()
		{
			foreach (GameObject g in objects.Where(g => g.transform.parent == null).ToArray()) DestroyNow(g);
			objects.Clear();
			components.Clear();
			destroyQueue.Clear();
			waiting.Clear();
			endOfFrame.Clear();
			frame = 0;
			time = 0;
			Time.time = 0;
			PlayerPrefs.values = null;
		}

		static bool Live(Component c)
		{
			Behaviour b = c as Behaviour;
			return c.gameObject.inScene && c.gameObject.activeInHierarchy && (b == null || b.enabled);
		}

		internal static IEnumerable<GameObject> Tree(GameObject root)
		{
			yield return root;
			foreach (Transform child in root.transform.children.ToArray())
			{
				foreach (GameObject g in Tree(child.gameObject)) yield return g;
			}
		}

		internal static Component Attach(GameObject go, Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = go;
			go.components.Add(c);
			components.Add(c);
			return c;
		}

		internal static void Wake(Component c)
		{
			if (!c.awoken)
			{
				c.awoken = true;
				Invoke(c, "Awake", null, false);
			}
			Behaviour b = c as Behaviour;
			if (b == null || b.enabled) Invoke(c, "OnEnable", null, false);
		}

		internal static void ChangeActive(GameObject root, Action change)
		{
			GameObject[] tree = Tree(root).ToArray();
			bool[] before = tree.Select(g => g.activeInHierarchy).ToArray();
			change();
			for (int i = 0; i < tree.Length; i++)
			{
				GameObject g = tree[i];
				if (loading || !g.inScene || g.activeInHierarchy == before[i]) continue;
				foreach (Component c in g.components.ToArray())
				{
					if (g.activeInHierarchy) Wake(c);
					else Sleep(c);
				}
			}
		}

		static void Sleep(Component c)
		{
			Behaviour b = c as Behaviour;
			if (c.awoken && (b == null || b.enabled)) Invoke(c, "OnDisable", null, false);
			if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c);
		}

		static void DestroyNow(GameObject root)
		{
			if (root.destroyed) return;
			GameObject[] tree = Tree(root).ToArray();
			foreach (GameObject g in tree)
			{
				if (g.activeInHierarchy && g.inScene) foreach (Component c in g.components.ToArray()) Sleep(c);
			}
			foreach (GameObject g in tree)
			{
				foreach (Component c in g.components.ToArray())
				{
					if (c.awoken) Invoke(c, "OnDestroy", null, false);
					components.Remove(c);
				}
				g.destroyed = true;
				objects.Remove(g);
			}
			if (root.transform.parent != null) root.transform.parent.children.Remove(root.transform);
		}

		/// <summary>
		/// Copies the hierarchy with its components; a copied field that referred to an object or
		/// component inside the original hierarchy points at its copy.
		/// </summary>
		internal static GameObject Clone(GameObject original)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(original, null, map);
			copy.name = original.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
			{
				for (Type t = pair.Key.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						// Copies every instance field, including private and non-serialized ones,
						// whereas Unity copies only serialized fields and leaves the rest at their
						// defaults.
						object value = f.GetValue(pair.Key);
						Object target;
						if (value is Object && map.TryGetValue((Object)value, out target)) value = target;
						f.SetValue(pair.Value, value);
					}
				}
				if (pair.Key is Behaviour) ((Behaviour)pair.Value).enabled = ((Behaviour)pair.Key).enabled;
			}
			if (copy.activeInHierarchy)
			{
				foreach (GameObject g in Tree(copy)) foreach (Component c in g.components.ToArray()) Wake(c);
			}
			return copy;
		}

		static GameObject CopyTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(original.name) { tag = original.tag };
			go.SetActive(original.activeSelf);
			go.transform.parent = parent;
			go.transform.localPosition = original.transform.localPosition;
			go.transform.localRotation = original.transform.localRotation;
			go.transform.localScale = original.transform.localScale;
			map[original] = go;
			map[original.transform] = go.transform;
			foreach (Component c in original.components.Where(c => !(c is Transform)))
			{
				map[c] = Attach(go, c.GetType());
			}
			foreach (Transform child in original.transform.children)
			{
				CopyTree(child.gameObject, go.transform, map);
			}
			return go;
		}

		/// <summary>Methods of that name, public or not, declared nearest to the type.</summary>
		internal static MethodInfo[] Methods(Type type, string name)
		{
			string key = type.FullName + "." + name;
			MethodInfo[] found;
			if (!methods.TryGetValue(key, out found))
			{
				found = new MethodInfo[0];
				for (Type t = type; t != null && found.Length == 0; t = t.BaseType)
				{
					found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(m => m.Name == name && m.GetParameters().Length <= 1).ToArray();
				}
				methods[key] = found;
			}
			return found;
		}

		/// <summary>Calls the method; one that returns IEnumerator is started as a coroutine.</summary>
		internal static bool Invoke(Component target, string name, object value, bool withValue)
		{
			MethodInfo[] found = Methods(target.GetType(), name);
			if (found.Length == 0) return false;
			MethodInfo method = found.FirstOrDefault(m => m.GetParameters().Length == (withValue && value != null ? 1 : 0)) ?? found[0];
			object[] args = method.GetParameters().Length == 1 ? new object[] { value } : null;
			object result;
			// An exception from a script method goes up to the caller of Load or Frame and stops
			// the rest of that frame, whereas Unity logs it and goes on with the other scripts.
			try { result = method.Invoke(target, args); }
			catch (TargetInvocationException ex) { ExceptionDispatchInfo.Capture(ex.InnerException).Throw(); throw; }
			if (result is IEnumerator) ((MonoBehaviour)target).StartCoroutine((IEnumerator)result);
			return true;
		}

		internal static void Step(Coroutine co)
		{
			running.Add(co);
			try
			{
				// An exception thrown inside a coroutine also propagates out of Frame, whereas
				// Unity logs it and ends only that coroutine.
				if (!co.routine.MoveNext() || co.stopped) return;
			}
			finally
			{
				running.Remove(co);
			}
			object current = co.routine.Current;
			if (current is WaitForEndOfFrame)
			{
				endOfFrame.Add(co);
				return;
			}
			co.resumeFrame = frame + 1;
			co.resumeTime = current is WaitForSeconds ? time + ((WaitForSeconds)current).seconds : 0;
			waiting.Add(co);
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in waiting.Concat(endOfFrame).Concat(running).Where(c => c.owner == owner)) co.stopped = true;
			waiting.RemoveAll(c => c.owner == owner);
			endOfFrame.RemoveAll(c => c.owner == owner);
		}
	}
}
