/*
 * Computes a party's displayed HP, recovery and per-class attack from a list of UnitParty members.
 * It scans each member's party skill: LIFE and HEAL amounts are summed, and most other skill types
 * keep only their largest value. It then adds the external bonuses held in m_ExtLife, m_ExtHeal
 * and m_ExtAttack. When PassiveSkillManager.IsActive_ConvertLifeHeal_to_Atk is true, GetPartyHP
 * and GetPartyRecover count each unit as 1 and park the remainder in convertLifeToAtk /
 * convertHealToAtk, which GetPartyClassAttack later turns partly into attack, so those two must
 * run before it. The Update* helpers refill shared static arrays that the matching Get*_InMenu
 * helpers read, so each Update must come first.
 */
using UnityEngine;
using CommunicationRTD;

public partial class ClientData {
	/// <summary>
	/// Holds a flat amount (fix) and a percentage-style amount (rate); InitPram zeroes both so a
	/// reused value carries nothing over.
	/// </summary>
	public struct SeqLoginBonus	{
		public int	fix;
		public int	rate;
		// 初期化
		public void InitPram() {
			fix = 0;
			rate = 0;
		}
	}

	// パーティスキルの種類
	public enum PARTY_SKILL_TYPE : byte
	{
		/// <summary>
		/// Numbers are compared with partySkill.type after a byte cast, so each must equal the
		/// skill type id in the master data; they are not contiguous, so never loop over or index
		/// arrays by them.
		/// </summary>
		ANY_CLASS_UP				= 2,
		HEAL						= 3,
		LIFE						= 21,
		DEST_1ST_ADDUP				= 30,
		DEST_2ND_CLASSUP			= 31,
		DEST_2ND_ADDUP				= 32,
		MIND_UP_HEAL				= 43,
		MIND_UP_ATK					= 44,
		MIND_UP						= 45,
		Blade_Except_Up				= 54,
		DEST_3RD_ADDUP				= 62,
		AKIBA_UP_HEAL				= 69,
		AKIBA_UP_ATK				= 70,
		AKIBA_UP					= 71,
		One_Except_Up				= 74,
		TOKUGI_UP					= 90,
		LIFE_AND_ATK_ATTR_ENHANCE	= 103,
		LIFE_AND_ATK_CLASS_ENHANCE	= 111,
		TwoByte_Except_Up			= 132,
	}

