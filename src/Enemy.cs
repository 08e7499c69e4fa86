using UnityEngine;

using MasterDataRTD;
using EnemyAttackLogicManager;

/// <summary>
/// An enemy or field object standing on a map cell: its data, level and battle status (life,
/// attack, defence, turns left until it acts), its attack logics and the trigger that switches
/// them, its looks (shown, hidden, fading, animations, DvG symbol) and the reference count that
/// keeps it loaded until EnemyManager releases it.
/// </summary>
public class Enemy : MonoBehaviour
{
	/// <summary>
	/// Attack patterns, numbered as the logic master's action_type.
	/// </summary>
	public enum AttackPattern : int
	{
		NULL					= 0,
		QUICK,					// acts sooner: its wait is shortened by param0.
		DELAY,					// acts later: its wait is lengthened by param0.
		DOWN_SOUL,				// each attack takes param0 souls.
		POWUP_BY_LIFE,			// attack rises by param0 percent per param1 percent of life lost.
		FIRST_DEADLY,			// its first attack deals param0 percent of the party's max life.
		FIRST_CURSE,			// its first attack takes param0 percent of the party's life, never all.
		GUARD_COMBO_LESS,		// attacks of fewer than param0 combos are guarded.
		INVISIBLE,				// its turn counter is hidden.
		REFLECT,				// param0 percent of the damage it takes goes back to the party.
		GUARD_COMBO_MORE,		// only attacks of param0 combos or more get through its guard.
		SHUFFLE_DOWN_SOUL,		// after attacking it changes param1 panels (0: all) and takes param0 souls.
		SEAL_SKILL,				// each attack seals the limit skills of param1 units (0: all) for param0 turns.
		PANEL_DIFFER_COUNTER,	// answers a chain of mixed classes with param0 percent of its attack.
		LIFE_HEAL,				// when the logic starts it heals param0 percent of its max life.
	}

	/// <summary>
	/// What happens when a hit would take the last of its life.
	/// </summary>
	public enum SURVIVE_TYPE : int
	{
		NONE		= 0,	// it dies.
		SURVIVE,			// it is left with 1 life.
	}

	/// <summary>
	/// Other states of the enemy, as bits.
	/// </summary>
	[System.Flags]
	public enum MiscFlagBit : int
	{
		NONE			= 0,
		FIRST_ACTION	= 1 << 0,	// acts at the end of the first turn.
	}

	// Root animations (Animation/...) that bring the enemy into battle; "_6" is added for 6 units.
	public const string ROOT_ANIM_BOSS_TOB	= "root_boss_tob";
	public const string ROOT_ANIM_ZAKO_TOB	= "root_zako_tob";

	private const string ANIM_DAMAGE		= "damage";
	private const string ANIM_WAIT			= "wait";
	private const string MOVE_OBJECT_NAME	= "move";

	// cellPosIdx orders enemies by row, then column.
	private const int CELL_POS_IDX_ROW		= 1000;

	private const float SHOW_FADE_TIME		= 0.3f;
	private const float KILL_FADE_TIME		= 0.5f;

	public	EnemyData				m_EnemyData		= null;
	public	EnemySymbolObject		m_SymbolObj		= null;
	public	SURVIVE_TYPE			m_SurviveEvent	= SURVIVE_TYPE.NONE;
	// Opened cells spawn their enemy at half life.
	public	bool					mb_LifeHalf		= false;

	// Hits of the running attack: damageMaxCount is set by the attacker, damageCount counts up.
	public	int						damageCount		= 0;
	public	int						damageMaxCount	= 0;
	// Damage over time laid on it by the party's skills, and its kind (1: curse).
	public	int						mStatusDamage	= 0;
	public	int						mStatusAttribute= 0;

	private	int						m_EnemyID		= 0;
	private	bool					m_IsBoss		= false;
	private	MasterDataRTD.EnemyArrange	m_Arrange	= null;
	private	int						m_Level			= 1;
	private	int						m_MaxLife		= 1;
	private	int						m_Life			= 1;
	private	int						m_Attack		= 0;
	private	int						m_Defense		= 0;
	private	int						m_ActionCnt		= 1;
	private	int						m_ActionCntAddByLogic	= 0;
	private	int						m_ActionCntAddApplied	= 0;	// the part of m_ActionCntAddByLogic in the current wait
	private	MiscFlagBit				m_MiscFlag		= MiscFlagBit.NONE;

