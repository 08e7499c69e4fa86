/*
 * Request carrying an array of quest_id and flag pairs, both signed ints rather than uint.
 */
using UnityEngine;

namespace CommunicationRTD
{
	public partial class RequestSaveQuestNewFlags : RequestCommon
	{
		public struct QuestNewFlagsInfo
		{
			public int quest_id;
			public int flag;
		}

		/// <summary>
		/// The constructor does not assign this, so it stays null until set.
		/// </summary>
		public QuestNewFlagsInfo[] flags;

		public RequestSaveQuestNewFlags(int retryCount, string requestToken)
			: base(retryCount, requestToken)
		{
		}
	}
}
