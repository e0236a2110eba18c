using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class TypeRomes : My.Type {
    private const int   MAX_LINE = 4;
    private TypeRome[]  m_TypeRomes = new TypeRome[MAX_LINE];
    /// <summary>
    /// Per-line totals are stored here when a line completes in Update and zeroed in InitString.
    /// </summary>
    private int[]       m_nBSLine = new int[MAX_LINE];
    private int[]       m_nMissLine = new int[MAX_LINE];
    private int[]       m_nMissDotLine = new int[MAX_LINE];
    private string      m_strHighText;
    /// <summary>
    /// Index of the line being typed.
    /// </summary>
    private int         m_nAccess;
    private int         m_nLineNum;

    public TypeRomes() {
        m_nAccess = 0;
        m_nLineNum = 0;
        m_nCheckMiss = 5;

        for(int i = 0; i < MAX_LINE; ++i) {
            m_TypeRomes[i] = new TypeRome();
            m_TypeRomes[i].Middle = false;
            m_nBSLine[i] = 0;
            m_nMissLine[i] = 0;
            m_nMissDotLine[i] = 0;
        }
    }
//==============================================================
    public void SetText(Text[] text, ValueList[] input, Text[] inputPart, ValueList[] bar)
    {
        // The arrays must hold at least MAX_LINE entries; the ValueList lists are copied into
        // arrays.
        for(int i = 0; i < MAX_LINE; ++i) {
            m_TypeRomes[i].m_Text = text[i];
            m_TypeRomes[i].m_Input = input[i].List.ToArray();
            m_TypeRomes[i].SetPartInput(inputPart[i], bar[i].List.ToArray());
        }
    }
    public void SetHighText(string str)
    {
        m_strHighText = str;
    }
    public override void SetRomeMode(bool flag)
    {
        m_bRomeMode = flag;
        for(int i = 0; i < MAX_LINE; ++i) {
            m_TypeRomes[i].SetRomeMode(flag);
        }
    }
    public override void SetTouch(Touch touch)
    {
        for(int i = 0; i < MAX_LINE; ++i) {
            m_TypeRomes[i].SetTouch(touch);
        }
    }
    public void SetRomeID(int[] nRomeID)
    {
        for(int i = 0; i < MAX_LINE; ++i) {
            m_TypeRomes[i].SetRomeID(nRomeID);
        }
    }
    public void SetRome(string[][] strRome)
    {
        for(int i = 0; i < MAX_LINE; ++i) {
            m_TypeRomes[i].SetRome(strRome);
        }
    }
    public void SetKana(string[] strKana)
    {
        for(int i = 0; i < MAX_LINE; ++i) {
            m_TypeRomes[i].SetKana(strKana);
        }
    }
    public void SetKanaData(Dictionary<char, char> d) {
        for(int i = 0; i < MAX_LINE; ++i) {
            m_TypeRomes[i].SetKanaData(d);
        }
    }
//==============================================================
    public override void Reset(string str)
    {
        base.Reset("");
        m_nAccess = 0;
        for(int i = 0; i < MAX_LINE; ++i) {
            // All four instances are reset, even unused ones, before InitString loads the new
            // text.
            m_TypeRomes[i].Reset("[TEMP]");
        }
        InitString(str);
    }
    public override void InitString(string str)
    {
        m_nAccess = 0;
        // The argument is ignored; the text always comes from m_strHighText. For example,
        // "abc$def" gives two lines.
        string[]    s = m_strHighText.Split('$');
        m_nLineNum = s.Length;
        for(int i = 0; i < m_nLineNum; ++i) {
            m_nBSLine[i] = 0;
            m_nMissLine[i] = 0;
            m_nMissDotLine[i] = 0;
            m_TypeRomes[i].InitString(s[i]);
            m_TypeRomes[i].SetInputPos();
            // Lines after the first have their top hidden until they are reached.
            if(i > 0) { m_TypeRomes[i].EraseTop(); }
        }
    }
    public override void ErasePart(bool flag)
    {
        for(int i = 0; i < MAX_LINE; ++i) {
            m_TypeRomes[i].ErasePart(flag);
        }
        // Rehides the tops of the lines below the active one after ErasePart changes them.
        for(int i = m_nAccess+1; i < m_nLineNum; ++i) {
            m_TypeRomes[i].EraseTop();
        }
    }
    public override void Ruby(bool flag)
    {
        for(int i = 0; i < MAX_LINE; ++i) {
            m_TypeRomes[i].Ruby(flag);
        }
    }
    public override void Speed(bool flag)
    {
    for(int i = 0; i < MAX_LINE; ++i) {
            m_TypeRomes[i].Speed(flag);
        }
    }
    public override int GetCount()
    {
        int     nCount = 0;
        for(int i = 0; i < m_nLineNum; ++i) {
            nCount += m_TypeRomes[i].GetCount();
        }
        return nCount;
    }
    public override int GetPassCount()
    {
        int     nCount = 0;
        for(int i = 0; i < m_nAccess; ++i) {
            nCount += m_TypeRomes[i].GetCount();
        }
        // Completed lines count in full, plus the progress in the active line.
        nCount += m_TypeRomes[m_nAccess].GetPassCount();
        return nCount;
    }
    public override int BsCount()
    {
        int     n = 0;
        for(int i = 0; i < m_nLineNum; ++i) {
            n += m_nBSLine[i];
        }
        return n;
    }
    public override int GetPer()
    {
        int     n1 = GetCount();
        int     n2 = MissDot();
        int     n3 = BsCount();
        int     nHit = n1 + n3;

        // Accuracy is characters minus miss-dots over characters plus backspaces. Example: 40
        // characters, 2 miss-dots and 10 backspaces give 38/50*100 = 76.
        return (int)((float)(n1 - n2) / (float)nHit * 100);
    }
    public override int Miss()
    {
        int     n1 = 0;
        for(int i = 0; i < m_nLineNum; ++i) {
            n1 += m_nMissLine[i];
        }
        return n1;
    }
    private int MissDot()
    {
        int     n = 0;
        for(int i = 0; i < m_nLineNum; ++i) {
            n += m_nMissDotLine[i];
        }
        return n;
    }
    public override float GetTime()
    {
        float   temp = Time.time;
        if(m_TypeRomes[0].GetStartTime() == 0.0f) {
            return 0.0f;
        }
        return temp - m_TypeRomes[0].GetStartTime();
    }
    public override void ShiftStartTime(float f)
    {
        m_TypeRomes[0].ShiftStartTime(f);
    }
    public override bool Update()
    {
        bool    bTop = m_TypeRomes[m_nAccess].IsTop();
        if(bTop) {                              // 一番上で
            // A backspace at the top of any line but the first returns to the previous line, which
            // is moved to its last step and passed the line just left.
            if(m_nAccess > 0 && m_TypeRomes[m_nAccess].IsBS()) {     // バックスペースで
                m_TypeRomes[m_nAccess].EraseTop();

                m_nAccess--;
                m_TypeRomes[m_nAccess].LastStep();
                m_TypeRomes[m_nAccess].SetBSTime(m_TypeRomes[m_nAccess + 1]);
                return true;
            }
        }
        // When the active line's Update returns false, that line is done and its totals are saved.
        if(m_TypeRomes[m_nAccess].Update() == false) {
            m_nBSLine[m_nAccess] = m_TypeRomes[m_nAccess].BsCount();
            m_nMissLine[m_nAccess] = m_TypeRomes[m_nAccess].Miss();
            m_nMissDotLine[m_nAccess] = m_TypeRomes[m_nAccess].MissDot();
            // On the last line this ends the exercise and returns false; otherwise the next line
            // becomes active and its top is shown.
            if(m_nAccess >= m_nLineNum-1) {
                m_fPassTime = GetTime();
                return false;
            }
            m_nAccess++;
            m_TypeRomes[m_nAccess].ShowTop();
        }
        return true;
    }
}
