/*
 * Serializable request carrying an array of 64-bit unsigned unit instance ids, each paired with an
 * int flag.
 */
using System;
using UnityEngine;

namespace CommunicationRTD
{
	[Serializable]
	public class RequestSaveUnitFavoriteFlags : RequestCommon
	{
		/// <summary>
		/// Marked Serializable so its fields are included when the enclosing request is serialized.
		/// </summary>
		[Serializable]
		public struct UnitInstanceFavoriteInfo
		{
			public ulong instance_id;
			public int flag;
		}

		public UnitInstanceFavoriteInfo[] flags;

		public RequestSaveUnitFavoriteFlags(int retryCount, string requestToken)
			: base(retryCount, requestToken)
		{
		}
	}
}
