/*
 * Shortcut overlay that jumps to another scene. It records when it opened. On hide, if a game was
 * in progress, it shifts the previous page's typing start time by the time spent open, so that
 * time does not count. Key presses or button clicks map to a scene number and an entry index
 * passed to m_Touch.Shortcut, and one choice is accepted per opening; Shift+Enter and the close
 * button release m_Touch.Hold.
 */
using UnityEngine;

/**
 * @file    PageShortcut.cs
 * @brief   ショートカットページ
 */
public class PageShortcut : PageAbstract
{
    float m_fShortcutTime;
    /// <summary>
    /// Set by the first accepted choice and never cleared here, so later clicks are ignored.
    /// </summary>
    bool m_bAlready;
    

    /**
     * @brief Start()
     */
    protected override void Start()
    {
        m_fShortcutTime = Time.time;
        base.Start();
    }


    public override void OnHideComplete()
    {
        bool bPlay = IsPlay();
        if ( bPlay == true )
        {
            PageAbstract prev = m_Touch.GetPrevPage( this );
            My.Type type = prev.GetMyType();
            // For example, opening at 40.0 s and hiding at 47.5 s shifts the start by 7.5 s.
            type.ShiftStartTime( Time.time - m_fShortcutTime );
        }

        base.OnHideComplete();
    }

    /**
     * @brief OnClick
     * @param number ボタン
     */
    public void OnClick( int number )
    {
        if ( m_bAlready == true )
        {
            return;
        }

        if ( m_bTransition == true )
        {
            return;
        }

        // Clicks are ignored unless this page is in front.
        if ( m_Touch.IsFrontPage( this ) == false )
        {
            return;
        }

        // Numbers below 0 keep their own value as the scene number with n at 0; 0-2 give scene 1,
        // 3-4 give scene 2, and 5 or more give scene 3, so 6 becomes scene 3 with n 1.
        int sceneNo = number;
        int n = 0;
        if ( number >= 0 && number <= 2)
        {
            sceneNo = 1;
            n = number;
        }
        if ( number >= 3 && number <= 4)
        {
            sceneNo = 2;
            n = number - 3;
        }
        if ( number >= 5 )
        {
            sceneNo = 3;
            n = number - 5;
        }

        if ( m_Touch.IsPractice() == true )
        {
            m_Touch.PlayBgm( 0 );
        }
        m_Touch.PlaySE( 0 );

        m_bAlready = true;
        m_Touch.Shortcut( sceneNo, n );
    }


    /**
     * @brief Update()
     */
    public override void Update()
    {
        // -3 means no key; the checks run in order, so if several keys go down in one frame the
        // last matching one wins, for example H over F.
        int button = -3;

        if ( Input.GetKeyDown( KeyCode.F ) == true )
        {
            button = -1;
        }
        if ( Input.GetKeyDown( KeyCode.J ) == true )
        {
            button = -2;
        }
        if ( Input.GetKeyDown( KeyCode.A ) == true )
        {
            button = 0;
        }
        if ( Input.GetKeyDown( KeyCode.S ) == true )
        {
            button = 2;
        }
        if ( Input.GetKeyDown( KeyCode.D ) == true )
        {
            button = 1;
        }

        if ( Input.GetKeyDown( KeyCode.K ) == true )
        {
            button = 4;
        }
        if ( Input.GetKeyDown( KeyCode.L ) == true )
        {
            button = 3;
        }

        if ( Input.GetKeyDown( KeyCode.G ) == true )
        {
            button = 6;
        }
        if ( Input.GetKeyDown( KeyCode.H ) == true )
        {
            button = 5;
        }

        // F and J give -1 and -2, which pass this test and reach OnClick as scene numbers.
        if ( button >= -2 ) 
        {
            OnClick( button );
            return;
        }

        // Enter closes the page only while a Shift key is held.
        if ( Input.GetKey( KeyCode.LeftShift ) == true
        || Input.GetKey( KeyCode.RightShift ) == true )
        {
            if ( Input.GetKeyDown( KeyCode.Return ) == true )
            {
                OnCloseButtonClick();
                return;
            }
        }

        if ( Input.GetKeyDown( KeyCode.Escape ) == true)
        {
            // Escape only clears Hold here and then falls through to base.Update.
            m_Touch.Hold = false;
        }

        base.Update();
    }


    /**
     * @brief OnCloseButtonClick()
     */
    protected override void OnCloseButtonClick()
    {
        m_Touch.Hold = false;

        base.OnCloseButtonClick();
    }


    /**
     * @brief ゲームをプレイ中か調べます。
     * @return  プレイ中ならtrue
     */
    bool IsPlay()
    {
        bool bPlay = false;

        // Play is detected from menu 0, the number of open pages and, for menu 4, the name of page
        // 2.
        if ( m_Touch.GetMenu( 0 ) == 1
        || m_Touch.GetMenu( 0 ) == 2 )
        {
            if ( m_Touch.GetPageNum() == 6 )
            {
                bPlay = true;
            }
        }

        if ( m_Touch.GetMenu( 0 ) == 3
        && m_Touch.GetPageNum() == 5 )
        {
            bPlay = true;
        }

        if ( m_Touch.GetMenu( 0 ) == 4
        && m_Touch.GetMenu( 1 ) == 0
        && m_Touch.GetPageNum() == 4 )
        {
            PageAbstract page = m_Touch.GetPage( 2 );
            // Only these three page names count as playing in that menu.
            if ( page.m_strName == "Speed"
            || page.m_strName == "Speed2"
            || page.m_strName == "Speed3" )
            {
                bPlay = true;
            }
        }

        return bPlay;
    }
}
