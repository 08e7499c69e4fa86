using UnityEngine;

/// <summary>
/// The battle's state and its sequence: it starts when the enemy manager has an enemy to fight,
/// waits for the party's panels, works out and deals the party's damage (class attack, links,
/// buffs, weakness, defence, guards) after the critical cut-in when one plays, lets the enemy count
/// down and attack and its logics answer, carries active and limit skills and time stops, and
/// ends on a defeated enemy, a cleared tutorial quest or a fallen party. Also keeps the battle UI
/// pieces the scene hands it.
/// </summary>
public sealed partial class BattleManager
{
	/// <summary>
	/// The quest's challenges (up to three, null where the quest has none), whether each is
	/// cleared, and the counts the quest keeps for them.
	/// </summary>
	public class BattleChallengeData
	{
		public const int CHALLENGE_MAX = 3;

		public MasterDataRTD.QuestChallengeMaster[] m_ChallengeMaster = new MasterDataRTD.QuestChallengeMaster[CHALLENGE_MAX];
		public bool[] m_State = new bool[CHALLENGE_MAX];
		public Challenge.ChallengeData m_Data = new Challenge.ChallengeData();

		public void Setup(MasterDataRTD.QuestMaster quest)
		{
			m_Data.Init();
			int[] ids = (quest != null) ? new int[] { quest.challenge_id_0, quest.challenge_id_1, quest.challenge_id_2 } : new int[CHALLENGE_MAX];
			for (int i = 0; i < CHALLENGE_MAX; i++)
			{
				m_ChallengeMaster[i] = FindChallenge(ids[i]);
				// Cleared in an earlier play (the login's challenge records).
				m_State[i] = m_ChallengeMaster[i] != null && ClientData.m_PlayerLogin != null && ClientData.m_PlayerLogin.GetQuesutChallengeFlag(quest.id, ids[i]);
			}
		}

		/// <summary>
		/// At the quest's clear: marks each challenge the play met from the counts and its master's
		/// values; the ids of those met, to send with the clear.
		/// </summary>
		public System.Collections.Generic.List<int> Judge()
		{
			System.Collections.Generic.List<int> met = new System.Collections.Generic.List<int>();
			for (int i = 0; i < CHALLENGE_MAX; i++)
			{
				if (m_ChallengeMaster[i] != null && IsMet(i))
				{
					m_State[i] = true;
					met.Add(m_ChallengeMaster[i].id);
				}
			}
			return met;
		}

		private bool IsMet(int i)
		{
			MasterDataRTD.QuestChallengeMaster master = m_ChallengeMaster[i];
			switch ((Challenge.ECHALLENGE_TYPE)master.type)
			{
			case Challenge.ECHALLENGE_TYPE.SOUL:			return Party.Soul >= master.param_0;
			case Challenge.ECHALLENGE_TYPE.UNIT_ID:			return PartyCount(u => u.id == master.param_0) > 0;
			case Challenge.ECHALLENGE_TYPE.UNIT_RARITY:		return PartyCount(u => u.category > master.param_0) == 0;
			case Challenge.ECHALLENGE_TYPE.UNIT_CLASS:		return PartyCount(u => u.style != master.param_0) == 0;
			case Challenge.ECHALLENGE_TYPE.UNIT_ELEMENT:	return PartyCount(u => u.attribute != master.param_0) == 0;
			case Challenge.ECHALLENGE_TYPE.WANTED:			return m_Data.KnockDownCount[i] > 0;
			case Challenge.ECHALLENGE_TYPE.DEFEAT:			return m_Data.KnockDownCount[i] >= Mathf.Max(1, master.param_1);
			case Challenge.ECHALLENGE_TYPE.NO_CONTINUE:		return !m_Data.Continue;
			case Challenge.ECHALLENGE_TYPE.NO_DAMAGE:		return !m_Data.Damage;
			case Challenge.ECHALLENGE_TYPE.NO_SKILL:		return !m_Data.Skill;
			case Challenge.ECHALLENGE_TYPE.NO_ATTACK:		return !m_Data.Attack;
			case Challenge.ECHALLENGE_TYPE.LIMIT_A_SKILL:
				int uses = 0;
				foreach (int n in m_Data.ActiveSkillUseCount) uses += n;
				return uses <= master.param_0;
			}
			return false;
		}

		/// <summary>The party's members whose unit master matches.</summary>
		private static int PartyCount(System.Predicate<MasterDataRTD.UnitMaster> match)
		{
			int n = 0;
			for (int i = 0; i < Party.GetUnitNum(); i++)
			{
				CharacterData c = Party.GetCharacterData(i);
				if (c != null && c.m_UnitMaster != null && match(c.m_UnitMaster)) n++;
			}
			return n;
		}

		private static MasterDataRTD.QuestChallengeMaster FindChallenge(int id)
		{
			if (id == 0 || ClientData.m_QuestChallengeMaster == null)
			{
				return null;
			}
			for (int i = 0; i < ClientData.m_QuestChallengeMaster.Length; i++)
			{
				if (ClientData.m_QuestChallengeMaster[i] != null && ClientData.m_QuestChallengeMaster[i].id == id)
				{
					return ClientData.m_QuestChallengeMaster[i];
				}
			}
			return null;
		}
	}

	/// <summary>
	/// The tips told when a multiplay quest cannot give the rest time: a one-button dialog.
	/// </summary>
	public class BattleTips
	{
		private Dialog m_Dialog = null;

		public void Open()
		{
			// A tip still on screen is not opened twice.
			if (m_Dialog != null && m_Dialog.dmode != Dialog.Mode.Deactive)
			{
				return;
			}
			m_Dialog = Dialog.Open1B("BATTLE_TIPS_MULTI_REST", "BTN_OK", true);
		}
	}

	/// <summary>
	/// A battle counter the scene shows (the soul-zero slot, the skill counter); Exit stops its
	/// animation and hides it.
	/// </summary>
	public class BattleCounterUI : MonoBehaviour
	{
		public void Exit()
		{
			Animation anim = GetComponent<Animation>();
			if (anim != null)
			{
				anim.Stop();
			}
			gameObject.SetActive(false);
		}
	}