	/// <summary>
	/// 党の実際のHP計算.
	/// </summary>
	public static int GetPartyHP(ref System.Collections.Generic.List<ClientData.UnitParty> party, int num) {
		// Running party total; in conversion mode each valid unit adds exactly 1.
		int hp = 0;

		// 戦いの儀シリーズのHP設定・HP補助使用時のHP表示をHP増加からHP変換にする
		if (PassiveSkillManager.IsActive_ConvertLifeHeal_to_Atk(party, num))
		{
			// In this branch the support percentage is applied to each unit's own HP, not to the
			// party sum as in the else branch.
			int lifeSupportTotal = GetLifeSupport(party, num);// クエスト中に使ったHP補助.

			int partySkillMindUpHp		= 0;	// 心スキルの倍率.
			int partySkillAkibaUpHp		= 0;	// 秋葉スキルの倍率.
			// Both shared arrays must be refreshed before the loop reads m_LifeAttrEnhance and
			// m_LifeClassEnhance below, or values left over from another party would be used.
			UpdateLife_LifeAndAtkAttrEnhance(party, num);
			UpdateLife_LifeAndAtkClassEnhance(party, num);

			for (int i = 0; i < num; i++)
			{
				if (party[i] == null || party[i].unit == null || party[i].unit.master == null)
				{
					continue;
				}

				// tribe1 indexes m_LifeClassEnhance (length 4) and att1/att2 index
				// m_LifeAttrEnhance (length 5), so the conversions must yield values inside those
				// ranges or the indexing throws.
				PlayerUnitData.Class tribe1 = ConvertServerToClient.ConvertStyleToClass(party[i].unit.master.style);
				PlayerUnitData.UnitAttribute att1 = ConvertServerToClient.ConvertAttribute(party[i].unit.master.attribute);
				PlayerUnitData.UnitAttribute att2 = ConvertServerToClient.ConvertAttribute(party[i].unit.master.sub_a1);

				//HP.
				int lifeUp = 0;
				{
					// Every member's skill is rescanned for each unit i; lifeUp gets only LIFE
					// skills whose attributes match unit i, while the MIND_UP and AKIBA_UP maxima
					// are recomputed each pass with the same result.
					for (int j = 0; j < num; j++)
					{
						if (party[j] == null || party[j].unit == null || party[j].unit.partySkill == null)
						{
							continue;
						}

						// ライフ強化担当.
						if (party[j].unit.partySkill.type == (byte)PARTY_SKILL_TYPE.LIFE)
						{
							PlayerUnitData.UnitAttribute attr = ConvertServerToClient.ConvertAttribute(party[j].unit.partySkill.attribute);
							PlayerUnitData.UnitAttribute attr_sub = ConvertServerToClient.ConvertAttribute(party[j].unit.partySkill.sub_attr);
							// Tried in order: unit main vs skill main, unit main vs skill sub,
							// unit sub vs skill main, unit sub vs skill sub. Only the first match
							// adds, so one skill counts at most once per unit even when both
							// attributes match; a zero byte means the attribute is absent.
							if (att1 == attr)
							{
								lifeUp += party[j].unit.partySkill.num;
							} else if (0 != (byte)attr_sub && att1 == attr_sub) {
								lifeUp += party[j].unit.partySkill.num;
							}
							else if (0 != (byte)att2 && att2 == attr)
							{
								lifeUp += party[j].unit.partySkill.num;
							}
							else if (0 != (byte)att2 && 0 != (byte)attr_sub && att2 == attr_sub) {
								lifeUp += party[j].unit.partySkill.num;
							}
						}
						else if(party[j].unit.partySkill.type == (byte)PARTY_SKILL_TYPE.MIND_UP) {
							// Maximum, not sum: two MIND_UP holders with 200 and 300 give 300.
							partySkillMindUpHp = Mathf.Max(partySkillMindUpHp, party[j].unit.partySkill.num);
						}
						else if(party[j].unit.partySkill.type == (byte)PARTY_SKILL_TYPE.AKIBA_UP) {
							partySkillAkibaUpHp = Mathf.Max(partySkillAkibaUpHp, party[j].unit.partySkill.num);
						}
					}
				} // HP増加分計算.end.

				// ユニットのHP.
				int unitHp = party[i].unit.hp;

				int work = 0;

				// Integer percentage: hp 1000 with lifeSupportTotal 10 gives 1000 + 100 = 1100;
				// fractions are truncated.
				unitHp += unitHp * lifeSupportTotal / 100;	// PartySkill ライフ補助による増加分.

				unitHp += lifeUp;	// PartySkill リフト強化 HP増加値.

				// 戦いの儀シリーズのHP設定・HP補助使用時のHP表示をHP増加からHP変換にする
				{
					work = 0;

					// Attribute-based enhancement applies for the main attribute and, when
					// present, again for the sub attribute, so a unit whose two attributes are
					// both boosted gets both amounts.
					work += m_LifeAttrEnhance[(byte)att1];	// ③フレンドプレファレンス効果HP増加値
					if (0 != (byte)att2)
					{
						work += m_LifeAttrEnhance[(byte)att2];// ③フレンドプレファレンス効果HP増加値
					}
					work += m_LifeClassEnhance[(byte)tribe1];	// ④フレンドアイテム効果HP増加値
					work += m_ExtLife.fix;						// 季節補正値、もしくは家デレ報酬による増加分
					// The AKIBA_UP and MIND_UP maxima are added only to units whose flag_no falls
					// in the matching range.
					if(IsAkibaUnit(party[i].unit))
					{
						work += partySkillAkibaUpHp;			// 秋葉スキル ユニット種類追加補正
					}
					if(IsMindUnit(party[i].unit))
					{
						work += partySkillMindUpHp;				// 心スキル ユニット種類追加補正
					}
				}
				unitHp += work;

				// Everything above 1 is stored for GetPartyClassAttack: unitHp 1500 stores 1499
				// and adds 1, so party HP here equals the number of valid units.
				party[i].unit.convertLifeToAtk = unitHp - 1;
				unitHp = 1;

				hp += unitHp;
			}
		}
		else
		{
			// パーティのリストの数とデータ数は合っているようだ.
			if (party.Count < num)
			{
				// Clamp so the loops below never index past the list; the conversion branch above
				// has no such clamp.
				num = party.Count;
			}
			
			for (int i = 0; i < num; i++) {
				if (party[i] == null || party[i].unit == null || party[i].unit.master == null) {
					continue;
				}

				hp += party[i].unit.hp;
				// Clearing the field stops a value from an earlier conversion-mode call from
				// leaking into GetPartyClassAttack.
				party[i].unit.convertLifeToAtk = 0;
			}
			
			int lifeSupportTotal = GetLifeSupport (party, num);// クエスト中に使ったHP補助
			
			// 実際に増減しているHP.
			lifeSupportTotal = (lifeSupportTotal * hp) / 100;
			
			int partySkillMindUpHp		= 0;	// 心スキルの倍率
			int partySkillAkibaUpHp		= 0;	// 秋葉スキルの倍率
			// パーティーの中のスキルを見てみる.
			for (int i = 0; i < num; i++)
			{
				if (party[i] == null || party[i].unit == null || party[i].unit.master == null || party[i].unit.partySkill == null)
				{
					continue;
				}
				
				// ライフ強化担当.
				if (party[i].unit.partySkill.type == (byte)PARTY_SKILL_TYPE.LIFE)
				{
					PlayerUnitData.UnitAttribute attr = ConvertServerToClient.ConvertAttribute(party[i].unit.partySkill.attribute);
					PlayerUnitData.UnitAttribute attr_sub = PlayerUnitData.UnitAttribute.NONE;
					// 頭目とサブ属性がある場合.
					if (0 != party[i].unit.partySkill.sub_attr)
					{
						attr_sub = ConvertServerToClient.ConvertAttribute(party[i].unit.partySkill.sub_attr);
					}
					for (int j = 0; j < num; j++)
					{
						if (party[j] == null || party[j].unit == null || party[j].unit.master == null)
						{
							continue;
						}
						PlayerUnitData.UnitAttribute att1 = ConvertServerToClient.ConvertAttribute(party[j].unit.master.attribute);
						PlayerUnitData.UnitAttribute att2 = PlayerUnitData.UnitAttribute.NONE;
						// 副属性があるなら.
						if (0 != party[j].unit.master.sub_a1)
						{
							att2 = ConvertServerToClient.ConvertAttribute(party[j].unit.master.sub_a1);
						}
						
						// ぞれぞれのデータを見て、オドリカ補正.
						if(att1 == attr)
						{
							hp += party[i].unit.partySkill.num;
						}
						else if(0 != (byte)attr_sub && att1 == attr_sub)
						{
							hp += party[i].unit.partySkill.num;
						}
						else if(0 != (byte)att2 && att2 == attr)
						{
							hp += party[i].unit.partySkill.num;
						}
						else if(0 != (byte)att2 && 0 != (byte)attr_sub && att2 == attr_sub)
						{
							hp += party[i].unit.partySkill.num;
						}
					}
				}else if (party[i].unit.partySkill.type == (byte)PARTY_SKILL_TYPE.MIND_UP) {
					// Keeps the largest MIND_UP amount; the same is done for AKIBA_UP below.
					if(partySkillMindUpHp < party[i].unit.partySkill.num) {
						partySkillMindUpHp = party[i].unit.partySkill.num;
					}
				}
				else if(party[i].unit.partySkill.type == (byte)PARTY_SKILL_TYPE.AKIBA_UP) {
					if(partySkillAkibaUpHp < party[i].unit.partySkill.num) {
						partySkillAkibaUpHp = party[i].unit.partySkill.num;
					}
				}
			}

			// クラス毎のHP増加.
			lifeSupportTotal += GetLifeUpByUnitClass_InMenu(party, num);
			
			// ライフ強化狂いの補正.
			UpdateLife_LifeAndAtkAttrEnhance(party, num);			// m_LifeAttrEnhanceを作る.
			// Must follow UpdateLife_LifeAndAtkAttrEnhance, because it reads the array that call
			// just rebuilt; the class pair below has the same order requirement.
			lifeSupportTotal += GetLife_LifeAndAtkAttrEnhance_InMenu(party, num);
			
			// ライフ強化狂いの補正.
			UpdateLife_LifeAndAtkClassEnhance(party, num); 		// m_LifeClassEnhance.
			lifeSupportTotal += GetLife_LifeAndAtkClassEnhance_InMenu(party, num);

			// The MIND_UP and AKIBA_UP amounts are per unit of that kind: 300 with two qualifying
			// units adds 600.
			hp += m_ExtLife.fix + lifeSupportTotal + partySkillMindUpHp*GetMindNumber(ref party) + partySkillAkibaUpHp*GetAkibaNumber(ref party, num);
		}

		return hp;
	}

