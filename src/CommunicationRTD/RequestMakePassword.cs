/*
 * Request without fields of its own; constructor just forwards retry count and token.
 */
using UnityEngine;

namespace CommunicationRTD
{
	public class RequestMakePassword : RequestCommon
	{
		public RequestMakePassword(int retryCount, string requestToken)
			: base(retryCount, requestToken)
		{
		}
	}
}
