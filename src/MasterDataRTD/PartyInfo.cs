namespace MasterDataRTD
{
	/// <summary>
	/// The player's saved parties: each party lists unit instance ids by slot (0 is an empty
	/// slot, slot 0 is the leader), and active_party says which party is in use.
	/// </summary>
	[System.Serializable]
	public class PartyInfo
	{
		/// <summary>
		/// One party: unit instance ids by slot.
		/// </summary>
		[System.Serializable]
		public class Party
		{
			public ulong[]	instanceIds;	// 枠ごとのユニット個体ID
		}

		public int		active_party;		// 使用中のパーティ番号
		public Party[]	party;				// パーティ一覧


		/// <summary>
		/// Index of the party in use.
		/// </summary>
		public int ActivePartyNum()
		{
			return active_party;
		}

		/// <summary>
		/// Instance id in a slot of a party; 0 when the party or slot does not exist.
		/// </summary>
		public ulong GetInstanceID( int party_num, int member_num )
		{
			if( party == null || party_num < 0 || party_num >= party.Length || party[party_num] == null ){
				return 0;
			}
			ulong[] ids = party[party_num].instanceIds;
			if( ids == null || member_num < 0 || member_num >= ids.Length ){
				return 0;
			}
			return ids[member_num];
		}

		/// <summary>
		/// Instance id of the active party's leader (its first slot).
		/// </summary>
		public ulong GetLeaderInstanceID()
		{
			return GetInstanceID( active_party, 0 );
		}

		/// <summary>
		/// Slot index of a unit in the active party, or -1 when it is not in it.
		/// </summary>
		public int GetActivePartyMemberID( ulong instance_id )
		{
			if( instance_id == 0 || party == null || active_party < 0 || active_party >= party.Length || party[active_party] == null ){
				return -1;
			}
			ulong[] ids = party[active_party].instanceIds;
			if( ids == null ){
				return -1;
			}
			for( int i = 0; i < ids.Length; i++ ){
				if( ids[i] == instance_id ){
					return i;
				}
			}
			return -1;
		}
	}
}