	/// <summary>
	/// Reads data.master.flag_no, so master must be non-null; callers check this before calling.
	/// </summary>
	private static bool IsAkibaUnit(MasterDataRTD.UnitData data)
	{
		return IsAkibaUnit(data.master.flag_no);
	}

	public static bool IsAkibaUnit(int flagNo)
	{
		bool ret = false;

		// Inclusive on both ends, covering eight flag numbers.
		ret = 616 <= flagNo && flagNo <= 623;

		return ret;
	}

	private static bool IsMindUnit(MasterDataRTD.UnitData data)
	{
		return IsMindUnit(data.master.flag_no);
	}

	public static bool IsMindUnit(int flagNo)
	{
		bool ret = false;

		// Inclusive on both ends, covering four flag numbers.
		ret = 425 <= flagNo && flagNo <= 428;

		return ret;
	}

	/// <summary>
	/// 党の実際の回復力計算.
	/// </summary>
	public static int GetPartyRecover(ref System.Collections.Generic.List<ClientData.UnitParty> party,int num) {
		// パーティのリストの数とデータ数は合っているようだ.
		if( party.Count < num ) {
			// Same clamp as GetPartyHP; every loop below uses the clamped num.
			num = party.Count;
		}

		int heal = 0;

		int partySkillHp = 0;
		for( int i = 0; i < num; i++ ) {
			if( party[i] == null || party[i].unit == null || party[i].unit.master == null || party[i].unit.partySkill == null ) {
				continue;
			}

			// 回復強化担当
			if( party[i].unit.partySkill.type == (byte)PARTY_SKILL_TYPE.HEAL ) {
				// HEAL amounts are summed, so several holders stack.
				partySkillHp += party[i].unit.partySkill.num;
			}
		}

		// 回復値倍率スキル.
		int addUpRate1st = 0;
		for( int i = 0; i < num; i++ ) {
			if( party[i] == null || party[i].unit == null || party[i].unit.master == null || party[i].unit.partySkill == null ) {
				continue;
			}
			
			if( party[i].unit.partySkill.type == (byte)PARTY_SKILL_TYPE.DEST_1ST_ADDUP ) {
				// DEST_1ST_ADDUP feeds recovery from num_02 here, while GetPartyClassAttack reads
				// num_01 of the same skill for attack.
				if( addUpRate1st < party[i].unit.partySkill.num_02 ) {
					addUpRate1st = party[i].unit.partySkill.num_02;
				}
			}
		}
		
		int addUpRate2nd = 0;
		for( int i = 0; i < num; i++ ) {
			if( party[i] == null || party[i].unit == null || party[i].unit.master == null || party[i].unit.partySkill == null ) {
				continue;
			}
			
			if( party[i].unit.partySkill.type == (byte)PARTY_SKILL_TYPE.DEST_2ND_ADDUP ) {
				// Largest num_02 among DEST_2ND_ADDUP skills; DEST_2ND_CLASSUP supplies the attack
				// side separately.
				if( addUpRate2nd < party[i].unit.partySkill.num_02 ) {
					addUpRate2nd = party[i].unit.partySkill.num_02;
				}
			}
		}

		int addUpRate3rd = 0;
		for( int i = 0; i < num; i++ ) {
			if( party[i] == null || party[i].unit == null || party[i].unit.master == null || party[i].unit.partySkill == null ) {
				continue;
			}
			
			if( party[i].unit.partySkill.type == (byte)PARTY_SKILL_TYPE.DEST_3RD_ADDUP ) {
				// DEST_3RD_ADDUP uses num, and GetPartyClassAttack reads the same field for its
				// attack rate.
				if( addUpRate3rd < party[i].unit.partySkill.num ) {
					addUpRate3rd = party[i].unit.partySkill.num;
				}
			}
		}

		// Total percentage: HEAL 20 plus the three maxima 5, 10 and 0 gives 35.
		partySkillHp += addUpRate1st + addUpRate2nd + addUpRate3rd;
		
		// The external rate adds to the same percentage rather than being applied separately.
		partySkillHp += m_ExtHeal.rate;
		
		int partySkillDestMindup = 0;
		for( int i = 0; i < num; i++ ) {
			if( party[i] == null || party[i].unit == null || party[i].unit.master == null || party[i].unit.partySkill == null ) {
				continue;
			}
			
			if( party[i].unit.partySkill.type == (byte)PARTY_SKILL_TYPE.MIND_UP_HEAL ) {
				if( partySkillDestMindup < party[i].unit.partySkill.num ) {
					partySkillDestMindup = party[i].unit.partySkill.num;
				}
			}
		}
		
		int partySkillAkibaup = 0;
		for( int i = 0; i < num; i++ ) {
			if( party[i] == null || party[i].unit == null || party[i].unit.master == null || party[i].unit.partySkill == null ) {
				continue;
			}
			
			if( party[i].unit.partySkill.type == (byte)PARTY_SKILL_TYPE.AKIBA_UP_HEAL ) {
				if( partySkillAkibaup < party[i].unit.partySkill.num ) {
					partySkillAkibaup = party[i].unit.partySkill.num;
				}
			}
		}

		if (PassiveSkillManager.IsActive_ConvertLifeHeal_to_Atk(party, num))
		{
			for (int i = 0; i < num; i++)
			{
				if (party[i] == null || party[i].unit == null || party[i].unit.master == null)
				{
					continue;
				}

				int work = party[i].unit.heal;

				// Each unit is scaled on its own heal: 400 with 35 percent gives 540 before the
				// flat and per-kind bonuses.
				work += (work * partySkillHp) / 100;
				work += m_ExtHeal.fix;
				if(IsAkibaUnit(party[i].unit))
				{
					work += partySkillAkibaup;		// 秋葉ユニット特攻
				}
				if(IsMindUnit(party[i].unit))
				{
					work += partySkillDestMindup;	// 心ユニット特攻
				}

				// As in GetPartyHP, the amount above 1 is stored for the attack calculation and
				// the party total counts 1 per unit.
				party[i].unit.convertHealToAtk = work - 1;
				work = 1;
				heal += work;
			}
		}
		else
		{
			for( int i = 0; i < num; i++ ) 
			{
				if( party[i] == null || party[i].unit == null || party[i].unit.master == null ) 
				{
					continue;
				}
				heal += party[i].unit.heal;
				// Cleared so that a conversion from an earlier call is not reused by
				// GetPartyClassAttack.
				party[i].unit.convertHealToAtk = 0;
				
			}
			
			// Percentage on the party sum: heal 800 with 25 gives 1000.
			heal += (heal*partySkillHp)/100;
			heal += m_ExtHeal.fix;
			// Per-unit amounts multiplied by the number of qualifying units, as in GetPartyHP.
			heal += partySkillDestMindup*GetMindNumber(ref party) + partySkillAkibaup*GetAkibaNumber(ref party, num);
		}
		
		return heal;
	}
	
	
	/// <summary>
	/// クラス毎の攻撃力取得.
	/// </summary>
	public static int[] GetPartyClassAttack(System.Collections.Generic.List<ClientData.UnitParty> party, int num) {
		// パーティのリストの数とデータ数は合っているようだ.
		if( party.Count < num ) {
			num = party.Count;
		}

		// Number of classes; every class-indexed array here has this length and uses indices 0 to
		// 3.
		int one = 4;

		int[] atk		= new int[one];		// 攻撃力.
		int[] oneAtk	= new int[one];
		int[] two		= new int[one];

		for (int i = 0; i < one; i++)
		{
			atk[i]		=
			oneAtk[i]	=
			two[i]		= 0;
		}

		// Bit n is set when at least one member has class n; classes 0 and 2 give 0b101 = 5.
		int exist = 0;	// サポート以外のクラスの存在数.

		// ２種類目参加している人数
		for( int i = 0; i < num; i++ )
		{
			if( party[i] == null || party[i].unit == null || party[i].unit.master == null )
			{
				continue;
			}

			// Classes outside 0..3 are left out of both the counts in two and the exist mask.
			int curClass = (int)ConvertServerToClient.ConvertStyleToClass(party[i].unit.master.style);

			if( 0 <= curClass && curClass < one )
			{
				two[curClass]++;
				int work = 1 << curClass;
				exist |= work;
			}
		}

		int classUpFix = 0;	// 補助以外のクラス強化fix値.
		for( int i = 0; i < num; i++ ) {
			if( party[i] == null || party[i].unit == null || party[i].unit.master == null || party[i].unit.partySkill == null ) {
				continue;
			}
			
			if( party[i].unit.partySkill.type == (byte)PARTY_SKILL_TYPE.ANY_CLASS_UP ) {
				// Largest ANY_CLASS_UP value; it is added to the percentage rate below, not as a
				// flat amount.
				if( classUpFix < party[i].unit.partySkill.num ) {
					classUpFix = party[i].unit.partySkill.num;
				}
			}
		}

		int classUpRate1st = 0;
		for( int i = 0; i < num; i++ ) {
			if( party[i] == null || party[i].unit == null || party[i].unit.master == null || party[i].unit.partySkill == null ) {
				continue;
			}
			
			if( party[i].unit.partySkill.type == (byte)PARTY_SKILL_TYPE.DEST_1ST_ADDUP ) {
				if( classUpRate1st < party[i].unit.partySkill.num_01 ) {
					classUpRate1st = party[i].unit.partySkill.num_01;
				}
			}
		}
			
		int classUpRate2nd = 0;
		for( int i = 0; i < num; i++ ) {
			if( party[i] == null || party[i].unit == null || party[i].unit.master == null || party[i].unit.partySkill == null ) {
				continue;
			}
			
			if( party[i].unit.partySkill.type == (byte)PARTY_SKILL_TYPE.DEST_2ND_CLASSUP ) {
				if( classUpRate2nd < party[i].unit.partySkill.num_01 ) {
					classUpRate2nd = party[i].unit.partySkill.num_01;
				}
			}
		}
			
		int classUpRate3rd = 0;
		for( int i = 0; i < num; i++ ) {
			if( party[i] == null || party[i].unit == null || party[i].unit.master == null || party[i].unit.partySkill == null ) {
				continue;
			}
			
			if( party[i].unit.partySkill.type == (byte)PARTY_SKILL_TYPE.DEST_3RD_ADDUP ) {
				if( classUpRate3rd < party[i].unit.partySkill.num ) {
					classUpRate3rd = party[i].unit.partySkill.num;
				}
			}
		}

		// All rate sources combine into one percentage applied to every unit's base attack.
		int classUpRate = classUpRate1st + classUpRate2nd + classUpRate3rd;	// 補助以外のクラス強化rate値.
		classUpRate += classUpFix;

		// 攻撃力倍率を設定.
		classUpRate += m_ExtAttack.rate;


		for( int i = 0; i < num; i++ ) {
			if( party[i] == null || party[i].unit == null || party[i].unit.master == null || party[i].unit.partySkill == null ) {
				continue;
			}
			
			if( party[i].unit.partySkill.type == (byte)PARTY_SKILL_TYPE.TOKUGI_UP ) {
				PlayerUnitData.Class work = ConvertServerToClient.ConvertStyleToClass(party[i].unit.partySkill.style);
				
				// Only the first TOKUGI_UP holder whose product is positive sets a class's bonus;
				// later holders of that class are ignored. Example: num 5 with three units of the
				// class gives 15 percent.
				if(oneAtk[(int)work] <= 0)
				{
					int workTwo = party[i].unit.partySkill.num;
					oneAtk[(int)work] = workTwo*two[(int)work];
				}

			}
		}

		// 心クイーンによる攻撃力UP.
		int mindAtkUp = 0;
		{
			for (int i = 0; i < num; i++) {
				if( party[i] == null || party[i].unit == null || party[i].unit.master == null || party[i].unit.partySkill == null ) {
					continue;
				}

				if( party[i].unit.partySkill.type == (byte)PARTY_SKILL_TYPE.MIND_UP_ATK ) {
					if( mindAtkUp < party[i].unit.partySkill.num ) {
						mindAtkUp = party[i].unit.partySkill.num;
					}
				}
			}
		}

		// 秋葉の秋葉スキルによる攻撃力UP.
		int akibaAtkUp = 0;
		{
			for( int i = 0; i < num; i++ ) {
				if( party[i] == null || party[i].unit == null || party[i].unit.master == null || party[i].unit.partySkill == null ) {
					continue;
				}
				
				if( party[i].unit.partySkill.type == (byte)PARTY_SKILL_TYPE.AKIBA_UP_ATK ) {
					if( akibaAtkUp < party[i].unit.partySkill.num ) {
						akibaAtkUp = party[i].unit.partySkill.num;
					}
				}
			}
		}

		// m_AttackAttrEnhance と m_AttackClassEnhance の更新
		UpdateAttack_LifeAndAtkAttrEnhance(party, num);
		UpdateAttack_LifeAndAtkClassEnhance(party, num);
		
		// 各属性別の癖の強さ vs 適正
		int[] bladeExceptBonus		= new int[5];
		int[] oneExceptBonus		= new int[4];
		int[] twoByteExceptBonus	= new int[4];
		{
			for (int i = 0; i < num; i++)
			{
				if( party[i] == null || party[i].unit == null || party[i].unit.master == null || party[i].unit.partySkill == null)
				{
					continue;
				}

				MasterDataRTD.PartySkillMaster skill = party[i].unit.partySkill;
				int curAtt, curClass;
				switch (skill.type)
				{
					case (byte)PARTY_SKILL_TYPE.Blade_Except_Up:
						curAtt = (int)ConvertServerToClient.ConvertAttribute(skill.attribute);
						bladeExceptBonus[curAtt] = Mathf.Max(bladeExceptBonus[curAtt], skill.num);
						break;

					case (byte)PARTY_SKILL_TYPE.One_Except_Up:
						curClass = (int)ConvertServerToClient.ConvertStyleToClass(skill.style);
						oneExceptBonus[curClass] = Mathf.Max(oneExceptBonus[curClass], skill.num);
						break;

					case (byte)PARTY_SKILL_TYPE.TwoByte_Except_Up:
						int checkFlg = 0;
						// Builds a mask of the classes whose field is positive; the bonus applies
						// only when every class in the mask is present in exist.
						if (0 < skill.num   ) { checkFlg |= (1<<(int)PlayerUnitData.Class.GOOD_BALANCE); }
						if (0 < skill.num_01) { checkFlg |= (1<<(int)PlayerUnitData.Class.PURE_POWER);   }
						if (0 < skill.num_02) { checkFlg |= (1<<(int)PlayerUnitData.Class.HIT_AND_AWAY);    }
						if (0 < skill.num_03) { checkFlg |= (1<<(int)PlayerUnitData.Class.TRICKY);   }
						if((exist & checkFlg) == checkFlg)
						{
							int work = skill.num_04;
							// num_04 becomes the candidate value for all four classes, and the
							// maximum is kept across qualifying skills.
							twoByteExceptBonus[0] = Mathf.Max(twoByteExceptBonus[0], work);
							twoByteExceptBonus[1] = Mathf.Max(twoByteExceptBonus[1], work);
							twoByteExceptBonus[2] = Mathf.Max(twoByteExceptBonus[2], work);
							twoByteExceptBonus[3] = Mathf.Max(twoByteExceptBonus[3], work);
						}
						break;

					default:
						break;
				}
			}
		}

		for( int i = 0; i < num; i++ )
		{
			if( party[i] == null || party[i].unit == null || party[i].unit.master == null )
			{
				continue;
			}

			MasterDataRTD.UnitData unit = party[i].unit;

			// ライフ強化の補正.
			// m_AttackAttrEnhance
			int lifeAndAtkEnhance = GetAttack_LifeAndAtkAttrEnhance_InMenu(unit);
			
			// ライフ強化の補正.
			// m_AttackClassEnhance
			int lifeAndAtkClassEnhance = GetAttack_LifeAndAtkClassEnhance_InMenu(unit);
			
			PlayerUnitData.Class work = ConvertServerToClient.ConvertStyleToClass(unit.master.style);
			int classNo = (int)work;

			int tmpOneAtk = 0;
			// The TOKUGI_UP rate applies only to the unit that holds the skill itself, not to the
			// rest of its class.
			if( party[i].unit.partySkill != null && party[i].unit.partySkill.type == (byte)PARTY_SKILL_TYPE.TOKUGI_UP ) 
			{
				tmpOneAtk = oneAtk[(int)work];
			}
			
			int attBonus1 = (int)ConvertServerToClient.ConvertAttribute(unit.master.attribute);
			int attBonus2 = (int)ConvertServerToClient.ConvertAttribute(unit.master.sub_a1);

			if (classNo>=0 && classNo <=3) {
				// Takes the larger blade bonus of the main and sub attributes; they are not
				// summed.
				int attrBonus = bladeExceptBonus[attBonus1];
				if (attBonus2 !=0)
				{ attrBonus = Mathf.Max (attrBonus,bladeExceptBonus[attBonus2]); }

				int tempBonus = classUpRate+tmpOneAtk+attrBonus;
				
				// Example: attack 1000 with tempBonus 30 gives 1300; integer division truncates.
				atk[classNo] += unit.attack*(100 + tempBonus) / 100;
				
				// The MIND_UP_ATK and AKIBA_UP_ATK totals (amount times qualifying units) are
				// added for every unit, so they grow with party size twice over.
				atk[classNo] += mindAtkUp * GetMindNumber(ref party);	// 心
				atk[classNo] += akibaAtkUp * GetAkibaNumber(ref party);	// 秋葉

				atk[classNo] += m_ExtAttack.fix;
				atk[classNo] += oneExceptBonus[classNo];

				atk[classNo] += lifeAndAtkEnhance + lifeAndAtkClassEnhance;

				// Uses the values GetPartyRecover and GetPartyHP last stored: convertLifeToAtk
				// 1499 with a bonus of 50 adds 749. Both fields are zero unless conversion mode
				// was active in those calls.
				atk[classNo] += unit.convertHealToAtk* twoByteExceptBonus[classNo] / 100;

				// 戦いの儀シリーズのHP設定・HP補助使用時のHP表示をHP増加からHP変換にする
				atk[classNo] += unit.convertLifeToAtk * twoByteExceptBonus[classNo] / 100;
			}
		}

		return atk;
	}

