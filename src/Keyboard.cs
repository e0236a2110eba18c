/*
 * Draws an on-screen key layout and manages its display. It lights the key and Shift for the next
 * character, marks a missed key in red and runs a flashing effect at a chosen key. Start reverses
 * Touch's kana key map, builds one Image and Button per key at its computed position, then sets
 * m_bStart. The other calls find keys through FindKey, which maps kana and shifted symbols to a
 * base key index. Each button click hands its index to Touch.TouchKey.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//---------------------------------------------
//  画面のキーボード（JIS 配列）
//---------------------------------------------
public class Keyboard : MonoBehaviour {
	const float KEY_SIZE    = 60.0f;

	//  キー配列と指（CatType と同じ並び。47 は「ろ」のキー）
	static readonly string[] s_strKey = {
		"1", "2", "3", "4", "5", "6", "7", "8", "9", "0", "-", "^", "\\",
		"Q", "W", "E", "R", "T", "Y", "U", "I", "O", "P", "@", "[",
		"A", "S", "D", "F", "G", "H", "J", "K", "L", ";", ":", "]",
		"Z", "X", "C", "V", "B", "N", "M", ",", ".", "/", "_", " ",
		"SHIFT", "SHIFT"
	};
	/// <summary>
	/// Finger number per key, in the same order as s_strKey; GetFinger caps it at 7.
	/// </summary>
	static readonly int[] s_nFinger = {
		0, 1, 2, 3, 3, 4, 4, 5, 6, 7, 8, 8, 8,
		0, 1, 2, 3, 3, 4, 4, 5, 6, 7, 8, 8,
		0, 1, 2, 3, 3, 4, 4, 5, 6, 7, 8, 8,
		0, 1, 2, 3, 3, 4, 4, 5, 6, 7, 8, 8,
		8, 8, 8
	};
	//  シフトで打つ文字と、そのキー
	const string SHIFT_CHAR = "!\"#$%&'()=~|`{+*}<>?ｨｯｦ";
	/// <summary>
	/// The two strings align by position: the character at index n of SHIFT_CHAR is typed with
	/// Shift on key SHIFT_BASE[n].
	/// </summary>
	const string SHIFT_BASE = "123456789-^\\@[;:],./EZ0";

	static readonly Color   NORMAL  = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	static readonly Color   FOCUS   = new Color(1.0f, 0.9f, 0.3f, 1.0f);
	static readonly Color   MISS    = new Color(1.0f, 0.2f, 0.2f, 1.0f);

	private KeyInfo[]   m_KeyInfo;
	private Image[]     m_Image;
	private Effect      m_Effect;
	private Touch       m_Touch;
	private Dictionary<char, char>  m_KanaKey;      //  半角カナ → キーの文字
	/// <summary>
	/// Key indices lit for focus, for Shift and for a miss; -1 means none.
	/// </summary>
	private int         m_nFocus    = -1;
	private int         m_nShift    = -1;
	private int         m_nMiss     = -1;
	/// <summary>
	/// While set, FocusKey lights nothing and StartEffect does nothing.
	/// </summary>
	private bool        m_bIdle;
	private bool        m_bStart;

	void Start()
	{
		//  かなのキー（Touch のかな配列を逆引き）
		m_KanaKey   = new Dictionary<char, char>();
		m_Touch     = GameObject.Find("Touch").GetComponent<Touch>();
		foreach (KeyValuePair<char, char> kv in m_Touch.GetKanaKey()) {
			// Touch maps a key character to a kana; the reverse map lets FindKey turn a kana back
			// into its key.
			m_KanaKey[kv.Value] = kv.Key;
		}
		// Set after the loop, so these two entries override whatever the map gave for those kana.
		m_KanaKey['ｰ']  = '\\';
		m_KanaKey['ﾛ']  = '_';

		m_KeyInfo   = new KeyInfo[s_strKey.Length];
		m_Image     = new Image[s_strKey.Length];
		for (int i = 0; i < s_strKey.Length; i++) {
			m_KeyInfo[i]        = new KeyInfo();
			m_KeyInfo[i].finger = s_nFinger[i];
			m_KeyInfo[i].pos    = KeyPos(i);

			GameObject key  = new GameObject("Key" + i);
			key.transform.SetParent(gameObject.transform, false);
			key.transform.localPosition = m_KeyInfo[i].pos;
			m_Image[i]      = key.AddComponent<Image>();
			// Copied per key so each listener passes its own index rather than the loop's final
			// value.
			int n           = i;
			key.AddComponent<Button>().onClick.AddListener(() => m_Touch.TouchKey(this, n));
		}

		//  ヒント／打鍵エフェクト（点滅）
		GameObject effect   = new GameObject("Effect");
		effect.transform.SetParent(gameObject.transform, false);
		effect.AddComponent<Image>();
		m_Effect            = effect.AddComponent<Effect>();
		m_Effect.time       = 0.05f;
		m_Effect.run_time   = 1.0f;
		m_bStart    = true;
	}

	//  キーの座標（段ごとに半キーずらす）
	Vector2 KeyPos(int i)
	{
		// Entry 48, the space, sits centred below the rows; entries 49 and 50, the two Shifts, sit
		// left and right on the bottom letter row.
		if (i == 48) {
			return new Vector2(0, -2.5f * KEY_SIZE);
		}
		if (i > 48) {
			return new Vector2((i == 49 ? -6.0f : 7.0f) * KEY_SIZE, -1.5f * KEY_SIZE);
		}
		// The top row has 13 keys and each later row 12, so later rows count from index 1: F,
		// index 28, is row 2, column 3, at ((3 - 6 + 1) * 60, (1.5 - 2) * 60) = (-120, -30).
		int row = (i < 13) ? 0 : (i - 1) / 12;
		int col = (i < 13) ? i : i - 1 - row * 12;
		return new Vector2((col - 6 + row * 0.5f) * KEY_SIZE, (1.5f - row) * KEY_SIZE);
	}

	//  文字を打つキーの番号（-1 はなし）
	int FindKey(char c, out bool bShift)
	{
		char key;
		// Lookup runs upper-case, then kana to key character, then shifted symbol to base key: '!'
		// becomes '1', index 0, with bShift true. An unknown character gives -1.
		c = Char.ToUpper(c);
		if (m_KanaKey.TryGetValue(c, out key)) {
			c = Char.ToUpper(key);
		}
		int n   = SHIFT_CHAR.IndexOf(c);
		bShift  = (n >= 0);
		if (bShift) {
			c   = SHIFT_BASE[n];
		}
		return Array.IndexOf(s_strKey, c.ToString());
	}

	//  キー n がその文字を打つキーか
	public bool IsKey(char c, int n)
	{
		bool bShift;
		return FindKey(c, out bShift) == n;
	}

	void Paint(int n)
	{
		if (n < 0) {
			return;
		}
		// Miss outranks focus, and focus or Shift outranks normal.
		m_Image[n].color = (n == m_nMiss) ? MISS : (n == m_nFocus || n == m_nShift) ? FOCUS : NORMAL;
	}

	//  キーの点灯（"" で消す）
	public void FocusKey(string key)
	{
		int nFocus  = m_nFocus;
		int nShift  = m_nShift;
		bool bShift = false;
		m_nFocus    = (key.Length == 0 || m_bIdle) ? -1 : FindKey(key[0], out bShift);
		//  シフトは反対の手
		m_nShift    = (m_nFocus >= 0 && bShift) ? (m_KeyInfo[m_nFocus].finger <= 3 ? 50 : 49) : -1;
		// The previous keys are repainted after the indices change, so they fall back to normal
		// unless still in use.
		Paint(nFocus);
		Paint(nShift);
		Paint(m_nFocus);
		Paint(m_nShift);
	}

	//  ミスしたキー（"" で消す）
	public void MissKey(string key)
	{
		bool bShift;
		int nMiss   = m_nMiss;
		m_nMiss     = (key.Length == 0) ? -1 : FindKey(key[0], out bShift);
		Paint(nMiss);
		Paint(m_nMiss);
	}

	//  指の番号 0-7（-1 は不明な文字）
	public int GetFinger(char c)
	{
		bool bShift;
		int n = FindKey(c, out bShift);
		if (n < 0) {
			return -1;
		}
		// Fingers above 7 are reported as 7.
		return Math.Min(m_KeyInfo[n].finger, 7);
	}

	public bool IsFocus()
	{
		return m_nFocus >= 0;
	}

	public bool IsStart()
	{
		return m_bStart;
	}

	public void StartEffect()
	{
		if (!m_bIdle) {
			m_Effect.Run();
		}
	}

	public void StopEffect()
	{
		m_Effect.Stop();
	}

	public bool IsEffect()
	{
		return m_Effect.IsRun();
	}

	public void SetEffectPos(char c)
	{
		bool bShift;
		int n = FindKey(c, out bShift);
		if (n >= 0) {
			m_Effect.SetPos(m_KeyInfo[n].pos);
		}
	}

	//  点灯とエフェクトを消す
	public void Reset()
	{
		// Before Start has run the images and effect do not exist, so nothing is reset.
		if (!m_bStart) {
			return;
		}
		FocusKey("");
		MissKey("");
		StopEffect();
	}

	//  スピードテスト用（キーの案内なし）
	public void SetIdle()
	{
		m_bIdle = true;
	}
}
