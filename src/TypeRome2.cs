/*
 * Runs a typing drill as a round of short strings, handing the matching and display of each string
 * to one TypeRome instance and moving to the next string when that one is finished. Reset chooses
 * the round's strings in one of three ways: from a '$'-separated argument, by a weighted random
 * draw from lesson list 0, or from the whole list for the current lesson and step. It then
 * measures every string with a separate TypeRome to get the character totals. Update takes at most
 * one key per frame and passes it to TypeRome.Reaction, spotting a miss when TypeRome's miss total
 * changes. It then refreshes the key highlight and the gauge. The table setters must be called
 * before Reset, because the counting instance in ResetCount reads the stored rome ID, rome and
 * kana tables.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class TypeRome2 : My.Type {
    private TypeRome    m_TypeRome;
    /// <summary>
    /// Number of strings in a round; starts at 12 and is replaced by the list size in the
    /// lesson/step branch of Reset.
    /// </summary>
    private int         m_nRunNum;
    /// <summary>
    /// Index of the string being typed; it reaches m_nRunNum once the round is done.
    /// </summary>
    private int         m_nRun;
    private string[]    m_strRunRome;
    private int[]       m_nRomeID;
    private string[][]  m_strRome;
    private string[]    m_strKana;
    /// <summary>
    /// Lesson string lists indexed [lesson, list]. List 0 feeds the random draw, and m_nStep picks
    /// the list when lists 1 and 2 are both non-empty.
    /// </summary>
    private List<string>[,]
                        m_LowList = new List<string>[7, 3];
    /// <summary>
    /// Last miss total read from TypeRome; a difference after Reaction means the latest key was a
    /// miss.
    /// </summary>
    private int         m_nPreMiss;
    private int         m_nCount;
    /// <summary>
    /// Character count of each string, filled by ResetCount and summed by GetPassCount for finished
    /// strings.
    /// </summary>
    private int[]       m_nRunCount = new int[MAX_RUN];
    private const int   MAX_RUN = 30;
    public Text         m_SpeedTest;

    public TypeRome2() {
        m_TypeRome = new TypeRome();
        m_TypeRome.Middle = false;
        m_TypeRome.SetMode(MODE.MODE2);
        m_strRunRome = new string[MAX_RUN];
        m_nRunNum = 12;
        m_nRun = 0;
        m_nPreMiss = 0;
        m_nCount = 0;
        m_TypeRome.BsValid(false);
        // IsClear needs an accuracy of at least this percentage.
        m_nCheckPer = 80;
    }

//==============================================================
    public int Run
    {
        set { m_nRun = value; }
        get { return m_nRun; }
    }
    public int RunNum
    {
        set { m_nRunNum = value; }
        get { return m_nRunNum; }
    }
//==============================================================
    public void SetText(Text text, Text input, Text inputPart, Text[] bar)
    {
        m_TypeRome.m_Text = text;
        m_TypeRome.m_Input[0] = input;
        m_TypeRome.SetPartInput(inputPart, bar);
    }
    public override void SetRomeMode(bool flag)
    {
        m_bRomeMode = flag;
        m_TypeRome.SetRomeMode(flag);
    }
    public override void SetTouch(Touch touch)
    {
        m_Touch = touch;
        m_TypeRome.SetTouch(touch);
    }
    public void SetRomeID(int[] nRomeID) {
        m_nRomeID = nRomeID;
        m_TypeRome.SetRomeID(nRomeID);
    }
    public void SetRome(string[][] strRome) {
        m_strRome = strRome;
        m_TypeRome.SetRome(strRome);
    }
    public void SetKana(string[] strKana) {
        m_strKana = strKana;
        m_TypeRome.SetKana(strKana);
    }
    public void SetKanaData(Dictionary<char, char> d) {
        m_TypeRome.SetKanaData(d);
    }
    public void SetLowFile(List<string>[,] list) {
        // Copies the 7x3 grid of list references into this object's own array, element by element.
        for(int i = 0; i < 7; i++) {
            for(int j = 0; j < 3; j++) {
                m_LowList[i, j] = list[i, j];
            }
        }
    }
//==============================================================
    public override void ResetWeak(string str) {
        const string    str1 = "asdfghjklqwertyuiopzxcvbnm-"; 
        const string    str2 = "ｱｲｳｴｵｶｷｸｹｺｻｼｽｾｿﾀﾁﾂﾃﾄﾅﾆﾇﾈﾉﾊﾋﾌﾍﾎﾏﾐﾑﾒﾓﾔﾕﾖﾗﾘﾙﾚﾛﾜｦﾝｧｨｩｪｫｬｭｮｯｰﾞﾟ";
        // An empty argument selects the default key set: keyboard letters in rome mode, half-width
        // kana otherwise.
        if(str.Length == 0) {
            if(m_bRomeMode) {
                str = str1;
            } else {
                str = str2;
            }
        }
        // Every key gets a fresh zeroed entry, so earlier weak-key statistics are dropped.
        m_WeakInfo = new WeakInfo[str.Length];
        for(int i = 0; i < str.Length; i++) {
            m_WeakInfo[i].key = str[i];
            m_WeakInfo[i].miss = 0;
            m_WeakInfo[i].input = 0;
            m_WeakInfo[i].num = 0;
        }
    }
    public override void Reset(string str) {
        m_TypeRome.Reset("[TEMP]");
        base.Reset("");
        m_nRun = 0;
        m_nPreMiss = 0;
        if(str.Length > 0) {
            // For example, "ka$ki$ku" gives three candidates, and each of the m_nRunNum slots gets
            // one at random, with repeats allowed.
            string[]    s = str.Split('$');
            int         nMaxRow = s.Length;
            for(int i = 0; i < m_nRunNum; ++i) {
                m_strRunRome[i] = s[UnityEngine.Random.Range(0, nMaxRow)];
            }
        } else if(m_LowList[m_nLesson, 1].Count == 0 ||
                m_LowList[m_nLesson, 2].Count == 0) {
            // Used when list 1 or 2 of the lesson is empty. All weights start at zero, so GetID
            // prefers strings not yet drawn in this round.
            int nMaxRow = m_LowList[m_nLesson, 0].Count;
            m_nWeight = new int[nMaxRow];
            for(int i = 0; i < nMaxRow; i++) {
                m_nWeight[i] = 0;
            }
            for(int i = 0; i < m_nRunNum; ++i) {
                m_strRunRome[i] = m_LowList[m_nLesson, 0][GetID()];
            }
        } else {
            // Otherwise the round is exactly the current step's list, in order, capped at MAX_RUN.
            m_nRunNum = m_LowList[m_nLesson, m_nStep].Count;
            if(m_nRunNum > MAX_RUN) {
                m_nRunNum = MAX_RUN;
                Debug.Log("m_nRunNumがMAX_RUNをオーバー");
            }
            for(int i = 0; i < m_nRunNum; ++i) {
                m_strRunRome[i] = m_LowList[m_nLesson, m_nStep][i];
            }
        }
        // ResetCount must follow the string selection because it measures the chosen strings;
        // InitString then loads string 0.
        ResetCount();
        InitString("");
        m_Page.ResetGage(0);
        RefreshGage();
        FocusKey();
        // With a delayed focus mode the timers start at reset instead of on the first key.
        if(m_nDelayFocus > 0) {
            m_fStartTime = m_fInputTime = Time.time;
        }
        if(m_SpeedTest != null) {
            m_SpeedTest.text = "1 / " + m_nRunNum;
        }
    }
    /// <summary>
    /// Makes up to 20 random probes and returns the first index with weight 0; otherwise it returns
    /// the probed index with the smallest weight, keeping the earlier one on a tie. Example with
    /// weights {1,2,1} and probes 1,0,2: index 1 is taken, then index 0; index 2 ties and is
    /// skipped, so the result is 0 and its weight becomes 2.
    /// </summary>
    private int GetID() {
        // Start value, so the first probe with a weight below it is accepted.
        const int   DUMMY = 10000;
        int         n = DUMMY;
        int         id = 0;
        for(int i = 0; i < 20; ++i) {
            int     nTemp;
            nTemp = UnityEngine.Random.Range(0, m_nWeight.Length);
            if(m_nWeight[nTemp] >= 1) {
                if(m_nWeight[nTemp] < n) {
                    n = m_nWeight[nTemp];
                    id = nTemp;
                }
            } else {
                id = nTemp;
                break;
            }
        }
        m_nWeight[id]++;
        return id;
    }
//==============================================================
    public override void InitString(string str)
    {
        // The argument is ignored; the string for the current index m_nRun is loaded.
        m_TypeRome.InitString(m_strRunRome[m_nRun]);
        FocusKey();
    }
    public override void ErasePart(bool flag)
    {
        m_TypeRome.ErasePart(flag);
    }
    public override void Ruby(bool flag)
    {
        m_TypeRome.Ruby(flag);
    }
    public override void Speed(bool flag)
    {
        m_TypeRome.Speed(flag);
    }
    public override char NowChar()
    {
        return m_TypeRome.NowChar();
    }
    public override int GetCount()
    {
        return m_nCount;
    }
    /// <summary>
    /// Uses a separate TypeRome with Normal off, so measuring every string leaves the live instance
    /// untouched.
    /// </summary>
    private void ResetCount() {
        int         nCount = 0;
        TypeRome    tt = new TypeRome();
        tt.SetRomeID(m_nRomeID);
        tt.SetRome(m_strRome);
        tt.SetKana(m_strKana);
        tt.SetRomeMode(m_bRomeMode);
        tt.Normal = false;
        for(int i = 0; i < m_nRunNum; ++i) {
            tt.InitString(m_strRunRome[i]);
            m_nRunCount[i] = tt.GetCount();
            nCount += m_nRunCount[i];
        }
        m_nCount = nCount;
    }
    /// <summary>
    /// Finished strings count in full and the current one counts its progress. Example: counts
    /// 5,4,6 with m_nRun 2 and 3 characters typed give 5+4+3=12.
    /// </summary>
    public override int GetPassCount()
    {
        int     nCount = 0;
        for(int i = 0; i < m_nRun; ++i) {
            nCount += m_nRunCount[i];
        }
        if(m_nRun < m_nRunNum) {
            nCount += m_TypeRome.GetPassCount();
        }
        return nCount;
    }
    /// <summary>
    /// Integer percentage of presses that were not misses, truncated; 100 before any key. Example:
    /// 20 hits and 3 misses give 17/20*100 = 85.
    /// </summary>
    public override int GetPer()
    {
        int     n1 = Hit();
        int     n2 = Miss();
        if(n1 == 0) {
            return 100;
        }
        return (int)((float)(n1 - n2) / (float)n1 * 100);
    }
    public override int Miss()
    {
        return m_nMiss;
    }
    public override bool IsClear()
    {
        int     n = GetPer();
        if(n >= m_nCheckPer) {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Returns false only when the last string of the round is completed, and true otherwise,
    /// including frames with no printable input.
    /// </summary>
    public override bool Update()
    {
        char    c;
        char    cNow = Char.ToUpper(m_TypeRome.NowChar());
        CheckDelay(cNow);
        
        // In kana mode, Shift with 0 is turned into a fixed kana character instead of reading
        // Input.inputString.
        bool    bWo = KeyDownWo();
        if(bWo) {
            c = 'ｦ';
        } else {
            if(Input.inputString.Length == 0) {
                return true;
            }
            // Only the first character typed in this frame is used. It serves only to flash the
            // missed key, because Reaction makes the judgment.
            c = Input.inputString[0];
            if(C.IsPrint(c) == false) {
                return true;
            }
        }

        if(m_fStartTime == 0.0f) {          // 開始
            m_fStartTime = m_fInputTime = Time.time;
        }
        // The expected character is taken before Reaction advances, so the timing is credited to
        // the key just typed.
        char    cPre = m_TypeRome.NowChar();
        bool    bContinue = m_TypeRome.Reaction();
        if(m_nPreMiss != m_TypeRome.Miss()) {
            m_nPreMiss = m_TypeRome.Miss();
            ++m_nMiss;
            char    upperKey = Char.ToUpper(c);
            m_Keyboard.MissKey(upperKey.ToString());
            AddWeak(m_TypeRome.NowChar());
        } else {
            // Key intervals are recorded only after the first character has passed.
            if(GetPassCount() > 1) {
                AddInputTime(cPre, Time.time - m_fInputTime);
            }
            m_fInputTime = Time.time;
            if(bContinue) {
                FocusKey();
            }
        }
        // Counts every press, misses included, so Hit minus Miss in GetPer is the number of
        // correct presses.
        ++m_nHit;
        if(!bContinue) {
            // The current string is complete: clear the miss tracking for the next string's fresh
            // TypeRome totals.
            m_nPreMiss = 0;
            ++m_nRun;
            if(m_nRun < m_nRunNum) {
                m_TypeRome.Reset("[TEMP]");
                InitString("");
                RefreshGage();
                if(m_SpeedTest != null) {
                    m_SpeedTest.text = (m_nRun+1).ToString() + " / " + m_nRunNum;
                }
                return true;
            }
            // The round is over: store the total time and clear the key highlights.
            m_fPassTime = GetTime();
            m_Keyboard.FocusKey("");
            m_Keyboard.MissKey("");
            m_Page.EraseFinger();            // 終了
            RefreshGage();
            return false;
        }
        RefreshGage();
        return true;
    }
    private bool KeyDownWo() {
        if(m_bRomeMode) { return false; }
        if(Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) {
            if(Input.GetKeyDown(KeyCode.Alpha0)) {
                return true;
            }
        }
        return false;
    }
//==============================================================
    private void RefreshGage()
    {
        // The number of strings still remaining is passed to the gauge.
        int n = m_nRunNum - m_nRun;
        m_Page.RefreshGage(GetPassCount(), GetCount(), n, Miss(), GetPer(), m_nCheckPer);
    }
    /// <summary>
    /// When m_nDelayFocus is 0, this highlights the expected key and its finger; when it is 1, it
    /// shows the finger only; any other value hides both. The miss highlight is cleared in every
    /// case.
    /// </summary>
    private void FocusKey()
    {
        if(m_Keyboard.IsStart() == false) { return; }
        if(m_nDelayFocus==0 || m_nDelayFocus==1) {
            char    cNow = Char.ToUpper(m_TypeRome.NowChar());
            if(m_nDelayFocus==0) {
                m_Keyboard.FocusKey(cNow.ToString());
            } else {
                m_Keyboard.FocusKey("");
            }
            m_Page.RefreshFinger(m_Keyboard.GetFinger(cNow));
        } else {
            m_Keyboard.FocusKey("");             // キーボード点滅
            m_Page.EraseFinger();            // 指マーク非表示
        }
        m_Keyboard.MissKey("");              // ミス点滅
    }
}
