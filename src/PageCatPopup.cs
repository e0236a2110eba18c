/*
 * A popup page built around a CatType object. Start shows the selected cat sprite, hands CatType
 * the page's images, effects and touch-count text, and picks the before or after layout from the
 * user's reward level. CatType is updated every frame. OnSwitch starts or stops it, and
 * OnCatHandChanged stores the hand option, shows or hides the hand and focus images, and saves the
 * user.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

	public class PageCatPopup : PageAbstract
	{
		private const int	AREA_NUM = 5;

		public GameObject	m_gBefore;
		public GameObject	m_gAfter;
		public Image		m_Image;
		public Image[]		m_Alpha = null;
		public Image[]		m_Finger = null;
		public Image		m_Focus = null;
		public GameObject[]	m_gEffect = null;

		public Toggle		m_Toggle;
		public Image		m_Hand;

		public Text			m_ButtonText;
		public Text			m_TouchText;
		public Image		m_TabIcon;
		public Text			m_TabText;

		private CatType		m_CatType;
		private bool		m_bCatPlay;

		protected override void Start()
		{
			m_Image.sprite = m_Touch.GetCat( m_Touch.SelItem );

			m_CatType = new CatType();
			m_bCatPlay = false;
			m_CatType.SetCat( m_Touch, m_Alpha, m_Finger, m_Focus, m_gEffect, m_TouchText );
			m_CatType.Reset();

			User user = m_Touch.GetUser();
			// Reward level slot 5 decides the layout: 0 shows the before layout, and any other
			// value shows the after layout with the saved toggle and touch count.
			if( user.m_nRewardLV[5] == 0 )
			{
				m_gBefore.SetActive( true );
				m_gAfter.SetActive( false );
			}
			else
			{
				m_gBefore.SetActive( false );
				m_gAfter.SetActive( true );

				// If this change fires OnCatHandChanged, m_bStart is still false there, so no
				// sound plays during setup.
				m_Toggle.isOn = user.m_bCatHand;
				m_TouchText.text = user.m_nCatTouch.ToString();
			}

			base.Start();
		}

		public override void OnHideComplete()
		{
			// User data is saved before the base class unloads the scene.
			m_Touch.SaveUser();
			
			base.OnHideComplete();
		}

		public override void Update()
		{
			base.Update();
			// CatType is updated even while page input is blocked.
			m_CatType.Update();
		}

		public void OnSwitch()
		{
			User user = m_Touch.GetUser();
			if( m_bCatPlay )
			{
				m_CatType.Stop();
				m_ButtonText.text = "スタート";
				m_TabIcon.enabled = false;
				m_TabText.enabled = false;
			}
			else
			{
				// Starting play sets the cat ID first, and the tab indicators appear only when the
				// hand option is on.
				m_CatType.SetCatID( m_Touch.GetCatID() );
				m_CatType.Play();
				m_ButtonText.text = "ストップ";
				m_TabIcon.enabled = user.m_bCatHand;
				m_TabText.enabled = user.m_bCatHand;

				m_Touch.PlaySE( 8 );
				m_Touch.SetLastMenu( -1 );
			}
			// The flag flips only after the chosen branch, so each call alternates between start
			// and stop.
			m_bCatPlay = (m_bCatPlay == false);
		}

		public void OnCatHandChanged()
		{
			if( m_bStart ) m_Touch.PlaySE( 0 );

			User user = m_Touch.GetUser();

			user.m_bCatHand = m_Toggle.isOn;
			m_Hand.gameObject.SetActive( user.m_bCatHand );
			m_Focus.gameObject.SetActive( user.m_bCatHand );
			// The tab indicators appear only while playing and are hidden whenever the hand option
			// is off.
			if( user.m_bCatHand )
			{
				if( m_bCatPlay )
				{
					m_TabIcon.enabled = true;
					m_TabText.enabled = true;
				}
			}
			else
			{
				m_TabIcon.enabled = false;
				m_TabText.enabled = false;
			}

			m_Touch.SaveUser();
		}
	}
