/*
 * Base class for menu pages, each loaded as an additive scene and registered with one shared Touch
 * object. Awake wires the button listeners, finds or creates the camera, the EventSystem and
 * Touch, and registers the page. Start applies the background and dark panels and then shows the
 * page. Show fades the page in, and OnShowComplete clears Touch's scene-load flag and usually
 * disables the page beneath. Hide re-enables the page beneath and fades out, and OnHideComplete
 * unregisters the page and unloads its scene. IsOK gates all input: the page must not be in
 * transition, no load or hold may be pending, and the page must be frontmost.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

	public abstract class PageAbstract : MonoBehaviour
	{
		public const int	MAX_BUTTON	= 6;
		public const int	MAX_DEPTH	= 6;
		private const float	FADE_TIME	= 0.2f;

		/// <summary>
		/// Parallel by index: button i loads scene m_strScene[i] (empty means no scene), and key
		/// m_strButton[i] ("Escape", "Return" or one upper-case character) triggers it too.
		/// </summary>
		public Button[]		m_Button	= new Button[MAX_BUTTON];
		public string[]		m_strScene	= new string[MAX_BUTTON];
		public string[]		m_strButton	= new string[MAX_BUTTON];
		public bool			m_bShortcut	= true;
		/// <summary>
		/// Start enables these together when m_Touch.IsDark() is true and disables them otherwise.
		/// </summary>
		public Image[]		m_BkgndPanel	= new Image[MAX_DEPTH+1];
		/// <summary>
		/// Every entry is toggled by EnabledSpine; only entries 0 and 2 supply skeletons that fade
		/// with the page.
		/// </summary>
		public GameObject[]	m_Spine	= new GameObject[3];
		public Touch		Touch { get { return m_Touch; } }
		public Canvas		Canvas { get { return m_Canvas; } }
		public bool			Transition { get { return m_bTransition; } }

		protected Touch		m_Touch;
		protected Canvas	m_Canvas;
		public string		m_strName;
		public Image		m_Bkgnd;
		public Button		m_CloseButton;
		public string		m_strClose;
		/// <summary>
		/// Number of pages one close action hides, walking back from this page; 0 or 1 hides only
		/// this page.
		/// </summary>
		public int			m_nCloseNum;
		public bool			m_bCloseChangeBgm = false;

		protected CanvasGroup						m_CanvasGroup;
		protected Spine.Unity.SkeletonAnimation[]	m_Animation = new Spine.Unity.SkeletonAnimation[2];

		protected My.Type	bs;
		protected bool		m_bPlay;
		protected bool		m_bTransition;
		protected bool		m_bStart;
		/// <summary>
		/// When set, the canvas sorting order becomes 6 about 0.3 s after the show completes.
		/// </summary>
		protected bool		m_bChangeOrder;

		protected virtual void Awake()
		{
			// Separate handlers exist because each listener must be bound to a fixed button index.
			if( m_Button[0] != null )
			{
				m_Button[0].onClick.AddListener(OnPageButtonClick );
			}
			if( m_Button[1] != null )
			{
				m_Button[1].onClick.AddListener(OnPageButtonClick2 );
			}
			if( m_Button[2] != null )
			{
				m_Button[2].onClick.AddListener(OnPageButtonClick3 );
			}
			if( m_Button[3] != null )
			{
				m_Button[3].onClick.AddListener(OnPageButtonClick4 );
			}
			if( m_Button[4] != null )
			{
				m_Button[4].onClick.AddListener(OnPageButtonClick5 );
			}
			if( m_Button[5] != null )
			{
				m_Button[5].onClick.AddListener(OnPageButtonClick6 );
			}
			if( m_CloseButton != null )
			{
				m_CloseButton.onClick.AddListener(OnCloseButtonClick );
			}

			m_CanvasGroup = gameObject.AddComponent<CanvasGroup>();

			for( int i=0; i<2; i++){
				m_Animation[i] = null;
			}
			if( m_Spine[0] != null ) m_Animation[0] = m_Spine[0].GetComponent<Spine.Unity.SkeletonAnimation>();
			// The length is checked because the public array can be shorter than its declared
			// three entries.
			if( m_Spine.Length >= 3 ){
				if( m_Spine[2] != null ) m_Animation[1] = m_Spine[2].GetComponent<Spine.Unity.SkeletonAnimation>();
			}

			// If a page scene is opened without a camera, the prefab is instantiated and renamed
			// so that later Find calls by name locate it instead of a "(Clone)" copy.
			GameObject camera = GameObject.Find( "Main Camera" );
			if( camera == null )
			{
				GameObject obj = Resources.Load<GameObject>("Prefabs/Main Camera");
				camera = Instantiate( obj, new Vector3( 0.0f, 0.0f, -10.0f ), Quaternion.identity );
				camera.name = "Main Camera";
			}

			m_Canvas = gameObject.GetComponent<Canvas>();
			m_Canvas.worldCamera = camera.GetComponent<Camera>();

			GameObject es = GameObject.Find( "EventSystem" );
			if( es == null )
			{
				GameObject obj = Resources.Load<GameObject>("Prefabs/EventSystem");
				es = Instantiate( obj, new Vector3( 0.0f, 0.0f, 0.0f ), Quaternion.identity );
				es.name = "EventSystem";
			}

			GameObject tch = GameObject.Find( "Touch" );
			if( tch == null )
			{
				GameObject obj = Resources.Load<GameObject>("Prefabs/Touch");
				tch = Instantiate( obj, new Vector3( 0.0f, 0.0f, 0.0f ), Quaternion.identity );
				tch.name = "Touch";
			}

			m_Touch = tch.GetComponent<Touch>();
			if( m_Touch == null )
			{
				// A Touch component is added if the found or loaded object lacks one.
				m_Touch = tch.AddComponent<Touch>();
			}

			// Registration is needed before GetPrevPage, IsFrontPage and RemoveSubMenu can work
			// with this page.
			m_Touch.AddSubMenu( this );
		}

		protected virtual void Start()
		{
			SetBkgnd( m_Touch.Bkgnd );
			for( int i=0; i<m_BkgndPanel.Length; i++ )
			{
				if( m_BkgndPanel[i] != null )
				{
					if( m_Touch.IsDark() )
					{
						m_BkgndPanel[i].enabled = true;
					}
					else
					{
						m_BkgndPanel[i].enabled = false;
					}
				}
			}
			m_bPlay = true;
			Show();
			// m_bStart becomes true only after setup, so handlers fired during Start can tell
			// initialisation apart from user actions.
			m_bStart = true;
		}

		public My.Type GetMyType()
		{
			return bs;
		}

		public void Enabled( bool flag )
		{
			m_Canvas.gameObject.SetActive( flag );
			EnabledSpine( flag );
		}

		public bool IsEnabled()
		{
			return m_Canvas.gameObject.activeSelf;
		}

		public void EnabledSpine( bool flag )
		{
			for( int i=0; i<m_Spine.Length; i++ )
			{
				if( m_Spine[i] != null )
				{
					m_Spine[i].SetActive( flag );
				}
			}
		}

		public virtual void Play()
		{
			m_bPlay = true;
			bs.Reset( string.Empty );
		}

		protected virtual void Show()
		{
			m_bTransition = true;

			// With Skip or Ready set, the fade is skipped and the CanvasGroup keeps its current
			// alpha.
			if( m_Touch.Skip || m_Touch.Ready )
			{
				OnShowComplete();
			}
			else
			{
				iTween.ValueTo( gameObject,
								iTween.Hash( "from",		0.0f,
											 "to",			1.0f,
											 "time",		FADE_TIME,
											 "onupdate",	"OnValueUpdate",
											 "oncomplete",	"OnShowComplete",
											 "oncompletetarget",			gameObject ) );
			}
		}

		public virtual void Hide()
		{
			m_bTransition = true;

			PageAbstract prev_page = m_Touch.GetPrevPage( this );
			// The previous page was disabled when this page finished showing, so it is re-enabled
			// first to be visible as this page fades out.
			if( prev_page.IsEnabled() == false )
			{
				prev_page.Enabled( true );
			}

			// Refresh lets the page beneath pick up changes made while this page was open.
			prev_page.Refresh();

			iTween.ValueTo( gameObject,
							iTween.Hash( "from",		1.0f,
										 "to",			0.0f,
										 "time",		FADE_TIME,
										 "onupdate",	"OnValueUpdate",
										 "oncomplete",	"OnHideComplete",
										 "oncompletetarget",			gameObject ) );
		}

		private void OnValueUpdate( float value )
		{
			m_CanvasGroup.alpha = value;
			for( int i=0; i<2; i++ )
			{
				if( m_Animation[i] != null )
				{
					// Spine skeletons are not covered by the CanvasGroup, so their alpha is set to
					// match.
					m_Animation[i].skeleton.a = value;
				}
			}
		}

		protected virtual void OnShowComplete()
		{
			// Clearing LoadScene here releases the block that ButtonClick or LoadScene set on
			// every page's IsOK.
			m_Touch.LoadScene = false;
			m_bTransition = false;

			string[] str = {
				"First",
				"First2",
				"First3",
				"Topic2",
				"Topic3",
				"Topic4",
				"Popup",
				"Popup2",
				"Popup3",
				"Popup4",
				"Regist",
				"Regist2",
				"Setting",
				"Shortcut",
				"Custom"
			};

			// The first page has no page beneath it to disable.
			if( m_Touch.IsFirstPage( this ) )
			{
				return;
			}

			// Pages named in this list are overlays, so the page beneath stays enabled.
			for( int i=0; i<str.Length; i++ )
			{
				if( m_strName == str[i] )
				{
					return;
				}
			}

			PageAbstract prev_page = m_Touch.GetPrevPage( this );
			prev_page.Enabled( false );

			if( m_bChangeOrder )
			{
				StartCoroutine( CoChangeOrder() );
			}
		}

		public virtual void OnHideComplete()
		{
			m_bTransition = false;

			m_Touch.RemoveSubMenu( this );

			// m_strName must match this page's scene name for the unload to find it.
			SceneManager.UnloadSceneAsync( m_strName );
			Resources.UnloadUnusedAssets();
		}

		private IEnumerator CoChangeOrder()
		{
			yield return new WaitForSeconds( 0.3f );

			Canvas.sortingOrder = 6;
		}

		protected virtual void Refresh()
		{
		}

		public virtual void Update()
		{
			// F11 toggles between windowed and fullscreen at 1024x768.
			if( Input.GetKeyDown( KeyCode.F11 ) )
			{
				if( Screen.fullScreen )
				{
					Screen.SetResolution( 1024, 768, false );
				}
				else
				{
					Screen.SetResolution( 1024, 768, true );
				}
			}

			// The shortcut keys are checked before the key bindings, and Hold is set only when the
			// load actually started. The method returns so that the same frame's keys do not also
			// act.
			if( m_bShortcut )
			{
				if( Input.GetMouseButtonDown(1) )
				{
					if( LoadScene( "Shortcut" ) ) m_Touch.Hold = true;
					return;
				}
				else if( Input.GetKey( KeyCode.LeftShift ) || Input.GetKey( KeyCode.RightShift ) )
				{
					if( Input.GetKeyDown( KeyCode.Return ) )
					{
						if( LoadScene( "Shortcut" ) ) m_Touch.Hold = true;
						return;
					}
				}
			}

			if( IsOK() == false ) return;

			string str = string.Empty;
			// Only the first typed character counts, upper-cased so that typing 'a' matches "A".
			if( Input.inputString.Length > 0 )
			{
				str = char.ToUpper( Input.inputString[0] ).ToString();
			}
			// The first matching slot wins, and empty entries are skipped; each entry must be
			// non-null for the Length check.
			for( int i=0; i<MAX_BUTTON; i++ )
			{
				if( m_strButton[i].Length == 0 ) continue;
				if( (m_strButton[i] == "Escape") && Input.GetKeyDown( KeyCode.Escape ) )
				{
					ButtonClick( i );
					return;
				}
				else if( (m_strButton[i] == "Return") && Input.GetKeyDown( KeyCode.Return ) )
				{
					ButtonClick( i );
					return;
				}
				else if( (Input.inputString.Length > 0) && (str == m_strButton[i]) )
				{
					ButtonClick( i );
					return;
				}
			}

			// The close key is matched the same way, but only when no button key matched.
			if( m_strClose.Length == 0 ) return;
			if( (m_strClose == "Escape") && Input.GetKeyDown( KeyCode.Escape ) )
			{
				OnCloseButtonClick();
			}
			else if( (m_strClose == "Return") && Input.GetKeyDown( KeyCode.Return ) )
			{
				OnCloseButtonClick();
			}
			else if( (Input.inputString.Length > 0) && (str == m_strClose) )
			{
				OnCloseButtonClick();
			}
		}

		protected bool IsOK()
		{
			if( m_bTransition ) return false;
			if( m_Touch.LoadScene ) return false;
			if( m_Touch.Hold ) return false;
			if( m_Touch.IsFrontPage( this ) == false ) return false;
			return true;
		}

		protected virtual void OnPageButtonClick()
		{
			ButtonClick( 0 );
		}

		protected virtual void OnPageButtonClick2()
		{
			ButtonClick( 1 );
		}

		protected virtual void OnPageButtonClick3()
		{
			ButtonClick( 2 );
		}

		protected virtual void OnPageButtonClick4()
		{
			ButtonClick( 3 );
		}

		protected virtual void OnPageButtonClick5()
		{
			ButtonClick( 4 );
		}

		protected virtual void OnPageButtonClick6()
		{
			ButtonClick( 5 );
		}

		protected virtual void ButtonClick( int nSel )
		{
			if( IsOK() == false ) return;
			// Inactive buttons are ignored so that their keys cannot trigger them.
			if( m_Button[nSel].gameObject.activeSelf == false ) return;
			if( m_strScene[nSel].Length > 0 )
			{
				m_Touch.SetMenu( nSel );

				m_Touch.PlaySE( 0 );
				// Setting LoadScene makes IsOK refuse input on every page until the new page's
				// OnShowComplete clears it.
				m_Touch.LoadScene = true;
				SceneManager.LoadSceneAsync( m_strScene[nSel], LoadSceneMode.Additive );
			}
		}

		protected virtual void OnCloseButtonClick()
		{
			if( IsOK() == false ) return;
			if( m_bCloseChangeBgm )
			{
				m_Touch.PlayBgm( 0 );
			}
			m_Touch.PlaySE( 0 );

			// Example: with m_nCloseNum of 3, this page, its previous page and that page's
			// previous page each start hiding. GetPrevPage still works during the fades because
			// pages unregister only in OnHideComplete.
			if( m_nCloseNum <= 1 )
			{
				Hide();
			}
			else
			{
				PageAbstract page = this;
				for( int i=0; i<m_nCloseNum; i++ )
				{
					page.Hide();
					page = m_Touch.GetPrevPage( page );
				}
			}
		}

		protected bool LoadScene( string str )
		{
			// Returns false when input is blocked, so nothing is loaded and no sound plays.
			if( IsOK() == false ) return false;

			m_Touch.PlaySE( 0 );
			m_Touch.LoadScene = true;
			SceneManager.LoadSceneAsync( str, LoadSceneMode.Additive );
			return true;
		}

		public void SetBkgnd( Sprite sprite )
		{
			if( m_Bkgnd != null )
			{
				m_Bkgnd.sprite = sprite;
			}
		}

		/// <summary>
		/// These hooks do nothing by default, and IsFocusFinger returns true.
		/// </summary>
		public virtual void RefreshGage( int nNow, int nAll, int nRest, int nMiss, int nPer, int nCheckPer )
		{
		}

		public virtual void ResetGage( int nNum )
		{
		}

		public virtual void RefreshFinger( int nFinger )
		{
		}

		public virtual void EraseFinger()
		{
		}

		public virtual bool IsFocusFinger()
		{
			return true;
		}
	}