	private	int						m_InstanceId	= EnemyInstData.UNDEFINED_INSTANCE_ID;
	private	int						m_CellX			= 0;
	private	int						m_CellY			= 0;
	private	int						m_CellPosIdx	= 0;
	private	int						m_BossRushId	= 0;

	private	AtkLogicManager			m_AtkLogicManager	= new AtkLogicManager();
	private	EnemyAttackLogicTrigger	m_LogicTrigger		= new EnemyAttackLogicTrigger();

	private	Renderer[]				m_Renderers		= null;
	private	Animation[]				m_Animations	= null;
	private	Animation				m_MoveAnimation	= null;
	private	bool					m_Visible		= true;
	private	bool					m_Hidden		= false;
	private	bool					m_IsSymbol		= false;
	private	bool					m_EnableUpdateColor	= true;
	private	float					m_Alpha			= 1.0f;
	private	float					m_AlphaFrom		= 1.0f;
	private	float					m_AlphaTo		= 1.0f;
	private	float					m_AlphaTime		= 0.0f;
	private	float					m_AlphaElapsed	= 0.0f;
	private	bool					m_Fading		= false;

	public	int		EnemyID			{ get { return m_EnemyID; } }
	public	bool	IsBoss			{ get { return m_IsBoss; } }
	public	int		Type			{ get { return m_EnemyData != null ? m_EnemyData.Type : 0; } }
	public	int		Level			{ get { return m_Level; } }
	public	int		MaxLife			{ get { return m_MaxLife; } }
	public	int		Life
	{
		get { return m_Life; }
		set { m_Life = Mathf.Clamp( value, 0, m_MaxLife ); }
	}
	public	int		WaitCount		{ get { return m_EnemyData != null ? m_EnemyData.WaitCount : 1; } }
	public	int		currentActionCnt{ get { return m_ActionCnt; } }
	public	int		instanceId		{ get { return m_InstanceId; } }
	public	int		CellIndexX		{ get { return m_CellX; } }
	public	int		CellIndexY		{ get { return m_CellY; } }
	public	int		cellPosIdx		{ get { return m_CellPosIdx; } }
	// Number of its life gauges; picks the life bar template.
	public	int		LifeBarLength	{ get { return ( m_EnemyData != null ) ? Mathf.Max( 1, m_EnemyData.LengthUI ) : 1; } }

	// Users of the enemy (cells, the battle); it is released at 0.
	public	int		RefCount		{ get; set; }
	// Set once its death has been decided, so it is not killed twice.
	public	bool	KillFlg			{ get; set; }
	// Flat changes to attack and defence during the battle.
	public	int		AttackEnhance	{ get; set; }
	public	int		DefenceEnhance	{ get; set; }
	// Turns added to its wait by the party's bind skills, and the attribute a skill made it weak to.
	public	int		actionAddCountByElementBind	{ get; set; }
	public	int		actionAddCountByDragonBind	{ get; set; }
	public	int		addWeakAttribute			{ get; set; }

	public	AtkLogicManager			attackLogicManager	{ get { return m_AtkLogicManager; } }
	public	EnemyAttackLogicTrigger	logicTrigger		{ get { return m_LogicTrigger; } }

	void Update()
	{
		if( !m_EnableUpdateColor || !m_Fading ) {
			return;
		}
		m_AlphaElapsed += Time.deltaTime;
		if( m_AlphaElapsed >= m_AlphaTime ) {
			m_Alpha		= m_AlphaTo;
			m_Fading	= false;
		} else {
			m_Alpha		= Mathf.Lerp( m_AlphaFrom, m_AlphaTo, m_AlphaElapsed / m_AlphaTime );
		}
		ApplyAlpha();
	}

