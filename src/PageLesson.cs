/*
 * Shows a list of up to 14 lessons for the course and category held in m_Touch.GetMenu(0) and
 * GetMenu(1), with a title, clear marks and a record view. Course 1 shows only 7 lessons unless
 * its category is 0, and the lessons shown follow that category's text table. RefreshClear reads
 * the user's m_LessonData for the current course and category. It works out m_nValidID, the number
 * one past the last cleared lesson, and OnLessonClick and the keyboard use that limit to refuse
 * later lessons. In course 2 the record button switches the list to each lesson's best speed and
 * date, and the close button switches back. Picking a lesson stores it on m_Touch and loads the
 * "Topic" scene additively.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Spine.Unity;

public class PageLesson : PageAbstract
{
	public Image		m_Title;
	public Text[]		m_TitleText = new Text[2];

	public ScrollRect	m_ScrollRect;
	/// <summary>
	/// One object per lesson; each must carry a LessonNode component, which Lesson fetches and
	/// caches in m_LessonNode.
	/// </summary>
	public GameObject[] m_gLesson = new GameObject[14];

	public Text			m_Text;
	public Toggle		m_Simple;
	public Image		m_SimplePanel;
	public Image[]		m_Arrow = new Image[2];

	/// <summary>
	/// Highest lesson index that may be opened; set by RefreshClear.
	/// </summary>
	private int			m_nValidID;
	/// <summary>
	/// True for the lesson list, false for the record view shown by Record.
	/// </summary>
	private bool		m_bNormal = true;
	private LessonNode[] m_LessonNode = new LessonNode[14];

	protected override void Awake()
	{
		base.Awake();
	}

    protected override void Start()
	{
		// When animation is on, the "hi" animation is queued on track 0, looping, after a 0.5
		// second delay.
		if (m_Touch.IsAnimation() && m_Animation[0] != null)
		{
			m_Animation[0].state.AddAnimation(0, "hi", true, 0.5f);
		}

		Lesson();
		User user = m_Touch.GetUser();
		m_Simple.isOn = user.m_bSimpleClear;

		string[] text = new string[] {"基本練習", "英単語練習", "日本語練習"};

		// Course 1 takes its subtitle straight from the category index, while the other course
		// shifts it by one, so its category 0 gets the second entry and category 1 the third.
		if (m_Touch.GetMenu(0) == 1)
		{
			m_Title.sprite = m_Touch.GetLessonSprite(0);
			m_TitleText[0].text = "初級コース";
			m_TitleText[1].text = text[m_Touch.GetMenu(1)];
		}
		else
		{
			m_Title.sprite = m_Touch.GetLessonSprite(1);
			m_TitleText[0].text = "中級コース";
			m_TitleText[1].text = text[m_Touch.GetMenu(1) + 1];
		}

		base.Start();
	}

	public void OnLessonClick(int number)
	{
		if (!IsOK())
		{
			return;
		}

		// A lesson opens only if it is no higher than m_nValidID; for example, with lessons 0 to 2
		// cleared m_nValidID is 3, so lessons 0 to 3 open and lesson 4 is ignored.
		if (number > m_nValidID)
		{
			return;
		}

		m_Touch.SetMenu(number);

		m_Touch.PlaySE(0);
		m_Touch.Lesson = number;
		// A new lesson always starts at step 0.
		m_Touch.Step = 0;
		m_Touch.LoadScene = true;
		SceneManager.LoadSceneAsync("Topic", LoadSceneMode.Additive);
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

		// Keyboard scrolling applies only to course 2.
		if (m_Touch.GetMenu(0) == 2)
		{
			if (Input.GetKeyDown(KeyCode.PageUp))
			{
				m_ScrollRect.verticalNormalizedPosition = 1.0f;
			}
			if (Input.GetKeyDown(KeyCode.PageDown))
			{
				m_ScrollRect.verticalNormalizedPosition = 0.0f;
			}
			if (Input.GetKeyDown(KeyCode.UpArrow))
			{
				// Each arrow press moves one seventh of the scroll range, clamped to 0..1.
				m_ScrollRect.verticalNormalizedPosition += 1.0f / 7.0f;
				if (m_ScrollRect.verticalNormalizedPosition > 1.0f)
				{
					m_ScrollRect.verticalNormalizedPosition = 1.0f;
				}
			}
			if (Input.GetKeyDown(KeyCode.DownArrow))
			{
				m_ScrollRect.verticalNormalizedPosition -= 1.0f / 7.0f;
				if (m_ScrollRect.verticalNormalizedPosition < 0.0f)
				{
					m_ScrollRect.verticalNormalizedPosition = 0.0f;
				}
			}
		}

		if (Input.inputString.Length == 0)
		{
			return;
		}

		// Keys map to lesson indices in order: "1" to "9" give 0 to 8, then "0", "A" to "D" give 9
		// to 13, matching the button labels.
		string[] text = new string[]{
			"1","2","3","4","5","6","7",
			"8","9","0","A","B","C","D"
		};
		char ch = Input.inputString[0];
		ch = char.ToUpper(ch);
		string sKey = ch.ToString();

		for (int i = 0; i < text.Length; ++i)
		{
			// In course 1 with a non-zero category only seven lessons exist, so keys past "7" are
			// ignored.
			if (m_Touch.GetMenu(0) == 1 && i >= 7 && m_Touch.GetMenu(1) != 0)
			{
				break;
			}

			if (sKey == text[i])
			{
				OnLessonClick(i);
				break;
			}
		}
	}

    protected override void ButtonClick(int nSel)
    {
        if ( nSel == 0 )
	    {
		    // Button 0 is the record button; Lesson hides it in course 1, so this check keeps the
		    // record view to course 2.
		    if (!m_Button[nSel].gameObject.activeSelf)
		    {
			    return;
		    }

		    m_Touch.PlaySE(0);

		    Record();
	    }
    }

    protected override void OnCloseButtonClick()
	{
		if (m_bNormal)
		{
			base.OnCloseButtonClick();
		}
		else
		{
			m_Touch.PlaySE(0);
			Lesson();
		}
	}

	// オールクリア
	public void OnSimpleClearChanged()
	{
		// The click sound plays only once m_bStart is set.
		if (m_bStart)
		{
			m_Touch.PlaySE(0);
		}

		User user = m_Touch.GetUser();
		user.m_bSimpleClear = m_Simple.isOn;

		// The list is redrawn before saving so the new clear-mark style shows at once.
		RefreshClear();

		m_Touch.SaveUser();
	}

	private void Lesson()
	{
		string[] lessonText = {
			"ホームポジション右＋<F>",		// 0
			"ホームポジション左＋<J>",		// 1
			"<GH>＋<FJ>",					// 2
			"ホームポジション＋<GH> (復習)",	// 3
			"ホーム右上段＋<FJ>",			// 4
			"ホーム左上段＋<FJ>",			// 5
			"<RTYU>＋<FJ>",					// 6
			"中段＋上段 (復習)",				// 7
			"ホーム右下段＋<FJN>",			// 8
			"ホーム左下段＋<FJ>",			// 9
			"下段＋<FJ>",					// 10
			"中段＋下段 (復習)",				// 11
			"全段 (復習)",					// 12
			"数字、記号＋<FJ>"				// 13
		};
        string[] lessonText2 = {
            "長さ２～３の英単語",
            "長さ３～４の英単語",
            "長さ４～５の英単語",
            "長さ５～６の英単語",
            "長さ６～７の英単語",
            "長さ７～８の英単語",
            "長さ８～９の英単語"
        };
        string[] lessonText3 = {
            "基本練習（スキップ可）",
            "基本練習２（スキップ可）",
            "語句の練習",
            "語句の練習２",
            "漢字混じりの言葉の練習",
            "漢字混じりの言葉の練習２",
            "漢字混じりの言葉の練習３"
        };
        string [] lessonText4 = {
            "英単語練習   50字／分",			// 0
            "英単語練習   70字／分",			// 1
            "英単語練習   90字／分",			// 2
            "英単語練習  110字／分",			// 3
            "英単語練習  130字／分",			// 4
            "英単語練習  150字／分",			// 5
            "英単語練習  170字／分",			// 6
            "英単語練習  190字／分",			// 7
            "英単語練習  210字／分",			// 8
            "英単語練習  230字／分",			// 9
            "英単語練習  250字／分",			// 10
            "英単語練習  270字／分  凄腕",        // 11
            "英単語練習  290字／分  達人",      // 12
            "英単語練習  320字／分  神"       // 13
        };
        string[] lessonText5 = {
            "日本語練習   60打／分",
            "日本語練習   80打／分",
            "日本語練習  100打／分",
            "日本語練習  120打／分",
            "日本語練習  140打／分",
            "日本語練習  160打／分",
            "日本語練習  180打／分",
            "日本語練習  200打／分",
            "日本語練習  220打／分",
            "日本語練習  240打／分",
            "日本語練習  260打／分",
            "日本語練習  280打／分  凄腕",
            "日本語練習  310打／分  達人",
            "日本語練習  340打／分  神"
        };
        string[] lessonText6 = {
            "0","A","B","C","D"
        };
        // Rebuilds the normal list layout and texts; it is also how the record view returns to the
        // list.
        m_bNormal = true;
		m_Button[0].gameObject.SetActive(true);

		LessonNode node;
		var tPos = new Vector2(-260, -8);
		var tSize = new Vector2(230, 74);
		var tPos1 = new Vector2(14.2f, 8);
		var tPos2 = new Vector2(100, -1);

		for (int i = 0; i < 14; i++)
		{
			node = m_LessonNode[i] = m_gLesson[i].GetComponent<LessonNode>();

			node.rtButton.localPosition = tPos;
			node.rtButton.sizeDelta = tSize;

			node.rtButtonText.localPosition = tPos1;
			node.rtText.localPosition = tPos2;

            // Lessons 10 to 14 are labelled with their key too, for example i = 9 gives "レッスン 10
            // (0)" and i = 13 gives "レッスン 14 (D)".
            if ( i < 9 )
            {
                node.btn_text.text = "レッスン (" + ( i + 1) + ")";
            }
            else
            {
                node.btn_text.text = "レッスン " + (i + 1) + " (" + lessonText6[ i - 9 ] + ")";
            }

			if (m_Touch.GetMenu(0) == 1)
			{
                node.button.image.sprite = m_Touch.GetButton2(2);
            }
			else
			{
                node.button.image.sprite = m_Touch.GetButton2(3);
            }

			if (m_Touch.GetMenu(0) == 1)
			{
				// Course 1 with a non-zero category stops after seven nodes; its text tables hold
				// only seven entries, so this also keeps the index in range.
				if (i == 7 && m_Touch.GetMenu(1) != 0)
				{
					break;
				}

				if (m_Touch.GetMenu(1) == 0)
				{
					node.text.text = lessonText [i];
				}
				if (m_Touch.GetMenu(1) == 1)
				{
					node.text.text = lessonText2 [i];
				}
				if (m_Touch.GetMenu(1) == 2)
				{
					node.text.text = lessonText3[i];
				}
			}
			else
			{
				if (m_Touch.GetMenu(1) == 0)
				{
					node.text.text = lessonText4 [i];
				}
				if (m_Touch.GetMenu(1) == 1)
				{
					node.text.text = lessonText5[i];
				}
			}

			node.clear2.sprite = m_Touch.GetClear(i);
		}

		// Nodes 7 to 13 are hidden for that seven-lesson case and shown otherwise.
		for (int i = 7; i < 14; i++)
		{
			if (m_Touch.GetMenu(0) == 1 && m_Touch.GetMenu(1) != 0)
			{
				m_gLesson[i].SetActive(false);
			}
			else
			{
				m_gLesson[i].SetActive(true);
			}
		}

		RefreshClear();

        // In course 1 the description text and arrows appear only for category 0, and the record
        // button is hidden.
        if ( m_Touch.GetMenu( 0 ) == 1 )
        {
            if (m_Touch.GetMenu(1) == 0)
            {
                m_Text.enabled = true;
            }
            else
            {
                m_Text.enabled = false;
            }
            for (int i = 0; i < 2; i++)
            {
                if ( m_Touch.GetMenu( 1 ) == 0 )
                {
                    m_Arrow[i].enabled = true;
                }
		        else
		        {
                    m_Arrow[i].enabled = false;
                }
            }
            m_CloseButton.image.sprite = m_Touch.GetButton2( 2 );
            m_Button[0].gameObject.SetActive( false );
        }
        else
        {
            m_Text.enabled = true;
            for (int i = 0; i < 2; i++)
            {
                m_Arrow[i].enabled = true;
            }
            m_Button[0].image.sprite = m_Touch.GetButton2( 3 );
            m_CloseButton.image.sprite = m_Touch.GetButton2(3);
        }
    }

	private void Record()
	{
		m_bNormal = false;
		// The record button is hidden while records are shown; closing calls Lesson, which shows
		// it again.
		m_Button[0].gameObject.SetActive(false);

		User user = m_Touch.GetUser();
		LessonNode node;
		LessonData lessonData = null;

		var tPos = new Vector2(-250, 0);
		var tSize = new Vector2(220, 74);
		var tPos1 = new Vector2(10, 0);
		var tPos2 = new Vector2(80, -1);

		for (int i = 0; i < 14; i++)
		{
			node = m_LessonNode[i];

			node.rtButton.localPosition = tPos;
			node.rtButton.sizeDelta = tSize;

			node.rtButtonText.localPosition = tPos1;
			node.rtText.localPosition = tPos2;

			node.btn_text.text = "レッスン " + (i + 1);
            node.button.image.sprite = m_Touch.GetButton2(6);
			// Record layout sets each node's alpha back with ResetAlpha, so dimmed nodes from
			// RefreshClear are not dimmed here.
			node.ResetAlpha();

			// Record rows come from m_LessonData[3] for category 0 and m_LessonData[4] for
			// category 1, the same rows RefreshClear reads for course 2.
			if (m_Touch.GetMenu(1) == 0)
			{
				lessonData = user.m_LessonData[3][i];
			}
			if (m_Touch.GetMenu(1) == 1)
			{
				lessonData = user.m_LessonData[4][i];
			}

			string sText = string.Empty;
			// A record is shown when nData is above zero; otherwise a zero placeholder without a
			// date is shown.
			if (lessonData.nData > 0)
			{
				if (m_Touch.GetMenu(1) == 0)
				{
					sText = C.sprintf("%4d文字／分   %4d年%2d月%2d日",
						lessonData.nData, lessonData.time.Year, lessonData.time.Month, lessonData.time.Day);
				}
				if (m_Touch.GetMenu(1) == 1)
				{
					sText = C.sprintf("%4d打鍵数／分   %4d年%2d月%2d日",
						lessonData.nData, lessonData.time.Year, lessonData.time.Month, lessonData.time.Day);
				}

				node.text.text = sText;
			}
			else
			{
				if (m_Touch.GetMenu(1) == 0)
				{
					node.text.text = "   0文字／分   ----\u3000--\u3000--\u3000";
				}
				if (m_Touch.GetMenu(1) == 1)
				{
					node.text.text = "   0打鍵数／分   ----\u3000--\u3000--\u3000";
				}
			}
		}
    }

    private void RefreshClear()
	{
		// m_nValidID is rebuilt from scratch; any cleared lesson raises it to its index plus one.
		m_nValidID = 0;
		User user = m_Touch.GetUser();
		LessonData lessonData = null;

		for (int i = 0; i < 14; i++)
		{
			LessonNode node = m_LessonNode[i];

            if ( m_Touch.GetMenu( 0 ) == 1 )
            {
				if (i == 7 && m_Touch.GetMenu(1) != 0)
				{
					break;
				}

				// Course 1 reads m_LessonData rows 0 to 2 by category; the other course reads rows
				// 3 and up.
				lessonData = user.m_LessonData[m_Touch.GetMenu(1)][i];
			}
			else
			{
				lessonData = user.m_LessonData[m_Touch.GetMenu(1)+3][i];
			}

            if (lessonData.nClear > 0)
            {
				m_nValidID = i + 1;
				// The user's simple-clear setting selects which set of clear marks SetClear turns
				// on.
				if (user.m_bSimpleClear)
				{
					node.SetClear(true, false, false);
				}
				else
				{
					node.SetClear(false, true, true);
				}

				node.SetAlpha(1.0f);
            }
            else
            {
				// Uncleared lessons past the first uncleared one are dimmed; for example, with
				// lessons 0 and 1 cleared, lesson 2 keeps normal alpha and lessons 3 onward get
				// 0.7.
				if (i > m_nValidID)
				{
					node.SetAlpha(0.7f);
				}
				else
				{
					node.ResetAlpha();
				}
                node.SetClear(false, false, false);
            }
        }

		// In course 1, category 2, the first three lessons can always be opened and are shown at
		// full alpha, whatever has been cleared.
		if (m_Touch.GetMenu(0) == 1 && m_Touch.GetMenu(1) == 2)
		{
			if ( m_nValidID < 2 )
			{
				m_nValidID = 2;
			}
			for (int i=0; i<3; i++)
			{
				m_LessonNode[i].SetAlpha(1.0f);
			}
		}
	}
}
