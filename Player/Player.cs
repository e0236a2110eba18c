using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

/// <summary>
/// Does the Unity player's part on the engine stand-in: boots scene "Start", feeds one input line at a time
/// as frames of simulated time and returns the screen as text.
/// </summary>
public class Player
{
	const float STEP = 0.1f, SETTLE = 1f, CAP = 60f;	// seconds per frame; least and most seconds a line settles
	const int KEY = 5;			// frames per key press (the typing engines pause 0.3 s after a hit)

	static readonly string[] SPECIAL = { "Enter:Return:\n", "Esc:Escape", "BS:Backspace:\b", "Tab:Tab", "Up:UpArrow",
		"Down:DownArrow", "PgUp:PageUp", "PgDn:PageDown", "F11:F11", "Shift+Enter:LeftShift,Return:\n", "Shift+0:LeftShift,Alpha0" };
	const string GLYPHS = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789!-+%=()<>,.?[]@";

	int m_nSound, m_nUrl, m_nEvent;

	public Player()
	{
		Engine.Reset();
		foreach( MethodInfo m in typeof(PageAbstract).Assembly.GetTypes().SelectMany( t => t.GetMethods( BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic ) ) )
		{
			if( m.IsDefined( typeof(RuntimeInitializeOnLoadMethodAttribute), false ) ) m.Invoke( null, null );
		}
		Engine.SceneTable = Scenes.Build;
		SceneManager.LoadSceneAsync( "Start", LoadSceneMode.Additive );
		Settle( 0 );
	}

	public static Touch Touch { get { GameObject obj = GameObject.Find( "Touch" ); return obj == null ? null : obj.GetComponent<Touch>(); } }

	static PageAbstract Front { get { Touch touch = Touch; return touch == null || touch.GetPageNum() == 0 ? null : touch.GetPage( touch.GetPageNum() - 1 ); } }

	/// <summary>Feeds one input line (keys, {special}, {wait N}, !Method args, !click NAME) and returns the screen.</summary>
	public string Send( string line )
	{
		float waited = 0;
		if( line.Length > 1 && line[0] == '!' && char.IsLetter( line[1] ) )
		{
			Call( line.Substring( 1 ).Split( ' ', StringSplitOptions.RemoveEmptyEntries ) );
		}
		else
		{
			for( int i = 0; i < line.Length; i++ )
			{
				int end = line[i] == '{' ? line.IndexOf( '}', i ) : -1;
				string name = end < 0 ? "" : line.Substring( i + 1, end - i - 1 );
				string special = SPECIAL.FirstOrDefault( x => x.Split( ':' )[0] == name );
				if( special == null && name != "RightClick" && !name.StartsWith( "wait " ) )
				{
					Key( line[i] );
					continue;
				}
				i = end;
				if( name.StartsWith( "wait " ) )
				{
					waited = float.Parse( name.Substring( 5 ), CultureInfo.InvariantCulture );
					for( int n = (int)Math.Round( waited / STEP ); n > 0; n-- ) Engine.Frame( STEP );
				}
				else if( name == "RightClick" )
				{
					Press( "", 1 );
				}
				else
				{
					string[] s = special.Split( ':' );
					Press( s.Length > 2 ? s[2] : "", -1, s[1].Split( ',' ).Select( Enum.Parse<KeyCode> ).ToArray() );
				}
			}
		}
		Settle( waited );
		return Screen();
	}

	// A typed character with its key (a printable key's code is its ASCII code, letters lower case); Shift for upper case.
	static void Key( char c )
	{
		List<KeyCode> keys = new List<KeyCode>();
		if( char.IsUpper( c ) ) keys.Add( KeyCode.LeftShift );
		if( c < 128 ) keys.Add( (KeyCode)char.ToLower( c ) );
		Press( c.ToString(), -1, keys.ToArray() );
	}

	// One frame with the press, then frames without input until the key's time is up.
	static void Press( string chars, int mouse, params KeyCode[] keys )
	{
		Engine.Frame( STEP, chars, mouse, keys );
		for( int i = 1; i < KEY; i++ ) Engine.Frame( STEP );
	}

	// Frames of STEP until nothing is pending, the loading screen is gone, the front page is still and SETTLE has
	// passed; while a load or a web request is pending, time stands still (the wait is real, so runs are repeatable).
	static void Settle( float waited )
	{
		Stopwatch real = Stopwatch.StartNew();
		for( float t = waited; t < CAP && real.Elapsed.TotalSeconds < CAP; )
		{
			PageAbstract front = Front;
			bool busy = Engine.Busy;
			if( !busy && t >= SETTLE && front != null && !front.Transition && GameObject.Find( "Loading" ) == null ) break;
			Engine.Frame( busy ? 0 : STEP );
			if( busy ) Thread.Sleep( 1 );
			else t += STEP;
		}
	}

	// "!Method args" on the front page, or "!click NAME" (also "!toggle NAME") clicking one of its objects.
	static void Call( string[] words )
	{
		PageAbstract page = Front;
		if( words[0] == "click" || words[0] == "toggle" )
		{
			Click( Find( page, words[1] ) );
			return;
		}
		foreach( MethodInfo m in page.GetType().GetMethods().Where( x => x.Name == words[0] && x.GetParameters().Length == words.Length - 1 ) )
		{
			object[] args = m.GetParameters().Select( (p, i) => Arg( page, p.ParameterType, words[i + 1] ) ).ToArray();
			if( args.Contains( null ) ) continue;
			m.Invoke( page, args );
			return;
		}
		throw new ArgumentException( "no method " + string.Join( " ", words ) + " on " + page.m_strName );
	}

