/*
 * Request adding one unsigned bit field to the retry count and token.
 */
using UnityEngine;

namespace CommunicationRTD
{
	public class RequestPostBonus : RequestCommon
	{
		public uint bit;
		public RequestPostBonus(int retryCount, string requestToken)
			: base(retryCount, requestToken)
		{
		}
	}
}
