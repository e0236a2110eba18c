/*
 * Runs one timed typing round on a passage title chosen from a fixed list, and shows the live
 * typing speed while it runs. Start configures the shared typing object bs (also reached as the
 * TypeRomes ss) from the user's settings. Update drives that object only while this page is in
 * front. When a round ends, Update records whether it was cleared and loads "Topic4" additively.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PageSpeed3 : PageAbstract {
	private const int MAX_LINE = 5;
	public Text m_Title;
	public Text m_Title2;
	public Text m_Speed;
	public Text []m_Text=new Text[MAX_LINE];
	public ValueList []m_Input=new ValueList[MAX_LINE];
	public Text []m_InputPart=new Text[MAX_LINE];
	public ValueList []m_Bar=new ValueList[MAX_LINE];
	private	float	m_fPrevPass;
	// Use this for initialization
	protected override void Start () {
		string []aStr={
//			1
			"よだかの星",
			"ごんぎつね",
			"桜の樹の下には",
//			2
			"注文の多い料理店",
			"一房の葡萄",
			"しっかり者のすずの兵隊",
//			3
			"幸福の王子",
			"真夏の夜の夢",
			"オズの魔法使い",
//			4
			"影と光",
			"悪魔の足",
			"閉ざされたドア",
//			5
			"なめとこ山の熊",
			"鹿踊りのはじまり",
			"ながい坂",
//			6
			"トロッコ",
			"グスコードブリの伝記",
			"吾輩は猫である",
//			7
			"地球",
			"背水の陣",
			"マゼラン",
//			8
			"ヴェルサイユ宮殿",
			"こころ",
			"家なき子",
		};
		// bs and ss refer to the same object: setup goes through the TypeRomes cast, and the
		// per-frame loop and results go through bs.
		bs=m_Touch.GetTypeRomes();
		TypeRomes	ss=(TypeRomes)bs;
		ss.SetText(m_Text,m_Input,m_InputPart,m_Bar);
		User user=m_Touch.GetUser();
		ss.SetRomeMode(user.m_bRomeMode);
		// The returned ID indexes aStr directly, so it must stay below aStr.Length.
		int	nID=m_Touch.GetSpeedID(aStr.Length);
		m_Touch.SetHighTitle(aStr[nID]);
		ss.SetHighText(m_Touch.GetHighText2());
		ss.Speed(true);
		bs.Reset(string.Empty);
		m_Title2.text=m_Touch.GetHighTitle();
		
		// Config row 8 holds two switches: element 0 equal to 0 turns ErasePart on, and element 1
		// equal to 1 turns Ruby on; any other value turns each off.
		if(user.m_nConfig[8][0]==0){
			ss.ErasePart(true);
		}else{
			ss.ErasePart(false);
		}
		if(user.m_nConfig[8][1]==1){
			ss.Ruby(true);
		}else{
			ss.Ruby(false);
		}
		m_Touch.SpeedStep=2;
		m_bChangeOrder=true;
		base.Start();
	}
	public override void Play(){
		base.Play();
	}
	public override void Update () {
		if(m_Touch.IsFrontPage(this)==false){
			return;
		}
		base.Update();
		if(m_bPlay){
			bool bFlag=bs.Update();
			ShowSpeed(true);
			if(bFlag==false){
				m_bPlay=false;
				ShowSpeed(false);
				m_Touch.Clear=bs.IsClear();
				
				m_Touch.LoadScene=true;
				SceneManager.LoadSceneAsync("Topic4",LoadSceneMode.Additive);
			}
		}
	}
	private void ShowSpeed(bool bNormal){
		int nSpeed;
		if(bNormal){
			float fTime=bs.GetTime();
			if(fTime<0.5f){
				return;
			}
			// After the first half second, the text is refreshed at most once every 0.1 seconds of
			// round time.
			if(fTime-m_fPrevPass<0.1f){
				return;
			}
			m_fPrevPass=fTime;
			int nPass=bs.GetPassCount();
			// Passes per second are scaled to per minute; for example, 30 passes in 12 seconds
			// gives 60*(30/12.0) = 150.
			nSpeed=(int)(60f*(nPass/fTime));
		}else{
			nSpeed=bs.GetSpeed();
		}
		m_Speed.text=nSpeed.ToString()+"打鍵／分";
	}
}
