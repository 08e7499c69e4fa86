/*
 * LevelCell holds one grid cell's state: its Way, decoded LevelCellData, grid position, and the
 * enemy and treasure currently on it. LevelCellData unpacks a single int into an attribute and
 * either an enemy unit ID or a treasure ID. SetLevelCellData resolves the enemy arrangement from
 * ClientData.m_EnemyArrange, hides it using the last enemy info list, then rolls a level. That
 * lookup reads IndexX and IndexY, so position must be set before cell data is applied.
 */
using UnityEngine;
/// <summary>
/// レベルごとのデータ
/// </summary>
[System.Serializable]
public class LevelCell
{
	public LevelCell()
	{
		SetLevelCellDefault();
	}

	public LevelCell( LevelCell cell )
	{
		SetLevelCell( cell );
	}
	
	public LevelCell( LevelCellData cell, int pos_x, int pos_y )
	{
		// Must run before SetLevelCellData, because the enemy info filter compares against IndexX
		// and IndexY.
		SetDummyCell( pos_x, pos_y );
		SetLevelCellData( cell );
	}

	///アンロードします
	public void UnLoad()
	{
		Arrange = null;
	}

	public void SetDummyCell(int pos_x,int pos_y)
	{
		Way.Clear();
		CellData.Clear();
		IndexX = pos_x;
		IndexY = pos_y;
	}

	public void SetLevelCell( LevelCell cell )
	{
		Way.Copy(cell.Way);
		CellData.Copy(cell.CellData);
		IndexX = cell.IndexX;
		IndexY = cell.IndexY;
	}

	public void SetLevelCellData( LevelCellData celldata )
	{
		CellData.Copy( celldata );
		
		// ゲーム復帰中は配置のみ設定する
		if( SaveDataManager.CheckGameRestoreActive() )
		{
			// In the restore path only Arrange is set; EnemyLevel and TreasureID are not derived
			// from the data here.
			EnemyID = 0;	// エネミーアルゴリズムをリセット
			TreasureID = 0; // Treasureアルゴリズムをリセット

			if(celldata.EnemyUnitID > 0 && ClientData.m_EnemyArrange.enemies.ContainsKey(celldata.EnemyUnitID))
			{
				Arrange = ClientData.m_EnemyArrange.enemies[celldata.EnemyUnitID];
			}
			else
			{
				Arrange = null;
			}
			
			return;	// 復帰中は以降の処理を行わない
		}
		
		/////////
		///-敵設定
		EnemyID = 0;
		if(celldata.EnemyUnitID > 0)
		{
			///-キー探し
			if(ClientData.m_EnemyArrange.enemies.ContainsKey(celldata.EnemyUnitID) == true)
			{
				///-エネミーデーター
				Arrange = ClientData.m_EnemyArrange.enemies[celldata.EnemyUnitID];
			}
			else
			{
				Debug.LogError(">EnemyID : " + celldata.EnemyUnitID.ToString() + " is not contain.");
				Arrange = null;
			}
			
			///-まよけ判別用
			if(ClientData.m_LastGetEnemyInfo != null)
			{
				///-セルとまよけ情報の比較
				bool enemyinfo = false;
				// The first entry with matching coordinates decides; when the info array exists
				// but has no match, the enemy is hidden too. A null array skips this filter
				// entirely.
				for(int j = 0 ; j < ClientData.m_LastGetEnemyInfo.Length; j++)
				{
					///- パネル情報
					CommunicationRTD.EnemyInfo info = ClientData.m_LastGetEnemyInfo[j];
					if(IndexX == info.x && IndexY == info.y)
					{
						enemyinfo = true;
						
						///- 表示/非表示
						if(info.flag == false)
						{
							Arrange = null;
						}
						break;
					}
				}
				
				///-見つからないなら発生しない
				if(enemyinfo == false)
				{
					Arrange = null;
				}
			}
			
			///-生成
			if(Arrange != null)
			{
				///-出現レベル
				int lv = 1;
				// The int overload of Random.Range excludes its upper bound, so the +1 makes
				// lv_max reachable, e.g. min 2, max 4 gives 2, 3 or 4. Only the equal case is
				// clamped to at least 1.
				if (Arrange.lv_max == Arrange.lv_min) {
					lv = Arrange.lv_max;
					if (lv < 1) {
						lv = 1;
					}
				} else {
					lv = UnityEngine.Random.Range (Arrange.lv_min, Arrange.lv_max + 1);
				}

				EnemyLevel = lv;
				EnemyID = Arrange.enemy_id;
			}
		}

		TreasureID = 0;
		// Treasure is copied whether or not an enemy was placed; zero or negative IDs leave it at
		// 0.
		if(celldata.TreasureID > 0)
		{
			TreasureID = celldata.TreasureID;
		}
	}

