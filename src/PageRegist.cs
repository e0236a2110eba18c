/*
 * Takes the name and comment typed on the registration page and cuts them to 10 and 20 characters.
 * It stores the name on the user and the comment on m_Touch, saves, and opens the Regist2 scene
 * additively before hiding itself. Start pre-fills the name field from the stored name.
 */
using UnityEngine;
using UnityEngine.UI;

/**
 * @file    PageRegist.cs
 * @brief   ネット登録ページ
 */
public class PageRegist : PageAbstract
{
    public InputField m_InputName;
    public Text[] m_Text = new Text[ 2 ];


    /**
     * @brief Start()
     */
    protected override void Start()
    {
        User user = m_Touch.GetUser();
        m_InputName.text = user.m_strNetName;

        base.Start();
    }


    /**
     * @brief ButtonClick()
     * @param[in]   nSel 番号
     */
    protected override void ButtonClick( int nSel )
    {
        // Only button 0 is handled; other indices fall through without calling the base handler.
        if ( nSel == 0 )
        {
            User user = m_Touch.GetUser();

            string name;
            // Reads from the m_Text labels rather than m_InputName; a 14-character name keeps its
            // first 10 characters.
            if ( m_Text[ 0 ].text.Length <= 10 )
            {
                name = m_Text[ 0 ].text;
            }
            else
            {
                name = m_Text[ 0 ].text.Substring( 0, 10 );
            }
            user.m_strNetName = name;

            string comment;
            if ( m_Text[ 1 ].text.Length <= 20 )
            {
                comment = m_Text[ 1 ].text;
            }
            else
            {
                comment = m_Text[ 1 ].text.Substring( 0, 20 );
            }
            // The comment goes to m_Touch, where the next page reads it, while only the name is
            // written to the user object.
            m_Touch.Comment = comment;

            // Saving precedes the scene load, so the trimmed name is stored before the next page
            // sends it.
            m_Touch.SaveUser();

            m_Touch.LoadScene = true;
            UnityEngine.SceneManagement.SceneManager.LoadSceneAsync( "Regist2", UnityEngine.SceneManagement.LoadSceneMode.Additive );

            Hide();
        }
    }


    /**
     * @brief OnClose
     */
    public void OnClose()
    {
        OnCloseButtonClick();
    }
}
