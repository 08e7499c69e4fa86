namespace MasterDataRTD
{
	/// <summary>
	/// One spirit (chibi lord) living on the player's Yorishiro tree, as the server sends it: which
	/// unit it is, where it stands, the action it was told to do, its parameter and whether it has
	/// been dismissed (a dismissed spirit stays as a grave until it is touched).
	/// </summary>
	[System.Serializable]
	public class Spirits
	{
		public ulong	instance_id;		// インスタンスID
		public uint		unit_id;			// ユニットID (SpiritsCollectionMaster)
		public int		pos_id;				// 位置ID (チビ城主の位置表)
		public uint		action_id;			// 指示中の行動ID (SpiritsActionMaster, 0: 指示なし)
		public ushort	param;				// パラメータ (SpiritsParamMaster の範囲)
		public bool		is_dead;			// 解雇済み (墓石)
	}
}
