/*
 * Holds one enemy unit's battle stats, copied from its master record by the constructor. Helpers
 * classify the unit by its type number, load its model and preview prefabs, and scale its base
 * stats by level. The classification methods and level formulas read the copied fields, not the
 * master.
 */
using UnityEngine;
using System;

using MasterDataRTD;
using EnemyAttackLogicManager;
using CommunicationRTD;

/// <summary>
///	敵データ定義.
/// </summary>
[Serializable]
public class EnemyData 
{
	public MasterDataRTD.EnemyUnitMaster	enemy_master;	// 参照用.
	public int		ID;				//character_id
	public int		DragonFlag;		// 龍族1 // 盾族2 // 魔族 4 // 天族 8
	public string	Name;
	public string	IconName;
	public string	PrefabName;
	public string	Tex;	// 使わない
	public int		MaxLevel;
	public int		Rare;
	public int		MaxLife;
	public int		Attack;
	public int		Defence;
	public int		Attribute;
	public int		WaitCount;
	public int		Soul;
	public int		Shadow;//0ならなし、1ならあり
	public int		Motion_Kind;//0人型、1獣型、2ドラゴン型、3その他、3以外なら足音だす
	public int		Enemy_Symbol;//0図鑑出ない、1水中、2天魔地龍盾
	public int		Flag_No;	// コンコレ用.
	public int		Type;	// コンコレ用. // 敵の種類.
	public int		Up;		//このユニットは強化できるかどうかフラグ
	public int		Gold;		// コンコレとダミー用.
	public int		UpLife;				//	HP成長率.
	public int		UpAttack;			//	攻撃成長率.
	public int		UpDefence;			//	防御成長率.
	public int		LengthUI;			//	どこまで見えるかUI用.
	public int		AtkEffectID;		//	攻撃エフェクトID.

	public static string EnemyPrefabPath = "Prefab/Enemies/";
	public static string EnemyTexturePath = "Prefab/Enemies/Textures/";
	public static string EnemyPreviewPath = "UnitPreview/Enemy/";

	public EnemyData(MasterDataRTD.EnemyUnitMaster master) {
		ID					= master.id;
		Name				= master.name;
		PrefabName			= master.model;
		DragonFlag			= master.flag;
		// Concatenating with an empty string turns the icon value into its string form.
		IconName			= "" + master.icon;
		MaxLife				= master.life;
		Attack				= master.attack;
		Defence				= master.defense;
		WaitCount			= master.turn;
		Soul				= master.soul_pt;
		Attribute			= master.attribute;
		Shadow				= master.shadow;
		Type				= master.type;
		Up					= master.up;
		Gold				= master.gold_pt;
		UpLife				= master.up_life;
		UpAttack			= master.up_attack;
		UpDefence			= master.up_defense;
		LengthUI			= master.ui;
        Motion_Kind			= master.chara_kind;
        Enemy_Symbol		= master.chara_symbol;
        Flag_No				= master.chara_flag_no;
		// Both the literal "na" and null are stored as null.
		if (master.texture == "na" || master.texture == null) {
			Tex				= null;
		}
		else {
			Tex				= master.texture;
		}
		// MaxLevel and Rare are fixed at 1 rather than read from the master.
		MaxLevel			= 1;
		Rare				= 1;
		AtkEffectID			= master.atk_ef_id;
		enemy_master		= master;
	}
	/// <summary>
	/// Values are compared against the Type field. Numbers 17 to 19 are not used, and MAX is one
	/// past the last entry.
	/// </summary>
	public enum ENEMY_TYPE : int {
		SLIME					= 1,		// 通常の敵
		SQUIRREL				= 2,		// 通常の敵
		WOLF					= 3,		// 通常の敵
		DRAGON_EGG				= 4,		// 通常の敵
		BEAR					= 5,		// 通常の敵
		SCORPION				= 6,		// 通常の敵
		DRAGON1					= 7,		// 通常の敵
		BOAR					= 8,		// 通常の敵
		DRAGON2					= 9,		// 通常の敵
		DRAGON3					= 10,		// 通常の敵
		DRAGON4					= 11,		// 通常の敵
		DRAGON5					= 12,		// 通常の敵
		DEATH					= 13,		// 通常の敵
		SILVER_SLIME			= 14,		// 通常の敵
		GOLD_SLIME				= 15,		// 通常の敵
		TREASURE				= 16,		// 宝箱系
		STAIRS					= 20,		// 床踏対象
		MOVING_PANEL			= 21,		// 床踏取得対象
		UNIT_ENEMY_GHOST		= 22,		// ユニット対応敵タイプ ゴースト.
		TEMP_0					= 23,		// 予備データ.
		UNIT_ENEMY_HUMAN		= 24,		// ユニット対応敵タイプ 人間.
		FISH					= 25,		// 通常の敵
		SHARK					= 26,		// 通常の敵
		OCTOPUS					= 27,		// 通常の敵
		DRAGON_HIGH_NECK		= 28,		// 首が長いドラゴン
		WALL					= 29,		// 壁.
		UNIT_ENEMY_POKKULU		= 30,		// ユニット対応敵タイプ ポックル.
		UNIT_ENEMY_ORG			= 31,		// ユニット対応敵タイプ オーグ.
		FLIGHT					= 32,		// 通常の敵.
		UNIT_ENEMY_ONLY_ORG		= 33,		// ユニット対応敵タイプ オーグガン施設のみ.
		HUGE_DRAGON_HEAD		= 34,		// 巨大ドラゴン頭
		HUGE_DRAGON_TAIL		= 35,		// 巨大ドラゴン尻尾
		HUGE_DRAGON_WING		= 36,		// 巨大ドラゴン羽
		CHARACTER_WING			= 37,		// キャラクターの羽を生やした敵
		SLIME_WING				= 38,		// スライムの羽を生やした敵
		ELEMENT					= 39,		// 属性指定の敵
		GIANT					= 40,		// 属性指定の敵

