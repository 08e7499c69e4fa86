/*
 * Plain data classes that hold the state needed to resume a quest or battle. The classes cover a
 * restore header, per-unit state, per-enemy state, the main restore body, bonus time, settings
 * flags and bonus parameters. UnitRestoreData copies its fields to and from a CharacterData, and
 * EnemyRestoreData does the same with an Enemy. SaveGameRestore keeps its active and passive skill
 * info in int arrays. It allocates or widens those arrays on first access, so a deserialized
 * object with a null or short array can still be read and written.
 */
using System;

using UnityEngine;

// 後方互換用に残す
public class SaveCellUnit
{
	/// <summary>
	/// Fields only, with no logic; SaveGameRestore.m_CellUnit holds an array of these.
	/// </summary>
	public int m_UnitType;
	public int m_UnitID;
	public int m_UnitLevel;
	public int m_UnitPosX;
	public int m_UnitPosY;
	public SaveCellUnit() { }
};

// リストア情報ヘッダ
public class SaveGameRestoreHeader
{
	/// <summary>
	/// Three version parts and four app version parts are stored as separate ints; nothing in this
	/// class compares them.
	/// </summary>
	public int m_Version0;
	public int m_Version1;
	public int m_Version2;
	public int m_Enable;
	public int m_AppVersion0;
	public int m_AppVersion1;
	public int m_AppVersion2;
	public int m_AppVersion3;
	public SaveGameRestoreHeader() { }
};

/// <summary>
/// ユニットリストアデータ
/// </summary>
[System.Serializable]
public class UnitRestoreData
{
	/// <summary>
	/// Save sizes m_LimitSkillCount to exactly three entries, one per LimitSkillManager.SkillIndex
	/// value 0 to 2.
	/// </summary>
	public int m_LimitSkillPoint;
	public int[] m_LimitSkillCount;
	public int m_ActiveSkillCount;
	public int m_StateFlag;
	public int m_DragonEnhance;
	public int m_AttackUp;
	// キャラクターの攻撃回数(暗殺者用)
	public int m_MultiAttackNum;
	// キャラクターの攻撃回数(暗殺者用)スキル名
	public int m_MultiAttackSkillMasterId;
	// 封印スキル
	public int m_SealSkillSaveTurn;
	// 吸収
	public int m_ConvertLifeToAtk;
	public int m_ConvertHealToAtk;
	// キャラクタバフ
	public int m_ChangeAttribute_Turn;
	public int m_ChangeAttribute_Main;
	public int m_ChangeAttribute_Sub;


	public UnitRestoreData()
	{
	}

	/// <summary>
	/// charaData must be non-null here, because this method has no null guard like the one in
	/// Restore.
	/// </summary>
	public void Save(CharacterData charaData)
	{
		m_LimitSkillPoint = (int)charaData.m_LimitPoint;
		int dataSize = 3;
		// An existing array is reused only when its length is exactly three; a null array or any
		// other length is replaced by a new one.
		if(m_LimitSkillCount == null || m_LimitSkillCount.Length != dataSize)
		{
			m_LimitSkillCount = new int[dataSize];
		}
		for(int i = 0; i < dataSize; i++)
		{
			m_LimitSkillCount[i] = charaData.GetLimitSkillCount((LimitSkillManager.SkillIndex)i);
		}
		m_ActiveSkillCount = charaData.GetActiveSkillCount();
		m_StateFlag = charaData.m_StateFlag;
		m_DragonEnhance = charaData.m_DragonEnhance;
		m_AttackUp = charaData.AttackUp;
		m_MultiAttackNum = charaData.MultiAttackNum;
		m_MultiAttackSkillMasterId = charaData.m_MultiAttackSkillMasterId;
		m_SealSkillSaveTurn = charaData.GetSealSkillEffectiveTurn();
		m_ConvertLifeToAtk = charaData.convertLifeToAtk;
		m_ConvertHealToAtk = charaData.convertHealToAtk;
		m_ChangeAttribute_Turn = charaData.VertualAttributeTurn;
		// The attribute enums are narrowed to byte before being stored as int. Restore casts back
		// through byte, so a value that fits in a byte survives the round trip unchanged.
		m_ChangeAttribute_Main = (byte)charaData.VertualMainAttribute;
		m_ChangeAttribute_Sub = (byte)charaData.VertualSubAttribute;
	}

