/*
 * Runs the low-level typing practice page in one of three variants picked by m_strName: "Low"
 * drives a TypeHome engine with an embedded TypeWord2, "Low2" drives TypeWord2 alone, and "Low3"
 * drives TypeRome2. Start wires the chosen engine (held in bs) to this page's text, image, effect
 * and keyboard objects. Update then polls the engine each frame until it reports the run is over,
 * and then opens the "Topic2" scene. The engine calls back into RefreshGage, ResetGage and the
 * finger methods. The toggle handlers rebuild the layout from the user's config and end with
 * bs.Refresh.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PageLow : PageAbstract
{
	public Image[] m_Image = new Image[9];
	public Image m_Air;
	public Image m_Body;
	public Text m_Text;
	public Text m_Input;
	public Text m_InputPart;
	public Text[] m_Bar = new Text[3];
	public Text m_Lesson;
	public Text m_Step;
	public GameObject[] m_Typing = new GameObject[2];
	public GameObject[] m_EffectObject = new GameObject[3];
	public GameObject[] m_EffectObject2 = new GameObject[2];
	public GameObject m_Gage;
	public GameObject m_Gage2;
	public Slider m_Slider;
	public Image m_Fill;
	public Text[] m_GageText = new Text[2];
	public Text[] m_GageText2 = new Text[2];
	public Image[] m_Finger = new Image[8];
	public GameObject[] m_Frame = new GameObject[4];
	public Button m_HelpButton;
	public Text m_SubText;
	private Keyboard m_Keyboard = null;
	private RectTransform m_rtAir = null;
	private RectTransform m_rtGagePer = null;
	private Effect m_Effect = null;
	private RectTransform m_rtBar = null;
	/// <summary>
	/// Last gauge percentage and its warning threshold, kept so that CheckChanged can pick the body
	/// tint when the gauge is switched back on between refreshes.
	/// </summary>
	private int m_nLastPer = 100;
	private int m_nCheckPer = 80;

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		GameObject gKeyboard = gameObject.transform.Find("Keyboard").gameObject;
		m_Keyboard = gKeyboard.GetComponent<Keyboard>();
		User user = m_Touch.GetUser();
		// Each variant counts one more play for its own slot in m_nPlayNum, unless m_Touch.Ready
		// is set. OnShowComplete reads that count and shows its notice only when it equals 1.
		if(m_strName == "Low") {
			if(!m_Touch.Ready)
				user.m_nPlayNum[0]++;
			
			bs = m_Touch.GetTypeHome();
			bs.m_Image[0] = m_Image[0];

			TypeWord2 typeword2 = m_Touch.GetTypeWord2();
			TypeHome typehome = (TypeHome)bs;
			// The home engine reuses the shared TypeWord2 for its word layout, so that layout gets
			// only five images (m_Image[1..5]) and has normal mode switched off.
			typehome.SetTypeWord2(typeword2);
			typeword2.Normal = false;
			typeword2.SetInput(m_Input, m_Bar, null);
			typeword2.SetTranslate(false);
			for(int i = 0; i < 5; i++)
				typeword2.SetImage(i, m_Image[i+1]);
			typeword2.SetMode(My.Type.MODE.MODE2);
			m_rtBar = m_Bar[0].GetComponent<RectTransform>();
		}
		if(m_strName == "Low2") {
			if(!m_Touch.Ready)
				user.m_nPlayNum[1]++;

			bs = m_Touch.GetTypeWord2();
			TypeWord2 typeword2 = (TypeWord2)bs;
			typeword2.RunNum = 20;
			typeword2.Normal = true;
			typeword2.SetInput(m_Input, m_Bar, m_SubText);
			typeword2.SetTranslate(user.m_bTranslate);
			for(int i = 0; i < 9; i++)
				typeword2.SetImage(i, m_Image[i]);
			typeword2.BigImage(false);
			typeword2.SetMode(My.Type.MODE.MODE2);
			typeword2.ResetWeak(string.Empty);
			m_rtBar = m_Bar[0].GetComponent<RectTransform>();
			m_rtBar.localPosition = new Vector2(-230.0f, -55.0f);
			m_Bar[0].fontSize = 90;
		}
		if(m_strName == "Low3") {
			if(!m_Touch.Ready)
				user.m_nPlayNum[2]++;

			bs = m_Touch.GetTypeRome2();
			TypeRome2 typerome2 = (TypeRome2)bs;
			typerome2.RunNum = 20;
			typerome2.SetText(m_Text, m_Input, m_InputPart, m_Bar);
			typerome2.m_SpeedTest = null;
			typerome2.SetRomeMode(user.m_bRomeMode);
			typerome2.Speed(false);
			typerome2.ResetWeak(string.Empty);
		}
		// The engine-to-page wiring below is common to all three variants, so it runs after
		// whichever branch assigned bs.
		bs.SetPage(this);
		bs.SetEffect(m_EffectObject);
		bs.SetKeyboard(m_Keyboard);

		m_rtAir = m_Air.GetComponent<RectTransform>();
		m_rtGagePer = m_GageText2[1].GetComponent<RectTransform>();
		m_Effect = m_EffectObject[2].GetComponent<Effect>();
		bs.SetDelayFocus(0);
		bs.Lesson = m_Touch.Lesson;
		bs.Step = m_Touch.Step;
		bs.Reset(string.Empty);

		m_Lesson.text = "Lesson" + (m_Touch.Lesson+1);
		m_Step.text = "ステップ" + (m_Touch.Step+1);
		// A two-digit lesson number widens the lesson label, so the step label is moved 25 units
		// right to keep clear of it.
		if(m_Touch.Lesson+1 >= 10) {
			RectTransform rt = m_Step.GetComponent<RectTransform>();
			Vector2 vec = rt.localPosition;
			vec.x += 25.0f;
			rt.localPosition = vec;
		}
		if(m_strName == "Low2")
			m_Touch.CreateAlpha(1);

		if(m_strName == "Low3") {
			TypeRome2 typerome2 = (TypeRome2)bs;
			typerome2.ErasePart(false);
			typerome2.Ruby(true);
		}
		// The toggles and gauge visibility are only set up from the saved config when
		// m_Touch.Ready is not set.
		if(!m_Touch.Ready) {
			RefreshToggle();
			CheckChanged(user.m_nConfig[0][1] == 1);
		}
		base.Start();

		m_Touch.PlayBgm(1);
	}

	protected override void OnShowComplete()
	{
		base.OnShowComplete();
		User user = m_Touch.GetUser();
		if(m_strName == "Low" && user.m_nPlayNum[0] == 1)
			m_Touch.Notice2("設定変更ボタンで<color=#ff3232>1文字、5文字の切り替え、文字、</color>|<color=#ff3232>ゲージの変更</color>などが実行できます");
		if(m_strName == "Low2" && user.m_nPlayNum[1] == 1)
			m_Touch.Notice2("英単語練習では設定変更ボタンで文字、ゲージの|変更以外に<color=#ff3232>和訳の有無</color>も設定できます");
	}

	public override void Play()
	{
		// For Low3 in lessons 0 and 1 the focus delay is one less than the step. For example, step
		// 3 gives 2. Step 0 always gives 0, so the delay never goes negative.
		int nAdjust = 0;
		if(m_strName == "Low3" && (m_Touch.Lesson >= 0 && m_Touch.Lesson <= 1))
			nAdjust = 1;

		if(m_Touch.Step == 0)
			bs.SetDelayFocus(0);
		else
			bs.SetDelayFocus(m_Touch.Step - nAdjust);
		bs.Lesson = m_Touch.Lesson;
		bs.Step = m_Touch.Step;

		if(m_strName == "Low2") {
			TypeWord2 typeword2 = (TypeWord2)bs;
			typeword2.RunNum = 20;
			typeword2.ResetWeak(string.Empty);
		}
		if(m_strName == "Low3") {
			TypeRome2 typerome2 = (TypeRome2)bs;
			typerome2.RunNum = 20;
			typerome2.ResetWeak(string.Empty);
		}
		// Restores a full gauge so that a replay does not start with the previous run's warning
		// tint.
		m_nLastPer = 100;
		m_Keyboard.Reset();
		m_Lesson.text = "Lesson" + (m_Touch.Lesson+1);
		m_Step.text = "ステップ" + (m_Touch.Step+1);
		base.Play();
	}
	
	public override void Update()
	{
		if(!m_Touch.IsFrontPage(this))
			return;
		base.Update();

		bool bok = true;
		// bs.Update returns false once the run is over. The page then stops playing, stores the
		// clear result and loads the result scene additively on top.
		if(m_bPlay)
			bok = bs.Update();
		if(m_bPlay && !bok) {
			m_bPlay = false;
			if(m_strName == "Low") {
				TypeHome typehome = (TypeHome)bs;
				typehome.TotalWeak();
				typehome.EndStatus();
			}
			m_Touch.Clear = bs.IsClear();
			bs.SetWeakText();
			m_Touch.LoadScene = true;
			SceneManager.LoadSceneAsync("Topic2", LoadSceneMode.Additive);
		}
	}

	public override void RefreshGage(int nNow, int nAll, int nRest, int nMiss, int nPer, int nCheckPer)
	{
		string[] str = new string[2];
		if(m_strName == "Low")
			str[0] = "残り " + nRest + "文字   ミス " + nMiss + "回";
		if(m_strName == "Low2" || m_strName == "Low3")
			str[0] = "残り " + nRest + "回   ミス " + nMiss + "回";

		// Moves the marker horizontally with progress and vertically with accuracy. For example,
		// nNow 0 gives x -150 and nNow equal to nAll gives x 150. The y step uses integer
		// division: nPer 90 with nCheckPer 80 gives 76 - 650/20 = 76 - 32 = 44, and nPer 80 gives
		// 11. The result is clamped at -56.
		float fx = 300.0f * ((float)nNow / nAll) - 150.0f;
		float fy = 76 - (100-nPer) * 65 / (100-nCheckPer);
		if(fy < -56.0f) fy = -56.0f;
		m_rtAir.localPosition = new Vector2(fx, fy);

		if(nPer < nCheckPer) {
			str[1] = "<color=red>" + nPer.ToString() + "％</color>";
			// The warning effect is switched only on a change of state, so it is not restarted
			// every refresh. It runs only while the main gauge is visible, so the body tint is
			// cleared below whether or not it ran.
			if(!m_Effect.IsRun()) {
				if(m_Gage.activeInHierarchy)
					m_Effect.Run();
				m_Body.color = new Color(0.627451f, 1.0f, 1.0f, 1.0f);
			}
			m_Fill.color = new Color(1.0f, 0.0f, 0.0f, 0.5f);
		}
		else {
			str[1] = nPer.ToString() + "％";
			if(m_Effect.IsRun())
				m_Effect.Stop();
			m_Body.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			m_Fill.color = new Color(0.6509804f, 0.7921569f, 0.9411765f, 0.5f);
		}
		m_Slider.value = (float)nPer / 100.0f;

		// Slides the percentage label left as accuracy drops, using integer arithmetic. For
		// example, nPer 100 gives 90 and nPer 78 gives 90 - 4620/55 = 90 - 84 = 6. From nPer 45
		// downward the label is clamped at -120.
		fx = 90.0f;
		fy = -19.0f;
		fx -= (210*(100-nPer)/55);
		if(fx < -120.0f)
			fx = -120.0f;
		m_rtGagePer.localPosition = new Vector2(fx, fy);
		for(int i = 0; i < 2; i++) {
			m_GageText[i].text = str[i];
			m_GageText2[i].text = str[i];
		}
		// The second gauge's percentage text is always written without the red markup, even below
		// the threshold.
		m_GageText2[1].text = nPer.ToString() + "％";
		m_nLastPer = nPer;
		m_nCheckPer = nCheckPer;
	}

	public override void ResetGage(int nNum)
	{
		// Puts the marker, effect, tint and percentage label back to their full-gauge starting
		// state.
		m_rtAir.localPosition = new Vector2(-150.0f, 76.0f);
		m_Effect.Stop();
		m_Body.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		m_rtGagePer.localPosition = new Vector2(124.0f, -19.0f);
	}

	public override void RefreshFinger(int nFinger)
	{
		// At most one finger hint is shown. Indexes outside 0..7 leave all hints hidden.
		EraseFinger();
		if(nFinger >= 0 && nFinger < 8)
			m_Finger[nFinger].enabled = true;
	}

	public override void EraseFinger()
	{
		for(int i = 0; i < 8; i++)
			m_Finger[i].enabled = false;
	}
	
	public override bool IsFocusFinger()
	{
		for(int i = 0; i < 8; i++) {
			if(m_Finger[i].enabled)
				return true;
		}
		return false;
	}

	public void OnCustom()
	{
		LoadScene("Custom");
	}

	public void HomeChanged()
	{
		// Casts bs to TypeHome, so this handler only works on the "Low" variant.
		TypeHome typehome = (TypeHome)bs;
		typehome.AdjustStatus();
		RefreshToggle();
	}

	public void CheckChanged(bool flag)
	{
		// true shows the main gauge and hides the alternate one. The body tint is chosen again
		// from the stored percentages, because the warning effect only runs while the main gauge
		// is active.
		if(flag) {
			m_Gage.SetActive(true);
			m_Gage2.SetActive(false);
			if(m_nLastPer < m_nCheckPer)
				m_Body.color = new Color(0.627451f, 1.0f, 1.0f, 1.0f);
			else
				m_Body.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		}
		else {
			m_Gage.SetActive(false);
			m_Gage2.SetActive(true);
		}
	}

	public void SimpleChanged(bool flag)
	{
		// Low has four frames chosen by two flags: m_bNormalHome selects frames 0/1, otherwise
		// 2/3, and the simple flag selects the second of each pair. The other variants only swap
		// frames 0 and 1.
		if(m_strName == "Low") {
			User user = m_Touch.GetUser();
			for(int i = 0; i < 4; i++)
				m_Frame[i].SetActive(false);
			if(flag) {
				if(user.m_bNormalHome)
					m_Frame[1].SetActive(true);
				else
					m_Frame[3].SetActive(true);
			}
			else {
				if(user.m_bNormalHome)
					m_Frame[0].SetActive(true);
				else
					m_Frame[2].SetActive(true);
			}

			int nItems0 = user.m_nConfig[0][0];
			// Frame 3 is resized to match the layout: with item count 0 it uses the smaller
			// text-input layout, and otherwise the larger image layout.
			if(flag && !user.m_bNormalHome) {
			RectTransform rt = m_Frame[3].GetComponent<RectTransform>();
				Vector2 vec, vecSize;
				if(nItems0 == 0) {
					vec = new Vector2(-285.0f, 200.0f);
					vecSize = new Vector2(380.0f, 165.0f);
				}
				else {
					vec = new Vector2(-275.0f, 195.0f);
					vecSize = new Vector2(440.0f, 180.0f);
				}
				rt.localPosition = vec;
				rt.sizeDelta = vecSize;
			}
		}
		else {
			if(flag) {
				m_Frame[1].SetActive(true);
				m_Frame[0].SetActive(false);
			}
			else {
				m_Frame[0].SetActive(true);
				m_Frame[1].SetActive(false);
			}
		}
	}

	public void TranslateChanged(bool flag)
	{		
		// Casts bs to TypeWord2, so this handler belongs to the word variants.
		TypeWord2 typeword2 = (TypeWord2)bs;
		typeword2.SetTranslate(flag);
		RefreshToggle();
	}

	public void RefreshToggle()
	{
		User user = m_Touch.GetUser(); 
		if(m_strName == "Low")
			RefreshToggleLow(user);	
		if(m_strName == "Low2")
			RefreshToggleLow2(user);	
		if(m_strName == "Low3")
			RefreshToggleLow3(user);	
	}

	private void RefreshToggleLow(User user)
	{
		bool bSimple = user.m_nConfig[0][2] == 1 ? true: false;
		SimpleChanged(bSimple);

		int nItems0 = user.m_nConfig[0][0];
		// The normal home layout uses typing panel 0 and the first effect set. The word layout
		// uses panel 1 and the second effect set, then picks MODE2 (text input, images hidden) or
		// MODE3 (images shown, larger bar font) from the item count.
		if(user.m_bNormalHome) {
			m_Typing[0].SetActive(true);
			m_Typing[1].SetActive(false);
			bs.SetEffect(m_EffectObject);
			TypeHome typehome = (TypeHome)bs;
			typehome.Normal = true;
			m_Touch.CreateAlpha(nItems0);
		}
		else {
			m_Typing[0].SetActive(false);
			m_Typing[1].SetActive(true);
			bs.SetEffect(m_EffectObject2);
			TypeHome typehome = (TypeHome)bs;
			TypeWord2 typeword2 = typehome.GetTypeWord2();
			typehome.Normal = false;
			if(nItems0 == 0) {
				typeword2.SetMode(My.Type.MODE.MODE2);
				m_Input.enabled = true;
				for(int i = 0; i < 5; i++)
					m_Image[i+1].enabled = false;
				m_rtBar.localPosition = new Vector2(-148.0f, -55.0f);
				m_Bar[0].fontSize = 90;
				typeword2.BigImage(false);
			}
			else {
				typeword2.SetMode(My.Type.MODE.MODE3);
				m_Input.enabled = false;
				for(int i = 0; i < 5; i++)
					m_Image[i+1].enabled = true;
				m_rtBar.localPosition = new Vector2(-182.0f, -52.0f);
				m_Bar[0].fontSize = 125;
				typeword2.BigImage(true, false);
				m_Touch.CreateAlpha(1);
			}
		}
		// Called after the layout and mode changes so the engine redraws with the new settings.
		bs.Refresh();
	}

	private void RefreshToggleLow2(User user)
	{
		bool bSimple = user.m_nConfig[0][2] == 1 ? true: false;
		SimpleChanged(bSimple);

		// The simple flag comes from config row 0, but the item count comes from row 1.
		int nItems0 = user.m_nConfig[1][0];
		TypeWord2 typeword2 = (TypeWord2)bs;
		if(nItems0 == 0) {
			typeword2.SetMode(My.Type.MODE.MODE2);
			m_Input.enabled = true;
			for(int i = 0; i < m_Image.Length; i++)
				m_Image[i].enabled = false;
			if(user.m_bTranslate) {
				m_rtBar.localPosition = new Vector2(-230.0f, -67.0f);
			}
			else {
				m_rtBar.localPosition = new Vector2(-230.0f, -55.0f);
			}
			m_Bar[0].fontSize = 90;
			typeword2.BigImage(false);
		}
		else {
			typeword2.SetMode(My.Type.MODE.MODE3);
			m_Input.enabled = false;
			for(int i = 0; i < m_Image.Length; i++)
				m_Image[i].enabled = true;
			// Lessons up to 3 use the big images and font size 125. Later lessons keep normal-size
			// images with font size 92.
			if(m_Touch.Lesson <= 3) {
				m_rtBar.localPosition = new Vector2(-227.0f, -52.0f);
				m_Bar[0].fontSize = 125;
				typeword2.BigImage(true);
			}
			else {
				m_rtBar.localPosition = new Vector2(-235.0f, -55.0f);
				m_Bar[0].fontSize = 92;
				typeword2.BigImage(false);
			}
		}
		bs.Refresh();
	}

	private void RefreshToggleLow3(User user)
	{
		bool bSimple = user.m_nConfig[0][2] == 1 ? true: false;
		SimpleChanged(bSimple);
	}
}
