/*
 * Computes per-unit values from a unit master record and a level: leadership points, upgrade gold,
 * evolution points and sale money. Each of these returns 0 when the master is null. The class also
 * declares public stream writers, write counters and a list of rarity, growth and level-cap
 * triples, and Update only runs the BaseUpdate check.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// 計算用クライアントデータの作成
/// クライアント計算と監査サーバーの計算が合っているかの確認の為のデータ
/// </summary>
public class ClientCalcExpWriter : UIBase
{
	public MasterDataRTD.UnitMaster[] m_UnitMaster;
	public Dialog m_ErrorDialog;

	//ファイル内容を書き込む為のカウントと終了カウント
	public int Count;
	public int FileEndData;

	public int WriteFileNow;
	public int WriteFileMax;

	public StreamWriter writer;
	public StreamWriter uniquewriter;

	//レアリティ、成長、lvMaxの重複をなくす
	public struct DataLog
	{
		public int rare;
		public int grow;
		public int lvMax;		
	}

	public List<DataLog> UniqueLog;

	public static readonly int ONE_FILE_DATA_NUM = 50;

	public int UniqueCount;

	protected override void Start ()
	{
		base.Start();
	}

	protected void Update()
	{
		if( !BaseUpdate() )
			return;
	}

	/// <summary>
	/// 統率点の計算をする
	/// </summary>
	public int GetUnionPoint(MasterDataRTD.UnitMaster master, int nowlv)
	{
		if(master == null)
		{
			return 0;
		}

		//統率計算式
		int point = 0;

		if (master.id == 50000) { 
			point = 0;
		} else {
			// Square-root growth truncated to int, e.g. mix 10 at level 5 gives 10 × 2.236 =
			// 22.36, which becomes 22.
			point = (int)(master.mix * Mathf.Pow (nowlv, 0.5f));
		}
								
		return point;
	}

	/// <summary>
	/// ユニット強化　Goldの計算をする
	/// </summary>
	/// <returns>必要なGold</returns>
	public int GetUnionGold(MasterDataRTD.UnitMaster master, int nowlv)
	{
		if (master == null) {
			return 0;
		}
		// Linear in level, e.g. cost 50 at level 10 gives 500.
		return nowlv * master.cost;
	}

	/// <summary>
	/// ユニット強化　進化　親ユニットのシリアルになるときの計算
	/// </summary>
	/// <returns>進化ポイント</returns>
	/// <param name="master">Master.</param>
	/// <param name="nowlv">Nowlv.</param>
	public int GetUnitEvoPoint(MasterDataRTD.UnitMaster master, int nowlv)
	{
		if(master == null)
		{
			return 0;
		}
		int point = 0;
		int maxpt = master.set_pt;
		// Level 1 yields exactly set_pt and each further level adds sqrt(set_pt), e.g. set_pt 100
		// at level 3 gives 2 × 10 + 100 = 120.
		point = (int)((nowlv - 1) * Mathf.Pow(maxpt, 0.5f) + maxpt);
		return point;
	}

	/// <summary>
	/// 売却・枠拡張のときに得られるお金を計算する
	/// </summary>
	/// <returns>The union sell.</returns>
	/// <param name="master">売却するユニットのマスター</param>
	/// <param name="nowlv">売却するユニットのレベル. </param>
	public int GetUnitSell(MasterDataRTD.UnitMaster master, int nowlv)
	{
		if(master == null)
		{
			return 0;
		}
		return master.sale * nowlv;
	}
}