	/// <summary>
	/// クラスタイプによるライフ上昇量を返す.
	/// </summary>
	public static int GetLifeUpByUnitClass_InMenu(System.Collections.Generic.List<ClientData.UnitParty> partyList, int partyNum)
	{
		if (partyList.Count < partyNum)
		{
			// Same clamp as the other party totals before counting per class.
			partyNum = partyList.Count;
		}

		int total = 0;
		
		total += GetLifeUpByUnitClass_InMenu(partyList, partyNum, PlayerUnitData.Class.GOOD_BALANCE);
		total += GetLifeUpByUnitClass_InMenu(partyList, partyNum, PlayerUnitData.Class.PURE_POWER);
		total += GetLifeUpByUnitClass_InMenu(partyList, partyNum, PlayerUnitData.Class.TRICKY);
		total += GetLifeUpByUnitClass_InMenu(partyList, partyNum, PlayerUnitData.Class.HIT_AND_AWAY);

		return total;
	}
	private static int GetLifeUpByUnitClass_InMenu(System.Collections.Generic.List<ClientData.UnitParty> partyList, int partyNum, PlayerUnitData.Class unitClass)
	{
		// Count of members of the class times the passive amount for that class: 3 units and 50
		// give 150.
		int classNum	= PartySkillUtil.GetUnitClassNum_InMenu(partyList, partyNum, unitClass);
		int skillUp		= PartySkillUtil.GetNonOverlapNum_InMenu(PassiveSkillManager.PassiveSkillType.LIFE_UP_BY_UNITCLASS, unitClass);

		return skillUp * classNum;
	}


