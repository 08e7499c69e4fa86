/*
 * Keeps the list of skill effects currently in force and sums or multiplies their values on
 * request. InvokeActiveSkill works on a copy of the request and looks for an existing entry with
 * the same parameter type, category and skill type. Depending on the overwrite rule it then adds a
 * new entry, updates the found one, or returns with nothing changed; SetParam stores the values
 * and applies side effects such as the dungeon max life change. UpdateOnProgressTurn and
 * OnEndBattle drop expired entries, calling OnEnd to show the end text and undo side effects,
 * while Save and Restore move the list through SaveGameRestore.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class SkillEffectParam
{
	public enum SkillCategory
	{
		None,
		Active,
		Party,
		Panel,
	}

	public enum ParamType
	{
		None,
		AttackUp,			// 攻撃力+ ％
		DefenceUp,			// 防御力+ ％
		RecoveryUp,			// 回復力+ ％
		AttackUp_Cond,		// 攻撃力+ 条件指定
		MaxLife_OW,			// 必ず上書き　ダンジョン内のHP上限値上昇
		DoubleAttack,		// 二回攻撃
		CriticalAttack,		// 「会心」
	}
	
	public enum ActiveTerm
	{
		None,
		
		Turn,				// 一定ターン場合
		
		Battle,				// 次の敵スポーンまで
		
		Quest,				// クエスト終了まで
		
	}
	
	public SkillCategory	m_SkillCategory;
	public int				m_SkillType;
	public int				m_SkillId;
	public ParamType		m_ParamType;
	public int				m_Param;						// 現在効果値
	public int				m_UnitClass;					// 対象Unitの種類
	public int				m_UnitAttr;
	public ActiveTerm		m_Term;
	public int				m_RestTurn;						// 残りターン数
	private string			m_SkillName;
	
	public SkillEffectParam()
	{
		m_SkillName = null; 
		m_Param = 0;
	}
	
	public void SetParam(SkillCategory skillCategory, ref SkillEffectManager.InvokeParams invokeParams)
	{
		m_SkillCategory	= skillCategory;
		m_SkillType		= invokeParams.skillType;
		m_SkillId		= invokeParams.skillId;
		
		// This is the difference between the new value and the one held before, and a fresh entry
		// starts at 0. For example, an old value of 100 and a new value of 150 gives 50, and only
		// that 50 is added to max life below.
		int diff = invokeParams.param - m_Param;
		
		m_ParamType		= invokeParams.paramType;
		m_Param			= invokeParams.param;
		m_UnitClass		= invokeParams.unitClass;
		m_UnitAttr		= invokeParams.unitAttr;
		
		m_Term			= invokeParams.activeTerm;
		m_RestTurn		= invokeParams.turn;
		
		// Looks up the display name from master data by category and id; if the lookup finds
		// nothing, the name keeps its previous value.
		SetSkillName(this);

		OnInvoke_EachParamType(m_ParamType, diff);
	}

	public void ResetPrevOnOverwrite()
	{
		OnOverWrite_EachParamType(m_ParamType);
	}

	public bool IsSameType(ParamType paramType, SkillCategory skillCategory, int skillType)
	{
		return (m_ParamType == paramType) && (m_SkillType == skillType) && (m_SkillCategory == skillCategory);
	}

	public bool IsSameType(SkillEffectParam skillEffect)
	{
		return IsSameType(skillEffect.m_ParamType, skillEffect.m_SkillCategory, skillEffect.m_SkillType);
	}
	
	public bool IsAvailable()
	{
		// Only Turn-limited effects expire here, and they stay while at least one turn remains;
		// every other term stays available until it is removed elsewhere.
		return ((m_Term != ActiveTerm.Turn) || (m_RestTurn > 0));
	}
	
	public void Update()
	{
		if(m_Term == ActiveTerm.Turn)
		{
			// For example, a turn count of 2 drops to 1 after the first turn and to 0 after the
			// second, when the effect ends; a Turn effect created with 0 ends after the first
			// turn.
			m_RestTurn--;
		}
	}
	
	public void OnEnd()
	{
		//終了の表示処理
		if(Singleton<BattleManager>.Instance != null)
		{
			if (m_SkillCategory == SkillCategory.Panel)
			{
				// Panel skills use the SP_SKILLNAME_E text slot and every other category uses
				// SKILL_NAME_E. Without a BattleManager instance the end text is skipped, but side
				// effects are still undone.
				Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_SKILLNAME_E, m_SkillName, true);
			}
			else
			{
				Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SKILL_NAME_E, m_SkillName, true);
			}
		}
		
		OnEnd_EachParamType(m_ParamType);
	}
	
	private void OnInvoke_EachParamType(ParamType paramType, int addition)
	{
		switch(paramType)
		{
		case ParamType.MaxLife_OW:
			Party.AddMaxLife(addition);
			Party.ValidateCurrentLife();
			break;
		}
	}
	
	private void OnEnd_EachParamType(ParamType paramType)
	{
		switch(paramType)
		{
		case ParamType.MaxLife_OW:
			// Removes the full current value, which for an entry built through SetParam equals the
			// total of the differences it added, and then lets Party re-check current life against
			// the lowered limit.
			Party.AddMaxLife(-m_Param);
			Party.ValidateCurrentLife();
			break;
		}
	}

	private void OnOverWrite_EachParamType(ParamType paramType)
	{
		switch(paramType)
		{
		// MaxLife_OW needs no undo on overwrite because SetParam adds only the difference.
		case ParamType.MaxLife_OW:
			break;
		}
	}

	public static void SetSkillName(SkillEffectParam skillEffect)
	{
		switch(skillEffect.m_SkillCategory)
		{
		case SkillCategory.Active:
			MasterDataRTD.ActiveSkillMaster AM = ClientData.GetActiveSkillMaster(skillEffect.m_SkillId);
			if(AM != null)
			{
				skillEffect.m_SkillName = AM.name;
			}
			break;
			
		case SkillCategory.Party:
			MasterDataRTD.PartySkillMaster PM = ClientData.GetPartySkillMaster(skillEffect.m_SkillId);
			if(PM != null)
			{
				skillEffect.m_SkillName = PM.name;
			}
			break;
			
		case SkillCategory.Panel:
			MasterDataRTD.PanelSkillMaster NM = ClientData.GetPanelSkillMaster(skillEffect.m_SkillId);
			if(NM != null)
			{
				skillEffect.m_SkillName = NM.name;
			}
			break;
		}
	}
	
}

public class SkillEffectManager
{
	public enum OverwriteType
	{
		None,					// 上書きなし
		Force,					// 上書き
		AddParamOnly,			// 効果値のみ加算
		GreaterEqual,			// 既存のスキル効果値とイコールかそれ以上であれば上書きする 効果値の情報は新しいものに変更される
		LessEqual,				// 既存のスキル効果値とイコールかそれ以下であれば上書きする 効果値の情報は新しいものに変更される
		OnlySameCondition		// カテゴリ、キャンセルに加え、適用する条件が同じであった場合のみ上書き 
	}
	
	public class InvokeParams
	{
		public int									skillType;
		public int									skillId;
		public SkillEffectParam.ParamType			paramType;
		public int									param;
		public int									unitClass;
		public int									unitAttr;
		public SkillEffectParam.ActiveTerm			activeTerm;
		public int									turn;
		public OverwriteType						overwrite = OverwriteType.Force;
		
		public static void Copy(ref InvokeParams src, ref InvokeParams dst)
		{
			dst.skillType		= src.skillType;
			dst.skillId			= src.skillId;
			dst.paramType		= src.paramType;
			dst.param			= src.param;
			dst.unitClass		= src.unitClass;
			dst.unitAttr		= src.unitAttr;
			dst.activeTerm		= src.activeTerm;
			dst.turn			= src.turn;
			dst.overwrite		= src.overwrite;
		}

	}

	
	/// <summary>
	/// Holds the effects in the order they were added; removal happens only in
	/// UpdateOnProgressTurn, OnEndBattle, Init, Restore and Release.
	/// </summary>
	List<SkillEffectParam>		m_AvailableSkillEffects;
	
	// 生成、破棄時のガベコレを抑制するための作業用
	InvokeParams				m_OldInvokeParams = new InvokeParams();
	InvokeParams				m_TempInvokeParams = new InvokeParams();

	public SkillEffectManager()
	{
		Init();
	}
	
	// Init()
	
	static readonly int INIT_BUF_MAX	= GlobalDefines.PartyMemberMax * 3;	/* 概算 */										
	public void Init()
	{
		if (m_AvailableSkillEffects == null)
		{
			m_AvailableSkillEffects	= new List<SkillEffectParam>(INIT_BUF_MAX);
		}
		m_AvailableSkillEffects.Clear();
	}

	public void Release()
	{
		if (m_AvailableSkillEffects != null)
		{
			m_AvailableSkillEffects.Clear();
			m_AvailableSkillEffects = null;
		}
	}
	
	public void InvokeActiveSkill(ActiveSkillManager.ActiveSkillTypes asType, int skillId, SkillEffectParam.ParamType paramType, int param, SkillEffectParam.ActiveTerm activeTerm, int turn = 0, OverwriteType overwrite = OverwriteType.Force)
	{
		// Reuses the shared m_OldInvokeParams instead of allocating. Unit attribute and class are
		// always 0 here, so in the conditional GetParamTotal these effects count for every unit.
		m_OldInvokeParams.skillType = (int)asType;
		m_OldInvokeParams.skillId = skillId;
		m_OldInvokeParams.paramType = paramType;
		m_OldInvokeParams.param = param;
		m_OldInvokeParams.activeTerm = activeTerm;
		m_OldInvokeParams.turn = turn;
		m_OldInvokeParams.overwrite = overwrite;
		
		m_OldInvokeParams.unitClass = 0;
		m_OldInvokeParams.unitAttr  = 0;
		
		InvokeActiveSkill(m_OldInvokeParams);
	}
	
	public void InvokeActiveSkill(InvokeParams invokeParams)
	{
		if(invokeParams == null)
		{
			return;
		}
		
		// All changes are made on the m_TempInvokeParams copy, so the caller's object keeps its
		// original skillType and param.
		InvokeParams.Copy(ref invokeParams, ref m_TempInvokeParams);
		
		// スキルカテゴリ
		SkillEffectParam.SkillCategory skillCategory	= SkillEffectParam.SkillCategory.Active;
		
		// スキルタイプ
		int skillType	= invokeParams.skillType;
		
		int param	= invokeParams.param;

		// スキル効果付与リストにすでに追加済みの場合は、この値がそのスキルのクラスに入る
		SkillEffectParam	ef = null;
		
		// 上書きルールで処理を分ける
		if(invokeParams.overwrite != OverwriteType.None)
		{
			// 付与条件が同一の場合のみ上書きし、付与条件が違うものは上書きしない場合
			if(invokeParams.overwrite == OverwriteType.OnlySameCondition)
			{
				// skillTypeには適用条件のIDを連結させるようにする
				skillType					= invokeParams.skillType * 1000 + invokeParams.unitAttr * 100 + invokeParams.unitClass;
				// Folds the condition into the key so that only effects with the same condition
				// match. For example, skill type 3, attribute 2 and class 5 give 3205.
				m_TempInvokeParams.skillType	= skillType;
			}
			ef = FindEffectParam(m_AvailableSkillEffects, invokeParams.paramType, skillCategory, skillType);
			if(ef != null)
			{
				// 上書きルールで分岐
				switch(invokeParams.overwrite)
				{
				case OverwriteType.Force:
					break;

				case OverwriteType.AddParamOnly:

					// 効果値を加算する
					if(param >= 0)
					{
						// Adds while the sum fits in an int and clamps otherwise. For example, 10
						// plus 5 gives 15, while int.MaxValue - 3 plus 5 becomes int.MaxValue; the
						// negative branch clamps to int.MinValue in the same way.
						if(ef.m_Param <= 0 || int.MaxValue - ef.m_Param > param)
						{
							param	+= ef.m_Param;
						}
						else
						{
							param	= int.MaxValue;
						}
					}
					else
					{
						if(ef.m_Param >= 0 || int.MinValue - ef.m_Param < param)
						{
							param	+= ef.m_Param;
						}
						else
						{
							param	= int.MinValue;
						}
					}
					break;

				case OverwriteType.GreaterEqual:
					// Equal values still overwrite; only a strictly larger existing value stops
					// the call and leaves the entry untouched.
					if(ef.m_Param > param)		// 既存のものの方が大きい場合は中止
					{
						return;
					}
					break;

				case OverwriteType.LessEqual:
					if(ef.m_Param < param)		// 既存のものの方が小さい場合は中止
					{
						return;
					}
					break;

				case OverwriteType.OnlySameCondition:
					break;
				}
				m_TempInvokeParams.param	= param;
			}
		}
		
		// Reached when overwrite is None or no match exists, so with None each call adds a
		// separate entry and all of them count in the totals.
		if(ef == null)
		{
			// 新規に確保する
			ef	= new SkillEffectParam();
			m_AvailableSkillEffects.Add(ef);
		}
		else
		{
			ef.ResetPrevOnOverwrite();
		}

		ef.SetParam(skillCategory, ref m_TempInvokeParams);
	}
	
	private SkillEffectParam FindEffectParam(List<SkillEffectParam> skills, SkillEffectParam.ParamType paramType, SkillEffectParam.SkillCategory skillCategory, int skillType)
	{
		SkillEffectParam	retSkill	= null;
		
		int skillsCount	= skills.Count;
		for(int i = 0; i < skillsCount; ++i)
		{
			if(skills[i].IsSameType(paramType, skillCategory, skillType) == true)
			{
				retSkill = skills[i];
				break;
			}
		}
		
		return retSkill;
	}
	
	public int GetParamTotal(SkillEffectParam.ParamType paramType)
	{
		if(m_AvailableSkillEffects == null)
		{
			return 0;
		}
		
		int	total			= 0;
		int	index			= (int)paramType;
		for(int i = 0; i < m_AvailableSkillEffects.Count; ++i)
		{
			SkillEffectParam	se = m_AvailableSkillEffects[i];

			if(se.m_ParamType == paramType)
			{
				total += se.m_Param;
			}
		}
		
		return total;
	}
	
	//unitAttrと、unitClassを指定することで、条件指定できる
	public int GetParamTotal(SkillEffectParam.ParamType paramType, int unitAttr, int unitClass)
	{
		if(m_AvailableSkillEffects == null)
		{
			return 0;
		}
		
		int total	= 0;
		int index	= (int)paramType;
		bool appcheckAttr  = true;
		bool appcheckClass = true;
		
		for(int i = 0; i < m_AvailableSkillEffects.Count; ++i)
		{
			appcheckAttr  = true;
			appcheckClass = true;
			SkillEffectParam se = m_AvailableSkillEffects[i];
			
			if(se.m_ParamType == paramType)
			{
				//属性チェック
				if(se.m_UnitAttr > 0 && se.m_UnitAttr != unitAttr)
				{
					appcheckAttr  = false;
				}
				//クラスチェック
				if(se.m_UnitClass > 0 && se.m_UnitClass != unitClass)
				{
					appcheckClass = false;
				}
				//所属が一つもなければ常に適用
				if(appcheckAttr == true)
				{
					if(appcheckClass == true)
					{
						total += se.m_Param;
					}
				}
			}
		}
		
		return total;
	}
	
	public float GetParamMultiply(SkillEffectParam.ParamType paramType)
	{
		if(m_AvailableSkillEffects == null)
		{
			return 0.0f;
		}
		
		float	mul	= 1.0f;

		int	index	= (int)paramType;
		for(int i = 0; i < m_AvailableSkillEffects.Count; ++i)
		{
			SkillEffectParam	se = m_AvailableSkillEffects[i];
			
			if(se.m_ParamType == paramType)
			{
				// %表記なので、倍増したい場合は、100から増減させます
				mul *= ((float)se.m_Param * 0.01f);
			}
		}
		
		return mul;
	}
	
	// 現状のパラメータタイプが効果を得ているパラメータタイプに含まれるかを返す
	public bool IsAvailableSkillEffect(SkillEffectParam.ParamType paramType)
	{
		// 現在効果を受けているスキルから検索
		int getSkillCount	= m_AvailableSkillEffects.Count;
		for(int i = 0; i < getSkillCount; ++i)
		{
			SkillEffectParam	se = m_AvailableSkillEffects[i];
			if(se.m_ParamType == paramType)
			{
				return true;
			}
		}
		return false;
	}
	
	public void UpdateOnProgressTurn()
	{
		// Walks backwards so that RemoveAt does not shift entries that are still to be visited.
		for(int i = m_AvailableSkillEffects.Count - 1; i >= 0; i--) 
		{
			SkillEffectParam	se = m_AvailableSkillEffects[i];

			se.Update();
			
			if(se.IsAvailable() == false)
			{
				se.OnEnd();
				
				m_AvailableSkillEffects.RemoveAt(i);
			}
			
		}
	}
	
	public void OnEndBattle()
	{
		for(int i = m_AvailableSkillEffects.Count - 1; i >= 0; i--)
		{
			SkillEffectParam	se = m_AvailableSkillEffects[i];
			
			// Turn effects are dropped at the end of a battle even with turns left; Quest and None
			// terms persist.
			if(se.m_Term == SkillEffectParam.ActiveTerm.Battle ||
			   se.m_Term == SkillEffectParam.ActiveTerm.Turn)
			{
				se.OnEnd();
				
				m_AvailableSkillEffects.RemoveAt(i);
			}
			
		}
	}

	// 保存用
	public	void	Save( ref SaveGameRestore saveData )
	{
		// ToArray copies the list but not its entries, so the saved array holds the same
		// SkillEffectParam objects that stay live in the manager.
		SkillEffectParam[]	sep	= m_AvailableSkillEffects.ToArray();
		saveData.m_SkillEffects	= sep;
	}
	// 復元用
	public	void	Restore( SaveGameRestore saveData )
	{
		
		// クリア
		m_AvailableSkillEffects.Clear();

		// リストを追加
		if( saveData.m_SkillEffects != null )
		{
			// Entries are added as stored, without running SetParam again, so side effects such as
			// the max life change are not reapplied; only the skill name is looked up anew.
			int	num	= saveData.m_SkillEffects.Length;
			for(int i=0; i<num; ++i )
			{
				// スキル名を再取得する
				SkillEffectParam.SetSkillName(saveData.m_SkillEffects[i]);

				m_AvailableSkillEffects.Add( saveData.m_SkillEffects[i] );
			}
		}
	}
	
}