	/// <summary>
	/// Writes the saved values back into charaData in the same field order Save read them, and does
	/// nothing when charaData is null.
	/// </summary>
	public void Restore(CharacterData charaData)
	{
		if(charaData == null)
		{
			return;
		}

		charaData.m_LimitPoint = m_LimitSkillPoint;
		// Copies only as many counts as both arrays can hold. With 3 saved entries and 2 on the
		// character, limitCnt is 2 and the third saved value is dropped. A null array on either
		// side gives 0, so the loop is skipped.
		int srcLimitCount = (m_LimitSkillCount == null) ? 0 : m_LimitSkillCount.Length;
		int destLimitCount = (charaData.m_LimitSkillCount == null) ? 0 : charaData.m_LimitSkillCount.Length;
		int limitCnt = (destLimitCount < srcLimitCount) ? destLimitCount : srcLimitCount;
		for(int i = 0; i < limitCnt; i++)
		{
			charaData.m_LimitSkillCount[i] = m_LimitSkillCount[i];
		}
		charaData.SetActiveSkillCount(m_ActiveSkillCount);
		charaData.m_StateFlag = m_StateFlag;
		charaData.m_DragonEnhance = m_DragonEnhance;
		charaData.AttackUp = m_AttackUp;
		charaData.MultiAttackNum = m_MultiAttackNum;
		charaData.m_MultiAttackSkillMasterId = m_MultiAttackSkillMasterId;
		// キャラクター生成時に一度再セットされているがリストアで差し替えられる可能性があるので更新しておく.
		MasterDataRTD.ActiveSkillMaster skillData = ClientData.GetActiveSkillMaster(m_MultiAttackSkillMasterId);
		// When no master entry exists for the saved id, the attack name is set to null rather than
		// left at its previous value.
		charaData.m_MultiAttackName = skillData == null ? null : skillData.name;
		charaData.SetSealSkillEffectiveTurn(m_SealSkillSaveTurn);
		charaData.convertLifeToAtk = m_ConvertLifeToAtk;
		charaData.convertHealToAtk = m_ConvertHealToAtk;
		charaData.VertualAttributeTurn = m_ChangeAttribute_Turn;
		charaData.VertualMainAttribute = (PlayerUnitData.UnitAttribute)((byte)m_ChangeAttribute_Main);
		charaData.VertualSubAttribute = (PlayerUnitData.UnitAttribute)((byte)m_ChangeAttribute_Sub);
	}
}

/// <summary>
/// リストアデータ本体
/// クエスト情報
/// パーティ情報
/// コマンド情報などを保持する
/// </summary>
[System.Serializable]
public class SaveGameRestore
{
	public SkillEffectParam[] m_SkillEffects;
	/// <summary>
	/// Fixed at five entries; the panel arrays below are fixed at eight.
	/// </summary>
	public int[] m_AttributeExp = new int[5];	// 属性経験値
	public int m_QuestID;
	public int m_GamePhase;
	public int[] m_PanelWay = new int[8];		// 繋がり情報
	public int[] m_PanelAtk = new int[8];     // 特殊パネル効果
	public bool[] m_PanelSP = new bool[8];     // 特殊パネルフラグ

	/// <summary>
	/// Enemy life starts at 10/10 and the turn count at 1. Both logic group indexes start at -1
	/// until real values are stored.
	/// </summary>
	public int m_EnemyLifeMax = 10;
	public int m_EnemyLifeNow = 10;
	public int m_EnemyTurn = 1;					// 次回行動までの経過ターン数
	public int m_EnemyAtkLogicGroupIndex = -1;	// 行動パターンを参照する用のインデックス
	public int m_EnemyHealLogicGroupIndex = -1;	// 回復行動用パターンを参照する用のインデックス


	public CommunicationRTD.ComPlayerData m_ComPlayerData;		// 通信可能なキャラクタのデータを入れておく.

	public int m_ContinueCt;		// 連続プレイ回数
	public int m_GetMoney;			// 討伐で加算したお金
	// 討伐で加算したアイテム(本の場合もこちら).
	public DropManager.BookData[] m_GetBooks;
	public int m_GetBookCount;