	// 敵UIの数
	private const int ENEMY_UI_MAX = 3;
	// パネルのクラス数(剣・槍・弓・魔・回復)
	private const int PANEL_CLASS_NUM = 5;
	// 敵ターン・スキル演出の待ち時間
	private const float ENEMY_ATTACK_WAIT = 0.5f;
	private const float BATTLE_START_WAIT = 0.5f;
	private const float GAME_OVER_FADE_TIME = 1.0f;
	// 会心の倍率
	private const float CRITICAL_SCALE = 1.5f;
	// 攻撃一回で溜まる奥義ゲージ
	private const int LIMIT_POINT_PER_ATTACK = 10;

	public readonly Color FADE_COLOR_CLEAR = new Color(1.0f, 1.0f, 1.0f, 0.0f);
	public readonly Color FADE_COLOR_WHITE = new Color(1.0f, 1.0f, 1.0f, 1.0f);

	// 前回の敵の回復ロジックの番号(リストア用)
	public static int m_RestoreEnemyHealLogicGroupIndex = -1;

	// ----- シーンのUI -----
	public SkillPanel		SkillPanel;
	public Chain			m_Chain;
	public Combo			m_Combo;
	public TurnCounter		TurnCounter;
	public UILifeEnemy[]	MonsterLife;					// ライフバーの長さ毎の雛形
	public int				MonsterLifeScale = 0;
	public BattleCounterUI	m_SlotAnimation;
	public BattleCounterUI	m_UISkillCounter;
	public BattleTips		Tips = new BattleTips();
	public float			m_EnemyTurnWaitTime = 0.0f;		// マルチの敵ターン待ち時間

	[SerializeField]
	private UISprite		m_ScreenMask;

	// ----- 戦闘状態 -----
	public ClassParam[]		classParam = new ClassParam[PANEL_CLASS_NUM];
	public int				SelectBattlePanelLength = 0;
	public bool				PanelCopyFlg = false;			// 次の移動パネルを複製
	public bool				HealFlg = true;					// 回復パネルが効く
	public bool				TimeStopFlg = false;
	public bool				isRunningShuffleAttack = false;
	public BattleChallengeData m_BattleChallengeData = new BattleChallengeData();

	private BattleUISet[]	m_UISet = new BattleUISet[ENEMY_UI_MAX];
	private BattleUISet		m_targetUISet = null;
	private Enemy			m_targetEnemy = null;
	private Enemy[]			m_Enemies = new Enemy[ENEMY_UI_MAX];
	private int				m_enemyNum = 0;

	private BattleSequence	m_Sequence = BattleSequence.Idle;
	private bool			m_InBattle = false;
	private bool			m_HasUI = false;				// 敵UI(ゲージ・ターン数)がある
	private float			m_SeqTimer = 0.0f;
	private float			m_FinishCount = 0.0f;
	private int				m_IgnoreComboCount = 0;
	private float			m_TimeStopRest = 0.0f;
	private bool			m_SkillFromActive = false;
	private bool			m_WaitTutorial = false;
	private CutInDirector	m_CutInDirector = null;
	private Handler			m_TutorialEvent = null;

	private Color			m_FadeColorStart;
	private Color			m_FadeColorEnd;
	private float			m_FadeTime;
	private float			m_FadeTimeLimit;
	private bool			m_PlayingFade;

	private float			m_VibrationTime = 0.0f;
	private float			m_VibrationPower = 0.0f;
	private Vector3			m_VibrationOrigin = Vector3.zero;
	private bool			m_Vibrating = false;

	/// <summary>
	/// The battle manager when one is in the scene, without making one.
	/// </summary>
	internal static BattleManager GetInstanceIfExists()
	{
		return m_Instance;
	}

	public Enemy targetEnemy
	{
		get { return m_targetEnemy; }
	}

	/// <summary>
	/// Seconds left before the sequence moves on from the party's attack (or a skill).
	/// </summary>
	public float FinishCount
	{
		get { return m_FinishCount; }
		set { m_FinishCount = value; }
	}

	public void AddFinishCount(float add)
	{
		m_FinishCount += add;
	}

	public Enemy GetEnemy(int index)
	{
		if (index < 0 || index >= m_enemyNum)
		{
			return null;
		}
		return m_Enemies[index];
	}

	protected override void Awake()
	{
		base.Awake();
		// Without a message strip in the scene the messages still queue on one of its own.
		if (SkillPanel == null)
		{
			SkillPanel = gameObject.AddComponent<SkillPanel>();
		}
		for (int i = 0; i < m_UISet.Length; i++)
		{
			m_UISet[i] = new BattleUISet();
		}
		InitPanelData();
		InitFade();
		m_BattleChallengeData.Setup(ClientData.m_SelectedQuest);
		m_RestoreEnemyHealLogicGroupIndex = -1;
	}

	/// <summary>
	/// The party's panel input is awaited: a battle runs, nothing is being played out and no
	/// tutorial holds the battle.
	/// </summary>
	internal bool IsWaitPartyInput()
	{
		return m_InBattle && m_Sequence == BattleSequence.Idle && !m_WaitTutorial;
	}

	//-------------------- [ パネル ] --------------------//
	/// <summary>
	/// Clears the per-class counts of the panels sent: no attacks, scale 1, no links.
	/// </summary>
	public void InitPanelData()
	{
		for (int i = 0; i < classParam.Length; i++)
		{
			classParam[i].AttackCnt = 0;
			classParam[i].AttackScale = 1.0f;
			classParam[i].AttackLinkCnt = 0;
		}
	}

	/// <summary>
	/// The party sent its panels: the attack is played out next frame.
	/// </summary>
	public void StartPanelAttack()
	{
		if (!m_InBattle)
		{
			return;
		}
		m_Sequence = BattleSequence.PartyPanelAttack;
	}

	//-------------------- [ ダメージ ] --------------------//
	/// <summary>
	/// While an enemy's full guard holds (see SetupIgnoreComboCount) a hit does nothing; each
	/// hit checked uses up one guarded hit.
	/// </summary>
	public void CheckDamageByIgnoreComboCount(ref int damage)
	{
		if (m_IgnoreComboCount > 0)
		{
			damage = 0;
		}
		DecrementIgnoreComboCount();
	}

	public void DecrementIgnoreComboCount()
	{
		// int.MaxValue stands for a guard that the whole attack cannot break.
		if (m_IgnoreComboCount > 0 && m_IgnoreComboCount != int.MaxValue)
		{
			m_IgnoreComboCount--;
		}
	}