		JELLY					= 41,		// 編成での出現が不能な敵
		GIANT_LOBO				= 42,		// 編成での出現が不能な敵
		ORG_GUN					= 43,		// 編成での出現が不能な敵

		DRAGON4_EX				= 44,		// 竜王
		ANIMAL_LEG				= 45,		// 獣王
		LAST_BOSS				= 46,		// ラスボス

		UNIT_ENEMY_POKKULU_WING	= 47,		// ポックルの羽を生やした敵.

		MINE					= 48,		// 地雷
		GOLD					= 49,		// 金採集物
		NOTHING					= 50,		// 採集物を取ると何もない
		RAGE_BOSS				= 51,		// レイドボス

		EVENT_EXP_N				= 52,		// イベント用素材床
		EVENT_EXP_SP			= 53,		// イベント用素材床
		FOOTPRINT_EXP_BALL		= 54,		// 足跡の素材床

		MAX						= 55,

	}
	/// <summary>
	/// Falls back to a fixed default prefab when the named prefab is missing or loading it throws.
	/// </summary>
	public GameObject LoadPrefab()
	{
		GameObject result = null;
		try
		{
			result = AssetLoader.Load(EnemyPrefabPath + PrefabName) as GameObject;

			if (null == result) 
			{
				result = AssetLoader.Load (EnemyPrefabPath + "ms02_four_dark_01") as GameObject;
			}
		}
		catch
		{
			result = AssetLoader.Load (EnemyPrefabPath + "ms02_four_dark_01") as GameObject;
		}

		return result;
	}

	public GameObject LoadPreview()
	{
		GameObject result = null;
		
		try
		{
			// Tries the preview name with the "ast_" prefix first, then the bare prefab name. An
			// exception ends the attempt, and null is returned if nothing loaded.
			result = AssetLoader.Load(EnemyPreviewPath + "ast_" + PrefabName) as GameObject;
			if (result == null)
			{
				result = AssetLoader.Load(EnemyPreviewPath + PrefabName) as GameObject;
			}
		}
		catch
		{
		}
	
		return result;
	}
	
