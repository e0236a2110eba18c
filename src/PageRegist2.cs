/*
 * Submits the user's top speed record to an online score service and shows the outcome. Start
 * launches the Regist coroutine. It checks that the stored name has a visible character and builds
 * a GET query from the score, speed, accuracy, a derived check value, screen size, platform and
 * input mode. It then waits for the response and for at least one second, and parses a
 * newline-separated reply into a result type and rank. A ranked result updates the user's
 * counters, checks achievements and saves; OnRanking later opens the ranking page, adding the
 * parsed type and rank when there is one.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking; 
using UnityEngine.UI;

/**
 * @file    PageRegist2.cs
 * @brief   サーバー登録
 */
public class PageRegist2 : PageAbstract
{
    public Text[] m_Text = new Text[ 3 ];
    public Image m_Icon;

    int m_nType;
    int m_nRank;
    int m_nAllNum;
    /// <summary>
    /// -1 until a reply is parsed.
    /// </summary>
    int m_nOldRank = -1;


    /**
     * @brief Start()
     */
    protected override void Start()
    {
        base.Start();
        // Called after base.Start so the page is set up before the coroutine writes to its labels.
        StartCoroutine( Regist() );
    }


    /**
     * @brief 登録
     * @return  waitなど
     */
    IEnumerator Regist()
    {
        User user = m_Touch.GetUser();

        // Record 0 is sent, the same entry the ranking page treats as the best.
        int score = user.m_SpeedData[ 0 ].nScore;
        int speed = user.m_SpeedData[ 0 ].nSpeed;
        int per = user.m_SpeedData[ 0 ].nPer;

        bool bOK = false;
        // Scans for any character other than a half-width space, a full-width space or a tab; an
        // empty name or one made only of blanks leaves bOK false and stops with a prompt to enter
        // a name.
        for ( int i = 0; i < user.m_strNetName.Length; i++ )
        {
            if ( user.m_strNetName[ i ] == ' '
            || user.m_strNetName[ i ] == '　' 
            || user.m_strNetName[ i ] == '\t' )
            {
                continue;
            }
            bOK = true;
            break;
        }
        if ( bOK == true )
        {
            m_Text[ 0 ].text = "スコア登録中…";
        }
        else
        {
            m_Text[ 0 ].text = "スコア登録失敗";
            m_Text[ 1 ].text = "名前を入力してください";
            yield break;
        }

        string strCGI = "http://scores.example/score/score.cgi";

        string name = user.m_strNetName;
        string id = user.m_strID;
        string comment = m_Touch.Comment;
        // Weighted sum sent as the password field; score 1000, speed 300 and 98 percent give 3000
        // + 600 + 392 = 3992.
        int pass = score * 3 + speed * 2 + per * 4;	// チート対策

        int cx = Screen.currentResolution.width;
        int cy = Screen.currentResolution.height;

        // 3 is the fallback for platforms other than Windows, macOS and Android, which map to 0, 1
        // and 2.
        int os = 3;

        if ( Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor )
        {
            os = 0;
        }
        if ( Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor )
        {
            os = 1;
        }
        if ( Application.platform == RuntimePlatform.Android )
        {
            os = 2;
        }

        int rome = 0;
        if ( user.m_bRomeMode == true )
        {
            rome = 1;
        }

        string strURL = strCGI;
        strURL += "?action=true&new=true&name=";
        // Free text is escaped with Uri.EscapeDataString so spaces, ampersands and non-ASCII
        // characters cannot split the query; a null id is sent as an empty value.
        strURL +=	System.Uri.EscapeDataString( name );
        strURL +=	"&email=";
        strURL +=	System.Uri.EscapeDataString( id ?? string.Empty );
        strURL +=	"&score=";
        strURL +=	score.ToString();
        strURL +=	"&speed=";
        strURL +=	speed.ToString();
        strURL +=	"&per=";
        strURL +=	per.ToString();
        strURL +=	"&password=";
        strURL +=	pass.ToString();
        strURL +=	"&cx=";
        strURL +=	cx.ToString();
        strURL +=	"&cy=";
        strURL +=	cy.ToString();
        strURL +=	"&os=";
        strURL +=	os.ToString();
        strURL +=	"&rome=";
        strURL +=	rome.ToString();
        // The comment parameter is left out entirely when the comment is empty.
        if ( comment.Length > 0 )
        {
            strURL +=	"&comment=";
            strURL +=	System.Uri.EscapeDataString( comment );
        }

        // wwwの前に余計なことをしていると失敗することがあるのでタイムチェックして待ちを入れてみる
        float time = Time.time;

        //通信
        using UnityWebRequest request = UnityWebRequest.Get( strURL );
        yield return request.Send();

        // Pads the total time to one second from before the request: a 0.3 s reply waits about 0.7
        // s more, and a 1.5 s reply does not wait at all.
        while ( Time.time - time < 1f )
        {
            yield return null;
        }

        // The icon is shown once the wait ends, whatever the outcome.
        m_Icon.enabled = true;

        // Only HTTP 200 counts as success; any other code, including 0 when no response arrived,
        // shows the retry message and logs the error.
        if ( request.responseCode == 200 )
        {
            string www = request.downloadHandler.text;
            string[] array = www.Split( '\n' );

            m_Text[ 0 ].text = "<color=#0000ffbe>スコア登録完了</color>";

            // With fewer than five lines the headline still reports completion, but no result line
            // is written.
            if ( array.Length >= 5 )
            {
                m_nType = int.Parse( array[ 1 ] );
                m_nRank = int.Parse( array[ 2 ] );
                m_nAllNum = int.Parse( array[ 3 ] );
                m_nOldRank = int.Parse( array[ 4 ] );

                if ( m_nType == 1 )
                {
                    m_Text[ 1 ].text = m_nRank.ToString() + "位にランクインしました！";
                    user.m_nRank = m_nRank;
                    // Only ranks 1 to 1000 add to m_nRankInNum, while m_nSpeedUpdate grows for
                    // every type 1 reply.
                    if ( m_nRank >= 1 && m_nRank <= 1000 )
                    {
                        user.m_nRankInNum++;
                    }
                    user.m_nSpeedUpdate++;
                    // -1 means there is no new achievement to notify.
                    int nAchieveNo = m_Touch.CheckAchieve();
                    if ( nAchieveNo != -1 )
                    {
                        m_Touch.Notice( nAchieveNo );
                    }
                    m_Touch.SaveUser();			
                }

                if ( m_nType == 2 )
                {
                    m_Text[ 1 ].text = "残念ながらランク外でした…";
                }

                if ( m_nType == 3 )
                {
                    m_Text[ 1 ].text = m_nRank.ToString() + "位にあなたのさらに上の";
                    m_Text[ 2 ].text = "スコアが登録されています";
                }

                if ( m_nType == 4 )
                {
                    m_Text[ 1 ].text = "すでに同じスコアで" + m_nRank.ToString() + "位に";
                    m_Text[ 2 ].text = "登録されています";
                }
            }
        }
        else
        {
            m_Text[ 0 ].text = "<color=#ff0000be>スコア登録失敗</color>";
            m_Text[ 1 ].text = "時間をおいて実行してみてください";
            Debug.Log( request.error );
        }
    }


    /**
     * @brief ネットランキングが押されたとき
     */
    public void OnRanking()
    {
        string strCGI = "http://scores.example/score/score.cgi";

        string strURL = strCGI;
        // m_nType stays 0 until a reply is parsed, so before that, or after a failure, the bare
        // page is opened without a query.
        if ( m_nType > 0 )
        {
            strURL += "?type=" + m_nType + "&ranking=" + m_nRank;
        }
        m_Touch.Link( strURL );
    }


    /**
     * @brief OnClose
     */
    public void OnClose()
    {
        OnCloseButtonClick();
    }
}