	/// <summary>
	/// The full guard of the target's logics for this attack: GUARD_COMBO_LESS guards its first
	/// hits (its parameter's count), GUARD_COMBO_MORE guards the whole attack unless the party
	/// linked at least its parameter's panels.
	/// </summary>
	private void SetupIgnoreComboCount()
	{
		m_IgnoreComboCount = 0;
		if (m_targetEnemy == null || m_targetEnemy.attackLogicManager == null)
		{
			return;
		}
		int less = m_targetEnemy.attackLogicManager.GetIgnorePartyAttackCountLess();
		int more = m_targetEnemy.attackLogicManager.GetIgnorePartyAttackCountMore();
		if (less > 0)
		{
			m_IgnoreComboCount = less;
		}
		if (more > 0 && SelectBattlePanelLength < more)
		{
			m_IgnoreComboCount = int.MaxValue;
		}
	}

	/// <summary>
	/// Deals a skill's damage to the target and shows it: the target's logics may change it, the
	/// enemy, its copy in the cell manager and (in multiplay) the other players take it. The hit
	/// shows after the earlier hits unless immediate. Returns where the damage shows.
	/// </summary>
	public Vector3 AddDamageToEnemyBySkill(int damage, int weaknessAttr, bool immediate)
	{
		Vector3 pos;
		GetDamagePos(out pos);
		if (m_targetEnemy == null)
		{
			return pos;
		}
		float delay = immediate ? 0.0f : GlobalDefines.BattleEffectStartDelay + m_targetEnemy.damageCount * GlobalDefines.BattleEffectDelay;
		DealDamage(damage, weaknessAttr, ref pos, delay);
		return pos;
	}

	private int DealDamage(int damage, int weaknessAttr, ref Vector3 pos, float delay)
	{
		if (m_targetEnemy.attackLogicManager != null)
		{
			m_targetEnemy.attackLogicManager.ExecReceiveDamage(ref damage);
		}
		damage = Mathf.Max(0, damage);
		m_targetEnemy.AddDamage(damage);
		Singleton<LevelCellManager>.Instance.AddDamageToEnemy(m_targetEnemy.instanceId, damage);
		if (ResidentManager.IsMultiplay())
		{
			Singleton<MultiplayQuestManager>.Instance.RequestEvent_SyncEnemyDamage(m_targetEnemy.instanceId, damage, m_targetEnemy.Life, MultiDefines.DamageType.PartyAttack);
		}
		if (m_HasUI)
		{
			CreateDamageUI(damage, ref pos, delay, weaknessAttr);
			UICounterFactory.UpdateTotalCounter(damage);
		}
		return damage;
	}

	/// <summary>
	/// A skill's hit on the target in its own attribute: weakness doubles it, and the target's
	/// death is played out after the skill.
	/// </summary>
	internal void AddSkillAttack(int damage, PlayerUnitData.UnitAttribute attr)
	{
		if (m_targetEnemy == null || !m_targetEnemy.IsAlive() || damage <= 0)
		{
			return;
		}
		int weakAttr = 0;
		if (ActiveSkillManager.CheckAttributeWeak(attr, ref weakAttr))
		{
			damage = (int)((float)damage * GlobalDefines.BattleSkillWeeknessScale);
		}
		if (m_HasUI && UICounterFactory.Total == null)
		{
			CreateTotalDamageUI();
		}
		AddDamageToEnemyBySkill(damage, weakAttr, false);
		m_targetEnemy.damageCount++;
		if (!m_targetEnemy.IsAlive())
		{
			FinishEnemy();
		}
	}

	/// <summary>
	/// Another player's hit on an enemy (multiplay): the enemy of that instance takes it at once,
	/// and the target's life bar follows.
	/// </summary>
	public void AddTemporaryDamage(int instanceId, int damage)
	{
		Enemy enemy = null;
		if (m_targetEnemy != null && m_targetEnemy.instanceId == instanceId)
		{
			enemy = m_targetEnemy;
		}
		else
		{
			enemy = Singleton<EnemyManager>.Instance.GetEnemy(instanceId);
		}
		if (enemy == null || !enemy.IsAlive())
		{
			return;
		}
		enemy.AddDamage(damage);
		if (enemy == m_targetEnemy && m_HasUI)
		{
			UpdateEnemyLifeBar();
		}
	}

	/// <summary>
	/// Puts the enemy's action off by turn turns (all enemies with allEnemies); with playEffect
	/// the turn counter shows it.
	/// </summary>
	public void DelayEnemyTurn(int turn, bool allEnemies, bool playEffect)
	{
		if (turn == 0)
		{
			return;
		}
		for (int i = 0; i < m_enemyNum; i++)
		{
			Enemy enemy = m_Enemies[i];
			if (enemy == null || !enemy.IsAlive())
			{
				continue;
			}
			if (!allEnemies && enemy != m_targetEnemy)
			{
				continue;
			}
			enemy.SetActionCnt(Mathf.Max(1, enemy.currentActionCnt + turn));
			if (playEffect && m_UISet[i].m_turnCounter != null)
			{
				m_UISet[i].m_turnCounter.PlayEffect(UITurnCounter.EffectType.DelayAttack);
			}
		}
		RefreshTurnCounter();
	}

	private void RefreshTurnCounter()
	{
		if (m_InBattle && m_HasUI)
		{
			UpdateTurnCounter();
		}
	}

	/// <summary>
	/// The target's life is gone: the finish effect plays (without the battle UI only the kill
	/// flag is set).
	/// </summary>
	private void FinishEnemy()
	{
		if (m_targetEnemy.KillFlg)
		{
			return;
		}
		if (m_HasUI)
		{
			CreateFinishEffectUI();
		}
		else
		{
			m_targetEnemy.KillFlg = true;
		}
	}

	//-------------------- [ スキル ] --------------------//
	/// <summary>
	/// Stops time for time seconds: the enemy does not act, the panels the party sends pile up,
	/// and when time runs again they are played out as one attack.
	/// </summary>
	public void ExecSkillTimeStop(int time, bool fromActiveSkill)
	{
		if (TimeStopFlg || time <= 0)
		{
			return;
		}
		TimeStopFlg = true;
		m_TimeStopRest = (float)time;
		InitPanelData();
		SelectBattlePanelLength = 0;
		m_SkillFromActive = fromActiveSkill;
	}

