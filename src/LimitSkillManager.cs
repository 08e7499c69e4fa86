using UnityEngine;

/// <summary>
/// Limit skills in a quest: the gauge each unit fills (GetLimitPoint1Lv points per level, three
/// levels), whether a unit can fire any level now, and firing a level, which carries out the
/// active skill the limit skill master names for it.
/// </summary>
public class LimitSkillManager : Singleton<LimitSkillManager>
{
	/// <summary>
	/// The three levels of a limit skill.
	/// </summary>
	public enum SkillIndex
	{
		Skill0 = 0,
		Skill1 = 1,
		Skill2 = 2,
	}

	// ゲージ1段階分のポイント(ゲージ表示は100で1段階)
	private const int LIMIT_POINT_1LV = 100;
	private const int LIMIT_LV_MAX = 3;

	// 奥義ダイアログ
	public UILimitSkillDialog Dialog;

	public static int GetLimitPoint1Lv()
	{
		return LIMIT_POINT_1LV;
	}

	public static int GetLimitPointMax()
	{
		return LIMIT_POINT_1LV * LIMIT_LV_MAX;
	}

	/// <summary>
	/// A limit dialog may open while the battle waits for the party's panels and neither skill
	/// dialog is open.
	/// </summary>
	public bool CanOpenSkillDialog()
	{
		if (Dialog != null && !Dialog.IsClose())
		{
			return false;
		}
		return Singleton<ActiveSkillManager>.Instance.CanOpenSkillDialog();
	}

	/// <summary>
	/// True when unit partyNo could fire one of its limit skill's levels now: the gauge and the
	/// soul are enough, its uses are not spent and the skill may be used.
	/// </summary>
	public bool CheckUseAnySkill(int partyNo)
	{
		CharacterData cData = Party.GetCharacterData(partyNo);
		if (cData == null || !cData.HasLimitSkill() || cData.CheckState(CharacterData.StateBit.SealSkill))
		{
			return false;
		}
		for (int i = 0; i < LIMIT_LV_MAX; i++)
		{
			SkillIndex idx = (SkillIndex)i;
			if (!cData.IsEnoughLimitPoint(idx))
			{
				continue;
			}
			MasterDataRTD.ActiveSkillMaster asMaster = ClientData.GetActiveSkillMaster(cData.m_LimitSkillMaster, idx);
			if (asMaster == null)
			{
				continue;
			}
			if (asMaster.limit_num > 0 && cData.GetLimitSkillCount(idx) >= asMaster.limit_num)
			{
				continue;
			}
			if (Singleton<ActiveSkillManager>.Instance.CheckSkill(partyNo, asMaster, true, true, true))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Fires a level of unit unitNo's limit skill (gauge and soul already paid by the dialog).
	/// </summary>
	public void ExecSkill(int unitNo, CharacterData charaData, SkillIndex idx)
	{
		if (charaData == null || !charaData.HasLimitSkill())
		{
			return;
		}
		MasterDataRTD.ActiveSkillMaster asMaster = ClientData.GetActiveSkillMaster(charaData.m_LimitSkillMaster, idx);
		if (asMaster == null)
		{
			return;
		}
		Singleton<ActiveSkillManager>.Instance.ExecSkill(unitNo, asMaster);
	}
}
