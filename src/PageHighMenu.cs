/*
 * Drives a six-tab menu of longer passages whose titles come from one of two 6×6 tables, picked by
 * whether m_Touch.GetMenu(1) is 0 (English set) or not. The page has two modes, tracked by
 * m_bNormal. The normal menu shows each passage as a button with a trophy for cleared entries. The
 * record view shows each entry's best speed and date. Start fills the tab labels and selects the
 * stored tab, then HighMenu builds the normal layout. RefreshTab, RefreshClear and Record all read
 * the user's m_HighData or m_HighData2 at [tab][slot]. Choosing an entry stores tab and slot on
 * m_Touch and loads the "High" or "High2" scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PageHighMenu : PageAbstract
{
	public Text[] m_Title = new Text[3];

	/// <summary>
	/// One toggle per tab; the index of the toggle that is on is mirrored in m_nTab.
	/// </summary>
	public Toggle[] m_Tab = new Toggle[6];
	public Text[] m_TabText = new Text[6];
	/// <summary>
	/// Two-line labels for the first two English tabs, used in place of m_TabText[0] and
	/// m_TabText[1], which are hidden in that mode.
	/// </summary>
	public Text[] m_TabText2 = new Text[4];
	public Image[] m_Item = new Image[6];
	public Image[] m_Item2 = new Image[6];
	/// <summary>
	/// Per-slot trophy image, enabled only for entries whose data has nClear &gt; 0.
	/// </summary>
	public Image[] m_Clear = new Image[6];
	public ToggleGroup m_ToggleGroup;
	public Text[] m_ButtonText = new Text[6];
	public Text[] m_RecordText = new Text[6];
	public Button m_RecordButton;

	private int m_nTab;

	/// <summary>
	/// Chooses which title table, user data set and target scene are used; it is set once in Start.
	/// </summary>
	private bool m_bEnglish = true;
	/// <summary>
	/// True for the normal menu layout, false for the record view; OnTabChanged, OnRecordClick,
	/// OnCloseButtonClick and the A key all branch on it.
	/// </summary>
	private bool m_bNormal = true;

	/// <summary>
	/// Rows are tabs and columns are button slots; an empty string marks a slot with no passage,
	/// whose button is hidden and whose data is never read (for example row 0, column 5).
	/// </summary>
	private string[,] m_strHighTitle = new string[,] {
		{"兎の穴をまっさかさま", "いもむしの忠告", "おかしなお茶会", "ハンプティダンプティ", "ライオンと一角獣", ""},
		{"竜巻", "臆病ライオン", "救出", "翼ザルたち", "南の国へ", "おうちに帰る"},
		{"日食", "大気汚染の監視", "北極圏の蚊", "エネルギー", "フランスの牡蠣", "NASA" },

		{"高校入試英文", "高校入試英文2", "高校入試英文3", "高校入試英文4", "高校入試英文5", ""},
		{"大学入試英文", "大学入試英文2", "大学入試英文3", "大学入試英文4", "大学入試英文5", "大学入試英文6"},

		{"青い鳥", "三匹の子豚", "お姫さまとゴブリン", "フランダースの犬", "ケティ物語", ""}
	};

	private string[,] m_strHighTitle2 = new string[,] {
		{"吾輩は猫である","ごんぎつね", "注文の多い料理店", "よだかの星", "一房の葡萄", "こころ"},
		{"幸福の王子", "家なき子", "しっかり者のすずの兵隊", "真夏の夜の夢", "影と光", "閉ざされたドア"},
		{"羽生善治", "エジソン", "伊達政宗", "ジェームズ・アレン", "坂本龍馬", "アインシュタイン"},
		{"かたつむり","浦島太郎", "牛若丸", "村祭","茶摘", ""},
		{"ふみふみ","甘さを感じない", "猫舌", "記憶力","猫の十戒","指の数"},
		{"食事", "ガラスの靴","サメ","日本最大の砂丘","ジバクアリ", "色々" }
	};

	public int Tab
	{
		get { return m_nTab; }
	}

    protected override void Start()
    {
        string[] text = new string[6];
        string[] text2 = new string[6];

        text[0] = "不思議の国のアリス";
        text[1] = "オズの魔法使い";
        text[2] = "ニュース";
        text[3] = "入試英文";
        text[4] = "入試英文2";
        text[5] = "その他";

        text2[0] = "日本文学";
        text2[1] = "世界文学";
        text2[2] = "名言";
        text2[3] = "文部省唱歌";
        text2[4] = "猫の雑学";
        text2[5] = "雑学";

        // Menu value 0 selects the English tables.
        m_bEnglish = (m_Touch.GetMenu(1) == 0);

        if (m_bEnglish)
        {
            for (int i=0; i<6; i++ )
            {
                m_TabText[i].text = text[i];
            }

            // The first two tab names are split over two text objects here, so their single-line
            // versions are hidden below.
            m_TabText2[0].text = "不思議の国の";
            m_TabText2[1].text = "アリス";
            m_TabText2[2].text = "オズの";
            m_TabText2[3].text = "魔法使い";

            for ( int i=0; i<4; i++ )
            {
                m_TabText2[i].gameObject.SetActive(true);
            }

            m_TabText[0].gameObject.SetActive(false);
            m_TabText[1].gameObject.SetActive(false);

        }
        else
        {
            for (int i = 0; i < 6; i++)
            {
                m_TabText[i].text = text2[i];
            }
        }

        // The tab is restored from m_Touch.SelTab, and its toggle is switched on before HighMenu
        // builds the layout for that tab.
        m_nTab = m_Touch.SelTab;
        m_Tab[m_nTab].isOn = true;

        HighMenu();

        base.Start();
    }

	public void OnTabChanged(int number)
	{
		// Only the toggle that turned on acts; a toggle turning off returns without changing
		// anything.
		if (m_Tab[number].isOn)
		{
			m_nTab = number;

			// The click sound plays only once m_bStart is set.
			if (m_bStart)
			{
				m_Touch.PlaySE(0);
			}
            
			// In the record view, RefreshTab re-shows the titles and item images, so Record must
			// run after it to hide them again and redraw the records for the new tab.
			RefreshTab();

			if (!m_bNormal)
			{
				Record();
			}
		}
	}

	protected override void Refresh()
	{
		RefreshClear();
	}

	public override void Update()
	{
		base.Update();

		if (!IsOK())
		{
			return;
		}

		if (Input.GetKeyDown(KeyCode.Tab))
		{
			// Tab key cycles through the tabs and wraps, so from tab 5 it goes back to tab 0.
			m_nTab++;
			if (m_nTab >= 6)
			{
				m_nTab = 0;
			}
			m_Tab[m_nTab].isOn = true;
		}
		// The A key opens the record view only from the normal menu; it returns in either mode, so
		// no letter key is handled in that frame.
		if (Input.GetKeyDown(KeyCode.A))
		{
			if (m_bNormal)
			{
				Record();
			}
			return;
		}

		if (Input.inputString.Length == 0)
		{
			return;
		}

		string [] text = new string[]{
			"S","D","F","J","K","L"
		};
		// Only the first typed character counts and it is upper-cased, so "j" selects tab 3 just
		// as "J" does.
		char ch = Input.inputString[0];
		ch = char.ToUpper(ch);
		string sKey = ch.ToString();

		for (int i = 0; i < text.Length; ++i)
		{
			if (sKey == text[i])
			{
				m_nTab = i;
				m_Tab[m_nTab].isOn = true;
				break;
			}
		}
	}

    protected override void ButtonClick(int nSel)
	{
		// Hidden buttons belong to empty title slots and must not start a passage.
		if (!m_Button[nSel].gameObject.activeSelf)
		{
			return;
		}

		// Tab and slot are stored on m_Touch before the scene load so the next scene can find the
		// selected passage.
		m_Touch.HighMenu = m_nTab;
		m_Touch.HighMenu2 = nSel;
		m_Touch.PlaySE(0);

        if (m_bEnglish)
        {
            m_Touch.SetHighTitle(m_strHighTitle[m_nTab, nSel]);
            LoadScene("High");
        }
        else
        {
            m_Touch.SetHighTitle(m_strHighTitle2[m_nTab, nSel]);
            LoadScene("High2");
        }
	}

	// 記録
	public void OnRecordClick()
	{
		if (!m_bNormal)
		{
			return;
		}

		m_Touch.PlaySE(0);

		Record();
	}

	protected override void OnCloseButtonClick()
	{
		// In the record view the close button goes back to the normal menu instead of closing the
		// page.
		if (m_bNormal)
		{
			base.OnCloseButtonClick();
		}
		else
		{
			m_Touch.PlaySE(0);
			HighMenu();
		}
	}

	private void HighMenu()
	{
		// The normal layout puts the buttons in a column 85 units apart starting at y=210, so slot
		// 5 sits at y=-215, and it hides the record texts.
		m_bNormal = true;
		m_RecordButton.gameObject.SetActive(true);
		RefreshTab();

		var tPos = new Vector2(-213, 210);
		var tSize = new Vector2(400, 83);
		var tPos1 = new Vector2(35, 0);
		var tPos2 = new Vector2(0, 20);

		for (int i = 0; i < 6; i++)
		{
			m_Button[i].image.color = Color.white;

			RectTransform rt = m_Button[i].GetComponent<RectTransform>();
			rt.localPosition = new Vector2(tPos.x, tPos.y - 85 * i);
			rt.sizeDelta = tSize;

			rt = m_ButtonText[i].GetComponent<RectTransform>();

			rt.offsetMin = tPos1;
			rt.offsetMax = tPos2;

			m_Button[i].image.sprite = m_Touch.GetButton2(5);
			m_RecordText[i].enabled = false;
		}
	}

	private void Record()
	{
		// The record layout is a little narrower and starts at y=220, so slot 5 lands at y=-205;
		// the 0.8 alpha makes the buttons semi-transparent.
		m_bNormal = false;
		m_RecordButton.gameObject.SetActive(false);
		// All titles and the current tab's item images are hidden to make room for the record
		// texts.
		m_Title[0].gameObject.SetActive(false);
		m_Title[1].gameObject.SetActive(false);
		m_Title[2].gameObject.SetActive(false);
		m_Item[m_nTab].gameObject.SetActive(false);
		m_Item2[m_nTab].gameObject.SetActive(false);
		var tPos = new Vector2(-206, 220);
		var tSize = new Vector2(400, 81);
		var tPos1 = new Vector2(27.5f, 0);
		var tPos2 = new Vector2(0, 0);

		RectTransform rt;
		User user = m_Touch.GetUser();
		LessonData lessonData = null;

		for (int i = 0; i < 6; i++)
		{
			m_Button[i].image.color = new Color(1.0f, 1.0f, 1.0f, 0.8f);

			rt = m_Button[i].GetComponent<RectTransform>();
			rt.localPosition = new Vector2(tPos.x, tPos.y - 85 * i);
			rt.sizeDelta = tSize;

			rt = m_ButtonText[i].GetComponent<RectTransform>();

			rt.offsetMin = tPos1;
			rt.offsetMax = tPos2;

			m_Button[i].image.sprite = m_Touch.GetButton2(7);

			string sText = string.Empty;

			m_RecordText[i].enabled = true;
			// The text is cleared first, so empty slots and uncleared entries show nothing.
			m_RecordText[i].text = string.Empty;
			if (m_bEnglish)
			{
				if (m_strHighTitle[m_nTab, i].Length > 0)
				{
					lessonData = user.m_HighData[m_nTab][i];

					if (lessonData.nClear > 0)
					{
						// Shows the stored speed (nData per minute) and the date of that record;
						// the English set labels it in characters and the other set in keystrokes.
						sText = C.sprintf("%4d文字／分   %4d年%2d月%2d日",
							lessonData.nData, lessonData.time.Year, lessonData.time.Month, lessonData.time.Day);

						m_RecordText[i].text = sText;
					}
				}
			}
			else
			{
				if (m_strHighTitle2[m_nTab, i].Length > 0)
				{
					lessonData = user.m_HighData2[m_nTab][i];

					if (lessonData.nClear > 0)
					{
						sText = C.sprintf("%4d打鍵数／分   %4d年%2d月%2d日",
							lessonData.nData, lessonData.time.Year, lessonData.time.Month, lessonData.time.Day);

						m_RecordText[i].text = sText;
					}
				}
			}
		}
	}

	private void RefreshTab()
	{
		// The tab's label becomes the page title; for English tabs 0 and 1 it is replaced by the
		// two-line title below.
		m_Title[0].text = m_TabText[m_nTab].text;
		m_Title[0].gameObject.SetActive(true);
		m_Title[1].gameObject.SetActive(false);
		m_Title[2].gameObject.SetActive(false);
        if ( m_bEnglish)
        {
		    m_Item[m_nTab].gameObject.SetActive(true);
		    m_Item2[m_nTab].gameObject.SetActive(false);
            if ( m_nTab == 0 || m_nTab == 1 )
            {
                if ( m_nTab == 0 )
                {
                    m_Title[1].text = "不思議の国の";
                    m_Title[2].text = "アリス";
                }
                else
                {
                    m_Title[1].text = "オズの";
                    m_Title[2].text = "魔法使い";
                }
                m_Title[0].gameObject.SetActive(false);
                m_Title[1].gameObject.SetActive(true);
                m_Title[2].gameObject.SetActive(true);
            }
        }
        else
        {
            m_Item[m_nTab].gameObject.SetActive(false);
            m_Item2[m_nTab].gameObject.SetActive(true);
        }

		User user = m_Touch.GetUser();
		LessonData lessonData = null;

		for (int i = 0; i < 6; i++)
		{
            if (m_bEnglish)
            {
                if (m_strHighTitle[m_nTab, i].Length > 0)
                {
                    m_Button[i].gameObject.SetActive(true);
                    // Labels are numbered from 1, for example slot 0 of tab 2 reads "(1) "
                    // followed by that title.
                    m_ButtonText[i].text = "(" + (i + 1) + ") " + m_strHighTitle[m_nTab, i];

                    lessonData = user.m_HighData[m_nTab][i];
                    if (lessonData.nClear > 0)
                    {
                        m_Clear[i].enabled = true;
                        // A clear ID of 0 is shown with trophy 4.
                        int nLevel = m_Touch.GetHighClearID(lessonData.nData);
                        if (nLevel == 0)
                        {
                            nLevel = 4;
                        }
                        m_Clear[i].sprite = m_Touch.GetTrophy(nLevel);
                    }
                    else
                    {
                        m_Clear[i].enabled = false;
                    }
                }
                else
                {
                    m_Button[i].gameObject.SetActive(false);
                    m_Clear[i].enabled = false;
                }
            }
            else
            {
                if (m_strHighTitle2[m_nTab, i].Length > 0 )
                {
                    m_Button[i].gameObject.SetActive(true);
                    m_ButtonText[i].text = "(" + (i + 1) + ") " + m_strHighTitle2[m_nTab, i];
                    lessonData = user.m_HighData2[m_nTab][i];
                    if (lessonData.nClear > 0)
                    {
                        m_Clear[i].enabled = true;
                        int nLevel = m_Touch.GetHighClearID(lessonData.nData);
                        if (nLevel == 0)
                        {
                            nLevel = 4;
                        }
                        m_Clear[i].sprite = m_Touch.GetTrophy(nLevel);
                    }
                    else
                    {
                        m_Clear[i].enabled = false;
                    }
                }
                else
                {
                    m_Button[i].gameObject.SetActive(false);
                    m_Clear[i].enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Updates only the trophy images for the current tab, leaving button visibility and layout
    /// alone; Refresh calls it.
    /// </summary>
    private void RefreshClear()
	{
		User user = m_Touch.GetUser();
		LessonData lessonData = null;

		for (int i = 0; i < 6; i++)
		{
            if (m_bEnglish)
            {
                if (m_strHighTitle[m_nTab, i].Length > 0)
                {
                    lessonData = user.m_HighData[m_nTab][i];
                    if (lessonData.nClear > 0)
                    {
                        m_Clear[i].enabled = true;
                        int nLevel = m_Touch.GetHighClearID(lessonData.nData);
                        if (nLevel == 0)
                        {
                            nLevel = 4;
                        }
                        m_Clear[i].sprite = m_Touch.GetTrophy(nLevel);
                    }
                    else
                    {
                        m_Clear[i].enabled = false;
                    }
                }
                else
                {
                    m_Clear[i].enabled = false;
                }
            }
            else
            {
                if (m_strHighTitle2[m_nTab, i].Length > 0)
                {
                    lessonData = user.m_HighData2[m_nTab][i];
                    if (lessonData.nClear > 0)
                    {
                        m_Clear[i].enabled = true;
                        int nLevel = m_Touch.GetHighClearID(lessonData.nData);
                        if (nLevel == 0)
                        {
                            nLevel = 4;
                        }
                        m_Clear[i].sprite = m_Touch.GetTrophy(nLevel);
                    }
                    else
                    {
                        m_Clear[i].enabled = false;
                    }
                }
                else
                {
                    m_Clear[i].enabled = false;
                }
            }
        }
    }
}
