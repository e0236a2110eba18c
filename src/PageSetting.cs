/*
 * Edits user settings: romaji mode, animation, background music and background image. Start copies
 * the stored values into the toggles, greys out music tracks above the unlocked reward level, and
 * draws the first page of background thumbnails. The romaji and animation choices are held in
 * fields and written to the user only in OnHideComplete. That method saves and has the previous
 * touch page reapply its animation setting, while music and background choices go to the user at
 * once.
 */
using UnityEngine;
using UnityEngine.UI;

/**
 * @file    PageSetting.cs
 * @brief   設定ページ
 */
public class PageSetting : PageAbstract
{
    public Image m_Focus;
    public Text m_PageText;
    public Toggle[] m_RomeToggle = new Toggle[ 2 ];
    public Toggle[] m_AnimeToggle = new Toggle[ 2 ];
    /// <summary>
    /// The toggle index equals the track number stored in m_nBgm.
    /// </summary>
    public Toggle[] m_BgmToggle = new Toggle[ 4 ];
    public Text[] m_BgmText = new Text[ 4 ];
    /// <summary>
    /// Ten thumbnail slots per page; background numbers are page * 10 + slot.
    /// </summary>
    public Image[] m_BkgndImage = new Image[ 10 ];

    /// <summary>
    /// 0 means on and 1 means off, matching the toggle indices.
    /// </summary>
    int m_nRome;
    int m_nAnime;
    int m_nPage;


    /**
     * @brief Start()
     */
    protected override void Start()
    {
        User user = m_Touch.GetUser();

        // Only the matching toggle is switched on; the other one is not set here.
        m_nRome = user.m_bRomeMode ? 0 : 1;
        for ( int i = 0; i < 2; i++ )
        {
            if ( i == m_nRome )
            {
                m_RomeToggle[ i ].isOn = true;
            }
        }

        m_nAnime = user.m_bAnimation ? 0 : 1;
        for ( int i = 0; i < 2; i++ )
        {
            if ( i == m_nAnime )
            {
                m_AnimeToggle[ i ].isOn = true;
            }
        }


        Color Black = new Color( 50f / 255f, 50f / 255f, 50f / 255f );
        Color LightBlack = new Color( 50f / 255f, 50f / 255f, 50f / 255f, 0.4f );
        Color White = new Color( 1,1,1, 0.2f );
        for ( int i = 0; i < 4; i++ )
        {
            if ( i == user.m_nBgm )
            {
                m_BgmToggle[ i ].isOn = true;
            }

            // Tracks up to m_nRewardLV[4] are unlocked; at level 1, tracks 0 and 1 are usable
            // while 2 and 3 are disabled and faded.
            if ( i <= user.m_nRewardLV[ 4 ] )
            {
                m_BgmToggle[ i ].interactable = true;
                ColorBlock colors = m_BgmToggle[ i ].colors;
                colors.normalColor = Color.white;
                m_BgmToggle[ i ].colors = colors;
                m_BgmText[ i ].color = Black;
            }
            else
            {
                m_BgmToggle[ i ].interactable = false;
                ColorBlock colors = m_BgmToggle[ i ].colors;
                colors.normalColor = White;
                m_BgmToggle[ i ].colors = colors;
                m_BgmText[ i ].color = LightBlack;
            }
        }

        // Page count from the background total by integer division; 25 backgrounds give 24 / 10 =
        // 2, shown as "1/3".
        int page = ( m_Touch.BkgndNum - 1 ) / 10;
        m_PageText.text = ( m_nPage + 1 ).ToString() + "/" + ( page + 1 );
        SetBkgndList();

        base.Start();
    }


    /**
     * @brief OnRomeToggle
     * @param[in]   number
     */
    public void OnRomeToggle( int number )
    {
        // Toggles also fire when switched off; those calls are ignored, so only the newly selected
        // index is kept.
        if ( m_RomeToggle[ number ].isOn == false )
        {
            return;
        }

        m_nRome = number;

        // Sound is played only when m_bStart is true.
        if ( m_bStart == true )
        {
            m_Touch.PlaySE( 0 );
        }
    }


    /**
     * @brief OnAnimeToggle
     * @param[in]   number
     */
    public void OnAnimeToggle( int number )
    {
        if ( m_AnimeToggle[ number ].isOn == false )
        {
            return;
        }

        m_nAnime = number;

        if ( m_bStart == true )
        {
            m_Touch.PlaySE( 0 );
        }
    }