	private void EndTimeStop()
	{
		TimeStopFlg = false;
		m_TimeStopRest = 0.0f;
		Party.ForEachUnit(delegate(Character unit)
		{
			unit.CharaData.TimeStopFlg = false;
		});
		Singleton<PanelSkillManager>.Instance.UnlimitedWeapon_End();
		m_Sequence = (SelectBattlePanelLength > 0) ? BattleSequence.PartyPanelAttack_Body : BattleSequence.ReturnToPartyTurn;
	}

	/// <summary>
	/// A skill was carried out (fromActiveSkill false: a limit skill): its effect is played out
	/// before the party goes on.
	/// </summary>
	public void ChangeSeqToUseActiveSkill(bool fromActiveSkill)
	{
		m_SkillFromActive = fromActiveSkill;
		m_Sequence = BattleSequence.UseActiveSkill;
	}

	//-------------------- [ チュートリアル ] --------------------//
	public void ChangeSeqToPartyAction_ForTuto()
	{
		m_WaitTutorial = false;
		m_TutorialEvent = null;
		m_Sequence = BattleSequence.Idle;
	}

	public void ChangeSeqToQuestClear_ForTuto()
	{
		m_WaitTutorial = false;
		m_TutorialEvent = null;
		m_Sequence = BattleSequence.ChangeToClearQuestPhase;
	}

	/// <summary>
	/// The tutorial takes the battle over: the event runs on the next frame and the party waits
	/// until the tutorial hands the battle back.
	/// </summary>
	public void ChangeSeqToTutorialEvent_ForTuto(Handler tutorialEvent)
	{
		m_WaitTutorial = true;
		m_TutorialEvent = tutorialEvent;
		m_Sequence = BattleSequence.Idle;
	}

	public void PausePartyEnemyAnim_ForTuto()
	{
		Party.ForEachUnit(delegate(Character unit)
		{
			if (unit.AnimeControl != null)
			{
				unit.AnimeControl.PauseAnimation();
			}
		});
		if (m_targetEnemy != null)
		{
			m_targetEnemy.AnimPause();
		}
	}

	public void ReplayPartyEnemyAnim_ForTuto()
	{
		Party.ForEachUnit(delegate(Character unit)
		{
			if (unit.AnimeControl != null)
			{
				unit.AnimeControl.ReplayAnimation();
			}
		});
		if (m_targetEnemy != null)
		{
			m_targetEnemy.AnimReplay();
		}
	}

	//-------------------- [ 演出 ] --------------------//
	/// <summary>
	/// Shakes the main camera for time seconds by up to power.
	/// </summary>
	public void StartVibration(float time, float power)
	{
		Camera cam = Camera.main;
		if (cam == null)
		{
			return;
		}
		if (!m_Vibrating)
		{
			m_VibrationOrigin = cam.transform.localPosition;
		}
		m_Vibrating = true;
		m_VibrationTime = Mathf.Max(m_VibrationTime, time);
		m_VibrationPower = power;
	}

	private void UpdateVibration()
	{
		if (!m_Vibrating)
		{
			return;
		}
		Camera cam = Camera.main;
		m_VibrationTime -= Time.deltaTime;
		if (cam == null)
		{
			m_Vibrating = false;
			return;
		}
		if (m_VibrationTime <= 0.0f)
		{
			m_Vibrating = false;
			m_VibrationTime = 0.0f;
			cam.transform.localPosition = m_VibrationOrigin;
			return;
		}
		Vector3 offset = new Vector3(Random.Range(-m_VibrationPower, m_VibrationPower), Random.Range(-m_VibrationPower, m_VibrationPower), 0.0f);
		cam.transform.localPosition = m_VibrationOrigin + offset;
	}

