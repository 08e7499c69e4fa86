using System.Collections;

namespace NetworkLib
{
	/// <summary>
	/// A copy of one Photon room taken when the room list or the current room changes: its name,
	/// player counts and custom properties.
	/// </summary>
	public class RoomInfoCustom
	{
		private string		m_Name				= string.Empty;
		private int			m_PlayerCount		= 0;
		private int			m_MaxPlayerCount	= 0;
		private Hashtable	m_Properties		= null;

		public string name
		{
			get { return m_Name; }
		}

		public int playerCount
		{
			get { return m_PlayerCount; }
		}

		public int maxPlayerCount
		{
			get { return m_MaxPlayerCount; }
		}

		public void Setup( PhotonDummy.RoomInfo room )
		{
			m_Properties	= new Hashtable();
			if( room == null )
			{
				return;
			}
			m_Name				= ( room.name == null ) ? string.Empty : room.name;
			m_PlayerCount		= room.playerCount;
			m_MaxPlayerCount	= room.maxPlayers;
			PhotonDummy.Extensions.Merge( m_Properties, room.customProperties );
		}

		/// <summary>
		/// The room the player is in keeps its own name, counts and open flags apart from RoomInfo's,
		/// so they are read from the Room itself.
		/// </summary>
		public void Setup( PhotonDummy.Room room )
		{
			m_Properties	= new Hashtable();
			if( room == null )
			{
				return;
			}
			m_Name				= ( room.name == null ) ? string.Empty : room.name;
			m_PlayerCount		= room.playerCount;
			m_MaxPlayerCount	= room.maxPlayers;
			PhotonDummy.Extensions.Merge( m_Properties, room.customProperties );
		}

		/// <summary>
		/// The value of one custom property, or null when the room has none under that key.
		/// </summary>
		public object GetProperty( string key )
		{
			if( m_Properties == null || key == null || m_Properties.ContainsKey( key ) == false )
			{
				return null;
			}
			return m_Properties[key];
		}

		/// <summary>
		/// Adds every property to dst, overwriting keys it already has; a null dst gets a new table.
		/// </summary>
		public void CopyHashtableTo( ref Hashtable dst )
		{
			if( dst == null )
			{
				dst = new Hashtable();
			}
			PhotonDummy.Extensions.Merge( dst, m_Properties );
		}

		public void Release()
		{
			if( m_Properties != null )
			{
				m_Properties.Clear();
				m_Properties	= null;
			}
		}
	}
}
