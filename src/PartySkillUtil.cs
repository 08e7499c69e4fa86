using System.Collections.Generic;
using CommunicationRTD;

/// <summary>
/// Party skill sums for the menus, read from a unit party list before a quest: how many units a
/// class has, and the best value of a party skill type aimed at a class.
/// </summary>
public static class PartySkillUtil
{
	/// <summary>
	/// Units of a class among the first partyNum entries of the list.
	/// </summary>
	public static int GetUnitClassNum_InMenu(List<ClientData.UnitParty> partyList, int partyNum, PlayerUnitData.Class unitClass)
	{
		if (partyList == null)
		{
			return 0;
		}
		int count = 0;
		int num = System.Math.Min(partyNum, partyList.Count);
		for (int i = 0; i < num; i++)
		{
			if (partyList[i] == null || partyList[i].unit == null || partyList[i].unit.master == null)
			{
				continue;
			}
			if (ConvertServerToClient.ConvertStyleToClass(partyList[i].unit.master.style) == unitClass)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// The best num among the current unit party's party skills of a type that aim at the class
	/// (a skill with no class aims at every class); the same skill held twice does not add up.
	/// </summary>
	public static int GetNonOverlapNum_InMenu(PassiveSkillManager.PassiveSkillType type, PlayerUnitData.Class unitClass)
	{
		int best = 0;
		List<ClientData.UnitParty> partyList = ClientData.m_UnitParty;
		if (partyList == null)
		{
			return 0;
		}
		for (int i = 0; i < partyList.Count; i++)
		{
			if (partyList[i] == null || partyList[i].unit == null)
			{
				continue;
			}
			MasterDataRTD.PartySkillMaster psm = partyList[i].unit.partySkill;
			if (psm == null || psm.type != (int)type)
			{
				continue;
			}
			PlayerUnitData.Class target = ConvertServerToClient.ConvertStyleToClass(psm.style);
			if (target != PlayerUnitData.Class.ALL && target != unitClass)
			{
				continue;
			}
			if (psm.num > best)
			{
				best = psm.num;
			}
		}
		return best;
	}
}
