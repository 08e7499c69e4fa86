/*
 * Chooses which logic group entry drives an enemy's attack logics and swaps those logics in when a
 * trigger condition is met. Setup stores the entry array and the enemy's life. Execute asks
 * CheckTrigger for the last entry that matches a battle-start or life-threshold condition. It then
 * clears the enemy's AtkLogicManager, rebuilds it from that entry's actions and records the entry
 * index. Restore rebuilds the same way from a saved index, and the heal index blocks a return to
 * any entry at or before one that carried a LIFE_HEAL action.
 */
using UnityEngine;

using MasterDataRTD;
using EnemyAttackLogicManager;

public class EnemyAttackLogicTrigger {
	public enum eTriggerType {
		UNDEFINED,
		BATTLE_START,		//	戦闘開始時.
		LIFE_REDUCE,		//	HPが指定の割合を下回った時.
		MAX,
	}

	private	const	int						INDEX_UNDEFINED		= -1;	//	インデックスの未定義値.

	private	MasterDataRTD.LogicGroupData	m_Data;			//	敵行動管理クラス.
	private	MasterDataRTD.LogicData[]		m_DataArray;
	private	Enemy							m_Enemy;		//	敵インスタンス.
	/// <summary>
	/// Life seen at the previous life-threshold check, so that a threshold fires only in the call
	/// where life crosses it.
	/// </summary>
	private	int								m_EnemyLifePrev;//	前回の敵ライフ.
	//	敵攻撃ロジック実行時に、どのようなコメントを喋るか
	private	CommentManager.Message_Name[]	m_CommentTable =
	{
		  CommentManager.Message_Name.LAST_QUEST_MSG_1
		, CommentManager.Message_Name.LAST_QUEST_MSG_2
		, CommentManager.Message_Name.LAST_QUEST_MSG_3
		, CommentManager.Message_Name.LAST_QUEST_MSG_4
		, CommentManager.Message_Name.LAST_QUEST_MSG_5
		, CommentManager.Message_Name.LAST_QUEST_MSG_6
		, CommentManager.Message_Name.LAST_QUEST_MSG_7
		, CommentManager.Message_Name.LAST_QUEST_MSG_8
	};
	/// <summary>
	/// -1 until an entry has been applied.
	/// </summary>
	private	int								m_LogicDataIndex	= INDEX_UNDEFINED;			// 現在のロジックのデータインデックス.
	/// <summary>
	/// Index of the last applied entry that contains a LIFE_HEAL action, or -1 when there is none.
	/// </summary>
	private	int								m_HealLogicDataIndex= INDEX_UNDEFINED;			// 発火したヒール効果ロジックのインデックス.

	public	int		HealLogicDataIndex {
		get {
			return this.m_HealLogicDataIndex;
		}
		set {
			this.m_HealLogicDataIndex	= value;
		}
	}

	public int logicDataIndex
	{
		get	{ return m_LogicDataIndex; }
	}

	/// <summary>
	/// 事前ムーブのセットアップ.
	/// </summary>
	public void Setup(MasterDataRTD.LogicGroupData data, Enemy enemy)
	{
		this.m_Data				= data;
		this.m_DataArray		= data == null ? null : data.logic_data;
		this.m_Enemy			= enemy;
		this.m_LogicDataIndex	= INDEX_UNDEFINED;
		// enemy must not be null. Its current life becomes the baseline, so the first LIFE_REDUCE
		// check reacts only to damage taken after setup.
		this.m_EnemyLifePrev	= enemy.Life;
	}
	/// <summary>
	/// 指定インデックスのロジックを復帰する.
	/// </summary>
	public void	Restore(int index)
	{
		// Leaves everything unchanged when there is no data, no enemy, or the index is past the
		// end of the array.
		if( m_DataArray == null ||
			this.m_Enemy == null ||
			this.m_DataArray.Length <= index
		) {
			return;
		}

		this.m_Enemy.attackLogicManager.ClearAtkLogics();
		SetupLogicData(this.m_Enemy, this.m_DataArray[index]);
		this.m_LogicDataIndex		= index;
		// The heal index is taken from the value saved in BattleManager rather than worked out
		// from the entry.
		this.m_HealLogicDataIndex	= BattleManager.m_RestoreEnemyHealLogicGroupIndex;
		this.m_EnemyLifePrev		= this.m_Enemy.Life;
		this.m_Enemy.attackLogicManager.m_eCutInRequest = (CutInDirector.ENEMY_LOGIC_CUTIN_TYPE)this.m_DataArray[index].cutin_type;
	}
	public int	GetLogicDataIndex() { return this.m_LogicDataIndex; }
	public int	GetHealLogicDataIndex() { return this.m_HealLogicDataIndex; }
	/// <summary>
	/// トリガーを実行する.
	/// トリガーが発火したら true を返す.
	/// </summary>
	public bool Execute(eTriggerType checkType, bool onStartLogic)
	{
		bool result = false;
		int index = CheckTrigger(checkType);
		if( index > -1 ) {
			// Once a healing entry has fired at index h, any trigger that lands on h or an earlier
			// entry is ignored. With h = 2, a match at 1 or 2 returns false and a match at 3 goes
			// ahead.
			if( this.m_HealLogicDataIndex >= 0 &&
				this.m_HealLogicDataIndex >= index
			) {
				return false;
			}
			// Records this entry as the heal entry if any of its actions is LIFE_HEAL.
			if( this.m_DataArray[index].action_data != null ) {
				for( int i = 0, count = this.m_DataArray[index].action_data.Length; i < count; ++i ) {
					if( this.m_DataArray[index].action_data[i].action_type == (int)Enemy.AttackPattern.LIFE_HEAL ) {
						this.m_HealLogicDataIndex	= index;
						break;
					}
				}
			}
			//	前回のACTIONデータを削除.
			this.m_Enemy.attackLogicManager.ClearAtkLogics();
			//	進行先のロジック登録.
			SetupLogicData(this.m_Enemy, this.m_DataArray[index]);
			this.m_LogicDataIndex = index;
			//	ロジック開始時の初期化.
			if( onStartLogic == true ) {
					// OnStartLogic runs only when the caller asks for it. The comment table covers
					// only the first eight entries, so entries from index 8 on play no message.
					this.m_Enemy.attackLogicManager.ExecOnStartLogic();
					if( index < this.m_CommentTable.Length ) {
						if( null != Singleton<CommentManager>.Instance ) {
							Singleton<CommentManager>.Instance.PlayMessage(this.m_CommentTable[index]);
						}
					}
			}
			//	カットイン要求.
			this.m_Enemy.attackLogicManager.m_eCutInRequest = (CutInDirector.ENEMY_LOGIC_CUTIN_TYPE)this.m_DataArray[index].cutin_type;
			//	結果UIパネルのチェックし直し.
			Singleton<UIStatusManager>.Instance.CheckPlayerUI	= true;
			Singleton<UIStatusManager>.Instance.CheckEnemyUI	= true;
			result = true;
		}
		return result;
	}
	
