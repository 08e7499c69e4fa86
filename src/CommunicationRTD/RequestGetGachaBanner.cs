/*
 * Serializable request with no fields of its own; only retry count and token reach RequestCommon.
 */
using UnityEngine;
using System;

namespace CommunicationRTD
{
	[Serializable]
	public class RequestGetGachaBanner : RequestCommon
	{
		public RequestGetGachaBanner(int retryCount, string requestToken)
			: base(retryCount, requestToken)
		{
		}
	}
}
