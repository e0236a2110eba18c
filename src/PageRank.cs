/*
 * Fills a ten-row ranking table from the user's stored speed records and highlights one row. Start
 * greys out and unbinds the first button when record 0 has no score, then calls Ranking. Ranking
 * binds each row's SpeedNode and writes the rank, score, speed, accuracy and date, or blanks for
 * an empty record, and places the m_Focus marker on the row given by m_Touch.FocusRank. Closing
 * resets FocusRank to -1, so a later visit draws no highlight. A button click lifts the canvas
 * sorting order to 6 before the base page handles it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/**
 * @file    PageRank.cs
 * @brief   ランキングページ
 */
public class PageRank : PageAbstract
{

    public Image m_Focus;

    /// <summary>
    /// Row objects in display order; Ranking reads exactly ten, so both arrays must hold at least
    /// ten entries.
    /// </summary>
    public GameObject[] m_gRank = new GameObject[ 10 ];
    SpeedNode[] m_SpeedNode = new SpeedNode[ 10 ];


    /**
     * @brief Awake()
     */
    protected override void Awake()
    {
        base.Awake();
    }


    /**
     * @brief Start()
     */
    protected override void Start()
    {
        User user = m_Touch.GetUser();

        // Record 0 is treated as the top entry; a score of 0 there means nothing has been recorded
        // yet.
        if ( user.m_SpeedData[ 0 ].nScore == 0 )
        {
            // 未登録は登録ボタンを非活性化
            m_Button[ 0 ].GetComponentInChildren< Image >().color = new Color( 1,1,1, 0.6f );
            Text text = m_Button[ 0 ].GetComponentInChildren< Text >();
            text.color = new Color( 0.5f, 0.5f, 0.5f, 0.6f );
            text.text = "登録<size=22> (Enter)</size>";
            text.gameObject.GetComponent< Outline >().enabled = false;

            // Clearing the index-0 scene and button strings leaves button 0 with no target for the
            // base page to use.
            m_strScene[ 0 ] = string.Empty;
            m_strButton[ 0 ] = string.Empty;
        }

        // Runs before base.Start so the rows are already filled when the base setup runs.
        Ranking();

        m_bChangeOrder = true;

        base.Start();
    }


    /**
     * @brief ButtonClick()
     * @param[in]   nSel 番号
     */
    protected override void ButtonClick( int nSel )
    {
        // Raised on the first click only; later clicks find it already at 6.
        if ( Canvas.sortingOrder != 6 )
        {
            Canvas.sortingOrder = 6;
        }

        base.ButtonClick( nSel );
    }


    /**
     * @brief OnCloseButtonClick()
     */
    protected override void OnCloseButtonClick()
    {
        // -1 matches no row index, so the next Ranking call hides both the row filter and the
        // focus marker.
        m_Touch.FocusRank = -1;

        base.OnCloseButtonClick();
    }


    /**
     * @brief ネットランキングが押されたとき
     */
    public void OnRanking()
    {
        string strURL = "http://scores.example/score/score.cgi";
        m_Touch.Link( strURL );
    }


    /**
     * @brief ランキング
     */
    void Ranking()
    {
        User user = m_Touch.GetUser();

        for ( int i = 0; i < 10; i++ )
        {
            // Each row's component is cached in m_SpeedNode as the loop visits it.
            SpeedNode node = m_SpeedNode[ i ] = m_gRank[ i ].GetComponent< SpeedNode >();
            node.rank.text = ( i+1 ).ToString();

            if ( i == m_Touch.FocusRank )
            {
                node.fillter.gameObject.SetActive( true );
            }
            else
            {
                node.fillter.gameObject.SetActive( false );
            }

            RecordData record = user.m_SpeedData[ i ];
            // Rows with a zero or negative score are blanked, which covers unused slots after the
            // last record.
            if ( record.nScore > 0 )
            {
                node.text[ 0 ].text = record.nScore.ToString();
                node.text[ 1 ].text = record.nSpeed.ToString() + "打鍵／分";
                node.text[ 2 ].text = record.nPer.ToString() + "％";
                string strTime = C.sprintf( "%4d/%2d/%2d", record.time.Year, record.time.Month, record.time.Day );
                node.text[ 3 ].text = strTime;
            }
            else
            {
                node.text[ 0 ].text = string.Empty;
                node.text[ 1 ].text = string.Empty;
                node.text[ 2 ].text = string.Empty;
                node.text[ 3 ].text = string.Empty;
            }
        }

        if ( m_Touch.FocusRank >= 0 )
        {
            m_Focus.gameObject.SetActive( true );
            RectTransform rt = m_Focus.GetComponent< RectTransform >();
            // Rows step 66.2 units down from y 280; FocusRank 2 gives y 280 - 132.4 = 147.6, at a
            // fixed x of -480.
            Vector2 pos = new Vector2( -480f, 280f - m_Touch.FocusRank * 66.2f );
            rt.localPosition = pos;
        }
        else
        {
            m_Focus.gameObject.SetActive( false );
        }
    }
}