	// 各属性のライフ強化の値を書き出す（ライフの時）
	private static void UpdateLife_LifeAndAtkAttrEnhance(System.Collections.Generic.List<ClientData.UnitParty> partyList, int partyNum)
	{
		int attrLen = 5;

		// Allocated once and then zeroed on every call, so values never build up across calls.
		if (m_LifeAttrEnhance == null) {
			m_LifeAttrEnhance = new int[attrLen];
		}
		for (int i = 0; i < attrLen; i++) { m_LifeAttrEnhance[i] = 0; }

		ForEachUnit(delegate(UnitParty unitPt) {
			MasterDataRTD.PartySkillMaster pSkill = unitPt.unit.partySkill;
			if( pSkill != null && pSkill.type == (byte)PARTY_SKILL_TYPE.LIFE_AND_ATK_ATTR_ENHANCE )
			{
				PlayerUnitData.UnitAttribute attr = ConvertServerToClient.ConvertAttribute(pSkill.attribute);
				// Summed, not maximised: two holders both boosting one attribute add both amounts,
				// and a skill with a sub attribute adds to that slot as well.
				m_LifeAttrEnhance[(int)attr] += pSkill.num;
				if (0 != pSkill.sub_attr)
				{
					PlayerUnitData.UnitAttribute attr_sub = ConvertServerToClient.ConvertAttribute(pSkill.sub_attr);
					m_LifeAttrEnhance[(int)attr_sub] += pSkill.num;
				}
			}
		}, partyNum);
	}
	
