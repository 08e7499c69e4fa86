namespace MasterDataRTD
{
	/// <summary>
	/// One row of the spirits tree master: a tree level and the exp it takes.
	/// </summary>
	[System.Serializable]
	public class SpiritsTreeMaster
	{
		public ushort	level;				// 樹のレベル
		public uint		exp;				// 必要経験値
	}

	/// <summary>
	/// One row of the spirits nuts master: a kind of fruit the tree bears.
	/// </summary>
	[System.Serializable]
	public class SpiritsNutsMaster
	{
		public uint		nuts_id;			// 実ID
		public string	name;				// 名前
	}

	/// <summary>
	/// One row of the spirits nuts position master: a place on the tree where a fruit hangs.
	/// </summary>
	[System.Serializable]
	public class SpiritsNutsPositionMaster
	{
		public int		pos_id;				// 位置ID
		public float	x;					// X
		public float	y;					// Y
	}

	/// <summary>
	/// One row of the spirits nuts queue master: the fruit at one place of the fixed order in which
	/// fruits grow.
	/// </summary>
	[System.Serializable]
	public class SpiritsNutsQueueMaster
	{
		public uint		nuts_id;			// 実ID
	}

	/// <summary>
	/// One row of the spirits add master: at a tree level, how many spirits can live on it.
	/// </summary>
	[System.Serializable]
	public class SpiritsAddMaster
	{
		public ushort	level;				// 樹のレベル
		public int		max;				// 精霊の最大数
	}

	/// <summary>
	/// One row of the spirits collection master: a unit that can be a spirit of the tree.
	/// </summary>
	[System.Serializable]
	public class SpiritsCollectionMaster
	{
		public uint		unit_id;			// ユニットID
	}

	/// <summary>
	/// One row of the spirits action master: an action a spirit can do.
	/// </summary>
	[System.Serializable]
	public class SpiritsActionMaster
	{
		public uint		action_id;			// 行動ID
		public string	name;				// 名前
	}

	/// <summary>
	/// One row of the spirits (chibi) position master: a place a spirit can stand.
	/// </summary>
	[System.Serializable]
	public class SpiritsPositionMaster
	{
		public int		pos_id;				// 位置ID
		public float	x;					// X
		public float	y;					// Y
	}

	/// <summary>
	/// One row of the spirits parameter master: the range of a spirit parameter (min to max,
	/// inclusive) a row covers.
	/// </summary>
	[System.Serializable]
	public class SpiritsParamMaster
	{
		public ushort	min;				// 下限
		public ushort	max;				// 上限
	}

	/// <summary>
	/// Fruit put on the tree: which fruit, how many and where.
	/// </summary>
	[System.Serializable]
	public class SpiritsPutNuts
	{
		public uint		nuts_id;			// 実ID
		public int		num;				// 個数
		public int		pos_id;				// 位置ID
	}
}