	//-------------------- [ シーケンス ] --------------------//
	private void Update()
	{
		UpdateFade();
		UpdateVibration();

		// The tutorial's event runs every frame while it holds the battle (its message waits to be
		// answered) until it hands the battle back.
		if (m_WaitTutorial && m_TutorialEvent != null)
		{
			m_TutorialEvent();
		}

		if (TimeStopFlg && m_Sequence == BattleSequence.Idle)
		{
			m_TimeStopRest -= Time.deltaTime;
			if (m_TimeStopRest <= 0.0f)
			{
				EndTimeStop();
			}
		}

		switch (m_Sequence)
		{
		case BattleSequence.Idle:
			UpdateIdle();
			break;
		case BattleSequence.StartBattle:
			m_SeqTimer = BATTLE_START_WAIT;
			m_Sequence = BattleSequence.StartBattle_Sub1;
			break;
		case BattleSequence.StartBattle_Sub1:
			m_SeqTimer -= Time.deltaTime;
			if (m_SeqTimer <= 0.0f)
			{
				m_Sequence = BattleSequence.Idle;
				StartTutorialTurn();
			}
			break;
		case BattleSequence.PartyPanelAttack:
			SeqPartyPanelAttack();
			break;
		case BattleSequence.WaitCutinAnimation:
			if (m_CutInDirector == null || m_CutInDirector.EndFlg)
			{
				m_Sequence = BattleSequence.PartyPanelAttack_Body;
			}
			break;
		case BattleSequence.PartyPanelAttack_Body:
			SeqPartyPanelAttackBody();
			break;
		case BattleSequence.WaitFinishCount:
			SeqWaitFinishCount();
			break;
		case BattleSequence.CheckDeathPartyEnemy:
			SeqCheckDeath(true);
			break;
		case BattleSequence.StartEnemyAction:
			SeqStartEnemyAction();
			break;
		case BattleSequence.EnemyAttack:
			SeqEnemyAttack();
			break;
		case BattleSequence.ExtendedEnemyAction:
			SeqExtendedEnemyAction();
			break;
		case BattleSequence.ReturnToPartyTurn:
			SeqReturnToPartyTurn();
			break;
		case BattleSequence.KillEnemy:
			SeqKillEnemy();
			break;
		case BattleSequence.ChangeToMovePhase:
			// The tutorial's battle end comes first: the field's move phase then gives the panels back.
			if (Singleton<TutorialManager>.Instance != null && ClientData.IsUnclearedTutorialQuest())
			{
				Singleton<TutorialManager>.Instance.FieldEvent_BattleEnd();
			}
			EndBattle();
			m_Sequence = BattleSequence.Idle;
			break;
		case BattleSequence.UseActiveSkill:
			m_FinishCount = Mathf.Max(m_FinishCount, GlobalDefines.BattleFinishFirstCount);
			m_Sequence = BattleSequence.WaitActiveSkill;
			break;
		case BattleSequence.WaitActiveSkill:
			m_FinishCount -= Time.deltaTime;
			if (m_FinishCount <= 0.0f)
			{
				m_FinishCount = 0.0f;
				m_Sequence = BattleSequence.WaitActiveSkill_Sub1;
			}
			break;
		case BattleSequence.WaitActiveSkill_Sub1:
			UICounterFactory.ReleaseTotalDamage();
			// A limit skill's dialog took the panels when it opened: its skill played out, they are given back.
			if (!m_SkillFromActive)
			{
				Singleton<SelectPanelManager>.Instance.EnableSelect(SelectPanelManager.DisableBit.Default);
			}
			// The skill takes no turn: the party goes on unless it defeated the enemy.
			m_Sequence = (m_InBattle && m_targetEnemy != null && !m_targetEnemy.IsAlive()) ? BattleSequence.KillEnemy : BattleSequence.Idle;
			break;
		case BattleSequence.ChangeToClearQuestPhase:
			if (m_InBattle && m_targetEnemy != null && m_targetEnemy.IsAlive())
			{
				Singleton<EnemyManager>.Instance.KillCurrentBattleEnemy();
			}
			FadeOut(GAME_OVER_FADE_TIME);
			m_Sequence = BattleSequence.ChangeToClearQuestPhase_Sub1;
			break;
		case BattleSequence.ChangeToClearQuestPhase_Sub1:
			if (!FadePlaying())
			{
				EndBattle();
				FadeIn(GAME_OVER_FADE_TIME);
				Singleton<QuestUIManager>.Instance.PlayClearQuest();
				ClientData.m_ChallengeID = m_BattleChallengeData.Judge();
				Singleton<ComManager>.Instance.ClearQuest(ClientData.m_SelectedQuest.id);
				m_Sequence = BattleSequence.ChangeToClearQuestPhase_Sub2;
			}
			break;
		case BattleSequence.ChangeToClearQuestPhase_Sub2:
			// The banner is played out and the server has the clear: the result is shown where the
			// quest was chosen (the first tutorial quest goes on in the title).
			if (!Singleton<QuestUIManager>.Instance.IsPlayClearQuest() && ComManager.IsEnd())
			{
				ClientData.m_BattleWin = (ComManager.m_LastError == CommunicationRTD.PROC_CODE.OK);
				// A cleared quest leaves nothing to resume.
				if (ClientData.m_BattleWin)
				{
					SaveDataManager.SaveFuncGameRestoreClear();
				}
				m_Sequence = BattleSequence.Idle;
				ApplicationRTD.SceneManager.ChangeScene(ClientData.m_SelectedQuest.id == GlobalDefines.BUNDLE_LEVEL_DATA_MASTER_ID[0] ? GlobalDefines.SCENE_INDEX.TITLE : GlobalDefines.SCENE_INDEX.MAIN_MENU);
			}
			break;
		case BattleSequence.ChangeToGameOverPhase:
			FadeOut(GAME_OVER_FADE_TIME);
			m_Sequence = BattleSequence.ChangeToGameOverPhase_Sub1;
			break;
		case BattleSequence.ChangeToGameOverPhase_Sub1:
			if (!FadePlaying())
			{
				Singleton<QuestUIManager>.Instance.PlayGameOver();
				Singleton<GameStatus>.Instance.OpenContinueDialog();
				m_Sequence = BattleSequence.PartyResurrection;
			}
			break;
		case BattleSequence.PartyResurrection:
			// The continue screen's answer: continuing revives the party at full life and the battle
			// goes on; giving up ends the quest.
			if (Singleton<GameStatus>.Instance.continueResult == GameStatus.ContinueResult.Continue)
			{
				Singleton<QuestUIManager>.Instance.StopGameOver();
				Party.FluctuationLife(-Party.GetMaxLife(), false);
				FadeIn(GAME_OVER_FADE_TIME);
				m_Sequence = BattleSequence.ReturnToPartyTurn;
			}
			else if (Singleton<GameStatus>.Instance.continueResult == GameStatus.ContinueResult.GiveUp)
			{
				EndBattle();
				m_Sequence = BattleSequence.Idle;
				ApplicationRTD.SceneManager.ChangeScene(GlobalDefines.SCENE_INDEX.MAIN_MENU);
			}
			break;
		default:
			m_Sequence = BattleSequence.Idle;
			break;
		}
	}

	/// <summary>
	/// Outside a battle it waits for the enemy manager's battle enemy; in a battle it follows an
	/// enemy that changed into another (a boss turning into its next form).
	/// </summary>
	private void UpdateIdle()
	{
		Enemy encount = Singleton<EnemyManager>.Instance.GetEncountEnemy();
		if (!m_InBattle)
		{
			if (encount != null && encount.IsAlive() && !encount.IsFieldObject())
			{
				StartBattle(encount);
			}
			return;
		}
		if (encount != null && encount != m_targetEnemy && encount.IsAlive())
		{
			m_targetEnemy = encount;
			m_Enemies[0] = encount;
			if (encount.currentActionCnt <= 0)
			{
				encount.ResetActionCnt();
			}
			if (m_HasUI)
			{
				SetupBattleUISet_AfterChangeUnitEnemy();
			}
			RefreshTurnCounter();
		}
	}

