/*
 * Request carrying an array of field_id and byte flag pairs.
 */
using System;
using UnityEngine;

namespace CommunicationRTD
{
	[Serializable]
	public class RequestQuestFieldNewFlag : RequestCommon
	{
		public struct param
		{
			public uint field_id;
			public byte flag;
		}

		/// <summary>
		/// The constructor does not assign this, so it stays null until set.
		/// </summary>
		public param[] flags;

		public RequestQuestFieldNewFlag(int retryCount, string requestToken)
			: base(retryCount, requestToken)
		{
		}
	}
}
