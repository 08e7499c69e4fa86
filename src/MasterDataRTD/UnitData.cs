using System;

namespace MasterDataRTD
{
	/// <summary>
	/// One unit a player (or a friend or helper) owns: the server's fields plus, after
	/// SetMasterRecord, its master row, the skills for its level and its computed stats.
	/// </summary>
	[System.Serializable]
	public class UnitData
	{
		/// <summary>Accessory slots a unit has.</summary>
		public const int ACCESSORY_SLOT_NUM = 6;

		public ulong	instance_id;		// 個体ユニークID
		public uint		user_id;			// 所持ユーザーID
		public int		unit_id;			// ユニットID
		public int		member_id;			// パーティ位置(0:なし、1から)
		public int		level;				// レベル
		public int		total_exp;			// 累計経験値
		public int		attribute_exp;		// 属性経験値
		public int		bonus_limit;		// ボーナス上限
		public int		bonus_life;			// 生命力ボーナス
		public int		bonus_attack;		// 力ボーナス
		public int		bonus_heal;			// 回復ボーナス
		public int		favorite;			// お気に入り(1:あり)

		// クライアント側で設定する
		public bool		isHelper;			// ヘルパー・フレンドのユニットか
		public int		convertLifeToAtk;	// 生命力から力に変換された分
		public int		convertHealToAtk;	// 回復から力に変換された分
		public AccessoryData[]	accessories;	// 装備アクセサリー(6枠、空きはnull)

		public UnitMaster			master;		// ユニットマスター
		public PartySkillMaster		partySkill;	// レベルに応じたパーティスキル
		public ActiveSkillMaster	activeSkill;// レベルに応じたアクティブスキル
		public PanelSkillMaster		panelSkill;	// レベルに応じたパネルスキル
		public LimitSkillMaster		limitSkill;	// レベルに応じた奥義スキル

		public int		baseHP;				// アクセサリー抜きの生命力
		public int		baseAttack;			// アクセサリー抜きの力
		public int		baseHeal;			// アクセサリー抜きの回復
		public int		hp;					// 生命力
		public int		attack;				// 力
		public int		heal;				// 回復


		/// <summary>
		/// Looks up the master row for unit_id and the skills for the current level, then
		/// recomputes the stats: the master's level 1 value plus its growth for each level above
		/// 1, plus the bonus (base stats), plus what the equipped accessories add. With no master
		/// row for unit_id, master and the skills are null and the stats are 0.
		/// </summary>
		public void SetMasterRecord()
		{
			master = ClientData.GetUnitMasterRecord2( (uint)unit_id );
			if( master == null ){
				partySkill = null;
				activeSkill = null;
				panelSkill = null;
				limitSkill = null;
				baseHP = baseAttack = baseHeal = 0;
				hp = attack = heal = 0;
				return;
			}

			partySkill	= ClientData.GetPartySkillMaster( master, level );
			activeSkill	= ClientData.GetActiveSkillMaster( master, level );
			panelSkill	= ClientData.GetPanelSkillMaster( master, level );
			limitSkill	= ClientData.GetLimitSkillMaster( master, level );

			int grow = Math.Max( level - 1, 0 );
			baseHP		= master.life + master.up_life * grow + bonus_life;
			baseAttack	= master.attack + master.up_attack * grow + bonus_attack;
			baseHeal	= master.heal + master.up_heal * grow + bonus_heal;

			hp		= baseHP;
			attack	= baseAttack;
			heal	= baseHeal;
			if( accessories != null ){
				for( int i = 0; i < accessories.Length; i++ ){
					if( accessories[i] == null || accessories[i].master == null ){
						continue;
					}
					hp		+= accessories[i].master.life;
					attack	+= accessories[i].master.attack;
					heal	+= accessories[i].master.heal;
				}
			}
		}

		/// <summary>
		/// Sets the unit kind and level and resolves the master row and stats for them.
		/// </summary>
		public void SetLevelData( int unitId, int unitLevel )
		{
			unit_id = unitId;
			level = unitLevel;
			SetMasterRecord();
		}