	/// <summary>
	/// Sets the enemy up from its master data at the level of its arrangement, with full life and
	/// one reference (the cell that spawned it).
	/// </summary>
	public void Init( int enemyID, bool isBoss, MasterDataRTD.EnemyArrange arrange, int bossRushId = 0 )
	{
		m_EnemyID		= enemyID;
		m_EnemyData		= ClientData.GetEnemyData( enemyID );
		m_IsBoss		= isBoss;
		m_Arrange		= arrange;
		m_BossRushId	= bossRushId;
		RefCount		= 1;
		KillFlg			= false;
		m_SurviveEvent	= SURVIVE_TYPE.NONE;
		m_MiscFlag		= MiscFlagBit.NONE;
		AttackEnhance	= 0;
		DefenceEnhance	= 0;

		m_Renderers		= GetComponentsInChildren<Renderer>( true );
		m_Animations	= GetComponentsInChildren<Animation>( true );
		m_MoveAnimation	= null;
		for( int i = 0; i < m_Animations.Length; i++ ) {
			if( m_Animations[i].name == MOVE_OBJECT_NAME ) {
				m_MoveAnimation = m_Animations[i];
				break;
			}
		}
		if( m_MoveAnimation == null && m_Animations.Length > 0 ) {
			m_MoveAnimation = m_Animations[0];
		}

		int level = ( arrange != null && arrange.lv_min > 0 ) ? arrange.lv_min : 1;
		LevelUpStatus( level );
		SetupLogics();
		ResetActionCnt();
	}

	/// <summary>
	/// Recomputes life, attack and defence for a level; life is refilled (half for an opened cell).
	/// </summary>
	public void LevelUpStatus( int level )
	{
		m_Level		= Mathf.Max( 1, level );
		if( m_EnemyData == null ) {
			return;
		}
		m_MaxLife	= Mathf.Max( 1, EnemyData.CalcMaxLifeByLevel( m_EnemyData, m_Level ) );
		m_Attack	= EnemyData.CalcAttackByLevel( m_EnemyData, m_Level );
		m_Defense	= EnemyData.CalcDefenceByLevel( m_EnemyData, m_Level );
		m_Life		= mb_LifeHalf ? Mathf.Max( 1, m_MaxLife / 2 ) : m_MaxLife;
	}

	/// <summary>
	/// Readies the enemy for battle: status and the logics of its logic group; its wait goes on.
	/// With a restore record (isRestore) the saved life, wait, enhances and logic state come back
	/// instead.
	/// </summary>
	public void SetupStatusAll( SaveGameRestore restore, bool isRestore )
	{
		LevelUpStatus( m_Level );
		AttackEnhance	= 0;
		DefenceEnhance	= 0;
		damageCount		= 0;
		damageMaxCount	= 0;
		mStatusDamage	= 0;
		mStatusAttribute= 0;

		// The cell manager's instance keeps the damage of earlier battles (and, in multiplay, of
		// the other players).
		if( m_InstanceId != EnemyInstData.UNDEFINED_INSTANCE_ID ) {
			EnemyInstData instData = Singleton<LevelCellManager>.Instance.GetEnemyInstData( m_InstanceId );
			if( instData != null ) {
				Life = Mathf.Min( m_Life, instData.m_Life );
			}
		}

		if( isRestore && restore != null ) {
			m_MaxLife		= Mathf.Max( 1, restore.m_EnemyLifeMax );
			Life			= restore.m_EnemyLifeNow;
			AttackEnhance	= restore.m_EnemyAtkEnhanse;
			DefenceEnhance	= restore.m_EnemyDefEnhanse;
			m_AtkLogicManager.ClearAtkLogics();
			m_LogicTrigger.Setup( FindLogicGroup(), this );
			// The trigger's restore takes the fired heal entry from here, so the heal does not come again.
			BattleManager.m_RestoreEnemyHealLogicGroupIndex = restore.m_EnemyHealLogicGroupIndex;
			if( restore.m_EnemyAtkLogicGroupIndex >= 0 ) {
				m_LogicTrigger.Restore( restore.m_EnemyAtkLogicGroupIndex );
			}
			if( restore.m_EnemyAtkLogics != null ) {
				m_AtkLogicManager.SetCountinuousAttackPatternsOnRestore( restore.m_EnemyAtkLogics, restore.m_EnemyAtkLogicParams );
			}
			if( restore.m_LogicsAtkEnhances != null ) {
				m_AtkLogicManager.SetAttackEnhancesOnRestore( restore.m_LogicsAtkEnhances );
			}
			m_AtkLogicManager.ExecOnBattleStart( true );
			// The saved wait already holds what the logics add.
			m_ActionCnt				= Mathf.Max( 1, restore.m_EnemyTurn );
			m_ActionCntAddApplied	= m_ActionCntAddByLogic;
		} else {
			SetupLogics();
			m_AtkLogicManager.ExecOnBattleStart( false );
			ApplyActionCntByLogic();
			if( ( m_MiscFlag & MiscFlagBit.FIRST_ACTION ) != 0 ) {
				m_ActionCnt = 1;
			}
		}
	}

