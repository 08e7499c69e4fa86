/*
 * Pairs a field-less request with its response, whose result holds an array of per-unit entries
 * giving id, status and level as unsigned ints.
 */
using UnityEngine;
using System;

namespace CommunicationRTD
{
	[Serializable]
	public class RequestGetUnitCollectionFlags : RequestCommon
	{
		public RequestGetUnitCollectionFlags(int retryCount, string requestToken)
			: base(retryCount, requestToken)
		{
		}
	}

	[Serializable]
	public class ResponseGetUnitCollectionFlags : ResponseCommon
	{
		public struct Result
		{
			public struct UnitCollection
			{
				public uint unit_id;
				public uint status;
				public uint level;

			}
			public UnitCollection[] unit_collection;

		}
		/// <summary>
		/// Result is a struct, so this field is never null, though unit_collection inside it can
		/// be.
		/// </summary>
		public Result result;

	}
}
