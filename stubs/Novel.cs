// Stand-in for the JOKER narration engine (Novel). callJoker plays Resources/<storage>.txt: while it runs an active
// GameObject "JOKER" shows the current line in its child Text "Text"; Return or a left click goes on; at the end
// JOKER is destroyed. Script lines: plain text is shown and waits; "@Method arg ..." calls that public method of
// the page that runs the script (the front page of Touch); "@Prop=value" sets its property; empty lines are skipped.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Novel
{
	public class NovelSingleton
	{
		public static StatusManager StatusManager { get; } = new StatusManager();
	}

	public class StatusManager
	{
		public void callJoker(string scenario_file, string target_name)
		{
			GameObject joker = new GameObject("JOKER");
			GameObject text = new GameObject("Text");
			text.transform.SetParent(joker.transform, false);
			JokerPlayer player = joker.AddComponent<JokerPlayer>();
			player.m_Text = text.AddComponent<Text>();
			player.m_Page = GameObject.Find("Touch").GetComponent<Touch>().GetLastPage();
			player.m_strLine = Resources.Load<TextAsset>(scenario_file).text.Split('\n');
			player.Next();
		}
	}

	public class JokerPlayer : MonoBehaviour
	{
		internal Text m_Text;
		internal PageAbstract m_Page;
		internal string[] m_strLine;
		private int m_nLine;

		void Update()
		{
			if (Input.GetKeyDown(KeyCode.Return) || Input.GetMouseButtonDown(0))
			{
				Next();
			}
		}

		// Runs the commands up to the next text line and shows it; at the end JOKER goes away
		internal void Next()
		{
			while (m_nLine < m_strLine.Length)
			{
				string line = m_strLine[m_nLine++].Trim();
				if (line.Length == 0)
				{
					continue;
				}
				if (line[0] != '@')
				{
					m_Text.text = line;
					return;
				}
				int eq = line.IndexOf('=');
				if (eq > 0)
				{
					PropertyInfo prop = m_Page.GetType().GetProperty(line.Substring(1, eq - 1));
					prop.SetValue(m_Page, Convert.ChangeType(line.Substring(eq + 1), prop.PropertyType));
					continue;
				}
				string[] word = line.Substring(1).Split(' ');
				MethodInfo method = m_Page.GetType().GetMethod(word[0]);
				ParameterInfo[] param = method.GetParameters();
				object[] args = new object[param.Length];
				for (int i = 0; i < args.Length; i++)
				{
					args[i] = Convert.ChangeType(word[i + 1], param[i].ParameterType);
				}
				method.Invoke(m_Page, args);
			}
			Destroy(gameObject);
		}
	}
}