	/// <summary>
	/// Registers the logics of its logic group's battle-start entry (none when it has no group).
	/// </summary>
	private void SetupLogics()
	{
		m_AtkLogicManager.ClearAtkLogics();
		m_LogicTrigger.Setup( FindLogicGroup(), this );
		m_LogicTrigger.Execute( EnemyAttackLogicTrigger.eTriggerType.BATTLE_START, false );
	}

	/// <summary>
	/// The logic group of this enemy in the level being played; null when it has none.
	/// </summary>
	private MasterDataRTD.LogicGroupData FindLogicGroup()
	{
		if( m_EnemyData == null || m_EnemyData.enemy_master == null || m_EnemyData.enemy_master.logic_group_id == 0 ) {
			return null;
		}
		MasterDataRTD.LevelDataMaster levelData = Singleton<LevelPanelManager>.Instance.levelDataMaster;
		if( levelData == null || levelData.logic_group_data == null ) {
			return null;
		}
		uint groupId = m_EnemyData.enemy_master.logic_group_id;
		for( int i = 0; i < levelData.logic_group_data.Length; i++ ) {
			MasterDataRTD.LogicGroupData group = levelData.logic_group_data[i];
			if( group != null && group.logic_group_id == groupId ) {
				return group;
			}
		}
		return null;
	}

	/// <summary>
	/// Places the enemy on a cell and links it to the cell manager's instance data of that cell
	/// (bossRushId picks among several on one cell).
	/// </summary>
	public void SetCellPosition( int cellX, int cellY, int bossRushId )
	{
		m_CellX			= cellX;
		m_CellY			= cellY;
		m_BossRushId	= bossRushId;
		m_CellPosIdx	= cellY * CELL_POS_IDX_ROW + cellX;

		EnemyInstData instData = Singleton<LevelCellManager>.Instance.GetEnemyInstData( cellX, cellY, bossRushId );
		m_InstanceId	= ( instData != null ) ? instData.GetInstanceId() : EnemyInstData.UNDEFINED_INSTANCE_ID;
		// The cell's instance was made at the cell's enemy level; the enemy takes the same level.
		if( instData != null && instData.m_Level > 0 && instData.m_Level != m_Level ) {
			LevelUpStatus( instData.m_Level );
		}
	}

	public MasterDataRTD.EnemyArrange GetEnemyArrange()
	{
		return m_Arrange;
	}

	//------------------------------------------------------------
	// Turns until it acts.

	public void SetActionCnt( int count )
	{
		m_ActionCnt = count;
	}

	/// <summary>
	/// Starts a new wait: its turn count, plus what its logics and the party's binds add; at least 1.
	/// </summary>
	public void ResetActionCnt()
	{
		m_ActionCnt				= Mathf.Max( 1, WaitCount + m_ActionCntAddByLogic + actionAddCountByElementBind + actionAddCountByDragonBind );
		m_ActionCntAddApplied	= m_ActionCntAddByLogic;
	}

	/// <summary>
	/// Logics that change its wait (QUICK, DELAY) add their value here while they are registered.
	/// </summary>
	public void AddActionCntByLogic( int add )
	{
		m_ActionCntAddByLogic += add;
	}

	/// <summary>
	/// Moves the current wait by what the registered logics add and the wait does not hold yet
	/// (logics that changed in the middle of a wait), keeping it at least 1. Calling it again
	/// changes nothing.
	/// </summary>
	public void ApplyActionCntByLogic()
	{
		int diff = m_ActionCntAddByLogic - m_ActionCntAddApplied;
		if( diff != 0 ) {
			m_ActionCnt				= Mathf.Max( 1, m_ActionCnt + diff );
			m_ActionCntAddApplied	= m_ActionCntAddByLogic;
		}
	}

