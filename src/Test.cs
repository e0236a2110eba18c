/*
 * Typing-practice logic for a Unity UI: TypeWord checks keystrokes against one text, TypeWord2
 * feeds one word at a time to an inner TypeWord, and TypeWords chains up to five TypeWord lines.
 * Each frame Update reads a touch key or the first character of Input.inputString and compares it
 * with m_strText[m_nNow]. It records the result in m_strInputTbl, m_nCheck and the hit and miss
 * counters, then calls RefreshInput to rebuild the rich-text display. The text must be loaded
 * through Reset or InitString before Update runs, since Update indexes the text at m_nNow. Two
 * plain records, LessonData and RecordData, close the file.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using LitJson;
using My;

using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

//-------------------------------------
public class TypeWord : My.Type
{
	/// <summary>
	/// Press animation from Reaction in MODE3, an image scaling to 0.9 and back; Finish and
	/// Reaction stop it with Kill.
	/// </summary>
	Sequence		m_Sequence;
	/// <summary>
	/// Parallel to the inherited m_Image array; slots stay null until SetImage fills them, and
	/// BigImage and Reset skip null slots.
	/// </summary>
	RectTransform[]	m_rtImage;

	Size			m_sizeChar;

	int				m_nUpDown;

	/// <summary>
	/// Each entry is comma-separated and InitString types only its first field; m_WordInfo[n].nID
	/// picks an entry here and nLength supplies the length used for fitting.
	/// </summary>
	string[]		m_strWord;
	SortInfo[]		m_WordInfo;

	bool			m_bTranslate;
	/// <summary>
	/// Zero means no MODE3 word is waiting to close; Reaction sets it to Time.time on completion
	/// and Finish waits 0.4 s from it.
	/// </summary>
	float			m_fFinishTime;
	bool			m_bFinish;

	/// <summary>
	/// When true, Update lowercases input and drives the keyboard hint effect; TypeWord2 and
	/// TypeWords turn it off for their inner lines.
	/// </summary>
	bool			m_bMiddle = true;
	bool			m_bBig = true;

	public TypeWord()
	{
		// Every image slot starts null so BigImage, Reset and Refresh can tell which positions
		// have an Image assigned.
		m_rtImage = new RectTransform[LENGTH];
		for ( int i = 0; i < LENGTH; i++ ) {
			m_rtImage[i] = null;
		}

		// Marking the first 128 positions OK makes Miss count nothing before any typing.
		for ( int i = 0; i < 128; i++ ) {
			m_nCheck[i] = OK;
		}
	}

	public bool Middle
	{
		get { return m_bMiddle; }
		set { m_bMiddle = value; }
	}

//.................................................
	public float FinishTime
	{
		get { return m_fFinishTime; }
		set { m_fFinishTime = value; }
	}

//.................................................
	public void SetWord( string[] strWord, SortInfo[] info )
	{
		m_strWord = strWord;
		m_WordInfo = info;
	}

//-------------------------------------
// 画像単語用
	public void SetImage( int nID, Image image )
	{
		m_Image[nID] = image;
		m_rtImage[nID] = m_Image[nID].GetComponent<RectTransform>();
	}

//.................................................
	public void BigImage( bool bBig, bool bNormal )
	{
		// Worked example for slot 2: big gives x = -210 + 150 + 20 = -40 at size 90, and with
		// bNormal false x becomes 7; small gives x = -210 + 110 = -100 at size 70. Y is 10 in
		// both.
		m_bBig = bBig;
		Vector2	v;
		Vector2 sd;
		for ( int i = 0; i < LENGTH; i++ ) {
			if ( m_rtImage[i] != null ) {
				// 画像のポジションを変える
				v = m_rtImage[i].localPosition;
				sd = m_rtImage[i].sizeDelta;
				if ( m_bBig ) {
					v.x = -210 + ( i * 75 ) + 20;
					v.y = 10;
					sd.x = 90;
					sd.y = 90;
					if ( !bNormal ) {
						v.x += 47;
					}
				} else {
					v.x = -210 + ( i * 55 );
					v.y = 10;
					sd.x = 70;
					sd.y = 70;
				}

				m_rtImage[i].localPosition = v;
				m_rtImage[i].sizeDelta = sd;
			}
		}
	}

	public void BigImage( bool bBig )
	{
		// The one-argument form always uses the normal big layout, without the extra 47 offset.
		BigImage( bBig, true );
	}

//-------------------------------------
// アプリ説明用
//.................................................
	public void SetTranslate( bool flag )
	{
		// Only the first 10 input entries are cleared here and in ResetInput, so these apply to
		// short texts such as single words.
		m_bTranslate = flag;

		for ( int i = 0; i < 10; i++ ) {
			m_strInputTbl[i] = string.Empty;
		}
	}

//.................................................
	public void ResetInput()
	{
		for ( int i = 0; i < 10; i++ ) {
			m_strInputTbl[i] = string.Empty;
		}
	}

//-------------------------------------
	public override void Reset( string str )
	{
		m_fFinishTime	= 0;
		m_bFinish		= false;
		for ( int i = 0; i < 10; i++ ) {
			m_strInputTbl[i] = string.Empty;
		}

		// The base gets an empty string and the real text goes to InitString, which may build a
		// random sentence when str is empty.
		base.Reset( string.Empty );
		InitString( str );

		// Checks are reset after InitString so the new text starts with every position marked OK.
		for ( int i = 0; i < 128; i++ ) {
			m_nCheck[i] = OK;
		}

		for ( int i = 0; i < LENGTH; i++ ) {
			if ( m_rtImage[i] != null ) {
				// スケールを戻す
				Vector2 s = m_rtImage[i].localScale;
				s.x = 1;
				s.y = 1;
				m_rtImage[i].localScale = s;
			}
		}
	}

//.................................................
	// 文章の単語の数と長さで決める
	// 175 * 8	1400、1400 / 65 = 21.5
	// 198 * 7	1386、1386 / 50 = 27.72
	public override void InitString( string str )
	{
		// A given text is used as it is, and Refresh shows it the way the current mode needs.
		if ( str.Length > 0 ) {
			m_strText = str;
			Refresh();
			return;
		}

		//---------------------------------
		StringBuilder sb = new StringBuilder();

		int nLeng = 0;
		for ( int i = 0; i < 50; i++ ) {
			// nWord is drawn over the length of m_strWord but indexes m_WordInfo, so both arrays
			// are expected to be the same length.
			int nWord = Random.Range( 0, m_strWord.Length );
			// A word is skipped when it and a space would pass 68 characters. Example: at 60 a
			// 7-letter word gives 60 + 7 + 1 = 68, which is allowed; the space makes 61, the word
			// makes 68, and 68 >= 65 ends the loop.
			if ( nLeng + m_WordInfo[nWord].nLength + 1 >68 ) {
				continue;
			}
			if ( i > 0 ) {
				sb.Append( " " );
				nLeng++;
			}
			
			string[] aryWord;
			aryWord = m_strWord[m_WordInfo[nWord].nID].Split(',');
			sb.Append( aryWord[0] );
			nLeng += m_WordInfo[nWord].nLength;
			if ( nLeng >= 65 ) {
				break;
			}
		}
		m_strText = sb.ToString();
		// The sentence is written straight to m_Text here, so unlike a given text it does not go
		// through Refresh.
		m_Text.text = m_strText;

		RefreshInput();
	}

//.................................................
	public override void Refresh()
	{
		// MODE1 shows the plain text, MODE2 shows only the marked-up input, and MODE3 shows one
		// sprite per character.
		if ( m_Mode == MODE.MODE1 ) {
			m_Text.text = m_strText;
		}
		if ( m_Mode == MODE.MODE2 ) {
			RefreshInput();
		}
		if ( m_Mode == MODE.MODE3 ) {
			for ( int i = 0; i < m_strText.Length; i++ ) {
				// Images below the text length are used without a null check, so each character
				// position needs an image set through SetImage.
				m_Image[i].enabled = true;
				m_Image[i].sprite = GetSprite( i );
			}
			for ( int i = m_strText.Length; i < LENGTH; i++ ) {
				if ( m_Image[i] != null ) {
					m_Image[i].enabled = false;
				}
			}

			RefreshInput();
		}
	}

//.................................................
	public override char NowChar()
	{
		// Uppercased for display and keyboard lookup, so callers get 'A' for 'a'; m_nNow must be
		// below the text length.
		return char.ToUpper( m_strText[m_nNow] );
	}

//.................................................
	public override int Miss()
	{
		int nMiss = 0;
		if ( m_bBsValid ) {
			// With backspace allowed, only MISS marks still standing count, because retyping a
			// position correctly sets it back to OK.
			for ( int i = 0; i < m_strText.Length; i++ ) {
				if ( m_nCheck[i] == MISS ) {
					nMiss++;
				}
			}
		} else {
			nMiss = m_nMiss;
		}
		return nMiss;
	}

//.................................................
	public bool IsBS()
	{
		// Holding Backspace deletes once on the first frame, then waits 0.5 s, then repeats every
		// 0.04 s. m_fBsPushTime is 0 after a release, so the first press passes the 0.5 s check.
		if ( Input.GetKeyUp( KeyCode.Backspace ) ) {
			m_fBsPushTime = 0;
		}

		// BS
		if ( Input.GetKey( KeyCode.Backspace ) ) {
			// リストBSが無効の場合は無視
			if ( !m_bBsValid ) {
				return false;
			}

			// 押し始めから0.5秒未満なら無視
			if ( Time.time - m_fBsPushTime < 0.5f ) {
				return false;
			}

			// 前回のBSから0.04秒以下なら無視
			if ( Time.time - m_fBsTime < 0.04f ) {
				return false;
			}

			// GetKeyDown is true only on the first frame of a press, so the 0.5 s hold delay is
			// measured from that frame.
			if ( Input.GetKeyDown( KeyCode.Backspace ) ) {
				m_fBsPushTime = Time.time;
			}
			m_fBsTime = Time.time;

			return true;
		}

		return false;
	}

//.................................................
	public void SetBSTime( TypeWord word )
	{
		// Copying both times lets a held Backspace keep its repeat rhythm when TypeWords moves
		// back to an earlier line.
		m_fBsPushTime	= word.m_fBsPushTime;
		m_fBsTime		= word.m_fBsTime;
	}

//.................................................
	public override bool Update()
	{
		// 一定時間押していないとき
		if ( m_bMiddle && m_fInputTime != 0 && Time.time - m_fInputTime > 2 ) {
			if ( !m_Keyboard.IsEffect() ) {
				m_Keyboard.StartEffect();
			}
		}

		bool	bDown = false;
		// A touch on the current key counts as typing the exact expected character, and it also
		// blocks backspace handling for this frame.
		if ( m_Touch.IsKeyDown( m_strText[m_nNow] ) ) {
			bDown = true;
		}

		if ( Input.GetKeyUp( KeyCode.Backspace ) ) {
			m_fBsPushTime = 0;
		}

		// BS
		if ( Input.GetKey( KeyCode.Backspace ) && !bDown ) {
			// リストBSが無効の場合は無視
			if ( !m_bBsValid || m_nNow == 0 ) {
				// Backspace at position 0 does nothing here; TypeWords handles moving back to the
				// previous line.
				return true;
			}

			// 押し始めから0.5秒未満なら無視
			if ( Time.time - m_fBsPushTime < 0.5f ) {
				return true;
			}

			// 前回のBSから0.04秒以下なら無視
			if ( Time.time - m_fBsTime < 0.04f ) {
				return true;
			}

			if ( Input.GetKeyDown( KeyCode.Backspace ) ) {
				m_fBsPushTime = Time.time;
			}
			m_fBsTime = Time.time;

			m_nBsCount++;
			// Stepping back clears the shown entry but leaves m_nCheck for that position until it
			// is typed again.
			m_nNow--;
			m_strInputTbl[m_nNow] = string.Empty;

			RefreshInput();

			if ( m_bMiddle ) {
				SetEffectPos();
			}
			return true;
		}

		if ( !bDown && Input.inputString.Length == 0 ) {
			return true;
		}

		char c;
		if ( bDown ) {
			c = m_strText[m_nNow];
		} else {
			// Only the first character of this frame's input is used; any further characters typed
			// in the same frame are dropped.
			c = Input.inputString[0];
			if ( !C.IsPrint( c ) ) {
				return true;
			}
		}

		if ( m_bMiddle ) {
			c = char.ToLower( c );
		}
		// The timer starts at the first accepted character, not at Reset.
		if ( m_fStartTime == 0 ) {
			m_fStartTime = m_fInputTime = Time.time;
		}

		if ( !m_bBsValid ) {
			// Without backspace, every key is a hit and misses go to m_nMiss; with backspace, Miss
			// counts the MISS marks instead.
			m_nHit++;
		}

		// 正解
		if ( c == m_strText[m_nNow] ) {
			m_strInputTbl[m_nNow] = c.ToString();
			m_nCheck[m_nNow] = OK;
		} else {
			// Example with text "cat" and 'x' typed at position 0: with backspace m_nCheck[0]
			// becomes MISS and m_nNow becomes 1; without it m_nMiss becomes 1 and m_nNow stays 0
			// until 'c' is typed.
			if ( m_bBsValid ) {
				m_nCheck[m_nNow] = MISS;
			} else {
				m_nMiss++;
			}

			// 不正解
			if ( c != ' ' ) {
				m_strInputTbl[m_nNow] = c.ToString();
			} else {
				// A wrong space is shown as an underscore so that it can be seen.
				m_strInputTbl[m_nNow] = "_";
			}

			m_Touch.PlaySE( 2 );
		}
		if ( m_bBsValid || c == m_strText[m_nNow] ) {
			m_nNow++;
		}

		RefreshInput();

		if ( m_nNow >= m_strText.Length ) {
			// 終了
			m_fPassTime = GetTime();
			m_fInputTime = 0;
			if ( m_bMiddle ) {
				m_Keyboard.StopEffect();
			}

			return false;
		}

		if ( m_bMiddle ) {
			SetEffectPos();
		}

		return true;
	}

//-------------------------------------
// 終了
	public override void End()
	{
		if ( m_bMiddle ) {
			m_Keyboard.StopEffect();
		}
	}

//-------------------------------------
// アプリ説明用
//.................................................
	public	bool Reaction( char c )
	{
		// During the 0.4 s after a MODE3 word ends, every call returns true without reading c;
		// after Finish cleans up, m_bFinish makes every later call return false.
		if ( Finish() ) {
			return true;
		}

		// 終了
		if ( m_bFinish ) {
			return false;
		}

		// 大文字は小文字にする
		if ( m_bTranslate ) {
			c = char.ToLower( c );
		}

		m_nHit++;

		// Mode2
		if ( m_Mode == MODE.MODE2 ) {
			if ( c == m_strText[m_nNow] ) {
				m_nNow++;
				m_Touch.PlaySE( 1 );

			} else {
				m_nMiss++;
				// In MODE2 a miss shows the expected character in red and m_nNow stays put, so the
				// same character must be typed again.
				m_strInputTbl[m_nNow] = "<color=red>" + m_strText[m_nNow] + "</color>";
				m_Touch.PlaySE( 2 );
			}
		}

		// Mode3
		if ( m_Mode == MODE.MODE3 ) {
			if ( c == m_strText[m_nNow] ) {
				// ポジションセット
				Vector2	v = m_rtImage[m_nNow].localPosition;
				m_Effect[0].SetPos( v );
				m_Effect[1].Stop();
				m_Image[m_nNow].gameObject.transform.SetAsLastSibling();

				m_Sequence = DOTween.Sequence();
				// The two 0.2 s steps scale the image down to 0.9 and back to 1, taking 0.4 s in
				// total, which matches the wait in Finish.
				m_Sequence.Append( m_rtImage[m_nNow].DOScale( new Vector2( 0.9f, 0.9f ), 0.2f ).SetEase( Ease.OutQuad ) );
				m_Sequence.Append( m_rtImage[m_nNow].DOScale( Vector2.one, 0.2f ).SetEase( Ease.InQuad ) );

				m_nNow++;

				m_Touch.PlaySE( 1 );

			} else {
				// ポジションセット
				Vector2	v = m_rtImage[m_nNow].localPosition;
				// Effect 1 marks a wrong press at the expected image and effect 0 is stopped, so
				// only one marker shows.
				m_Effect[1].SetPos( v );
				m_Effect[1].Run();
				m_Effect[0].Stop();

				m_nMiss++;
				m_Touch.PlaySE( 2 );
			}
		}

		RefreshInput();

		// 終了の場合
		if ( m_nNow >= m_strText.Length ) {
			// モード3 終了の場合
			if ( m_Mode == MODE.MODE3 ) {
				// 時間をセットしなおす
				m_fFinishTime = Time.time;

			// モード2
			} else {
				for ( int i = 0; i < LENGTH; i++ ) {
					if ( m_Image[i] != null ) {
						// スケールを戻す
						m_rtImage[i].localScale = Vector2.one;
					}
				}

				// Tween調査
				m_Sequence.Kill();
				return false;
			}
		}
		return true;
	}

//.................................................
	bool	Finish()
	{
		// Zero means no MODE3 word is waiting, so Reaction goes on with normal input.
		if ( m_fFinishTime == 0 ) {
			return false;
		}

		// 指定秒経過したら抜ける
		if ( Time.time - m_fFinishTime < 0.4f ) {
			return true;
		}

		// 終了
		for ( int i = 0; i < LENGTH; i++ ) {
			if ( m_Image[i] != null ) {
				// スケールを戻す
				m_rtImage[i].localScale = Vector2.one;
			}
		}

		// Tween調査
		m_Sequence.Kill();

		// Zeroing the finish time makes TypeWord2 treat the word as closed, and m_bFinish makes
		// the next Reaction return false.
		m_bFinish = true;
		m_fFinishTime = 0;

		return false;
	}

//.................................................
	public void RefreshInput()
	{
		//---------------------------------
		// モード１
		if ( m_Mode == MODE.MODE1 ) {
			// 今回のラインを赤くする
			int now = m_nNow / 20;

			// 前のラインも赤くするか
			int prev = now;
			// Each MODE1 area holds 20 characters. Example: at m_nNow = 40, now = 2 and prev = 1,
			// so the finished line is redrawn without its cursor; at 19, prev = 1 so the next line
			// is drawn ahead.
			if ( ( m_nNow % 20 ) == 0 ) {
				prev--;
			}
			if ( ( m_nNow % 20 ) == 19 ) {
				prev++;
			}
			if ( prev < 0 ) {
				prev = 0;
			}
			// prev is clamped to areas 0 to 3; now is not clamped.
			if ( prev > 3 ) {
				prev = 3;
			}
			for ( int i = 0; i < 4; i++ ) {
				m_bInput[i] = false;
			}
			m_bInput[now] = true;
			m_bInput[prev] = true;

			for ( int j = 0; j < 4; j++ ) {
				if ( m_bInput[j] ) {
					RefreshInputArea( j );
				}
			}

		} // MODE.MODE1

		//---------------------------------
		// モード２
		if ( m_Mode == MODE.MODE2 ) {
			// Example with "cat" and m_nNow = 1: the input becomes "<color=blue>c</color>at" and
			// the bar becomes "c<color=cyan>_</color>t".
			m_sbInput.Length = 0;

			if ( m_nNow > 0 ) {
				m_sbInput.Append( "<color=blue>" );
				for ( int i = 0; i < m_nNow; i++ ) {
					m_sbInput.Append( m_strText[i] );
				}
				m_sbInput.Append( "</color>" );
			}
			if ( m_nNow < m_strText.Length ) {
				if ( m_strInputTbl[m_nNow].Length == 0 ) {
					m_sbInput.Append( m_strText[m_nNow] );
				} else {
					// A non-empty entry at the cursor is the red expected character that Reaction
					// stored on a miss.
					m_sbInput.Append( m_strInputTbl[m_nNow] );
				}
			}
			for ( int i = m_nNow + 1; i < m_strText.Length; i++ ) {
				m_sbInput.Append( m_strText[i] );
			}

			m_Input[0].text = m_sbInput.ToString();
		

			//---------------------------------
			// バー
			m_sbInput.Length = 0;
			m_sbInput.Append( m_strText );

			if ( m_nNow < m_strText.Length ) {
				m_sbInput.Remove( m_nNow, 1 );
				m_sbInput.Insert( m_nNow, "<color=cyan>_</color>" );
			}

			m_Bar[0].text = m_sbInput.ToString();
		
		} // MODE.MODE2

		//---------------------------------
		// モード３
		if ( m_Mode == MODE.MODE3 ) {
			//---------------------------------
			// バー
			m_sbInput.Length = 0;
			// MODE3 hides the letters; for a 3-letter word at position 0 the bar reads
			// "<color=cyan>_</color>WW".
			for ( int i = 0; i < m_strText.Length; i++ ) {
				m_sbInput.Append( "W" );
			}

			if ( m_nNow < m_strText.Length ) {
				m_sbInput.Remove( m_nNow, 1 );
				m_sbInput.Insert( m_nNow, "<color=cyan>_</color>" );
			}

			m_Bar[0].text = m_sbInput.ToString();
		
		} // MODE.MODE3

	}

//-------------------------------------
	public void LastStep()
	{
		// Used by TypeWords after moving back a line: the last character of this line is taken
		// back and counted as a backspace, and RefreshInput stops drawing at the new m_nNow.
		m_nBsCount++;
		m_nNow--;
		RefreshInput();
	}

//-------------------------------------
	void RefreshInputArea( int nArea )
	{
		//---------------------------------
		// モード１
		m_sbInput.Length = 0;
		// Starting from YET means a MISS at the first position still opens a red tag. Example:
		// checks OK, MISS, MISS, OK for "abcd" give "a<color=red>bc</color>d", one tag per run of
		// misses.
		int		nBefCheck = YET;
		for ( int i = nArea * 20; i < m_nNow && i < ( nArea + 1 ) * 20; i++ ) {
			if ( nBefCheck == MISS && m_nCheck[i] == OK ) {
				m_sbInput.Append( "</color>" );
			}
			if ( nBefCheck != m_nCheck[i] && m_nCheck[i] == MISS ) {
				m_sbInput.Append( "<color=red>" );
			}
			m_sbInput.Append( m_strInputTbl[i] );
			nBefCheck = m_nCheck[i];
		}
		if ( nBefCheck == MISS ) {
			m_sbInput.Append( "</color>" );
		}

		// The cursor is added only to the area holding m_nNow, and only while the text is
		// unfinished.
		int nLine = m_nNow / 20;
		if ( m_nNow < m_strText.Length ) {
			if ( nLine == nArea ) {
				m_sbInput.Append( "<color=cyan>_</color>" );
			}
		}

		m_Input[nArea].text = m_sbInput.ToString();
	}

//-------------------------------------
	void SetEffectPos()
	{
		// Restarting the idle timer keeps the hint from firing again for 2 s; the caller must keep
		// m_nNow inside the text.
		m_fInputTime = Time.time;
		m_Keyboard.StopEffect();
		m_Keyboard.SetEffectPos( m_strText[m_nNow] );
	}

}

//*************************************
// 2で繰り返し表示
public class TypeWord2 : My.Type
{
	const int MAX_NUM = 1000;
	/// <summary>
	/// Capacity of the run arrays; a '$'-separated list passed to Reset is expected to hold at most
	/// 20 words.
	/// </summary>
	const int MAX_RUN = 20;

	public Text		m_SubText;

	/// <summary>
	/// Inner checker for the current word; it works without backspace, so a wrong key leaves its
	/// cursor in place.
	/// </summary>
	TypeWord		m_TypeWord;

	int				m_nRunNum;
	int				m_nRun;
	int				m_nNum;			// 単語数

	Size			m_sizeChar;

	bool			m_bNormal;
	/// <summary>
	/// AddHit and AddMiss are added into Hit and Miss, and Reset clears them.
	/// </summary>
	int				m_nAddHit;
	int				m_nAddMiss;

	string[]		m_strWord;
	SortInfo[]		m_WordInfo;
	string[]		m_strRunWord;
	/// <summary>
	/// Split dictionary entries: field 0 is the word, and fields 1 and 2 feed the sub-text; the
	/// slot is null for words passed in directly.
	/// </summary>
	string[][]		m_strInfo;
	bool			m_bTranslate;

	public TypeWord2()
	{
		m_TypeWord = new TypeWord();
		m_TypeWord.Middle = false;

		m_bNormal = false;

		m_nAddHit = 0;
		m_nAddMiss = 0;

		m_strRunWord = new string[MAX_RUN];
		for ( int i = 0; i < MAX_RUN; i++ ) {
			m_strRunWord[i] = null;
		}

		m_strInfo = new string[MAX_RUN][];
		for ( int i = 0; i < MAX_RUN; i++ ) {
			m_strInfo[i] = null;
		}
		m_nRunNum = MAX_RUN;
		m_nRun = 0;

		m_bTranslate	= false;	// アプリ説明用

		// Last miss count seen from the inner word, used by Update to count each wrong key once.
		m_nPreMiss		= 0;		// 同じ文字でのミスを無視する

		m_TypeWord.BsValid( false );

		// Percentage that IsClear compares with GetPer.
		m_nCheckPer = 80;
	}

//.................................................
	public int Run
	{
		get { return m_nRun; }
		set { m_nRun = value; }
	}

//.................................................
	public int RunNum
	{
		get { return m_nRunNum; }
		set { m_nRunNum = value; }
	}

//.................................................
	public bool Normal
	{
		get { return m_bNormal; }
		set { m_bNormal = value; }
	}

//.................................................
	public int AddHit
	{
		get { return m_nAddHit; }
		set { m_nAddHit = value; }
	}

//.................................................
	public int AddMiss
	{
		get { return m_nAddMiss; }
		set { m_nAddMiss = value; }
	}

//-------------------------------------
	public override void SetTouch( Touch touch )
	{
		m_Touch = touch;
		m_TypeWord.SetTouch( touch );
	}

//.................................................
	public override void SetEffect( GameObject[] g )
	{
		m_TypeWord.SetEffect( g );
	}

//.................................................
	public override void SetSprite( Sprite[] alpha )
	{
		m_TypeWord.SetSprite( alpha );
	}

//.................................................
	public override void SetMode( MODE mode )
	{
		m_TypeWord.SetMode( mode );
	}

//-------------------------------------
	public void SetNow( int nNow )
	{
		m_TypeWord.SetNow( nNow );
	}

//-------------------------------------
	public void SetWord( string[] strWord, SortInfo[] info )
	{
		m_strWord = strWord;
		m_WordInfo = info;

		// 重み付けを作る
		m_nWeight = new int[m_WordInfo.Length];
		for ( int i = 0; i < m_WordInfo.Length; i++ ) {
			m_nWeight[i] = 0;
		}
	}

//.................................................
	public void SetInput( Text input, Text[] bar, Text sub )
	{
		// Only slot 0 of the inner input array is used, since each word is short.
		m_TypeWord.m_Input[0] = input;
		m_TypeWord.m_Bar = bar;
		m_SubText = sub;
	}

//-------------------------------------
// 画像単語用
	public void SetImage( int nID, Image image )
	{
		m_TypeWord.SetImage( nID, image );
	}

//.................................................
	public void BigImage( bool bBig, bool bNormal )
	{
		m_TypeWord.BigImage( bBig, bNormal );
	}

//.................................................
	public void BigImage( bool bBig )
	{
		m_TypeWord.BigImage( bBig, true );
	}

//-------------------------------------
// アプリ説明用
//.................................................
	public void SetTranslate( bool flag )
	{
		m_bTranslate = flag;

		m_TypeWord.SetTranslate( flag );

		if ( m_SubText != null ) {
			m_SubText.gameObject.SetActive( m_bTranslate );
		}
	}

//.................................................
	public void ResetInput()
	{
		m_TypeWord.ResetInput();
	}

//-------------------------------------
	public override void Reset( string str )
	{
		// The placeholder text stops the inner InitString from building a random sentence; the
		// real word arrives later through InitString.
		m_TypeWord.Reset( "TEMP" );

		base.Reset( string.Empty );

		m_nRun = 0;

		m_nPreMiss = 0;

		m_nAddHit = 0;
		m_nAddMiss = 0;

		//---------------------------------
		if ( str.Length == 0 ) {
			// 文字数で分類
			int[] pnOrder = new int[9]{ 2, 3, 4, 5, 6, 7, 8, 9, 10 };
			int[] pnLine = new int[9];
			int nLine = 0;
			for ( int i = 0; i < m_WordInfo.Length; i++ ) {
				// pnLine[k] becomes the first index whose length reaches pnOrder[k], so m_WordInfo
				// is expected to be sorted by length. If fewer than nine thresholds are reached,
				// the last slot is set to the final index.
				if ( m_WordInfo[i].nLength >= pnOrder[nLine] ) {
					pnLine[nLine] = i;
					nLine++;
					if ( nLine >= 9 ) {
						break;
					}
				}
			}
			if ( nLine < 9 ) {
				pnLine[8] = m_WordInfo.Length - 1;
			}

			// Example m_nLesson = 1: IDs run from the first word of length 3 up to, but not
			// including, the first of length 5, and only lengths 3 or 4 are kept. m_nLesson must
			// be from 0 to 6.
			int nMin = pnLine[m_nLesson];
			int	nMax = pnLine[m_nLesson + 2];
			for ( int i = 0; i < m_nRunNum; i++ ) {
				int nID = GetID( nMin, nMax );
				// Words outside the lesson lengths are drawn again by rewinding i.
				if ( m_WordInfo[nID].nLength < pnOrder[m_nLesson] || m_WordInfo[nID].nLength > pnOrder[m_nLesson] + 1 ) {
					Debug.Log( "英単語が選べない！？" );
					i--;
					continue;
				}
				m_strInfo[i] = m_strWord[m_WordInfo[nID].nID].Split(',');
				m_strRunWord[i] = m_strInfo[i][0].ToUpper();
			}
		} else {
			// A given string lists the run words separated by '$'; they are used as written, with
			// no sub-text.
			string[] wordArray = str.Split('$');
			m_nRunNum = wordArray.Length;
			for ( int i = 0; i < m_nRunNum; i++ ) {
				m_strRunWord[i] = wordArray[i];
				m_strInfo[i] = null;
			}
		}

		InitString( string.Empty );

		m_Page.ResetGage( 0 );
		RefreshGage();

		FocusKey();

		// With a delayed key hint the timer starts at once, so the time before the first key
		// counts.
		if ( m_nDelayFocus > 0 ) {
			// 入力時間
			m_fStartTime	= m_fInputTime = Time.time;
		}
	}

//.................................................
	// 重複が出にくくして、返す
	int	GetID( int min, int max )
	{
		// Up to 10 random draws: the first never-used ID wins at once; otherwise the least-used ID
		// seen wins. Example: draws with counts 3, 1, 2 pick the one with 1. The max bound is
		// exclusive.
		int nMin = 10000;
		int ID = 0;
		for ( int i = 0; i < 10; i++ ) {
			int nTmp = Random.Range( min, max );
			if ( m_nWeight[nTmp] >= 1 ) {
				if ( m_nWeight[nTmp] < nMin ) {
					ID = nTmp;
					nMin = m_nWeight[nTmp];
				}
				continue;
			}
			ID = nTmp;
			break;
		}
		m_nWeight[ID]++;
		return ID;
	}

//.................................................
	public override void InitString( string str )
	{
		//---------------------------------
		string	word = m_strRunWord[m_nRun];
		// Translate mode lowercases dictionary words only; words passed in directly keep their
		// case.
		if ( m_bTranslate && m_strInfo[m_nRun] != null ) {
			word = m_strRunWord[m_nRun].ToLower();
		}

		//---------------------------------
		// 解説文
		if ( m_strInfo[m_nRun] != null && m_SubText != null ) {
			// Shows field 1, then field 2 in brackets inside a separate colour tag.
			m_SubText.text = m_strInfo[m_nRun][1] + "  <color=#000000a0>(" + m_strInfo[m_nRun][2] + ")</color>";
		}

		// 単語
		m_TypeWord.InitString( word );

		FocusKey();
	}

//.................................................
	public override void Refresh()
	{
		string	word = m_strRunWord[m_nRun];
		if ( m_bTranslate && m_strInfo[m_nRun] != null ) {
			word = m_strRunWord[m_nRun].ToLower();
		}
		// A null slot, such as one after a run, is skipped so the inner word keeps its last text.
		if ( word != null ) {
			m_TypeWord.InitString( word );
		}
		m_TypeWord.Refresh();
	}

//.................................................
	public override char NowChar()
	{
		return m_TypeWord.NowChar();
	}

//.................................................
	public override int GetCount()
	{
		int nCount = 0;
		for ( int i = 0; i < m_nRunNum; i++ ) {
			// Example: run words "CAT" and "DOGS" give 7; GetPassCount at m_nRun 1 with 2 inner
			// characters typed gives 3 + 2 = 5.
			nCount += m_strRunWord[i].Length;
		}
		return nCount;
	}

//.................................................
	public override int GetPassCount()
	{
		int nCount = 0;
		for ( int i = 0; i < m_nRun; i++ ) {
			nCount += m_strRunWord[i].Length;
		}
		if ( m_nRun < m_nRunNum ) {
			nCount += m_TypeWord.GetPassCount();
		}
		return nCount;
	}

//.................................................
	// 正解率を返す
	public override int GetPer()
	{
		int nMiss = Miss();
		int nHit = Hit();

		if ( nHit == 0 ) {
			return 100;
		}

		// Example: 20 hits and 3 misses give (17 / 20) * 100 = 85, truncated to an integer; no
		// hits at all count as 100.
		return (int)( ( nHit - nMiss ) / (float)nHit * 100 );
	}

//.................................................
	// 正解数を返す
	public override int Hit()
	{
		return m_nHit + m_nAddHit;
	}

//.................................................
	// ミスを返す
	public override int Miss()
	{
		return m_nMiss + m_nAddMiss;
	}

//.................................................
	public int HitOnly()
	{
		return m_nHit;
	}

//.................................................
	public int MissOnly()
	{
		return m_nMiss;
	}

//.................................................
	public override bool IsClear()
	{
		int nPer = GetPer();
		if ( nPer >= m_nCheckPer ) {
			return true;
		}
		return false;
	}

//-------------------------------------
	int		m_nPreMiss;
	public override bool Update()
	{
		char	c = '0';

		// 終了まで入力していない
		if ( m_TypeWord.FinishTime == 0 ) {
			// While the inner word is in its finish wait, this block is skipped and c stays '0';
			// Reaction then returns at its Finish check without reading c.
			char nowChar = m_TypeWord.NowChar();

			CheckDelay( nowChar );

			// ここから
			if ( Input.inputString.Length == 0 ) {
				return true;
			}

			// 制御文字は省く
			c = Input.inputString[0];
			if ( !C.IsPrint( c ) ) {
				return true;
			}

			if ( m_fStartTime == 0 ) {
				m_fStartTime = m_fInputTime = Time.time;
			}

			// カタカナ2文字目の入力を小文字にしてしまうのでここで変換する
			c = char.ToUpper( c );
		}

		// 判定
		bool bFinish = m_TypeWord.Reaction( c );
		
		// 単語入力終了
		if ( m_TypeWord.FinishTime != 0 ) {
			// The inner word is in its 0.4 s finish wait, so nothing is counted yet.
			return true;
		}

		// 入力を戻さない
		if ( m_nPreMiss != m_TypeWord.Miss() ) {
			// The inner checker counts misses without moving back, so a change in its count means
			// this key was wrong; the outer m_nMiss goes up once per wrong key.
			m_nPreMiss = m_TypeWord.Miss();

			m_nMiss++;

			m_Keyboard.MissKey( c.ToString() );

			// 弱点リスト入れ込み
			AddWeak( m_TypeWord.NowChar() );

		// 入力できた場合
		} else {
			// ２文字以上入力できていたら
			if ( GetPassCount() > 1 ) {
				// Key timings start from the second character so that the first gap is not
				// recorded.
				AddInputTime( c, Time.time - m_fInputTime );
			}
			m_fInputTime = Time.time;

			// 単語を暗くする
			if ( bFinish ) {
				FocusKey();
			}
		}
		m_nHit++;

		// 単語終了
		if ( !bFinish ) {
			// The count starts from zero again for the next word, and m_nRun moves to the next run
			// slot.
			m_nPreMiss = 0;
			m_nRun++;
			// 次の単語入力
			if ( m_nRun < m_nRunNum ) {
				// リセット
				m_TypeWord.Reset( "TEMP" );

				// 単語数を増やす
				InitString( string.Empty );

				// ゲージ抽象化
				RefreshGage();
				return true;
			}
			// 終了
			m_fPassTime = GetTime();

			// After the last word the key top, miss mark and finger hint are cleared.
			m_Keyboard.FocusKey( string.Empty );
			m_Keyboard.MissKey( string.Empty );
			m_Page.EraseFinger();

			RefreshGage();

			return false;
		}

		RefreshGage();
		return true;
	}

//.................................................
// ゲージ更新
	void RefreshGage()
	{
		int nNum;
		if ( m_bNormal ) {
			// Example: normal mode with 5 words and m_nRun 2 shows 3 words left; otherwise the
			// gauge shows characters left.
			nNum = m_nRunNum - m_nRun;
		} else {
			nNum = GetCount() - GetPassCount();
		}
		m_Page.RefreshGage( GetPassCount(), GetCount(), nNum, Miss(), GetPer(), m_nCheckPer );
	}

//.................................................
// 指フォーカス
	void FocusKey()
	{
		// Keyboardが準備できていなかったら
		if ( !m_Keyboard.IsStart() ) {
			return;
		}

		// すぐにキートップ表示、指フォーカス表示するか
		if ( m_nDelayFocus == 0 || m_nDelayFocus == 1 ) {
			char nowChar = m_TypeWord.NowChar();

			if ( m_nDelayFocus == 0 ) {
				m_Keyboard.FocusKey( nowChar.ToString() );
			} else {
				m_Keyboard.FocusKey( string.Empty );
			}

			// 指フォーカス
			m_Page.RefreshFinger( m_Keyboard.GetFinger( nowChar ) );
		} else {
			// キートップ表示を消す
			m_Keyboard.FocusKey( string.Empty );
			// 指フォーカスを消していおく
			m_Page.EraseFinger();
		}

		// ミス表示消す
		m_Keyboard.MissKey( string.Empty );
	}
}

//*************************************
// 表
public class TypeWords : My.Type
{
	const int	MAX_LINE = 5;

	/// <summary>
	/// Lines separated by '\n'; InitString skips the first line and types the rest.
	/// </summary>
	string				m_strHighText;

	/// <summary>
	/// Index of the line being typed; it moves back on backspace at the start of a line and forward
	/// when a line ends.
	/// </summary>
	int					m_nAccess;		// アクセス中
	int					m_nLineNum;

	TypeWord[]			m_TypeWords = new TypeWord[MAX_LINE];

	/// <summary>
	/// Backspace and miss totals are stored only when a line finishes, so BsCount and Miss leave
	/// out the active line.
	/// </summary>
	int[]				m_nBSLine = new int[MAX_LINE];
	int[]				m_nMissLine = new int[MAX_LINE];	// 総入力ミス数

	public TypeWords()
	{
		m_nAccess = 0;
		m_nLineNum = 0;

		// Set to 5 here; the trailing comment reads it as either 5 misses or 5 percent.
		m_nCheckMiss = 5;	// 5回 or 5%

		for ( int i = 0; i < MAX_LINE; i++ ) {
			m_TypeWords[i] = new TypeWord();
			m_TypeWords[i].Middle = false;

			m_nBSLine[i] = 0;
			m_nMissLine[i] = 0;
		}
	}
		
//.................................................
	public void SetText( Text[] text, ValueList[]input )
	{
		for ( int i = 0; i < MAX_LINE; i++ ) {
			m_TypeWords[i].m_Text	= text[i];
			// Each line gets its own list of input Text objects, which its MODE1 areas fill.
			m_TypeWords[i].m_Input	= input[i].List.ToArray();
		}
	}

//.................................................
	public void SetHighText( string str )
	{
		m_strHighText	= str;
	}

//.................................................
	public override void SetTouch( Touch touch )
	{
		for ( int i = 0; i < MAX_LINE; i++ ) {
			m_TypeWords[i].SetTouch( touch );
		}
	}

//-------------------------------------
	public override void Reset( string str )
	{
		base.Reset( string.Empty );
		m_nAccess = 0;
		for ( int i = 0; i < MAX_LINE; i++ ) {
			// The placeholder stops each line from building a random sentence before InitString
			// loads the real lines.
			m_TypeWords[i].Reset( "TEMP" );
		}

		InitString( str );
	}

//.................................................
	public override void InitString( string str )
	{
		m_nAccess = 0;

		string[] aryLine;
		aryLine = m_strHighText.Split( new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries );

		// The first line of the high text is skipped, and the remaining lines (at most 5) are the
		// ones typed; blank lines are dropped, since an empty line would make a random one.
		m_nLineNum = aryLine.Length - 1;
		for ( int i = 0; i < m_nLineNum; i++ ) {
			m_nBSLine[i] = 0;
			m_nMissLine[i] = 0;
			m_TypeWords[i].InitString( aryLine[i + 1] );
		}
		// 残りをクリア
		for ( int i = m_nLineNum; i < MAX_LINE; i++ ) {
			// Unused lines are blanked so text from an earlier run does not stay on screen.
			m_TypeWords[i].m_Text.text = string.Empty;
		}

		// Draws the cursor on the first line before typing begins.
		m_TypeWords[0].RefreshInput();
	}

//.................................................
	public override int GetCount()
	{
		int nCount = 0;
		for ( int i = 0; i < m_nLineNum; i++ ) {
			nCount += m_TypeWords[i].GetCount();
		}
		return nCount;
	}

//-------------------------------------
	public override int GetPassCount()
	{
		int nCount = 0;
		for ( int i = 0; i < m_nAccess; i++ ) {
			nCount += m_TypeWords[i].GetCount();
		}
		nCount += m_TypeWords[m_nAccess].GetPassCount();
		return nCount;
	}

//-------------------------------------
	public override int BsCount()
	{
		int nBs = 0;

		for ( int i = 0; i < m_nLineNum; i++ ) {
			nBs += m_nBSLine[i];
		}

		return nBs;
	}

//-------------------------------------
	public override int Miss()
	{
		int nMiss = 0;
		for ( int i = 0; i < m_nLineNum; i++ ) {
			nMiss += m_nMissLine[i];
		}
		return nMiss;
	}

//.................................................
	// 結果を出して終了のときにのみ使われる
	public override float GetTime()
	{
		float now = Time.time;
		if ( m_TypeWords[0].GetStartTime() == 0 ) {
			return 0;
		}

		return now - m_TypeWords[0].GetStartTime();
	}

//.................................................
	// ポーズ時間分シフト
	public override void ShiftStartTime( float f )
	{
		m_TypeWords[0].ShiftStartTime( f );
	}

//.................................................
	//-------------------------------------
	public override bool Update()
	{
		// [BS]の戻り処理
		bool	bTop;
		bTop = m_TypeWords[m_nAccess].IsTop();
		// IsBS is polled only when the active line is at its start; a held Backspace then moves to
		// the previous line.
		if ( bTop && m_nAccess > 0 && m_TypeWords[m_nAccess].IsBS() ) {
			m_TypeWords[m_nAccess].m_Input[0].text = string.Empty;
			m_nAccess--;
			// LastStep takes back that line's last character, so a single press both changes line
			// and deletes one character.
			m_TypeWords[m_nAccess].LastStep();

			// 一つ前のライン処理中に[BS]を入力できるように
			m_TypeWords[m_nAccess].SetBSTime( m_TypeWords[m_nAccess + 1] );

			return true;
		}

		// 入力処理
		bool bNormal = m_TypeWords[m_nAccess].Update();

		// 単語終了
		if ( !bNormal ) {
			// [BS]回数を丸める
			m_nBSLine[m_nAccess]	= m_TypeWords[m_nAccess].BsCount();
			// Totals are copied once the line is done, because later lines do not change them.
			m_nMissLine[m_nAccess]	= m_TypeWords[m_nAccess].Miss();

			// 終了
			if ( m_nAccess >= m_nLineNum - 1 ) {
				m_fPassTime	= GetTime();
				return false;
			}

			m_nAccess++;
			// The next line's cursor is drawn at once.
			m_TypeWords[m_nAccess].RefreshInput();
		}

		return true;
	}
}

/// <summary>
/// Plain record of a clear count and a data value, with time left at its default.
/// </summary>
public class LessonData
{
	public int		nClear;
	public int		nData;
	public DateTime	time;

	public LessonData()
	{
		nClear = 0;
		nData = 0;
	}
}

//*************************************
public class RecordData
{
	public int		nType;
	public int		nSpeed;
	public int		nPer;
	public int		nScore;
	public DateTime	time;

	public RecordData()
	{
		nType = 0;
		nSpeed = 0;
		nPer = 0;
		nScore = 0;
	}

//*************************************
	public RecordData Clone()
	{
		// MemberwiseClone copies each field, and since every field here is a value type the clone
		// shares nothing with the original.
		return (RecordData)MemberwiseClone();
	}
}
