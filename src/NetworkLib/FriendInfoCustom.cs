namespace NetworkLib
{
	/// <summary>
	/// A copy of one friend from a Photon friend search: whether the friend is in a room, and which.
	/// </summary>
	public class FriendInfoCustom
	{
		private bool	m_IsInRoom	= false;
		private string	m_RoomName	= string.Empty;

		public bool isInRoom
		{
			get { return m_IsInRoom; }
		}

		public string roomName
		{
			get { return m_RoomName; }
		}

		public void Setup( PhotonDummy.FriendInfo friend )
		{
			if( friend == null )
			{
				m_IsInRoom	= false;
				m_RoomName	= string.Empty;
				return;
			}
			m_IsInRoom	= friend.IsInRoom;
			m_RoomName	= ( friend.Room == null ) ? string.Empty : friend.Room;
		}

		public void Release()
		{
			m_IsInRoom	= false;
			m_RoomName	= string.Empty;
		}
	}
}