	/// <summary>
	/// These per-member arrays are all sized to GlobalDefines.PartyMemberMax, so a party slot index
	/// is valid across all of them.
	/// </summary>
	public int[] m_MemberElement = new int[GlobalDefines.PartyMemberMax];		// 属性
	public MasterDataRTD.UnitData[] m_MemberData = new MasterDataRTD.UnitData[GlobalDefines.PartyMemberMax];
	// スキル、進化レベルなどのキャラに依存しているもの
	public UnitRestoreData[] m_MemberRestoreData = new UnitRestoreData[GlobalDefines.PartyMemberMax];
	public int m_GetUnitExp;		// 討伐ごとの獲得経験値
	public int m_GetEventPoint;		// 獲得したイベントポイント.

	public int m_EnemyActive;		// 通常行動フラグ
	public int m_EnemyPosX;			// 敵の座標 相対
	public int m_EnemyPosY;			// 敵の座標 相対
	public int m_EnemyAtkEnhanse;	// 敵の強化値(攻撃力)
	public int m_EnemyDefEnhanse;	// 敵の強化値(防御力)
	public bool m_EnemyDeathFlag;	// 倒されたかどうか
	public int m_BtlTurnCnt;		// 画面内の経過ターン.
	public int m_BtlDamageCnt;		// 画面内のダメージを受けたターン数.
	public int m_BtlAttackCnt;		// 画面内で攻撃した回数.

	public int[] m_EnemyAtkLogics;	// 敵の攻撃1~3回のうち尽きている数.
	public int[] m_EnemyAtkLogicParams;	// 敵の攻撃現在のパラメータ
	public bool m_LastTurnCenter;	// ワーニング表示中かどうか.
	public int[] m_LogicsAtkEnhances;	// 倍率追加の攻撃強化

	public int m_StoreDamage;		// ストアしたダメージ
	public SaveCellUnit[] m_CellUnit;	// マス上のユニット情報
	public int m_CommandCount;			// 次回コマンド数情報

	// f =====(討伐すごろく情報)=====
	public bool m_DropEvent;		// ドロップイベント発生済みかどうか
	// t =====(討伐すごろく情報)=====

	public bool m_ClearFlg;			// クエストクリアしたかどうか
	public int m_PartySoul;			// プレイヤーの魂
	public int m_PartyLifeMax;		// プレイヤーの現在HPMax (討伐の詳細を取ってくる事に)
	public int m_PartyLifeMaxAddBySkill;	// パッシブスキルのHPアップ分。cellUnitの影響を受けない
	public int m_PartyLifeNow;		// プレイヤーの現在HP
	public int m_PartyDefUp;		// プレイヤーの防御強化値
	public int m_PartyPosX;			// プレイヤーの座標
	public int m_PartyPosY;			// プレイヤーの座標
	public int m_PartySkillState;	// スキル状態
	public int m_AccumulationDamage;
	public int m_InvalidDamage;		// 無効化したダメージ数
	public int m_AtkUp_Ball;		// ボールによる攻撃強化分
	public int[] m_ActiveSkillFlag;
	public int[] m_Accessories;		// アクセサリ効果情報
	public int m_FinalMovePanelActive;
	public int m_FinalMovePanelWay;
	public int m_FinalMovePanelAtk;
	public int m_FinalMovePrevX;
	public int m_FinalMovePrevY;

	public PanelWay.WayType m_WayBit;
	public int m_QuestFieldEventID;
	public MasterDataRTD.IntVector2[] m_OpneCellArray;

	public bool m_StaminaHalf;
	public bool m_DoubleMoney;
	public bool m_DoubleExp;
	public bool m_DoubleSoul;
	public bool m_DoubleDrop;
	public int m_QuestHierarchy;
	public ClientData.QuestResultData[] m_DoubleQuestResult;
	public int m_DeathDropCount;

	public CommunicationRTD.HelperData m_MemberHelper = new CommunicationRTD.HelperData();
	public bool m_Evasion;
	public int m_MaxLifePanelSkillUp;
	public Challenge.ChallengeData m_ChallengeData = new Challenge.ChallengeData();

	public int m_QuestStepCount;
	public int m_Count_StepUp;
	public int m_Count_StepDown;