	public void SetMiscFlagBit( MiscFlagBit bit, bool on )
	{
		if( on ) {
			m_MiscFlag |= bit;
			if( ( bit & MiscFlagBit.FIRST_ACTION ) != 0 ) {
				m_ActionCnt = 1;
			}
		} else {
			m_MiscFlag &= ~bit;
		}
	}

	//------------------------------------------------------------
	// Status.

	/// <summary>
	/// Attack with (enhance) the flat change and the percentages its logics add.
	/// </summary>
	public int GetAttack( bool enhance )
	{
		if( !enhance ) {
			return m_Attack;
		}
		int rate = 100 + m_AtkLogicManager.GetAttackEnhances();
		return Mathf.Max( 0, (int)( (float)m_Attack * (float)rate * 0.01f ) + AttackEnhance );
	}

	public int GetDefense( bool enhance )
	{
		if( !enhance ) {
			return m_Defense;
		}
		return Mathf.Max( 0, m_Defense + DefenceEnhance );
	}

	/// <summary>
	/// Lowers defence by a percentage of its base defence, never below 0.
	/// </summary>
	public void DefenceDown( int percent )
	{
		int down = (int)( (float)m_Defense * (float)percent * 0.01f );
		DefenceEnhance = Mathf.Max( DefenceEnhance - down, -m_Defense );
	}

	/// <summary>
	/// Takes damage (negative heals, up to max life). With a survive event a lethal hit leaves 1 life.
	/// Damage that takes its life below a threshold of its logic group switches its logics.
	/// </summary>
	public void AddDamage( int damage )
	{
		if( damage > 0 && m_SurviveEvent == SURVIVE_TYPE.SURVIVE && m_Life > 1 && m_Life <= damage ) {
			damage = m_Life - 1;
		}
		m_Life = Mathf.Clamp( m_Life - damage, 0, m_MaxLife );
		if( damage > 0 && IsAlive() ) {
			if( m_LogicTrigger.Execute( EnemyAttackLogicTrigger.eTriggerType.LIFE_REDUCE, true ) ) {
				ApplyActionCntByLogic();
			}
		}
	}

	public bool IsAlive()
	{
		return m_Life > 0;
	}

	public bool IsExpBall()
	{
		return m_EnemyData != null && m_EnemyData.IsExpBall();
	}

	/// <summary>
	/// Things on the field that are not fought as enemies: treasure, stairs, moving panels, walls,
	/// DvG objects and exp balls.
	/// </summary>
	public bool IsFieldObject()
	{
		if( m_EnemyData == null ) {
			return false;
		}
		switch( m_EnemyData.Type ) {
		case (int)EnemyData.ENEMY_TYPE.TREASURE:
		case (int)EnemyData.ENEMY_TYPE.STAIRS:
		case (int)EnemyData.ENEMY_TYPE.MOVING_PANEL:
		case (int)EnemyData.ENEMY_TYPE.WALL:
			return true;
		}
		return m_EnemyData.IsDvGObject() || m_EnemyData.IsExpBall();
	}

	/// <summary>
	/// Its life is gone: it fades out and its symbol goes away.
	/// </summary>
	public void Killed()
	{
		m_Life = 0;
		m_AtkLogicManager.ExtendedPhaseClear();
		SetAlpha( 0.0f, KILL_FADE_TIME );
		if( m_SymbolObj != null ) {
			m_SymbolObj.gameObject.SetActive( false );
		}
	}

	/// <summary>
	/// No cell and no battle uses it any more.
	/// </summary>
	public bool CanRelease()
	{
		return RefCount <= 0;
	}

	/// <summary>
	/// Drops its logics and symbol before the object is destroyed.
	/// </summary>
	public void UnLoad()
	{
		m_AtkLogicManager.ClearAtkLogics();
		if( m_SymbolObj != null ) {
			GameObject.Destroy( m_SymbolObj.gameObject );
			m_SymbolObj = null;
		}
		m_Renderers		= null;
		m_Animations	= null;
		m_MoveAnimation	= null;
	}

	//------------------------------------------------------------
	// Looks.

