/*
 * Runs a tutorial page whose part is chosen by GetMenu(1). Start launches a Novel script through
 * callJoker; the public StartType then arms a typing drill and stores the next script name. Update
 * waits in READY_TYPE until the "JOKER" object is gone, then RunType sets up either the home-row
 * typer or the word typer, feeds it a finger string and switches to TYPE. When bs.Update returns
 * false, the drill UI is hidden and the stored script is called. END, reached only through the
 * State setter, checks achievements, saves and hides the page.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Novel;
using My;

public class PageTuto : PageAbstract
{
	/// <summary>
	/// Values of m_nState that Update branches on.
	/// </summary>
	public const int IDLE		= 0;
	public const int READY_TYPE	= 1;
	public const int TYPE		= 2;
	public const int END		= 3;

	public Image		m_Home;
	public Image[]		m_Image			= new Image[9];
	public Text			m_Input;
	public Text []		m_Bar			= new Text[3];
	public Text []		m_TutoText		= new Text[2];
	public GameObject[]	m_EffectObject	= new GameObject[3];
	public GameObject[]	m_EffectObject2	= new GameObject[3];

	public GameObject	m_Frame;
	public GameObject	m_Frame2;
	public Image		m_FrameImage;
	public Image		m_FrameImage2;
	public Image[]		m_Finger		= new Image[8];
	public Toggle[]		m_Toggle		= new Toggle[2];

	public GameObject	m_Hand;
	public GameObject	m_gKeyboard;

	private int			m_nState;
	private int			m_nType;
	private string		m_strJoker;
	private RectTransform m_rtTutoText;
	private RectTransform m_rtBar;
	private RectTransform[] m_rtToggle = new RectTransform[2];
	private Keyboard	m_Keyboard;
	/// <summary>
	/// Index of the active toggle (0 or 1). RunType reloads it from user config slot 7, and
	/// OnToggleChanged writes it back there.
	/// </summary>
	private int			m_nToggle = 1;

	public int State
	{
		set {m_nState = value;}
	}

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		// 遷移前を消す
		PageAbstract prev = m_Touch.GetPrevPage(this);
		if (prev != null)
		{
			prev.Enabled(false);
		}

		m_Touch.SetLastMenu(0);
		m_Touch.LoadScene = false;
		// Parts 0, 1 and 2 each start their own script and label; any other value starts none.
		if (m_Touch.GetMenu(1) == 0)
		{
			NovelSingleton.StatusManager.callJoker("wide/tuto","");
			m_TutoText[1].text = "説明編";
		}
		if (m_Touch.GetMenu(1) == 1)
		{
			NovelSingleton.StatusManager.callJoker("wide/tuto2-1","");
			m_TutoText[1].text = "練習編";
		}
		if (m_Touch.GetMenu(1) == 2)
		{
			NovelSingleton.StatusManager.callJoker("wide/tuto3-1","");
			m_TutoText[1].text = "実践編";
		}
		m_rtTutoText = m_TutoText[0].GetComponent<RectTransform>();

		// トグル
		for (int i = 0; i < 2; i++)
		{
			m_rtToggle[i] = m_Toggle[i].GetComponent<RectTransform>();
		}

		// 鍵盤生成
		m_Touch.CreateAlpha(1);
	}

	// キー入力開始設定
	//-----------------------------------
	public void StartType(int nType,int nNextCode)
	{
		// next2 serves part 1 and next3 serves part 2, so nNextCode must be in range for the
		// active table. Part 0 leaves m_strJoker as it was.
		string[] next2 =
		{
			"tuto2-1",
			"tuto2-2",
			"tuto2-3",
		};
		string[] next3 =
		{
			"tuto3-1",
			"tuto3-2",
			"tuto3-3",
			"tuto3-4",
			"tuto3-5",
		};

		// 状態
		m_nState = READY_TYPE;
		m_nType = nType;
		m_Hand.SetActive(true);
		m_gKeyboard.SetActive(true);
		m_Keyboard = m_gKeyboard.GetComponent<Keyboard>();
		m_CloseButton.gameObject.SetActive(true);

		// 次のジョーカー
		if (m_Touch.GetMenu(1) == 1)
		{
			m_strJoker = next2[nNextCode];
		}
		if (m_Touch.GetMenu(1) == 2)
		{
			m_strJoker = next3[nNextCode];
		}
	}

	// クリア
	//-----------------------------------
	public void Clear()
	{
		// 読み込み
		User user = m_Touch.GetUser();

		// クリア
		int nMode = m_Touch.GetMenu(1);
		user.m_bTuto[nMode] = true;
	}

	// 解説
	//-----------------------------------
	private void RunType()
	{
		// Indexed by m_nType, so m_nType must be between 0 and 5. Each string is passed to
		// bs.Reset as it is.
		string[] finger_table =
		{
			"FJFJFJFJFJFJFJFJ",
			"FJFJFJ$FFJJFFJJ$FFFFJJJJ$AASSDDFF$JJKKLL$ASDFJKL$AASSDDFF$JJKKLL",
			"JKJLJKJLJKLJKLJKJLJKL",
			"JJKKLL$JKLJKL$JHJKJH$JUJKLYJO$JIJOKPLY",
			"JYJUJY$JUJIJY$JUJIJY",
			"JPJLJO$JLJPJO$JLJOJP",
		};

		// 読み込み
		User user = m_Touch.GetUser();
		m_nToggle = user.m_nConfig[7][0];


		// ホーム
		int y = 0;
		// Types 0 and 2 use the home typer with its frame at y 100; type 1 and types 3 and up use
		// the word typer with y 110. Both branches assign the inherited bs field that the rest of
		// the method uses.
		if (m_nType == 0 || m_nType == 2)
		{
			m_Frame.SetActive(true);
			y = 100;

			// 設定
			bs = m_Touch.GetTypeHome();
			bs.m_Image[0] = m_Home;
			bs.SetEffect(m_EffectObject);

			// ホーム
			TypeHome s = (TypeHome)bs;
			s.Normal = true;
			m_Touch.CreateAlpha(m_nToggle);
		}

		// ワード２・３
		if (m_nType == 1 || m_nType >= 3)
		{
			m_Frame2.SetActive(true);
			y = 110;

			// 設定
			bs = m_Touch.GetTypeWord2();

			// ワード２
			TypeWord2 s = (TypeWord2)bs;
			s.Normal = true;
			s.SetInput(m_Input,m_Bar,null);
			s.SetTranslate(false);

			// 画像
			for (int i = 0; i < 9; i++)
			{
				s.SetImage(i,m_Image[i]);
			}
			s.BigImage(false);

			// モードを変更する
			s.SetMode(My.Type.MODE.MODE2);
			s.ResetWeak(string.Empty);

			// エフェクト
			bs.SetEffect(m_EffectObject2);

			m_rtBar = m_Bar[0].GetComponent<RectTransform>();

			// 鍵盤生成
			m_Touch.CreateAlpha(1);
		}
		// Moves both toggles to the y of the chosen frame.
		for (int i = 0; i < 2; i++)
		{
			m_Toggle[i].gameObject.SetActive(true);
			Vector2 vect = m_rtToggle[i].localPosition;
			vect.y = y;
			m_rtToggle[i].localPosition = vect;
		}
		// Only the toggle that matches m_nToggle is switched on.
		for (int i = 0; i < 2; i++)
		{
			if (i == m_nToggle)
			{
				m_Toggle[i].isOn = true;
			}
		}

		// ページ
		bs.SetPage(this);
		bs.SetKeyboard(m_Keyboard);

		// 状態
		m_nState = TYPE;

		// タイピングを開始する
		bs.SetDelayFocus(0);
		bs.Reset(finger_table[m_nType]);
		// Only the word typer needs RefreshToggle here; the home typer already had CreateAlpha run
		// with m_nToggle above.
		if (m_nType == 1 || m_nType >= 3)
		{
			RefreshToggle();
		}
	}

	// テキスト移動
	//-----------------------------------
	public void EraseText()
	{
		for (int i = 0; i < 2; i++)
		{
			m_TutoText[i].enabled = false;
		}
	}

	// フィンガー
	//-----------------------------------
	public override void RefreshFinger(int nFinger)
	{
		// リセット
		EraseFinger();

		// 設置
		if (nFinger >= 0 && nFinger < 8)
		{
			m_Finger[nFinger].enabled = true;
		}
	}

	// フィンガー
	public override void EraseFinger()
	{
		for (int i = 0; i < 8; i++)
		{
			m_Finger[i].enabled = false;
		}
	}

	// 更新
	//-----------------------------------
	public override void Update()
	{
		// 待機
		if (m_nState == IDLE)
		{
			return;
		}

		// 実行
		if (m_nState == TYPE)
		{
			// A false result from the typer ends the drill.
			bool bMode = bs.Update();
			if (!bMode)
			{
				// 状態を元に戻す
				m_nState = IDLE;

				m_Frame.SetActive(false);
				m_Frame2.SetActive(false);
				m_Hand.SetActive(false);
				m_gKeyboard.SetActive(false);
				for (int i = 0; i < 2; i++)
				{
					m_Toggle[i].gameObject.SetActive(false);
				}
				m_CloseButton.gameObject.SetActive(false);

				// テキストをもとに戻す
				m_TutoText[0].enabled = true;
				m_TutoText[0].text = "こんぷりーと";
				Vector2 vect = m_rtTutoText.localPosition;
				vect.x = 0f;
				m_rtTutoText.localPosition = vect;

				NovelSingleton.StatusManager.callJoker("wide/" + m_strJoker,"");
			}
			return;
		}

		// 解説中の処理は続ける
		if (m_nState == READY_TYPE || m_nState == END)
		{
			// While an object named "JOKER" exists, a script is taken to be running, and both
			// waiting states hold.
			GameObject config_novel = GameObject.Find("JOKER");
			if (!config_novel)
			{
				// タイピング解説を開始する
				if (m_nState == READY_TYPE)
				{
					RunType();
				}

				// アチーブメントチェック
				if (m_nState == END)
				{
					// チュートリアル終了
					int achieve = m_Touch.CheckAchieve();
					// -1 means there is no achievement to announce.
					if (achieve != -1)
					{
						m_Touch.Notice(achieve);
					}

					// ユーザーデータセーブ
					m_Touch.SaveUser();

					// メニュー
					Hide();
					m_nState = IDLE;
				}
			}
		}
	}

	// ボタン
	//-----------------------------------
	public void OnToggleChanged(int number)
	{
		// Toggle events fire for both on and off; only the toggle turned on acts, and its choice
		// is saved at once.
		if (m_Toggle[number].isOn == false)
		{
			return;
		}

		m_nToggle = number;
		RefreshToggle();

		if (m_bStart)
		{
			m_Touch.PlaySE(0);
		}

		// ユーザー
		User user = m_Touch.GetUser();
		user.m_nConfig[7][0] = m_nToggle;
		m_Touch.SaveUser();
	}

	// シーン毎の切り替え
	//-----------------------------------
	void RefreshToggle()
	{
		// Compares bs with each typer to decide what to refresh: the home typer gets a new
		// keyboard for m_nToggle, and the word typer switches its mode, frame, images and bar
		// layout.
		TypeHome type2 = m_Touch.GetTypeHome();
		TypeWord2 type3 = m_Touch.GetTypeWord2();

		// 鍵盤
		if (bs == type2)
		{
			m_Touch.CreateAlpha(m_nToggle);
			bs.Refresh();
		}

		// フレーム
		if (bs == type3)
		{
			// 通常
			if (m_nToggle == 0)
			{
				m_FrameImage.enabled = true;
				m_FrameImage2.enabled = false;
				type3.SetMode(My.Type.MODE.MODE2);

				// 画像３表示切り替え
				m_Input.enabled = true;
				for (int i = 0; i < m_Image.Length; i++)
				{
					m_Image[i].enabled = false;
				}
				// Mode 0 shows the typed text with a 90-point bar; mode 1 hides the text, shows
				// the nine images and uses a 125-point bar at a slightly shifted position.
				m_rtBar.localPosition = new Vector2(-230f,-55f);
				m_Bar[0].fontSize = 90;
				type3.BigImage(false);
			}

			// 画像
			else
			{
				m_FrameImage.enabled = false;
				m_FrameImage2.enabled = true;
				type3.SetMode(My.Type.MODE.MODE3);

				// 画像３表示切り替え
				m_Input.enabled = false;
				for (int i = 0; i < m_Image.Length; i++)
				{
					m_Image[i].enabled = true;
				}
				m_rtBar.localPosition = new Vector2(-227f,-52f);
				m_Bar[0].fontSize = 125;
				type3.BigImage(true);
			}
			type3.Refresh();
		}
	}
}
