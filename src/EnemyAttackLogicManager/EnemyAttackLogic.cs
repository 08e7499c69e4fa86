using UnityEngine;
using System.Collections.Generic;

namespace EnemyAttackLogicManager {
	/// <summary>
	/// The enemy attack logics that AtkLogicManager runs: a base holding the pattern, its two
	/// parameters (the logic master's action_param_0 and action_param_1) and the hooks the battle
	/// calls, and one class per Enemy.AttackPattern doing what the pattern says.
	/// </summary>
	public static class EnemyAttackLogic {

		/// <summary>
		/// A logic with no effect of its own. A logic is continuous (GetContinuousAttakPattern gives
		/// its pattern) until it is spent; one-shot logics are spent after use. RestoreParam holds the
		/// state a logic keeps across a save, AttackEnhance the attack percentage it adds.
		/// </summary>
		public class AtkLogicBase {
			protected	Enemy				m_Enemy			= null;
			protected	Enemy.AttackPattern	m_AttackPattern	= Enemy.AttackPattern.NULL;
			protected	int					m_AttackParam0	= 0;
			protected	int					m_AttackParam1	= 0;
			protected	bool				m_IsContinuous	= false;
			protected	int					m_AttackEnhance	= 0;
			protected	int					m_RestoreParam	= 0;
			protected	bool				m_ExtendedPhase	= false;
			private		int					m_ActionCntAdd	= 0;

			public	Enemy.AttackPattern	AttackPattern	{ get { return m_AttackPattern; } }
			public	int					AttackParam0	{ get { return m_AttackParam0; } }
			public	int					AttackEnhance	{ get { return m_AttackEnhance; } }
			public	int					RestoreParam
			{
				get { return m_RestoreParam; }
				set { m_RestoreParam = value; }
			}

			/// <summary>
			/// Binds the logic to its enemy; a logic that changes the enemy's wait registers it here.
			/// </summary>
			public virtual void Setup(Enemy enemy, Enemy.AttackPattern pattern, int param0, int param1)
			{
				m_Enemy			= enemy;
				m_AttackPattern	= pattern;
				m_AttackParam0	= param0;
				m_AttackParam1	= param1;
				m_IsContinuous	= true;
				m_AttackEnhance	= 0;
				m_RestoreParam	= 0;
				m_ExtendedPhase	= false;
				m_ActionCntAdd	= GetActionCntAddVal();
				if( m_Enemy != null && m_ActionCntAdd != 0 ) {
					m_Enemy.AddActionCntByLogic(m_ActionCntAdd);
				}
			}
			public virtual void Release()
			{
				if( m_Enemy != null && m_ActionCntAdd != 0 ) {
					m_Enemy.AddActionCntByLogic(-m_ActionCntAdd);
				}
				m_ActionCntAdd	= 0;
				m_ExtendedPhase	= false;
				m_Enemy			= null;
			}

			// Hooks; a logic overrides those it acts on.
			public virtual void OnBattleStart(bool isRestore) { }
			public virtual void OnStartLogic() { }
			public virtual void OnContinue() { }
			public virtual void ReceiveDamage(ref int damage) { }
			public virtual void EndPlayerTurn() { }
			public virtual void OnWaitFinishCount() { }
			public virtual void BeforeAttackPhase() { }
			public virtual void AttackPhaseLast() { }
			public virtual void TurnLast() { }
			/// <summary>
			/// Changes the damage of the enemy's attack; true when this logic changed it.
			/// </summary>
			public virtual bool CalcSpecialAttackDamage(ref float damage) { return false; }
			/// <summary>
			/// Turns its logic adds to the enemy's wait (negative: sooner).
			/// </summary>
			public virtual int GetActionCntAddVal() { return 0; }

			public Enemy.AttackPattern GetContinuousAttakPattern()
			{
				return m_IsContinuous ? m_AttackPattern : Enemy.AttackPattern.NULL;
			}
			public void SetCountinuousAttackPatternOnRestore(Enemy.AttackPattern pattern)
			{
				m_IsContinuous = (pattern == m_AttackPattern);
			}

