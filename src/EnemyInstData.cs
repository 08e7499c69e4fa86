/*
 * Tracks one enemy instance in a quest: its ids, cell, level, life and which actors are fighting
 * it. Set fills the fields and starts life at full, and AddDamage and SetBattle then change the
 * life and the battle mask.
 */
using UnityEngine;

/// <summary>
///	クエストで登場する敵キャラインスタンスのデータ.
/// </summary>
public class EnemyInstData
{
	public const int	UNDEFINED_INSTANCE_ID	= -1;		//	インスタンスIDの未定義値.

	public	int		m_InstanceId;
	public	int		m_MaxLife;						//	最大ライフ.
	public	int		m_Life;							//	現在のライフ.
	public	int		m_CellX;						//	現在位置セル番号X.
	public	int		m_CellY;						//	現在位置セル番号Y.
	public	int		m_Level;						//	レベル.
	public	int		m_EnemyID;						//	敵ID.
	public	int		m_IsBattleFlag;					//	bitフラグでこの敵に複数のユニットが戦闘中か判定する.
	public	bool	m_IsLocalPlayerBattle;			//	このクライアントの操作ユニットが戦っているかのフラグ.
	public	int		m_BossRushId;					//	ボスラッシュ登場時の認識用.
	public	bool	m_IsDefeated;					//	敵を撃破したかどうかのフラグ.

	public EnemyInstData()
	{
	}

	public void Set(int instId, int cellX, int cellY, int life, int level, int bossRushId, int enemyId)
	{
		this.m_InstanceId = instId;
		this.m_CellX = cellX;
		this.m_CellY = cellY;
		this.m_Life = life;
		this.m_MaxLife = life;
		this.m_Level = level;
		this.m_BossRushId = bossRushId;
		this.m_EnemyID = enemyId;
	}

	public int GetInstanceId()			{ return this.m_InstanceId; }
	public int GetBossRushId()			{ return this.m_BossRushId; }
	public int GetEnemyId()				{ return this.m_EnemyID; }
	public bool IsAlive()				{ return this.m_Life > 0; }

	public void AddDamage(int damage)
	{
		// Life stays between 0 and MaxLife, so a negative damage heals but never above MaxLife.
		// Life 100, max 120 and damage -50 give 120.
		this.m_Life = Mathf.Clamp(this.m_Life - damage, 0, this.m_MaxLife);
	}
	public void SetBattle(int actorId, bool battle)
	{
		if (battle) {
			// Only the low five bits of actorId choose the bit, so actor 5 sets the value 32.
			// IsBattle stays true while any bit is set.
			this.m_IsBattleFlag |= 1 << (actorId & 31);
		} else {
			this.m_IsBattleFlag &= ~(1 << (actorId & 31));
		}
	}

	public bool IsBattle()
	{
		return this.m_IsBattleFlag != 0;
	}

	public void SetLocalPlayerBattle(bool battle)
	{
		this.m_IsLocalPlayerBattle = battle;
	}

	public bool IsLocalPlayerBattle()
	{
		return this.m_IsLocalPlayerBattle;
	}
}
