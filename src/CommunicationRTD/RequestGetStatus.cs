/*
 * Request with no fields of its own; the constructor only forwards retry count and token.
 */
using UnityEngine;

namespace CommunicationRTD
{
	public class RequestGetStatus : RequestCommon
	{
		public RequestGetStatus(int retryCount, string requestToken)
			: base(retryCount, requestToken)
		{
		}
	}
}
