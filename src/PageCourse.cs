/*
 * Fills the course-selection page for the active menu and saves the player's check-box choices.
 * Start picks a builder by m_strName. "Course" runs HelpCourse, which reads m_Touch.GetMenu(0) to
 * set the heading, button captions, key hints, sprites, scene names and button order. Any other
 * name runs HelpCourse2, which loads the two skip check boxes from m_nConfig[8] and locks or
 * unlocks the challenge button. Refresh re-runs HelpCourse2 only for "Course2". Each check-box
 * handler returns unless the page name matches, writes one User field and calls SaveUser, playing
 * a sound only once m_bStart is set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

//! お題選択ページ
public class PageCourse : PageAbstract {
    /// <summary>
    /// Caption texts for the first three choice buttons, matched by index to m_Button.
    /// </summary>
    public Text[] m_ButtonText;
    /// <summary>
    /// Layout transforms of the choice buttons. Index 3 is also placed by the two advanced menus,
    /// so at least four entries are needed.
    /// </summary>
    public RectTransform[] m_rtButton;
    public Text m_Text;
    public Text m_Text2;
    public Text m_PopText;
    public Text m_PopText2;
    public Text m_PopText3;
    /// <summary>
    /// Illustration whose sprite depends on the menu. It is hidden when simple items are on, and in
    /// the unlocked ranked menu.
    /// </summary>
    public Image m_Image;
    public Toggle[] m_Check;
    public Toggle m_Simple;
    public Image m_SimplePanel;

    //! スタート
    protected override void Start() {
        // "Course" builds the normal course menu; every other page name gets the ranked menu.
        if(m_strName == "Course") {
            HelpCourse();
        } else {
            HelpCourse2();
        }
        
        // The talk clip plays once after a 0.5 s delay, then talk3 loops. Both are queued on track
        // 0, so they follow whatever is already playing there.
        if(m_Touch.IsAnimation() && m_Animation[0] != null) {
            m_Animation[0].state.AddAnimation(0, "talk", false, 0.5f);
            m_Animation[0].state.AddAnimation(0, "talk3", true, 0.0f);
        }
        
        base.Start();
    }

    //! スタート2
    protected override void Refresh() {
        // Only the ranked menu is rebuilt on Refresh, so its lock state and rank follow the latest
        // user data.
        if(m_strName == "Course2") {
            HelpCourse2();
        }
    }

    //! チェック変化
    public void OnCheckChanged () {
        if(m_strName != "Course2") return;
        // The sound plays only after m_bStart is set. Earlier calls still write and save the
        // value.
        if(m_bStart) m_Touch.PlaySE(0);

        User user = m_Touch.GetUser();
        // Stored as 1 or 0 in slot 8,0 rather than as a bool. HelpCourse2 reads it back by
        // comparing with 1.
        int nNum = m_Check[0].isOn?1:0;
        user.m_nConfig[8][0]= nNum;

        m_Touch.SaveUser();
    }

    //! チェック変化2
    public void OnCheckChanged2 () {
        if(m_strName != "Course2") return;
        if(m_bStart) m_Touch.PlaySE(0);

        User user = m_Touch.GetUser();
        int nNum = m_Check[1].isOn?1:0;
        user.m_nConfig[8][1]= nNum;

        m_Touch.SaveUser();
    }

    //! チェック変化2
    public void OnSimpleItemChanged () {
        if(m_strName != "Course") return;
        if(m_bStart) m_Touch.PlaySE(0);

        User user = m_Touch.GetUser();
        user.m_bSimpleItem = m_Simple.isOn;
        // m_Image is shown only while simple items are off.
        if(user.m_bSimpleItem) {
            m_Image.enabled = false;
        } else {
            m_Image.enabled = true;
        }

        m_Touch.SaveUser();
    }

    //! お題選択・説明編
    private void HelpCourse() {
        // Caption tables: s for the tutorial, s2 for practice, and s3 and s4 for the two advanced
        // menus, whose empty third entries belong to the hidden third button. sKey holds the key
        // hint appended to each caption.
        string[] s = new string[]{"説明編", "練習編", "実践編"};
        string[] s2 = new string[]{"基本練習", "英単語練習", "日本語練習"};
        string[] s3 = new string[]{"英単語練習", "日本語練習", string.Empty};
        string[] s4 = new string[]{"英文", "日本文", string.Empty};
        string[] sKey = new string[]{"(F)", "(J)", "(K)"};

        // Top y of the button column. In the two advanced menus, buttons 0, 1 and 3 are placed 90
        // apart, at y 260, 170 and 80.
        int nY = 260;

        //! 説明
        if(m_Touch.GetMenu(0) == 0) {
            m_Text.text = "<color=#ffb6de>チュートリアル</color>";
            m_Text2.text = "色々な説明";
            m_PopText.text = "タッチタイプについて説明、練習します";
            m_PopText2.text = "まずは基本から！";
            m_Button[2].gameObject.SetActive(true);
            for(int i = 0 ; i < 3 ; ++i) {
                m_ButtonText[i].text = s[i]+ButtonKey(sKey[i]);
                m_Button[i].image.sprite = m_Touch.GetButton2(1);
            }
            m_CloseButton.image.sprite = m_Touch.GetButton2(1);
            m_Image.sprite = m_Touch.GetItem(0);
            
            // All three tutorial choices lead to the same scene, "Tuto".
            for(int i = 0 ; i < 3 ; ++i) m_strScene[i] = "Tuto";
        }
        //! 練習
        if(m_Touch.GetMenu(0) == 1) {
            // Together with the SwapPosition call below, buttons 1 and 2 trade both their key
            // hints and key bindings and their places on screen.
            sKey[1] = "(K)";
            sKey[2] = "(J)";
            m_strButton[1] = "K";
            m_strButton[2] = "J";
            m_Text.text = "<color=#b0ed5f>初級コース</color>";
            m_Text2.text = "制限時間なしのやさしい練習";
            m_PopText.text = "ここでは制限時間なしの練習を行います";
            m_PopText2.text = "まず正確なタイピングを身につけましょう";
            m_Button[2].gameObject.SetActive(true);
            for(int i = 0 ; i < 3 ; ++i) {
                m_ButtonText[i].text = s2[i]+ButtonKey(sKey[i]);
                m_Button[i].image.sprite = m_Touch.GetButton2(2);
            }
            SwapPosition(m_rtButton[1], m_rtButton[2]);
            m_CloseButton.image.sprite = m_Touch.GetButton2(2);
            m_Image.sprite = m_Touch.GetItem(1);
        }
        //! 実践１
        if(m_Touch.GetMenu(0) == 2) {
            sKey[0] = "(J)";
            sKey[1] = "(F)";
            m_strButton[0] = "J";
            m_strButton[1] = "F";
            m_Text.text = "<color=#80ecf1>中級コース</color>";
            m_Text2.text = "制限時間付き練習";
            m_PopText.text = "制限時間付きの練習です";
            m_PopText2.text = "タイピングのスピードを上げましょう";
            m_Button[2].gameObject.SetActive(false);
            // Button 2 is hidden, so buttons 0 and 1 fill the first two rows and index 3 takes the
            // third.
            for(int i = 0 ; i < 2 ; ++i) m_rtButton[i].localPosition = new Vector2(330, nY-90*i);
            m_rtButton[3].localPosition = new Vector2(330, nY-180);
            for(int i = 0 ; i < 3 ; ++i) {
                m_ButtonText[i].text = s3[i]+ButtonKey(sKey[i]);
                m_Button[i].image.sprite = m_Touch.GetButton2(3);
            }
            // After the swap, button 0 (J) sits at y 170 and button 1 (F) at 260.
            SwapPosition(m_rtButton[0], m_rtButton[1]);
            m_CloseButton.image.sprite = m_Touch.GetButton2(3);
            m_Image.sprite = m_Touch.GetItem(2);
        }
        //! 実践２
        if(m_Touch.GetMenu(0) == 3) {
            sKey[0] = "(J)";
            sKey[1] = "(F)";
            m_strButton[0] = "J";
            m_strButton[1] = "F";
            m_Text.text = "<color=#f3c759>上級コース</color>";
            m_Text2.text = "長文の練習";
            m_PopText.text = "長文練習です";
            m_PopText2.text = "これであなたもタイプマスター！";
            m_Button[2].gameObject.SetActive(false);
            for(int i = 0 ; i < 2 ; ++i) m_rtButton[i].localPosition = new Vector2(330, nY-90*i);
            m_rtButton[3].localPosition = new Vector2(330, nY-180);
            for(int i = 0 ; i < 2 ; ++i) {
                m_ButtonText[i].text = s4[i]+ButtonKey(sKey[i]);
                m_Button[i].image.sprite = m_Touch.GetButton2(4);
            }
            m_CloseButton.image.sprite = m_Touch.GetButton2(4);
            SwapPosition(m_rtButton[0], m_rtButton[1]);
            // Random.Range with int arguments excludes the upper bound, so nR is 0 or 1 and the
            // picture is item 3 or 4.
            int nR = UnityEngine.Random.Range(0, 2);
            m_Image.sprite = m_Touch.GetItem(nR+3);
            
            // Both advanced choices lead to "HighMenu". The intermediate menu leaves m_strScene as
            // it was.
            for(int i = 0 ; i < 2 ; ++i) m_strScene[i] = "HighMenu";
        }
    }

    //! 位置入れ替え
    private void SwapPosition(RectTransform rt, RectTransform rt2) {
        // Only localPosition is exchanged; parent, size and anchors are untouched.
        Vector2 v = rt.localPosition;
        rt.localPosition = rt2.localPosition;
        rt2.localPosition = v;
    }

    //! ボタンに入れるキー
    private string ButtonKey(string s) {
        // Wraps a key hint in rich-text tags at size 24 in slightly transparent white, with a
        // leading space, so "(F)" is shown smaller after the caption.
        string str = "<size=24><color=#ffffffe0> "+s+"</color></size>";
        return str;
    }

    //! お題選択・ゲーム編
    private void HelpCourse2() {
        // HelpCourse2 sets up the ranked menu. It locks the challenge button until
        // reward 5 is earned, and otherwise shows the current rank.
        User user = m_Touch.GetUser();
        
        //! 記録更新押下スキップ設定ボタン
        m_Check[0].isOn = (user.m_nConfig[8][0]==1)?true:false;
        // Each box is on only when its stored value is exactly 1.
        m_Check[1].isOn = (user.m_nConfig[8][1]==1)?true:false;

        // While locked, the button image is dimmed and its text greyed with the outline off. Its
        // scene and key are then emptied, leaving the button with neither.
        if(user.m_nRewardLV[5] == 0) {
            m_PopText.text = "<color=#0000ff>レッスンクリアの合計回数が10回に達する</color>";
            m_PopText2.text = "をクリアするまで開放されません";
            m_Button[0].GetComponentInChildren<Image>().color = new Color(1, 1, 1, 0.6f);
            Text t = m_Button[0].GetComponentInChildren<Text>();
            t.text = "挑戦<size=24> (F)</size>";
            t.color = new Color(0.5f, 0.5f, 0.5f, 0.6f);
            t.GetComponent<Outline>().enabled = false;
            m_strScene[0] = string.Empty;
            m_strButton[0] = string.Empty;
        } else {
            m_PopText.text = "世界最速を目指しましょう！";
            // A rank of 0 or below counts as unranked and shows no line.
            if(user.m_nRank > 0) {
                m_PopText2.text = "現在"+user.m_nRank+"位にランクインしています";
            } else {
                m_PopText2.text = string.Empty;
            }
            m_PopText3.enabled = false;
            m_Image.enabled = false;
        }

        m_Touch.FocusRank = -1;
    }
}