	/// <summary>
	/// 指定の敵にロジックを登録.
	/// </summary>
	private void SetupLogicData(Enemy enemy, MasterDataRTD.LogicData logic)
	{
		MasterDataRTD.ActionData[] actionData	= logic.action_data;
		int			count	= actionData == null ? 0 : actionData.Length;
		// Only the first four actions are used. Null entries and NULL actions are skipped, and
		// both parameters are cast to int.
		if( count > 4 ) {
			count	= 4;
		}
		for( int i = 0; i < count; ++i ) {
			MasterDataRTD.ActionData action	= actionData[i];
			if( action == null ) {
				continue;
			}
			int     type	= action.action_type;
			int     param0	= (int)action.action_param_0;
			int     param1	= (int)action.action_param_1;
			if( type == (int)Enemy.AttackPattern.NULL ) {
				continue;
			}
			this.m_Enemy.attackLogicManager.AddAtkLogic(this.m_Enemy, type, param0, param1);
		}
	}

	//	各チェック処理.
	private int CheckTrigger(eTriggerType type)
	{
		switch( type ) {
		case eTriggerType.BATTLE_START:		return Check_BattleStart();
		case eTriggerType.LIFE_REDUCE:		return Check_LifeReduce();
		}
		return INDEX_UNDEFINED;
	}
	// 戦闘開始判定.
	private int Check_BattleStart()
	{
		// When several entries have the BATTLE_START trigger, the last one in the array wins.
		int	max	= this.m_DataArray == null ? 0 : this.m_DataArray.Length;
		int	index = INDEX_UNDEFINED;
		eTriggerType type	= eTriggerType.BATTLE_START;
		for( int i = 0; i < max; ++i ) {
			MasterDataRTD.LogicData data = this.m_DataArray[i];
			if( data == null ) {
				continue;
			}
			if( (int)type != data.trigger_type ) {
				continue;
			}
			index = i;
		}
		return index;
	}
	// 体力減少判定.
	private int Check_LifeReduce()
	{
		int	max	= this.m_DataArray == null ? 0 : this.m_DataArray.Length;
		int	index = INDEX_UNDEFINED;
		eTriggerType type	= eTriggerType.LIFE_REDUCE;
		// Both rates are percentages of MaxLife. An entry fires when its trigger_param lies at or
		// above currentRate and below preRate. With MaxLife 1000, previous life 600 (60) and
		// current life 450 (45), a threshold of 50 fires and a threshold of 40 does not. If
		// several thresholds are crossed at once, the last matching entry wins.
		float		preRate		= ((float)this.m_EnemyLifePrev / (float)this.m_Enemy.MaxLife) * 100.0f;
		float		currentRate = ((float)this.m_Enemy.Life / (float)this.m_Enemy.MaxLife) * 100.0f;
		for( int i = 0; i < max; ++i ) {
			MasterDataRTD.LogicData data	= this.m_DataArray[i];
			if( data == null ) {
				continue;
			}
			if( (int)type != data.trigger_type ) {
				continue;
			}
			float	checkValue	= (float)data.trigger_param;
			if( checkValue < preRate && currentRate <= checkValue ) {
				index	= i;
			}
		}
		// The baseline is updated on every call, whether or not anything fired.
		this.m_EnemyLifePrev	= this.m_Enemy.Life;
		return index;
	}

}
