// Stand-in for the Unity engine: the player loop (Engine, the host's hooks), scenes, coroutines, time, input and
// resources. Message methods (Awake, Start, Update, LateUpdate, OnApplicationQuit, SendMessage) are found by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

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
		internal static List<GameObject> s_Destroy = new List<GameObject>();
		internal static List<AsyncOperation> s_Web = new List<AsyncOperation>();
		internal static Scene s_Building;
		internal static List<string> s_Load = new List<string>();
		internal static List<Scene> s_Unload = new List<Scene>();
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

		internal static IEnumerable<GameObject> RootObjects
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
			Application.OpenedURLs.Clear();
			Analytics.Analytics.Events.Clear();
			if (Resetting != null) Resetting();
		}

		public static void Frame(float deltaTime, string chars = "", int mouseButtonDown = -1, params KeyCode[] keys)
		{
			s_nFrame++;
			Time.s_dTime += deltaTime;
			if (Time.s_dTime <= 0) Time.s_dTime = 1e-3;
			Input.Set(chars, mouseButtonDown, keys);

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
			Screen.Apply();

			foreach (Scene u in s_Unload.ToArray())
			{
				foreach (GameObject go in u.m_Roots) Mark(go);
				s_Scenes.Remove(u);
			}
			s_Unload.Clear();
			foreach (GameObject go in s_Destroy.ToArray())
			{
				go.transform.Detach();
				Mark(go);
			}
			s_Destroy.Clear();
			KillRoutines();
		}

		// The application ends: OnApplicationQuit to every live script
		public static void Quit()
		{
			foreach (MonoBehaviour b in Behaviours())
			{
				if (b.m_bAwake && Live(b)) Send(b, "OnApplicationQuit", null);
			}
		}

		// Builds the scene through the host's table, fills what the table left empty, then Awake
		private static void LoadScene()
		{
			Scene s = new Scene { m_strName = s_Load[0] };
			s_Load.RemoveAt(0);
			s_Scenes.Add(s);
			s_Building = s;
			bool bOK = false;
			try
			{
				bOK = SceneTable(s.m_strName);
				if (bOK)
				{
					foreach (GameObject go in s.m_Roots.ToArray()) FillTree(go);
				}
			}
			catch (Exception e)
			{
				Report(e);
			}
			s_Building = null;
			if (bOK)
			{
				foreach (GameObject go in s.m_Roots.ToArray()) AwakeTree(go);
			}
			else
			{
				Console.Error.WriteLine("Scene '" + s.m_strName + "' couldn't be loaded.");
				s_Scenes.Remove(s);
			}
		}

		// New objects go to the scene being built, else to the first loaded scene
		internal static Scene ActiveScene()
		{
			return s_Building ?? s_Scenes[0];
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
			if (s_Building != null || !go.activeInHierarchy) return;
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

		internal static void StartRoutine(MonoBehaviour owner, IEnumerator it)
		{
			Routine r = new Routine { m_Owner = owner, m_It = it };
			if (Step(r)) s_Routines.Add(r);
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
		// the field for references; the entries of [Serializable] objects the table gave are filled alike
		internal static void Fill(object o, GameObject go, string prefix)
		{
			for (Type t = o.GetType(); t != null && t != typeof(object) && !IsEngine(t); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					Type ft = f.FieldType;
					string n = prefix + f.Name;
					// arrays (an unsized one gets length 0) and lists
					Type et = ft.IsArray ? ft.GetElementType() : ft.IsGenericType ? ft.GetGenericArguments()[0] : null;
					if (et != null && Serialized(et))
					{
						IList l = (IList)f.GetValue(o) ?? Array.CreateInstance(et, 0);
						for (int i = 0; i < l.Count; i++) l[i] = Value(l[i], et, go, n + "[" + i + "]");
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
			if (v != null && !(v is string) && !(v is Object)) Fill(v, go, name + ".");
			return v;
		}

		private static GameObject Child(GameObject go, string name)
		{
			return new GameObject(name, go.transform, null) { m_bAuto = true };
		}
	}

	public class AsyncOperation
	{
		internal volatile bool m_bDone;

		public bool isDone { get { return m_bDone; } }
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

		/// <summary>
		/// This reads the same simulated clock as time, advanced only by Engine.Frame, whereas
		/// Unity's realtimeSinceStartup is real elapsed time and does not depend on frames or
		/// timeScale.
		/// </summary>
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

		/// <summary>
		/// This is the same test as GetKey. A key counts only in a frame whose key list names it,
		/// so a key listed in two frames in a row is down in both. Unity reports GetKeyDown only in
		/// the first frame of a press, and GetKey for as long as the key is held.
		/// </summary>
		public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }

		/// <summary>
		/// Every key in the previous frame's list counts as released, even one that this frame
		/// lists again. Unity reports a key up only in the frame it is let go.
		/// </summary>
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

	// Text files are read from Resources/ beside the program; missing art (sprites, prefabs) is a blank placeholder
	// named after its path, kept until UnloadUnusedAssets
	public static class Resources
	{
		internal static Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

		public static T Load<T>(string path) where T : Object
		{
			if (typeof(T) == typeof(TextAsset))
			{
				// A missing text file makes File.ReadAllText throw here, whereas Unity's
				// Resources.Load gives null for a path with no asset.
				return (T)(Object)new TextAsset { text = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt")) };
			}
			Object o;
			if (!s_Cache.TryGetValue(path, out o))
			{
				o = typeof(T) == typeof(Sprite) ? new Sprite { name = path } : new GameObject(Path.GetFileName(path), null, null) { m_bAuto = true };
				s_Cache[path] = o;
			}
			return (T)o;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			// This gives only the one asset that Load gives for the path itself, whereas Unity's
			// LoadAll returns every asset in the folder or file at that path.
			return new T[] { Load<T>(path) };
		}

		/// <summary>
		/// This clears the placeholder cache at once and returns nothing, whereas Unity's
		/// UnloadUnusedAssets returns an AsyncOperation.
		/// </summary>
		public static void UnloadUnusedAssets()
		{
			s_Cache.Clear();
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Additive,
	}

	// Loads finish one per frame in request order; unloads at the end of the frame
	public static class SceneManager
	{
		/// <summary>
		/// This returns nothing, unlike Unity, which returns an AsyncOperation. The scene is only
		/// built at the start of a later Engine.Frame, and until then Engine.Busy stays true.
		/// </summary>
		public static void LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			Engine.s_Load.Add(sceneName);
		}

		public static void UnloadSceneAsync(string sceneName)
		{
			Engine.s_Unload.Add(Engine.s_Scenes.Find(s => s.m_strName == sceneName));
		}
	}
}
