using System;

namespace CommunicationRTD
{
	/// <summary>
	/// A master download answer whose rows are of type T, for the tables that have no named
	/// response class: each result entry names its table, hash and whether it changed.
	/// </summary>
	[Serializable]
	public class ResponseGetMaster<T> : ResponseGetMaster
	{
		[Serializable]
		public class MasterData
		{
			public int		type;
			public string	hash;
			public bool		changed;
			public T[]		data_list;
		}

		public MasterData[] result;
	}
}
