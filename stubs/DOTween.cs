// Stand-in for DOTween (DG.Tweening): the tweens, sequences and shortcuts the scripts call, played over Time.time
// from Engine.Tick. As in DOTween's safe mode, a tween whose target is destroyed dies without OnComplete.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public enum Ease { Linear, InQuad, OutQuad, OutCubic, OutBack }
	public enum LoopType { Restart, Yoyo }
	public enum RotateMode { Fast, FastBeyond360 }
	public delegate void TweenCallback();

	public abstract class Tween
	{
		internal UnityEngine.Object m_Target;
		internal float m_fStart = Time.time;
		internal float m_fDuration;
		internal float m_fDelay;
		internal int m_nLoops = 1;
		internal LoopType m_LoopType;
		internal Ease m_Ease = Ease.OutQuad;
		internal TweenCallback m_OnComplete;
		internal bool m_bKilled;

		internal float Length { get { return m_fDelay + m_fDuration * m_nLoops; } }

		// Shows the tween e seconds after its start; true once its last loop is done (never with loops -1)
		internal bool Goto(float e)
		{
			e -= m_fDelay;
			if (e < 0f)
			{
				return false;
			}
			bool done = m_nLoops >= 0 && e >= m_fDuration * m_nLoops;
			int loop = done ? m_nLoops - 1 : m_fDuration > 0f ? (int)(e / m_fDuration) : 0;
			float p = done || m_fDuration <= 0f ? 1f : e / m_fDuration - loop;
			if (m_LoopType == LoopType.Yoyo && loop % 2 == 1)
			{
				p = 1f - p;
			}
			switch (m_Ease)
			{
				case Ease.InQuad: p = p * p; break;
				case Ease.OutQuad: p = p * (2f - p); break;
				case Ease.OutCubic: p -= 1f; p = p * p * p + 1f; break;
				case Ease.OutBack: p -= 1f; p = p * p * (2.70158f * p + 1.70158f) + 1f; break;
			}
			Apply(p);
			return done;
		}

		internal abstract void Apply(float t);
	}

	public class Tweener : Tween
	{
		internal Func<Vector3> m_Get;
		internal Action<Vector3> m_Set;
		internal Func<Vector3, float, Vector3> m_Value;	// (start value, eased time) -> value
		private Vector3? m_From;

		internal override void Apply(float t)
		{
			if (m_From == null)
			{
				m_From = m_Get();	// taken when the tween starts, as DOTween does
			}
			m_Set(m_Value(m_From.Value, t));
		}
	}

	public class Sequence : Tween
	{
		private List<Tween> m_Child = new List<Tween>();
		private List<float> m_Offset = new List<float>();

		public Sequence Append(Tween t)
		{
			DOTween.s_Tween.Remove(t);
			m_Child.Add(t);
			m_Offset.Add(m_fDuration);
			m_fDuration += t.Length;
			m_Target = t.m_Target;	// the sequence dies with its tweens' target
			return this;
		}

		internal override void Apply(float t)
		{
			float e = t * m_fDuration;
			for (int i = 0; i < m_Child.Count; i++)
			{
				if (e >= m_Offset[i])
				{
					m_Child[i].Goto(e - m_Offset[i]);
				}
			}
		}
	}

	public static class DOTween
	{
		internal static List<Tween> s_Tween = new List<Tween>();

		static DOTween()
		{
			Engine.Tick += Update;
			Engine.Resetting += s_Tween.Clear;
		}

		public static Sequence Sequence()
		{
			Sequence s = new Sequence { m_Ease = Ease.Linear };
			s_Tween.Add(s);
			return s;
		}

		private static void Update()
		{
			foreach (Tween t in s_Tween.ToArray())
			{
				if ((object)t.m_Target != null && t.m_Target == null)
				{
					t.m_bKilled = true;
				}
				if (t.m_bKilled)
				{
					s_Tween.Remove(t);
				}
				else if (t.Goto(Time.time - t.m_fStart))
				{
					s_Tween.Remove(t);
					t.m_bKilled = true;
					if (t.m_OnComplete != null)
					{
						t.m_OnComplete();
					}
				}
			}
		}

		private static Tweener To(UnityEngine.Object target, Func<Vector3> get, Action<Vector3> set, float duration, Func<Vector3, float, Vector3> value)
		{
			Tweener t = new Tweener { m_Target = target, m_Get = get, m_Set = set, m_fDuration = duration, m_Value = value };
			s_Tween.Add(t);
			return t;
		}

		private static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		}

		// The end angle reached the shortest way from a
		private static float Near(float a, float b)
		{
			float d = (b - a) % 360f;
			return a + (d > 180f ? d - 360f : d < -180f ? d + 360f : d);
		}

		public static Tweener DOFade(this Image target, float endValue, float duration)
		{
			return To(target, () => new Vector3(target.color.a, 0f, 0f),
				v => { Color c = target.color; c.a = v.x; target.color = c; },
				duration, (a, t) => Lerp(a, new Vector3(endValue, 0f, 0f), t));
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return To(target, () => target.localScale, v => target.localScale = v, duration, (a, t) => Lerp(a, endValue, t));
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
		{
			return To(target, () => target.localPosition, v => target.localPosition = v, duration, (a, t) => Lerp(a, endValue, t));
		}

		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
		{
			return To(target, () => target.localEulerAngles, v => target.localEulerAngles = v, duration,
				(a, t) => Lerp(a, mode == RotateMode.Fast ? new Vector3(Near(a.x, endValue.x), Near(a.y, endValue.y), Near(a.z, endValue.z)) : endValue, t));
		}

		// Scale swings by strength around its start, vibrato times a second, dying out (randomness is not modelled)
		public static Tweener DOShakeScale(this Transform target, float duration, float strength, int vibrato, float randomness)
		{
			Tweener tw = To(target, () => target.localScale, v => target.localScale = v, duration, (a, t) =>
			{
				float s = strength * (1f - t) * (float)Math.Sin(t * duration * vibrato * 2.0 * Math.PI);
				return new Vector3(a.x + s, a.y + s, a.z + s);
			});
			tw.m_Ease = Ease.Linear;
			return tw;
		}

		public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
		{
			t.m_nLoops = loops;
			t.m_LoopType = loopType;
			return t;
		}

		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			t.m_Ease = ease;
			return t;
		}

		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			t.m_fDelay = delay;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.m_OnComplete = action;
			return t;
		}

		// Safe on null and on finished tweens; OnComplete does not fire
		public static void Kill(this Tween t, bool complete = false)
		{
			// The complete argument is ignored here: the tween is only flagged, stays where it
			// last was and is dropped at the next Tick, whereas DOTween's Kill(true) first moves
			// the tween to its end before killing it.
			if (t != null)
			{
				t.m_bKilled = true;
			}
		}
	}
}
