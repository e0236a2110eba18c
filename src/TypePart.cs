/*
 * Checks typing of a text against m_strText one character at a time, keeping a YET, OK or MISS
 * mark per position in m_nCheck and drawing the result as colored rich text. Reaction is the
 * per-frame step: it handles held Backspace with a repeat delay and reads one character, as romaji
 * or, outside rome mode, as kana through m_KanaData. The text is built from up to five parts that
 * TypeRome supplies for the access number. m_nArea and m_nPart track the current part and the
 * position inside it, and IsAutoModify can switch a part to another spelling variant and rebuild
 * the text. SetTypeRome, SetRomeID and SetAccess must run before Reaction.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;

// ROMEKANA
public class TypePart : My.Type
{
	/// <summary>
	/// Results of Reaction: IDLE when no key was taken or a miss was rejected, BACK for Backspace
	/// at the first character, NORMAL after a step forward or back, and NEXT at the end of the
	/// text.
	/// </summary>
	public const int IDLE	= 0;
	public const int BACK	= 1;
	public const int NORMAL	= 2;
	public const int NEXT	= 3;

	int m_nAccess;	// アクセス番号
	/// <summary>
	/// The chosen spelling variant for each of up to five parts, passed to TypeRome.GetRome.
	/// </summary>
	int[] m_nRomePart = new int[5];	// 子音
	int m_nArea;
	int m_nPart;
	bool m_bAutoN;		// ン補正
	bool m_bAutoNStep;	// ン補正ステップ
	/// <summary>
	/// The change in text length caused by the last rebuild in Reaction; it is zeroed at the start
	/// of each Reaction.
	/// </summary>
	int m_nChange;
	int[] m_nRomeID;
	RectTransform m_rtInput;
	RectTransform[] m_rtBar = new RectTransform[3];
	TypeRome m_TypeRome;
	StringBuilder m_sbArea = new StringBuilder();
	StringBuilder m_sbArea2 = new StringBuilder();
	Dictionary<char, char> m_KanaData;

	public TypePart()
	{
		for (int i = 0; i < 128; i++)
		{
			m_nCheck[i] = YET;
		}
		m_nAccess = 0;
		m_nArea = 0;
		m_nPart = 0;
		m_bAutoN = false;
		m_bAutoNStep = false;
		m_nChange = 0;
		for (int i = 0; i < 5; i++)
		{
			m_nRomePart[i] = 0;
		}
	}
	public void SetTypeRome(TypeRome rome)
	{
		m_TypeRome = rome;
	}
	public void SetKanaData(Dictionary<char, char> d)
	{
		m_KanaData = d;
	}
	public int Change
	{
		get { return m_nChange; }
	}
	public void SetRomeID(int[] nRomeID)
	{
		m_nRomeID = nRomeID;
	}
	public void SetInputRT()
	{
		m_rtInput = m_Input[0].GetComponent<RectTransform>();
		for (int i = 0; i < 3; i++)
		{
			if (m_Bar[i] != null)
			{
				m_rtBar[i] = m_Bar[i].GetComponent<RectTransform>();
			}
		}
	}
	/// <summary>
	/// Which bars move depends on the mode and the speed flag. The non-speed path of the non-MODE1
	/// branch moves all three, so all three must exist.
	/// </summary>
	public void ResetInputRT()
	{
		if (m_Mode == MODE.MODE1)
		{
			m_rtInput.localPosition = new Vector2(-460, -18f);
			if (!m_bSpeed)
			{
				m_rtBar[0].localPosition = new Vector2(-460, -23f);
			}
			else
			{
				for (int i = 0; i < 2; i++)
				{
					m_rtBar[i].localPosition = new Vector2(-460, -23f - i);
				}
			}
		}
		else
		{
			if (!m_bSpeed)
			{
				m_rtInput.localPosition = new Vector2(-240, -44);
				for (int i = 0; i < 3; i++)
				{
					m_rtBar[i].localPosition = new Vector2(-240, -52 - i * 2);
				}
			}
			else
			{
				m_rtInput.localPosition = new Vector2(-240, -39);
				for (int i = 0; i < 2; i++)
				{
					m_rtBar[i].localPosition = new Vector2(-240, -47 - i * 2);
				}
			}
		}
	}
	public void Move( float x )
	{
		Vector2 pos = m_rtInput.localPosition;
		pos.x += x;
		m_rtInput.localPosition = pos;

		for (int i = 0; i < 3; i++)
		{
			if (m_rtBar[i] != null)
			{
				pos = m_rtBar[i].localPosition;
				pos.x += x;
				m_rtBar[i].localPosition = pos;
			}
		}
	}
	/// <summary>
	/// Ids of 5000 and above are reduced by 5000 before the lookup, so 5012 reads m_nRomeID[12]; a
	/// missing part (-1) gets variant 0.
	/// </summary>
	public void SetAccess(int nAccess)
	{
		m_nAccess = nAccess;
		for (int i = 0; i < 5; i++)
		{
			int part_id = m_TypeRome.GetPartID(m_nAccess, i);
			if (part_id != -1)
			{
				if (part_id < 5000)
				{
					m_nRomePart[i] = m_nRomeID[part_id];
				}
				else
				{
					m_nRomePart[i] = m_nRomeID[part_id - 5000];
				}
			}
			else
			{
				m_nRomePart[i] = 0;
			}
		}
	}
	public bool IsAutoNStep()
	{
		return m_bAutoNStep;
	}
	public override void ErasePart( bool flag )
	{
		m_bErasePart = flag;
		RefreshInput();
	}
	/// <summary>
	/// With Backspace allowed, an erased character loses its mark, so misses are counted from the
	/// marks still set; otherwise the running m_nMiss counter is used.
	/// </summary>
	public override int Miss()
	{
		int miss = 0;
		if (m_bBsValid)
		{
			for (int i = 0; i < m_strText.Length; i++)
			{
				if (m_nCheck[i] == MISS)
				{
					miss++;
				}
			}
		}
		else
		{
			miss = m_nMiss;
		}
		return miss;
	}
	public override void Reset(string str)
	{
		base.Reset(string.Empty);
		InitString(str);
		for (int i = 0; i < 128; i++)
		{
			m_nCheck[i] = YET;
		}
		m_nArea = 0;
		m_nPart = 0;
		m_nChange = 0;
	}
	public override void InitString(string str)
	{
		m_strText = str;
		m_Input[0].text = m_strText;
		RefreshInput();
	}
	/// <summary>
	/// Same repeat rule as Reaction: a fresh press passes at once, then the key must be held 0.5
	/// seconds before repeating, at most once per 0.04 seconds. Releasing the key clears the hold
	/// time.
	/// </summary>
	public bool IsBS()
	{
		if (Input.GetKeyUp(KeyCode.Backspace))
		{
			m_fBsPushTime = 0f;
		}
		if (Input.GetKey(KeyCode.Backspace))
		{
			if (m_bBsValid == false) return false;
			if (Time.time - m_fBsPushTime < 0.5f || Time.time - m_fBsTime < 0.04f)
			{
				return false;
			}
			if (Input.GetKeyDown(KeyCode.Backspace))
			{
				m_fBsPushTime = Time.time;
			}
			m_fBsTime = Time.time;
			return true;
		}
		return false;
	}
	public void SetBSTime( TypePart part )
	{
		m_fBsPushTime = part.m_fBsPushTime;
		m_fBsTime = part.m_fBsTime;
	}
	public int Reaction()
	{
		m_nChange = 0;
		bool keydown = false;
		// When m_Touch reports the expected key as pressed, the press counts as that character and
		// Backspace is ignored this frame.
		if (m_Touch.IsKeyDown(m_strText[m_nNow]))
		{
			keydown = true;
		}
		// BSキー
		if (Input.GetKeyUp(KeyCode.Backspace))
		{
			m_fBsPushTime = 0f;
		}
		if (Input.GetKey(KeyCode.Backspace) && !keydown)
		{
			if (m_bBsValid == false) return IDLE;
			if (Time.time - m_fBsPushTime < 0.5f || Time.time - m_fBsTime < 0.04f)
			{
				return IDLE;
			}
			if (Input.GetKeyDown(KeyCode.Backspace))
			{
				m_fBsPushTime = Time.time;
			}
			m_fBsTime = Time.time;

			m_nBsCount++;
			if (m_nNow == 0)
			{
				return BACK;
			}
			m_nNow--;
			m_nPart--;
			// Stepping back past the start of a part moves to the previous part, re-reads its
			// spelling and lands on its last character.
			if (m_nPart < 0)
			{
				m_nArea--;
				GetRomeArea();
				m_nPart = m_sbArea.Length - 1;
			}
			m_nCheck[m_nNow] = YET;
			m_strInputTbl[m_nNow] = string.Empty;
			RefreshInput();
			return NORMAL;	// ONE MORE
		}

		// 文字取得
		char c;
		if (keydown)
		{
			c = m_strText[m_nNow];
		}
		else
		{
			if (m_bRomeMode)
			{
				if (Input.inputString.Length == 0)
				{
					return IDLE;
				}
				c = Input.inputString[0];
				c = char.ToLower(c);
				if (C.IsPrint(c) == false)
				{
					return IDLE;
				}
			}
			else
			{
				if (KeyDownWo() == false)
				{
					if (Input.inputString.Length == 0)
					{
						return IDLE;
					}
					c = Input.inputString[0];
					c = char.ToLower(c);
					c = GetKanaChar(c, m_strText[m_nNow]);
					if (c == 0x00)
					{
						return IDLE;
					}
				}
				else
				{
					c = 'ｦ';
				}
			}
		}
		m_bAutoN = false;
		m_bAutoNStep = false;
		GetRomeArea();

		// ミスも含めた入力数
		if (m_bBsValid == false)
		{
			m_nHit++;
		}

		// 入力判定
		bool hit = false;
		if (c == m_strText[m_nNow])
		{
			hit = true;
			m_nCheck[m_nNow] = OK;
			if (m_Mode == MODE.MODE2 && !m_Touch.IsSpeedTest())
			{
				m_Touch.PlaySE(1);
			}
		}
		else if (IsAutoModify(c))
		{
			hit = true;
			int old_length = m_strText.Length;
			CreateText();
			m_nChange = m_strText.Length - old_length;
			GetRomeArea();
			if (m_bAutoNStep == false)
			{
				m_nCheck[m_nNow] = OK;
				if (m_Mode == MODE.MODE2 && !m_Touch.IsSpeedTest())
				{
					m_Touch.PlaySE(1);
				}
			}
			else
			{
				// When the match came from the next access, this cancels the advance below, so the
				// position and its mark stay unchanged.
				m_nNow--;
			}
		}
		else
		{
			m_nCheck[m_nNow] = MISS;
			if (m_bBsValid == false)
			{
				m_nMiss++;
			}
			if (m_Mode == MODE.MODE2)
			{
				m_strInputTbl[m_nNow] = "<color=red>" + m_strText[m_nNow] + "</color>";
			}
			m_Touch.PlaySE(2);
		}

		// With Backspace allowed, the position moves on even after a miss, leaving the error to be
		// erased; without it, only a hit advances.
		if (m_bBsValid || hit)
		{
			m_nNow++;
		}
		RefreshInput();
		if (m_bBsValid == false && hit == false)
		{
			return IDLE;
		}

		// ROMEKANA
		m_nPart++;
		if (m_nPart >= m_sbArea.Length)
		{
			m_nArea++;
			m_nPart = 0;
		}
		if (m_bAutoN)
		{
			// 子音を足す
			m_nPart++;
		}
		if (m_nNow >= m_strText.Length)
		{
			return NEXT;
		}
		return NORMAL;
	}
	/// <summary>
	/// In MODE1, typed characters are wrapped in one color tag per run of equal marks: lime (blue
	/// at speed) for OK and red for MISS. So marks OK, OK, MISS over "abc" give
	/// "&lt;color=lime&gt;ab&lt;/color&gt;&lt;color=red&gt;c&lt;/color&gt;". In the other mode the
	/// typed prefix is blue and a marked current character shows its stored text. Untyped text is
	/// hidden when m_bErasePart is set. Each bar then gets the whole text with the current
	/// character replaced by a colored underscore.
	/// </summary>
	void RefreshInput()
	{
		m_sbInput.Length = 0;
		if (m_Mode == MODE.MODE1)
		{
			int old_check = YET;
			for (int i = 0; i < m_nNow; i++)
			{
				// １つ前の色替え
				if (old_check != m_nCheck[i])
				{
					if (old_check != YET)
					{
						m_sbInput.Append("</color>");
					}
					if (m_nCheck[i] == OK)
					{
						if (m_bSpeed == false)
						{
							m_sbInput.Append("<color=lime>");
						}
						else
						{
							m_sbInput.Append("<color=blue>");
						}
					}
					if (m_nCheck[i] == MISS)
					{
						m_sbInput.Append("<color=red>");
					}
					old_check = m_nCheck[i];
					// now は更新しない。
				}
				m_sbInput.Append(m_strText[i]);
			}
			if (old_check != YET)
			{
				m_sbInput.Append("</color>");
			}
			if (m_bErasePart == false)
			{
				for (int i = m_nNow; i < m_strText.Length; i++)
				{
					m_sbInput.Append(m_strText[i]);
				}
			}
		}
		else
		{
			if (0 < m_nNow)
			{
				m_sbInput.Append("<color=blue>");
				for (int i = 0; i < m_nNow; i++)
				{
					m_sbInput.Append(m_strText[i]);
				}
				m_sbInput.Append("</color>");
			}
			if (m_bErasePart == false)
			{
				if (m_nNow < m_strText.Length)
				{
					if (m_nCheck[m_nNow] == YET)
					{
						m_sbInput.Append(m_strText[m_nNow]);
					}
					else
					{
						m_sbInput.Append(m_strInputTbl[m_nNow]);
					}
				}
				for (int i = m_nNow + 1; i < m_strText.Length; i++)
				{
					m_sbInput.Append(m_strText[i]);
				}
			}
		}
		m_Input[0].text = m_sbInput.ToString();

		// バー
		m_sbInput.Length = 0;
		m_sbInput.Append(m_strText);
		if (m_nNow < m_strText.Length)
		{
			m_sbInput.Remove(m_nNow, 1);
			if (m_bSpeed == false)
			{
				m_sbInput.Insert(m_nNow, "<color=cyan>_</color>");
			}
			else
			{
				m_sbInput.Insert(m_nNow, "<color=blue>_</color>");
			}
		}
		for (int i = 0; i < 3; i++)
		{
			if (m_Bar[i] != null)
			{
				m_Bar[i].text = m_sbInput.ToString();
			}
		}
	}
	/// <summary>
	/// Ids of 5000 and above repeat their variant's first character, so a variant "ka" becomes
	/// "kka". When the access has no part at this index, the area is just the current text
	/// character.
	/// </summary>
	void GetRomeArea()
	{
		int part_id = m_TypeRome.GetPartID(m_nAccess, m_nArea);
		m_sbArea.Length = 0;
		if (0 <= part_id)
		{
			if (part_id < 5000)
			{
				m_sbArea.Append(m_TypeRome.GetRome(part_id, m_nRomePart[m_nArea]));
			}
			else
			{
				string str = m_TypeRome.GetRome(part_id - 5000, m_nRomePart[m_nArea]);
				m_sbArea.Append(str[0]);
				m_sbArea.Append(str);
			}
		}
		else
		{
			// カタカナ終了時
			m_sbArea.Append(m_strText[m_nNow]);
		}
	}
	/// <summary>
	/// Applies only in rome mode and only when the current part exists; with Backspace allowed, it
	/// also requires that no earlier position is still marked MISS. When c fits another variant, it
	/// returns true and changes m_nRomePart.
	/// </summary>
	bool IsAutoModify(char c)
	{
		if (m_bRomeMode == false) return false;

		// 対応するパーツが存在しない場合補正しない
		int part_id = m_TypeRome.GetPartID(m_nAccess, m_nArea);
		if (part_id == -1)
		{
			return false;
		}
		bool match = false;
		if (m_bBsValid)
		{
			for (int i = 0; i < m_nNow; i++)
			{
				if (m_nCheck[i] == MISS)
				{
					return false;
				}
			}
		}
		// [ン]の場合
		if (part_id == 125 && m_nPart == 1 && m_nRomePart[m_nArea] == 0)
		{
			bool bNextLine = false;
			int part_id_n = m_TypeRome.GetPartID(m_nAccess, m_nArea + 1);
			if (part_id_n == -1)
			{
				part_id_n = m_TypeRome.GetPartID(m_nAccess + 1, 0);
				bNextLine = true;
			}
			if (part_id_n == -1) return false;
			if ((part_id_n < 0 || part_id_n >= 5)
				&& (part_id_n < 60 || part_id_n >= 70)
				&& (part_id_n < 100 || part_id_n >= 105))
			{
				for (int i = 0; i < 3; i++)
				{
					string str = m_TypeRome.GetRome(part_id_n, i);
					if (str == null) continue;
					if (c == str[0])
					{
						match = true;
						m_nRomePart[m_nArea] = 1;	// 子音をいれる
						m_bAutoN = true;
						if (bNextLine)
						{
							m_bAutoNStep = true;
						}
						break;
					}
				}
			}
		}
		else
		{
			// A variant fits when it is longer than m_nPart, agrees with the current spelling up
			// to m_nPart, and has c next. For example, if the current spelling is "si" after
			// typing "s", a variant "shi" accepts 'h'. The first fitting variant wins.
			for (int i = 0; i < 3; i++)
			{
				m_sbArea2.Length = 0;
				if (part_id < 5000)
				{
					string str = m_TypeRome.GetRome(part_id, i);
					if (str == null) continue;
					m_sbArea2.Append(str);
				}
				else
				{
					string str = m_TypeRome.GetRome(part_id - 5000, i);
					if (str == null) continue;

					m_sbArea2.Append(str[0]);
					m_sbArea2.Append(str);
				}
				if (m_nPart >= m_sbArea2.Length)
				{
					continue;
				}
				int j = 0;
				for (; j < m_nPart; j++)
				{
					if (m_sbArea[j] != m_sbArea2[j])
						break;
				}
				if (j < m_nPart) continue;

				char c1 = m_sbArea2[m_nPart];
				if (c == c1)
				{
					match = true;
					m_nRomePart[m_nArea] = i;
					break;
				}
			}
		}
		return match;
	}
	void CreateText()
	{
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < 5; i++)
		{
			int part_id = m_TypeRome.GetPartID(m_nAccess, i);
			if (part_id >= 0)
			{
				string str;
				if (part_id < 5000)
				{
					str = m_TypeRome.GetRome(part_id, m_nRomePart[i]);
					C.ASSERT(str != null);
					sb.Append(str);
				}
				else
				{
					str = m_TypeRome.GetRome(part_id - 5000, m_nRomePart[i]);
					C.ASSERT(str != null);
					sb.Append(str[0]);
					sb.Append(str);
				}
			}
			else
			{
				break;
			}
		}
		m_strText = sb.ToString();
	}
	bool KeyDownWo()
	{
		if (m_bRomeMode)
			return false;
		if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
		{
			if (Input.GetKeyDown(KeyCode.Alpha0))
			{
				// を
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// A key equal to the expected character passes as is. Shift+E, Shift+Z and Backslash give
	/// fixed characters, and Backslash gives 'ｰ' only when that is expected. Other printable keys
	/// go through m_KanaData, and 0 means no mapping.
	/// </summary>
	char GetKanaChar(char c, char next)
	{
		if (c == next)
		{
			return c;
		}
		if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
		{
			if (Input.GetKeyDown(KeyCode.E))
			{
				// ぃ
				return 'ｨ';
			}
			else
			if (Input.GetKeyDown(KeyCode.Z))
			{
				// っ
				return 'ｯ';
			}
		}
		else
		{
			if (Input.GetKeyDown(KeyCode.Backslash))
			{
				// ー
				if (next == 'ｰ')
				{
					return 'ｰ';
				}
				return 'ﾛ';
			}
		}
		if (C.IsPrint(c) == false)
		{
			return (char)0x00;
		}
		char ret;
		if (m_KanaData.TryGetValue(c, out ret))
		{
			return m_KanaData[c];
		}
		return (char)0x00;
	}
}
