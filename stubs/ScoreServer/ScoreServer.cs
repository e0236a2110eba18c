// Stand-in for the game's score server: answers score.cgi registrations (PageRegist2) from the scores it was sent
// (in memory) and serves info/version.txt (PageTouch.CheckVersion). Local HTTP on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

public class ScoreServer
{
	private const int RANK_MAX = 1000;	// ranks past this are not listed

	private HttpListener m_Listener;
	private string m_strVersion;
	private Dictionary<string, int> m_Score = new Dictionary<string, int>();

	// version: the number version.txt holds (hundredths, e.g. "110"); null or "" serves no version file
	public ScoreServer(string version)
	{
		m_strVersion = version;
	}

	public void Start(int port)
	{
		m_Listener = new HttpListener();
		m_Listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		m_Listener.Start();
		new Thread(Run) { IsBackground = true }.Start();
	}

	public void Stop()
	{
		m_Listener.Close();
	}

	private void Run()
	{
		while (true)
		{
			HttpListenerContext ctx;
			try
			{
				ctx = m_Listener.GetContext();
			}
			catch (Exception)
			{
				return;		// stopped
			}
			int code;
			string body = Answer(ctx.Request.Url.AbsolutePath, ctx.Request.Url.Query, out code);
			byte[] data = Encoding.UTF8.GetBytes(body);
			ctx.Response.StatusCode = code;
			ctx.Response.ContentType = "text/plain; charset=utf-8";
			ctx.Response.OutputStream.Write(data, 0, data.Length);
			ctx.Response.Close();
		}
	}

	// The reply to one request: "OK\n<type>\n<rank>\n<entries>\n<old rank>\n" for a registration.
	public string Answer(string path, string query, out int code)
	{
		code = 200;
		if (path == "/info/version.txt" && !string.IsNullOrEmpty(m_strVersion))
		{
			return m_strVersion;
		}
		NameValueCollection q = HttpUtility.ParseQueryString(query);
		int score, speed, per, pass;
		if (path != "/score/score.cgi" || q["action"] != "true" || q["name"] == null
			|| !int.TryParse(q["score"], out score) || !int.TryParse(q["speed"], out speed)
			|| !int.TryParse(q["per"], out per) || !int.TryParse(q["password"], out pass)
			|| pass != score * 3 + speed * 2 + per * 4)
		{
			code = 404;
			return "NG\n";
		}
		lock (m_Score)
		{
			string player = q["name"] + "\t" + q["email"];
			int old;
			int type = 1;
			int nOldRank = -1;
			if (m_Score.TryGetValue(player, out old))
			{
				nOldRank = Rank(old);
				if (old > score)
				{
					type = 3;
				}
				if (old == score)
				{
					type = 4;
				}
			}
			if (type == 1)
			{
				m_Score[player] = score;
			}
			int rank = Rank(m_Score[player]);
			if (type == 1 && rank > RANK_MAX)
			{
				type = 2;
			}
			return "OK\n" + type + "\n" + rank + "\n" + m_Score.Count + "\n" + nOldRank + "\n";
		}
	}

	// 1 + the number of players with a higher score (equal scores share a rank)
	private int Rank(int score)
	{
		int rank = 1;
		foreach (int s in m_Score.Values)
		{
			if (s > score)
			{
				rank++;
			}
		}
		return rank;
	}
}
