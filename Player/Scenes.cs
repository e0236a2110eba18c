using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// The scene table: what each scene file would hold that the code cannot run without. Every other
/// serialized reference is left null for the engine stand-in to fill.
/// </summary>
public static class Scenes
{
	static readonly Dictionary<string, Action<string>> TABLE = new Dictionary<string, Action<string>>
	{
		{ "Start", s => new GameObject( "Loading" ).AddComponent<ReadyTouch>() },
		{ "Touch", s => MakeTouch() },
		{ "First", s => First( s ) },
		{ "First2", s => { PageFirst p = First( s ); Toggles( p, "m_Toggle", "g10", p.OnToggleChanged ); } },
		{ "First3", s => First( s ) },
		{ "Course", s => Course( s, "Lesson,Lesson,Lesson", "F,J,K" ) },
		{ "Course2", s => Course( s, "Speed,Rank", "F,R" ) },
		{ "Lesson", s => { PageLesson p = Page<PageLesson>( s, "", "R" ); Toggles( p, "m_Simple", "1", n => p.OnSimpleClearChanged() ); } },
		{ "Topic", s => Page<PageTopic>( s, "", "Return" ).m_Check = new Image[2] },
		{ "Low", s => Low( s ) },
		{ "Low2", s => Low( s ) },
		{ "Low3", s => Low( s ) },
		{ "Middle", s => Keyboard( Play<PageMiddle>( s ) ) },
		{ "Middle2", s => Keyboard( Play<PageMiddle>( s ) ) },
		{ "Topic2", s => Topic2( s, 5 ) },
		{ "Topic3", s => Topic2( s, 6 ) },
		{ "Topic4", s => Topic4( s ) },
		{ "HighMenu", s => { PageHighMenu p = Page<PageHighMenu>( s, "", "1,2,3,4,5,6" ); Buttons( p, p.m_ButtonText ); Toggles( p, "m_Tab", "g100000", p.OnTabChanged ); } },
		{ "High", s => High( Play<PageHigh>( s ) ) },
		{ "High2", s => High( Play<PageHigh>( s ) ) },
		{ "Speed", s => Keyboard( Play<PageSpeed>( s ) ) },
		{ "Speed2", s => Keyboard( Play<PageSpeed2>( s ) ) },
		{ "Speed3", s => { PageSpeed3 p = Play<PageSpeed3>( s ); p.m_Input = Lists( 5, 4 ); p.m_Bar = Lists( 5, 4 ); } },
		{ "Rank", s => Page<PageRank>( s, "Regist", "Return" ) },
		{ "Regist", s => { PageRegist p = Page<PageRegist>( s, "", "Return" ); p.m_InputName = Field( p, "m_InputName", 0 ); Field( p, "Comment", 1 ); } },
		{ "Regist2", s => Page<PageRegist2>( s ) },
		{ "Tuto", s => Tuto( s ) },
		{ "Achieve", s => Page<PageAchieve>( s ) },
		{ "Setting", s => Setting( s ) },
		{ "Shortcut", s => Page<PageShortcut>( s ) },
		{ "Custom", s => Custom( s ) },
		{ "Rome", s => Page<PageRome>( s, "Popup3", "R" ) },
		{ "Popup", s => CatPopup( s ) },
		{ "Popup2", s => Page<PagePopup>( s ) },
		{ "Popup3", s => Page<PagePopup>( s, "", "Return" ) },
		{ "Popup4", s => { PagePopup p = Page<PagePopup>( s, "", "Return" ); p.m_gRome = new GameObject[3]; p.m_bShortcut = false; } },
	};

	// The typing pages' effects: hit, miss, and the warning that shows until stopped.
	static readonly string[] HIT = { "0.05:0.3", "0.05:0.3", "0.1:0" };

	/// <summary>Engine.SceneTable: builds scene <paramref name="name"/>, false for an unknown name.</summary>
	public static bool Build( string name )
	{
		Action<string> make;
		if( !TABLE.TryGetValue( name, out make ) ) return false;
		make( name );
		return true;
	}

