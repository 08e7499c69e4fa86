using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Plays the story talks (the tutorial's guide, the maps' talks): a talk is a header master row
/// and its lines, the texts "TALK_&lt;id&gt;_1", "TALK_&lt;id&gt;_2", ... shown one story dialog each,
/// the next once the last is closed. IsEnd is true while no talk plays. A finished talk sets its
/// read flag (the header's flag_no), kept on the device; IsRead tells it.
/// </summary>
public class UITalkManager : Singleton<UITalkManager>
{
	private const string PREFS_READ_FLAGS = "TALK_READ_FLAGS";
	private const string TEXT_KEY_FORMAT = "TALK_{0}_{1}";

	/// <summary>A talk being played: its header, its lines and the line shown.</summary>
	public class TalkData
	{
		public MasterDataRTD.TalkDialogHeaderMaster master;
		public List<string> lines = new List<string>();
		public int index = -1;
		public Dialog dialog = null;
	}

	private TalkData m_Talk = null;
	private HashSet<int> m_ReadFlags = null;

	/// <summary>True while no talk plays.</summary>
	public bool IsEnd()
	{
		return null == m_Talk;
	}

	/// <summary>
	/// Starts the talk. With isOnce a talk already read does not play again. False when it does
	/// not start: no such talk, read with isOnce, or another talk still playing.
	/// </summary>
	public bool Play( uint talkId, bool isOnce = true )
	{
		if( null != m_Talk )
		{
			return false;
		}
		MasterDataRTD.TalkDialogHeaderMaster master = ClientData.GetTalkDialogHeaderMaster( talkId );
		if( null == master )
		{
			return false;
		}
		if( isOnce && IsRead( master.flag_no ) )
		{
			return false;
		}

		TalkData talk = new TalkData();
		talk.master = master;
		for( int line = 1; ; line++ )
		{
			string text;
			if( !GameText.GetText( string.Format( TEXT_KEY_FORMAT, talkId, line ), out text ) )
			{
				break;
			}
			talk.lines.Add( text );
		}
		m_Talk = talk;
		ClientData.m_TalkDataTemp = talk;
		NextLine();
		return true;
	}

	/// <summary>Whether the talk of this read flag has been played to the end.</summary>
	public bool IsRead( int flagNo )
	{
		LoadReadFlags();
		return m_ReadFlags.Contains( flagNo );
	}

	void Update()
	{
		if( null == m_Talk )
		{
			return;
		}
		if( null == m_Talk.dialog || m_Talk.dialog.dmode == Dialog.Mode.Deactive )
		{
			NextLine();
		}
	}

	/// <summary>Shows the next line, or ends the talk after the last.</summary>
	private void NextLine()
	{
		m_Talk.index++;
		if( m_Talk.index < m_Talk.lines.Count )
		{
			m_Talk.dialog = Dialog.OpenStory( m_Talk.lines[ m_Talk.index ], "BTN_OK", true );
			return;
		}

		SetRead( m_Talk.master.flag_no );
		m_Talk = null;
		ClientData.m_TalkDataTemp = null;
	}

	private void LoadReadFlags()
	{
		if( null != m_ReadFlags )
		{
			return;
		}
		m_ReadFlags = new HashSet<int>();
		string saved = PlayerPrefs.GetString( PREFS_READ_FLAGS, string.Empty );
		string[] parts = saved.Split( ',' );
		for( int i = 0; i < parts.Length; i++ )
		{
			int flag;
			if( int.TryParse( parts[i], out flag ) )
			{
				m_ReadFlags.Add( flag );
			}
		}
	}

	private void SetRead( int flagNo )
	{
		LoadReadFlags();
		if( !m_ReadFlags.Add( flagNo ) )
		{
			return;
		}
		StringBuilder sb = new StringBuilder();
		foreach( int flag in m_ReadFlags )
		{
			if( sb.Length > 0 )
			{
				sb.Append( ',' );
			}
			sb.Append( flag );
		}
		PlayerPrefs.SetString( PREFS_READ_FLAGS, sb.ToString() );
		PlayerPrefs.Save();
	}
}