    /**
     * @brief OnBgmToggle
     * @param[in]   number
     */
    public void OnBgmToggle( int number )
    {
        if ( m_BgmToggle[ number ].isOn == false )
        {
            return;
        }

        User user = m_Touch.GetUser();
        // Unlike the romaji and animation choices, the track goes to the user right away so that
        // PlayBgm can switch to it.
        user.m_nBgm = number;

        if ( m_bStart == true )
        {
            m_Touch.PlaySE( 0 );
            m_Touch.PlayBgm( 0 );
        }
    }


    /**
     * @brief OnClick
     * @param[in]   number
     */
    public void OnClick( int number )
    {
        // Disabled slots have no background behind them.
        if ( m_BkgndImage[ number ].enabled == false )
        {
            return;
        }

        User user = m_Touch.GetUser();

        // Pages above m_nRewardLV[3] are shown faded and cannot be picked.
        if ( m_nPage > user.m_nRewardLV[ 3 ] )
        {
            return;
        }

        // Page 1, slot 3 selects background 13.
        user.m_nBkgnd = m_nPage * 10 + number;

        m_Focus.enabled = true;
        m_Touch.SetBkgnd( user.m_nBkgnd );

        RectTransform rt = m_Focus.GetComponent< RectTransform >();
        rt.localPosition = m_BkgndImage[ number ].GetComponent< RectTransform >().localPosition;

        m_Touch.PlaySE( 0 );
    }


    /**
     * @brief OnChangePage
     */
    public void OnChangePage()
    {
        // The cycle length is fixed at three pages, independent of the BkgndNum that Start uses
        // for its label.
        const int MAX_BKGND_PAGE = 2;

        m_nPage++;
        if( m_nPage > MAX_BKGND_PAGE )
        {
            m_nPage = 0;
        }

        m_PageText.text = ( m_nPage + 1).ToString() + "/" + ( MAX_BKGND_PAGE + 1 );
        SetBkgndList();

        m_Touch.PlaySE( 0 );
    }


    /**
     * @brief OnHideComplete()
     */
    public override void OnHideComplete()
    {
        User user = m_Touch.GetUser();

        // Converts the toggle index back to a flag: 0 becomes true.
        user.m_bRomeMode = ( m_nRome == 0 ) ? true : false;
        user.m_bAnimation = ( m_nAnime == 0 ) ? true : false;

        m_Touch.SaveUser();

        // The previous page must be a PageTouch, or the cast throws.
        PageTouch prev = ( PageTouch )m_Touch.GetPrevPage( this );
        prev.SetAnimation();

        base.OnHideComplete();
    }

    /**
     * @brief 背景リストのセット
     */
    void SetBkgndList()
    {
        User user = m_Touch.GetUser();

        Color c;
        // The whole page is faded when it is locked.
        if ( m_nPage <= user.m_nRewardLV[ 3 ] )
        {
            c = new Color( 1f, 1f, 1f, 1f );
        }
        else
        {
            c = new Color( 1f, 1f, 1f, 0.4f );
        }

        for ( int i = 0; i < 10; i++ )
        {
            int k = m_nPage * 10 + i;
            // Slots past the last background are disabled, which also makes OnClick ignore them.
            if ( k < m_Touch.BkgndNum )
            {
                m_BkgndImage[ i ].enabled = true;
                m_BkgndImage[ i ].sprite = m_Touch.GetBkgndS( k );
                m_BkgndImage[ i ].color = c;
            }
            else
            {
                m_BkgndImage[ i ].enabled = false;
            }
        }

        // The marker shows only if the selected background is on this page; background 13 on page
        // 1 puts it on slot 13 % 10 = 3.
        if ( user.m_nBkgnd >= m_nPage * 10 && user.m_nBkgnd < ( m_nPage + 1 ) * 10 )
        {
            int sel = user.m_nBkgnd % 10;

            m_Focus.enabled = true;
            RectTransform rt = m_Focus.GetComponent< RectTransform >();
            rt.localPosition = m_BkgndImage[ sel ].GetComponent< RectTransform >().localPosition;
        }
        else
        {
            m_Focus.enabled = false;
        }
    }
}