	// A page root (Canvas + page component) with its name, button targets and hot keys (comma lists),
	// close key, number of pages the close hides and whether closing brings back the menu music.
	static T Page<T>( string name, string scenes = "", string keys = "", string close = "Escape", int closeNum = 1, bool bgm = false ) where T : PageAbstract
	{
		GameObject obj = new GameObject( typeof(T).Name );
		obj.AddComponent<Canvas>();
		T page = obj.AddComponent<T>();
		page.m_strName = name;
		scenes.Split( ',' ).CopyTo( page.m_strScene, 0 );
		keys.Split( ',' ).CopyTo( page.m_strButton, 0 );
		page.m_strClose = close;
		page.m_nCloseNum = closeNum;
		page.m_bCloseChangeBgm = bgm;
		return page;
	}

	// A typing page: Escape closes it and brings back the menu music.
	static T Play<T>( string s ) where T : PageAbstract
	{
		return Page<T>( s, "", "", "Escape", 1, true );
	}

	static GameObject Obj( Component parent, string name, bool active = true )
	{
		GameObject obj = new GameObject( name );
		obj.transform.SetParent( parent.transform, false );
		obj.SetActive( active );
		return obj;
	}

	// Children of `parent` for the page's field `field` (the elements `idx` of an array field, all if none given).
	static void Under<T>( Component page, GameObject parent, string field, params int[] idx ) where T : Component
	{
		System.Reflection.FieldInfo f = page.GetType().GetField( field );
		Array a = f.GetValue( page ) as Array;
		if( a == null ) f.SetValue( page, Child<T>( parent.transform, field ) );
		else if( idx.Length == 0 ) idx = Enumerable.Range( 0, a.Length ).ToArray();
		foreach( int i in idx ) a.SetValue( Child<T>( parent.transform, field + "[" + i + "]" ), i );
	}

	static T Child<T>( Component parent, string name, bool active = true ) where T : Component
	{
		return Obj( parent, name, active ).AddComponent<T>();
	}

	// Toggles in field `field` (an array, or one Toggle) wired to their handler (argument: the index);
	// states '1'/'0', a leading 'g' puts them in one ToggleGroup.
	static void Toggles( PageAbstract page, string field, string states, Action<int> handler, GameObject parent = null )
	{
		ToggleGroup group = states[0] == 'g' ? Child<ToggleGroup>( page, field + "Group" ) : null;
		states = states.TrimStart( 'g' );
		Toggle[] toggles = new Toggle[states.Length];
		for( int i = 0; i < toggles.Length; i++ )
		{
			int n = i;
			toggles[i] = Child<Toggle>( parent == null ? page : parent.transform, field + "[" + i + "]" );
			toggles[i].isOn = states[i] == '1';
			toggles[i].group = group;
			toggles[i].onValueChanged.AddListener( b => handler( n ) );
		}
		Set( page, field, toggles );
	}

	// Effect objects in field `field`, one per "time:run_time" (seconds a step; seconds it shows, 0 until stopped).
	static void Effects( PageAbstract page, string field, params string[] specs )
	{
		GameObject[] objs = new GameObject[specs.Length];
		for( int i = 0; i < specs.Length; i++ )
		{
			string[] v = specs[i].Split( ':' );
			Effect e = Child<Effect>( page, field + "[" + i + "]" );
			e.gameObject.AddComponent<Image>();
			e.time = float.Parse( v[0], CultureInfo.InvariantCulture );
			e.run_time = float.Parse( v[1], CultureInfo.InvariantCulture );
			objs[i] = e.gameObject;
		}
		Set( page, field, objs );
	}

	static void Set<T>( PageAbstract page, string field, T[] values )
	{
		System.Reflection.FieldInfo f = page.GetType().GetField( field );
		f.SetValue( page, f.FieldType.IsArray ? (object)values : values[0] );
	}

	static ValueList[] Lists( int n, int m )
	{
		ValueList[] lists = new ValueList[n];
		for( int i = 0; i < n; i++ ) lists[i] = new ValueList( new List<Text>( new Text[m] ) );
		return lists;
	}

	static T Keyboard<T>( T page ) where T : PageAbstract
	{
		Child<Keyboard>( page, "Keyboard" );
		return page;
	}

