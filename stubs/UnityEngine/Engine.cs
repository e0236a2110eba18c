// Stand-in for the Unity engine: the player loop (Engine, the host's hooks), scenes, coroutines, time, input and
// resources. Message methods (Awake, Start, Update, LateUpdate, SendMessage) are found by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class Engine
	{
		internal class Scene
		{
			public string m_strName;
			public List<GameObject> m_Roots = new List<GameObject>();
		}

		private class Routine
		{
			public MonoBehaviour m_Owner;
			public IEnumerator m_It;
			public int m_nFrame;
			public float m_fUntil;
		}

		public static Func<string, bool> SceneTable;
		public static event Action Tick;
		public static event Action Resetting;

		internal static List<Scene> s_Scenes = new List<Scene>();
		internal static List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		internal static List<Object> s_Destroy = new List<Object>();
		internal static List<AsyncOperation> s_Web = new List<AsyncOperation>();
		internal static bool s_bBuilding;
		private static Scene s_Building;
		private static List<KeyValuePair<string, AsyncOperation>> s_Load = new List<KeyValuePair<string, AsyncOperation>>();
		private static List<KeyValuePair<Scene, AsyncOperation>> s_Unload = new List<KeyValuePair<Scene, AsyncOperation>>();
		private static List<Routine> s_Routines = new List<Routine>();
		private static Dictionary<KeyValuePair<Type, string>, MethodInfo> s_Methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
		private static int s_nFrame;

		public static bool Busy
		{
			get
			{
				s_Web.RemoveAll(op => op.isDone);
				return s_Load.Count > 0 || s_Unload.Count > 0 || s_Web.Count > 0;
			}
		}

		public static IEnumerable<GameObject> RootObjects
		{
			get
			{
				foreach (Scene s in s_Scenes.ToArray())
				{
					foreach (GameObject go in s.m_Roots.ToArray()) yield return go;
				}
			}
		}

		public static void Reset()
		{
			foreach (Scene s in s_Scenes)
			{
				foreach (GameObject go in s.m_Roots) Mark(go);
			}
			s_Scenes.Clear();
			s_Behaviours.Clear();
			s_Destroy.Clear();
			s_Web.Clear();
			s_Load.Clear();
			s_Unload.Clear();
			s_Routines.Clear();
			s_nFrame = 0;
			Time.s_dTime = 0;
			Input.Set("", -1, new KeyCode[0]);
			Random.s_Rand = new System.Random(0);
			Resources.s_Cache.Clear();
			Screen.SetResolution(1024, 768, false);
			Application.OpenedURLs.Clear();
			Analytics.Analytics.Events.Clear();
			if (Resetting != null) Resetting();
		}

		public static void Frame(float deltaTime, string chars = "", int mouseButtonDown = -1, params KeyCode[] keys)
		{
			s_nFrame++;
			Time.s_dTime += deltaTime;
			if (Time.s_dTime <= 0) Time.s_dTime = 1e-3;
			Input.Set(chars ?? "", mouseButtonDown, keys);

			if (s_Load.Count > 0) LoadScene();

			// Start of every awoken, enabled, unstarted script, also those that a Start adds
			for (bool bAny = true; bAny; )
			{
				bAny = false;
				foreach (MonoBehaviour b in Behaviours())
				{
					if (b.m_bAwake && !b.m_bStarted && Live(b))
					{
						b.m_bStarted = true;
						Send(b, "Start", null);
						bAny = true;
					}
				}
			}
			foreach (MonoBehaviour b in Behaviours())
			{
				if (b.m_bStarted && Live(b)) Send(b, "Update", null);
			}
			foreach (Routine r in s_Routines.ToArray())
			{
				if (s_Routines.Contains(r) && Ready(r) && !Step(r)) s_Routines.Remove(r);
			}
			if (Tick != null)
			{
				foreach (Action a in Tick.GetInvocationList()) Call(a);
			}
			foreach (MonoBehaviour b in Behaviours())
			{
				if (b.m_bStarted && Live(b)) Send(b, "LateUpdate", null);
			}

			foreach (KeyValuePair<Scene, AsyncOperation> u in s_Unload.ToArray())
			{
				foreach (GameObject go in u.Key.m_Roots.ToArray()) Mark(go);
				s_Scenes.Remove(u.Key);
				u.Value.m_bDone = true;
			}
			s_Unload.Clear();
			foreach (Object o in s_Destroy.ToArray())
			{
				GameObject go = o as GameObject;
				if (go != null)
				{
					Transform t = go.transform;
					if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
					else if (go.m_Scene != null) go.m_Scene.m_Roots.Remove(go);
					Mark(go);
				}
				else if (o is Component && !(o is Transform))
				{
					((Component)o).m_Go.m_Comps.Remove((Component)o);
					o.m_bDestroyed = true;
				}
			}
			s_Destroy.Clear();
			KillRoutines();
		}

		internal static AsyncOperation QueueLoad(string name)
		{
			AsyncOperation op = new AsyncOperation();
			s_Load.Add(new KeyValuePair<string, AsyncOperation>(name, op));
			return op;
		}

		internal static AsyncOperation QueueUnload(string name)
		{
			Scene s = s_Scenes.Find(x => x.m_strName == name && !s_Unload.Exists(u => u.Key == x));
			if (s == null)
			{
				Debug.Log("Scene to unload is invalid: " + name);
				return null;
			}
			AsyncOperation op = new AsyncOperation();
			s_Unload.Add(new KeyValuePair<Scene, AsyncOperation>(s, op));
			return op;
		}

		// Builds the scene through the host's table, fills what the table left empty, then Awake
		private static void LoadScene()
		{
			KeyValuePair<string, AsyncOperation> load = s_Load[0];
			s_Load.RemoveAt(0);
			Scene s = new Scene { m_strName = load.Key };
			s_Scenes.Add(s);
			s_Building = s;
			s_bBuilding = true;
			bool bOK = false;
			try
			{
				bOK = SceneTable != null && SceneTable(load.Key);
				if (bOK)
				{
					foreach (GameObject go in s.m_Roots.ToArray()) FillTree(go);
				}
			}
			catch (Exception e)
			{
				Report(e);
			}
			s_bBuilding = false;
			s_Building = null;
			if (!bOK)
			{
				Console.Error.WriteLine("Scene '" + load.Key + "' couldn't be loaded.");
				foreach (GameObject go in s.m_Roots) Mark(go);
				s_Scenes.Remove(s);
			}
			else
			{
				foreach (GameObject go in s.m_Roots.ToArray())
				{
					if (go.activeInHierarchy) AwakeTree(go);
				}
			}
			load.Value.m_bDone = true;
		}

		// New objects go to the scene being built, else to the first loaded scene
		internal static Scene ActiveScene()
		{
			if (s_Building != null) return s_Building;
			if (s_Scenes.Count == 0) s_Scenes.Add(new Scene { m_strName = "" });
			return s_Scenes[0];
		}

		internal static Scene SceneOf(GameObject go)
		{
			Transform t = go.transform;
			while (t.m_Parent != null) t = t.m_Parent;
			return t.m_Go.m_Scene;
		}

		private static void Mark(GameObject go)
		{
			go.m_bDestroyed = true;
			foreach (Component c in go.m_Comps) c.m_bDestroyed = true;
			foreach (Transform t in go.transform.m_Children) Mark(t.m_Go);
		}

		private static MonoBehaviour[] Behaviours()
		{
			s_Behaviours.RemoveAll(b => b.m_bDestroyed);
			return s_Behaviours.ToArray();
		}

		private static bool Live(MonoBehaviour b)
		{
			return !b.m_bDestroyed && b.enabled && b.m_Go.activeInHierarchy;
		}

		internal static void Awake(MonoBehaviour b)
		{
			if (b.m_bAwake) return;
			b.m_bAwake = true;
			Send(b, "Awake", null);
		}

		internal static void AwakeTree(GameObject go)
		{
			if (s_bBuilding || !go.activeInHierarchy) return;
			foreach (Component c in go.m_Comps.ToArray())
			{
				if (c is MonoBehaviour && !c.m_bDestroyed) Awake((MonoBehaviour)c);
			}
			foreach (Transform t in go.transform.m_Children.ToArray()) AwakeTree(t.m_Go);
		}

		// The first declaration up the class chain, private ones in base classes included
		private static MethodInfo Method(Type type, string name)
		{
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
			MethodInfo m;
			if (s_Methods.TryGetValue(key, out m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (mi.Name == name && mi.GetParameters().Length <= 1)
					{
						m = mi;
						break;
					}
				}
			}
			s_Methods[key] = m;
			return m;
		}

		internal static void Send(Component c, string name, object value)
		{
			MethodInfo m = Method(c.GetType(), name);
			if (m == null) return;
			object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
			Call(() => m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null));
		}

		// A script's exception is reported with its stack and the frame goes on, as in Unity
		private static void Call(Action a)
		{
			try
			{
				a();
			}
			catch (Exception e)
			{
				Report(e);
			}
		}

		private static void Report(Exception e)
		{
			Console.Error.WriteLine(e);
		}

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator it)
		{
			Routine r = new Routine { m_Owner = owner, m_It = it };
			if (Step(r)) s_Routines.Add(r);
			return new Coroutine();
		}

		private static bool Step(Routine r)
		{
			try
			{
				if (!r.m_It.MoveNext()) return false;
			}
			catch (Exception e)
			{
				Report(e);
				return false;
			}
			r.m_nFrame = s_nFrame;
			WaitForSeconds w = r.m_It.Current as WaitForSeconds;
			if (w != null) r.m_fUntil = Time.time + w.m_fSeconds;
			return true;
		}

		private static bool Ready(Routine r)
		{
			if (s_nFrame <= r.m_nFrame) return false;
			object wait = r.m_It.Current;
			if (wait is WaitForSeconds) return Time.time >= r.m_fUntil;
			if (wait is AsyncOperation) return ((AsyncOperation)wait).isDone;
			return true;
		}

		// Coroutines die with their object being deactivated or destroyed
		internal static void KillRoutines()
		{
			s_Routines.RemoveAll(r => r.m_Owner.m_bDestroyed || !r.m_Owner.m_Go.activeInHierarchy);
		}

		internal static bool IsEngine(Type t)
		{
			return t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
		}

		private static bool Serialized(Type t)
		{
			return t == typeof(string) || t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t)
				|| (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !IsEngine(t) && !(t.Namespace ?? "").StartsWith("System"));
		}

		private static void FillTree(GameObject go)
		{
			Transform[] kids = go.transform.m_Children.ToArray();
			foreach (Component c in go.m_Comps.ToArray()) Fill(c, go, "");
			foreach (Transform t in kids) FillTree(t.m_Go);
		}

		// Serialized fields left empty get what a scene would hold: "" for strings, a new child object named after
		// the field for references, new instances for [Serializable] classes
		internal static void Fill(object o, GameObject go, string prefix)
		{
			for (Type t = o.GetType(); t != null && t != typeof(object) && !IsEngine(t); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					Type ft = f.FieldType;
					string n = prefix + f.Name;
					if (ft.IsArray && Serialized(ft.GetElementType()))
					{
						Array a = (Array)f.GetValue(o) ?? Array.CreateInstance(ft.GetElementType(), 0);
						for (int i = 0; i < a.Length; i++) a.SetValue(Value(a.GetValue(i), ft.GetElementType(), go, n + "[" + i + "]"), i);
						f.SetValue(o, a);
					}
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && Serialized(ft.GetGenericArguments()[0]))
					{
						IList l = (IList)f.GetValue(o) ?? (IList)Activator.CreateInstance(ft);
						for (int i = 0; i < l.Count; i++) l[i] = Value(l[i], ft.GetGenericArguments()[0], go, n + "[" + i + "]");
						f.SetValue(o, l);
					}
					else if (Serialized(ft))
					{
						f.SetValue(o, Value(f.GetValue(o), ft, go, n));
					}
				}
			}
		}

		private static object Value(object v, Type type, GameObject go, string name)
		{
			if (v == null && type == typeof(string)) return "";
			if (v == null && type == typeof(GameObject)) return Child(go, name);
			if (v == null && typeof(Component).IsAssignableFrom(type))
			{
				if (type.IsAbstract) return null;
				// A script reference finds the script on the object or above it first (a scene's back reference)
				if (!IsEngine(type))
				{
					for (Transform t = go.transform; t != null; t = t.m_Parent)
					{
						Component c = t.m_Go.Get(type);
						if (c != null) return c;
					}
				}
				return Child(go, name).GetOrAdd(type);
			}
			if (type.IsClass && !(v is string) && !(v is Object))
			{
				if (v == null)
				{
					v = type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : RuntimeHelpers.GetUninitializedObject(type);
				}
				Fill(v, go, name + ".");
			}
			return v;
		}

		private static GameObject Child(GameObject go, string name)
		{
			return new GameObject(name, go.transform, null) { m_bAuto = true };
		}

		internal static GameObject Clone(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name, parent, parent == null ? ActiveScene() : null);
			go.m_bActive = src.m_bActive;
			go.m_bAuto = src.m_bAuto;
			map[src] = go;
			map[src.transform] = go.transform;
			foreach (Component c in src.m_Comps)
			{
				if (c is Transform) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType());
				n.m_Go = go;
				go.m_Comps.Add(n);
				if (n is MonoBehaviour) s_Behaviours.Add((MonoBehaviour)n);
				map[c] = n;
			}
			foreach (Transform t in src.transform.m_Children) Clone(t.m_Go, go.transform, map);
			foreach (Component c in src.m_Comps)
			{
				Component n = (Component)map[c];
				for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (t != typeof(Transform) || f.FieldType == typeof(Vector3)) f.SetValue(n, Copy(f.GetValue(c), map));
					}
				}
				if (c is Behaviour) ((Behaviour)n).enabled = ((Behaviour)c).enabled;
			}
			return go;
		}

		private static object Copy(object v, Dictionary<Object, Object> map)
		{
			Object o = v as Object;
			Object m;
			if (o != null && map.TryGetValue(o, out m)) return m;
			Array a = v as Array;
			if (a == null) return v;
			a = (Array)a.Clone();
			for (int i = 0; i < a.Length; i++) a.SetValue(Copy(a.GetValue(i), map), i);
			return a;
		}
	}

	public class AsyncOperation
	{
		internal volatile bool m_bDone;

		public bool isDone { get { return m_bDone; } }
	}

	public sealed class Coroutine
	{
	}

	public sealed class WaitForSeconds
	{
		internal float m_fSeconds;

		public WaitForSeconds(float seconds) { m_fSeconds = seconds; }
	}

	public static class Time
	{
		internal static double s_dTime;

		public static float time { get { return (float)s_dTime; } }

		public static float realtimeSinceStartup { get { return (float)s_dTime; } }
	}

	public static class Input
	{
		private static HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
		private static HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
		private static int s_nMouse = -1;

		public static string inputString { get; private set; } = "";

		internal static void Set(string chars, int mouse, KeyCode[] keys)
		{
			s_Up = s_Down;
			s_Down = new HashSet<KeyCode>(keys);
			s_nMouse = mouse;
			inputString = chars;
			Event.s_Queue.Clear();
			if (mouse >= 0) Event.s_Queue.Add(new Event { type = EventType.MouseDown, rawType = EventType.MouseDown });
			foreach (char c in chars) Event.s_Queue.Add(new Event { type = EventType.KeyDown, rawType = EventType.KeyDown, character = c });
			Event.current = Event.s_Queue.Count > 0 ? Event.s_Queue[0] : null;
		}

		public static bool GetKey(KeyCode key) { return s_Down.Contains(key); }

		public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }

		public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }

		public static bool GetMouseButtonDown(int button) { return s_nMouse == button; }
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public class Sprite : Object
	{
	}

	// Assets come from Resources/ beside the program: text files are read; missing art (sprites, prefabs) is a
	// blank placeholder named after its path
	public static class Resources
	{
		internal static Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

		public static T Load<T>(string path) where T : Object
		{
			if (typeof(T) == typeof(TextAsset))
			{
				string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
				string[] files = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*") : new string[0];
				if (files.Length == 0) return null;
				Array.Sort(files, StringComparer.Ordinal);
				return (T)(Object)new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(files[0]) };
			}
			Object o;
			if (!s_Cache.TryGetValue(typeof(T).Name + ":" + path, out o))
			{
				if (typeof(T) == typeof(Sprite)) o = new Sprite { name = path };
				else if (typeof(T) == typeof(GameObject)) o = new GameObject(Path.GetFileName(path), null, null) { m_bAuto = true };
				else return null;
				s_Cache[typeof(T).Name + ":" + path] = o;
			}
			return (T)o;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			T o = Load<T>(path);
			return o == null ? new T[0] : new T[] { o };
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation { m_bDone = true };
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Additive = 1,
	}

	// Loads finish one per frame in request order; unloads at the end of the frame
	public static class SceneManager
	{
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			return Engine.QueueLoad(sceneName);
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			return Engine.QueueUnload(sceneName);
		}
	}
}
