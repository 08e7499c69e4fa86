namespace MasterDataRTD
{
	/// <summary>
	/// One row of the multiplay quest master: a multiplay quest, the exp a footprint gives and
	/// the medals (contribution conditions) it can award.
	/// </summary>
	[System.Serializable]
	public class MultiQuestMaster
	{
		public uint		id;					// マルチクエストID
		public string	name;				// 名前
		public int		footprint_exp;		// 足跡の経験値
		public uint[]	medals;				// メダル(格付けステータスID)

		/// <summary>
		/// Ids of the medals this quest can award, without the unused (0) entries.
		/// </summary>
		public uint[] GetMedals()
		{
			if( medals == null ){
				return new uint[0];
			}
			System.Collections.Generic.List<uint> list = new System.Collections.Generic.List<uint>( medals.Length );
			for( int i = 0; i < medals.Length; i++ ){
				if( medals[i] != 0 ){
					list.Add( medals[i] );
				}
			}
			return list.ToArray();
		}
	}

	/// <summary>
	/// One row of the multiplay contribution master: a medal's condition type and parameters,
	/// the points it is worth and its texts.
	/// </summary>
	[System.Serializable]
	public class MultiContributionMaster
	{
		public uint		id;					// 格付けステータスID
		public int		type;				// 条件の種類
		public uint		param_0;			// パラメータ0
		public uint		param_1;			// パラメータ1
		public int		point;				// ポイント
		public string	text;				// 条件の説明
		public string	cutin_text;			// 獲得時のカットインテキスト
	}

	/// <summary>
	/// One row of the multiplay reward master: the reward for a contribution rank.
	/// </summary>
	[System.Serializable]
	public class MultiRewardMaster
	{
		public uint		id;					// 報酬ID
		public int		point;				// 必要ポイント
		public int		present_type;		// 報酬の種類
		public int		present_param;		// 報酬のパラメータ
	}
}
