/*
 * Holds the attack logics attached to one enemy and builds each one from a pattern number and two
 * parameters. The Exec methods pass each battle event to the logics in the order they were added.
 * The query methods fold the logics' answers into one value. The restore getters and setters pair
 * each logic's saved state with its list position. AddAtkLogic only appends, so ClearAtkLogics
 * must run before a new set is added; it also resets the pending cut-in request.
 */
using UnityEngine;
using System.Collections.Generic;

using MasterDataRTD;

namespace EnemyAttackLogicManager {
	/// <summary>
	///	敵攻撃ロジック管理クラス.
	/// </summary>
	public class AtkLogicManager {
		/// <summary>
		/// Entries are added only by AddAtkLogic and released only by ClearAtkLogics. Their order
		/// is the order in which every event and every restore array is applied.
		/// </summary>
		List<EnemyAttackLogic.AtkLogicBase>	m_AtkLogics	= new List<EnemyAttackLogic.AtkLogicBase>(2);		//	敵攻撃ロジック.
		/// <summary>
		/// Cut-in asked for by the current logic set. ClearAtkLogics resets it to NONE, so it has
		/// to be set again after the list is rebuilt.
		/// </summary>
		public CutInDirector.ENEMY_LOGIC_CUTIN_TYPE		m_eCutInRequest;