	// 加算分の攻撃力強化
	public int m_AtkEnhance_AtkUpUsePanel;
	// アクティブスキルの発動情報.
	public int[] m_ActiveSkillInfo = new int[27];
	// パッシブスキルの発動情報.
	public int[] m_PartySkillInfo = new int[2];
	// 反撃被弾時攻撃力UP用.
	public int[] m_CounterAttackUp = new int[GlobalDefines.PartyMemberMax];
	// 反撃被弾時攻撃力UP次ターン解除用.
	public int[] m_NextAttackUp = new int[GlobalDefines.PartyMemberMax];
	// 連携強化.
	public int[] m_NextChainSupport = new int[GlobalDefines.PartyMemberMax];
	// 討伐中のボスラッシュのステージ数
	public int m_BossRushIndex;
	// 敵のリストアデータ
	public EnemyRestoreData[] m_EnemyRestoreData;
	public bool m_PreAccessoryFlag;


	/// <summary>
	/// 敵のリストアデータ
	/// </summary>
	[System.Serializable]
	public class EnemyRestoreData
	{
		/// <summary>
		/// Holds three counters copied to and from an Enemy; SaveEnemyData and RestoreEnemyData are
		/// exact mirrors of each other.
		/// </summary>
		public int m_ActAddCntByElementBind;
		public int m_ActAddCntByDragonBind;
		public int m_AddWeakAttribute;

		public EnemyRestoreData()
		{
		}

		public void SaveEnemyData(Enemy enemy)
		{
			m_ActAddCntByElementBind	= enemy.actionAddCountByElementBind;
			m_ActAddCntByDragonBind		= enemy.actionAddCountByDragonBind;
			m_AddWeakAttribute			= enemy.addWeakAttribute;
		}

		public void RestoreEnemyData(Enemy enemy)
		{
			enemy.actionAddCountByElementBind	= m_ActAddCntByElementBind;
			enemy.actionAddCountByDragonBind	= m_ActAddCntByDragonBind;
			enemy.addWeakAttribute				= m_AddWeakAttribute;
		}

		/// <summary>
		/// Copies the three fields from srcData, which must be non-null because it is dereferenced
		/// without a check.
		/// </summary>
		public void CopyFrom(EnemyRestoreData srcData)
		{
			m_ActAddCntByElementBind	= srcData.m_ActAddCntByElementBind;
			m_ActAddCntByDragonBind		= srcData.m_ActAddCntByDragonBind;
			m_AddWeakAttribute			= srcData.m_AddWeakAttribute;
		}
	}	// public class EnemyRestoreData

	/// <summary>
	/// Pairs a type value with the panel skill data saved for it; m_PanelSkillTable holds one slot
	/// per party member.
	/// </summary>
	public struct PanelSkillSaveTable
	{
		public int m_Type;
		public PanelSkillManager.PanelSkillSaveData m_Data;
	}
	// パネルスキル関連
	public PanelSkillSaveTable[] m_PanelSkillTable = new PanelSkillSaveTable[GlobalDefines.PartyMemberMax];

	/// <summary>
	/// A null array is replaced with 27 zeros. A shorter array is widened to 27, with its existing
	/// values kept and the new tail set to 0. For example, a length of 20 keeps indices 0 to 19 and
	/// zeroes 20 to 26. An array of 27 or more is left as it is.
	/// </summary>
	private void SetupActiveSkillInfo()
	{
		int size = 27;
		if (m_ActiveSkillInfo == null)
		{
			m_ActiveSkillInfo = new int[size];
		}
		else if (m_ActiveSkillInfo.Length < size)
		{
			int[] pNew = new int[size];
			for (int ii = 0; ii < m_ActiveSkillInfo.Length && ii < size; ++ii)
			{
				pNew[ii] = m_ActiveSkillInfo[ii];
			}
			m_ActiveSkillInfo = pNew;
		}
	}

	public int GetActiveSkillSaveInfo(GlobalDefines.E_ACTIVESKILL_SAVE_INFO info)
	{
		SetupActiveSkillInfo();
		// After setup the array is non-null and at least 27 long; this check still returns 0 for
		// any enum value past the end.
		if (m_ActiveSkillInfo != null && m_ActiveSkillInfo.Length > (int)info)
		{
			return m_ActiveSkillInfo[(int)info];
		}
		return 0;
	}

