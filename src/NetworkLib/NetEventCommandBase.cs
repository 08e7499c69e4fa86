namespace NetworkLib
{
	/// <summary>
	/// One network event: its type id, its payload as int, byte and string arrays, and the actor id
	/// of the player who sent it, which NetEventManagerBase sets when the event arrives.
	/// </summary>
	public class NetEventCommandBase
	{
		public int			m_EventType		= 0;
		public int[]		m_IntData		= null;
		public byte[]		m_ByteData		= null;
		public string[]		m_StrData		= null;

		private int			m_SenderActorId	= NetworkUtil.UNDEFINED_ACTOR_ID;

		public int senderActorId
		{
			get { return m_SenderActorId; }
		}

		public NetEventCommandBase()
		{
		}

		/// <summary>
		/// Takes the arrays as they are, without copying, as they arrived from the network.
		/// </summary>
		public void SetParams( int evType, int[] intData, byte[] byteData, string[] strData )
		{
			m_EventType	= evType;
			m_IntData	= intData;
			m_ByteData	= byteData;
			m_StrData	= strData;
		}

		public void SetSenderActorId( int actorId )
		{
			m_SenderActorId	= actorId;
		}
	}
}
