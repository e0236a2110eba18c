// Stand-in for the Unity engine: value types, Screen, Application, Debug, Random, Canvas, IMGUI Event, KeyCode,
// and the Networking, Analytics and Playables namespaces.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y) { this.x = x; this.y = y; }

		public static Vector2 zero { get { return new Vector2(0f, 0f); } }

		public static Vector2 one { get { return new Vector2(1f, 1f); } }

		public static float Distance(Vector2 a, Vector2 b)
		{
			return (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
		}

		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }

		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
	}

	public struct Quaternion
	{
		public static Quaternion identity { get { return new Quaternion(); } }
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

		public Color(float r, float g, float b) : this(r, g, b, 1f) { }

		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }

		public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
	}

	public struct Resolution
	{
		public int width;
		public int height;
	}

	public static class Screen
	{
		private static Resolution s_Res;
		private static bool s_bFull;

		public static bool fullScreen { get; private set; }

		// Headless there is no desktop: the window's size stands for it
		public static Resolution currentResolution { get { return s_Res; } }

		// As in Unity, the mode changes when the frame ends (Engine.Frame calls Apply)
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			s_Res = new Resolution { width = width, height = height };
			s_bFull = fullscreen;
		}

		internal static void Apply()
		{
			fullScreen = s_bFull;
		}
	}

	public enum RuntimePlatform
	{
		OSXEditor,
		OSXPlayer,
		WindowsPlayer,
		WindowsEditor,
		Android,
		LinuxPlayer,
	}

	public static class Application
	{
		public static List<string> OpenedURLs = new List<string>();

		public static RuntimePlatform platform
		{
			get
			{
				return OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer
					: OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
			}
		}

		// GAME_DATA_DIR, else ./save; created like the player's folder
		public static string persistentDataPath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(dir)) dir = "./save";
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		public static void OpenURL(string url)
		{
			OpenedURLs.Add(url);
		}
	}

	// To standard error: standard output is the Player's screen
	public static class Debug
	{
		public static void Log(object message)
		{
			Console.Error.WriteLine(message);
		}
	}

	public static class Random
	{
		internal static System.Random s_Rand = new System.Random(0);

		// max is exclusive
		public static int Range(int min, int max)
		{
			return s_Rand.Next(min, max);
		}

		public static float Range(float min, float max)
		{
			return min + (float)s_Rand.NextDouble() * (max - min);
		}
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class RuntimeInitializeOnLoadMethodAttribute : Attribute
	{
	}

	public class Camera : Behaviour
	{
	}

	public class Canvas : Behaviour
	{
		public Camera worldCamera;
		public int sortingOrder;
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
	}

	public enum EventType
	{
		MouseDown,
		KeyDown,
		ValidateCommand,
		ExecuteCommand,
	}

	// IMGUI events: this frame's key presses (one per character) and mouse press, drained by PopEvent
	public class Event
	{
		internal static List<Event> s_Queue = new List<Event>();

		public EventType type;
		public EventType rawType;
		public char character;
		public string commandName = "";

		public Event() { }

		public Event(Event other) { Copy(other); }

		public static Event current { get; internal set; }

		public bool isKey { get { return type == EventType.KeyDown; } }

		public static bool PopEvent(Event outEvent)
		{
			if (s_Queue.Count == 0) return false;
			outEvent.Copy(s_Queue[0]);
			s_Queue.RemoveAt(0);
			return true;
		}

		// No commands are sent, so commandName stays ""
		private void Copy(Event e)
		{
			type = e.type;
			rawType = e.rawType;
			character = e.character;
		}
	}

	// Printable keys have their ASCII code (letters lower case), as in Unity
	public enum KeyCode
	{
		Backspace = 8, Tab = 9, Return = 13, Escape = 27, Alpha0 = 48, Backslash = 92,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, PageUp = 280, PageDown, F11 = 292, RightShift = 303, LeftShift,
	}
}

namespace UnityEngine.Networking
{
	public class DownloadHandler
	{
		public string text { get; internal set; }
	}

	// Real HTTP in the background; GAME_WEB_HOSTS ("host=addr:port;...") maps the code's host names to local
	// addresses, an unmapped host fails like no network
	public class UnityWebRequest : IDisposable
	{
		private static HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		private string m_strUrl;

		public long responseCode { get; private set; }
		public string error { get; private set; }
		public DownloadHandler downloadHandler { get; private set; }

		public static UnityWebRequest Get(string uri)
		{
			return new UnityWebRequest { m_strUrl = uri, downloadHandler = new DownloadHandler() };
		}

		public AsyncOperation Send()
		{
			AsyncOperation op = new AsyncOperation();
			Uri uri = new Uri(m_strUrl);
			string addr = null;
			foreach (string map in (Environment.GetEnvironmentVariable("GAME_WEB_HOSTS") ?? "").Split(';'))
			{
				string[] kv = map.Split('=');
				if (kv.Length == 2 && kv[0].Trim() == uri.Host) addr = kv[1].Trim();
			}
			if (addr == null)
			{
				error = "Cannot resolve destination host";
				op.m_bDone = true;
				return op;
			}
			Engine.s_Web.Add(op);
			Task.Run(async () =>
			{
				try
				{
					HttpResponseMessage res = await s_Client.GetAsync(uri.Scheme + "://" + addr + uri.PathAndQuery);
					downloadHandler.text = await res.Content.ReadAsStringAsync();
					responseCode = (long)res.StatusCode;
					if (!res.IsSuccessStatusCode) error = "HTTP/1.1 " + responseCode + " " + res.ReasonPhrase;
				}
				catch (Exception e)
				{
					error = e.Message;
				}
				op.m_bDone = true;
			});
			return op;
		}

		// Releases the download handler, as the engine frees its native one
		public void Dispose()
		{
			downloadHandler = null;
		}
	}
}

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		public static List<string> Events = new List<string>();

		// Recorded as "name: key=value, ..."
		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			List<string> list = new List<string>();
			foreach (KeyValuePair<string, object> kv in eventData) list.Add(kv.Key + "=" + kv.Value);
			Events.Add(customEventName + ": " + string.Join(", ", list));
		}
	}
}

namespace UnityEngine.Playables
{
	// Imported by a script, nothing in it is used
	internal static class Placeholder
	{
	}
}