	// The music and sound effect switches, both on.
	static void Sound( PageAbstract p, Action bgm, Action se )
	{
		Toggles( p, "m_Sound", "11", n => ( n == 0 ? bgm : se )() );
	}

	static PageFirst First( string s )
	{
		PageFirst p = Page<PageFirst>( s, "", "", "", 0 );
		Sound( p, p.OnChangeBgm, p.OnChangeSE );
		return p;
	}

	// An input field whose label is the page's m_Text[i].
	static InputField Field( PageRegist p, string name, int i )
	{
		MyInputField f = Child<MyInputField>( p, name );
		f.textComponent = p.m_Text[i] = Child<Text>( f, "m_Text[" + i + "]" );
		return f;
	}

	static void MakeTouch()
	{
		new GameObject( "EventSystem" ).AddComponent<EventSystem>();
		Notice notice = Child<Notice>( new GameObject( "Touch" ).AddComponent<Touch>(), "Notice" );
		// its three panels start hidden: achievements, notes, messages
		Under<Text>( notice, (notice.m_Panel = Child<Image>( notice, "m_Panel", false )).gameObject, "m_Text" );
		Under<Image>( notice, notice.m_Panel.gameObject, "m_Image" );
		Under<Text>( notice, (notice.m_Panel2 = Child<Image>( notice, "m_Panel2", false )).gameObject, "m_Text2" );
		Under<Text>( notice, (notice.m_Panel3 = Child<Image>( notice, "m_Panel3", false )).gameObject, "m_Message" );

		PageTouch p = Page<PageTouch>( "Touch", "Course,Course,Course,Course", "F,J,K,L", "", 0 );
		Sound( p, p.OnChangeBgm, p.OnChangeSE );
		Toggles( p, "m_Toggle", "g10", p.OnChangeCat );
	}

	static void Course( string s, string scenes, string keys )
	{
		PageCourse p = Page<PageCourse>( s, scenes, keys );
		Buttons( p, p.m_ButtonText = new Text[3] );
		p.m_rtButton = new RectTransform[4];
		Toggles( p, "m_Check", "00", n => { if( n == 0 ) p.OnCheckChanged(); else p.OnCheckChanged2(); } );
		Toggles( p, "m_Simple", "1", n => p.OnSimpleItemChanged() );
	}

	// Buttons with their background image and, inside, their outlined label.
	static void Buttons( PageAbstract p, Text[] labels )
	{
		for( int i = 0; i < labels.Length; i++ )
		{
			(p.m_Button[i] = Child<Button>( p, "m_Button[" + i + "]" )).gameObject.AddComponent<Image>();
			(labels[i] = Child<Text>( p.m_Button[i], "m_ButtonText[" + i + "]" )).gameObject.AddComponent<Outline>();
		}
	}

	static void Topic4( string s )
	{
		PageTopic3 p = Page<PageTopic3>( s, "", "Return", "Escape", 2, true );
		p.m_Image = new Image[1];
		// the stage results show in m_Result
		Under<Text>( p, (p.m_Result = Child<Image>( p, "m_Result" )).gameObject, "m_ResultText" );
	}

	static void Low( string s )
	{
		PageLow p = Keyboard( Play<PageLow>( s ) );
		if( s == "Low" )
		{
			// one-letter display in m_Typing[0], five-letter display in m_Typing[1]; gauge styles m_Gage, m_Gage2
			p.m_Typing = new GameObject[] { Obj( p, "m_Typing[0]" ), Obj( p, "m_Typing[1]" ) };
			Under<Image>( p, p.m_Typing[0], "m_Image", 0 );
			Under<Image>( p, p.m_Typing[1], "m_Image", 1, 2, 3, 4, 5 );
			Under<Text>( p, p.m_Typing[1], "m_Input" );
			Under<Text>( p, p.m_Typing[1], "m_Bar" );
		}
		Under<Text>( p, p.m_Gage = Obj( p, "m_Gage" ), "m_GageText" );
		Under<Text>( p, p.m_Gage2 = Obj( p, "m_Gage2" ), "m_GageText2" );
		Effects( p, "m_EffectObject", HIT );
		Effects( p, "m_EffectObject2", HIT[0], HIT[1] );
	}