	// 各属性のライフ強化の値を書き出す（攻撃力の時）
	private static void UpdateAttack_LifeAndAtkAttrEnhance(System.Collections.Generic.List<ClientData.UnitParty> partyList, int partyNum)
	{
		int attrLen = 5;

		if (m_AttackAttrEnhance == null) {
			m_AttackAttrEnhance = new int[attrLen];
		}
		for (int i = 0; i < attrLen; i++) { m_AttackAttrEnhance[i] = 0; }

		ForEachUnit(delegate(UnitParty unitPt) {
			MasterDataRTD.PartySkillMaster pSkill = unitPt.unit.partySkill;
			if( pSkill != null && pSkill.type == (byte)PARTY_SKILL_TYPE.LIFE_AND_ATK_ATTR_ENHANCE )
			{
				PlayerUnitData.UnitAttribute attr = ConvertServerToClient.ConvertAttribute(pSkill.attribute);
				// Same walk as the life version, but it adds num_01 into the attack array.
				m_AttackAttrEnhance[(int)attr] += pSkill.num_01;
				if (0 != pSkill.sub_attr)
				{
					PlayerUnitData.UnitAttribute attr_sub = ConvertServerToClient.ConvertAttribute(pSkill.sub_attr);
					m_AttackAttrEnhance[(int)attr_sub] += pSkill.num_01;
				}
			}
		}, partyNum);
	}