	private void StartBattle(Enemy enemy)
	{
		m_InBattle = true;
		AppSingleton<GameStatusManager.StatusManager>.Instance.ChangeGameState(GameStatusManager.GameState.GameStateBattle);
		m_targetEnemy = enemy;
		for (int i = 0; i < m_Enemies.Length; i++)
		{
			m_Enemies[i] = null;
		}
		m_Enemies[0] = enemy;
		m_enemyNum = 1;
		if (enemy.currentActionCnt <= 0)
		{
			enemy.ResetActionCnt();
		}
		m_targetUISet = m_UISet[0];
		m_HasUI = (MonsterLife != null && MonsterLife.Length >= enemy.LifeBarLength && TurnCounter != null);
		if (m_HasUI)
		{
			SetupBattleUISet();
			SetActiveBattleUI(true);
		}
		// A tutorial's lesson may mark the enemy met (tutorial 2's acts first).
		if (Singleton<TutorialManager>.Instance != null && ClientData.IsUnclearedTutorialQuest())
		{
			Singleton<TutorialManager>.Instance.SetEnemyState(enemy);
		}
		RefreshTurnCounter();
		if (m_Chain != null)
		{
			m_Chain.Init();
		}
		if (m_Combo != null)
		{
			m_Combo.Init();
		}
		InitPanelData();
		SelectBattlePanelLength = 0;
		HealFlg = true;
		if (enemy.attackLogicManager != null)
		{
			enemy.attackLogicManager.ExecOnBattleStart(false);
			enemy.attackLogicManager.ExecOnStartLogic();
		}
		if (TurnCounter != null)
		{
			TurnCounter.ResetCount();
		}
		m_Sequence = BattleSequence.StartBattle;
	}

	private void EndBattle()
	{
		if (m_HasUI)
		{
			OnKillEnemy_UI();
			SetActiveBattleUI(false);
		}
		StopSlotCounterUI();
		UICounterFactory.ReleaseTotalDamage();
		if (m_targetEnemy != null)
		{
			Singleton<EnemyManager>.Instance.ClearCurrentBattleEnemy(m_targetEnemy);
		}
		Singleton<ActiveSkillManager>.Instance.OnEndBattle();
		Singleton<PanelSkillManager>.Instance.LimitEnemyDamage_Init();
		if (TimeStopFlg)
		{
			TimeStopFlg = false;
			Singleton<PanelSkillManager>.Instance.UnlimitedWeapon_End();
		}
		m_InBattle = false;
		AppSingleton<GameStatusManager.StatusManager>.Instance.ChangeGameState(GameStatusManager.GameState.GameStateField);
		if (Singleton<SelectPanelManager>.Instance != null)
		{
			Singleton<SelectPanelManager>.Instance.EnableSelect(SelectPanelManager.DisableBit.Default);
		}
		m_HasUI = false;
		m_targetEnemy = null;
		m_targetUISet = null;
		m_enemyNum = 0;
		InitPanelData();
		SelectBattlePanelLength = 0;
	}

	/// <summary>
	/// Before the hits: the guard for this attack is set and the panel skills that change the
	/// board before the cut-in run.
	/// </summary>
	private void SeqPartyPanelAttack()
	{
		if (TimeStopFlg)
		{
			// Panels sent while time stands still wait for the stop to end.
			m_Sequence = BattleSequence.Idle;
			return;
		}
		SetupIgnoreComboCount();
		PanelSkillManager panelSkill = Singleton<PanelSkillManager>.Instance;
		panelSkill.ProgressBeforeCutin_PanelChange();
		panelSkill.ProgressBeforeCutin_DamageAndUnlimited();
		m_Sequence = StartCriticalCutIn() ? BattleSequence.WaitCutinAnimation : BattleSequence.PartyPanelAttack_Body;
	}

	/// <summary>
	/// While a critical skill is in effect every unit the panels call shows its critical cut-in
	/// (played by the scene's cut-in director) before its hits. False when no cut-in plays.
	/// </summary>
	private bool StartCriticalCutIn()
	{
		m_CutInDirector = Object.FindObjectOfType<CutInDirector>();
		if (m_CutInDirector == null || !Singleton<ActiveSkillManager>.Instance.skillEffect.IsAvailableSkillEffect(SkillEffectParam.ParamType.CriticalAttack))
		{
			return false;
		}
		bool any = false;
		int unitNo = 0;
		Party.ForEachUnit(delegate(Character unit)
		{
			CharacterData cData = unit.CharaData;
			GlobalDefines.PANEL_ACTION_CLASS panelClass = (GlobalDefines.PANEL_ACTION_CLASS)(byte)cData.ActClass;
			if (!cData.IsJumpping() && classParam[(int)panelClass].AttackCnt > 0 && cData.IsCanAttackClass(panelClass, true))
			{
				m_CutInDirector.SetCriticalFlag(unitNo, CutInDirector.E_CUTIN_TYPE.SUPER_CRITICAL);
				any = true;
			}
			unitNo++;
		});
		if (any)
		{
			m_CutInDirector.StartCutinAnimation();
		}
		return any;
	}

	/// <summary>
	/// The party's hits: every unit whose class the panels called attacks once per panel of its
	/// class, heal panels heal, then the panel skills' damage follows and the limit gauges fill.
	/// </summary>
	private void SeqPartyPanelAttackBody()
	{
		if (m_targetEnemy == null)
		{
			m_Sequence = BattleSequence.ReturnToPartyTurn;
			return;
		}
		PanelSkillManager panelSkill = Singleton<PanelSkillManager>.Instance;
		if (m_HasUI && UICounterFactory.Total == null)
		{
			CreateTotalDamageUI();
		}
		m_FinishCount = GlobalDefines.BattleFinishFirstCount;

		for (int c = 0; c < (int)GlobalDefines.PANEL_ACTION_CLASS.Heal; c++)
		{
			if (classParam[c].AttackCnt <= 0)
			{
				continue;
			}
			AttackByClass((GlobalDefines.PANEL_ACTION_CLASS)c);
		}

		// Heal panels: each heals the party's heal power, scaled by its links like an attack.
		int healCnt = classParam[(int)GlobalDefines.PANEL_ACTION_CLASS.Heal].AttackCnt;
		if (HealFlg && healCnt > 0)
		{
			int heal = (int)((float)Party.GetTotalHealPower(0) * (float)healCnt * classParam[(int)GlobalDefines.PANEL_ACTION_CLASS.Heal].AttackScale);
			if (panelSkill.m_BloodDrain)
			{
				heal += heal * panelSkill.m_BloodDrainNum / 100;
			}
			Party.HealLifeSkill(heal, true);
		}

		panelSkill.PreEnemyDamageIgnoreCombo();
		panelSkill.ExecEnemyDamage();
		panelSkill.LimitEnemyDamage_Exec();
		panelSkill.ShowSPPanelUseAttackUpUI();
		panelSkill.UnlimitedWeapon_Start();

		m_BattleChallengeData.m_Data.Attack = true;
		if (m_targetEnemy.attackLogicManager != null)
		{
			m_targetEnemy.attackLogicManager.ExecOnWaitFinishCount();
		}
		m_Sequence = TimeStopFlg ? BattleSequence.Idle : BattleSequence.WaitFinishCount;
	}