	static void Topic2( string s, int images )
	{
		PageTopic2 p = Page<PageTopic2>( s, "", "Return", "Escape", 2, true );
		p.m_Image = new Image[images];
		p.m_Button[1] = Child<Button>( p, "m_Button[1]", false );
		// the results show in m_Result: lesson results in m_Low, speed results in m_Middle
		p.m_Result = Child<Image>( p, "m_Result" );
		if( s == "Topic3" ) Under<Text>( p, p.m_Result.gameObject, "m_ResultText", 0, 1, 2 );
		else
		{
			Under<Text>( p, p.m_Low = Obj( p.m_Result, "m_Low" ), "m_ResultText", 0, 1, 2, 3 );
			Under<Text>( p, p.m_Middle = Obj( p.m_Result, "m_Middle" ), "m_ResultText", 4, 5, 6 );
		}
	}

	static void High( PageHigh p )
	{
		p.m_BestText = new Text[2];
		p.m_Input = Lists( 5, 4 );
		p.m_Bar = Lists( 5, 4 );
	}

	static void Tuto( string s )
	{
		PageTuto p = Page<PageTuto>( s, "", "", "", 1 );
		p.m_CloseButton = Child<Button>( p, "m_CloseButton", false );
		// the home-row drill shows in m_Frame, the word drills in m_Frame2
		Under<Image>( p, p.m_Frame = Obj( p, "m_Frame", false ), "m_Home" );
		Under<Text>( p, p.m_Frame2 = Obj( p, "m_Frame2", false ), "m_Input" );
		Under<Text>( p, p.m_Frame2, "m_Bar" );
		Under<Image>( p, p.m_Frame2, "m_Image" );
		p.m_Hand = Obj( p, "m_Hand", false );
		p.m_gKeyboard = Child<Keyboard>( p, "m_gKeyboard", false ).gameObject;
		Effects( p, "m_EffectObject", HIT );
		Effects( p, "m_EffectObject2", HIT );
		Toggles( p, "m_Toggle", "g01", p.OnToggleChanged );
	}

	static void Setting( string s )
	{
		PageSetting p = Page<PageSetting>( s, "Rome", "R" );
		Toggles( p, "m_RomeToggle", "g10", p.OnRomeToggle );
		Toggles( p, "m_AnimeToggle", "g10", p.OnAnimeToggle );
		Toggles( p, "m_BgmToggle", "g1000", p.OnBgmToggle );
	}

	static void Custom( string s )
	{
		PageCustom p = Page<PageCustom>( s );
		// the order options (m_Low) hold the rows of the home-row choice and of the item mode
		p.m_Low = Obj( p, "m_Low" );
		Toggles( p, "m_Toggle", "g10", p.OnToggleChanged, p.m_gItem[0] = Obj( p.m_Low.transform, "m_gItem[0]" ) );
		Toggles( p, "m_Toggle2", "g10", p.OnToggleChanged2, p.m_gItem[3] = Obj( p.m_Low.transform, "m_gItem[3]" ) );
		Action[] checks = { p.OnCheckChanged, p.OnCheckChanged2, p.OnCheckChanged3, p.OnCheckChanged4, p.OnCheckChanged5 };
		Toggles( p, "m_Check", "11111", n => checks[n]() );
	}

	static void CatPopup( string s )
	{
		PageCatPopup p = Page<PageCatPopup>( s );
		p.m_Alpha = new Image[3];
		p.m_Finger = new Image[8];
		// the game's controls show in m_gAfter once it is unlocked; the Tab hint only while playing
		Under<Text>( p, p.m_gAfter = Obj( p, "m_gAfter" ), "m_ButtonText" );
		Under<Text>( p, p.m_gAfter, "m_TouchText" );
		Under<Text>( p, p.m_gAfter, "m_TabText" );
		p.m_TabText.enabled = false;
		Effects( p, "m_gEffect", "0.05:0.5", "0.05:0.5", "0.05:0.5" );
		Toggles( p, "m_Toggle", "0", n => p.OnCatHandChanged() );
	}
}