	// 各属性のパーティのライフ強化の補正（パーティライフの時）
	private static int GetLife_LifeAndAtkAttrEnhance_InMenu(System.Collections.Generic.List<ClientData.UnitParty> partyList, int partyNum)
	{
		int lifeEnhance = 0;

		//あくまで= m_LifeAttrEnhance かを使うが、編成中はないので書き出しておく
		ForEachUnit(delegate(UnitParty unitPt) {
			MasterDataRTD.UnitMaster master = unitPt.unit.master;
			PlayerUnitData.UnitAttribute attr = ConvertServerToClient.ConvertAttribute(master.attribute);
			// Each unit gets the enhancement of its main attribute and, if present, its sub
			// attribute: 100 for one attribute with three such units gives 300.
			lifeEnhance += m_LifeAttrEnhance[(int)attr];
			if (0 != master.sub_a1)
			{
				PlayerUnitData.UnitAttribute attr_sub = ConvertServerToClient.ConvertAttribute(master.sub_a1);
				lifeEnhance += m_LifeAttrEnhance[(int)attr_sub];
			}
		}, partyNum);
		return lifeEnhance;
	}
	/// <summary>
	/// Per-unit attack counterpart; it reads m_AttackAttrEnhance, so
	/// UpdateAttack_LifeAndAtkAttrEnhance must have run first.
	/// </summary>
	private static int GetAttack_LifeAndAtkAttrEnhance_InMenu(MasterDataRTD.UnitData unitData)
	{
		int lifeEnhance = 0;
		
		MasterDataRTD.UnitMaster master = unitData.master;
		PlayerUnitData.UnitAttribute attr = ConvertServerToClient.ConvertAttribute(master.attribute);
		lifeEnhance += m_AttackAttrEnhance[(int)attr];
		if (0 != master.sub_a1)
		{
			PlayerUnitData.UnitAttribute attr_sub = ConvertServerToClient.ConvertAttribute(master.sub_a1);
			lifeEnhance += m_AttackAttrEnhance[(int)attr_sub];
		}

		return lifeEnhance;
	}


	// 各クラスのライフ強化の値を書き出す（ライフの時）
	private static void UpdateLife_LifeAndAtkClassEnhance(System.Collections.Generic.List<ClientData.UnitParty> partyList, int partyNum)
	{
		int classLen = 4;

		if (m_LifeClassEnhance == null) {
			m_LifeClassEnhance = new int[classLen];
		}
		for (int i = 0; i < classLen; i++) { m_LifeClassEnhance[i] = 0; }

		ForEachUnit(delegate(UnitParty unitPt) {
			MasterDataRTD.PartySkillMaster pSkill = unitPt.unit.partySkill;
			if( pSkill != null && pSkill.type  == (byte)PARTY_SKILL_TYPE.LIFE_AND_ATK_CLASS_ENHANCE )
			{
				PlayerUnitData.Class Class = ConvertServerToClient.ConvertStyleToClass(pSkill.style);
				// Per-class life enhancement from num, summed over holders.
				m_LifeClassEnhance[(int)Class] += pSkill.num;
			}
		}, partyNum);
	}


	// 各クラスのライフ強化の値を書き出す（攻撃の時）
	private static void UpdateAttack_LifeAndAtkClassEnhance(System.Collections.Generic.List<ClientData.UnitParty> partyList, int partyNum)
	{
		int classLen = 4;

		if (m_AttackClassEnhance == null) {
			m_AttackClassEnhance = new int[classLen];
		}
		for (int i = 0; i < classLen; i++) { m_AttackClassEnhance[i] = 0; }

		ForEachUnit(delegate(UnitParty unitPt) {
			MasterDataRTD.PartySkillMaster pSkill = unitPt.unit.partySkill;
			if( pSkill != null && pSkill.type  == (byte)PARTY_SKILL_TYPE.LIFE_AND_ATK_CLASS_ENHANCE )
			{
				PlayerUnitData.Class Class = ConvertServerToClient.ConvertStyleToClass(pSkill.style);
				// Attack counterpart using num_01.
				m_AttackClassEnhance[(int)Class] += pSkill.num_01;
			}
		}, partyNum);
	}


