/*
 * Handles small popup pages selected by m_strName. Popup2 queues a looping animation after a 0.5 s
 * delay. Popup3 can reset the previous page's rome ID before it closes. Popup4 steps through three
 * panels and hides on the press after the last one. Clicks are ignored while IsOK returns false.
 */
using UnityEngine;
using UnityEngine.UI;

public class PagePopup : PageAbstract
{
	public Image m_Image;
	public GameObject[] m_gText = new GameObject[2];
	public GameObject[] m_gRome;
	public Text m_RomeText;
	private int m_nRomePage;

	protected override void Start()
	{
		if(m_strName == "Popup2" && m_Touch.IsAnimation() && m_Animation[0] != null)
			m_Animation[0].state.AddAnimation(0, "animation", true, 0.5f);

		if(m_strName == "Popup4") {
			m_nRomePage = 0;
			m_gRome[0].SetActive(true);
			m_gRome[1].SetActive(false);
			m_gRome[2].SetActive(false);
		}
		base.Start();
	}

	public void OnHomePage()
	{
		if(!IsOK())
			return;
		m_Touch.Link("http://www.product-home.example");
	}

	protected override void ButtonClick(int nSel)
	{
		if(!IsOK())
			return;

		if(m_strName == "Popup3") {
			m_Touch.PlaySE(0);
			if(nSel == 0) {
				// This cast requires the page below Popup3 to be a PageRome.
				PageRome pagerome = (PageRome)m_Touch.GetPrevPage(this);
				pagerome.ResetRomeID();
			}
			Hide();
		}
		if(m_strName == "Popup4") {
			// Each press advances one panel. On the last panel the button label changes to a close
			// label, and the press after that hides the popup.
			m_nRomePage++;
			m_Touch.PlaySE(0);
			if(m_nRomePage > 2)
				Hide();
			if(m_nRomePage == 1) {
				m_gRome[0].SetActive(false);
				m_gRome[1].SetActive(true);
				m_gRome[2].SetActive(false);
			}
			if(m_nRomePage == 2) {
				m_gRome[0].SetActive(false);
				m_gRome[1].SetActive(false);
				m_gRome[2].SetActive(true);
				m_RomeText.text = "閉じる<size=20><color=#ffffffe0> (Enter)</color></size>";
			}
		}
	}
}
