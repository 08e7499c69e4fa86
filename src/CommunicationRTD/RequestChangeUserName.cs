/*
 * Request payload holding user_name; retry count and token go to RequestCommon.
 */
using UnityEngine;

namespace CommunicationRTD
{
	public class RequestChangeUserName : RequestCommon
	{
		public string user_name;

		public RequestChangeUserName(int retryCount, string requestToken)
			: base(retryCount, requestToken)
		{
		}
	}
}
