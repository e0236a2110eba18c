/*
 * Settings overlay opened from a practice page. Start asks m_Touch for the page underneath and, by
 * its name, copies the matching User fields into m_nToggle, m_nToggle2 and m_bCheck. It then hides
 * the options that do not apply, moves the remaining rows, and pushes the values into the visible
 * controls. Each change handler returns until m_bStart is set, writes one User value chosen by
 * that same page name, calls the page's matching method so it updates at once, and saves. When the
 * overlay closes in menus 2 or 3, OnHideComplete passes the time spent here to the previous page's
 * type engine.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

//! 設定ページ
public class PageCustom : PageAbstract {
    //! トグル
    public Toggle[] m_Toggle = new Toggle[2];
    /// <summary>
    /// One settings page is shared by several practice pages. The previous page's
    /// name decides which options show and which m_nConfig entries they read and write.
    /// </summary>
    public Toggle[] m_Toggle2 = new Toggle[2];
    //! チェック
    public Toggle[] m_Check = new Toggle[5];
    //! アイテム
    public GameObject[] m_gItem = new GameObject[9];
    /// <summary>
    /// Row transforms matching m_gItem by index. Start moves some rows to close gaps left by hidden
    /// options.
    /// </summary>
    public RectTransform[] m_rtItem = new RectTransform[9];
    //! 順番表示
    public GameObject m_Low;
    //! ルビ表示
    public GameObject m_Jp;
    /// <summary>
    /// Selected indices for m_Toggle and m_Toggle2. They stay 0 unless a branch in Start reads a
    /// stored value.
    /// </summary>
    private int m_nToggle;
    private int m_nToggle2;
    /// <summary>
    /// Check values gathered in Start, one per m_Check entry, and applied only to boxes still
    /// active in the hierarchy.
    /// </summary>
    private bool[] m_bCheck = new bool[5];

    /// <summary>
    /// Time.time when the overlay opened, read by OnHideComplete.
    /// </summary>
    private float m_fCustomTime;

    //! スタート
    protected override void Start() {
        m_nToggle = 0;
        m_nToggle2 = 0;
        for(int i = 0 ; i < 5 ; ++i) m_bCheck[i] = false;

        //! 設定開始時間
        m_fCustomTime = Time.time;

        User user = m_Touch.GetUser();

        //! ローマ字ホームポジション
        PageAbstract pa = m_Touch.GetPrevPage(this);
        // For "Low": m_nToggle is 0 when m_bNormalHome is true and 1 otherwise, m_nToggle2 comes
        // from config 0,0, and checks 0 and 1 come from config 0,1 and 0,2.
        if(pa.m_strName == "Low") {
            m_nToggle = user.m_bNormalHome?0:1;
            m_nToggle2 = user.m_nConfig[0][0];
            m_bCheck[0] = (user.m_nConfig[0][1]==1)?true:false;
            m_bCheck[1] = (user.m_nConfig[0][2]==1)?true:false;
            m_Check[2].gameObject.SetActive(false);
        }
        //! 日本語ホームポジション
        if(pa.m_strName == "Low2") {
            // Low2 reads its mode from config 1,0 and check 2 from m_bTranslate. Checks 0 and 1
            // still come from config row 0, as for Low.
            m_nToggle2 = user.m_nConfig[1][0];
            m_bCheck[2] = user.m_bTranslate;
            m_bCheck[0] = (user.m_nConfig[0][1]==1)?true:false;
            m_bCheck[1] = (user.m_nConfig[0][2]==1)?true:false;
            // The first three rows are hidden, and rows 3 to 5 move up 90 units each to fill the
            // space.
            for(int i = 0 ; i < 3 ; ++i) m_gItem[i].SetActive(false);
            for(int i = 3 ; i < 6 ; ++i) {
                Vector2 v = m_rtItem[i].localPosition;
                v.y += 90;
                m_rtItem[i].localPosition = v;
            }
        }
        //! ローマ字基本練習
        if(pa.m_strName == "Low3") {
            m_bCheck[0] = (user.m_nConfig[0][1]==1)?true:false;
            m_bCheck[1] = (user.m_nConfig[0][2]==1)?true:false;
            m_Low.SetActive(false);
            m_Check[2].gameObject.SetActive(false);
            // With the order row hidden, row 7 is placed at a fixed position.
            m_rtItem[7].localPosition = new Vector2(-115, 30);
        }
        //! 英単語基本
        if(pa.m_strName == "Middle" || pa.m_strName == "High") {
            // Middle keeps this check in config row 3 and High in row 5, the same rows
            // OnCheckChanged2 writes to.
            if(pa.m_strName == "Middle") {
                m_bCheck[1] = (user.m_nConfig[3][2]==1)?true:false;
            } else {
                m_bCheck[1] = (user.m_nConfig[5][2]==1)?true:false;
            }
            m_Low.SetActive(false);
            m_Check[0].gameObject.SetActive(false);
            m_Check[2].gameObject.SetActive(false);
            m_rtItem[7].localPosition = new Vector2(-115, 30);
        }
        //! 日本語基本
        if(pa.m_strName == "Middle2" || pa.m_strName == "High2") {
            // Check 3 reads index 1 and check 4 reads index 0 of row 4 for Middle2 or row 6 for
            // High2. OnCheckChanged4 and OnCheckChanged5 write back to the same slots.
            if(pa.m_strName == "Middle2") {
                m_bCheck[1] = (user.m_nConfig[3][2]==1)?true:false;
                m_bCheck[3] = (user.m_nConfig[4][1]==1)?true:false;
                m_bCheck[4] = (user.m_nConfig[4][0]==1)?true:false;
            } else {
                m_bCheck[1] = (user.m_nConfig[5][2]==1)?true:false;
                m_bCheck[3] = (user.m_nConfig[6][1]==1)?true:false;
                m_bCheck[4] = (user.m_nConfig[6][0]==1)?true:false;
            }
            m_Low.SetActive(false);
            m_Check[0].gameObject.SetActive(false);
            m_Check[2].gameObject.SetActive(false);
            // m_Jp is shown only for the Japanese pages, and row 7 moves to the right side.
            m_Jp.SetActive(true);
            m_rtItem[7].localPosition = new Vector2(125, 30);
        }

        for(int i = 0 ; i < 2 ; ++i) {
            // Only the toggle whose index equals the stored value is switched on; the other keeps
            // its scene state. A stored value outside 0 and 1 turns neither on.
            if(m_Toggle[i].gameObject.activeSelf && i == m_nToggle) m_Toggle[i].isOn = true;
            if(m_Toggle2[i].gameObject.activeSelf && i == m_nToggle2) m_Toggle2[i].isOn = true;
        }
        for(int i = 0 ; i < 5 ; ++i) {
            // activeInHierarchy is used rather than activeSelf, so boxes inside hidden rows are
            // skipped too.
            if(m_Check[i].gameObject.activeInHierarchy) m_Check[i].isOn = m_bCheck[i];
        }

        // Every change handler returns while m_bStart is false, so setting isOn above writes
        // nothing back as long as that flag is still unset.
        base.Start();
    }

    //! 消去完了
    public override void OnHideComplete() {
        // Only menus 2 and 3 shift the previous page's start time. The shift is the seconds spent
        // here: opened at 12.0 and closed at 20.0 passes 8.0.
        if(m_Touch.GetMenu(0) == 2 || m_Touch.GetMenu(0) == 3) {
            //!　タイムアタックの開始時間をずらす
            PageAbstract pa = m_Touch.GetPrevPage(this);
            My.Type mt = pa.GetMyType();
            mt.ShiftStartTime(Time.time - m_fCustomTime);
        }

        base.OnHideComplete();
    }

    //! トグル変化用ループ処理
    public void OnToggleChanged(int number) {
        if(!m_bStart) return;
        // Calls for a toggle that is off are ignored, so only a newly selected index is stored.
        if(!m_Toggle[number].isOn) return;
        m_nToggle = number;
        m_Touch.PlaySE(0);

        User user = m_Touch.GetUser();

        //! ローマ字ホームポジション
        PageAbstract pa = m_Touch.GetPrevPage(this);
        PageLow page = (PageLow)pa;
        if(pa.m_strName == "Low") {
            bool b = user.m_bNormalHome;
            user.m_bNormalHome = (m_nToggle == 0)?true:false;
            // HomeChanged runs only when the stored value actually changes.
            if(user.m_bNormalHome != b) page.HomeChanged();
        }

        m_Touch.SaveUser();
    }

    //! トグル変化用ループ処理2
    public void OnToggleChanged2(int number) {
        if(!m_bStart) return;
        if(!m_Toggle2[number].isOn) return;
        m_nToggle2 = number;
        m_Touch.PlaySE(0);

        User user = m_Touch.GetUser();

        //! ローマ字ホームポジション
        PageAbstract pa = m_Touch.GetPrevPage(this);
        PageLow page = (PageLow)pa;
        if(pa.m_strName == "Low") {
            // Low keeps its mode in config 0,0 and Low2 keeps it in 1,0. Both refresh the same
            // PageLow toggle display.
            user.m_nConfig[0][0]= m_nToggle2;
            page.RefreshToggle();
        }
        //! 日本語練習
        if(pa.m_strName == "Low2") {
            user.m_nConfig[1][0] = m_nToggle2;
            page.RefreshToggle();
        }

        m_Touch.SaveUser();
    }

    //! チェック変化
    public void OnCheckChanged () {
        if(!m_bStart) return;
        m_Touch.PlaySE(0);

        User user = m_Touch.GetUser();

        //! ローマ字ホームポジション
        PageAbstract pa = m_Touch.GetPrevPage(this);
        PageLow page = (PageLow)pa;
        // IndexOf matches any name that contains "Low", so Low, Low2 and Low3 all share config
        // 0,1.
        if(pa.m_strName.IndexOf("Low") >= 0) {
            user.m_nConfig[0][1]= m_Check[0].isOn?1:0;
            page.CheckChanged(m_Check[0].isOn);
        }

        m_Touch.SaveUser();
    }

    //! チェック変化2
    public void OnCheckChanged2 () {
        if(!m_bStart) return;
        m_Touch.PlaySE(0);

        User user = m_Touch.GetUser();

        //! ローマ字ホームポジション
        PageAbstract pa = m_Touch.GetPrevPage(this);
        // Names are matched by substring, so Middle and Middle2 share config 3,2, and High and
        // High2 share 5,2.
        if(pa.m_strName.IndexOf("Low") >= 0) {
            PageLow page = (PageLow)pa;
            user.m_nConfig[0][2]= m_Check[1].isOn?1:0;
            page.SimpleChanged(m_Check[1].isOn);
        }
        //! 日本語ホームポジション
        if(pa.m_strName.IndexOf("Middle") >= 0) {
            PageMiddle page = (PageMiddle)pa;
            user.m_nConfig[3][2]= m_Check[1].isOn?1:0;
            page.SimpleChanged(m_Check[1].isOn);
        }
        //! 短文
        if(pa.m_strName.IndexOf("High") >= 0) {
            PageHigh page = (PageHigh)pa;
            user.m_nConfig[5][2]= m_Check[1].isOn?1:0;
            page.SimpleChanged(m_Check[1].isOn);
        }

        m_Touch.SaveUser();
    }

    //! チェック変化3
    public void OnCheckChanged3 () {
        if(!m_bStart) return;
        m_Touch.PlaySE(0);

        User user = m_Touch.GetUser();

        //! 日本語練習
        PageAbstract pa = m_Touch.GetPrevPage(this);
        PageLow page = (PageLow)pa;
        if(pa.m_strName == "Low2") {
            // The translate flag is a bool field on User, not a config slot.
            user.m_bTranslate = m_Check[2].isOn;
            page.TranslateChanged(m_Check[2].isOn);
        }

        m_Touch.SaveUser();
    }

    //! チェック変化4
    public void OnCheckChanged4 () {
        if(!m_bStart) return;
        m_Touch.PlaySE(0);

        User user = m_Touch.GetUser();

        //! 日本語ホームポジション
        PageAbstract pa = m_Touch.GetPrevPage(this);
        if(pa.m_strName == "Middle2") {
            PageMiddle page = (PageMiddle)pa;
            user.m_nConfig[4][1]= m_Check[3].isOn?1:0;
            page.CheckChanged(m_Check[3].isOn);
        }
        if(pa.m_strName == "High2") {
            PageHigh page = (PageHigh)pa;
            user.m_nConfig[6][1]= m_Check[3].isOn?1:0;
            page.CheckChanged(m_Check[3].isOn);
        }

        m_Touch.SaveUser();
    }

    //! チェック変化5
    public void OnCheckChanged5 () {
        if(!m_bStart) return;
        m_Touch.PlaySE(0);

        User user = m_Touch.GetUser();

        //! 日本語ホームポジション ひらがなのみ
        PageAbstract pa = m_Touch.GetPrevPage(this);
        if(pa.m_strName == "Middle2") {
            PageMiddle page = (PageMiddle)pa;
            // Saved as 1 or 0, while the page receives the raw flag.
            user.m_nConfig[4][0]= m_Check[4].isOn?1:0;
            page.CheckChanged2(m_Check[4].isOn);
        }
        if(pa.m_strName == "High2") {
            PageHigh page = (PageHigh)pa;
            user.m_nConfig[6][0]= m_Check[4].isOn?1:0;
            page.CheckChanged2(m_Check[4].isOn);
        }
        m_Touch.SaveUser();
    }
}
