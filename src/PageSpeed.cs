/*
 * Runs a speed-measurement typing session on a TypeRome2 engine taken from m_Touch. Start wires
 * the text fields and the on-screen keyboard into the engine, sets lesson 5, step 1 and a run
 * count of 8, applies two options from user config row 8, and starts BGM 1. While playing and in
 * front, Update advances the engine each frame and shows a live keystrokes-per-minute figure. When
 * the engine reports the end, Update shows the final speed, stores the clear result and loads the
 * Topic4 scene additively.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/**
 * @file    PageSpeed.cs
 * @brief   スピード測定練習ページ
 */
public class PageSpeed : PageAbstract
{
    public Text m_Text;
    public Text[] m_Bar = new Text[ 3 ];
    public Text m_Input;
    public Text m_InputPart;
    public Text m_Genre;
    public Text m_Speed;

    float m_fPrevPass;
    Keyboard m_Keyboard;


    /**
     * @brief Start()
     */
    protected override void Start()
    {
        GameObject keyboard = gameObject.transform.Find( "Keyboard" ).gameObject;
        m_Keyboard = keyboard.GetComponent< Keyboard >();
        m_Keyboard.SetIdle();

        User user = m_Touch.GetUser();

        // bs, from the base page, holds the same engine used through the TypeRome2 cast below.
        bs = m_Touch.GetTypeRome2();
        TypeRome2 rome = ( TypeRome2 )bs;

        rome.SetText( m_Text, m_Input, m_InputPart, m_Bar );
        rome.m_SpeedTest = m_Genre;
        rome.SetRomeMode( user.m_bRomeMode );
        rome.Speed( true );

        bs.SetPage( this );
        bs.SetKeyboard( m_Keyboard );

        bs.Lesson = 5;
        bs.Step = 1;
        rome.RunNum = 8;
        // Reset comes after Lesson and Step are set.
        bs.Reset( string.Empty );

        // Config row 8 slot 0 at 0 turns ErasePart on; slot 1 at 1 turns Ruby on.
        if ( user.m_nConfig[ 8 ][ 0 ] == 0 )
        {
            rome.ErasePart( true );
        }
        else
        {
            rome.ErasePart( false );
        }

        if ( user.m_nConfig[ 8 ][ 1 ] == 1 )
        {
            rome.Ruby( true );
        }
        else
        {
            rome.Ruby( false );
        }

        // 0 marks this page; PageSpeed2 sets 1.
        m_Touch.SpeedStep = 0;

        m_bChangeOrder = true;

        base.Start();

        m_Touch.PlayBgm( 1 );
    }


    /**
     * @brief Play()
     */
    public override void Play()
    {
        m_Keyboard.Reset();

        base.Play();
    }


    /**
     * @brief Update()
     */
    public override void Update()
    {
        // While another page is in front, neither the base update nor the engine runs.
        if ( m_Touch.IsFrontPage( this ) == false )
        {
            return;
        }

        base.Update();

        if ( m_bPlay == true )
        {
            bool bPlay = bs.Update();
            ShowSpeed( true );

            if ( bPlay == false )
            {
                // Cleared first so this branch runs once per session.
                m_bPlay = false;
                ShowSpeed( false );

                m_Touch.Clear = bs.IsClear();
                m_Touch.LoadScene = true;
                SceneManager.LoadSceneAsync( "Topic4", LoadSceneMode.Additive );
            }
        }
    }


    /**
     * @brief スピード表示
     * @return  bNormal 途中経過表示ならtrue
     */
    void ShowSpeed( bool bNormal )
    {
        int nSpeed;

        if ( bNormal == true )
        {
            float fTime = bs.GetTime();

            // Skips the first half second, when a small elapsed time would give an extreme rate.
            if ( fTime < 0.5f )
            {
                return;
            }

            // Refreshes at most once every 0.1 s of engine time.
            if ( fTime - m_fPrevPass < 0.1f )
            {
                return;
            }

            m_fPrevPass = fTime;
            int nPassCount = bs.GetPassCount();

            // 150 passes in 30 s give 60 * 5 = 300.
            nSpeed = ( int )( 60f * ( nPassCount / fTime ) );
        }
        else
        {
            // The final figure comes from the engine rather than from the live formula.
            nSpeed = bs.GetSpeed();
        }

        m_Speed.text = nSpeed.ToString() + "打鍵／分";
    }
}
