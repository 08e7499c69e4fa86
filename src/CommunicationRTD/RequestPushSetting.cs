/*
 * Serializable request carrying an int enable_flag beside RequestCommon's retry count and token.
 */
using System;
using UnityEngine;

namespace CommunicationRTD
{
	[Serializable]
	public class RequestPushSetting : RequestCommon
	{
		public int enable_flag;

		public RequestPushSetting(int retryCount, string requestToken)
			: base(retryCount, requestToken)
		{
		}
	}
}
