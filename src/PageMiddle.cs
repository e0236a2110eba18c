/*
 * Runs the timed middle-level typing page in two variants. "Middle" uses a TypeWord engine and
 * "Middle2" uses a TypeRome engine with a part input and a genre label. The time limit is the
 * engine's item count multiplied by a per-lesson seconds-per-item factor. Update advances the
 * engine and the countdown together, and whichever ends first stops the run and opens "Topic2". In
 * dark mode, Middle2 also resizes a genre background panel to fit the genre text.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PageMiddle : PageAbstract
{
	public Text m_Text;
	public Text[] m_Input = new Text[4];
	public Text m_InputPart;
	public Text[] m_Bar = new Text[3];
	public Text m_Lesson;
	public Text m_Step;
	public Text m_Genre;
	public Text m_Time;
	public Image[] m_Frame = new Image[2];
	public RectTransform m_rtTyping;
	public Button m_HelpButton;
	private Image m_GenrePanel;
	private float m_fGenreWidth;
	private float m_fLimitTime;
	private int m_nRestTime10;
	private int m_nPrevRest10;
	/// <summary>
	/// Per-lesson rates, 14 entries each, indexed by m_Touch.Lesson in SetLimitTime. The lesson
	/// must therefore be 0..13.
	/// </summary>
	private int[] m_nWordTbl;
	private int[] m_nRomeTbl;

	protected override void Awake()
	{
		int[] nWordTbl = {
			50, 70, 90, 110, 130, 150, 170, 190, 210, 230, 250, 270, 290, 320
		};
		int[] nRomeTbl = {
			60, 80, 100, 120, 140, 160, 180, 200, 220, 240, 260, 280, 310, 340
		};
		m_nWordTbl = new int[nWordTbl.Length];
		for(int i = 0; i < nWordTbl.Length; i++)
			m_nWordTbl[i] = nWordTbl[i];
		m_nRomeTbl = new int[nRomeTbl.Length];
		for(int i = 0; i < nRomeTbl.Length; i++)
			m_nRomeTbl[i] = nRomeTbl[i];

		base.Awake();
	}

	protected override void Start()
	{
		GameObject gKeyboard = gameObject.transform.Find("Keyboard").gameObject;
		Keyboard keyboard = gKeyboard.GetComponent<Keyboard>();
		User user = m_Touch.GetUser();
		if(m_strName == "Middle") {
			if(!m_Touch.Ready)
				user.m_nPlayNum[3]++;

			// Middle uses the word engine as it stands. Every other name takes the rome branch and
			// gets the part input, genre label and rome mode.
			bs = m_Touch.GetTypeWord();
		}
		else {
			if(!m_Touch.Ready)
				user.m_nPlayNum[4]++;
			
			bs = m_Touch.GetTypeRome();
			TypeRome typerome = (TypeRome)bs;
			typerome.SetPartInput(m_InputPart, m_Bar);
			typerome.m_Genre = m_Genre;
			typerome.SetRomeMode(user.m_bRomeMode);
			typerome.Speed(false);
		}
		
		bs.m_Text = m_Text;
		bs.m_Input = m_Input;
		bs.m_Time = m_Time;
		bs.SetKeyboard(keyboard);
		bs.Reset(string.Empty);
		// Runs after bs.Reset because the limit is derived from bs.GetCount().
		SetLimitTime();

		if(m_strName == "Middle2") {
			RectTransform rt = m_BkgndPanel[0].GetComponent<RectTransform>();
			Vector2 vec = rt.sizeDelta;
			// Keeps the panel's starting width as the base that SetGenre adds the text width to.
			m_fGenreWidth = vec.x;
			SetGenre();

			if(!m_Touch.Ready) {
				// Row 4 of the config holds the ruby flag at index 1 and the part-visible flag at
				// index 0.
				CheckChanged(user.m_nConfig[4][1] == 1 ? true: false);
				CheckChanged2(user.m_nConfig[4][0] == 1 ? true: false);
			}
		}
		m_Lesson.text = "Lesson" + (m_Touch.Lesson+1);
		m_Step.text = "ステップ" + (m_Touch.Step+1);
		
		if(m_Touch.Lesson+1 >= 10) {
			Text[] text = { m_Step, m_Genre };
			for(int i = 0; i < text.Length; i++) {
				if(text[i] != null) {
					RectTransform rt = text[i].GetComponent<RectTransform>();
					Vector2 vec = rt.localPosition;
					vec.x += 25.0f;
					rt.localPosition = vec;
				}
			}
			if(m_strName == "Middle2" && m_BkgndPanel[0] != null) {
				RectTransform rt = m_BkgndPanel[0].GetComponent<RectTransform>();
				Vector2 vec = rt.localPosition;
				vec.x += 25.0f;
				rt.localPosition = vec;
			}
		}
		if(!m_Touch.Ready)
			SimpleChanged(user.m_nConfig[3][2] == 1 ? true: false);
		base.Start();
		m_Touch.PlayBgm(1);
	}
	
	protected override void OnShowComplete()
	{
		base.OnShowComplete();
		User user = m_Touch.GetUser();
		if(m_strName == "Middle2" && user.m_nPlayNum[4] == 1)
			m_Touch.Notice2("設定変更ボタンで<color=#ff3232>漢字の読み、入力部分の有無</color>|などを設定できます");
	}

	public override void Play()
	{
		// base.Play runs first, and the time limit and genre are then recomputed for the new
		// lesson.
		base.Play();
		SetLimitTime();
		if(m_strName == "Middle2")
			SetGenre();
		m_Lesson.text = "Lesson" + (m_Touch.Lesson+1);
		m_Step.text = "ステップ" + (m_Touch.Step+1);
	}

	public override void Update()
	{
		if(!m_Touch.IsFrontPage(this))
			return;
		base.Update();

		if(m_bPlay) {
			bool ret1 = bs.Update();
			bool ret2 = ShowTime(true);
			// A timeout counts as not cleared even if the engine reports a clear, and bs.End is
			// called only in that case. m_Touch.Timeout records which way the run ended.
			if(!ret1 || !ret2) {
				m_bPlay = false;
				bool bclear = bs.IsClear();
				if(!ret2) {
					bclear = false;
					bs.End();
				}
				m_Touch.Clear = bclear;
				m_Touch.Timeout = !ret2;
				m_Touch.LoadScene = true;
				SceneManager.LoadSceneAsync("Topic2", LoadSceneMode.Additive);
			}
		}
	}
	
	public void OnCustom()
	{
		LoadScene("Custom");
	}

	public void CheckChanged(bool flag)
	{
		TypeRome typerome = (TypeRome)bs;
		typerome.Ruby(flag);
	}

	public void CheckChanged2(bool flag)
	{
		TypeRome typerome = (TypeRome)bs;
		// Inverts the flag: checked means the part input is shown, so ErasePart gets false.
		typerome.ErasePart(flag == true ? false: true);
	}

	public void SimpleChanged(bool flag)
	{
		if(flag) {
			m_Frame[1].gameObject.SetActive(true);
			m_Frame[0].gameObject.SetActive(false);
		}
		else {
			m_Frame[0].gameObject.SetActive(true);
			m_Frame[1].gameObject.SetActive(false);
		}
		if(flag) {
			if(m_strName == "Middle")
				m_rtTyping.localPosition = new Vector2(0.0f, 195.0f);
			else
				m_rtTyping.localPosition = new Vector2(5.0f, 190.0f);
		}
		else
			m_rtTyping.localPosition = new Vector2(0.0f, 205.0f);
	}

	private void SetGenre()
	{
		if(m_Touch.IsDark() && m_Genre != null) {
			m_Genre.color = Color.black;
			float fLen = 0.0f;
			// Estimates the text width in character units. Characters matching the pattern count
			// 0.45 and all others count 1.0. For example, two matching characters and one other
			// give 1.9, which widens the panel by 1.9 * 23 = 43.7.
			for(int i = 0; i < m_Genre.text.Length; i++) {
				if(System.Text.RegularExpressions.Regex.IsMatch(m_Genre.text[i].ToString(), @"^[0-9a-zA-Z!-/:-@¥[-`{-~]+$"))
					fLen += 0.45f;
				else
					fLen += 1.0f;
			}
			if(m_BkgndPanel[0] != null)
				m_GenrePanel = m_BkgndPanel[0];
			RectTransform rt = m_GenrePanel.GetComponent<RectTransform>();
			Vector2 vec = rt.sizeDelta;
			vec.x = m_fGenreWidth + fLen * 23.0f;
			rt.sizeDelta = vec;
			// Empty genre text hides the panel and clears m_BkgndPanel[0]. Later calls then reuse
			// the panel cached in m_GenrePanel, and the null checks in Start skip it.
			if(m_Genre.text.Length == 0) {
				m_GenrePanel.enabled = false;
				m_BkgndPanel[0] = null;
			}
			else
				m_GenrePanel.enabled = true;
		}
	}

	private void SetLimitTime()
	{
		int lesson = m_Touch.Lesson;
		if(m_strName == "Middle") {
			// Seconds allowed equal the item count times 60 divided by the lesson's rate. For
			// example, a count of 50 at lesson 0 of Middle gives 50 * 60/50 = 60 s, so
			// m_nRestTime10 is 600.
			m_fLimitTime = (float)bs.GetCount() * (60.0f / m_nWordTbl[lesson]);
		}
		else {
			m_fLimitTime = (float)bs.GetCount() * (60.0f / m_nRomeTbl[lesson]);
		}
		m_nRestTime10 = m_nPrevRest10 = (int)(m_fLimitTime * 10.0f);
		ShowTime(false);
	}

	private bool ShowTime(bool bNormal)
	{
		// Time is tracked in tenths of a second. The text is rebuilt only when that value changes,
		// or when bNormal is false to force a redraw.
		m_nRestTime10 = (int)((m_fLimitTime - bs.GetTime()) * 10.0f);
		if(m_nRestTime10 != m_nPrevRest10 || !bNormal) {
			string str;
			if(m_nRestTime10 > 0)
				str = "残り " + m_nRestTime10 / 10 + "." + m_nRestTime10 % 10 + "秒";
			else
				str = "残り 0.0秒";
			// 7.0 s and above is shown plain, 3.0 to 6.9 s yellow, and below that red. For
			// example, 65 tenths is shown as 6.5 in yellow.
			if(m_nRestTime10 >= 70)
				bs.m_Time.text = str;
			else if(m_nRestTime10 >= 30)
				bs.m_Time.text = "<color=#ffff20>" + str + "</color>";
			else
				bs.m_Time.text = "<color=#ff2020>" + str + "</color>";
			m_nPrevRest10 = m_nRestTime10;
		}
		// Returns false once no time is left, and Update treats that as a timeout.
		if(m_nRestTime10 > 0)
			return true;
		return false;
	}
}