			public void ResetAttackEnhance()
			{
				m_AttackEnhance = 0;
			}
			public void SetAttackEnhancesOnRestore(int enhance)
			{
				m_AttackEnhance = enhance;
			}

			/// <summary>
			/// An extended phase is an extra enemy action after the normal phases.
			/// </summary>
			public bool IsExistExtendedPhase()
			{
				return m_ExtendedPhase && m_IsContinuous && m_Enemy != null;
			}
			public virtual void ExecExtendedPhase()
			{
				m_ExtendedPhase = false;
			}
			public void ExtendedPhaseClear()
			{
				m_ExtendedPhase = false;
			}

			/// <summary>
			/// Makes the enemy's current wait hold this logic's value, once.
			/// </summary>
			protected void ShiftCurrentActionCnt()
			{
				if( m_Enemy != null ) {
					m_Enemy.ApplyActionCntByLogic();
				}
			}
			/// <summary>
			/// Takes souls from the party and shows it.
			/// </summary>
			protected static void DownSoul(int soul)
			{
				if( soul > 0 ) {
					Party.FluctuationSoul(soul);
					UICounterFactory.SoulSubCreate(soul, true);
				}
			}
			/// <summary>
			/// Damages the party as an enemy attack, so the party's guards apply.
			/// </summary>
			protected static void DamageParty(int damage)
			{
				if( damage > 0 ) {
					Party.FluctuationLife(damage, true);
				}
			}
		}

		/// <summary>
		///	QUICK: the enemy's wait is param0 turns shorter (at least 1).
		/// </summary>
		public class AtkLogic_Quick : AtkLogicBase {
			public override int GetActionCntAddVal()
			{
				return -Mathf.Max(1, m_AttackParam0);
			}
			public override void OnStartLogic()
			{
				ShiftCurrentActionCnt();
			}
		}

		/// <summary>
		///	DELAY: the enemy's wait is param0 turns longer (at least 1).
		/// </summary>
		public class AtkLogic_Delay : AtkLogicBase {
			public override int GetActionCntAddVal()
			{
				return Mathf.Max(1, m_AttackParam0);
			}
			public override void OnStartLogic()
			{
				ShiftCurrentActionCnt();
			}
		}

		/// <summary>
		///	DOWN_SOUL: each attack also takes param0 souls.
		/// </summary>
		public class AtkLogic_DownSoul : AtkLogicBase {
			private bool m_Attacking = false;
			public override void BeforeAttackPhase()
			{
				m_Attacking = true;
			}
			public override void AttackPhaseLast()
			{
				if( m_Attacking ) {
					m_Attacking = false;
					DownSoul(m_AttackParam0);
				}
			}
		}

		/// <summary>
		///	POWUP_BY_LIFE: attack rises by param0 percent for each param1 percent (at least 1) of life
		///	lost. Example: param0 10, param1 20 and 45 percent lost give +20 percent.
		/// </summary>
		public class AtkLogic_PowupByLife : AtkLogicBase {
			public override void OnBattleStart(bool isRestore)
			{
				UpdateEnhance();
			}
			public override void EndPlayerTurn()
			{
				UpdateEnhance();
			}
			public override void BeforeAttackPhase()
			{
				UpdateEnhance();
			}
			private void UpdateEnhance()
			{
				if( m_Enemy == null || m_Enemy.MaxLife <= 0 ) {
					return;
				}
				int lost	= (int)((float)(m_Enemy.MaxLife - m_Enemy.Life) * 100.0f / (float)m_Enemy.MaxLife);
				int step	= Mathf.Max(1, m_AttackParam1);
				m_AttackEnhance = (lost / step) * m_AttackParam0;
			}
		}

