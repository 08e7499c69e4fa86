namespace MasterDataRTD
{
	/// <summary>
	/// One row of the accessory master: its name, description and the stats it adds to the unit
	/// wearing it.
	/// </summary>
	[System.Serializable]
	public class AccessoryMaster
	{
		public int		id;			// アクセサリーID
		public string	name;		// 名前
		public string	detail;		// 説明
		public int		life;		// 生命力加算
		public int		attack;		// 力加算
		public int		heal;		// 回復加算

		/// <summary>
		/// Icon sprite name: "AI" followed by the id.
		/// </summary>
		public string GetAcceIconName()
		{
			return "AI" + id;
		}

		/// <summary>
		/// Row of ClientData.m_AccessoryMaster with this id, or null.
		/// </summary>
		public static AccessoryMaster Find( int id )
		{
			AccessoryMaster[] masters = ClientData.m_AccessoryMaster;
			if( masters == null ){
				return null;
			}
			for( int i = 0; i < masters.Length; i++ ){
				if( masters[i] != null && masters[i].id == id ){
					return masters[i];
				}
			}
			return null;
		}
	}

	/// <summary>
	/// An accessory held or worn: its id and master row.
	/// </summary>
	[System.Serializable]
	public class AccessoryData
	{
		public int				acce_id;	// アクセサリーID
		public AccessoryMaster	master;		// アクセサリーマスター
	}
}