	/// <summary>
	///	敵ユニットかどうか.
	/// </summary>
	public	bool	IsUnitEnemy()
	{
		// Eight type numbers count as unit enemies, including CHARACTER_WING and ANIMAL_LEG, whose
		// names do not begin with UNIT_ENEMY.
		bool	result	= false;
		switch( this.Type ) {
		case (int)ENEMY_TYPE.UNIT_ENEMY_GHOST:		//	ユニット対応敵タイプ ゴースト.
		case (int)ENEMY_TYPE.UNIT_ENEMY_POKKULU:	//	ユニット対応敵タイプ ポックル.
		case (int)ENEMY_TYPE.UNIT_ENEMY_HUMAN:		//	ユニット対応敵タイプ 人間.
		case (int)ENEMY_TYPE.UNIT_ENEMY_ORG:		//	ユニット対応敵タイプ オーグ.
		case (int)ENEMY_TYPE.UNIT_ENEMY_ONLY_ORG:	//	ユニット対応敵タイプ オーグガン施設のみ.
		case (int)ENEMY_TYPE.CHARACTER_WING:
		case (int)ENEMY_TYPE.ANIMAL_LEG:
		case (int)ENEMY_TYPE.UNIT_ENEMY_POKKULU_WING:
			result = true;
			break;
		}
		return result;
	}
		
	/// <summary>
	///	フィールドにいる間図鑑に載せれるユニット判定.
	/// </summary>
	public bool IsBookSymbol()
	{
		// Enemy_Symbol is mapped to a book colour by ConvertServerToClient, and any colour other
		// than NONE qualifies.
		int color = ConvertServerToClient.UnitEnemySymbolToBookColor(this.Enemy_Symbol);

		return (color != (int)UnitColor.NONE);
	}

	/// <summary>
	///	DVG用の敵タイプかどうか.
	/// </summary>
	public	bool	IsDvGObject()
	{
		// Only MINE, GOLD and NOTHING count.
		bool	result	= false;
		switch( this.Type ) {
		case (int)ENEMY_TYPE.MINE:
		case (int)ENEMY_TYPE.GOLD:
		case (int)ENEMY_TYPE.NOTHING:
			result	= true;
			break;
		}
		return result;
	}

	/// <summary>
	/// 経験値EXPBALLかどうか
	/// </summary>
	public bool IsExpBall()
	{
		// The two event floor types and the footprint ball count here; IsFootPrintExpBall picks
		// out only the footprint ball.
		bool result = false;
		switch(this.Type)
		{
		case (int)ENEMY_TYPE.EVENT_EXP_N:
		case (int)ENEMY_TYPE.EVENT_EXP_SP:
		case (int)ENEMY_TYPE.FOOTPRINT_EXP_BALL:
			result = true;
			break;
		default:
			result = false;
			break;
		}

		return result;
	}

	/// <summary>
	/// 足跡経験値球かどうか
	/// </summary>
	public bool IsFootPrintExpBall()
	{
		if ((int)ENEMY_TYPE.FOOTPRINT_EXP_BALL == this.Type)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	// ステータス計算処理
	public static int CalcMaxLifeByLevel(EnemyData enemyData, int level)
	{
		// Each level above 1 adds UpLife percent of the base. MaxLife 1000, UpLife 10 and level 5
		// give 1000 × (4 × 0.1 + 1) = 1400. The cast drops any fraction, and level 1 returns the
		// base.
		float result = enemyData.MaxLife * ( ( (float)level - 1.0f ) * ((float)enemyData.UpLife * 0.01f ) + 1.0f );
		return (int)result;
	}

	public static int CalcAttackByLevel(EnemyData enemyData, int level)
	{
		// Same formula with Attack and UpAttack: Attack 200, UpAttack 5 and level 3 give 200 × 1.1
		// = 220.
		float result = enemyData.Attack * ( ( (float)level - 1.0f ) * ((float)enemyData.UpAttack * 0.01f ) + 1.0f );
		return (int)result;
	}

	public static int CalcDefenceByLevel(EnemyData enemyData, int level)
	{
		// Same formula with Defence and UpDefence: Defence 150, UpDefence 3 and level 2 give
		// 154.5, truncated to 154.
		float result = enemyData.Defence * ( ( (float)level - 1.0f ) * ((float)enemyData.UpDefence * 0.01f ) + 1.0f );
		return (int)result;
	}
}
