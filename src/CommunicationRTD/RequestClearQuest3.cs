using System;

namespace CommunicationRTD
{
	/// <summary>
	/// The quest-clear report; MultiChatInfo is its record of one chat sent in a multiplay quest
	/// (ClientData.m_MultiKpi_Chat collects them). Declares no fields of its own yet, so only the
	/// RequestCommon data goes out.
	/// </summary>
	[Serializable]
	public class RequestClearQuest3 : RequestCommon
	{
		[Serializable]
		public class MultiChatInfo
		{
		}

		public RequestClearQuest3( int retryCount, string requestToken )
			: base( retryCount, requestToken )
		{
		}
	}
}
