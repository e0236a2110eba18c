/*
 * Sets up the lesson intro page from the lesson chosen on the previous page and from two menu
 * selections. The first selection, GetMenu(0) equal to 1 or 2, sets the colours, button sprites
 * and check text. The second, GetMenu(1), sets m_strScene[0], the scene name used for this page's
 * button. Start queues the talk animations, and OnRome opens "Popup4".
 */
using UnityEngine;
using UnityEngine.UI;

public class PageTopic : PageAbstract {
	public	Text		m_Text;
	public	Text		m_Text2;
	public	Text		m_PopText;
	public	Text		m_PopText2;
	public	Image[]		m_Check;
	public	Text		m_CheckText;
	public	Text		m_CheckText2;
	public	Image		m_KeyItem;
	protected override void Awake () {
		base.Awake();
		// The cast requires the previous page to be a PageLesson; any other page type throws here.
		PageLesson	 	pl=(PageLesson)m_Touch.GetPrevPage(this);
		LessonNode lessonNode=pl.m_gLesson[m_Touch.Lesson].GetComponent<LessonNode>();
		m_Text2.text=lessonNode.text.text;
		m_PopText.text="それでは練習をはじめましょう";
		m_PopText2.text="3回連続でクリアーすればレッスン合格です";
		// m_Check[1] is hidden by default and shown again only on the "Low3" path.
		m_Check[1].gameObject.SetActive(false);
		if(m_Touch.GetMenu(0)==1){
			m_Text.text="<color=#b0ed5f>レッスン"+(m_Touch.Lesson+1)+"</color>";
			m_Button[0].image.sprite=m_Touch.GetButton2(2);
			m_CloseButton.image.sprite=m_Touch.GetButton2(2);
			m_CheckText.enabled=true;
			m_CheckText2.enabled=false;
			if(m_Touch.GetMenu(1)==0){
				m_strScene[0]="Low";
				// Lesson is zero-based, so the key item appears only for displayed lessons 1 to
				// 13.
				if(m_Touch.Lesson+1<14){
					m_KeyItem.gameObject.SetActive(true);
					m_KeyItem.sprite=m_Touch.GetKeyItem(m_Touch.Lesson);
				}
				m_Check[0].gameObject.SetActive(false);
				m_PopText.text="ステップが進むとキーが遅れて表示されます";
			}
			if(m_Touch.GetMenu(1)==1){
				m_strScene[0]="Low2";
			}
			if(m_Touch.GetMenu(1)==2){
				m_strScene[0]="Low3";
				m_Check[0].gameObject.SetActive(false);
				m_Check[1].gameObject.SetActive(true);
			}
		}
		// This branch sets no scene for GetMenu(1) equal to 2, so m_strScene[0] keeps its prior
		// value in that case.
		if(m_Touch.GetMenu(0)==2){
			m_Text.text="<color=#80ecf1>レッスン"+(m_Touch.Lesson+1)+"</color>";
			m_Button[0].image.sprite=m_Touch.GetButton2(3);
			m_CloseButton.image.sprite=m_Touch.GetButton2(3);
			RectTransform rect=m_Check[0].GetComponent<RectTransform>();
			rect.localScale=new Vector2(0.8f,0.8f);
			m_CheckText.enabled=false;
			m_CheckText2.enabled=true;
			if(m_Touch.GetMenu(1)==0){
				m_strScene[0]="Middle";
			}
			if(m_Touch.GetMenu(1)==1){
				m_strScene[0]="Middle2";
			}
		}
	}
	// Use this for initialization
	protected override void Start () {
		if(m_Touch.IsAnimation()){
			if(m_Animation[0]!=null){
				// "talk" plays once after a 0.5 second delay, then "talk3" loops after it.
				m_Animation[0].state.AddAnimation(0,"talk",false, 0.5f);
				m_Animation[0].state.AddAnimation(0,"talk3",true,0f);
			}
		}
		base.Start();
	}
	public void OnRome(){
		LoadScene("Popup4");
	}
}
