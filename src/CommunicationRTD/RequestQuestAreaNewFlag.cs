/*
 * Request carrying an array of area_id and byte flag pairs.
 */
using System;
using UnityEngine;

namespace CommunicationRTD
{
	[Serializable]
	public class RequestQuestAreaNewFlag : RequestCommon
	{
		public struct param
		{
			public uint area_id;
			public byte flag;
		}

		/// <summary>
		/// The constructor does not assign this, so it stays null until set.
		/// </summary>
		public param[] flags;

		public RequestQuestAreaNewFlag(int retryCount, string requestToken)
			: base(retryCount, requestToken)
		{
		}
	}
}
