/*
 * Drives the top menu page. Start copies two tables of tip messages into fields, gives each
 * message a show counter set to zero, and adds a click handler to each of the six cat images. It
 * then applies the stored cat, BGM and SE choices to the toggles and fills the screen through
 * RefreshTouch. RefreshTouch reloads the cat sprites and takes one message from each table through
 * GetMsgID, which prefers messages shown least often; m_nTopCount counts refreshes and steers the
 * first pick. StartTouch runs once loading ends: it raises the run count, sends an analytics event
 * and starts a coroutine that compares a fetched version number with the running one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using My;

public class PageTouch : PageAbstract
{
	/// <summary>
	/// Six cat image slots. Start adds a click trigger to each one, so every element needs an
	/// EventTrigger component, and RefreshCat fills their sprites.
	/// </summary>
	public Image [] m_Cat = new Image[6];
	/// <summary>
	/// Second image layer for each cat, enabled only when cat style 1 is selected (see
	/// OnChangeCat).
	/// </summary>
	public Image [] m_Cat2 = new Image[6];
	/// <summary>
	/// Two lines of the long message. A message is split on '|', and any third part is dropped.
	/// </summary>
	public Text [] m_Text = new Text[2];
	/// <summary>
	/// Three lines of the short message; unused lines are blanked.
	/// </summary>
	public Text [] m_Text2 = new Text[3];
	/// <summary>
	/// Index 0 is BGM and index 1 is sound effects.
	/// </summary>
	public Toggle[] m_Sound = new Toggle[2];
	/// <summary>
	/// Used as a pair where the index equals user.m_nCat.
	/// </summary>
	public Toggle[] m_Toggle = new Toggle[2];
	/// <summary>
	/// Number of RefreshTouch calls so far. 0 marks the first display, which GetMsgID treats
	/// specially and which LoadCat receives.
	/// </summary>
	private int m_nTopCount;
	private string[] m_strMsg;
	private string[] m_strMsg2;
	/// <summary>
	/// Show counters that run parallel to m_strMsg and m_strMsg2. GetMsgID reads and raises them to
	/// prefer the least shown message.
	/// </summary>
	private int[] m_nWeight;
	private int[] m_nWeight2;
	private int m_nTemp;

	protected override void Start()
	{
		// アニメーション
		SetAnimation();

		// ショートメッセージ
		string [] shortmsg =
		{
			"学校やパソコンスクール、会社などで使用|される場合はライセンス契約が必要になります",
			"最初はチュートリアル、次に初級コースの|基本練習をくり返し練習しましょう",
			"最初のうちは初級コースの基本練習を|納得できるまで何度もクリアしましょう",
			"継続は力なりです|少しずつでも練習してくださいね",
			"手元を見ていると上達しないのです|ホームポジションを維持すれば大丈夫",
			"手が疲れてきたら終わりにしましょう|無理をせずにのんびり少しずつ",
			"タイプ練習は楽しく楽しく♪|リズミカルにタイプすれば上達するかも",
			"タイピング速度が上がってきたらスピードテスト|にも挑戦してみてください",
			"右クリックでショートカットメニューが開きます|(チュートリアル中など開かない場所もあります)",
			"猫の写真をクリックすると…？|(猫のイラストでは何も起こりません)",
			"右クリックで開くショートカットメニューで|前回の続きから再開できます",
		};

		string [] shortmsg2 =
		{
			"個人以外での使用|にはライセンス|契約が必要です",
			"右クリックで|ショートカット|メニュー",
			"ホームポジション|が大事",
			"手元を見ずに|タイピング！",
			"ランキング上位|の人達|すっごい…",
			"楽しく練習|毎日継続|上達間違いなし！",
			"疲れたら猫達に|いやされましょう|写真をクリック！",
			"和風の練習曲が|個人的にオススメ",
			"音楽や背景は|達成度に応じて|増えていきます",
			"タイピングの|たちつてと",
			"ひじを曲げて|肩や腕の力を|抜きましょう",
			"ひとりの時は|声に出しながら|やってみたり",
			"ＦとＪキーには|でっぱりがある|はず",
			"ローマ字入力|カナ入力|どっちが好み？",
			"ローマ字入力なら|まず母音の5つを|確実に覚えよう",
			"思考のままに|入力できる|カナ入力",
			"覚える文字キー|が少なくてすむ|ローマ字入力",
			"タイプマスターを|目指して",
			"キーボードは|友達だ！",
			"私の動きが邪魔に|感じたら設定で|止めて下さい",
			"最初は初級基本|を繰り返し練習！|クリア数も稼ごう",
			"写真、イラスト|は20ずつ増えて|いきます",
		};

		// Messages and counters are sized from the same source array, because GetMsgID uses one
		// random index for both.
		m_strMsg = new string[shortmsg.Length];
		for (int i = 0; i < shortmsg.Length; i++)
		{
			m_strMsg[i] = shortmsg[i];
		}

		m_strMsg2 = new string[shortmsg2.Length];
		for (int i = 0; i < shortmsg2.Length; i++)
		{
			m_strMsg2[i] = shortmsg2[i];
		}

		m_nWeight = new int[shortmsg.Length];
		for (int i = 0; i < shortmsg.Length; i++)
		{
			m_nWeight[i] = 0;
		}

		m_nWeight2 = new int[shortmsg2.Length];
		for (int i = 0; i < shortmsg2.Length; i++)
		{
			m_nWeight2[i] = 0;
		}

		// 猫のイベント登録
		EventTrigger.Entry ev = new EventTrigger.Entry();
		// One entry object is shared by all six triggers, so every cat calls OnClick, which finds
		// out which image was pressed.
		ev.eventID = EventTriggerType.PointerClick;
		ev.callback.AddListener(OnClick);
		EventTrigger trigger;
		for (int i = 0; i < 6; i++)
		{
			trigger = m_Cat[i].GetComponent<EventTrigger>();
			trigger.triggers.Add(ev);
		}

		// ユーザー状態読み込み
		User user = m_Touch.GetUser();

		// 猫状態チェック
		for (int i = 0; i < 2; i++)
		{
			// Only the toggle for the stored cat is switched on; the other keeps its scene
			// default.
			if (i == user.m_nCat)
			{
				m_Toggle[i].isOn = true;
			}
		}

		// メニュー
		RefreshTouch();
		base.Start();

		// 音楽状態チェック
		if (!user.m_bBgm)
		{
			m_Sound[0].isOn = false;
		}
		if (!user.m_bSE)
		{
			m_Sound[1].isOn = false;
		}

		m_Touch.CheckPath();
	}

	// スタート
	//-----------------------------------
	public void StartTouch()
	{
		// ユーザー
		User user = m_Touch.GetUser();
		// On the first run (m_nRun still 0), sets Hold and loads the "First" scene on top instead
		// of playing music; later runs just play BGM 0. The increment comes after the check, so
		// the check sees the old count.
		if (user.m_nRun == 0)
		{
			// 暗幕
			m_Touch.Hold = true;
			SceneManager.LoadSceneAsync("First",LoadSceneMode.Additive);
		}
		else
		{
			// BGM
			m_Touch.PlayBgm(0);
		}
		user.m_nRun++;

		// 猫イベントデータ収得
		int[] lesson_data = m_Touch.GetEventData();

		// アナリティクス送信
		Dictionary<string, object> dic = m_Touch.GetCustom();
		dic["起動"] = user.m_nRun;
		dic["アチーブメント"] = lesson_data[7];
		dic["チュートリアル"] = lesson_data[5];
		// Entries 0 to 4 of lesson_data are sent plus one, while 5, 6 and 7 are sent as they are,
		// so the array must hold at least eight entries.
		dic["初級 基本"] = lesson_data[0] + 1;
		dic["初級 日本語"] = lesson_data[2] + 1;
		dic["初級 英単語"] = lesson_data[1] + 1;
		dic["中級 日本語"] = lesson_data[4] + 1;
		dic["中級 英単語"] = lesson_data[3] + 1;
		dic["ねこタッチ"] = lesson_data[6];
		dic["スコア"] = user.m_SpeedData[0].nScore;
		UnityEngine.Analytics.Analytics.CustomEvent("猫タイピング", dic);

		// バージョンチェック
		StartCoroutine(CheckVersion());
	}

	/// <summary>
	/// Only a body from an HTTP 200 response that parses as an int between 100 and 1000 counts. The
	/// number is read in hundredths: 123 becomes 1.23, which is compared with m_Touch.Version, and
	/// it is shown as "1.23" by inserting a dot after the first digit.
	/// </summary>
	IEnumerator CheckVersion()
	{
		using UnityWebRequest request = UnityWebRequest.Get("http://version-host.example/info/version.txt");
		yield return request.Send();
		if (request.responseCode == 200)
		{
			string str = request.downloadHandler.text;
			int version;
			if (!int.TryParse(str, out version))
			{
				yield break;
			}
			if (version < 100 || version > 1000)
			{
				yield break;
			}
			float version2 = version / 100.0f;
			if (version2 > m_Touch.Version)
			{
				string str2 = version.ToString();
				string str3 = str2.Insert(1, ".");
				string str4 = "新しいバージョン" + str3 + "があります|「ヘルプ」→「ホームページ」から";
				m_Touch.Notice3(str4, new Vector2(360, 354), 5, 5);
			}
		}
	}

	// 効果音のロード
	//-----------------------------------
	public void LoadSound()
	{
		// SE
		string str = "se";
		// Plays se00 to se08 through PlaySE and loads bgm00 and bgm01 through LoadBGM, so each
		// clip is touched once during loading (ReadyTouch calls this). The fixed "0" prefix gives
		// two-digit names only for indexes below 10.
		for (int i = 0; i <= 8; i++)
		{
			string name = str + "0" + i;
			SoundPlayer.instance.PlaySE(name, false);
		}

		// BGM
		string bgm = "bgm";
		for (int i = 0; i < 2; i++)
		{
			string name = bgm + "0" + i;
			SoundPlayer.instance.LoadBGM(name, 0f);
		}
	}

	// リフレッシュ
	//-----------------------------------
	protected override void Refresh()
	{
		// タッチを生成前に終了する
		if (m_Touch.Ready)
		{
			// While m_Touch.Ready is set during ReadyTouch's loading sequence, refreshes are
			// skipped.
			return;
		}

		// 名前
		string[] names = {
			"First",
			"First2",
			"First3",
			"Popup",
			"Setting",
			"Shortcut",
			"Popup2",
		};

		// 通知名
		PageAbstract next = m_Touch.GetNextPage(this);
		// If the page opening above this one is one of the listed overlays, the current messages
		// and cats are kept. Any other next page, or none, gets a new RefreshTouch.
		if (next != null)
		{
			for (int i = 0; i < names.Length; i++)
			{
				if (next.m_strName == names[i])
				{
					return;
				}
			}
		}

		// リフレッシュ
		RefreshTouch();
	}

	/// <summary>
	/// Updates the cats before the messages, and raises m_nTopCount only at the end, so LoadCat and
	/// both GetMsgID calls see the same count.
	/// </summary>
	public void RefreshTouch()
	{
		// リフレッシュ
		RefreshCat();

		// メッセージ
		int id = GetMsgID(0,m_strMsg,m_nWeight);
		string[] str = m_strMsg[id].Split('|');
		m_Text[0].text = str[0];
		if (str.Length > 1)
		{
			m_Text[1].text = str[1];
		}
		else
		{
			m_Text[1].text = string.Empty;
		}

		// メッセージ
		id = GetMsgID(1,m_strMsg2,m_nWeight2);
		str = m_strMsg2[id].Split('|');
		for (int i = 0; i < 3; i++)
		{
			if (i < str.Length)
			{
				m_Text2[i].text = str[i];
			}
			else
			{
				m_Text2[i].text = string.Empty;
			}
		}

		// カウント
		m_nTopCount++;
	}

	// メッセージID
	int GetMsgID(int nMsg,string[] strMsg,int [] table)
	{
		// Returns an index into strMsg and adds one to its counter in table. On the first display
		// of the first run, table 0 always gives index 1. Otherwise the method draws up to 10
		// random indexes. A never-shown index (count 0) is taken at once; otherwise the lowest
		// count wins, and ties keep the earliest draw.
		User user = m_Touch.GetUser();

		// 最初
		if (nMsg == 0)
		{
			if (user.m_nRun == 0 && m_nTopCount == 0)
			{
				table[1]++;
				return 1;
			}
		}

		// 最小のIDを探す
		int count = 10000;
		int result = 1;
		for (int i = 0; i < 10; i++)
		{
			// With int arguments the maximum is excluded, so rand runs from 0 to Length-1.
			int rand = UnityEngine.Random.Range(0,strMsg.Length);

			// 最初だけは登場しないのIDに変更
			if (m_nTopCount == 0)
			{
				// On the first refresh, index 0 is skipped. If every draw is skipped, result keeps
				// its default of 1.
				if (rand == 0)
				{
					continue;
				}
			}

			// 未登場を除いた最小のIDを探す
			if (table[rand] >= 1)
			{
				if (table[rand] < count)
				{
					result = rand;
					count = table[rand];
				}
			}

			// 未登場を採用
			else
			{
				result = rand;
				break;
			}
		}

		table[result]++;

		// 最初からチェック
		if (nMsg == 0)
		{
			// Once index 0 of table 0 has been shown, its count is set to 10000. Since the
			// comparison is strict, it can no longer win again while these counters live.
			if (result == 0)
			{
				table[0] = 10000;
			}
		}

		return result;
	}

	// 猫
	//-----------------------------------
	void RefreshCat()
	{
		// LoadCat receives the refresh count. Style 0 sets only the m_Cat sprites; any other style
		// sets both layers from GetCat2 and GetCat3.
		User user = m_Touch.GetUser();
		m_Touch.LoadCat(m_nTopCount);
		for (int i = 0; i < 6; i++)
		{
			if (user.m_nCat == 0)
			{
				m_Cat[i].sprite = m_Touch.GetCat(i);
			}
			else
			{
				m_Cat2[i].sprite = m_Touch.GetCat2(i);
				m_Cat[i].sprite = m_Touch.GetCat3(i);
			}
		}
	}

	// 更新
	//-----------------------------------
	public override void Update()
	{
		// Keys act only when IsOK passes. T, A and S jump to the speed test, achievements or
		// settings, and each returns so that base.Update is skipped for that frame.
		if (!IsOK())
		{
			return;
		}

		// タッチによるタイピング
		if (Input.GetKeyDown(KeyCode.T))
		{
			OnSpeedTest();
			return;
		}

		// アチーブメント
		if (Input.GetKeyDown(KeyCode.A))
		{
			OnAchieve();
			return;
		}

		// 設定
		if (Input.GetKeyDown(KeyCode.S))
		{
			OnSetting();
			return;
		}

		// 通常処理
		base.Update();
	}

	// アニメーション
	//-----------------------------------
	public void SetAnimation()
	{
		// Slot 0 may be left unassigned. When animation is enabled, "animation" is queued looping
		// on track 0 with a delay of 0.5; otherwise track 0 is cleared.
		if (m_Animation[0] != null)
		{
			if (m_Touch.IsAnimation())
			{
				m_Animation[0].state.AddAnimation(0,"animation",true,0.5f);
			}
			else
			{
				m_Animation[0].state.ClearTrack(0);
			}
		}
	}

	// 画像をクリック
	//-----------------------------------
	public void OnClick(BaseEventData eventData)
	{
		User user = m_Touch.GetUser();

		// 次の猫
		if (user.m_nCat == 1)
		{
			// Clicking a cat only opens the popup in cat style 0.
			return;
		}

		PointerEventData pointer_event_data = (PointerEventData)eventData;
		// In Unity's pointer events, -2 is the right mouse button, so right clicks are ignored
		// here.
		if (pointer_event_data.pointerId == -2)
		{
			return;
		}

		// どの調査
		int nSelect = 0;
		// If pointerPress matches none of the cats, nSelect stays 0.
		for (int i = 0; i < 6; i++)
		{
			if (pointer_event_data.pointerPress == m_Cat[i].gameObject)
			{
				nSelect = i;
				break;
			}
		}

		// リザルト
		m_Touch.SelItem = nSelect;
		LoadScene("Popup");
	}

	// ボタン
	//-----------------------------------
	public void OnChangeBgm()
	{
		if (!m_bStart)
		{
			return;
		}

		User user = m_Touch.GetUser();
		user.m_bBgm = m_Sound[0].isOn;
		if (user.m_bBgm)
		{
			m_Touch.PlayBgm(0);
		}
		else
		{
			m_Touch.StopBgm();
		}
		m_Touch.SaveUser();
	}

	public void OnChangeSE()
	{
		if (!m_bStart)
		{
			return;
		}

		User user = m_Touch.GetUser();
		user.m_bSE = m_Sound[1].isOn;
		m_Touch.SaveUser();
	}

	public void OnChangeCat(int number)
	{
		if (m_Toggle[number].isOn == false)
		{
			return;
		}

		User user = m_Touch.GetUser();
		// Once the page has started, choosing the current cat again does nothing. Before that, the
		// choice still goes through so the first state is drawn.
		if (m_bStart && user.m_nCat == number)
		{
			return;
		}
		user.m_nCat = number;

		// 開始後は効果音を鳴らす
		if (m_bStart)
		{
			m_Touch.PlaySE(0);
		}

		// 猫状態チェック
		for (int i = 0; i < 6; i++)
		{
			// The second layer is hidden for style 0 and shown for any other style.
			if (user.m_nCat == 0)
			{
				m_Cat2[i].enabled = false;
			}
			else
			{
				m_Cat2[i].enabled = true;
			}
		}
		RefreshCat();
	}

	public void OnHelp()
	{
		LoadScene("Popup2");
	}

	public void OnSpeedTest()
	{
		// The menu is set to 4 only when LoadScene reports success.
		if (LoadScene("Course2"))
		{
			m_Touch.SetMenu(4);
		}
	}

	public void OnAchieve()
	{
		LoadScene("Achieve");
	}

	public void OnSetting()
	{
		LoadScene("Setting");
	}
}
