namespace CommunicationRTD
{
	/// <summary>
	/// A request of the Yorishiro tree. Each call fills its own fields: the fruit picked (GetNuts),
	/// the spirit to add (AddSpirits), the spirit and its new unit (ConvertSpirits), the spirit
	/// and its action (SpiritsCommand), the spirit to dismiss (SpiritsDead).
	/// </summary>
	public class RequestYorishiroTree : RequestCommon
	{
		public MasterDataRTD.SpiritsPutNuts[]	get_nuts;			// 収穫した実
		public uint								spirits_add_id;		// 追加するチビ城主
		public ulong							instance_id;		// 対象のチビ城主
		public uint								unit_id;			// 転職先ユニットID
		public uint								action_id;			// 指示する行動ID

		public RequestYorishiroTree(int retryCount, string requestToken)
			: base(retryCount, requestToken)
		{
		}
	}

	/// <summary>
	/// Every tree answer: the tree as the server keeps it after the request, and the spirit a
	/// request added or converted.
	/// </summary>
	public class ResponseYorishiroTree : ResponseCommon
	{
		public struct Result
		{
			public ushort							tree_level;
			public uint								tree_exp;
			public uint								nuts_queue_index;
			public MasterDataRTD.SpiritsPutNuts[]	put_nuts;					// 樹に生っている実
			public MasterDataRTD.SpiritsPutNuts[]	have_nuts;					// 所持している実(pos_idは使わない)
			public MasterDataRTD.Spirits[]			spirits;
			public ulong							add_spirits_instance_id;	// 追加したチビ城主
			public uint								convert_unit_id;			// 転職後のユニットID
		}

		public Result result;
	}
}
