using UnityEngine;
using System;

/// <summary>
/// The battle's particle effects: their ids, their prefab names under Prefab/ParticleEffects/ and
/// how many of each are alive (set up through Effect.Init), so an effect can be kept single.
/// </summary>
public class EffectData
{
	public enum EffectID : int
	{
		DAMAGE1 = 0,		// party hit, small
		DAMAGE2,			// party hit, middle
		DAMAGE3,			// party hit, large
		HIT,				// hit on the enemy
		HIT_MLT_1,			// another player's hit (multiplay)
		ATTACK_MAGIC2,		// magic attack
		KILL_ENEMY,			// enemy defeated
		LIMIT_LV1,			// limit points, level 1
		LIMIT_LV2,			// limit points, level 2
		LIMIT_LV3,			// limit points, level 3
		PANEL_PRESS,		// panel pressed
		THUNDER,			// panels changing
		UI_SOUL_UP,			// souls rising
		MAX,
	}

	/// <summary>
	/// An enemy attack effect: its id and the main and sub effect prefab names (empty: none).
	/// </summary>
	public class EnemyEffectAssign
	{
		public Int16	m_EffectIndex;
		public string	m_MainAtkEffectName;
		public string	m_SubAtkEffectName;

		public EnemyEffectAssign(Int16 index, string mainName, string subName)
		{
			m_EffectIndex		= index;
			m_MainAtkEffectName	= mainName;
			m_SubAtkEffectName	= subName;
		}
	}

	// Prefab names, in EffectID order.
	private static readonly string[] EFFECT_FILE_NAME = new string[]
	{
		"ef_damage_01",
		"ef_damage_02",
		"ef_damage_03",
		"ef_hit_01",
		"ef_hit_mlt_01",
		"ef_attack_magic_02",
		"ef_kill_enemy_01",
		"ef_limit_lv_01",
		"ef_limit_lv_02",
		"ef_limit_lv_03",
		"ef_panel_press_01",
		"ef_thunder_01",
		"ef_ui_soul_up_01",
	};

	private static int[] s_EffectCount = new int[(int)EffectID.MAX];

	/// <summary>
	/// The prefab name of an effect id; empty for an id out of the table.
	/// </summary>
	public static string GetEffectFileName(int id)
	{
		if( id < 0 || id >= EFFECT_FILE_NAME.Length ) {
			return string.Empty;
		}
		return EFFECT_FILE_NAME[id];
	}

	/// <summary>
	/// How many effects of this id are alive.
	/// </summary>
	public static int GetEffectCount(EffectID id)
	{
		if( id < 0 || id >= EffectID.MAX ) {
			return 0;
		}
		return s_EffectCount[(int)id];
	}

	public static void AddEffectCount(EffectID id)
	{
		if( id >= 0 && id < EffectID.MAX ) {
			s_EffectCount[(int)id]++;
		}
	}

	public static void RemoveEffectCount(EffectID id)
	{
		if( id >= 0 && id < EffectID.MAX && s_EffectCount[(int)id] > 0 ) {
			s_EffectCount[(int)id]--;
		}
	}
}