	// A left click on the object: its button, toggle, input field (focus) or event trigger.
	static void Click( GameObject obj )
	{
		if( !obj.activeInHierarchy ) return;
		foreach( Component c in obj.GetComponents<Component>() )
		{
			if( c is Selectable && !((Selectable)c).interactable ) return;
			if( c is Button ) ((Button)c).onClick.Invoke();
			else if( c is Toggle ) ((Toggle)c).isOn = !((Toggle)c).isOn;
			else if( c is InputField ) ((InputField)c).Select();
			else if( c is EventTrigger ) ((EventTrigger)c).OnPointerClick( new PointerEventData { pointerPress = obj } );
		}
	}

	// A number, or for an event argument the object clicked.
	static object Arg( PageAbstract page, Type type, string word )
	{
		int n;
		if( type == typeof(int) ) return int.TryParse( word, out n ) ? (object)n : null;
		GameObject obj = type == typeof(BaseEventData) ? Find( page, word ) : null;
		return obj == null ? null : new PointerEventData { pointerPress = obj };
	}

	// A field of the page ("m_Sound[1]", "m_Simple") or the first shown object whose path ends in NAME ("NAME#k": the k-th).
	static GameObject Find( PageAbstract page, string name )
	{
		string[] part = name.Split( '[', ']' );
		FieldInfo f = page.GetType().GetField( part[0] );
		if( f != null )
		{
			object v = f.GetValue( page );
			if( v is Array ) v = ((Array)v).GetValue( int.Parse( part[1] ) );
			return v as GameObject ?? ((Component)v).gameObject;
		}
		string[] hash = name.Split( '#' );
		return page.gameObject.GetComponentsInChildren<Transform>().Where( t => Path( page.transform, t ).EndsWith( hash[0] ) )
			.Select( t => t.gameObject ).ElementAtOrDefault( hash.Length > 1 ? int.Parse( hash[1] ) : 0 );
	}

	static string Path( Transform root, Transform t )
	{
		string s = t.name;
		for( t = t.parent; t != null && t != root; t = t.parent ) s = t.name + "/" + s;
		return s;
	}

	/// <summary>The page stack, the texts of the front page, an open notice and the narration, and what was heard or sent since the last print.</summary>
	public string Screen()
	{
		StringBuilder sb = new StringBuilder();
		Touch touch = Touch;
		List<string> pages = new List<string>();
		for( int i = 0; touch != null && i < touch.GetPageNum(); i++ ) pages.Add( touch.GetPage( i ).m_strName );
		sb.Append( "== " ).Append( string.Join( " > ", pages ) ).Append( '\n' );
		Texts( sb, Front == null ? null : Front.gameObject, "" );
		Texts( sb, GameObject.Find( "Notice" ), "notice " );
		Texts( sb, GameObject.Find( "JOKER" ), "JOKER " );
		if( UnityEngine.Screen.fullScreen ) sb.Append( "full screen\n" );
		m_nSound = Since( sb, "sound", SoundPlayer.Record, m_nSound );
		m_nUrl = Since( sb, "url", Application.OpenedURLs, m_nUrl );
		m_nEvent = Since( sb, "analytics", UnityEngine.Analytics.Analytics.Events, m_nEvent );
		return sb.ToString();
	}

	static void Texts( StringBuilder sb, GameObject obj, string head )
	{
		if( obj == null ) return;
		foreach( Graphic g in obj.GetComponentsInChildren<Graphic>() )
		{
			string s = g is Text ? ((Text)g).text.Replace( "\n", "\\n" ) : Glyph( g as Image );
			if( g.enabled && !string.IsNullOrEmpty( s ) && !InKeyboard( g.transform ) )
			{
				sb.Append( head ).Append( Path( obj.transform, g.transform ) ).Append( ": " ).Append( s ).Append( '\n' );
			}
		}
	}

	// An image showing a letter of the typing engines' glyphs ("Alpha/<style>/<n>") or the cat game's ("Pink/<n>") prints as "[letter]".
	static string Glyph( Image image )
	{
		string[] s = image == null || image.sprite == null ? new string[0] : image.sprite.name.Split( '/' );
		return s.Length > 1 && (s[0] == "Alpha" || s[0] == "Pink") ? "[" + GLYPHS[int.Parse( s[s.Length - 1] )] + "]" : null;
	}

	// The on-screen keyboard's key labels are left out of the print.
	static bool InKeyboard( Transform t )
	{
		for( ; t != null; t = t.parent )
		{
			if( t.gameObject.GetComponents<Keyboard>().Length > 0 ) return true;
		}
		return false;
	}

	static int Since( StringBuilder sb, string head, List<string> list, int from )
	{
		if( list.Count > from ) sb.Append( head ).Append( ": " ).Append( string.Join( " ", list.Skip( from ) ) ).Append( '\n' );
		return list.Count;
	}
}
