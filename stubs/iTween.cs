// Stand-in for iTween: ValueTo moves a float linearly from "from" to "to" over "time" seconds, sending "onupdate"
// with each value and then "oncomplete" to "oncompletetarget" by name (GameObject.SendMessage). Driven by
// Engine.Tick; like iTween's component it waits while its GameObject is inactive and dies with it. Stop drops the
// target's tweens.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween
{
	private static List<iTween> s_Tween = new List<iTween>();

	private GameObject m_Target;
	private Hashtable m_Args;
	private float m_fRun;			// seconds run while active
	private float m_fLast = Time.time;

	static iTween()
	{
		Engine.Tick += Update;
		Engine.Resetting += s_Tween.Clear;
	}

	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			hash[args[i]] = args[i + 1];
		}
		return hash;
	}

	public static void ValueTo(GameObject target, Hashtable args)
	{
		s_Tween.Add(new iTween { m_Target = target, m_Args = args });
	}

	public static void Stop(GameObject target)
	{
		s_Tween.RemoveAll(t => t.m_Target == target);
	}

	private static void Update()
	{
		foreach (iTween t in s_Tween.ToArray())
		{
			if (t.m_Target == null)
			{
				s_Tween.Remove(t);
				continue;
			}
			bool active = t.m_Target.activeInHierarchy;
			if (active)
			{
				t.m_fRun += Time.time - t.m_fLast;
			}
			t.m_fLast = Time.time;
			if (!active)
			{
				continue;
			}
			float from = (float)t.m_Args["from"];
			float to = (float)t.m_Args["to"];
			float time = (float)t.m_Args["time"];
			float p = t.m_fRun >= time ? 1f : t.m_fRun / time;
			t.m_Target.SendMessage((string)t.m_Args["onupdate"], from + (to - from) * p);
			if (p >= 1f)
			{
				s_Tween.Remove(t);
				GameObject target = (GameObject)t.m_Args["oncompletetarget"] ?? t.m_Target;
				target.SendMessage((string)t.m_Args["oncomplete"]);
			}
		}
	}
}
