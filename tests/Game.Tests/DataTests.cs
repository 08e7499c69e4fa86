/*
 * Checks ClientData's static master-data rules by filling its lists directly: limit-skill bands,
 * stamina recovery, party HP, heal and class attack with party skills and login bonuses, the
 * sequential login bonus, and saving downloaded masters. xUnit builds a new instance for each
 * test, so the constructor resets the shared static state before every test and Dispose clears it
 * afterwards. That state is three unit masters (101, 102, 103) and empty skill lists. Tests add
 * only the masters they need, build units with Unit so their lookups match those lists, and seat
 * them with Seat before calling the party sums. GAME_DATA_PATH points at a fresh temporary folder,
 * so saved master files land there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CommunicationRTD;
using MasterDataRTD;
using MessagePack;
using Xunit;

/// <summary>ClientData's rules on master data the test makes, put in its static lists as the download does.</summary>
public class DataTests : EngineTest, IDisposable
{
	/// <summary>
	/// Field initializers run before the constructor body, so this keeps the variable's value from
	/// before the test, and Dispose puts it back.
	/// </summary>
	readonly string m_OldPath = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
	/// <summary>
	/// The "N" format writes the GUID as 32 digits without hyphens, so each test instance gets its
	/// own folder under the temp path.
	/// </summary>
	readonly string m_Path = Path.Combine(Path.GetTempPath(), "datatests-" + Guid.NewGuid().ToString("N"));

	public DataTests()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", m_Path);
		ClientData.ClearMasterData();
		// Unit 101 is attribute 2, style 1, life 1000, attack 200, heal 100. Unit 102 is attribute
		// 2, style 2, life 800, attack 300, heal 50. Unit 103 is attribute 3, style 1, life 600,
		// attack 100, heal 200. Their p_skill_id values 1, 2 and 3 match the rank ids that
		// PartySkills hands out.
		ClientData.m_UnitMaster = new[]
		{
			UM(101, 2, 1, 1000, 200, 100, 5, 1), UM(102, 2, 2, 800, 300, 50, 7, 2), UM(103, 3, 1, 600, 100, 200, 6, 3),
		};
		// The party tests expect unit 101 at level 11 to have 1100 life, ten more per level above
		// 1 on top of its 1000.
		ClientData.m_UnitMaster[0].up_life = 10;
		ClientData.m_PartySkillMaster = new PartySkillMaster[0];
		ClientData.m_PartySkillRankMaster = new PartySkillRankMaster[0];
		ClientData.m_ActiveSkillMaster = new ActiveSkillMaster[0];
		ClientData.m_ActiveSkillRankMaster = new ActiveSkillRankMaster[0];
		ClientData.m_LimitSkillMaster = new LimitSkillMaster[0];
		ClientData.m_LimitSkillRankMaster = new LimitSkillRankMaster[0];
		ClientData.m_UnitParty.Clear();
		ClientData.m_PlayerUnits = null;
		ClientData.m_PlayerUnitsSort = null;
		ClientData.m_UnitSortKind = ClientData.E_SORT.DEFAULT;
		ClientData.m_PlayerLogin = null;
		ClientData.m_ExtLife.InitPram();
		ClientData.m_ExtAttack.InitPram();
		ClientData.m_ExtHeal.InitPram();
		ClientData.m_ComPlayerData = new ComPlayerData();
		// One party with five instance ids, all zero.
		ClientData.m_PartyInfo = new PartyInfo { party = new[] { new PartyInfo.Party { instanceIds = new ulong[5] } } };
		MMUnitPartyList.QUEST_CONFIRM_MODE_6 = false;
	}

	public void Dispose()
	{
		ClientData.ClearMasterData();
		ClientData.m_SpiritsTreeMaster = null;
		ClientData.m_SpiritsParamMaster = null;
		ClientData.m_MultiQuestMaster = null;
		ClientData.m_UnitParty.Clear();
		ClientData.m_PlayerUnits = null;
		ClientData.m_PlayerUnitsSort = null;
		ClientData.m_PlayerLeaderUnit = null;
		ClientData.m_PartyInfo = null;
		ClientData.m_PlayerLogin = null;
		ClientData.m_ComPlayerData = new ComPlayerData();
		// With the lists cleared and a fresh ComPlayerData, this recomputes the login bonuses, so
		// bonus fields and double flags set by a test do not carry into the next one.
		ClientData.SetUpSeqLoginBonus();
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", m_OldPath);
		// Delete with true also removes the master files a download test wrote into the folder.
		if (Directory.Exists(m_Path)) Directory.Delete(m_Path, true);
	}

	static UnitMaster UM(int id, int attr, int style, int life, int atk, int heal, int gId, int pSkill)
	{
		// flag_no reuses the id and the name is "u" followed by it; fields not set here stay at
		// their defaults.
		return new UnitMaster { id = id, name = "u" + id, g_id = gId, flag_no = id, attribute = attr, style = style, life = life, attack = atk, heal = heal, p_skill_id = pSkill };
	}

	/// <summary>Gives unit master i (0..2) a party skill at every level.</summary>
	static void PartySkills(params PartySkillMaster[] skills)
	{
		// Skill i gets rank record i + 1 with that skill in every level band. With the
		// constructor's masters, unit 101 therefore has the first skill, 102 the second and 103
		// the third, at any level.
		ClientData.m_PartySkillMaster = skills;
		ClientData.m_PartySkillRankMaster = new PartySkillRankMaster[skills.Length];
		for (int i = 0; i < skills.Length; i++)
		{
			int s = skills[i].id;
			ClientData.m_PartySkillRankMaster[i] = new PartySkillRankMaster { id = i + 1, skill_01_09 = s, skill_10_19 = s, skill_20_29 = s, skill_30_39 = s, skill_40_49 = s, skill_50_59 = s, skill_60_69 = s, skill_70_79 = s, skill_80_89 = s, skill_90_99 = s, skill_100 = s };
		}
	}

	static UnitData Unit(ulong instance, int unitId, int level)
	{
		UnitData u = new UnitData { instance_id = instance, unit_id = unitId, level = level };
		// SetMasterRecord looks up the unit's master-derived records from the static lists as they
		// are now. After a test changes the level or the lists it must call it again, as the
		// limit-skill test does.
		u.SetMasterRecord();
		return u;
	}

	static void Seat(params UnitData[] units)
	{
		foreach (UnitData u in units)
			ClientData.m_UnitParty.Add(u == null ? null : new ClientData.UnitParty { kind = ClientData.UnitParty.E_KIND.PLAYER, unit = u });
	}

	[Fact]
	public void LimitSkillOpensAtItsLevelBandAndGivesItsActiveSkills()
	{
		// Only unit 101 gets limit rank 7. Bands 20–29 and 30–39 give skill 501, level 100 gives
		// 502, and the bands below 20 stay 0.
		ClientData.m_UnitMaster[0].limit_skill_id = 7;
		ClientData.m_LimitSkillRankMaster = new[] { new LimitSkillRankMaster { id = 7, skill_20_29 = 501, skill_30_39 = 501, skill_100 = 502 } };
		ClientData.m_LimitSkillMaster = new[] { new LimitSkillMaster { id = 501, skill_id_00 = 600, skill_id_01 = 601 }, new LimitSkillMaster { id = 502 } };
		ClientData.m_ActiveSkillMaster = new[] { new ActiveSkillMaster { id = 600 }, new ActiveSkillMaster { id = 601 } };

		UnitData unit = Unit(1, 101, 19);
		// Level 19 falls in the 10–19 band, which rank 7 leaves at 0, so there is no limit skill.
		Assert.Null(unit.limitSkill);
		unit.level = 20;
		unit.SetMasterRecord();
		Assert.Equal(501, unit.limitSkill.id);
		// Skill1 gives 601 from skill_id_01, not skill_id_00's 600. Skill2 gives null because 501
		// sets nothing past skill_id_01.
		Assert.Equal(601, ClientData.GetActiveSkillMaster(unit.limitSkill, LimitSkillManager.SkillIndex.Skill1).id);
		Assert.Null(ClientData.GetActiveSkillMaster(unit.limitSkill, LimitSkillManager.SkillIndex.Skill2));

		// Level bounds: 100 has its own band; 0 and 101 have none.
		Assert.Equal(502, ClientData.GetLimitSkillMaster(unit.master, 100).id);
		Assert.Null(ClientData.GetLimitSkillMaster(unit.master, 0));
		Assert.Null(ClientData.GetLimitSkillMaster(unit.master, 101));
		// A rank id with no record.
		ClientData.m_UnitMaster[0].limit_skill_id = 8;
		Assert.Null(ClientData.GetLimitSkillMaster(unit.master, 25));
	}

	[Fact]
	public void StaminaRecoversOnePointPerFiveMinutesUpToTheMaximum()
	{
		// The recovery stamp is 700 s before now, with 40 of 50 points. The saved check values are
		// reset so the first call starts from a known state.
		long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		ClientData.m_APRecoverCheckAP = 0;
		ClientData.m_APRecoverSaverUpdate = 0;
		ClientData.m_APBeforeTime = DateTime.UtcNow;
		ClientData.m_ComPlayerData.max_action_point = 50;
		ClientData.m_ComPlayerData.action_point = 40;
		ClientData.m_ComPlayerData.action_point_recover = now - 700;

		// 700 s since the server's stamp: two points, 100 s into the third.
		Assert.True(ClientData.RecoverPlayerAP());
		// The first call returns true because points were added: 40 + 2 = 42.
		Assert.Equal(42, ClientData.m_ComPlayerData.action_point);
		// A second call at the same moment adds nothing and returns false.
		Assert.False(ClientData.RecoverPlayerAP());
		Assert.Equal(42, ClientData.m_ComPlayerData.action_point);
		// Eight points are missing, 8 × 300 = 2400 s, less the 100 s already run, so about 2300 s
		// in all and about 200 s to the next point. The ranges allow for seconds that pass during
		// the test.
		Assert.InRange(ClientData.m_APRecoverRemainSecondAll, 8 * 300 - 100 - 3, 8 * 300 - 100 + 1);
		Assert.InRange(ClientData.m_APRecoverRemainSecond, 300 - 100 - 3, 300 - 100 + 1);

		// Above the maximum: cut down, nothing left to wait for.
		ClientData.m_ComPlayerData.action_point = 60;
		// False: cutting down to the maximum is not reported as a recovery.
		Assert.False(ClientData.RecoverPlayerAP());
		Assert.Equal(50, ClientData.m_ComPlayerData.action_point);
		Assert.Equal(0.0, ClientData.m_APRecoverRemainSecondAll);

		// Spent down to 49 with an older stamp: counted again from it, capped at 50.
		ClientData.m_ComPlayerData.action_point = 49;
		ClientData.m_ComPlayerData.action_point_recover = now - 1000;
		// 1000 s gives three points, 49 + 3 = 52, held at 50.
		Assert.True(ClientData.RecoverPlayerAP());
		Assert.Equal(50, ClientData.m_ComPlayerData.action_point);
	}

	[Fact]
	public void PartyLifeHealAndClassAttackAddPartySkillsAndLoginBonus()
	{
		PartySkills(new PartySkillMaster { id = 11, type = 21, attribute = 2, num = 50 },	// LIFE: fire +50 per fire member
			new PartySkillMaster { id = 12, type = 3, num = 20 },							// HEAL: +20 %
			new PartySkillMaster { id = 13, type = 2, num = 10 });							// ANY_CLASS_UP: +10 %
		// Unit 101 at level 11 has 1100 life. The fourth seat is empty, so num is 4.
		Seat(Unit(1, 101, 11), Unit(2, 102, 1), Unit(3, 103, 1), null);
		// Life gets a fixed 7 and 10 %, heal a fixed 3, and attack a fixed 5 per unit.
		ClientData.m_ExtLife.fix = 7;
		ClientData.m_ExtLife.rate = 10;
		ClientData.m_ExtHeal.fix = 3;
		ClientData.m_ExtAttack.fix = 5;
		int num = ClientData.m_UnitParty.Count;

		int hp = 1100 + 800 + 600;
		// 2500 life, plus 50 for each of the two attribute 2 units (101 and 102), plus 10 % of
		// 2500, plus 7: 2500 + 100 + 250 + 7 = 2857.
		Assert.Equal(hp + 2 * 50 + hp * 10 / 100 + 7, ClientData.GetPartyHP(ref ClientData.m_UnitParty, num));
		int heal = 100 + 50 + 200;
		// 350 heal, plus 20 % (70), plus 3, gives 423.
		Assert.Equal(heal + heal * 20 / 100 + 3, ClientData.GetPartyRecover(ref ClientData.m_UnitParty, num));
		// Class attack is indexed by style: style 1 holds 101 and 103, 225 + 115 = 340, and style
		// 2 holds 102 with 335. The +10 % and the fixed 5 apply to each unit, rounding down after
		// the percentage.
		int knight = (200 * 110 / 100 + 5) + (100 * 110 / 100 + 5);
		int lancer = 300 * 110 / 100 + 5;
		Assert.Equal(new[] { knight, lancer, 0, 0 }, ClientData.GetPartyClassAttack(ClientData.m_UnitParty, num));
	}

	[Fact]
	public void ConversionSkillLeavesOneLifeAndHealPerUnitAndTurnsTheRestIntoAttack()
	{
		PartySkills(new PartySkillMaster { id = 11, type = 132, num_04 = 50 },	// life and heal into attack at 50 %
			new PartySkillMaster { id = 12, type = 3, num = 20 },
			new PartySkillMaster { id = 13, type = 2, num = 10 });
		Seat(Unit(1, 101, 11), Unit(2, 102, 1), Unit(3, 103, 1));
		ClientData.m_ExtLife.fix = 7;
		ClientData.m_ExtLife.rate = 10;
		ClientData.m_ExtHeal.fix = 3;
		ClientData.m_ExtAttack.fix = 5;

		// With the conversion skill every unit keeps 1 life and 1 heal, so three units give 3 and
		// 3.
		Assert.Equal(3, ClientData.GetPartyHP(ref ClientData.m_UnitParty, 3));
		Assert.Equal(3, ClientData.GetPartyRecover(ref ClientData.m_UnitParty, 3));
		// Each unit's full life after the 10 % rate and the fixed 7, minus the 1 kept: for 101,
		// 1100 + 110 + 7 − 1 = 1216. Here the fixed 7 counts once per unit, not once per party.
		int[] life = { 1100 + 110 + 7 - 1, 800 + 80 + 7 - 1, 600 + 60 + 7 - 1 };
		// Heal per unit with the 20 % skill and the fixed 3, minus 1: for 102, 50 + 10 + 3 − 1 =
		// 62.
		int[] heal = { 100 + 20 + 3 - 1, 50 + 10 + 3 - 1, 200 + 40 + 3 - 1 };
		int[] own = { 200 * 110 / 100 + 5, 300 * 110 / 100 + 5, 100 * 110 / 100 + 5 };
		int[] atk = new int[3];
		// Half of both goes to attack: unit 101 gets 225 + 61 + 608 = 894, 102 gets 335 + 31 + 443
		// = 809, and 103 gets 115 + 121 + 333 = 569.
		for (int i = 0; i < 3; i++) atk[i] = own[i] + heal[i] * 50 / 100 + life[i] * 50 / 100;
		// Style 1 then totals 894 + 569 = 1463 and style 2 is 809.
		Assert.Equal(new[] { atk[0] + atk[2], atk[1], 0, 0 }, ClientData.GetPartyClassAttack(ClientData.m_UnitParty, 3));

		// Without the skill nothing parked earlier reaches attack.
		ClientData.m_UnitParty[0].unit.partySkill = null;
		// HP and recover run again so the amounts they leave on the units are worked out without
		// the skill before attack reads them.
		ClientData.GetPartyHP(ref ClientData.m_UnitParty, 3);
		ClientData.GetPartyRecover(ref ClientData.m_UnitParty, 3);
		Assert.Equal(new[] { own[0] + own[2], own[1], 0, 0 }, ClientData.GetPartyClassAttack(ClientData.m_UnitParty, 3));
	}

	[Fact]
	public void SequentialLoginBonusSetsTheBonusesOfTheStreakDay()
	{
		ClientData.m_SequenceLoginBonusMaster = new[]
		{
			new SequenceLoginBonusMaster { add_day = 3, bonus_type = 1, fix = 100, rate = 5 },
			new SequenceLoginBonusMaster { add_day = 3, bonus_type = 2, fix = 20 },
			new SequenceLoginBonusMaster { add_day = 3, bonus_type = 7 },
			new SequenceLoginBonusMaster { add_day = 4, bonus_type = 3, fix = 9 },
			new SequenceLoginBonusMaster { add_day = 7, bonus_type = 6 },
		};
		ClientData.m_ExtHeal.fix = 99;
		ClientData.m_DoubleMoney = true;
		ClientData.m_ComPlayerData.sequence_login_days = 3;
		// Day 3 takes the three day-3 rows. Heal's earlier 99 and the double money flag are reset
		// because no day-3 row sets them.
		ClientData.SetUpSeqLoginBonus();
		Assert.Equal(new[] { 100, 5, 20, 0, 0 }, new[] { ClientData.m_ExtLife.fix, ClientData.m_ExtLife.rate, ClientData.m_ExtAttack.fix, ClientData.m_ExtHeal.fix, ClientData.m_ExtAttack.rate });
		Assert.True(ClientData.m_DoubleExp);
		Assert.False(ClientData.m_DoubleMoney);

		// A streak past a week keeps the seventh day's bonus.
		ClientData.m_ComPlayerData.sequence_login_days = 12;
		ClientData.SetUpSeqLoginBonus();
		Assert.True(ClientData.m_DoubleMoney);
		Assert.False(ClientData.m_DoubleExp);
		Assert.Equal(0, ClientData.m_ExtLife.fix);

		Assert.Equal(9, ClientData.GetSequenceLoginBonusMaster(4).fix);
		// Days with no row, 0 and 8, give null.
		Assert.Null(ClientData.GetSequenceLoginBonusMaster(0));
		Assert.Null(ClientData.GetSequenceLoginBonusMaster(8));
	}

	static byte[] Answer(MASTERDB kind, string hash, bool changed, params Dictionary<string, object>[] rows)
	{
		// One result entry of the given kind, its type stored as a long and its rows in data_list.
		Dictionary<string, object> entry = new Dictionary<string, object> { ["type"] = (long)kind, ["hash"] = hash, ["changed"] = changed, ["data_list"] = new List<object>(rows) };
		Dictionary<string, object> answer = new Dictionary<string, object> { ["code"] = 0L, ["session_id"] = "s", ["result"] = new List<object> { entry }, ["error_msg"] = "" };
		// The contractless resolver writes the dictionaries as MessagePack maps keyed by these
		// strings. Serializing as object makes it use their runtime types.
		return MessagePackSerializer.Serialize(typeof(object), answer, MessagePack.Resolvers.ContractlessStandardResolver.Options);
	}

	static Dictionary<string, object> Row(long id, long life)
	{
		return new Dictionary<string, object> { ["id"] = id, ["name"] = "n" + id, ["attribute"] = 2L, ["style"] = 1L, ["life"] = life, ["p_skill_id"] = 0L };
	}

	[Fact]
	public void DownloadedMastersFillTheirListsKeepHashAndRelinkOwnedUnits()
	{
		// The player owns unit 101 at level 1, linked to the constructor's master with 1000 life.
		ClientData.CopyUnitData(DateTime.Now, new[] { Unit(1, 101, 1) });
		byte[] first = Answer(MASTERDB.UNIT_MASTER, "h1", true, Row(101, 1500), Row(104, 90));
		// A null json means the bytes are read. The download adds 104 and gives 101 a life of
		// 1500.
		Assert.True(ClientData.SaveMasterData(MASTERDB.UNIT_MASTER, null, first));
		Assert.Equal(new[] { 101, 104 }, Array.ConvertAll(ClientData.m_UnitMaster, m => m.id));
		Assert.Equal(1500, ClientData.m_UnitMaster[0].life);
		Assert.Equal("h1", SaveDataManager.GetMasterHash(MASTERDB.UNIT_MASTER));
		// The answer is stored unchanged under GAME_DATA_PATH/MasterDB, named after the kind.
		Assert.Equal(first, File.ReadAllBytes(Path.Combine(m_Path, "MasterDB", "UNIT_MASTER.bytes")));
		// Without the last argument, the owned unit keeps the 1000 hp of the master it was made
		// with.
		Assert.Equal(1000, ClientData.m_PlayerUnits[0].hp);

		// Unchanged: the list stays; changed with updatePlayerData: owned units take the new rows.
		UnitMaster[] kept = ClientData.m_UnitMaster;
		// changed is false here, so row 101's life of 1 is ignored and the same array stays.
		Assert.True(ClientData.SaveMasterData(MASTERDB.UNIT_MASTER, null, Answer(MASTERDB.UNIT_MASTER, "h1", false, Row(101, 1))));
		Assert.Same(kept, ClientData.m_UnitMaster);
		// Passing true as the last argument makes owned units take the new row, so hp becomes
		// 2000.
		Assert.True(ClientData.SaveMasterData(MASTERDB.UNIT_MASTER, null, Answer(MASTERDB.UNIT_MASTER, "h2", true, Row(101, 2000)), true));
		Assert.Equal(2000, ClientData.m_PlayerUnits[0].hp);
		Assert.Equal("h2", SaveDataManager.GetMasterHash(MASTERDB.UNIT_MASTER));

		// Broken or empty answers change nothing.
		UnitMaster[] last = ClientData.m_UnitMaster;
		// Bytes that do not form an answer, and no data at all, both return false.
		Assert.False(ClientData.SaveMasterData(MASTERDB.UNIT_MASTER, null, new byte[] { 0x93, 1 }));
		Assert.False(ClientData.SaveMasterData(MASTERDB.UNIT_MASTER, null, null));
		Assert.Same(last, ClientData.m_UnitMaster);

		// A kind the format table leaves out comes as JSON.
		string json = "{\"code\":0,\"session_id\":\"s\",\"result\":[{\"type\":" + (int)MASTERDB.MULTI_QUEST_MASTER
			+ ",\"hash\":\"m1\",\"changed\":true,\"data_list\":[{\"id\":7,\"name\":\"M\",\"footprint_exp\":30,\"medals\":[1,0,2]}]}]}";
		// Only the JSON argument is given for this kind.
		Assert.True(ClientData.SaveMasterData(MASTERDB.MULTI_QUEST_MASTER, json, null));
		Assert.Equal(7u, ClientData.GetMultiQuestMasterRecord(7).id);
		// The JSON numbers in medals come through as uint.
		Assert.Equal(new uint[] { 1, 0, 2 }, ClientData.m_MultiQuestMaster[0].medals);
	}

}
