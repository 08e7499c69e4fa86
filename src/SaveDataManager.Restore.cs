/// <summary>
/// The quest left halfway (game restore): SaveData/GameRestore.json in Application.persistentDataPath,
/// read on the first check. It is active while one is held; clearing it deletes the file.
/// SaveFuncGameRestore writes the quest as it stands (at each move end and party turn); the player
/// is in a quest (ClientData.m_Battling) from then until the save is cleared.
/// </summary>
public static partial class SaveDataManager
{
	private const string	RESTORE_FILE	= "GameRestore.json";

	public static SaveGameRestore	m_GameRestore	= null;
	private static bool				s_RestoreRead	= false;

	public static bool CheckGameRestoreActive()
	{
		if( !s_RestoreRead )
		{
			s_RestoreRead = true;
			m_GameRestore = ReadJson<SaveGameRestore>( RestoreFilePath() );
		}
		return m_GameRestore != null;
	}

	/// <summary>
	/// Writes the quest being played: the party's cell and road, soul and life, its continues, each unit's
	/// skill state, the panels, panel skills and skill buffs, the living enemies on the map and
	/// the battle's enemy; the player is then in a quest (ClientData.m_Battling).
	/// </summary>
	public static void SaveFuncGameRestore()
	{
		SaveGameRestore save = new SaveGameRestore();
		save.m_QuestID = ClientData.m_SelectedQuest.id;
		LevelCellManager cells = Singleton<LevelCellManager>.Instance;
		save.m_PartyPosX = cells.CurrentX;
		save.m_PartyPosY = cells.CurrentY;
		save.m_WayBit = cells.CurrentLevelCell.Way.WayBit;
		save.m_PartySoul = Party.Soul;
		save.m_PartyLifeNow = Party.Life;
		save.m_PartyLifeMax = Party.GetMaxLife();
		save.m_ContinueCt = PlayerData.ContinueCount;
		for( int i = 0; i < Party.GetUnitNum(); ++i )
		{
			save.m_MemberRestoreData[i] = new UnitRestoreData();
			if( Party.GetCharacterData( i ) != null )
			{
				save.m_MemberRestoreData[i].Save( Party.GetCharacterData( i ) );
			}
		}
		SelectPanel[] panels = Singleton<SelectPanelManager>.Instance.GetPanels;
		for( int i = 0; i < panels.Length && i < save.m_PanelAtk.Length; ++i )
		{
			save.m_PanelAtk[i] = (int)panels[i].PanelData.CharacterClass;
			save.m_PanelWay[i] = panels[i].PanelData.WayIndex;
			save.m_PanelSP[i] = panels[i].isSpPanel;
		}
		PanelSkillManager.PanelSkillTable[] skills = Singleton<PanelSkillManager>.Instance.m_SkillTable;
		for( int i = 0; i < skills.Length && i < save.m_PanelSkillTable.Length; ++i )
		{
			if( skills[i] != null )
			{
				save.m_PanelSkillTable[i].m_Type = skills[i].type;
				save.m_PanelSkillTable[i].m_Data = skills[i].SaveTable;
			}
		}
		Singleton<ActiveSkillManager>.Instance.skillEffect.Save( ref save );
		System.Collections.Generic.List<SaveCellUnit> units = new System.Collections.Generic.List<SaveCellUnit>();
		foreach( Enemy enemy in Singleton<EnemyManager>.Instance.enemyList )
		{
			if( enemy != null && enemy.IsAlive() && !enemy.IsBoss )
			{
				units.Add( new SaveCellUnit { m_UnitID = enemy.EnemyID, m_UnitLevel = enemy.Level, m_UnitPosX = enemy.CellIndexX, m_UnitPosY = enemy.CellIndexY } );
			}
		}
		save.m_CellUnit = units.ToArray();
		BattleManager battle = Singleton<BattleManager>.Instance;
		Enemy target = battle.targetEnemy;
		if( battle.IsWaitPartyInput() && target != null && target.IsAlive() )
		{
			save.m_EnemyActive = 1;
			save.m_EnemyPosX = target.CellIndexX;
			save.m_EnemyPosY = target.CellIndexY;
			save.m_EnemyLifeMax = target.MaxLife;
			save.m_EnemyLifeNow = target.Life;
			save.m_EnemyTurn = target.currentActionCnt;
			save.m_EnemyAtkEnhanse = target.AttackEnhance;
			save.m_EnemyDefEnhanse = target.DefenceEnhance;
			save.m_EnemyAtkLogicGroupIndex = target.logicTrigger.logicDataIndex;
			save.m_EnemyHealLogicGroupIndex = target.logicTrigger.HealLogicDataIndex;
			save.m_EnemyAtkLogics = target.attackLogicManager.GetContinuousAttakPatternsRestore();
			save.m_EnemyAtkLogicParams = target.attackLogicManager.GetAttackLogicRestoreParams();
			save.m_LogicsAtkEnhances = target.attackLogicManager.GetAttackEnhancesOnRestore();
		}
		m_GameRestore = save;
		s_RestoreRead = true;
		WriteJson( RestoreFilePath(), save );
		ClientData.m_Battling = true;
	}

	public static void SaveFuncGameRestoreClear()
	{
		m_GameRestore = null;
		s_RestoreRead = true;
		ClientData.m_Battling = false;
		Util.DeleteBinaryFile( RestoreFilePath() );
	}

	private static string RestoreFilePath()
	{
		return System.IO.Path.Combine( System.IO.Path.Combine( UnityEngine.Application.persistentDataPath, SAVE_FOLDER ), RESTORE_FILE );
	}
}
