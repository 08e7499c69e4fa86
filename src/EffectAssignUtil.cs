using UnityEngine;
using System;

/// <summary>
/// Which particle prefabs go with a unit's attack motion (CharacterData.category) and with an
/// enemy's attack effect id (EnemyData.AtkEffectID).
/// </summary>
public static class EffectAssignUtil
{
	private const string UNIT_MAIN_EFFECT_FORMAT	= "ef_unit_attack_{0:D2}_01";
	private const string UNIT_SUB_EFFECT_FORMAT		= "ef_unit_attack_{0:D2}_02";
	private const string ENEMY_MAIN_EFFECT_FORMAT	= "ef_enemy_attack_{0:D2}_01";
	private const string ENEMY_SUB_EFFECT_FORMAT	= "ef_enemy_attack_{0:D2}_02";

	/// <summary>
	/// The main attack effect of a unit motion category; null for none (a negative category).
	/// </summary>
	public static string GetUnitMainEffect(int category)
	{
		if( category < 0 ) {
			return null;
		}
		return string.Format(UNIT_MAIN_EFFECT_FORMAT, category);
	}

	public static string GetUnitSubEffect(int category)
	{
		if( category < 0 ) {
			return null;
		}
		return string.Format(UNIT_SUB_EFFECT_FORMAT, category);
	}

	/// <summary>
	/// The attack effects of an enemy effect id. Id 0 or less uses the plain damage effect, which
	/// ParticleManager already holds, and has no sub effect.
	/// </summary>
	public static EffectData.EnemyEffectAssign GetEnemyAttackEffect(int effectID)
	{
		if( effectID <= 0 ) {
			return new EffectData.EnemyEffectAssign(0, EffectData.GetEffectFileName((int)EffectData.EffectID.DAMAGE1), string.Empty);
		}
		return new EffectData.EnemyEffectAssign((Int16)effectID,
			string.Format(ENEMY_MAIN_EFFECT_FORMAT, effectID),
			string.Format(ENEMY_SUB_EFFECT_FORMAT, effectID));
	}
}