		/// <summary>
		///	FIRST_DEADLY: the first attack deals at least param0 percent (0: 100) of the party's max
		///	life; the logic is then spent.
		/// </summary>
		public class AtkLogic_FirstDeadly : AtkLogicBase {
			private bool m_Fired = false;
			public override bool CalcSpecialAttackDamage(ref float damage)
			{
				if( !m_IsContinuous ) {
					return false;
				}
				int		rate	= (m_AttackParam0 > 0) ? m_AttackParam0 : 100;
				float	deadly	= (float)Party.GetMaxLife() * (float)rate * 0.01f;
				if( damage < deadly ) {
					damage = deadly;
				}
				m_Fired = true;
				return true;
			}
			public override void AttackPhaseLast()
			{
				if( m_Fired ) {
					m_Fired			= false;
					m_IsContinuous	= false;
				}
			}
		}

		/// <summary>
		///	FIRST_CURSE: the first attack takes param0 percent (1 to 99) of the party's current life,
		///	so it never kills; the logic is then spent.
		/// </summary>
		public class AtkLogic_FirstCurse : AtkLogicBase {
			private bool m_Fired = false;
			public override bool CalcSpecialAttackDamage(ref float damage)
			{
				if( !m_IsContinuous ) {
					return false;
				}
				int rate = Mathf.Clamp(m_AttackParam0, 1, 99);
				damage	= Mathf.Max(1.0f, (float)Party.Life * (float)rate * 0.01f);
				m_Fired	= true;
				return true;
			}
			public override void AttackPhaseLast()
			{
				if( m_Fired ) {
					m_Fired			= false;
					m_IsContinuous	= false;
				}
			}
		}

		/// <summary>
		///	GUARD_COMBO_LESS: attacks of fewer than param0 combos are guarded; the battle reads param0
		///	through AtkLogicManager.GetIgnorePartyAttackCountLess.
		/// </summary>
		public class AtkLogic_GuardComboLess : AtkLogicBase {
		}

		/// <summary>
		///	GUARD_COMBO_MORE: only attacks of param0 combos or more get through; the battle reads
		///	param0 through AtkLogicManager.GetIgnorePartyAttackCountMore.
		/// </summary>
		public class AtkLogic_GuardComboMore : AtkLogicBase {
		}

		/// <summary>
		///	INVISIBLE: the enemy's turn counter is hidden while the logic is registered.
		/// </summary>
		public class AtkLogic_Invisible : AtkLogicBase {
			private bool m_Applied = false;
			public override void OnBattleStart(bool isRestore)
			{
				SetInvisible(true);
			}
			public override void OnStartLogic()
			{
				SetInvisible(true);
			}
			public override void OnContinue()
			{
				SetInvisible(true);
			}
			public override void Release()
			{
				// Only a logic that hid the counter (so a battle is running) shows it again.
				if( m_Applied ) {
					SetInvisible(false);
				}
				base.Release();
			}
			private void SetInvisible(bool flag)
			{
				Singleton<BattleManager>.Instance.SetInvisibleTurn(flag);
				m_Applied = flag;
			}
		}

		/// <summary>
		///	REFLECT: param0 percent of the damage the enemy takes is stored (RestoreParam) and dealt to
		///	the party in an extended phase after the player's turn.
		/// </summary>
		public class AtkLogic_Reflect : AtkLogicBase {
			public override void ReceiveDamage(ref int damage)
			{
				if( m_IsContinuous && damage > 0 ) {
					m_RestoreParam += (int)((float)damage * (float)m_AttackParam0 * 0.01f);
				}
			}
			public override void EndPlayerTurn()
			{
				if( m_RestoreParam > 0 ) {
					m_ExtendedPhase = true;
				}
			}
			public override void ExecExtendedPhase()
			{
				int damage		= m_RestoreParam;
				m_RestoreParam	= 0;
				m_ExtendedPhase	= false;
				DamageParty(damage);
			}
		}

		/// <summary>
		///	SHUFFLE_DOWN_SOUL: after attacking, in an extended phase, the enemy changes the classes of
		///	param1 panels (0: all) and takes param0 souls.
		/// </summary>
		public class AtkLogic_ShuffleDownSoul : AtkLogicBase {
			private bool m_Attacking = false;
			public override void BeforeAttackPhase()
			{
				m_Attacking = true;
			}
			public override void AttackPhaseLast()
			{
				if( m_Attacking ) {
					m_Attacking		= false;
					m_ExtendedPhase	= true;
				}
			}
			public override void ExecExtendedPhase()
			{
				m_ExtendedPhase = false;
				SelectPanelManager panelManager = Singleton<SelectPanelManager>.Instance;
				int num = (m_AttackParam1 > 0) ? m_AttackParam1 : panelManager.AllPanelNum();
				// Type 3 changes only the panels' classes.
				panelManager.RandomChangePanelNum(num, 3);
				DownSoul(m_AttackParam0);
			}
		}