	/// <summary>
	/// The hits of one panel class: the class's attack is shared by its units; each hit is the
	/// share times the panels times the link scale, raised by the buffs in effect and the party
	/// magnification, doubled on weakness, less the enemy's defence.
	/// </summary>
	private void AttackByClass(GlobalDefines.PANEL_ACTION_CLASS panelClass)
	{
		PlayerUnitData.Class unitClass = (PlayerUnitData.Class)(byte)panelClass;
		int members = Party.GetClassMember(unitClass);
		if (members <= 0)
		{
			return;
		}
		PanelSkillManager panelSkill = Singleton<PanelSkillManager>.Instance;
		SkillEffectManager skillEffect = Singleton<ActiveSkillManager>.Instance.skillEffect;
		int share = Party.GetClassAttack(unitClass) / members;
		int partyUp = skillEffect.GetParamTotal(SkillEffectParam.ParamType.AttackUp)
			+ PassiveSkillManager.GetSerialAttackUp()
			+ PassiveSkillManager.GetSlashLinkAttackUp()
			+ panelSkill.m_AttackUp
			+ panelSkill.m_SPPanelUseAttackUp
			+ panelSkill.GetAttackMagOnce();
		int magnification = panelSkill.GetAttackMagnification(false);
		bool critical = skillEffect.IsAvailableSkillEffect(SkillEffectParam.ParamType.CriticalAttack);
		bool doubleAttack = skillEffect.IsAvailableSkillEffect(SkillEffectParam.ParamType.DoubleAttack);
		int defense = panelSkill.ignoreDefenceOnce ? 0 : m_targetEnemy.GetDefense(true);
		ClassParam param = classParam[(int)panelClass];

		Party.ForEachUnit(delegate(Character unit)
		{
			CharacterData cData = unit.CharaData;
			if (cData.IsJumpping() || !cData.IsCanAttackClass(panelClass, true))
			{
				return;
			}
			int unitUp = partyUp + cData.AttackUp + cData.AttributeCnt;
			if (cData.m_UnitMaster != null)
			{
				unitUp += panelSkill.GetLimitAttackUpColor(cData.m_UnitMaster.attribute, cData.m_UnitMaster.sub_a1);
			}
			float damage = (float)share * (float)param.AttackCnt * param.AttackScale;
			damage = damage * (float)(100 + unitUp) * 0.01f * (float)magnification * 0.01f;
			int weakAttr = 0;
			if (ActiveSkillManager.CheckAttributeWeak(cData.GetMainAttribute(false, false), ref weakAttr))
			{
				damage *= GlobalDefines.BattleSkillWeeknessScale;
			}
			if (critical)
			{
				damage *= CRITICAL_SCALE;
			}
			int hit = Mathf.Max(1, (int)damage - defense);
			int hits = Mathf.Max(1, cData.MultiAttackNum) * (doubleAttack ? 2 : 1);
			for (int i = 0; i < hits && m_targetEnemy.IsAlive(); i++)
			{
				int hitDamage = hit;
				CheckDamageByIgnoreComboCount(ref hitDamage);
				Vector3 pos;
				GetDamagePos(out pos);
				float delay = GlobalDefines.BattleEffectStartDelay + m_targetEnemy.damageCount * GlobalDefines.BattleEffectDelay;
				DealDamage(hitDamage, weakAttr, ref pos, delay);
				m_targetEnemy.damageCount++;
				AddFinishCount(GlobalDefines.BattleEffectDelay);
				if (panelSkill.m_BloodDrain && hitDamage > 0)
				{
					Party.HealLifeSkill(hitDamage * panelSkill.m_BloodDrainNum / 100, false);
				}
			}
			cData.AddLimitPoint(LIMIT_POINT_PER_ATTACK * param.AttackCnt);
			if (!m_targetEnemy.IsAlive())
			{
				FinishEnemy();
			}
		});
	}

	private void SeqWaitFinishCount()
	{
		m_FinishCount -= Time.deltaTime;
		if (m_FinishCount > 0.0f)
		{
			return;
		}
		m_FinishCount = 0.0f;
		UICounterFactory.ReleaseTotalDamage();
		if (m_Chain != null)
		{
			FadeOutChainUI(true);
		}
		Singleton<PanelSkillManager>.Instance.ExecOnPartyTurnEnd();
		if (m_targetEnemy != null && m_targetEnemy.attackLogicManager != null)
		{
			m_targetEnemy.attackLogicManager.ExecEndPlayerTurn();
		}
		if (m_targetEnemy != null)
		{
			m_targetEnemy.damageCount = 0;
		}
		InitPanelData();
		SelectBattlePanelLength = 0;
		m_Sequence = BattleSequence.CheckDeathPartyEnemy;
	}

	/// <summary>
	/// A defeated enemy ends the battle, a fallen party the quest; otherwise the enemy's turn
	/// (after the party's) or the party's next turn (after the enemy's).
	/// </summary>
	private void SeqCheckDeath(bool afterPartyTurn)
	{
		if (m_targetEnemy == null || !m_targetEnemy.IsAlive())
		{
			m_Sequence = BattleSequence.KillEnemy;
		}
		else if (Party.Life <= 0)
		{
			m_Sequence = BattleSequence.ChangeToGameOverPhase;
		}
		else
		{
			m_Sequence = afterPartyTurn ? BattleSequence.StartEnemyAction : BattleSequence.ReturnToPartyTurn;
		}
	}

	private void SeqStartEnemyAction()
	{
		// The enemy counts one turn down and attacks when it reaches 0.
		int count = m_targetEnemy.currentActionCnt - 1;
		m_targetEnemy.SetActionCnt(Mathf.Max(0, count));
		RefreshTurnCounter();
		if (count <= 0)
		{
			if (m_targetEnemy.attackLogicManager != null)
			{
				m_targetEnemy.attackLogicManager.ExecBeforeAttackPhase();
			}
			m_SeqTimer = ENEMY_ATTACK_WAIT;
			m_Sequence = BattleSequence.EnemyAttack;
		}
		else if (m_targetEnemy.attackLogicManager != null && m_targetEnemy.attackLogicManager.IsExistExtendedPhase())
		{
			// A logic's answer to the party's turn (a reflect, a counter, a heal) comes even when the
			// enemy does not attack.
			m_SeqTimer = ENEMY_ATTACK_WAIT;
			m_Sequence = BattleSequence.ExtendedEnemyAction;
		}
		else
		{
			m_Sequence = BattleSequence.ReturnToPartyTurn;
		}
	}

