/*
 * Shows a timed, fading notification banner on one of three panels: an achievement notice, a
 * two-line text notice or a plain message. Each Set method fills the texts, records the start time
 * and wait, and fades the canvas group in. Update compares elapsed time with the wait. For an
 * achievement that carries a reward, it swaps the banner to the reward text and runs a second
 * four-second phase; otherwise it fades out. The fades set the alpha through OnValueUpdate, and
 * the end of the fade-out turns off every panel and the object itself.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

	public class Notice : MonoBehaviour
	{
		public Image		m_Panel;
		public Image		m_Panel2;
		public Image		m_Panel3;
		public Text			m_Message;

		public Text[]		m_Text		 = new Text [3];
		public Text[]		m_Text2		 = new Text [2];
		public Image[]		m_Image		 = new Image[2];

		public Touch			m_Touch;
		private CanvasGroup		m_CanvasGroup;
		/// <summary>
		/// Time the current banner phase began; 0 means idle, and Update then does nothing.
		/// </summary>
		private float			m_fTime;
		/// <summary>
		/// Reward kind still to show after the achievement banner; 0 means none.
		/// </summary>
		private int				m_nReward;
		private float 			m_fWait = 5.0f;

		private void Start()
		{
			m_CanvasGroup = gameObject.AddComponent<CanvasGroup>();
			m_CanvasGroup.alpha = 0.0f;
		}

		public void SetNotice( int nID )
		{
			// Unknown IDs are ignored, so nothing is shown or timed.
			if( m_Touch.IsAchieveExist( nID ) == false ) return;

			m_fTime = Time.time;

			gameObject.SetActive( true );
			m_Panel.gameObject.SetActive( true );

			string[] strMessage = m_Touch.GetAchieveArray( nID );
			m_Text[0].text = strMessage[0];
			// A one-line message blanks the second line so text from an earlier notice is not left
			// behind.
			if( strMessage.Length > 1 )
			{
				m_Text[1].text = strMessage[1];
			}
			else
			{
				m_Text[1].text = string.Empty;
			}
			m_Text[2].text = "達成しました！";
			m_Image[0].enabled = true;
			m_Image[1].enabled = false;
			m_fWait = 5.0f;
			m_nReward = m_Touch.GetReward( nID );
			m_Touch.PlaySE( 4 );

			Show();
		}

		public void SetNotice2( string str, float wait )
		{
			m_fTime = Time.time;

			gameObject.SetActive( true );
			m_Panel2.gameObject.SetActive( true );
			RectTransform rectTransform = m_Panel2.GetComponent<RectTransform>();
			Vector2 vec = rectTransform.localPosition;
			vec.x = 0.0f;
			vec.y = 335.0f;
			rectTransform.localPosition = vec;

			// Text is split on '|': the first part goes to the first line and the second to the
			// second line, and any further parts are dropped; for example "A|B|C" shows A and B.
			string[] strMessage = str.Split( '|' );
			m_Text2[0].text = strMessage[0];
			if( strMessage.Length > 1 )
			{
				m_Text2[1].text = strMessage[1];
			}
			else
			{
				m_Text2[1].text = string.Empty;
			}
			m_fWait = wait;
			m_nReward = 0;
			m_Touch.PlaySE( 5 );

			Show();
		}

		public void SetNotice3( string str, Vector2 pos, float wait, int se )
		{
			m_fTime = Time.time;

			gameObject.SetActive( true );
			m_Panel2.gameObject.SetActive( true );
			RectTransform rectTransform = m_Panel2.GetComponent<RectTransform>();
			rectTransform.localPosition = pos;

			string[] strMessage = str.Split( '|' );
			m_Text2[0].text = strMessage[0];
			if( strMessage.Length > 1 )
			{
				m_Text2[1].text = strMessage[1];
			}
			else
			{
				m_Text2[1].text = string.Empty;
			}
			m_fWait = wait;
			m_nReward = 0;
			// A negative se plays no sound.
			if( se >= 0 ) m_Touch.PlaySE( se );

			Show();
		}

		public void SetMessage( string str, float wait )
		{
			m_fTime = Time.time;

			gameObject.SetActive( true );
			m_Panel3.gameObject.SetActive( true );

			m_Message.text = str;
			m_fWait = wait;
			m_nReward = 0;

			Show();
		}

		private void Show()
		{
			// A hide fade still running would end by closing the new banner.
			iTween.Stop( gameObject );
			iTween.ValueTo( gameObject,
							iTween.Hash( "from",		0.0f,
										 "to",			1.0f,
										 "time",		0.6f,
										 "onupdate",	"OnValueUpdate",
										 "oncomplete",	"OnShowComplete",
										 "oncompletetarget",			gameObject ) );
		}

		private void Hide()
		{
			// Clearing the time first stops Update from calling Hide again on every frame of the
			// fade.
			m_fTime = 0.0f;

			iTween.ValueTo( gameObject,
							iTween.Hash( "from",		1.0f,
										 "to",			0.0f,
										 "time",		1.0f,
										 "onupdate",	"OnValueUpdate",
										 "oncomplete",	"OnHideComplete",
										 "oncompletetarget",			gameObject ) );
		}

		private void OnValueUpdate( float value )
		{
			m_CanvasGroup.alpha = value;
		}

		private void OnShowComplete()
		{
		}

		private void OnHideComplete()
		{
			// All three panels are turned off, whichever one was shown.
			m_Panel.gameObject.SetActive( false );
			m_Panel2.gameObject.SetActive( false );
			m_Panel3.gameObject.SetActive( false );
			gameObject.SetActive( false );
		}

		private void Update()
		{
			if( m_fTime == 0.0f ) return;

			// Example: SetNotice at t=10 with a reward shows the reward once t passes 15, and that
			// phase then hides once t passes about 19.
			if( Time.time - m_fTime > m_fWait )
			{
				if( m_nReward == 0 )
				{
					Hide();
				}
				else
				{
					Reward();
				}
			}
		}

		private void Reward()
		{
			string[] texts = {
				"",
				"猫の写真が追加されました！",
				"猫のイラストが追加されました！",
				"背景画像が追加されました！",
				"音楽が追加されました！",
				"スピードテスト＆ねこタッチ開放！",
				"キャラクターが追加されました！" };

			// Restarts the timer for a four-second phase, and clearing m_nReward makes the next
			// expiry hide the banner. The table is indexed by reward kind; entry 0 is never
			// reached because Update calls this only when m_nReward is nonzero.
			m_fTime = Time.time;
			m_fWait = 4.0f;
			m_Image[0].enabled = false;
			m_Image[1].enabled = true;
			m_Text[0].text = texts[m_nReward];
			m_Text[1].text = string.Empty;
			m_Text[2].text = "ニャワード";
			m_Touch.PlaySE( 4 );
			m_nReward = 0;
		}
	}
