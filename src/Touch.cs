/*
 * Acts as the hub for shared game state: the ordered page stack, the menu choice at each stack
 * depth, save data loaded on first use, music and sound effects, notices, sprites, achievements,
 * speed-test scores and the typing engines. AddSubMenu and RemoveSubMenu grow and shrink the
 * stack. Navigation runs through CoChange, which hides pages above a kept depth and waits for the
 * stack to shrink. It then runs a callback and loads scenes additively, waiting for the stack to
 * grow by one per scene. Text tables and engines are built once on first request, and the engines
 * share the glyph sprites from CreateAlpha.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

// ゲーム全体の管理（ページの重なり、メニュー状態、セーブデータ、音、通知、画像、実績、スピードテスト）
public class Touch : MonoBehaviour
{
	const int		MAX_MENU	= 8;
	const int		MAX_CAT		= 6;
	const int		ALPHA_NUM	= 51;
	const int		ACHIEVE_MAX	= 35;
	const float		VERSION		= 1.00f;

	/// <summary>
	/// Pages from bottom to top; the last entry is the front page, and its index is the depth
	/// SetMenu writes at.
	/// </summary>
	List<PageAbstract>	m_Page = new List<PageAbstract>();
	/// <summary>
	/// Choice made at each stack depth; SetMenu writes the front page's slot, and Shortcut's
	/// callback fills slots 0 to 2 before new pages load.
	/// </summary>
	int[]			m_nMenu = new int[MAX_MENU];
	/// <summary>
	/// Two results per speed-test step, interleaved: even slots hold speed and odd slots accuracy
	/// for steps 0 to 2, read as i * 2 + n by GetSpeedAverage; -1 means not yet set.
	/// </summary>
	int[]			m_nSpeedData = { -1, -1, -1, -1, -1, -1 };
	/// <summary>
	/// Picture numbers for the six cat slots, filled by LoadCat.
	/// </summary>
	int[]			m_nCatID = new int[MAX_CAT];
	Sprite[]		m_sptAlpha;
	string[][]		m_strAchieve = new string[ACHIEVE_MAX][];	// achieve.txt の行（id, 種類, 引数, 目標, 報酬, "1行目|2行目", 報酬の説明）
	string[]		m_strArea;
	/// <summary>
	/// One character per background from bkgnd.txt; see BkgndNum and IsDark.
	/// </summary>
	string			m_strDark;
	User			m_User;
	Notice			m_Notice;
	/// <summary>
	/// Last music number asked of PlayBgm, -1 before any; it is recorded even when music is off, so
	/// IsPractice follows the request.
	/// </summary>
	int				m_nBgmNo = -1;
	/// <summary>
	/// Name of the loaded track, empty after StopBgm; PlayBgm skips reloading when the name
	/// matches.
	/// </summary>
	string			m_strBgm = string.Empty;
	int				m_nHighMenu;
	int				m_nSelTab;
	/// <summary>
	/// Keyboard and key index of the on-screen key pressed this frame; TouchKey sets them and
	/// LateUpdate clears the keyboard, so IsKeyDown sees a press only until the frame ends.
	/// </summary>
	Keyboard		m_TouchKeyboard;
	int				m_nTouchKey;

	public bool		Ready { get; set; }
	public bool		Skip { get; private set; }
	public bool		Hold { get; set; }
	public bool		LoadScene { get; set; }
	public bool		Clear { get; set; }
	public bool		Timeout { get; set; }
	public int		FocusRank { get; set; } = -1;
	public int		SpeedStep { get; set; } = -1;
	public int		Lesson { get; set; }
	public int		Step { get; set; }
	public int		SelItem { get; set; }
	public int		HighMenu2 { get; set; }
	/// <summary>
	/// Setting the high menu also selects the same tab; only Awake and Shortcut write m_nSelTab
	/// apart from this.
	/// </summary>
	public int		HighMenu { get { return m_nHighMenu; } set { m_nHighMenu = m_nSelTab = value; } }
	public int		SelTab { get { return m_nSelTab; } }
	public string	Comment { get; set; } = string.Empty;
	public float	Version { get { return VERSION; } }

	void Awake()
	{
		// No engine exists yet at this point, so this only fills m_sptAlpha for engines created
		// later.
		CreateAlpha(0);
		m_strArea = LoadText("area").Split('\n');
		m_strDark = LoadText("bkgnd");
		// Each line is tab separated and stored at the index in its first column, so ids must lie
		// in 0 to 34; ids with no line stay null and IsAchieveExist skips them.
		foreach (string line in LoadText("achieve").Split('\n'))
		{
			string[] str = line.Split('\t');
			m_strAchieve[int.Parse(str[0])] = str;
		}

		// 通知は Touch シーンの "Notice"
		GameObject obj = GameObject.Find("Notice");
		// Without a Notice object every notice call returns early.
		if (obj != null)
		{
			m_Notice = obj.GetComponent<Notice>();
			m_Notice.m_Touch = this;
		}

		// When the saved top-level choice is 3, the third saved value selects the starting tab.
		User user = GetUser();
		if (user.m_nLastMenu[0] == 3)
		{
			m_nSelTab = user.m_nLastMenu[2];
		}
	}

	string LoadText(string name)
	{
		// Carriage returns are stripped and the ends trimmed, so splitting on '\n' gives the same
		// lines for either line ending and no empty last line.
		return Resources.Load<TextAsset>("Data/" + name).text.Replace("\r", "").Trim();
	}

	//-----------------------------------
	// ページ
	//-----------------------------------
	public void AddSubMenu(PageAbstract page)
	{
		m_Page.Add(page);
	}

	public void RemoveSubMenu(PageAbstract page)
	{
		m_Page.Remove(page);
	}

	public PageAbstract GetPrevPage(PageAbstract page)
	{
		// Null for the bottom page and for a page not on the stack, since IndexOf then gives -1.
		int i = m_Page.IndexOf(page);
		return (i > 0) ? m_Page[i - 1] : null;
	}

	public PageAbstract GetNextPage(PageAbstract page)
	{
		int i = m_Page.IndexOf(page);
		return (i >= 0 && i + 1 < m_Page.Count) ? m_Page[i + 1] : null;
	}

	public PageAbstract GetPage(int i)
	{
		return (i >= 0 && i < m_Page.Count) ? m_Page[i] : null;
	}

	public int GetPageNum()
	{
		return m_Page.Count;
	}

	public PageAbstract GetLastPage()
	{
		return GetPage(m_Page.Count - 1);
	}

	public bool IsFrontPage(PageAbstract page)
	{
		return page == GetLastPage();
	}

	public bool IsFirstPage(PageAbstract page)
	{
		return page == GetPage(0);
	}

	// 上のページを消して nKeep 枚になるのを待ち、hidden の後に scenes を読み込む（最後以外は Skip で即表示）
	IEnumerator CoChange(int nKeep, Action hidden, bool bHold, params string[] scenes)
	{
		// With scenes to load this flag stays set; it is cleared here only when no scene follows.
		LoadScene = true;
		PageAbstract page = GetLastPage();
		// Calls Hide on the top GetPageNum() - nKeep pages walking downward; the next loop then
		// waits frame by frame until the stack really is down to nKeep.
		for (int i = GetPageNum(); i > nKeep; i--)
		{
			page.Hide();
			page = GetPrevPage(page);
		}
		while (GetPageNum() > nKeep)
		{
			yield return null;
		}
		// The callback runs after the old pages are gone and before any scene loads, so state it
		// sets is in place when the new pages start.
		if (hidden != null)
		{
			hidden();
		}
		// All scenes start loading at once, and Skip stays true while more than the last scene is
		// still to appear. With Course, Lesson and Topic, it is true at first and still true after
		// one new page (1 < 2). It turns false after two, so only Topic shows normally.
		Skip = (scenes.Length > 1);
		foreach (string scene in scenes)
		{
			SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);
		}
		for (int i = 1; i <= scenes.Length; i++)
		{
			while (GetPageNum() < nKeep + i)
			{
				yield return null;
			}
			Skip = (i < scenes.Length - 1);
		}
		if (scenes.Length == 0)
		{
			LoadScene = false;
		}
		// Hold is set only once every new page is on the stack.
		Hold = bHold;
	}

	// 初回起動 First → First2 → First3 → メニュー
	public void FirstNext(PageAbstract page)
	{
		if (page.m_strName == "First")
		{
			StartCoroutine(CoChange(1, null, true, "First2"));
		}
		else if (page.m_strName == "First2")
		{
			StartCoroutine(CoChange(1, null, true, "First3"));
		}
		else
		{
			SaveUser();
			PlayBgm(0);
			// Saves, starts the menu music and cuts the stack back to the first page without
			// loading a scene.
			StartCoroutine(CoChange(1, null, false));
		}
	}

	// sceneNo 1..3 = コース、n = その中の項目、-1 = 前回の続き、-2 = トップメニュー
	public void Shortcut(int sceneNo, int n)
	{
		User user = GetUser();
		int m2 = 0;
		bool bResume = (sceneNo == -1);
		// Resuming replaces all three values with the last menu saved by SetLastMenu.
		if (bResume)
		{
			sceneNo = user.m_nLastMenu[0];
			n = user.m_nLastMenu[1];
			m2 = user.m_nLastMenu[2];
		}

		string[] scenes = { "Course", "Lesson" };
		// A saved -1 loads Popup only when reward level 5 is above zero and m_nCat is 0; any other
		// negative value loads nothing, so the stack just drops to the first page.
		if (sceneNo < 0)
		{
			scenes = (sceneNo == -1 && user.m_nRewardLV[5] > 0 && user.m_nCat == 0) ? new string[] { "Popup" } : new string[0];
		}
		else if (sceneNo == 0)
		{
			scenes = new string[] { "Course" };
		}
		else if (sceneNo == 3)
		{
			scenes = new string[] { "Course", "HighMenu" };
		}
		else if (sceneNo == 4)
		{
			scenes = new string[] { "Course2" };
		}
		else if (bResume)
		{
			// Any other resumed value also reopens Topic; without resuming, Course and Lesson
			// load.
			scenes = new string[] { "Course", "Lesson", "Topic" };
		}

		// Runs inside CoChange after the old pages are hidden, so the new pages find menu depths 0
		// to 2 already set; a negative scene number stores nothing.
		Action hidden = () =>
		{
			if (sceneNo < 0) return;
			m_nMenu[0] = sceneNo;
			m_nMenu[1] = n;
			m_nMenu[2] = m2;
			if (bResume)
			{
				Lesson = m2;
				Step = 0;
				if (sceneNo == 3) m_nSelTab = m2;
			}
		};
		StartCoroutine(CoChange(1, hidden, false, scenes));
	}

	public bool IsPractice()
	{
		return m_nBgmNo == 1;
	}

	public void Link(string url)
	{
		Application.OpenURL(url);
	}

	//-----------------------------------
	// メニュー
	//-----------------------------------
	public void SetMenu(int n)
	{
		int depth = GetPageNum() - 1;
		// The front page's depth is GetPageNum() - 1; choices past depth 7 are dropped, and
		// GetMenu answers 0 for them.
		if (depth >= 0 && depth < MAX_MENU)
		{
			m_nMenu[depth] = n;
		}
	}

	public int GetMenu(int depth)
	{
		return (depth >= 0 && depth < MAX_MENU) ? m_nMenu[depth] : 0;
	}

	public void SetLastMenu(int m0)
	{
		SetLastMenu(m0, 0, 0);
	}

	public void SetLastMenu(int m0, int m1, int m2)
	{
		// While Ready is set nothing is stored; otherwise the choice is saved at once.
		if (Ready) return;
		int[] last = GetUser().m_nLastMenu;
		last[0] = m0;
		last[1] = m1;
		last[2] = m2;
		SaveUser();
	}

	//-----------------------------------
	// ユーザー
	//-----------------------------------
	public User GetUser()
	{
		// Loaded once; a failed or null load is replaced by a fresh User, so callers never receive
		// null.
		if (m_User == null)
		{
			try
			{
				m_User = FileController.Load<User>(Application.persistentDataPath);
			}
			catch (Exception e)
			{
				Debug.Log("セーブデータを読めません: " + e.Message);
			}
			if (m_User == null)
			{
				m_User = new User();
			}
		}
		return m_User;
	}

	public bool SaveUser()
	{
		return FileController.Save(Application.persistentDataPath, GetUser());
	}

	// 終了時に保存（起動回数や猫の絵柄など、その場で保存しない変更）
	void OnApplicationQuit()
	{
		SaveUser();
	}

	// セーブ先の確認（なければ作る、書けなければ知らせる）
	public void CheckPath()
	{
		// An existing save file ends the check; otherwise a first save creates it, and a failed
		// save shows the path in a notice.
		if (FileController.IsUserFile(Application.persistentDataPath)) return;
		if (SaveUser() == false)
		{
			Notice2("データを保存できません|" + Application.persistentDataPath);
		}
	}

	// 0-4 各コースの合格した最後のレッスン、5 チュートリアル、6 ねこタッチ、7 実績の数
	public int[] GetEventData()
	{
		User user = GetUser();
		int[] data = new int[8];
		// Each course entry is the highest lesson index with a clear, or -1 if none: clears at
		// lessons 0 and 3 give 3.
		for (int r = 0; r < 5; r++)
		{
			data[r] = -1;
			for (int i = 0; i < user.m_LessonData[r].Length; i++)
			{
				if (user.m_LessonData[r][i].nClear > 0) data[r] = i;
			}
		}
		foreach (bool b in user.m_bTuto)
		{
			if (b) data[5]++;
		}
		data[6] = user.m_nBestCatTouch;
		foreach (bool b in user.m_bAchieve)
		{
			if (b) data[7]++;
		}
		return data;
	}

	/// <summary>
	/// Returns a new empty dictionary on each call.
	/// </summary>
	public Dictionary<string, object> GetCustom()
	{
		return new Dictionary<string, object>();
	}

	public bool IsAnimation()
	{
		return GetUser().m_bAnimation;
	}

	//-----------------------------------
	// 音
	//-----------------------------------
	public void PlaySE(int n)
	{
		// Effect n plays by the name "se0" + n, so 3 plays se03; nothing plays while Ready is set
		// or effects are off.
		if (Ready || GetUser().m_bSE == false) return;
		SoundPlayer.instance.PlaySE("se0" + n, true);
	}

	// 0 = メニュー曲（m_nBgm: bgm00, bgm02..）、1 = 練習曲 bgm01
	public void PlayBgm(int n)
	{
		if (Ready) return;
		// The number is stored before the checks below, so IsPractice reflects the request even
		// with music off.
		m_nBgmNo = n;
		User user = GetUser();
		// Menu music uses the chosen track: m_nBgm 0 gives bgm00, 1 gives bgm02, 2 gives bgm03; n
		// = 1 always gives bgm01.
		string name = "bgm0" + ((n == 0 && user.m_nBgm > 0) ? user.m_nBgm + 1 : n);
		// An unchanged name leaves the playing track alone instead of restarting it.
		if (user.m_bBgm == false || name == m_strBgm) return;
		m_strBgm = name;
		SoundPlayer.instance.LoadBGM(name, 1.0f);
		SoundPlayer.instance.PlayBGM();
	}

	public void StopBgm()
	{
		// Clearing the name makes the next PlayBgm load its track again.
		m_strBgm = string.Empty;
		SoundPlayer.instance.StopBGM();
	}

	//-----------------------------------
	// 通知
	//-----------------------------------
	public void Notice(int id)
	{
		// Notices do nothing while Ready is set or when Awake found no Notice object.
		if (Ready || m_Notice == null) return;
		m_Notice.SetNotice(id);
	}

	public void Notice2(string str)
	{
		if (Ready || m_Notice == null) return;
		m_Notice.SetNotice2(str, 6.0f);
	}

	public void Notice3(string str, Vector2 pos, float wait, int se)
	{
		if (Ready || m_Notice == null) return;
		m_Notice.SetNotice3(str, pos, wait, se);
	}

	//-----------------------------------
	// 画像
	//-----------------------------------
	Sprite LoadSprite(string path, int n)
	{
		// Sprites are loaded from Resources as "<folder>/<n>", for example "Item/3".
		return Resources.Load<Sprite>(path + "/" + n);
	}

	public Sprite GetButton2(int n) { return LoadSprite("Button2", n); }
	public Sprite GetItem(int n) { return LoadSprite("Item", n); }
	public Sprite GetClear(int n) { return LoadSprite("Clear", n); }
	public Sprite GetTrophy(int n) { return LoadSprite("Trophy", n); }
	public Sprite GetKeyItem(int n) { return LoadSprite("KeyItem", n); }
	public Sprite GetLessonSprite(int n) { return LoadSprite("Lesson", n); }
	public Sprite GetRomeSprite(int n) { return LoadSprite("Rome", n); }
	public Sprite GetPink(int n) { return LoadSprite("Pink", n); }
	public Sprite GetBkgndS(int n) { return LoadSprite("BkgndS", n); }

	public Sprite Bkgnd { get { return LoadSprite("Bkgnd", GetUser().m_nBkgnd); } }

	// bkgnd.txt: 背景ごとに 1 = 暗い（文字の後ろに板を出す）
	public int BkgndNum { get { return m_strDark.Length; } }

	public bool IsDark()
	{
		// The current background's character in bkgnd.txt decides, so the background index must be
		// below BkgndNum.
		return m_strDark[GetUser().m_nBkgnd] == '1';
	}

	public void SetBkgnd(int n)
	{
		// The choice is not saved here; every page on the stack gets the new background, and its
		// backing panels show only for a dark one.
		GetUser().m_nBkgnd = n;
		foreach (PageAbstract page in m_Page)
		{
			page.SetBkgnd(Bkgnd);
			foreach (Image panel in page.m_BkgndPanel)
			{
				if (panel != null) panel.enabled = IsDark();
			}
		}
	}

	// 文字画像 51 枚（A-Z, 0-9, ! - + % = ( ) < > , . ? [ ] @）を作り、各エンジンに渡す
	public void CreateAlpha(int style)
	{
		// Glyph i loads "Alpha/<style>/<i>"; engines already built get the new set, and engines
		// built later receive m_sptAlpha when created.
		m_sptAlpha = new Sprite[ALPHA_NUM];
		for (int i = 0; i < ALPHA_NUM; i++)
		{
			m_sptAlpha[i] = LoadSprite("Alpha/" + style, i);
		}
		My.Type[] types = { m_TypeHome, m_TypeWord, m_TypeWord2, m_TypeWords, m_TypeRome, m_TypeRome2, m_TypeRomes };
		foreach (My.Type type in types)
		{
			if (type != null) type.SetSprite(m_sptAlpha);
		}
	}

	// 画面のキーボードで押されたキー（そのフレームの間）
	public void TouchKey(Keyboard keyboard, int n)
	{
		m_TouchKeyboard = keyboard;
		m_nTouchKey = n;
	}

	public bool IsKeyDown(char c)
	{
		// True only when the key pressed this frame is the key that types c, found by the same
		// lookup FocusKey uses.
		return m_TouchKeyboard != null && m_TouchKeyboard.IsKey(c, m_nTouchKey);
	}

	void LateUpdate()
	{
		m_TouchKeyboard = null;
	}

	//-----------------------------------
	// 実績
	//-----------------------------------
	public int CheckAchieve()
	{
		User user = GetUser();
		int nFirst = -1;
		for (int id = 0; id < ACHIEVE_MAX; id++)
		{
			// Skips ids with no data line and ids already earned, so each achievement is granted
			// once.
			if (IsAchieveExist(id) == false || user.m_bAchieve[id]) continue;
			if (GetAchievePass(id) < GetAchieveNum(id)) continue;
			user.m_bAchieve[id] = true;
			// A reward above zero raises that reward's level, which Shortcut reads for Popup and
			// LoadCat for the picture count.
			if (GetReward(id) > 0) user.m_nRewardLV[GetReward(id)]++;
			if (nFirst == -1) nFirst = id;
		}
		// Returns the lowest newly earned id, or -1; several can be granted in one call, and
		// nothing is saved here.
		return nFirst;
	}

	public bool IsAchieve(int id)
	{
		return GetUser().m_bAchieve[id];
	}

	public bool IsAchieveExist(int id)
	{
		return id >= 0 && id < ACHIEVE_MAX && m_strAchieve[id] != null;
	}

	public string[] GetAchieveArray(int id)
	{
		// Column 5 holds the text with '|' between its two lines; GetAchieveText joins them.
		return m_strAchieve[id][5].Split('|');
	}

	public string GetAchieveText(int id)
	{
		return m_strAchieve[id][5].Replace("|", "");
	}

	public string GetRewardText(int id)
	{
		// The reward description column is optional and reads as empty when absent.
		return (m_strAchieve[id].Length > 6) ? m_strAchieve[id][6] : string.Empty;
	}

	public int GetAchieveNum(int id)
	{
		return int.Parse(m_strAchieve[id][3]);
	}

	public int GetReward(int id)
	{
		return int.Parse(m_strAchieve[id][4]);
	}

	// 進み具合（GetAchieveNum まで）
	public int GetAchievePass(int id)
	{
		User user = GetUser();
		// Column 1 names the kind of progress and column 2 its argument, such as a course or
		// tutorial index.
		int arg = int.Parse(m_strAchieve[id][2]);
		int pass = 0;
		switch (m_strAchieve[id][1])
		{
		case "tuto":	pass = user.m_bTuto[arg] ? 1 : 0; break;
		case "play":	pass = user.m_nPlayNum[arg]; break;
		case "speed":	pass = user.m_SpeedData[0].nScore; break;
		case "rankin":	pass = user.m_nRankInNum; break;
		case "regist":	pass = user.m_nSpeedUpdate; break;
		case "cat":		pass = user.m_nBestCatTouch; break;
		case "clear":	// レッスン合格の合計回数
			foreach (LessonData[] row in user.m_LessonData)
			{
				foreach (LessonData data in row) pass += data.nClear;
			}
			break;
		case "lesson":	// 合格したレッスンの数
			foreach (LessonData data in user.m_LessonData[arg])
			{
				if (data.nClear > 0) pass++;
			}
			break;
		case "best":	// レッスンの最高速度
			foreach (LessonData data in user.m_LessonData[arg])
			{
				pass = Math.Max(pass, data.nData);
			}
			break;
		case "high":	// クリアした上級の文章の数（0 英文、1 日本文）
			foreach (LessonData[] row in (arg == 0) ? user.m_HighData : user.m_HighData2)
			{
				foreach (LessonData data in row)
				{
					if (data.nClear > 0) pass++;
				}
			}
			break;
		}
		// Progress is capped at the target: 14 lesson clears against a target of 10 report 10. An
		// unknown kind reports 0.
		return Math.Min(pass, GetAchieveNum(id));
	}

	//-----------------------------------
	// スピードテスト
	//-----------------------------------
	public int GetSpeedData(int i)
	{
		return m_nSpeedData[i];
	}

	public void SetSpeedData(int i, int v)
	{
		m_nSpeedData[i] = v;
	}

	// ここまでの段階の平均（n = 0 速度、1 正確さ）
	int GetSpeedAverage(int n)
	{
		// Averages steps 0 through SpeedStep with integer division: speeds 200, 250 and 301 at
		// step 2 give 751 / 3 = 250.
		int total = 0;
		for (int i = 0; i <= SpeedStep; i++)
		{
			total += m_nSpeedData[i * 2 + n];
		}
		return total / (SpeedStep + 1);
	}

	public int GetScore()
	{
		// Speed average times accuracy percentage over 100: 250 and 96 give 240.
		return GetSpeedAverage(0) * GetSpeedAverage(1) / 100;
	}

	// 上位 10 件の中での順位（10 は圏外）
	public int GetRank(int score)
	{
		// Counts only records scoring strictly higher, so a tie places the new score above the
		// existing equal one.
		int rank = 0;
		foreach (RecordData data in GetUser().m_SpeedData)
		{
			if (data.nScore > score) rank++;
		}
		return rank;
	}

	public bool IsSpeedTest()
	{
		return GetMenu(0) == 4;
	}

	// Topic4 の「次へ」: 失敗ならやり直し、Speed → Speed2 → Speed3、最後は記録してランキングへ
	public void SpeedNext()
	{
		// Any SpeedStep other than 0, 1 or 2 reloads Speed; SpeedStep itself is not changed here.
		string scene = "Speed";
		int rank = -1;
		if (SpeedStep == 0)
		{
			scene = "Speed2";
		}
		else if (SpeedStep == 1)
		{
			scene = "Speed3";
		}
		else if (SpeedStep == 2)
		{
			scene = "Rank";
			User user = GetUser();
			int score = GetScore();
			rank = GetRank(score);
			if (rank < 10)
			{
				// Shifts entries rank to 8 down one place, dropping the tenth: rank 3 moves 3..8
				// to 4..9, and the new record takes slot 3.
				for (int i = 9; i > rank; i--)
				{
					user.m_SpeedData[i] = user.m_SpeedData[i - 1];
				}
				RecordData data = new RecordData();
				data.nScore = score;
				data.nSpeed = GetSpeedAverage(0);
				data.nPer = GetSpeedAverage(1);
				data.time = DateTime.Now;
				data.nType = user.m_bRomeMode ? 1 : 0;
				user.m_SpeedData[rank] = data;
			}
			else
			{
				// A score that missed the list leaves FocusRank at -1.
				rank = -1;
			}
			int id = CheckAchieve();
			if (id != -1)
			{
				Notice(id);
			}
			SaveUser();
			PlayBgm(0);
		}
		// Keeps the bottom two pages and stores the rank after the pages above are gone, before
		// the next scene loads.
		StartCoroutine(CoChange(2, () => { FocusRank = rank; }, false, scene));
	}

	//-----------------------------------
	// 猫
	//-----------------------------------
	// 解放された写真（イラスト）から 6 枚、表示のたびに次の 6 枚へ
	public void LoadCat(int count)
	{
		User user = GetUser();
		// The picture pool grows by 20 per reward level of the selected cat: level 1 gives 40, and
		// count 7 yields 42 to 47 mod 40, that is 2 to 7, wrapping round the pool.
		int num = 20 * (user.m_nRewardLV[user.m_nCat + 1] + 1);
		for (int i = 0; i < MAX_CAT; i++)
		{
			m_nCatID[i] = (count * MAX_CAT + i) % num;
		}
	}

	public Sprite GetCat(int i) { return LoadSprite("Cat", m_nCatID[i]); }
	public Sprite GetCat2(int i) { return LoadSprite("Cat2", m_nCatID[i]); }
	public Sprite GetCat3(int i) { return LoadSprite("Cat3", i); }

	public int GetCatID()
	{
		// SelItem must be a slot from 0 to 5.
		return m_nCatID[SelItem];
	}

	// area.txt: 写真ごとに "x,y,w,h|..."（x,y は中心）
	public string GetAreaText(int id)
	{
		return m_strArea[id];
	}

	//-----------------------------------
	// 日本語入力（ローマ字表、エンジン、文章）
	//-----------------------------------
	const int ROME_NUM = 200;

	TypeRome m_TypeRome;
	TypeRome2 m_TypeRome2;
	TypeRomes m_TypeRomes;
	string[][] m_strRomeTbl;
	string[] m_strKanaTbl;
	Dictionary<char, char> m_KanaKey;
	string[] m_strJapanese;
	List<string>[,] m_LowList;
	Dictionary<string, string> m_HighText2;

	// Resources/Data/<name>.txt の行（空行と // で始まる行は除く）
	List<string> LoadLines(string name)
	{
		List<string> list = new List<string>();
		foreach (string s in LoadText(name).Split('\n'))
		{
			if (s.Length > 0 && !s.StartsWith("//"))
			{
				list.Add(s);
			}
		}
		return list;
	}

	void LoadRome()
	{
		// Every table here loads together on first use; later calls return at once.
		if (m_strRomeTbl != null)
		{
			return;
		}
		m_strRomeTbl = new string[ROME_NUM][];
		m_strKanaTbl = new string[ROME_NUM];
		foreach (string s in LoadLines("rome"))
		{
			string[] str = s.Split(' ');
			// A rome line is an id followed by its alternative spellings in file order, and the
			// user's m_nRomeID picks one.
			m_strRomeTbl[int.Parse(str[0])] = str.Skip(1).ToArray();
		}
		foreach (string s in LoadLines("kana"))
		{
			string[] str = s.Split(' ');
			m_strKanaTbl[int.Parse(str[0])] = str[1];
		}
		m_KanaKey = new Dictionary<char, char>();
		foreach (string s in LoadLines("kanakey"))
		{
			// Each kanakey line maps its first character, a key, to its second, a kana.
			m_KanaKey[s[0]] = s[1];
		}
		m_strJapanese = LoadLines("japanese").ToArray();
		m_LowList = new List<string>[7, 3];
		for (int i = 0; i < 7; i++)
		{
			for (int j = 0; j < 3; j++)
			{
				m_LowList[i, j] = new List<string>();
			}
		}
		foreach (string s in LoadLines("low3"))
		{
			// Splitting into at most three parts keeps spaces inside the text; the first two
			// numbers pick one of the 7 by 3 lists.
			string[] str = s.Split(new char[] { ' ' }, 3);
			m_LowList[int.Parse(str[0]), int.Parse(str[1])].Add(str[2]);
		}
		m_HighText2 = new Dictionary<string, string>();
		foreach (string s in LoadLines("high2"))
		{
			string[] str = s.Split('\t');
			m_HighText2[str[0]] = str[1];
		}
	}

	public TypeRome GetTypeRome()
	{
		LoadRome();
		// Created once and configured from the shared tables; later calls return the same engine.
		if (m_TypeRome == null)
		{
			m_TypeRome = new TypeRome();
			m_TypeRome.SetRome(m_strRomeTbl);
			m_TypeRome.SetKana(m_strKanaTbl);
			m_TypeRome.SetKanaData(m_KanaKey);
			m_TypeRome.SetMiddleFile(m_strJapanese);
			m_TypeRome.SetTouch(this);
			m_TypeRome.SetSprite(m_sptAlpha);
			m_TypeRome.SetRomeID(GetUser().m_nRomeID);
		}
		return m_TypeRome;
	}

	public TypeRome2 GetTypeRome2()
	{
		LoadRome();
		// Same pattern as GetTypeRome, with the low-level lists in place of the Japanese
		// sentences.
		if (m_TypeRome2 == null)
		{
			m_TypeRome2 = new TypeRome2();
			m_TypeRome2.SetRome(m_strRomeTbl);
			m_TypeRome2.SetKana(m_strKanaTbl);
			m_TypeRome2.SetKanaData(m_KanaKey);
			m_TypeRome2.SetLowFile(m_LowList);
			m_TypeRome2.SetTouch(this);
			m_TypeRome2.SetSprite(m_sptAlpha);
			m_TypeRome2.SetRomeID(GetUser().m_nRomeID);
		}
		return m_TypeRome2;
	}

	public TypeRomes GetTypeRomes()
	{
		LoadRome();
		// Same pattern again, without sentence or list data.
		if (m_TypeRomes == null)
		{
			m_TypeRomes = new TypeRomes();
			m_TypeRomes.SetRome(m_strRomeTbl);
			m_TypeRomes.SetKana(m_strKanaTbl);
			m_TypeRomes.SetKanaData(m_KanaKey);
			m_TypeRomes.SetTouch(this);
			m_TypeRomes.SetSprite(m_sptAlpha);
			m_TypeRomes.SetRomeID(GetUser().m_nRomeID);
		}
		return m_TypeRomes;
	}

	// かな入力のキー配列（キーの文字 → 半角カナ）
	public Dictionary<char, char> GetKanaKey()
	{
		LoadRome();
		return m_KanaKey;
	}

	// 現在の上級タイトルの日本語文章（'$'で行区切り）
	public string GetHighText2()
	{
		LoadRome();
		return m_HighText2[GetHighTitle()];
	}

	// ローマ字表
	public string GetRome(int id)
	{
		LoadRome();
		// Returns the spelling the user selected for this kana id.
		return m_strRomeTbl[id][GetUser().m_nRomeID[id]];
	}
	public string GetJP(int id)
	{
		LoadRome();
		return TypeRome.ToHira(m_strKanaTbl[id]);
	}
	public bool IsChangeRome(int id)
	{
		LoadRome();
		// Only ids with two or more spellings can be switched.
		return m_strRomeTbl[id] != null && m_strRomeTbl[id].Length >= 2;
	}
	public void PlusRomeID(int id)
	{
		LoadRome();
		int[] nRomeID = GetUser().m_nRomeID;
		// Cycles through the spellings: with three, choice 2 wraps to 0, and the change is saved
		// at once.
		nRomeID[id] = (nRomeID[id] + 1) % m_strRomeTbl[id].Length;
		SaveUser();
	}
	public void ResetRomeID()
	{
		int[] nRomeID = GetUser().m_nRomeID;
		// Every id returns to its first spelling.
		for (int i = 0; i < nRomeID.Length; i++)
		{
			nRomeID[i] = 0;
		}
		SaveUser();
	}

	//-----------------------------------
	// 英語入力（エンジン、単語、長文）
	//-----------------------------------
	TypeHome m_TypeHome;
	TypeWord m_TypeWord;
	TypeWord2 m_TypeWord2;
	TypeWords m_TypeWords;
	string[] m_strWord;
	SortInfo[] m_WordInfo;
	Dictionary<string, string> m_HighText;
	string m_strHighTitle = string.Empty;
	string m_strWeakKey = string.Empty;

	public TypeHome GetTypeHome()
	{
		if (m_TypeHome == null)
		{
			m_TypeHome = new TypeHome();
			m_TypeHome.SetTouch(this);
			m_TypeHome.SetSprite(m_sptAlpha);
		}
		return m_TypeHome;
	}
	public TypeWord GetTypeWord()
	{
		if (m_TypeWord == null)
		{
			LoadWord();
			m_TypeWord = new TypeWord();
			m_TypeWord.SetWord(m_strWord, m_WordInfo);
			m_TypeWord.SetTouch(this);
			m_TypeWord.SetSprite(m_sptAlpha);
		}
		return m_TypeWord;
	}
	public TypeWord2 GetTypeWord2()
	{
		if (m_TypeWord2 == null)
		{
			LoadWord();
			m_TypeWord2 = new TypeWord2();
			m_TypeWord2.SetWord(m_strWord, m_WordInfo);
			m_TypeWord2.SetTouch(this);
			m_TypeWord2.SetSprite(m_sptAlpha);
		}
		return m_TypeWord2;
	}
	public TypeWords GetTypeWords()
	{
		if (m_TypeWords == null)
		{
			m_TypeWords = new TypeWords();
			m_TypeWords.SetTouch(this);
			m_TypeWords.SetSprite(m_sptAlpha);
		}
		return m_TypeWords;
	}
	// words.txt: 1行に「単語,意味,読み」（m_WordInfo は単語の長さの順）
	void LoadWord()
	{
		// Loaded once and shared by both word engines.
		if (m_strWord != null) return;
		m_strWord = LoadText("words").Split('\n');
		m_WordInfo = new SortInfo[m_strWord.Length];
		for (int i = 0; i < m_strWord.Length; i++)
		{
			m_WordInfo[i].nID = i;
			// The length is that of the text before the first comma; OrderBy is stable, so words
			// of equal length keep file order.
			m_WordInfo[i].nLength = m_strWord[i].Split(',')[0].Length;
		}
		m_WordInfo = m_WordInfo.OrderBy(w => w.nLength).ToArray();
	}
	public void SetHighTitle(string title)
	{
		m_strHighTitle = title;
	}
	public string GetHighTitle()
	{
		return m_strHighTitle;
	}
	// high.txt: 空行で区切ったまとまり（1行目が題名、残りが入力する行）
	public string GetHighText()
	{
		if (m_HighText == null)
		{
			m_HighText = new Dictionary<string, string>();
			// Blocks are split on blank lines, and each is keyed by its first line while keeping
			// that title line in its value.
			foreach (string block in LoadText("high").Split(new string[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries))
			{
				string s = block.Trim('\n');
				m_HighText[s.Substring(0, s.IndexOf('\n'))] = s;
			}
		}
		return m_HighText[m_strHighTitle];
	}
	public int GetSpeedID(int count)
	{
		// Integer Random.Range excludes the upper bound, so the result lies in 0 to count - 1.
		return UnityEngine.Random.Range(0, count);
	}
	// 速さの段階 0（最速）～3（1分あたり、英文は文字数、日本文は打鍵数）
	public int GetHighClearID(int speed)
	{
		// The thresholds depend on the menu choice at depth 1: with 0, speed 280 fails 320 and
		// passes 270, giving 1; anything below 150 gives 3.
		int[] border = GetMenu(1) == 0 ? new int[] { 320, 270, 150 } : new int[] { 340, 280, 160 };
		for (int i = 0; i < border.Length; i++)
		{
			if (speed >= border[i]) return i;
		}
		return border.Length;
	}
	public void SetWeakKey(string str)
	{
		m_strWeakKey = str;
	}
	public string GetWeakKey()
	{
		return m_strWeakKey;
	}
}
