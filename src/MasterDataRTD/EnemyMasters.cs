using System.Collections.Generic;

namespace MasterDataRTD
{
	/// <summary>
	/// One row of the enemy unit master: the enemy's look, stats, growth, rewards and the logic
	/// group that drives its attacks.
	/// </summary>
	[System.Serializable]
	public class EnemyUnitMaster
	{
		public int		id;				// 敵ID
		public string	name;			// 名前
		public string	model;			// プレハブ名
		public string	texture;		// テクスチャ名("na"でなし)
		public int		icon;			// アイコン番号
		public int		flag;			// 種族フラグ(龍1 盾2 魔4 天8)
		public int		life;			// 生命力
		public int		attack;			// 攻撃力
		public int		defense;		// 防御力
		public int		turn;			// 攻撃までのターン数
		public int		soul_pt;		// 魂
		public int		gold_pt;		// お金
		public int		attribute;		// 属性
		public int		shadow;			// 影(1:あり)
		public int		type;			// 敵の種類
		public int		up;				// 強化できるか
		public int		up_life;		// 生命力成長率
		public int		up_attack;		// 攻撃成長率
		public int		up_defense;		// 防御成長率
		public int		ui;				// UIの表示範囲
		public int		chara_kind;		// モーションの種類
		public int		chara_symbol;	// 図鑑シンボル
		public int		chara_flag_no;	// 図鑑フラグ番号
		public int		atk_ef_id;		// 攻撃エフェクトID
		public uint		logic_group_id;	// 行動ロジックグループID
	}

	/// <summary>
	/// One row of the enemy table master: which enemies a quest's map places, at what levels,
	/// and the bosses of a boss rush.
	/// </summary>
	[System.Serializable]
	public class EnemyTableMaster
	{
		public int					id;			// テーブルID
		public EnemyArrange[]		enemies;	// 配置される敵
		public BossRushArrange[]	boss_list;	// ボスラッシュのボス
	}

	/// <summary>
	/// An enemy placed on the map: its id, the level range it appears at, and (client side) its
	/// enemy data.
	/// </summary>
	[System.Serializable]
	public class EnemyArrange
	{
		public int			enemy_id;	// 敵ID
		public int			lv_min;		// 出現レベル下限
		public int			lv_max;		// 出現レベル上限
		[System.NonSerialized]
		public EnemyData	enemyData;	// 敵データ
	}

	/// <summary>
	/// A boss of a boss rush: its id, level and (client side) its enemy data.
	/// </summary>
	[System.Serializable]
	public class BossRushArrange
	{
		public int			enemy_id;	// 敵ID
		public int			level;		// レベル
		[System.NonSerialized]
		public EnemyData	enemyData;	// 敵データ
	}

	/// <summary>
	/// The enemies of the quest being played: placed enemies by enemy id, and the boss rush list.
	/// Built from an enemy table, taking each enemy's data from ClientData.GetEnemyData.
	/// </summary>
	public class EnemyArrangeTable
	{
		public Dictionary<int, EnemyArrange>	enemies = new Dictionary<int, EnemyArrange>();
		public List<BossRushArrange>			bossList = new List<BossRushArrange>();

		public EnemyArrangeTable()
		{
		}

		public EnemyArrangeTable( EnemyTableMaster table )
		{
			if( table == null ){
				return;
			}
			if( table.enemies != null ){
				for( int i = 0; i < table.enemies.Length; i++ ){
					EnemyArrange arrange = table.enemies[i];
					if( arrange == null || enemies.ContainsKey( arrange.enemy_id ) ){
						continue;
					}
					arrange.enemyData = ClientData.GetEnemyData( arrange.enemy_id );
					enemies.Add( arrange.enemy_id, arrange );
				}
			}
			if( table.boss_list != null ){
				for( int i = 0; i < table.boss_list.Length; i++ ){
					BossRushArrange boss = table.boss_list[i];
					if( boss == null ){
						continue;
					}
					boss.enemyData = ClientData.GetEnemyData( boss.enemy_id );
					bossList.Add( boss );
				}
			}
		}
	}
}
