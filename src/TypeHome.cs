/*
 * Runs a drill of RUN_COUNT (50) single keys drawn at random from a lesson's key set. It runs the
 * drill itself or, when Normal is false, hands it to an attached TypeWord2 that holds the same
 * keys in groups of five. Update reads one key per frame. After a correct key, HitOK holds input
 * for 0.3 seconds while a scale tween plays, then advances or finishes. AdjustStatus moves
 * progress between the two modes, and the setters also pass their values to TypeWord2 when one is
 * attached.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TypeHome : My.Type
{
	const int RUN_COUNT = 50;
	const int LIMIT_TIME = 50;

	TypeWord2 m_TypeWord2;
	bool m_bNormal;
	/// <summary>
	/// Counts taken over from TypeWord2, which Hit and Miss add to this object's own.
	/// </summary>
	int m_nAddHit;
	int m_nAddMiss;
	float m_fHitTime;
	bool m_bFinish;
	Sequence m_Sequence;
	RectTransform m_rtImage;

	public TypeHome()
	{
		m_bNormal = true;
		m_nAddHit = 0;
		m_nAddMiss = 0;
		m_nCheckPer = 80;
	}
	public bool Normal
	{
		get { return m_bNormal; }
		set { m_bNormal = value; }
	}
	public void SetTypeWord2(TypeWord2 word2)
	{
		m_TypeWord2 = word2;
	}
	public TypeWord2 GetTypeWord2()
	{
		return m_TypeWord2;
	}
	public override void SetDelayFocus(int nDelay)
	{
		m_nDelayFocus = nDelay;
		if (m_TypeWord2 != null)
		{
			m_TypeWord2.SetDelayFocus(nDelay);
		}
	}
	public override void SetKeyboard(Keyboard k)
	{
		m_Keyboard = k;
		if (m_TypeWord2 != null)
		{
			m_TypeWord2.SetKeyboard(k);
		}
	}
	public override void SetPage(PageAbstract page)
	{
		m_Page = page;
		if (m_TypeWord2 != null)
		{
			m_TypeWord2.SetPage(page);
		}
	}
	public override void SetEffect(GameObject[] g)
	{
		base.SetEffect(g);
		if (m_TypeWord2 != null)
		{
			m_TypeWord2.SetEffect(g);
		}
	}
	public override void ResetWeak(string str)
	{
		base.ResetWeak(str);
		if (m_TypeWord2 != null)
		{
			m_TypeWord2.ResetWeak(str);
		}
	}
	/// <summary>
	/// Pairs weak-key entries by index, so the assert expects both arrays to list the same keys in
	/// the same order.
	/// </summary>
	public void TotalWeak()
	{
		if (m_TypeWord2 == null) return;

		WeakInfo[] word2_weak = m_TypeWord2.GetWeak();
		for (int i = 0; i < m_WeakInfo.Length; i++)
		{
			C.ASSERT(m_WeakInfo[i].key == word2_weak[i].key);
			m_WeakInfo[i].miss += word2_weak[i].miss;
			m_WeakInfo[i].input += word2_weak[i].input;
			m_WeakInfo[i].num += word2_weak[i].num;
		}
	}
	/// <summary>
	/// In normal mode this pushes progress out: with m_nNow 23, TypeWord2 gets Run 4, position 3 in
	/// its group, and this object's hits and misses. Otherwise it pulls TypeWord2's pass, hit and
	/// miss counts in.
	/// </summary>
	public void AdjustStatus()
	{
		if (m_bNormal)
		{
			m_TypeWord2.Run = m_nNow / 5;
			m_TypeWord2.SetNow(m_nNow % 5);
			m_TypeWord2.AddHit = m_nHit;
			m_TypeWord2.AddMiss = m_nMiss;
			m_TypeWord2.ResetInput();
		}
		else
		{
			m_nNow = m_TypeWord2.GetPassCount();
			m_nAddHit = m_TypeWord2.HitOnly();
			m_nAddMiss = m_TypeWord2.MissOnly();
		}
	}
	public void EndStatus()
	{
		m_nAddHit = m_TypeWord2.HitOnly();
		m_nAddMiss = m_TypeWord2.MissOnly();
	}
	/// <summary>
	/// The base resets with an empty string before InitString builds the text, so the gauge, sprite
	/// and focus below use the new text. With a focus delay, the timer starts here rather than at
	/// the first key.
	/// </summary>
	public override void Reset(string str)
	{
		m_nAddHit = 0;
		m_nAddMiss = 0;
		m_fHitTime = 0f;
		m_bFinish = false;
		base.Reset(string.Empty);
		InitString(str);
		m_Page.ResetGage(50);
		RefreshGage();
		RefreshImage();
		FocusKey();
		if (m_nDelayFocus > 0)
		{
			m_fStartTime = m_fInputTime = Time.time;
		}
		m_rtImage = m_Image[0].GetComponent<RectTransform>();
	}
	public override void InitString(string str)
	{
		// Given text is used as is and becomes the weak-key set; only generated text is passed to
		// TypeWord2.
		if (0 < str.Length)
		{
			m_strText = str;
			ResetWeak(m_strText);
		}
		else
		{
			string[] key = {
				"FJKL",


				"ASDFJ",
				"FGHJ",
				"ASDFGHJKL",

				"FJUIOP",
				"FJQWER",
				"FJRTYU",

				"ASDFGHJKLQWERTYUIOP",
				"FJNM",

				"FJZXCV",

				"FJZXCVBNM",
				"ASDFGHJKLZXCVBNM",
				"ASDFGHJKLQWERTYUIOPZXCVBNM",

				"FJ1234567890!-+%=()<>,.?[]@",
			};

			StringBuilder sb = new StringBuilder();
			StringBuilder sb_word2 = new StringBuilder();

			int key_length = key[m_nLesson].Length;
			char c;
			char c0 = '$';
			char c1 = '$';
			int word2_count = 0;

			for (int i = 0; i < RUN_COUNT; i++)
			{
				// A key equal to the previous one is drawn again once, as is an F or J that
				// follows two F/J keys; the second draw may still repeat.
				c = key[m_nLesson][Random.Range(0, key_length)];
				if (c == c0)
				{
					c = key[m_nLesson][Random.Range(0, key_length)];
				}
				if (c == 'F' || c == 'J')
				{
					if (c0 == 'F' || c0 == 'J')
					{
						if (c1 == 'F' || c1 == 'J')
						{
							c = key[m_nLesson][Random.Range(0, key_length)];
						}
					}
				}
				sb.Append(c);
				sb_word2.Append(c);
				word2_count++;
				// A '$' after every fifth key except the last gives TypeWord2 ten groups separated
				// by nine '$'.
				if (word2_count % 5 == 0 && word2_count < RUN_COUNT)
				{
					sb_word2.Append('$');
				}
				c1 = c0;
				c0 = c;
			}
			m_strText = sb.ToString();
			if (m_TypeWord2 != null)
			{
				m_TypeWord2.Reset(sb_word2.ToString());
			}
			ResetWeak(key[m_nLesson]);
		}
	}
	public override void Refresh()
	{
		if (m_bNormal)
		{
			RefreshImage();
		}
		else
		{
			if (m_TypeWord2 != null)
			{
				m_TypeWord2.Refresh();
			}
		}
	}
	public override char NowChar()
	{
		return(m_strText[m_nNow]);
	}
	public override int Hit()
	{
		return m_nHit + m_nAddHit;
	}
	public override int Miss()
	{
		return m_nMiss + m_nAddMiss;
	}
	/// <summary>
	/// Every press counts as a hit, so this is the share of correct presses. For example, 20
	/// presses with 3 misses give (17 / 20) * 100 = 85, which meets the constructor's 80 in
	/// IsClear. With no presses it returns 100.
	/// </summary>
	public override int GetPer()
	{
		int miss = Miss();
		int hit = Hit();
		if (hit == 0)
		{
			return 100;
		}
		int per = (int)((float)(hit - miss) / hit * 100f);
		return per;
	}
	public override bool IsClear()
	{
		if (GetPer() >= m_nCheckPer) return true;
		return false;
	}
	public override bool Update()
	{
		if (m_bNormal == false && m_TypeWord2 != null)
		{
			return m_TypeWord2.Update();
		}
		else
		{
			// Input is ignored during the post-hit pause. A false result from Update means the
			// drill has finished.
			if (HitOK()) return true;
			if (m_bFinish) return false;

			char nowchar = m_strText[m_nNow];
			CheckDelay(nowchar);

			if (Input.inputString.Length == 0)
			{
				return true;
			}
			char c = Input.inputString[0];
			if (C.IsPrint(c) == false)
			{
				return true;
			}
			c = char.ToUpper(c);

			if (m_fStartTime == 0f)
			{
				m_fStartTime = m_fInputTime = Time.time;
			}
			m_nHit++;
			if (c == m_strText[m_nNow])
			{
				if (0 < m_nNow)
				{
					AddInputTime(c, Time.time - m_fInputTime);
				}
				m_nNow++;

				m_Touch.PlaySE(1);
				m_Effect[0].Run();
				m_Effect[1].Stop();

				// キー演出
				m_Sequence = DOTween.Sequence();
				m_Sequence.Append(m_rtImage.DOScale(new Vector2(0.9f,0.9f), 0.15f).SetEase(Ease.OutBack));
				m_Sequence.Append(m_rtImage.DOScale(Vector2.one, 0.15f));
				m_Keyboard.SetEffectPos(c);
				m_Keyboard.StartEffect();

				m_fHitTime = Time.time;
			}
			else
			{
				// 特殊効果
				m_Effect[1].Run();
				m_Effect[0].Stop();

				m_nMiss++;
				m_Keyboard.MissKey(c.ToString());
				m_Touch.PlaySE(2);

				// The expected key is recorded as weak, not the key that was pressed.
				AddWeak(NowChar());
			}
			RefreshGage();

			return true;
		}
	}
	/// <summary>
	/// Once the pause ends, the tween is cancelled and the scale restored. At the end of the text
	/// the drill is marked finished and false is returned; otherwise the next key's sprite is
	/// shown, its input time restarted and the key focused.
	/// </summary>
	bool HitOK()
	{
		if (m_fHitTime == 0f) return false;

		if (Time.time - m_fHitTime < 0.3f)
		{
			return true;
		}
		// アニメキャンセル
		m_rtImage.localScale = Vector2.one;
		m_Sequence.Kill(false);

		if (m_nNow >= m_strText.Length)
		{
			m_Effect[0].Stop();
			m_fPassTime = GetTime();
			m_Keyboard.FocusKey(string.Empty);
			m_Keyboard.MissKey(string.Empty);
			// 指非表示
			m_Page.EraseFinger();
			// ゲージ最後
			RefreshGage();
			m_bFinish = true;
			m_fHitTime = 0f;
			return false;
		}
		RefreshImage();
		m_fInputTime = Time.time;
		FocusKey();
		m_fHitTime = 0f;
		return true;
	}
	void RefreshImage()
	{
		m_Image[0].sprite = GetSprite(m_nNow);
	}
	void RefreshGage()
	{
		int rest = RUN_COUNT - m_nNow;
		m_Page.RefreshGage(m_nNow, RUN_COUNT, rest, Miss(), GetPer(), m_nCheckPer);
	}
	/// <summary>
	/// Delay 0 highlights the next key and shows its finger, 1 shows only the finger, and any other
	/// value hides both.
	/// </summary>
	void FocusKey()
	{
		if (m_Keyboard.IsStart() == false)
		{
			return;
		}
		if (m_nDelayFocus == 0 || m_nDelayFocus == 1)
		{
			char c = m_strText[m_nNow];
			if (m_nDelayFocus == 0)
			{
				m_Keyboard.FocusKey(c.ToString());
			}
			else
			{
				m_Keyboard.FocusKey(string.Empty);
			}
			// 指表示
			m_Page.RefreshFinger(m_Keyboard.GetFinger(c));
		}
		else
		{
			m_Keyboard.FocusKey(string.Empty);
			// 指非表示
			m_Page.EraseFinger();
		}
		m_Keyboard.MissKey(string.Empty);
	}
}
