using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// The game's texts by key, read once from the text resource "GameText": one "key&lt;TAB&gt;text"
/// line each, where "\n" in a text is a line break; empty lines and lines starting with '#' are
/// skipped. A key with no text gives the key itself and a warning.
/// </summary>
public static class GameText
{
	private const string RESOURCE_NAME = "GameText";

	private static Dictionary<string, string> s_Texts = null;
	private static HashSet<string> s_WarnedKeys = new HashSet<string>();

	/// <summary>The text of a key; the key itself (empty for null) when there is none.</summary>
	public static string Get( string key )
	{
		string text;
		GetText( key, out text );
		return text;
	}

	/// <summary>True with the key's text when there is one; false with the key itself otherwise.</summary>
	public static bool GetText( string key, out string text )
	{
		Load();
		if( key != null && s_Texts.TryGetValue( key, out text ) )
		{
			return true;
		}
		text = key ?? string.Empty;
		// Each missing key is reported once, since labels may ask for their text every frame.
		if( s_WarnedKeys.Add( text ) )
		{
			Debug.LogWarning( "GameText: no text for key \"" + text + "\"" );
		}
		return false;
	}

	private static void Load()
	{
		if( s_Texts != null )
		{
			return;
		}
		s_Texts = new Dictionary<string, string>();
		TextAsset asset = Resources.Load( RESOURCE_NAME, typeof( TextAsset ) ) as TextAsset;
		string data = ( asset != null ) ? asset.text : string.Empty;
		if( string.IsNullOrEmpty( data ) )
		{
			Debug.LogWarning( "GameText: the text resource \"" + RESOURCE_NAME + "\" is missing or empty" );
			return;
		}

		string[] lines = data.Split( '\n' );
		for( int i = 0; i < lines.Length; i++ )
		{
			string line = lines[i].TrimEnd( '\r' );
			if( line.Length == 0 || line[0] == '#' )
			{
				continue;
			}
			int tab = line.IndexOf( '\t' );
			if( tab <= 0 )
			{
				Debug.LogWarning( "GameText: line " + ( i + 1 ) + " has no key and tab" );
				continue;
			}
			s_Texts[line.Substring( 0, tab )] = Unescape( line.Substring( tab + 1 ) );
		}
	}

	/// <summary>Turns "\n" into a line break, "\t" into a tab and "\\" into a backslash.</summary>
	private static string Unescape( string text )
	{
		if( text.IndexOf( '\\' ) < 0 )
		{
			return text;
		}
		StringBuilder sb = new StringBuilder( text.Length );
		for( int i = 0; i < text.Length; i++ )
		{
			char c = text[i];
			if( c == '\\' && i + 1 < text.Length )
			{
				char next = text[i + 1];
				if( next == 'n' || next == 't' || next == '\\' )
				{
					sb.Append( next == 'n' ? '\n' : ( next == 't' ? '\t' : '\\' ) );
					i++;
					continue;
				}
			}
			sb.Append( c );
		}
		return sb.ToString();
	}
}