	// 各クラスのパーティのライフ強化の補正（パーティライフの時）
	private static int GetLife_LifeAndAtkClassEnhance_InMenu(System.Collections.Generic.List<ClientData.UnitParty> partyList, int partyNum)
	{
		int lifeEnhance = 0;
		
		//あくまで= m_LifeClassEnhance かを使うが、編成中はないので書き出しておく
		ForEachUnit(delegate(UnitParty unitPt) {
			MasterDataRTD.UnitMaster master = unitPt.unit.master;
			PlayerUnitData.Class Class = ConvertServerToClient.ConvertStyleToClass(master.style);
			// Each unit gets the life enhancement of its class; the class must convert into 0..3.
			lifeEnhance += m_LifeClassEnhance[(int)Class];
		}, partyNum);
		return lifeEnhance;
	}
	/// <summary>
	/// Reads m_AttackClassEnhance, so it depends on UpdateAttack_LifeAndAtkClassEnhance having run.
	/// </summary>
	private static int GetAttack_LifeAndAtkClassEnhance_InMenu(MasterDataRTD.UnitData unitData)
	{
		int lifeEnhance = 0;
		
		MasterDataRTD.UnitMaster master = unitData.master;
		PlayerUnitData.Class Class = ConvertServerToClient.ConvertStyleToClass(master.style);
		lifeEnhance += m_AttackClassEnhance[(int)Class];
		
		return lifeEnhance;
	}






	// クエストの結果.
	public class QuestResultData {
		public int				m_QuestID;
		public int				m_QuestHierarchy;
		public uint				m_GetMoney;
		public uint				m_GetExp;
		public System.Collections.Generic.List<ClientData.DropBooks>
								m_Books;
		public uint				m_PartySoul;
		public System.Collections.Generic.List<int>
								m_ChallengeID;
		public int				m_GetEventPoint;
		public uint				m_GetUnitExp;
		public int				m_KillEnemyCount;
		public CommunicationRTD.GrownUnit[]	m_GrownUnits;
		public uint				m_AddGameMoney;
		/// <summary>
		/// Five slots, matching the five attribute indices used by the enhancement arrays above.
		/// </summary>
		public int[]			m_AttributeExp = new int[5];
	}
	
	// ドロップしたやつ.
	public class DropBooks
	{
		/// <summary>
		/// One dropped item given by id and level; QuestResultData collects these in m_Books.
		/// </summary>
		public int	id;
		public int	level;
	}
	
	/// <summary>
	/// Byte-backed with explicit values, so the numbers stay fixed if members are reordered.
	/// </summary>
	public enum COMPARE_TYPE : byte
	{
		INSTANCEID	= 0,	// プレハブ内にあるDataのインスタンスID指定
		ZUKAN		= 1,	// 図鑑番号
		LEVEL		= 2,	// レベル
		ATTRIBUTE	= 3,	// 属性
		HP			= 4,	// 現在のHP
		ATTACK		= 5,	// 現在の攻撃力
		HEAL		= 6,	// 現在の回復力
		CLASS		= 7,	// クラス
		RERA		= 8,	// レアリティ
		EXP			= 9,	// 現在の満腹度
		ALL			= 10,	// すべて(テスト用)
			
	}
	
	// ユニットの並び順.
	public enum E_SORT
	{
		/// <summary>
		/// Implicit values count up from 0, so MAX equals 15, the number of sort kinds, and fits as
		/// an array length or loop bound.
		/// </summary>
		DEFAULT=0,		//あいう順(INSTANCEID昇順)
		DATE,			//新着順(今はINSTANCEIDと同じ)
		HP,				//HP昇順
		STR,			//ATTACK昇順
		HEAL,			//HEAL昇順
		CLASS,			//クラス順
		LEVEL,			//レベル順
		RARE,			//レア度順
		YORISHIRO_EXP,	//憑代経験値順
		ZUKAN,			//図鑑順
		LOG_IN_LATE,	//遅い順
		LOG_IN_FIRST,	//早い順
		RANK_LOW,		//低い順
		RANK_HIGH,		//高い順
		ELEMENT,		//属性順
		MAX,
	};
		// エリアマスタ,マップイベントマスタ用.	イベントクエスト対応
	public enum eQuestGroup : int
	{
		/// <summary>
		/// Selects which master table a quest entry belongs to.
		/// </summary>
		AREA_MASTER = 0,		// エリアマスタ.
		MAPEVENT_MASTER,		// マップイベントマスタ.
	}
	
	public class FirstPlayerUnit {
		/// <summary>
		/// Parallel fixed arrays: ids[k] pairs with levels[k] for k from 0 to 2, filled by the
		/// constructor.
		/// </summary>
		public int[] ids = new int[3];
		public int[] levels = new int[3];
		
		public FirstPlayerUnit(int id1, int lv1, int id2, int lv2, int id3, int lv3) {
			this.ids[0] = id1;
			this.levels[0] = lv1;
			this.ids[1] = id2;
			this.levels[1] = lv2;
			this.ids[2] = id3;
			this.levels[2] = lv3;
		}
	}


	// パーティメンバーの種類
	[System.Serializable]
	public class UnitParty
	{
		// ユニットの種別
		public enum E_KIND
		{
			NONE = 0,	// 設定なし
			
			PLAYER,		// プレイヤー
			FRIEND,		// フレンド
			HELPER,	// ヘルプ
		};
		
		/// <summary>
		/// A default-constructed member has kind NONE and a null unit; every party calculation
		/// above skips members whose unit is null.
		/// </summary>
		public E_KIND						kind;	// プレイヤーユニット種別
		public MasterDataRTD.UnitData		unit;	// MasterDataRTD.UnitData
		
		public UnitParty()
		{
			kind	= E_KIND.NONE;
			unit	= null;
		}
	}

	/// <summary>
	/// Being nested in ClientData, this name hides System.Action for code inside the class; the
	/// parameter is one party member.
	/// </summary>
	public delegate void Action(UnitParty unit);
}
