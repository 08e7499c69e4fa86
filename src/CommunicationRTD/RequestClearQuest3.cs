using System;

namespace CommunicationRTD
{
	/// <summary>
	/// The quest-clear report: the quest cleared and the ids of its challenges the play met. MultiChatInfo is its record of one chat sent in a
	/// multiplay quest (ClientData.m_MultiKpi_Chat collects them).
	/// </summary>
	[Serializable]
	public class RequestClearQuest3 : RequestCommon
	{
		public int	quest_id;
		public int[]	challenge_id;

		[Serializable]
		public class MultiChatInfo
		{
		}

		public RequestClearQuest3( int retryCount, string requestToken )
			: base( retryCount, requestToken )
		{
		}
	}

	/// <summary>The cleared quest's reward (exp and money) and the player's status with it.</summary>
	public class ResponseClearQuest3 : ResponseCommon
	{
		public struct Result
		{
			public uint				get_exp;
			public uint				get_money;
			public ComPlayerData	player;
		}

		public Result result;
	}
}
