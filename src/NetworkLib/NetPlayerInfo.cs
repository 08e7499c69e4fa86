using System.Collections;

namespace NetworkLib
{
	/// <summary>
	/// A copy of one Photon player taken when the player list changes: its actor id, name and
	/// custom properties, with the player object it came from.
	/// </summary>
	public class NetPlayerInfo
	{
		private PhotonDummy.PhotonPlayer	m_PhotonPlayer	= null;
		private int							m_ActorId		= NetworkUtil.UNDEFINED_ACTOR_ID;
		private string						m_Name			= string.Empty;
		private Hashtable					m_Properties	= null;

		public PhotonDummy.PhotonPlayer photonPlayer
		{
			get { return m_PhotonPlayer; }
		}

		public int actorId
		{
			get { return m_ActorId; }
		}

		public string name
		{
			get { return m_Name; }
		}

		public void Setup( PhotonDummy.PhotonPlayer player )
		{
			m_PhotonPlayer	= player;
			m_Properties	= new Hashtable();
			if( player == null )
			{
				m_ActorId	= NetworkUtil.UNDEFINED_ACTOR_ID;
				m_Name		= string.Empty;
				return;
			}
			m_ActorId	= player.ID;
			m_Name		= ( player.name == null ) ? string.Empty : player.name;
			PhotonDummy.Extensions.Merge( m_Properties, player.customProperties );
		}

		/// <summary>
		/// The value of one custom property, or null when the player has none under that key.
		/// </summary>
		public object GetProperty( string key )
		{
			if( m_Properties == null || key == null || m_Properties.ContainsKey( key ) == false )
			{
				return null;
			}
			return m_Properties[key];
		}

		public void Release()
		{
			m_PhotonPlayer	= null;
			if( m_Properties != null )
			{
				m_Properties.Clear();
				m_Properties	= null;
			}
		}
	}
}
