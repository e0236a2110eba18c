using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test: a fresh save folder, the Player started from scene Start, and what it printed.
public abstract class Game : IDisposable
{
	protected readonly string m_strDir = Path.Combine(Path.GetTempPath(), "cattest-" + Guid.NewGuid().ToString("N"));
	protected Player m_Player;
	protected string m_strScreen;
	protected StringBuilder m_Log = new StringBuilder();
	protected ScoreServer m_Server;
	readonly StringWriter m_Error = new StringWriter();	// what the engine reports: a script's exception fails the test

	protected Game()
	{
		Directory.CreateDirectory(m_strDir);
		Console.SetError(m_Error);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", m_strDir);
		Environment.SetEnvironmentVariable("GAME_WEB_HOSTS", null);
	}

	public void Dispose()
	{
		if (m_Server != null) m_Server.Stop();
		Directory.Delete(m_strDir, true);
		Assert.DoesNotContain("Exception", m_Error.ToString());
	}

	// Changes the saved record before a start, as a returning user's would be.
	protected void Saved(Action<User> change)
	{
		User user = FileController.Load<User>(m_strDir) ?? new User();
		user.m_nRun = Math.Max(user.m_nRun, 1);
		change(user);
		FileController.Save(m_strDir, user);
	}

	// Starts the score/version server stand-in on a free local port and points the game's hosts at it.
	protected void Serve(string version)
	{
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		int port = ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		m_Server = new ScoreServer(version);
		m_Server.Start(port);
		Environment.SetEnvironmentVariable("GAME_WEB_HOSTS", "scores.example=127.0.0.1:" + port + ";version-host.example=127.0.0.1:" + port);
	}

	// A new start on the same save folder, after the last one quit.
	protected string Boot()
	{
		if (m_Player != null) UnityEngine.Engine.Quit();
		m_Player = new Player();
		m_Log.Clear();
		return Print(m_Player.Screen());
	}

	// Boots and, on a first launch, passes the three setup pages with their defaults.
	protected string Menu()
	{
		Boot();
		if (Stack.EndsWith("First")) Send("{Enter}", "{Enter}", "{Enter}");
		return m_strScreen;
	}

	protected string Send(params string[] lines)
	{
		foreach (string line in lines) { m_Log.Append("> " + line + "\n"); Print(m_Player.Send(line)); }
		return m_strScreen;
	}

	string Print(string screen)
	{
		m_Log.Append(screen);
		return m_strScreen = screen;
	}

	// "Touch > Course > Lesson"
	protected string Stack { get { return m_strScreen.Split('\n')[0].Substring(3); } }

	// The shown text of the front page's object whose path ends with `name`, without rich-text tags; null if not shown.
	protected string Text(string name)
	{
		Match m = Regex.Match(m_strScreen, "^(?!notice |JOKER )(?:[^\n]*/)?" + Regex.Escape(name) + ": (.*)$", RegexOptions.Multiline);
		return m.Success ? Strip(m.Groups[1].Value) : null;
	}

	static string Strip(string s)
	{
		return Regex.Replace(s, "<[^>]*>", "");
	}

	// From a lesson's Topic page: three clears in a row, then back to Topic.
	protected void Pass()
	{
		for (int i = 0; i < 3; i++)
		{
			Send("{Enter}");
			Type();
		}
		Send("{Enter}");
	}

	// Types what the front page asks for until it leaves the page (or `max` lines were sent);
	// `miss` is typed once before the first right key. Returns the screen.
	protected string Type(int max = 400, string miss = null)
	{
		string page = Stack;
		for (int n = 0; n < max && Stack == page; n++)
		{
			string rest = m_strScreen.Contains("\nJOKER ") ? "{Enter}" : Shown();
			if (rest == null) break;
			if (miss != null) { Send(miss); miss = null; }
			Send(rest);
		}
		return m_strScreen;
	}

	// The keys still to type on the front page, from its print.
	protected string Shown()
	{
		string glyph = Text("m_Image[0]");
		Match bar = Regex.Match(m_strScreen, @"^(?:[^\n]*/)?m_Bar\[(\d)\](\.List\[0\])?: ([^\n]*_[^\n]*)$", RegexOptions.Multiline);
		string cursor = Strip(bar.Groups[3].Value);
		string part = bar.Groups[2].Success ? Text("m_InputPart[" + bar.Groups[1].Value + "]") : Text("m_InputPart") ?? Text("m_Input");
		if (glyph == null && bar.Success && part != null) return part.Substring(cursor.IndexOf('_')).ToLower();
		glyph = glyph ?? Text("m_Home");
		if (glyph != null && glyph.StartsWith("[")) return glyph.Substring(1, 1).ToLower();
		Match area = Regex.Match(m_strScreen, @"^(?:[^\n]*/)?m_Input\[(\d)\]\.List\[\d\]: .*cyan", RegexOptions.Multiline);
		string n = area.Success ? area.Groups[1].Value : null;
		string line = Text(n == null ? "m_Text" : "m_Text[" + n + "]"), typed = n == null ? Text("m_Input[0]")
			: string.Concat(Enumerable.Range(0, 4).Select(k => Text("m_Input[" + n + "].List[" + k + "]")));
		if (line != null && typed != null) return line.Substring(typed.Replace("_", "").Length);
		return null;
	}
}
