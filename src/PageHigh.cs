/*
 * Runs a long-passage typing round and shows its timing. ValueList wraps a List of Text so that
 * per-line rows can be serialized as array elements. Start fetches the typing engine into bs from
 * m_Touch, gives it the UI rows and the passage, resets it, shows the best record if the passage
 * has been cleared, and applies saved display options. Update then drives bs each frame while
 * m_bPlay is set. When bs.Update returns false, Update stores the clear result and loads "Topic3"
 * additively. CheckChanged and CheckChanged2 cast bs to TypeRomes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

//! 上級モード
[Serializable]
public class ValueList {
    /// <summary>
    /// Rows of Text for one passage line. The constructor replaces the field with the list it is
    /// given.
    /// </summary>
    public List <Text> List = new List <Text>();
    public ValueList(List <Text> list){
        List = list;
    }
}
/// <summary>
/// One long-passage page serves "High" (English words) and any other name (Japanese romaji),
/// picking the typing engine, text and record table by name.
/// </summary>
public class PageHigh : PageAbstract {
    /// <summary>
    /// Number of passage lines; every per-line array below is sized by it.
    /// </summary>
    private const int MAX_LINE = 5;

    //! 練習文書
    public Text m_Title;
    public Text[] m_Text = new Text[MAX_LINE];
    public ValueList[] m_Input = new ValueList[MAX_LINE];
    public Text[] m_InputPart = new Text[MAX_LINE];
    public ValueList[] m_Bar = new ValueList[MAX_LINE];
    //! チェックボックス
    public Toggle[] m_Check = new Toggle[2];
    //! 経過時間
    public Text m_Time;
    public Toggle m_Simple;
    public Image[] m_Frame = new Image[2];
    public Button m_HelpButton;
    public Text[] m_BestText;
    /// <summary>
    /// Elapsed time in tenths of a second, now and at the last redraw of m_Time.
    /// </summary>
    private int m_nTime10;
    private int m_nPrevTime10;

    //! スタート
    protected override void Start() {
        User user = m_Touch.GetUser();
        LessonData data = null;
        if(m_strName == "High") {
            // m_Touch.Ready chooses between setting the title and counting a play. Play counter 5
            // belongs to this branch and 6 to the other.
            if(m_Touch.Ready) {
                m_Touch.SetHighTitle("兎の穴をまっさかさま");
            } else {
                //! プレイ回数アップ
                user.m_nPlayNum[5]++;
            }
            bs = m_Touch.GetTypeWords();
            TypeWords tw = (TypeWords)bs;
            tw.SetText(m_Text, m_Input);
            tw.SetHighText(m_Touch.GetHighText());
            // The record is looked up by the static HighMenu and HighMenu2 indices: in m_HighData
            // for "High", and in m_HighData2 otherwise.
            data = user.m_HighData[Touch.HighMenu][Touch.HighMenu2];
        } else {
            if(m_Touch.Ready) {
                m_Touch.SetHighTitle("吾輩は猫である");
            } else {
                //! プレイ回数アップ
                user.m_nPlayNum[6]++;
            }
            bs = m_Touch.GetTypeRomes();
            TypeRomes tr = (TypeRomes)bs;
            tr.SetText(m_Text, m_Input, m_InputPart, m_Bar);
            tr.SetRomeMode(user.m_bRomeMode);
            tr.SetHighText(m_Touch.GetHighText2());
            tr.Speed(false);
            data = user.m_HighData2[Touch.HighMenu][Touch.HighMenu2];
        }
        // Reset runs after the engine has received its rows and passage.
        bs.Reset(string.Empty);
        m_Title.text = m_Touch.GetHighTitle();

        ShowTime(false);

        if(data.nClear > 0) {
            m_BestText[0].enabled = true;
            m_BestText[1].enabled = true;
            int nCount = bs.GetCount();
            // nData is a per-minute speed, so the best time is the passage length divided by that
            // speed: 300 characters at 150/min gives 120 s, shown as 2分0秒.
            float fTime = (float)nCount*(60.0f/data.nData);
            int nMinute = (int)(fTime/60);
            int nSec = (int)(fTime%60);
            m_BestText[1].text = nMinute.ToString()+"分"+nSec.ToString()+"秒 ("+data.nData.ToString()+"／分)";
        }
        if(!m_Touch.Ready) {
            if(m_strName == "High2") {
                // Only High2 applies the ruby and hiragana options. Both pages apply the frame
                // option from config 5,2.
                CheckChanged(user.m_nConfig[6][1]==1?true:false);
                CheckChanged2(user.m_nConfig[6][0]==1?true:false);
            }
            SimpleChanged(user.m_nConfig[5][2]==1?true:false);
        }

        base.Start();

        m_Touch.PlayBgm(1);
    }

    //! 更新
    public override void Update() {
        //! 画面遷移中用
        if(!m_Touch.IsFrontPage(this)) {
            // Nothing runs, not even base.Update, while another page is in front.
            return;
        }

        base.Update();

        if(m_bPlay) {
            ShowTime(true);

            bool bReturn = bs.Update();
            if(!bReturn) {
                m_bPlay = false;
                // The result is handed over through m_Touch before the next scene loads on top of
                // this one.
                m_Touch.Clear = bs.IsClear();
                m_Touch.LoadScene = true;
                SceneManager.LoadSceneAsync("Topic3", LoadSceneMode.Additive);
            }
        }
    }

    //! 時間表示
    private void ShowTime(bool bNormal) {
        //! 経過時間表示
        m_nTime10 = (int)(bs.GetTime()*10);
        // The text is redrawn only after more than 0.5 s has passed or a new run began, unless forced. Speed stays 0
        // before 0.1 s so there is no divide by zero. For example, 90 characters in 45 s gives
        // 120/min.
        if((m_nTime10 - m_nPrevTime10 > 5) || m_nTime10 < m_nPrevTime10 || !bNormal) {
            // Whole seconds: 125 tenths gives 12 s, shown as 0分12秒.
            int nTime = m_nTime10 / 10;

            int nSpeed = 0;
            if(m_nTime10 > 0) nSpeed = (int)(60.0f*((float)bs.GetPassCount()/bs.GetTime()));
            string str = "経過時間  "+(nTime/60)+"分"+(nTime%60)+"秒"+" ("+nSpeed+"／分)";
            m_Time.text = str;
            m_nPrevTime10 = m_nTime10;
        }
    }

    //! 設定
    public void OnCustom() {
        LoadScene("Custom");
    }

    //! チェック変化
    public void CheckChanged (bool flag) {
        //! ルビの切替
        TypeRomes tr = (TypeRomes)bs;
        tr.Ruby(flag);
    }

    //! チェック変化2
    public void CheckChanged2 (bool flag) {
        //! ひらがなのみに変更
        TypeRomes tr = (TypeRomes)bs;
        // ErasePart receives the inverse of the check, so a checked box passes false.
        tr.ErasePart(flag?false:true);
    }

    //! チェック変化2
    public void SimpleChanged (bool flag) {
        // With the option on, frame 1's object is shown and frame 0's image hidden; with it off,
        // the reverse.
        if(flag) {
            m_Frame[1].gameObject.SetActive(true);
            m_Frame[0].enabled = false;
        } else {
            m_Frame[0].enabled = true;
            m_Frame[1].gameObject.SetActive(false);
        }
    }
}
