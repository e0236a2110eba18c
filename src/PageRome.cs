/*
 * Shows a romaji table in which tapping an entry cycles its romaji spelling through m_Touch. Rome
 * destroys the previously built entries and instantiates a node from the Prefabs/Rome resource for
 * each code that m_Touch reports as changeable. It lays the nodes out in two 5-by-10 grids side by
 * side and wires every node's click to OnClick. OnChangePage flips between two pages, swapping the
 * visible sheet and the button sprite before rebuilding, and ResetRomeID rebuilds after m_Touch
 * resets the spellings.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/**
 * @file    PageRome.cs
 * @brief   ローマ字表
 */
public class PageRome : PageAbstract {

    /// <summary>
    /// Capacity of m_gRome; Rome fills one slot per changeable code, so a page may have at most 30.
    /// </summary>
    const int MAX_ROME = 30;

    public Text m_PageText;
    public GameObject[] m_Sheet = new GameObject[ 2 ];
    GameObject[] m_gRome = new GameObject[ MAX_ROME ];

    int m_nPage;

    GameObject m_Folder;


    /**
     * @brief Start()
     */
    protected override void Start()
    {
        // Container for the spawned nodes, created under this page so they move and are destroyed
        // with it.
        m_Folder = new GameObject( "Rome" );
        m_Folder.transform.SetParent( gameObject.transform, false );

        for ( int i = 0; i < MAX_ROME; i++ )
        {
            // Clearing the slots lets the first Rome call skip Destroy.
            m_gRome[ i ] = null;
        }

        Rome();

        base.Start();
    }


    /**
     * @brief ローマ字が押されたとき
     * @param   eventData イベント情報
     */
    public void OnClick( BaseEventData eventData )
    {
        // The cast assumes a pointer event, and RomeNode must be found on the pressed object
        // itself.
        PointerEventData pointerEventData = ( PointerEventData )eventData;
        GameObject go = pointerEventData.pointerPress;

        RomeNode node = go.GetComponent< RomeNode >();

        // Advances the stored spelling for this code, then refreshes the label from m_Touch so it
        // shows the new value.
        m_Touch.PlusRomeID( node.id );
        node.text2.text = m_Touch.GetRome( node.id );

        m_Touch.PlaySE( 0 );
    }


    /**
     * @brief Pageチェンジ
     */
    public void OnChangePage()
    {
        // Wraps after the second page: 0, 1, 0.
        m_nPage++;
        if( m_nPage >= 2 )
        {
            m_nPage = 0;
        }

        // Page 0 uses sprite 2 and page 1 uses sprite 3.
        m_Button[ 1 ].image.sprite = m_Touch.GetRomeSprite( 2+ m_nPage );
        m_PageText.text = ( m_nPage + 1).ToString() + "/2";

        m_Touch.PlaySE( 0 );

        if ( m_nPage == 0 )
        {
            m_Sheet[ 0 ].SetActive( true );
            m_Sheet[ 1 ].SetActive( false );
        }
        else
        {
            m_Sheet[ 0 ].SetActive( false );
            m_Sheet[ 1 ].SetActive( true );
        }

        Rome();
    }

    /**
     * @brief リセット
     */
    public void ResetRomeID()
    {
        m_Touch.ResetRomeID();
        Rome();
    }


    /**
     * @brief リセット
     */
    void Rome()
    {
        for ( int i = 0; i < MAX_ROME; i++ )
        {
            if ( m_gRome[ i ] != null )
            {
                Destroy( m_gRome[ i ] );
                m_gRome[ i ] = null;
            }
        }

        GameObject pref = Resources.Load< GameObject >( "Prefabs/Rome" );
        Vector2 start = new Vector2( -440f, 290f );

        EventTrigger eventTrigger;
        // A single entry with one listener is shared by every node's trigger.
        EventTrigger.Entry entry = new EventTrigger.Entry{ eventID = EventTriggerType.PointerClick };
        entry.callback.AddListener( OnClick );

        int k = 0;
        for ( int nPage = 0; nPage < 2; nPage++ )
        {
            for ( int y = 0; y < 10; y++ )
            {
                for ( int x = 0; x < 5; x++ )
                {
                    // Codes are grouped by hundreds per page and by fifties per grid; page 1,
                    // right grid, row 2, column 3 gives 100 + 50 + 10 + 3 = 163.
                    int no = m_nPage * 100 + nPage * 50 + y * ( 5 ) + x;
                    if ( m_Touch.IsChangeRome( no ) == true )
                    {
                        // k counts only the created nodes, so the filled slots stay packed from 0.
                        m_gRome[ k ] = Instantiate( pref, new Vector3( 0f, 0f, 0f ), Quaternion.identity );
                        m_gRome[ k ].transform.SetParent( m_Folder.transform, false );

                        RomeNode node = m_gRome[ k ].GetComponent< RomeNode >();
                        node.frame.sprite = m_Touch.GetRomeSprite( 1 );
                        node.id = no;
                        eventTrigger = node.frame.GetComponent< EventTrigger >();
                        eventTrigger.triggers.Add( entry ); 

                        node.text.text = m_Touch.GetJP( no );
                        node.text2.text = m_Touch.GetRome( no );

                        // For that node, x = -440 + 219 + 400 = 179 and y = 290 - 130 = 160;
                        // columns are 73 apart, rows 65 apart, and the right grid is shifted by
                        // 400.
                        node.rt.localPosition = new Vector2( start.x + x * 73 + nPage * 400, start.y  - y * ( 65 ) );
                        k++; 
                    }
                }
            }
        }
    }
}