	/// <summary>
	/// The enemy's attack: its attack (its logics may replace it with a special attack), less the
	/// party's defence buffs, taken by the party's life.
	/// </summary>
	private void SeqEnemyAttack()
	{
		m_SeqTimer -= Time.deltaTime;
		if (m_SeqTimer > 0.0f)
		{
			return;
		}
		float damage = (float)m_targetEnemy.GetAttack(true);
		if (m_targetEnemy.attackLogicManager != null)
		{
			m_targetEnemy.attackLogicManager.ExecCalcSpecialAttackDamage(ref damage);
		}
		int defenceUp = Singleton<ActiveSkillManager>.Instance.skillEffect.GetParamTotal(SkillEffectParam.ParamType.DefenceUp);
		damage = damage * (float)Mathf.Max(0, 100 - defenceUp) * 0.01f;
		int partyDamage = Mathf.Max(0, (int)damage);
		if (partyDamage > 0)
		{
			Party.FluctuationLife(partyDamage, true);
			if (m_HasUI)
			{
				UICounterFactory.DamageCreate_PartySub(partyDamage, GlobalDefines.UNIT_BASE_POSITION, 0.0f, false);
				ParticleSystem effect = Singleton<ParticleManager>.Instance.GetDamageEffect((float)partyDamage);
				if (effect != null)
				{
					effect.Play();
				}
			}
			PassiveSkillManager.ResetSerialKill();
			m_BattleChallengeData.m_Data.Damage = true;
			Singleton<UIStatusManager>.Instance.CheckPlayerUI = true;
		}
		if (m_targetEnemy.attackLogicManager != null)
		{
			m_targetEnemy.attackLogicManager.ExecAttackPhaseLast();
		}
		m_targetEnemy.ResetActionCnt();
		RefreshTurnCounter();
		if (m_targetEnemy.attackLogicManager != null && m_targetEnemy.attackLogicManager.IsExistExtendedPhase())
		{
			m_SeqTimer = ENEMY_ATTACK_WAIT;
			m_Sequence = BattleSequence.ExtendedEnemyAction;
		}
		else
		{
			SeqCheckDeath(false);
		}
	}

	private void SeqExtendedEnemyAction()
	{
		m_SeqTimer -= Time.deltaTime;
		if (m_SeqTimer > 0.0f)
		{
			return;
		}
		m_targetEnemy.attackLogicManager.ExecExtendedPhase();
		m_targetEnemy.attackLogicManager.ExtendedPhaseClear();
		SeqCheckDeath(false);
	}

	/// <summary>
	/// The battle turn is over: buffs, panel skills and the enemy's logics count it, and the
	/// party's input is awaited again.
	/// </summary>
	private void SeqReturnToPartyTurn()
	{
		Singleton<ActiveSkillManager>.Instance.ProgressTurn(true);
		Singleton<PanelSkillManager>.Instance.ProgressTurn(true);
		if (m_targetEnemy != null && m_targetEnemy.attackLogicManager != null)
		{
			m_targetEnemy.attackLogicManager.ExecTurnLast();
		}
		if (TurnCounter != null)
		{
			TurnCounter.CountUp();
		}
		InitPanelData();
		SelectBattlePanelLength = 0;
		RefreshTurnCounter();
		m_Sequence = BattleSequence.Idle;
		if (Singleton<SelectPanelManager>.Instance != null)
		{
			Singleton<SelectPanelManager>.Instance.EnableSelect(SelectPanelManager.DisableBit.Default);
		}
		StartTutorialTurn();
		SaveDataManager.SaveFuncGameRestore();
	}

	private void SeqKillEnemy()
	{
		bool boss = (m_targetEnemy != null && m_targetEnemy.IsBoss);
		if (m_targetEnemy != null)
		{
			m_BattleChallengeData.m_Data.Add_KnockDown_EnemyCount();
			// Its soul goes to the party's and to the battle's winnings.
			if (m_targetEnemy.m_EnemyData != null)
			{
				Party.FluctuationSoul(-m_targetEnemy.m_EnemyData.Soul);
				ClientData.m_GotSoul += (uint)m_targetEnemy.m_EnemyData.Soul;
			}
			m_targetEnemy.Killed();
		}
		PassiveSkillManager.OnKillEnemy();
		m_Sequence = boss ? BattleSequence.ChangeToClearQuestPhase : BattleSequence.ChangeToMovePhase;
		// A tutorial quest's boss, not yet cleared: the tutorial tells its last messages and clears the quest.
		TutorialManager tutorial = Singleton<TutorialManager>.Instance;
		if (boss && tutorial != null && ClientData.IsUnclearedTutorialQuest())
		{
			ChangeSeqToTutorialEvent_ForTuto(tutorial.TutorialEvent_BeatBoss);
		}
	}

	/// <summary>
	/// A tutorial quest's party turn begins, the quest not yet cleared (the battle started or came
	/// back to the party): the tutorial holds the battle until it hands it back; where it has no
	/// step for the turn (its step stays and no message shows), the party keeps the turn.
	/// </summary>
	private void StartTutorialTurn()
	{
		TutorialManager tutorial = Singleton<TutorialManager>.Instance;
		if (tutorial != null && ClientData.IsUnclearedTutorialQuest())
		{
			ChangeSeqToTutorialEvent_ForTuto(tutorial.TutorialEvent_Battle);
			TutorialManager.TutorialEvent phase = tutorial.getPhase;
			tutorial.TutorialEvent_Battle();
			if (m_WaitTutorial && tutorial.getPhase == phase && tutorial.IsEnd() && (TutorialManager.m_TutoDialog == null || TutorialManager.m_TutoDialog.IsClosed()))
			{
				m_WaitTutorial = false;
				m_TutorialEvent = null;
			}
		}
	}
}
