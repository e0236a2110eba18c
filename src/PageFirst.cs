/*
 * First-run settings page. The sound toggles write the BGM and SE flags. The two-choice toggle
 * applies a preset of practice defaults to the user through SetUser. On the "First2" page, Start
 * applies the preset for whichever toggle is on before base.Start, so the defaults are set even if
 * the player never touches it. OnNext, triggered by the button or the Return key, hands the page
 * to m_Touch.FirstNext only once.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

//! 設定ページ
public class PageFirst : PageAbstract {
    /// <summary>
    /// Set true by the first accepted OnNext and never cleared, so later presses are ignored.
    /// </summary>
    private bool m_bAlready;
    public Toggle[] m_Sound = new Toggle[2];
    public Toggle[] m_Toggle = new Toggle[2];

    //! スタート
    protected override void Start() {
        if(m_strName == "First2") {
            int nType = 0;
            // If both toggles are on, the higher index wins; if neither is on, preset 0 is used.
            for(int i = 0 ; i < 2 ; ++i) {
                if(m_Toggle[i].isOn) nType = i;
            }
            SetUser(nType);
        }

        base.Start();
    }

    //! BGM変化
    public void OnChangeBgm() {
        if(!m_bStart) return;

        User user = m_Touch.GetUser();
        user.m_bBgm = m_Sound[0].isOn;
        m_Touch.SaveUser();
    }

    //! SE変化
    public void OnChangeSE() {
        if(!m_bStart) return;

        User user = m_Touch.GetUser();
        user.m_bSE = m_Sound[1].isOn;
        m_Touch.SaveUser();
    }

    //! トグル変化用ループ処理
    public void OnToggleChanged(int number) {
        // Calls for a toggle being switched off do nothing. The preset is written and saved even
        // before m_bStart; only the sound waits for it.
        if(!m_Toggle[number].isOn) return;
        
        if(m_bStart) m_Touch.PlaySE(0);

        SetUser(number);

        m_Touch.SaveUser();
    }

    //! ユーザー情報設定
    private void SetUser(int number) {
        User user = m_Touch.GetUser();

        // Preset 0 sets slot 2 to 1 and slot 1 to 0 in rows 0 to 2, sets modes 0,0, 1,0 and 7,0 to
        // 0, sets slot 2 of rows 3 to 6 to 1, and turns both simple flags on. Any other number
        // writes the opposite values.
        if(number == 0) {
            //! 順番表示
            user.m_nConfig[0][2]= 1;
            user.m_nConfig[1][2]= 1;
            user.m_nConfig[2][2]= 1;
            user.m_nConfig[0][1]= 0;
            user.m_nConfig[1][1]= 0;
            user.m_nConfig[2][1]= 0;
            //! 練習モード
            user.m_nConfig[0][0]= 0;
            user.m_nConfig[1][0]= 0;
            //! 順番表示
            user.m_nConfig[3][2]= 1;
            user.m_nConfig[4][2]= 1;
            user.m_nConfig[5][2]= 1;
            user.m_nConfig[6][2]= 1;
            //! 説明モード
            user.m_nConfig[7][0]= 0;
            //! 親ラウンドモード
            user.m_bSimpleItem = true;
            //! アイテム開放モード
            user.m_bSimpleClear = true;
        }
        else {
            //! 順番表示
            user.m_nConfig[0][2]= 0;
            user.m_nConfig[1][2]= 0;
            user.m_nConfig[2][2]= 0;
            user.m_nConfig[0][1]= 1;
            user.m_nConfig[1][1]= 1;
            user.m_nConfig[2][1]= 1;
            //! 練習モード
            user.m_nConfig[0][0]= 1;
            user.m_nConfig[1][0]= 1;
            //! 順番表示
            user.m_nConfig[3][2]= 0;
            user.m_nConfig[4][2]= 0;
            user.m_nConfig[5][2]= 0;
            user.m_nConfig[6][2]= 0;
            //! 説明モード
            user.m_nConfig[7][0]= 1;
            //! 親ラウンドモード
            user.m_bSimpleItem = false;
            //! アイテム開放モード
            user.m_bSimpleClear = false;
        }
    }

    //! 次へ
    public void OnNext() {
        if(m_bAlready) return;
        if(m_bTransition) return;
        // Presses are ignored during a transition or while another page is in front of this one.
        if(!m_Touch.IsFrontPage(this)) return;

        m_Touch.PlaySE(0);
        m_bAlready = true;
        m_Touch.FirstNext(this);
    }

    //! 更新
    public override void Update() {
        base.Update();

        if(Input.GetKeyDown(KeyCode.Return)) {
            OnNext();
        }
    }
}