	public void SetActiveSkillSaveInfo(GlobalDefines.E_ACTIVESKILL_SAVE_INFO info, int param)
	{
		SetupActiveSkillInfo();
		// An out-of-range enum value is silently ignored, and unlike SetPartySkillSaveInfo nothing
		// reports the failure.
		if (m_ActiveSkillInfo != null && m_ActiveSkillInfo.Length > (int)info)
		{
			m_ActiveSkillInfo[(int)info] = param;
		}
	}

	/// <summary>
	/// Only a null array is replaced, with two zeros. A shorter non-null array is not widened, so
	/// the bounds checks in the accessors below are what keep them in range.
	/// </summary>
	private void SetUpPartySkillInfo()
	{
		if (m_PartySkillInfo == null)
		{
			int max = 2;
			m_PartySkillInfo = new int[max];
			for (int ii = 0; ii < max; ++ii)
			{
				m_PartySkillInfo[ii] = 0;
			}
		}
	}

	public int GetPartySkillSaveInfo(PassiveSkillManager.E_PASSIVESKILL_SAVE_INFO info)
	{
		SetUpPartySkillInfo();
		if ((int)info >= m_PartySkillInfo.Length)
		{
			return 0;
		}

		return m_PartySkillInfo[(int)info];
	}

	/// <summary>
	/// Returns false without writing when the enum value is past the end of the array, and true
	/// after storing param.
	/// </summary>
	public bool SetPartySkillSaveInfo(PassiveSkillManager.E_PASSIVESKILL_SAVE_INFO info, int param)
	{
		SetUpPartySkillInfo();
		if ((int)info >= m_PartySkillInfo.Length)
		{
			return false;
		}

		m_PartySkillInfo[(int)info] = param;
		return true;
	}
};// end of SaveGameRestore

/// <summary>
/// ボーナスタイム情報.
/// </summary>
public class SaveBonusTime
{
	/// <summary>
	/// Year, month and day are kept as separate ints with no range checks.
	/// </summary>
	public int m_Year;
	public int m_Month;
	public int m_Day;
	public SaveBonusTime() { }
};

public class SaveYorishiroTree
{
	public bool m_YTBGM;
	public bool m_YTSE;
	public bool m_YTDateTime;
	public bool m_YTDisplay;
	public bool m_YTTutorial;
	/// <summary>
	/// All five flags start as true on construction, so a new instance has every setting switched
	/// on.
	/// </summary>
	public SaveYorishiroTree() 
	{
		m_YTBGM = true;
		m_YTSE = true;
		m_YTDateTime = true;
		m_YTDisplay = true;
		m_YTTutorial = true;
	}
};

/// <summary>
/// その時点でのボーナスパラメータを格納しておく.
/// </summary>
public class SaveBonusParam
{
	/// <summary>
	/// Holds one SeqLoginBonus for each bonus kind listed in the trailing comments; the class
	/// itself has no logic.
	/// </summary>
	public ClientData.SeqLoginBonus		m_ExtLife;			// 体力.
	public ClientData.SeqLoginBonus		m_ExtAttack;		// 攻撃力.
	public ClientData.SeqLoginBonus		m_ExtHeal;			// 回復力.
	public ClientData.SeqLoginBonus		m_ExtEvo_Pt;		// 進化促進.
	public ClientData.SeqLoginBonus		m_ExtSoul;			// 魂.
	public ClientData.SeqLoginBonus		m_ExtCritical;		// クリティカル.
	public ClientData.SeqLoginBonus		m_ExtRareDrop;		// レアドロップ.
	public ClientData.SeqLoginBonus		m_ExtMoney_Quest;	// クエスト報酬.
	public ClientData.SeqLoginBonus		m_ExtMoney_Enemy;	// 討伐時の報酬.
	public ClientData.SeqLoginBonus		m_ExtExp_Quest;		// クエスト完了経験値.
	public ClientData.SeqLoginBonus		m_ExtExp_Enemy;		// 討伐時の獲得経験値.
	public ClientData.SeqLoginBonus		m_ExtFriend_Pt;		// フレンド回数.
}