		/// <summary>
		///	SEAL_SKILL: each attack seals the limit skills of param1 units picked at random (0: all) for
		///	param0 turns; a longer seal already on a unit is kept.
		/// </summary>
		public class AtkLogic_SealSkill : AtkLogicBase {
			private bool m_Attacking = false;
			public override void BeforeAttackPhase()
			{
				m_Attacking = true;
			}
			public override void AttackPhaseLast()
			{
				if( !m_Attacking ) {
					return;
				}
				m_Attacking = false;
				int turn = m_AttackParam0;
				if( turn <= 0 ) {
					return;
				}
				List<Character> units = new List<Character>();
				Party.ForEachUnit(delegate(Character unit)
				{
					if( unit != null && unit.CharaData != null ) {
						units.Add(unit);
					}
				});
				int num = (m_AttackParam1 > 0) ? Mathf.Min(m_AttackParam1, units.Count) : units.Count;
				for( int i = 0; i < num; ++i ) {
					int pick = Random.Range(i, units.Count);
					Character unit = units[pick];
					units[pick] = units[i];
					units[i] = unit;
					if( unit.CharaData.GetSealSkillEffectiveTurn() < turn ) {
						unit.CharaData.SetSealSkillEffectiveTurn(turn);
					}
				}
			}
		}

		/// <summary>
		///	PANEL_DIFFER_COUNTER: a player's turn that chained panels of different classes is answered,
		///	in an extended phase, with param0 percent (0: 100) of the enemy's attack.
		/// </summary>
		public class AtkLogic_PanelDifferCounter : AtkLogicBase {
			public override void EndPlayerTurn()
			{
				if( m_IsContinuous && Singleton<SelectPanelManager>.Instance.EnablePanelDifferCounter() ) {
					m_ExtendedPhase = true;
				}
			}
			public override void ExecExtendedPhase()
			{
				m_ExtendedPhase = false;
				if( m_Enemy == null ) {
					return;
				}
				int rate = (m_AttackParam0 > 0) ? m_AttackParam0 : 100;
				DamageParty((int)((float)m_Enemy.GetAttack(true) * (float)rate * 0.01f));
			}
		}

		/// <summary>
		///	LIFE_HEAL: when the logic starts the enemy heals param0 percent of its max life (at least 1)
		///	in an extended phase, once (RestoreParam 1 once healed).
		/// </summary>
		public class AtkLogic_LifeHeal : AtkLogicBase {
			public override void OnStartLogic()
			{
				if( m_RestoreParam == 0 ) {
					m_ExtendedPhase = true;
				}
			}
			public override void ExecExtendedPhase()
			{
				m_ExtendedPhase = false;
				if( m_Enemy == null || m_RestoreParam != 0 ) {
					return;
				}
				int heal = Mathf.Max(1, (int)((float)m_Enemy.MaxLife * (float)m_AttackParam0 * 0.01f));
				heal = Mathf.Min(heal, m_Enemy.MaxLife - m_Enemy.Life);
				if( heal <= 0 ) {
					return;
				}
				m_RestoreParam = 1;
				m_Enemy.AddDamage(-heal);
				// The cell manager's copy of the enemy heals with it.
				Singleton<LevelCellManager>.Instance.AddDamageToEnemy(m_Enemy.instanceId, -heal);

				BattleManager battle = Singleton<BattleManager>.Instance;
				Vector3 pos;
				battle.GetEnemyHealPos(out pos);
				UICounterFactory.HealCreate(heal, pos);
				if( battle.GetTargetEnemyLifeUI() != null ) {
					battle.UpdateEnemyLifeBar();
				}
			}
		}
	}
}