	public void SetLevelCellDefault()
	{
		Way.Clear();
		CellData.Clear();
		IndexX = 0;
		IndexY = 0;
	}

	//式を使って更新可かどうかを調べる
	public bool CanUpdate()
	{
		return Way.IsEmpty();
	}

	//エネミーをクリアさせる
	public void ClearEnemy()
	{
		EnemyID = 0;
	}

	//お宝をクリア
	public void ClearTreasure()
	{
		TreasureID = 0;
	}


	//お宝があるかどうかを調べる
	public bool ExistsTreasure()
	{
		return (TreasureID != 0 );
	}

	//置き換え
	public bool OverwriteExpBall( MasterDataRTD.EnemyArrange arrange )
	{
		// Refuses cells that already hold an enemy; EnemyLevel is left unchanged on success.
		if( EnemyID != 0 ){
			return false;
		}
		
		LevelCellData celldata = new LevelCellData();
		celldata.Copy( CellData );
		celldata.EnemyUnitID = arrange.enemy_id;
		Arrange = arrange;
		EnemyID = arrange.enemy_id;
		CellData = celldata;
		
		return true;
	}

	public PanelWay Way;
	public LevelCellData CellData;

	public int EnemyID;
	//セル情報
	public int IndexX;
	//セル情報
	public int IndexY;
	//宝箱
	public int TreasureID;

	public int EnemyLevel = 1;

	///キーメモ
	public MasterDataRTD.EnemyArrange Arrange;

	public bool mb_Alert;
};

/// <summary>
/// レベルのセルごとのデータ
/// </summary>
public struct LevelCellData
{
	/// <summary>マスが指定属性であるかを判定するために用いる種別</summary>
	public enum AttributeType : byte
	{
		AttributeTypeNone		= 0,				///< 属性なし
		AttributeTypeNormal		= AttributeTypeNone,	///< 通常マス(属性なし。ビット判定の比較用)
		AttributeTypeLight		= 1 << 0,			///< [bit]光属性
		AttributeTypeDark		= 1 << 1,			///< [bit]闇属性
		AttributeTypeFire		= 1 << 2,			///< [bit]火属性
		AttributeTypeWater		= 1 << 3,			///< [bit]水属性
		AttributeTypeBossStart	= 1 << 4				,///< [bit]ボスの開始マス
		AttributeTypeBoss		= 1 << 5				,///< [bit]ボスのマス
		AttributeTypeBossLine	= 1 << 6				,///< [bit]ボスラインのマス(データの属性7)
		/// <summary>
		/// Covers the four element bits Light to Water; the next value is their count.
		/// </summary>
		AttributeTypeCharacterMask = 15				,///< 属性のマスク
		AttributeTypeCharacterMaskBit = 4			,///< 属性の桁数
	}

	//属性
	public LevelCellData.AttributeType Attribute;
	//エネミー
	public int EnemyUnitID;
	//宝箱
	public int TreasureID;

	///コンストラクタ
	public LevelCellData( int dat )
	{
		//属性
		int num = 7 & (dat >> 5);
		// Bits 5 to 7 give 0 to 7; for example dat 69 gives (69 >> 5) & 7 = 2, so the attribute is
		// the cast of Util.GET_BIT(1).
		if(num > 0)
		{
			Attribute = (LevelCellData.AttributeType)(Util.GET_BIT( num-1 ));
		}
		else
		{
			Attribute = LevelCellData.AttributeType.AttributeTypeNone;
		}
		
		//まず、キャラ
		int tnum = (31 & dat);
		
		// The low five bits give 0 to 23 as an enemy unit ID (0 meaning none) or 24 to 31 as
		// treasure 1 to 8, e.g. 26 becomes treasure 3.
		if( tnum >= 24 )
		{
			//宝箱
			TreasureID = tnum - 23;
			EnemyUnitID = 0;
		}
		else
		{
			//エネミー
			EnemyUnitID = tnum;
			TreasureID = 0;
		}
	}
	
	/// <summary>メモリクリアやけど、いらないかも</summary>
	public void Clear()
	{
		Attribute = LevelCellData.AttributeType.AttributeTypeNone;
		EnemyUnitID = 0;
		TreasureID = 0;
	}

	/// <summary>LevelCellDataのコピー</summary>
	public void Copy( LevelCellData celldata )
	{
		// As a struct, assigning this replaces all three fields at once.
		this = celldata;
	}
}
