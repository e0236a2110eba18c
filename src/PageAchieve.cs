/*
 * A page listing achievements. Start fills the rows from Touch before the base class shows the
 * page. While input is allowed, Update adds keyboard scrolling: PageUp and PageDown move a quarter
 * of the range, and the arrow keys move a twenty-fourth.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

	public class PageAchieve : PageAbstract
	{
		public const int	ACHIEVE_NUM	= 30;
		public ScrollRect	m_ScrollRect;
		public GameObject[]	m_gAchieve	= new GameObject[ACHIEVE_NUM];
		public Text			m_Text;

		protected override void Awake()
		{
			base.Awake();
		}

		protected override void Start()
		{
			Menu();

			base.Start();
		}

		public override void Update()
		{
			base.Update();
			if( IsOK() == false ) return;

			if( Input.GetKeyDown( KeyCode.PageUp ) )
			{
				// The scroll position is clamped to 0..1, where 1 is the top of the list.
				m_ScrollRect.verticalNormalizedPosition += 0.25f;
				if( m_ScrollRect.verticalNormalizedPosition > 1.0f )
				{
					m_ScrollRect.verticalNormalizedPosition = 1.0f;
				}
			}
			if( Input.GetKeyDown( KeyCode.PageDown ) )
			{
				m_ScrollRect.verticalNormalizedPosition -= 0.25f;
				if( m_ScrollRect.verticalNormalizedPosition < 0.0f )
				{
					m_ScrollRect.verticalNormalizedPosition = 0.0f;
				}
			}
			if( Input.GetKeyDown( KeyCode.UpArrow ) )
			{
				m_ScrollRect.verticalNormalizedPosition += 1.0f / 24.0f;
				if( m_ScrollRect.verticalNormalizedPosition > 1.0f )
				{
					m_ScrollRect.verticalNormalizedPosition = 1.0f;
				}
			}
			if( Input.GetKeyDown( KeyCode.DownArrow ) )
			{
				m_ScrollRect.verticalNormalizedPosition -= 1.0f / 24.0f;
				if( m_ScrollRect.verticalNormalizedPosition < 0.0f )
				{
					m_ScrollRect.verticalNormalizedPosition = 0.0f;
				}
			}
		}

		private void Menu()
		{
			// Achievement state is refreshed before any row reads it.
			m_Touch.CheckAchieve();

			// Maps row i to an achievement ID; it needs ACHIEVE_NUM entries to match m_gAchieve.
			int[] nAchieveTbl = {	32, 33, 34, 8, 28, 9,
									11, 10, 12, 17, 18, 19, 20,
									13, 14, 15, 16, 24, 25, 26,
									21, 22, 23, 27, 29, 30, 31,
									5, 6, 7 };

			int achieve = 0;
			for( int i=0; i<ACHIEVE_NUM; i++ )
			{
				AchieveNode node = m_gAchieve[i].GetComponent<AchieveNode>();
				node.text[0].text = m_Touch.GetAchieveText( nAchieveTbl[i] );
				node.text[1].text = m_Touch.GetRewardText( nAchieveTbl[i] );
				// The reward icon is only ever enabled here, never disabled.
				if( node.text[1].text.Length > 0 )
				{
					node.image[0].enabled = true;
				}

				int nPass = m_Touch.GetAchievePass( nAchieveTbl[i] );
				int	nNum  = m_Touch.GetAchieveNum( nAchieveTbl[i] );
				node.text[2].text = nPass.ToString() + "/" + nNum.ToString();
				// Example: 3 passed out of 10 gives 0.3. If nNum is 0, the float division gives
				// NaN or infinity rather than throwing.
				node.slider.value = (float)nPass / (float)nNum;

				if( m_Touch.IsAchieve( nAchieveTbl[i] ) )
				{
					node.image[1].enabled = true;
					achieve++;
				}
			}
			// Shows the count of completed rows over the total, for example "12/30".
			m_Text.text = achieve.ToString() + "/" + ACHIEVE_NUM.ToString();
		}
	}