		/// <summary>
		/// Fills the accessory slots from a friend's or helper's equipped accessory ids (0 or a
		/// missing id leaves the slot empty). Call SetMasterRecord afterwards to add their stats.
		/// </summary>
		public void SetFriendEquipAcceData( int[] equipAcce )
		{
			accessories = new AccessoryData[ACCESSORY_SLOT_NUM];
			if( equipAcce == null ){
				return;
			}
			for( int i = 0; i < equipAcce.Length && i < ACCESSORY_SLOT_NUM; i++ ){
				if( equipAcce[i] == 0 ){
					continue;
				}
				AccessoryMaster acceMaster = AccessoryMaster.Find( equipAcce[i] );
				if( acceMaster == null ){
					continue;
				}
				AccessoryData data = new AccessoryData();
				data.acce_id = equipAcce[i];
				data.master = acceMaster;
				accessories[i] = data;
			}
		}

		/// <summary>
		/// True when this unit is the leader of the active party.
		/// </summary>
		public bool IsLeader()
		{
			if( ClientData.m_PartyInfo == null || instance_id == 0 ){
				return false;
			}
			return instance_id == ClientData.m_PartyInfo.GetLeaderInstanceID();
		}

		/// <summary>
		/// Union (command) points the unit is worth: the master's mix times the square root of the
		/// level; unit 50000 is worth none.
		/// </summary>
		public int UnionPoint()
		{
			if( master == null || master.id == 50000 ){
				return 0;
			}
			return (int)( master.mix * Math.Sqrt( level ) );
		}

		/// <summary>
		/// Sum of the three bonus values.
		/// </summary>
		public int GetTotalBonus()
		{
			return bonus_life + bonus_attack + bonus_heal;
		}

		/// <summary>
		/// The most bonus the unit may hold in total.
		/// </summary>
		public int GetMaxBonus()
		{
			return bonus_limit;
		}

		/// <summary>
		/// Name and description of the party skill for the current level; empty strings if none.
		/// </summary>
		public void GetPartySkillNameDesc( ref string name, ref string detail )
		{
			name = ( partySkill != null ) ? partySkill.name : string.Empty;
			detail = ( partySkill != null ) ? partySkill.text : string.Empty;
		}

		/// <summary>
		/// Name and description of the active skill for the current level; empty strings if none.
		/// </summary>
		public void GetActiveSkillNameDesc( ref string name, ref string detail )
		{
			name = ( activeSkill != null ) ? activeSkill.name : string.Empty;
			detail = ( activeSkill != null ) ? activeSkill.text : string.Empty;
		}

		/// <summary>
		/// Name and description of the panel skill for the current level; empty strings if none.
		/// </summary>
		public void GetPanelSkillNameDesc( ref string name, ref string detail )
		{
			name = ( panelSkill != null ) ? panelSkill.name : string.Empty;
			detail = ( panelSkill != null ) ? panelSkill.text : string.Empty;
		}

		/// <summary>
		/// Name and description of the limit skill for the current level; empty strings if none.
		/// </summary>
		public void GetLimitSkillNameDesc( ref string name, ref string detail )
		{
			name = ( limitSkill != null ) ? limitSkill.name : string.Empty;
			detail = ( limitSkill != null ) ? limitSkill.text : string.Empty;
		}

		/// <summary>
		/// Soul the active skill costs; 0 without one.
		/// </summary>
		public int GetActiveSkillSoul()
		{
			return ( activeSkill != null ) ? activeSkill.soul : 0;
		}
	}


	/// <summary>
	/// A flag kept per owned unit (new, favourite), keyed by the unit's instance id.
	/// </summary>
	[System.Serializable]
	public class UnitFlag
	{
		public ulong	instance_id;	// 個体ユニークID
		public bool		flag;			// フラグ

		public UnitFlag()
		{
		}

		public UnitFlag( ulong instanceId, bool value )
		{
			instance_id = instanceId;
			flag = value;
		}
	}
}
