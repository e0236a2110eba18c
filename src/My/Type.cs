//=========================================================
// タイプ処理基底クラス（2018/04/17）
//=========================================================
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace My
{
	// タイプ処理の基底クラス
	public abstract class Type
	{
		// 定数
		// 各文字の判定
		protected const int YET = 0;
		/// <summary>
		/// YET, OK and MISS are the per-character judgement values; m_nCheck, sized to 128 in the
		/// constructor, is the per-character state array they describe.
		/// </summary>
		protected const int OK = 1;
		protected const int MISS = 2;
		// 各入力欄の文字数
		protected const int LENGTH = 9;

		//===============================
		// 外部宣言変数
		//===============================
		// テキスト
		public Text m_Text;
		/// <summary>
		/// Reset clears the text of each of these four input fields that is not null.
		/// </summary>
		public Text[] m_Input = new Text[4];
		public Text[] m_Bar = new Text[3];
		public Text m_Time;
		// ゲーム内のUIパーツ
		public Image[] m_Image;
		// モード
		public enum MODE
		{
			MODE1,
			MODE2,
			MODE3
		};

		// 外部から設定できる変数
		protected MODE m_Mode;
		protected Touch m_Touch;
		protected Keyboard m_Keyboard;
		// ページ
		protected PageAbstract m_Page;
		protected PageMiddle m_PageMiddle;
		// ローマ字入力か
		protected bool m_bRomeMode;
		// 入力英単語の位置
		protected int m_nLesson;	// Lesson
		protected int m_nStep;	// Step
		// 入力している場所
		protected int m_nNow;
		protected int m_nPre;
		// 表示したい文字
		protected string m_strText;
		// 入力欄
		protected StringBuilder m_sbInput;
		// ローマ字入力用バッファ
		protected string[] m_strInputTbl;
		// 入力間隔が長い箇所
		protected WeakInfo[] m_WeakInfo;
		// 各入力欄の状態
		public bool[] m_bInput = new bool[4];
		// 各入力欄の位置
		protected int[] m_nInput;
		// 欄の始めの位置
		protected int[] m_nSize;
		protected Size m_sizeGap;
		// 最初の文字の場所
		protected Point m_ptStart;
		protected Point m_ptNowPos; 
		protected Point m_ptPrePos; 
		// チェック状態
		protected int[] m_nCheck;
		// 入力文字が間違っている数
		protected int m_nMiss;
		protected int m_nHit;
		// バックスペース使用のカウント
		protected int m_nBsCount;
		// タイピング開始時間
		protected float m_fStartTime;
		protected float m_fInputTime;
		// 一番上に行くまでにかかった時間
		protected float m_fPassTime;
		/// <summary>
		/// 0 disables the hints in CheckDelay. 1 focuses the next key, and 2 also shows the finger
		/// first. SetWeakText also uses this value to raise the slow-key border.
		/// </summary>
		protected int m_nDelayFocus;
		// エフェクト
		protected Effect[] m_Effect = new Effect[2];
		// 文字色情報
		protected COLOR m_clrString;	// 文字色
		protected COLOR m_clrBoard;		// 枠線
		protected COLOR m_clrOK;		// 正解
		protected COLOR m_clrMISS;		// ミス
		// クリア条件
		protected int m_nCheckMiss;		// ミスの数
		protected bool m_bBsValid;		// バックスペースの使用
		protected int m_nCheckPer;		// 入力の精度
		// 移動中は色を真っ黒にするか
		protected bool m_bErasePart; 
		// ルビを表示するか
		protected bool m_bRuby;
		// タイピングの速さ表示を次の行でするか
		protected bool m_bSpeed;
		// 文字の重み
		protected int[] m_nWeight;
		// 文字
		protected Sprite[] m_sptAlpha;
		// バックスペース入力時間
		protected float m_fBsPushTime;
		protected float m_fBsTime;

		/// <summary>
		/// Reset empties this list along with the counters.
		/// </summary>
		protected List<char> m_PoolList = new List<char>();

		// 文字インデックス
		private Dictionary<string, int> m_CharPos = new Dictionary<string, int>();

		public Type()
		{
			// m_Image always gets LENGTH (9) slots, while the ROMAJI buffer and the check array
			// below are fixed at 128 entries each.
			m_Image = new Image[LENGTH];
			m_strText = string.Empty;
			m_sbInput = new StringBuilder();
			m_strInputTbl = new string[128];
			m_nCheck = new int[128];
			m_Mode = MODE.MODE1;
			m_Touch = null;
			m_Keyboard = null;
			m_Page = null;
			m_PageMiddle = null;
			m_bRomeMode = true;
			m_nLesson = 0;
			m_nStep = 0;
			m_nPre = m_nNow = 0;
			m_WeakInfo = null;
			m_nMiss = 0;
			m_nHit = 0;
			m_nBsCount = 0;
			m_fPassTime = 0;
			m_nDelayFocus = 0;
			m_clrString = new COLOR(192, 192, 192);
			m_clrBoard = new COLOR(0, 0, 128);
			m_clrOK = new COLOR(0, 255, 0);
			m_clrMISS = new COLOR(255, 0, 0);
			// Default clear rules allow up to 3 misses, permit backspace and expect 100 percent
			// accuracy. IsClear compares Miss() against m_nCheckMiss with <=.
			m_nCheckMiss = 3;
			m_bBsValid = true;
			m_nCheckPer = 100;
			m_bErasePart = false;

			// 自由文
			m_bRuby = true;
			m_bSpeed = false;

			// 文字配列
			string[] characters = {
				"!", "-", "+", "%", "=", "(", ")", "<", ">", ",", ".", "?", "[", "]", "@"
			};

			// Each symbol maps to its position 0 to 14. GetSprite adds 36 to that position, so the
			// symbols come after the 26 letters and 10 digits in m_sptAlpha. Add throws if a
			// symbol is listed twice.
			for (int i = 0; i < characters.Length; i++)
			{
				m_CharPos.Add(characters[i], i);
			}
		}
		// メンバ変数取得関数
		public int Lesson { get { return m_nLesson; } set { m_nLesson = value; } }
		public int Step { get { return m_nStep; } set { m_nStep = value; } }

		public MODE Mode { get { return m_Mode; } }

		public COLOR Color { get { return m_clrString; } set { m_clrString = value; } }
		public COLOR BoardColor { get { return m_clrBoard; } set { m_clrBoard = value; } }
		public COLOR OkColor { get { return m_clrOK; } set { m_clrOK = value; } }
		public COLOR MissColor { get { return m_clrMISS; } set { m_clrMISS = value; } }
		public int CheckMiss { get { return m_nCheckMiss; } set { m_nCheckMiss = value; } }
		public int CheckPer { get { return m_nCheckPer; } set { m_nCheckPer = value; } }
		// タイピングの種類別設定
		// ローマ字のモードはここで使用するか決める
		public virtual void SetRomeMode(bool flag) { m_bRomeMode = flag; }
		public virtual void SetDelayFocus(int nDelay) { m_nDelayFocus = nDelay; }
		// タッチ操作
		public virtual void SetTouch(Touch touch) { m_Touch = touch; }
		// キーボード操作
		public virtual void SetKeyboard(Keyboard k) { m_Keyboard = k; }
		// ページ参照
		public virtual void SetPage(PageAbstract page) { m_Page = page; }
		// パターン２で使用
		public void SetMiddlePage(PageMiddle middle) { m_PageMiddle = middle; }
		// エフェクト設定
		public virtual void SetEffect(GameObject[] g)
		{
			// Exactly two slots are filled, so g needs at least two elements. A null GameObject
			// leaves that effect slot null.
			for (int i = 0; i < 2; i++)
			{
				if (g[i] != null)
				{
					m_Effect[i] = g[i].GetComponent<Effect>();
				}
				else
				{
					m_Effect[i] = null;
				}
			}
		}
		// 文字設定
		public virtual void SetSprite(Sprite[] alpha) { m_sptAlpha = alpha; }

		public virtual WeakInfo[] GetWeak() { return m_WeakInfo; }

		// 苦手情報の初期化
		public virtual void ResetWeak(string str)
		{
			const string alphabet = "ASDFGHJKLQWERTYUIOPZXCVBNM";

			// An empty string falls back to the 26 letter keys. Otherwise each character of str,
			// including any repeat, gets its own entry with zeroed miss, time and count.
			if (str.Length == 0)
			{
				str = alphabet;
			}

			// キーの生成
			m_WeakInfo = new WeakInfo[str.Length];
			for (int i = 0; i < str.Length; i++)
			{
				m_WeakInfo[i].key = str[i];
				m_WeakInfo[i].miss = 0;
				m_WeakInfo[i].input = 0.0f;
				m_WeakInfo[i].num = 0;
			}
		}

		// ミスしたキーのカウント
		public virtual void AddWeak(char c)
		{
			// Until ResetWeak has run, misses are ignored. Only the first entry whose key equals c
			// is updated, and characters not in the table are dropped.
			if (m_WeakInfo == null)
			{
				return;
			}

			for (int i = 0; i < m_WeakInfo.Length; i++)
			{
				if (c == m_WeakInfo[i].key)
				{
					m_WeakInfo[i].miss++;
					break;
				}
			}
		}

		// 入力時間のカウント
		public void AddInputTime(char c, float time)
		{
			if (m_WeakInfo == null)
			{
				return;
			}

			// 5秒以上経過している時は
			// 平均値の低下を抑えるため、強制的に5秒にする
			if (time > 5.0f)
			{
				// For example, a 7.2 second gap is recorded as 5 seconds. The total and the count
				// are summed here, and SetWeakText later turns them into an average.
				time = 5.0f;
			}

			for (int i = 0; i < m_WeakInfo.Length; i++)
			{
				if (c == m_WeakInfo[i].key)
				{
					m_WeakInfo[i].input += time;
					m_WeakInfo[i].num++;
					break;
				}
			}
		}

		// 苦手表示文字列作成
		public void SetWeakText()
		{
			if (m_WeakInfo == null)
			{
				return;
			}

			// 平均を計算する
			for (int i = 0; i < m_WeakInfo.Length; i++)
			{
				if (m_WeakInfo[i].num > 0)
				{
					// This replaces the accumulated total with the average per input in place.
					// Keys never typed keep 0 and sort last as the fastest.
					m_WeakInfo[i].input = m_WeakInfo[i].input / m_WeakInfo[i].num;
				}
			}

			// 遅いものから並べ替えた配列を作成
			WeakInfo[] tbl = (from w in m_WeakInfo
							  orderby w.input descending
							  select w).ToArray();
			// 遅いと判定する境界値
			float border = 0.8f; 
			// The default slow border is 0.8 seconds. With hints on it grows, giving 2.0 seconds
			// for level 1 and 3.5 seconds for level 2, because hinted waits are longer.
			if (m_nDelayFocus > 0)
			{
				border = 0.5f + 1.5f * m_nDelayFocus;
			}
			// Only the five slowest keys at or above the border get extra weight, and the loop
			// stops at the first faster key. The weight is added to the entries in tbl, and tbl2
			// is sorted from tbl.
			for (int i = 0; i < tbl.Length && i < 5; i++)
			{
				// 速い文字に当たったらおしまい
				if (tbl[i].input < border)
				{
					break;
				}

				// 上位２つで入力数が多いものは加算を増やす
				if (i < 2 && tbl[i].num >= 5)
				{
					// The two slowest keys with at least 5 inputs get 2 points instead of 1.
					tbl[i].miss += 2;
				}
				else
				{
					tbl[i].miss++;
				}
			}

			// 入力ミスが多い順に並び変える
			WeakInfo[] tbl2 = (from w in tbl
							   orderby w.miss descending
							   select w).ToArray();
			// "苦手です"を表示するための判定値
			int nMiss = 60 / (m_WeakInfo.Length * 3) + 1;
			if (nMiss < 3)
			{
				nMiss = 3;
			}
			if (nMiss > 5)
			{
				nMiss = 5;
			}
			// 苦手な文字列の生成
			StringBuilder sb = new StringBuilder();
			bool col = false;
			// tbl2 always has at least one entry, because ResetWeak never builds an empty table.
			if (tbl2[0].miss >= nMiss)
			{
				// This is a Unity rich-text color tag. Keys are listed from most misses down, so
				// the red span covers exactly the leading keys at or above nMiss.
				sb.Append("<color=#ff3232>");
				col = true;
			}
			for (int i = 0; i < tbl2.Length && i < 5; i++)
			{
				// 1回以下の場合は表示しない
				if (tbl2[i].miss <= 1)
				{
					// Because tbl2 is sorted descending, the first key with 1 miss or fewer ends
					// the list. At most five keys are shown, separated by spaces.
					break;
				}

				if (col && tbl2[i].miss < nMiss)
				{
					sb.Append("</color>");
					col = false;
				}
				sb.Append(tbl2[i].key);
				sb.Append(" ");
			}
			// If every listed key reached the threshold, the red tag is still open here. The
			// finished string goes to m_Touch, which must have been set through SetTouch.
			if (col)
			{
				sb.Append("</color>");
			}

			// 苦手な文字列取得
			string str = sb.ToString();

			// 苦手キーを設定
			m_Touch.SetWeakKey(str);
		}

		public int GetCheckPer() { return m_nCheckPer; }

		// 先行入力の描画を変更するかどうか
		public virtual void ErasePart(bool flag) { m_bErasePart = flag; }
		public virtual void Ruby(bool flag) { m_bRuby = flag; }
		// 表示の仕方を変更
		public virtual void Speed(bool flag) { m_bSpeed = flag; }
		// 先頭の文字かどうか
		public virtual bool IsTop()
		{
			// True before the first character is typed, or after m_nNow is set back to 0.
			return (m_nNow == 0);
		}

		// モードの設定
		public virtual void SetMode(MODE mode)
		{
			m_Mode = mode;
		}

		/// <summary>
		/// NowChar indexes m_strText with this value, so it must stay below the text length.
		/// </summary>
		public virtual void SetNow(int nNow){ m_nNow = nNow;}

		// 現在の文字
		public virtual char NowChar(){return m_strText[m_nNow];}

		// バックスペースキーが効くか
		public virtual void BsValid(bool flag)
		{
			m_bBsValid = flag;
		}

		// 文字列の長さを取得
		public virtual int GetCount()
		{
			return m_strText.Length;
		}
		// 途中結果
		public virtual int GetPassCount()
		{
			return m_nNow;
		}

		// バックスペース入力回数
		public virtual int BsCount()
		{
			return m_nBsCount;
		}

		// ミスした数
		public virtual int Miss()
		{ 
			// The base reports no misses. GetPer and IsClear use whatever a derived class returns
			// here.
			return 0; 
		}
		public virtual int Hit()
		{
			return m_nHit;
		}

		public float GetStartTime()
		{
			return m_fStartTime;
		}

		public float GetPassTime()
		{
			return m_fPassTime;
		}

		// タイピングにかかった時間
		public virtual float GetTime()
		{
			float fNow = Time.time;
			// A start time of 0 means typing has not begun, so the elapsed time is reported as 0.
			if (m_fStartTime == 0)
			{
				return 0;
			}
			return (fNow - m_fStartTime);
		}
		public virtual void ShiftStartTime(float f)
		{
			// This moves the start forward by f seconds, which shortens GetTime by f. Nothing
			// changes if typing has not started or f is negative.
			if (m_fStartTime == 0)
			{
				return;
			}
			if (f < 0)
			{
				return;
			}
			m_fStartTime += f;
		}
		// 結果の正確性
		public virtual int GetPer()
		{
			// 結果の文字列
			int nCount = GetCount();
			// ミス数
			int nMiss = Miss();
			// バックスペース使用数
			int nBs = BsCount();
			// Backspaces count against accuracy in the denominator. For example, 50 characters
			// with 2 misses and 3 backspaces gives 48/53*100 = 90.56, truncated to 90.
			int nMinus = nCount + nBs;
			return (int)(((float)(nCount - nMiss) / (float)nMinus) * 100);
			
		}

		// 結果のスピード
		public virtual int GetSpeed()
		{
			// 結果の文字列
			int nCount = GetCount();
			// １分あたりの入力数
			int nTime = (int)(60.0f * ((float)nCount / m_fPassTime));
			// This is characters per minute over m_fPassTime. For example, 120 characters in 80
			// seconds gives 60*1.5 = 90.
			return nTime;
		}

		// クリア判定
		public virtual bool IsClear()
		{
			// 失敗数を判定する
			int nMiss = Miss();
			if (nMiss <= m_nCheckMiss)
			{
				return true;
			}
			return false;
		}

		// リセット
		public virtual void Reset(string str)
		{
			// Counters, timers and the pool are cleared, but m_strText is left as it is. Setting
			// the new text is left to InitString.
			m_nPre = m_nNow = 0;
			m_nMiss = 0;
			m_nHit = 0;
			m_nBsCount = 0;
			m_fStartTime = 0;
			m_fInputTime = 0;
			m_fPassTime = 0;
			m_PoolList.Clear();

			// 入力欄を空白に戻す
			for (int i = 0; i < 4; i++)
			{
				if (m_Input[i] != null)
				{
					m_Input[i].text = string.Empty;
				}
			}
		}
		// 文字列の設定
		public virtual void InitString(string str)
		{

		}
		// 自由文で方向転換した時用
		public virtual void Refresh()
		{

		}
		// 文章が終了したらfalse
		public virtual bool Update()
		{ 
			return true; 
		}

		public virtual void End()
		{ 

		}

		protected Sprite GetSprite(int nPos)
		{
			// Sprite layout: 0-25 are letters, matched case-insensitively, 26-35 are digits, and
			// 36-50 are the symbols from m_CharPos. For example, 'b' maps to 1, '7' to 33, and '?'
			// (position 11) to 47.
			if (nPos >= m_strText.Length)
			{
				return null;
			}

			char c = char.ToUpper(m_strText[nPos]);
			int nCode = (int)c;
			int nNum;
			if (nCode >= 'A' && nCode <= 'Z')
			{
				nNum = (nCode - 'A');
				return m_sptAlpha[nNum];
			}
			else if (nCode >= '0' && nCode <= '9')
			{
				nNum = (nCode - '0');
				return m_sptAlpha[nNum + 26];
			}
			else if (nCode >= '!' && nCode <= '}')
			{
				int nPos1;
				// Printable characters that are not in the symbol table, such as '#', fall through
				// and return null.
				if (m_CharPos.TryGetValue(c.ToString(), out nPos1) && nPos1 >= 0 && nPos1 < 15)
				{
					return m_sptAlpha[nPos1 + 26 + 10];
				}
			}
			return null;
		}

		// 文字移動カウント
		protected void CheckDelay(char next)
		{
			// 表示しない 
			if (m_nDelayFocus == 0)
			{
				// Hints start only after the first recorded input, because m_fInputTime stays 0
				// until then. Both modes require m_Keyboard, and mode 2 also requires m_Page.
				return;
			}

			// まだ入力していない時は表示しない
			if (m_fInputTime == 0.0f)
			{
				return;
			}

			// Level 1: after 1.5 seconds without input, the next key is focused on the on-screen
			// keyboard unless a key is already focused.
			if (m_nDelayFocus == 1 && Time.time - m_fInputTime > 1.5f && !m_Keyboard.IsFocus())
			{
				m_Keyboard.FocusKey(next.ToString());
			}

			if (m_nDelayFocus == 2)
			{
				// Level 2 gives graded hints. At 1.5 seconds the finger for the next key is shown,
				// and at 3 seconds the key itself is focused as well.
				if(Time.time - m_fInputTime > 1.5f && !m_Page.IsFocusFinger())
				{
					m_Page.RefreshFinger(m_Keyboard.GetFinger(next));
				}
				if(Time.time - m_fInputTime > 3.0f && !m_Keyboard.IsFocus())
				{
					m_Keyboard.FocusKey(next.ToString());
				}
			}
		}
	}
}