	public void Show( bool fadeIn = false )
	{
		m_Visible = true;
		ApplyVisible();
		// The fade needs the colour update; with it off the enemy shows at once.
		if( fadeIn && m_EnableUpdateColor ) {
			m_Alpha = 0.0f;
			ApplyAlpha();
			SetAlpha( 1.0f, SHOW_FADE_TIME );
		}
	}

	public void Hide()
	{
		m_Visible = false;
		ApplyVisible();
	}

	/// <summary>
	/// A hidden enemy (a closed exp ball) stays invisible whatever Show is called.
	/// </summary>
	public void SetHidden()
	{
		m_Hidden = true;
		ApplyVisible();
	}

	/// <summary>
	/// The DvG symbol takes the place of its model: the old symbol goes and the model is hidden.
	/// </summary>
	public void ChangeSymbolObject()
	{
		if( m_SymbolObj != null ) {
			GameObject.Destroy( m_SymbolObj.gameObject );
			m_SymbolObj = null;
		}
		m_IsSymbol = true;
		ApplyVisible();
	}

	private void ApplyVisible()
	{
		bool show = m_Visible && !m_Hidden;
		if( m_Renderers != null ) {
			for( int i = 0; i < m_Renderers.Length; i++ ) {
				if( m_Renderers[i] != null ) {
					m_Renderers[i].enabled = show && !m_IsSymbol;
				}
			}
		}
		if( m_SymbolObj != null && m_SymbolObj.gameObject.activeSelf != show ) {
			m_SymbolObj.gameObject.SetActive( show && IsAlive() );
		}
	}

	/// <summary>
	/// Fades its alpha to a value over time seconds (at once for 0).
	/// </summary>
	public void SetAlpha( float alpha, float time )
	{
		if( time <= 0.0f ) {
			m_Alpha		= alpha;
			m_Fading	= false;
			ApplyAlpha();
			return;
		}
		m_AlphaFrom		= m_Alpha;
		m_AlphaTo		= alpha;
		m_AlphaTime		= time;
		m_AlphaElapsed	= 0.0f;
		m_Fading		= true;
	}

	/// <summary>
	/// Switches the per-frame colour update (the fade) on or off.
	/// </summary>
	public void SetEnableUpdateColor( bool enable )
	{
		m_EnableUpdateColor = enable;
	}

	private void ApplyAlpha()
	{
		if( m_Renderers == null ) {
			return;
		}
		for( int i = 0; i < m_Renderers.Length; i++ ) {
			if( m_Renderers[i] == null || m_Renderers[i].material == null ) {
				continue;
			}
			Color color = m_Renderers[i].material.color;
			color.a = m_Alpha;
			m_Renderers[i].material.color = color;
		}
	}

	public void AnimPause()
	{
		SetAnimationSpeed( 0.0f );
	}

	public void AnimReplay()
	{
		SetAnimationSpeed( 1.0f );
	}

	private void SetAnimationSpeed( float speed )
	{
		if( m_Animations == null ) {
			return;
		}
		for( int i = 0; i < m_Animations.Length; i++ ) {
			if( m_Animations[i] == null ) {
				continue;
			}
			foreach( AnimationState state in m_Animations[i] ) {
				state.speed = speed;
			}
		}
	}

	/// <summary>
	/// A boss that changed form comes on with the to-battle animation added by EnemyManager.
	/// </summary>
	public void PlayAppearAnimation_ForBoss()
	{
		Animation anim = GetComponent<Animation>();
		if( anim != null && anim.GetClip( GlobalDefines.ANIM_TO_BATTLE ) != null ) {
			anim.Play( GlobalDefines.ANIM_TO_BATTLE );
		}
	}

	/// <summary>
	/// Plays its damage motion once, then goes back to waiting.
	/// </summary>
	public void PlayDamageAnim()
	{
		if( m_MoveAnimation == null || m_MoveAnimation.GetClip( ANIM_DAMAGE ) == null ) {
			return;
		}
		m_MoveAnimation.Stop();
		m_MoveAnimation.Play( ANIM_DAMAGE );
		if( m_MoveAnimation.GetClip( ANIM_WAIT ) != null ) {
			m_MoveAnimation.CrossFadeQueued( ANIM_WAIT );
		}
	}
}
