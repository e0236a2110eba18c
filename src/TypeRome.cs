/*
 * Turns one Japanese line into chunks and feeds key presses to them in order. InitString strips an
 * optional "[genre]" and builds the display and reading strings. AddRun and FindPart cut the
 * reading into chunks, each either up to five kana parts or a run of other characters. Arm gives
 * the current chunk its TypePart when first reached, and Reaction moves m_nAccess forward on NEXT
 * or back through StepBack on BACK. DrawLine colours the text up to the last finished chunk.
 * FindPart and AddChunk read the tables given by SetKana, SetRome and SetRomeID, so those must be
 * set before InitString.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

// 日本語１行（ローマ字／かな入力）
// A line is "[genre]" (optional) then text; "{base|reading}" gives the reading of a kanji base.
// It splits into chunks of up to 5 kana parts (or a run of other characters), each typed by its own TypePart.
public class TypeRome : My.Type
{
	/// <summary>
	/// One typing unit: either kana part IDs whose spellings make up strText, or, with nID null, a
	/// lowercased run of other characters typed as they are.
	/// </summary>
	class Chunk
	{
		public int[] nID;		// パーツ番号（null: 文字そのまま）
		public string strText;	// 入力する文字列
		public int nPos;		// 表示の開始位置
		public int nEnd;		// 入力済みになる表示の位置
		public int nRead;		// 入力済みになる読みの位置
		/// <summary>
		/// Made by Arm when the chunk first becomes current and then kept, so stepping back into
		/// the chunk reuses its state.
		/// </summary>
		public TypePart part;
	}

	public Text m_Genre;
	Text m_InputPart;
	Text[] m_PartBar = new Text[3];
	List<Chunk> m_Chunk = new List<Chunk>();
	/// <summary>
	/// Index of the chunk being typed; it stays on the last chunk once m_bEnd is set.
	/// </summary>
	int m_nAccess;
	/// <summary>
	/// Total keys for the line: the sum of chunk text lengths, kept in step by Reaction with each
	/// part's Change.
	/// </summary>
	int m_nCount;
	/// <summary>
	/// Set when the last chunk reports NEXT; Reaction ignores input until LastStep clears it.
	/// </summary>
	bool m_bEnd;
	bool m_bMiddle = true;
	bool m_bNormal = true;
	StringBuilder m_sbDisp = new StringBuilder();
	StringBuilder m_sbRead = new StringBuilder();
	string m_strDisp = string.Empty;
	string m_strRead = string.Empty;
	/// <summary>
	/// Chosen spelling index for each part ID, passed to GetRome as its second argument.
	/// </summary>
	int[] m_nRomeID;
	string[][] m_strRome;
	string[] m_strKana;
	/// <summary>
	/// Maps the hiragana form of each kana string to its index; if two entries share a key, the
	/// later index wins.
	/// </summary>
	Dictionary<string, int> m_KanaID = new Dictionary<string, int>();
	Dictionary<char, char> m_KanaData;
	string[] m_strLine;

	public bool Middle { get { return m_bMiddle; } set { m_bMiddle = value; } }
	// false: 解析と打鍵数のみ
	public bool Normal { get { return m_bNormal; } set { m_bNormal = value; } }

	/// <summary>
	/// Keeps up to three bar texts; missing ones are null, which EraseTop skips.
	/// </summary>
	public void SetPartInput(Text inputPart, Text[] bar)
	{
		m_InputPart = inputPart;
		for (int i = 0; i < 3; i++)
		{
			m_PartBar[i] = i < bar.Length ? bar[i] : null;
		}
	}
	public void SetRomeID(int[] nRomeID) { m_nRomeID = nRomeID; }
	public void SetRome(string[][] strRome) { m_strRome = strRome; }
	public void SetKana(string[] strKana)
	{
		m_strKana = strKana;
		m_KanaID.Clear();
		for (int i = 0; i < strKana.Length; i++)
		{
			if (strKana[i] != null)
			{
				// The key goes through ToHira, so katakana or half-width kana in a line match the
				// same part.
				m_KanaID[ToHira(strKana[i])] = i;
			}
		}
	}
	public void SetKanaData(Dictionary<char, char> d) { m_KanaData = d; }
	// Reset("")で選ぶ文
	public void SetMiddleFile(string[] strLine) { m_strLine = strLine; }

	// 半角カナ・カタカナをひらがなに
	public static string ToHira(string str)
	{
		// NFKC turns half-width katakana into full-width first, so the range check below covers
		// both forms.
		StringBuilder sb = new StringBuilder(str.Normalize(NormalizationForm.FormKC));
		for (int i = 0; i < sb.Length; i++)
		{
			if (sb[i] >= 'ァ' && sb[i] <= 'ヴ')
			{
				// Full-width katakana sits 0x60 above hiragana, e.g. カ U+30AB becomes か U+304B.
				sb[i] = (char)(sb[i] - 0x60);
			}
		}
		return sb.ToString();
	}

	/// <summary>
	/// Returns -1 when either index is out of range or the chunk is a plain-text run.
	/// </summary>
	public int GetPartID(int nAccess, int nArea)
	{
		if (nAccess < 0 || nAccess >= m_Chunk.Count)
		{
			return -1;
		}
		int[] id = m_Chunk[nAccess].nID;
		if (id == null || nArea < 0 || nArea >= id.Length)
		{
			return -1;
		}
		return id[nArea];
	}
	// 5000以上は「っ」付き（同じ綴りを返す）
	public string GetRome(int nPartID, int nIndex)
	{
		// IDs of 5000 and above share the plain entry's spellings; AddChunk adds the doubled
		// consonant itself.
		string[] str = m_strRome[nPartID % 5000];
		if (str == null || nIndex >= str.Length)
		{
			return null;
		}
		return str[nIndex];
	}

	public override void Reset(string str)
	{
		m_fStartTime = m_fInputTime = m_fPassTime = 0;
		// An empty line picks a random one from SetMiddleFile's list; the int form of Random.Range
		// excludes the upper bound.
		if (str.Length == 0 && m_strLine != null)
		{
			str = m_strLine[Random.Range(0, m_strLine.Length)];
		}
		InitString(str);
	}
	public override void InitString(string str)
	{
		m_Chunk.Clear();
		m_sbDisp.Length = 0;
		m_sbRead.Length = 0;
		m_nAccess = 0;
		m_nCount = 0;
		m_nBsCount = 0;
		m_bEnd = false;
		string strGenre = string.Empty;
		int n = str.IndexOf(']');
		// The genre is taken only when the line starts with '[' and a ']' follows, e.g. "[動物]ねこ"
		// gives genre 動物 and text ねこ.
		if (str.StartsWith("[") && n > 0)
		{
			strGenre = str.Substring(1, n - 1);
			str = str.Substring(n + 1);
		}
		int i = 0;
		while (i < str.Length)
		{
			// Plain runs and "{base|reading}" groups take turns, e.g. "{猫|ねこ}だ" adds the reading
			// ねこ shown as 猫, then だ shown as itself.
			int j = str.IndexOf('{', i);
			if (j < 0)
			{
				j = str.Length;
			}
			if (j > i)
			{
				AddRun(str.Substring(i, j - i), null);
			}
			if (j < str.Length)
			{
				// The base lies between '{' and the next '|', and the reading lies between that
				// '|' and the next '}'.
				int k = str.IndexOf('|', j);
				int l = str.IndexOf('}', k);
				AddRun(str.Substring(k + 1, l - k - 1), str.Substring(j + 1, k - j - 1));
				j = l + 1;
			}
			i = j;
		}
		m_strDisp = m_sbDisp.ToString();
		m_strRead = m_sbRead.ToString();
		// Non-normal mode stops here, once m_nCount is known, without making parts or touching the
		// UI.
		if (!m_bNormal)
		{
			return;
		}
		if (m_Genre != null)
		{
			m_Genre.text = strGenre;
		}
		// A line with no chunks has nothing to arm, so the shared input texts are cleared.
		if (m_Chunk.Count > 0)
		{
			Arm();
		}
		else
		{
			EraseTop();
		}
		DrawLine();
	}
	// 読み s（strBase: 漢字、null: s をそのまま表示）
	void AddRun(string s, string strBase)
	{
		int nDisp = m_sbDisp.Length;
		int nRead = m_sbRead.Length;
		int nFirst = m_Chunk.Count;
		m_sbDisp.Append(strBase ?? s);
		m_sbRead.Append(s);
		string h = ToHira(s);
		List<int> id = new List<int>();
		StringBuilder sb = new StringBuilder();
		int nStart = 0;
		int i = 0;
		while (true)
		{
			int n = 1;
			// nID is -1 at the end of h, and i == h.Length then forces the final flush below.
			int nID = i < h.Length ? FindPart(h, i, out n) : -1;
			// 種類が変わる、5パーツたまる、終わりで区切る
			if (i == h.Length || (id.Count > 0 && (nID < 0 || id.Count == 5)) || (sb.Length > 0 && nID >= 0))
			{
				// Skips the empty flush at the start. A chunk holds either kana parts or a text
				// run, never both; with six kana parts in a row, the first five make one chunk.
				if (i > nStart)
				{
					// Plain text colours its own span; under a kanji base every chunk starts and
					// ends at the base's start, so none of the base is coloured early.
					AddChunk(id, sb.ToString(), strBase == null ? nDisp + nStart : nDisp, strBase == null ? nDisp + i : nDisp, nRead + i);
				}
				id.Clear();
				sb.Length = 0;
				nStart = i;
			}
			if (i == h.Length)
			{
				break;
			}
			if (nID < 0)
			{
				sb.Append(char.ToLower(h[i]));
			}
			else
			{
				id.Add(nID);
			}
			// n is 2 for a two-kana match or for a っ merged into the next part, so i skips past
			// all of them.
			i += n;
		}
		// Only the last chunk of a base completes the kanji, e.g. {漢字|かんじ} at display 0 gives that
		// chunk nEnd 2 and the earlier chunks 0.
		if (strBase != null && m_Chunk.Count > nFirst)
		{
			m_Chunk[m_Chunk.Count - 1].nEnd = nDisp + strBase.Length;
		}
	}
	void AddChunk(List<int> id, string strText, int nPos, int nEnd, int nRead)
	{
		Chunk c = new Chunk();
		c.nPos = nPos;
		c.nEnd = nEnd;
		c.nRead = nRead;
		StringBuilder sb = new StringBuilder(strText);
		if (id.Count > 0)
		{
			c.nID = id.ToArray();
			foreach (int n in c.nID)
			{
				int k = n % 5000;
				string str = m_bRomeMode ? GetRome(k, m_nRomeID[k]) : m_strKana[k];
				if (n >= 5000)
				{
					// A part merged with っ doubles its first letter in romaji mode, so a part
					// spelled "ka" gives "kka"; kana mode prefixes ｯ instead.
					sb.Append(m_bRomeMode ? str[0] : 'ｯ');
				}
				sb.Append(str);
			}
		}
		c.strText = sb.ToString();
		m_nCount += c.strText.Length;
		m_Chunk.Add(c);
	}
	// 長い一致から。子音で始まるパーツの前の「っ」は id + 5000
	int FindPart(string h, int i, out int n)
	{
		int nID;
		n = 2;
		if (i + 2 > h.Length || !m_KanaID.TryGetValue(h.Substring(i, 2), out nID))
		{
			n = 1;
			if (!m_KanaID.TryGetValue(h.Substring(i, 1), out nID))
			{
				return -1;
			}
		}
		// A っ before a consonant-only part joins it: n becomes 1 plus that part's length, and 5000
		// is added to the ID. A following っ, already over 5000, is not merged.
		if (h[i] == 'っ' && i + 1 < h.Length)
		{
			int n2;
			int nNext = FindPart(h, i + 1, out n2);
			if (nNext >= 0 && nNext < 5000 && IsConsonant(nNext))
			{
				n += n2;
				return nNext + 5000;
			}
		}
		return nID;
	}
	/// <summary>
	/// True only when every spelling starts with a lowercase letter other than a, i, u, e, o or n.
	/// </summary>
	bool IsConsonant(int nID)
	{
		foreach (string str in m_strRome[nID])
		{
			if (str[0] < 'a' || str[0] > 'z' || "aiueon".IndexOf(str[0]) >= 0)
			{
				return false;
			}
		}
		return true;
	}

	// 現在のまとまりの入力部分を用意する
	void Arm()
	{
		Chunk c = m_Chunk[m_nAccess];
		// The new part copies this line's current options, shared input text and bars before Reset
		// loads the chunk's keys.
		if (c.part == null)
		{
			c.part = new TypePart();
			c.part.SetTypeRome(this);
			c.part.SetTouch(m_Touch);
			c.part.SetRomeID(m_nRomeID);
			c.part.SetKanaData(m_KanaData);
			c.part.SetRomeMode(m_bRomeMode);
			c.part.BsValid(m_bBsValid);
			c.part.SetMode(m_Mode);
			c.part.Speed(m_bSpeed);
			c.part.m_Input[0] = m_InputPart;
			c.part.m_Bar = m_PartBar;
			c.part.SetInputRT();
			c.part.SetAccess(m_nAccess);
			c.part.Reset(c.strText);
		}
		c.part.ErasePart(m_bErasePart);
		SetInputPos();
	}
	public void SetInputPos()
	{
		if (m_Chunk.Count == 0)
		{
			return;
		}
		TypePart part = m_Chunk[m_nAccess].part;
		part.ResetInputRT();
		float x = 0;
		// Offset of the chunk: Latin-1 and half-width katakana count half a cell, others a full
		// cell. E.g. "ab漢" before nPos 3 gives 2, which moves the part 60 in MODE1 or 120
		// otherwise.
		for (int i = 0; i < m_Chunk[m_nAccess].nPos; i++)
		{
			x += (m_strDisp[i] < 0x100 || (m_strDisp[i] >= 0xff61 && m_strDisp[i] <= 0xff9f)) ? 0.5f : 1.0f;
		}
		part.Move(x * (m_Mode == MODE.MODE1 ? 30 : 60));
	}
	void DrawLine()
	{
		// Number of finished chunks; once the line has ended, all of them count.
		int n = m_bEnd ? m_Chunk.Count : m_nAccess;
		string col = (m_bSpeed || m_Mode != MODE.MODE1) ? "blue" : "lime";
		m_Text.text = Tint(m_strDisp, n > 0 ? m_Chunk[n - 1].nEnd : 0, col);
		if (m_Input.Length > 0 && m_Input[0] != null)
		{
			// The reading line shows only with ruby on and when some base differs from its
			// reading.
			m_Input[0].text = (m_bRuby && m_strRead != m_strDisp) ? Tint(m_strRead, n > 0 ? m_Chunk[n - 1].nRead : 0, col) : string.Empty;
		}
	}
	string Tint(string str, int n, string col)
	{
		if (n == 0)
		{
			return str;
		}
		// E.g. ("ねこ", 1, "lime") gives "<color=lime>ね</color>こ".
		return "<color=" + col + ">" + str.Substring(0, n) + "</color>" + str.Substring(n);
	}
	// 入力済みのまとまりの最後の１打を戻す
	void StepBack()
	{
		TypePart part = m_Chunk[m_nAccess].part;
		StringBuilder sb = new StringBuilder();
		// Rebuilds the chunk's full key string by reading each position through SetNow and
		// NowChar.
		for (int i = 0; i < part.GetCount(); i++)
		{
			part.SetNow(i);
			sb.Append(part.NowChar());
		}
		// ンを n で終えたまとまりは、次の子音の分だけ位置が１つ先にある
		int nBack = part.IsAutoNStep() ? 2 : 1;
		// Puts the cursor nBack - 1 places past the end, which is why two sentinels are appended.
		part.SetNow(sb.Length + nBack - 1);
		// TypePart's own backspace handling does it once sentinels stand at the end
		part.InitString(sb.ToString() + "\0\0");
		for (int i = 0; i < nBack; i++)
		{
			part.SetBSTime(new TypePart());
			part.Reaction();
		}
		// For a press arriving through Reaction, the part counts nBack, Reaction takes one off and
		// this takes nBack - 1 off, so with nBack 2 the net is 1 + 2 - 1 - 1 = 1.
		m_nBsCount -= nBack - 1;
		// Restores the text without sentinels once the cursor is placed.
		part.InitString(sb.ToString());
		SetInputPos();
		DrawLine();
	}

	public override void ErasePart(bool flag)
	{
		m_bErasePart = flag;
		if (m_Chunk.Count > 0)
		{
			m_Chunk[m_nAccess].part.ErasePart(flag);
		}
	}
	public override void Ruby(bool flag)
	{
		m_bRuby = flag;
		DrawLine();
	}
	public void EraseTop()
	{
		if (m_InputPart != null)
		{
			m_InputPart.text = string.Empty;
		}
		for (int i = 0; i < 3; i++)
		{
			if (m_PartBar[i] != null)
			{
				m_PartBar[i].text = string.Empty;
			}
		}
	}
	public void ShowTop()
	{
		if (m_Chunk.Count > 0)
		{
			m_Chunk[m_nAccess].part.ErasePart(m_bErasePart);
		}
	}
	public override bool IsTop()
	{
		return m_Chunk.Count == 0 || (m_nAccess == 0 && m_Chunk[0].part.GetPassCount() == 0);
	}
	public bool IsBS()
	{
		return m_Chunk.Count > 0 && m_Chunk[m_nAccess].part.IsBS();
	}
	/// <summary>
	/// Passes the backspace timing of another line's current part to this line's current part.
	/// </summary>
	public void SetBSTime(TypeRome rome)
	{
		if (m_Chunk.Count > 0 && rome.m_Chunk.Count > 0)
		{
			m_Chunk[m_nAccess].part.SetBSTime(rome.m_Chunk[rome.m_nAccess].part);
		}
	}
	// 次の行の先頭からBSで戻ったとき
	public void LastStep()
	{
		if (m_Chunk.Count == 0)
		{
			return;
		}
		// m_nAccess is still on the last chunk, because the final NEXT does not advance it.
		m_bEnd = false;
		StepBack();
	}
	public override char NowChar()
	{
		return m_Chunk[m_nAccess].part.NowChar();
	}
	public override int GetCount()
	{
		return m_nCount;
	}
	public override int GetPassCount()
	{
		int n = 0;
		// Finished chunks count in full; the current one counts only as far as it is typed.
		for (int i = 0; i <= m_nAccess && i < m_Chunk.Count; i++)
		{
			n += i < m_nAccess ? m_Chunk[i].part.GetCount() : m_Chunk[i].part.GetPassCount();
		}
		return n;
	}
	// 残っているミス打鍵（BS無効ならミスした打鍵の総数）
	public override int Miss()
	{
		int n = 0;
		foreach (Chunk c in m_Chunk)
		{
			if (c.part != null)
			{
				n += c.part.Miss();
			}
		}
		return n;
	}
	public int MissDot()
	{
		return Miss();
	}
	public override int BsCount()
	{
		// Starts from the line's own correction, which Reaction and StepBack lower to cancel
		// double-counted backspaces.
		int n = m_nBsCount;
		foreach (Chunk c in m_Chunk)
		{
			if (c.part != null)
			{
				n += c.part.BsCount();
			}
		}
		return n;
	}

	// 行が終わったらfalse
	public bool Reaction()
	{
		if (m_Chunk.Count == 0 || m_bEnd)
		{
			return false;
		}
		TypePart part = m_Chunk[m_nAccess].part;
		int nRet = part.Reaction();
		m_nCount += part.Change;
		if (nRet == TypePart.BACK)
		{
			// the part counted this press; StepBack counts it again, or it removed nothing
			m_nBsCount--;
			// On the first chunk there is no earlier chunk to step back into.
			if (m_nAccess == 0)
			{
				return true;
			}
			// The previous chunk's part already exists, so StepBack works on it without Arm.
			m_nAccess--;
			StepBack();
			m_Chunk[m_nAccess].part.SetBSTime(part);
		}
		if (nRet == TypePart.NEXT)
		{
			// The last chunk ends the line, and m_nAccess stays on it for LastStep.
			if (m_nAccess == m_Chunk.Count - 1)
			{
				m_bEnd = true;
				DrawLine();
				return false;
			}
			m_nAccess++;
			Arm();
			m_Chunk[m_nAccess].part.SetBSTime(part);
			// ンを n で終えたキーは次のまとまりの最初のキー
			if (part.IsAutoNStep())
			{
				// The recursive call lets the newly armed part handle the same key press.
				return Reaction();
			}
		}
		// IDLE means no key was handled, so nothing is redrawn and the idle timer keeps running.
		if (nRet != TypePart.IDLE)
		{
			DrawLine();
			if (m_bMiddle)
			{
				m_fInputTime = Time.time;
				m_Keyboard.StopEffect();
				m_Keyboard.SetEffectPos(NowChar());
			}
		}
		return true;
	}
	public override bool Update()
	{
		// 一定時間押していないとき
		if (m_bMiddle && m_fInputTime != 0 && Time.time - m_fInputTime > 2 && !m_Keyboard.IsEffect())
		{
			// Starts the keyboard hint after more than two seconds without a handled key, unless
			// it is already running.
			m_Keyboard.StartEffect();
		}
		// The clock starts on the first printable character or the 0 key.
		if (m_fStartTime == 0 && ((Input.inputString.Length > 0 && C.IsPrint(Input.inputString[0])) || Input.GetKeyDown(KeyCode.Alpha0)))
		{
			m_fStartTime = m_fInputTime = Time.time;
		}
		if (Reaction())
		{
			return true;
		}
		// Reached only when the line is finished or has no chunks; it stores the elapsed time and
		// stops the hint.
		m_fPassTime = GetTime();
		m_fInputTime = 0;
		End();
		return false;
	}
	public override void End()
	{
		if (m_bMiddle)
		{
			m_Keyboard.StopEffect();
		}
	}
}
