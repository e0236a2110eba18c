/*
 * Shows the result of one stage of a multi-stage speed test and the running scores across stages.
 * `Awake` stores this run's speed and accuracy in the stage's slots on `m_Touch`, then fills the
 * per-stage rows and the averages. `Start` checks accuracy: 70% or more passes and shows the rank
 * from `GetScore`/`GetRank`, and below that `SpeedStep` is set to -1. On the final stage
 * (`SpeedStep` 2) the close button is removed, so Next is the only way on.
 */
using UnityEngine;
using UnityEngine.UI;

public class PageTopic3 : PageAbstract
{
  public Image m_Result;
  public Image[] m_Image;
  public Text[] m_ResultText = new Text[8], m_Message = new Text[2];
  public Text m_RankText;

	private My.Type m_Type;
  protected override void Awake ()
  {
    base.Awake();

		PageAbstract page = m_Touch.GetPrevPage(this);
    m_Type = page.GetMyType();

		// The previous page's name gives the stage: "Speed" is 0, "Speed2" is 1, and any other
		// name is 2. Each stage owns two data slots, speed at `nStep*2` and accuracy at
		// `nStep*2+1`.
		int nStep;
		if( page.m_strName == "Speed" ){ //初級スピード
			nStep = 0;
		}
		else if( page.m_strName == "Speed2" ){ //中級スピード
			nStep = 1;
		}
		else { //上級スピード
			nStep = 2;
		}
    m_Touch.SetSpeedData(nStep*2, m_Type.GetSpeed());
    m_Touch.SetSpeedData(nStep*2+1, m_Type.GetPer());

    for(int i = 0; i < 8; i ++){
      m_ResultText[i].text = string.Empty;
    }
    // Shows rows only up to the current stage; a negative stored value leaves its cell blank.
    for(int i = 0; i <= nStep; i ++){
      if( m_Touch.GetSpeedData(i*2) >= 0 ){
        m_ResultText[i*2].text = m_Touch.GetSpeedData(i*2) + "／分";
      }
      if( m_Touch.GetSpeedData(i*2+1) >= 0 ){
        m_ResultText[i*2+1].text = m_Touch.GetSpeedData(i*2+1) + "％";
      }
    }

    int nTotal1, nTotal2;
    nTotal1 = nTotal2 = 0;
    // Averages use integer division over the stages so far. For example, speeds of 100 and 141 at
    // stage 1 give 241/2 = 120.
    for(int i = 0; i <= nStep; i ++){
      nTotal1 += m_Touch.GetSpeedData(i*2);
      nTotal2 += m_Touch.GetSpeedData(i*2+1);
    }
    m_ResultText[6].text = (nTotal1 / (nStep+1)) + "／分";
    m_ResultText[7].text = (nTotal2 / (nStep+1)) + "％";
  }

  protected override void Start ()
  {
    m_Touch.SetLastMenu(m_Touch.GetMenu(0));

    if( m_Type.GetPer() >= 70 ){
      User user = m_Touch.GetUser();

      int nScore = m_Touch.GetScore();
      int nRank = m_Touch.GetRank(nScore);

      if( m_Touch.SpeedStep == 2 ){
        // `nRank` is 0-based, so the badge shows ranks 1–9. A rank of 0 also plays the sound.
        if( nRank < 9 ){
          m_Image[0].gameObject.SetActive(true);
          m_RankText.text = (nRank+1).ToString();
        }
        m_CloseButton.gameObject.SetActive(false);
        m_strClose = string.Empty;

        if( nRank == 0 ){
          m_Touch.PlaySE(3);
        }

        // A new high score needs an existing best above 0 and a score at least equal to it.
        if( user.m_SpeedData[0].nScore > 0 && nScore >= user.m_SpeedData[0].nScore ){ //HighScore
          m_Message[0].text = "今までで最高の記録です！";
          m_Message[1].text = "ハイスコアランキングに登録してみましょう";
        }
        else if( nRank < 10 ){
          m_Message[0].text = "今までで" + (nRank+1) + "番目のスコアでした！";
        }
        else {
          m_Message[0].text = "残念ながらランク外でした";
        }
      }
      else {
        if( nRank == 0 ){
          m_Message[0].text = "現在のところ最高の記録です！";
        }
        else if( nRank < 10 ){
          m_Message[0].text = "現在のところ" + (nRank+1) + "番目のスコアです";
        }
        else {
          m_Message[0].text = "現在のところランク外です";
        }
      }

      if( m_Touch.IsAnimation() == true && m_Animation[0] != null ){
        if( nRank < 10 ){
          m_Animation[0].state.AddAnimation(0, "jump2", false, 0.2f);
          m_Animation[0].state.AddAnimation(0, "wave3", false, 0.7f);
          m_Animation[0].state.AddAnimation(0, "wave3", false, 0);
          m_Animation[0].state.AddAnimation(0, "wave2", true, 0);
        }
        else {
          m_Animation[0].state.AddAnimation(0, "wave2", true, 0);
        }
      }
    }
    else { //Miss
      // Failing accuracy sets `SpeedStep` to -1 and swaps in the crying skeleton.
      m_Touch.SpeedStep = -1;

      m_Result.gameObject.SetActive(false);

      m_Message[0].text = "入力ミスが多すぎます（正確さ" + m_Type.GetPer() + "％）";
      m_Message[1].text = "最初からやり直してください";

      if( m_Spine[0] != null ){
        m_Spine[0].SetActive(false);
      }
      if( m_Spine[1] != null ){
        m_Spine[1].SetActive(true);
        m_Animation[0] = m_Spine[1].GetComponent<Spine.Unity.SkeletonAnimation>();
      }

      if( m_Touch.IsAnimation() == true && m_Animation[0] != null ){
        m_Animation[0].state.AddAnimation(0, "cry", true, 0.3f);
      }
    }

    base.Start();
  }

  protected override void ButtonClick (int nSel)
  {
    if( IsOK() == false ){
      return;
    }

    m_Touch.PlaySE(0);

    if( nSel == 0 ){ //Next
      // Next hands control to `SpeedNext` on `m_Touch`.
      m_Touch.SpeedNext();
    }
  }
}