		/// <summary>
		///	ロジックの追加.
		/// </summary>
		public void AddAtkLogic(Enemy enemy, int AtkPtn, int AtkPrm0, int AtkPrm1)
		{
			EnemyAttackLogic.AtkLogicBase	logic   = null;

			// NULL, and any pattern number not listed here, leaves logic null, so nothing is added
			// and no error is raised.
			switch( AtkPtn ) {
			case (int)Enemy.AttackPattern.NULL:				logic = null;									break;
			case (int)Enemy.AttackPattern.QUICK:			logic = new EnemyAttackLogic.AtkLogic_Quick();			break;
			case (int)Enemy.AttackPattern.DELAY:			logic = new EnemyAttackLogic.AtkLogic_Delay();			break;
			case (int)Enemy.AttackPattern.DOWN_SOUL:		logic = new EnemyAttackLogic.AtkLogic_DownSoul();		break;
			case (int)Enemy.AttackPattern.POWUP_BY_LIFE:	logic = new EnemyAttackLogic.AtkLogic_PowupByLife();	break;
			case (int)Enemy.AttackPattern.FIRST_DEADLY:		logic = new EnemyAttackLogic.AtkLogic_FirstDeadly();	break;
			case (int)Enemy.AttackPattern.FIRST_CURSE:		logic = new EnemyAttackLogic.AtkLogic_FirstCurse();		break;
			case (int)Enemy.AttackPattern.GUARD_COMBO_LESS:	logic = new EnemyAttackLogic.AtkLogic_GuardComboLess();	break;
			case (int)Enemy.AttackPattern.INVISIBLE:		logic = new EnemyAttackLogic.AtkLogic_Invisible();		break;
			case (int)Enemy.AttackPattern.REFLECT:			logic = new EnemyAttackLogic.AtkLogic_Reflect();		break;
			case (int)Enemy.AttackPattern.GUARD_COMBO_MORE:	logic = new EnemyAttackLogic.AtkLogic_GuardComboMore();	break;
			case (int)Enemy.AttackPattern.SHUFFLE_DOWN_SOUL:logic = new EnemyAttackLogic.AtkLogic_ShuffleDownSoul();break;
			case (int)Enemy.AttackPattern.SEAL_SKILL:		logic = new EnemyAttackLogic.AtkLogic_SealSkill();		break;
			case (int)Enemy.AttackPattern.PANEL_DIFFER_COUNTER: logic = new EnemyAttackLogic.AtkLogic_PanelDifferCounter(); break;
			case (int)Enemy.AttackPattern.LIFE_HEAL:		logic = new EnemyAttackLogic.AtkLogic_LifeHeal();		break;
			}
			// Setup runs before the logic joins the list, so no event reaches a logic that has not
			// yet been given its enemy, pattern and parameters.
			if( logic != null ) {
				logic.Setup(enemy, (Enemy.AttackPattern)AtkPtn, AtkPrm0, AtkPrm1);
				m_AtkLogics.Add(logic);
			}
		}
		/// <summary>
		///	ロジックのクリア.
		/// </summary>
		public void ClearAtkLogics()
		{
			m_eCutInRequest = CutInDirector.ENEMY_LOGIC_CUTIN_TYPE.NONE;
			// Each logic is released before the list is emptied.
			foreach( EnemyAttackLogic.AtkLogicBase logic in m_AtkLogics ) {
				if( logic != null ) {
					logic.Release();
				}
			}
			m_AtkLogics.Clear();
		}
		/// <summary>
		///	攻撃パターンの取得.
		/// </summary>
		public Enemy.AttackPattern[] GetAttackPatterns()
		{
			// Returns null rather than an empty array when no logics are held; otherwise the order
			// matches the list.
			if( m_AtkLogics.Count > 0 ) {
				Enemy.AttackPattern[] result = new Enemy.AttackPattern[m_AtkLogics.Count];
				for( int i = 0; i < m_AtkLogics.Count; i++ ) {
					result[i] = m_AtkLogics[i].AttackPattern;
				}
				return result;
			}
			return null;
		}
		/// <summary>
		///	指定された攻撃パターンのロジックがあるかを取得.
		/// </summary>
		public bool IsFindAttackPattern(Enemy.AttackPattern pattern)
		{
			if( m_AtkLogics.Count > 0 ) {
				for( int i = 0; i < m_AtkLogics.Count; i++ ) {
					if( pattern == m_AtkLogics[i].AttackPattern ) {
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		///	指定された攻撃パターンが有効か？
		/// </summary>
		public bool IsAttackPatternActive(Enemy.AttackPattern pattern)
		{
			if( m_AtkLogics.Count > 0 ) {
				for( int i = 0; i < m_AtkLogics.Count; i++ ) {
					// IsFindAttackPattern tests the pattern each logic was built with; this method
					// instead tests the value each logic reports from GetContinuousAttakPattern.
					if( pattern == m_AtkLogics[i].GetContinuousAttakPattern() ) {
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// バトル開始時の処理.
		/// </summary>
		public void ExecOnBattleStart(bool isRestore)
		{
			foreach( EnemyAttackLogic.AtkLogicBase logic in m_AtkLogics ) {
				if( logic != null ) {
					logic.OnBattleStart(isRestore);
				}
			}
		}
		/// <summary>
		///	ロジック開始時通知.
		/// </summary>
		public void ExecOnStartLogic()
		{
			foreach( EnemyAttackLogic.AtkLogicBase logic in m_AtkLogics ) {
				if( logic != null ) {
					logic.OnStartLogic();
				}
			}
		}
		/// <summary>
		///	ロジック継続時通知.
		/// </summary>
		public void ExecOnContinue()
		{
			foreach( EnemyAttackLogic.AtkLogicBase logic in m_AtkLogics ) {
				if( logic != null ) {
					logic.OnContinue();
				}
			}
		}
		/// <summary>
		///	敵受けダメージ処理.
		/// </summary>
		public void ExecReceiveDamage(ref int damage)
		{
			// damage is passed by reference through every logic in list order, so each one sees
			// the value left by the one before it.
			foreach( EnemyAttackLogic.AtkLogicBase logic in m_AtkLogics ) {
				if( logic != null ) {
					logic.ReceiveDamage(ref damage);
				}
			}
		}
		/// <summary>
		///	プレイヤーターン終了通知.
		/// </summary>
		public void ExecEndPlayerTurn()
		{
			foreach( EnemyAttackLogic.AtkLogicBase logic in m_AtkLogics ) {
				if( logic != null ) {
					logic.EndPlayerTurn();
				}
			}
		}
		/// <summary>
		///	FINISH直前の通知.
		/// </summary>
		public void ExecOnWaitFinishCount()
		{
			foreach( EnemyAttackLogic.AtkLogicBase logic in m_AtkLogics ) {
				if( logic != null ) {
					logic.OnWaitFinishCount();
				}
			}
		}
		/// <summary>
		///	攻撃フェイズ直前の通知.
		/// </summary>
		public void ExecBeforeAttackPhase()
		{
			foreach( EnemyAttackLogic.AtkLogicBase logic in m_AtkLogics ) {
				if( logic != null ) {
					logic.BeforeAttackPhase();
				}
			}
		}
		/// <summary>
		///	攻撃フェイズ完了時の通知.
		/// </summary>
		public void ExecAttackPhaseLast()
		{
			foreach( EnemyAttackLogic.AtkLogicBase logic in m_AtkLogics ) {
				if( logic != null ) {
					logic.AttackPhaseLast();
				}
			}
		}
		/// <summary>
		///	ターン完了時の通知.
		/// </summary>
		public void ExecTurnLast()
		{
			foreach( EnemyAttackLogic.AtkLogicBase logic in m_AtkLogics ) {
				if( logic != null ) {
					logic.TurnLast();
				}
			}
		}
		/// <summary>
		///	特技ダメージの算出.
		/// </summary>
		public bool ExecCalcSpecialAttackDamage(ref float damage)
		{
			// The |= operator evaluates every logic even after one has returned true, so all of
			// them can adjust damage. The result is true if any of them returned true.
			bool	result	= false;
			foreach( EnemyAttackLogic.AtkLogicBase logic in m_AtkLogics ) {
				if( logic != null ) {
					result |= logic.CalcSpecialAttackDamage(ref damage);
				}
			}
			return result;
		}
		/// <summary>
		///	完全ガードに必要なコンボ数の取得.
		/// </summary>
		public int GetIgnorePartyAttackCountLess()
		{
			int result	= 0;
			// Takes the largest first parameter among the GUARD_COMBO_LESS logics, or 0 when there
			// are none. With parameters 3 and 5 the result is 5.
			for( int i = 0; i < m_AtkLogics.Count; i++ ) {
				EnemyAttackLogic.AtkLogicBase logic	= m_AtkLogics[i];
				if( logic != null ) {
					if( logic.AttackPattern == Enemy.AttackPattern.GUARD_COMBO_LESS ) {
						if( result < logic.AttackParam0 ) {
							result	= logic.AttackParam0;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		///	完全ガードを貫通するコンボ数の取得.
		/// </summary>
		public int GetIgnorePartyAttackCountMore()
		{
			int result	= 0;
			foreach( EnemyAttackLogic.AtkLogicBase logic in m_AtkLogics ) {
				if( logic != null ) {
					if( logic.AttackPattern == Enemy.AttackPattern.GUARD_COMBO_MORE ) {
						// Takes the smallest first parameter among the GUARD_COMBO_MORE logics,
						// with 0 meaning not yet set. With parameters 6 and 4 the result is 4;
						// with no such logics it stays 0.
						if( (result > logic.AttackParam0) || (result == 0) ) {
							result = logic.AttackParam0;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		///	継続攻撃フラグを取得（復帰用）.
		/// </summary>
		public int[] GetContinuousAttakPatternsRestore()
		{
			// One entry per logic in list order, or null when the list is empty.
			// SetCountinuousAttackPatternsOnRestore reads the entries back by the same positions.
			if( m_AtkLogics.Count > 0 ) {
				int[] result	= new int[m_AtkLogics.Count];
				for(int i = 0; i < m_AtkLogics.Count; i++) {
					result[i] = (int)m_AtkLogics[i].GetContinuousAttakPattern();
				}
				return result;
			}
			return null;
		}

		/// <summary>
		///	ロジックリストア用パラメーター配列を取得.
		/// </summary>
		public int[] GetAttackLogicRestoreParams()
		{
			// Returns an empty array, not null, when there are no logics.
			int		MAX		= this.m_AtkLogics.Count;
			int[]	result	= new int[MAX];

			if( 0 < MAX ) {
				for( int i = 0; i < MAX; ++i ) {
					result[i] = this.m_AtkLogics[i].RestoreParam;
				}
			}

			return result;
		}

		/// <summary>
		///	継続攻撃フラグを設定（復帰用）.
		/// </summary>
		public void SetCountinuousAttackPatternsOnRestore(int[] patterns, int[] param)
		{
			// Entries are matched to logics by position, so the logics must be rebuilt in the same
			// order as when the arrays were taken. The loop stops at the shorter of the two
			// lengths. patterns must not be null while logics exist; param may be null or shorter,
			// and then RestoreParam is left as it is.
			if( m_AtkLogics.Count > 0 ) {
				for(int i = 0; i < m_AtkLogics.Count; i++) {
					if( i >= patterns.Length ) {
						break;
					}
					m_AtkLogics[i].SetCountinuousAttackPatternOnRestore((Enemy.AttackPattern)patterns[i]);
					if( param != null && i < param.Length ) {
						m_AtkLogics[i].RestoreParam = param[i];
					}
				}
			}
		}
		/// <summary>
		///	攻撃加算値の取得.
		/// </summary>
		public int GetAttackEnhances()
		{
			// Sums the enhance value of every logic; with no logics the result is 0.
			int	result	= 0;
			if( m_AtkLogics.Count > 0 ) {
				for(int i = 0; i < m_AtkLogics.Count; i++) {
					result += m_AtkLogics[i].AttackEnhance;
				}
			}
			return result;
		}
		/// <summary>
		///	攻撃加算値のクリア.
		/// </summary>
		public void ResetAttackEnhances()
		{
			if( m_AtkLogics.Count > 0 ) {
				for(int i = 0; i < m_AtkLogics.Count; i++) {
					m_AtkLogics[i].ResetAttackEnhance();
				}
			}
		}
		
		/// <summary>
		///	貯まった攻撃加算値を取得（復帰用）.
		/// </summary>
		public int[] GetAttackEnhancesOnRestore()
		{
			if( m_AtkLogics.Count > 0 ) {
				int[]	result	= new int[m_AtkLogics.Count];
				for(int i = 0; i < m_AtkLogics.Count; i++) {
					result[i] = m_AtkLogics[i].AttackEnhance;
				}
				return result;
			}
			return null;
		}
		/// <summary>
		///	貯まった攻撃加算値を設定（復帰用）.
		/// </summary>
		public void SetAttackEnhancesOnRestore(int[] enhances)
		{
			// Values go to the logics by position and stop at the end of enhances, which must not
			// be null while logics exist.
			if( m_AtkLogics.Count > 0 ) {
				for(int i = 0; i < m_AtkLogics.Count; i++) {
					if( i >= enhances.Length ) {
						break;
					}
					m_AtkLogics[i].SetAttackEnhancesOnRestore(enhances[i]);
				}
			}
		}
		/// <summary>
		///	拡張フェイズ状態のクリア.
		/// </summary>
		public void ExtendedPhaseClear()
		{
			if( m_AtkLogics.Count > 0 ) {
				for(int i = 0; i < m_AtkLogics.Count; i++) {
					m_AtkLogics[i].ExtendedPhaseClear();
				}
			}
		}
		/// <summary>
		///	拡張フェイズの実行.
		/// </summary>
		public void ExecExtendedPhase()
		{
			if( m_AtkLogics.Count > 0 ) {
				for(int i = 0; i < m_AtkLogics.Count; i++) {
					// Only logics that report an extended phase run it.
					if( !m_AtkLogics[i].IsExistExtendedPhase() ) {
						// 拡張フェイズが存在しない.
						continue;
					}
					m_AtkLogics[i].ExecExtendedPhase();
				}
			}
		}
		/// <summary>
		///	拡張フェイズが存在するか.
		/// </summary>
		public bool IsExistExtendedPhase()
		{
			if( m_AtkLogics.Count > 0 ) {
				for(int i = 0; i < m_AtkLogics.Count; i++) {
					if( m_AtkLogics[i].IsExistExtendedPhase() ) {
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		///	行動猶予の増減値が存在するか.
		/// </summary>
		public bool	IsActionCntVal()
		{
			if( m_AtkLogics.Count > 0 ) {
				for(int i = 0; i < m_AtkLogics.Count; i++) {
					// True as soon as one logic reports a non-zero action count change, whatever
					// its sign.
					if( m_AtkLogics[i].GetActionCntAddVal() != 0 ) {
						return true;
					}
				}
			}
			return false;
		}
	}

}
