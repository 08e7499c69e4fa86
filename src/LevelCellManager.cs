using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The cells of the quest map and where the party stands on it. The map is read from the text
/// resource "Level/CellMap_&lt;quest id&gt;" (or "Level/CellMap" when the quest has none): one line per
/// row X from the top, each a comma separated list of cell values (LevelCellData's packed form) for
/// the columns Y from the start. Rows wrap round (the row above the top one is the bottom one);
/// columns do not. The party starts in the middle row of column 0. Every placed enemy also gets an
/// instance record (life, level) that multiplay shares.
/// </summary>
public class LevelCellManager : Singleton<LevelCellManager>
{
	private const string CELL_MAP_PATH = "Level/CellMap";

	private LevelCell[,] m_Cells = null;
	private int m_SizeX = 0;
	private int m_SizeY = 0;
	private int m_CurrentX = 0;
	private int m_CurrentY = 0;
	private int m_BossLineCellY = 0;
	private int m_BossStartCellY = 0;
	private List<EnemyInstData> m_EnemyInstList = new List<EnemyInstData>( 64 );

	/// <summary>Rows of the map.</summary>
	public int SizeX
	{
		get { return m_SizeX; }
	}

	/// <summary>Columns of the map.</summary>
	public int SizeY
	{
		get { return m_SizeY; }
	}

	public int CurrentX
	{
		get { return m_CurrentX; }
	}

	public int CurrentY
	{
		get { return m_CurrentY; }
	}

	/// <summary>The cell the party stands on; null before a map is loaded.</summary>
	public LevelCell CurrentLevelCell
	{
		get { return GetLevelCell( m_CurrentX, m_CurrentY ); }
	}

	/// <summary>The first column holding a boss line cell (the boss start's column when none does).</summary>
	public int bossLineCellY
	{
		get { return m_BossLineCellY; }
	}

	/// <summary>The first column holding a boss start cell (the last column when none does).</summary>
	public int bossStartCellY
	{
		get { return m_BossStartCellY; }
	}

	protected override void OnDestroy()
	{
		UnLoad();
		base.OnDestroy();
	}

	/// <summary>
	/// Loads the quest's map, makes the enemy instances and puts the party on the start cell, or,
	/// when a saved quest is being restored, on its saved cell with its saved road.
	/// </summary>
	public void LoadLevel( int questId )
	{
		UnLoad();

		TextAsset text = Resources.Load( CELL_MAP_PATH + "_" + questId, typeof( TextAsset ) ) as TextAsset;
		if( text == null || string.IsNullOrEmpty( text.text ) )
		{
			text = Resources.Load( CELL_MAP_PATH, typeof( TextAsset ) ) as TextAsset;
		}
		List<int[]> rows = ParseRows( ( text != null ) ? text.text : string.Empty );

		m_SizeX = rows.Count;
		m_SizeY = 0;
		for( int i = 0; i < rows.Count; ++i )
		{
			m_SizeY = Mathf.Max( m_SizeY, rows[i].Length );
		}
		if( m_SizeX == 0 || m_SizeY == 0 )
		{
			Debug.LogError( ">LevelCellManager : no cell map for quest " + questId );
			m_SizeX = 0;
			m_SizeY = 0;
			return;
		}

		// The cells take their enemies from the quest's arrangement; a map loaded while none is set
		// gets an empty one, so its enemy cells are reported and left empty.
		if( ClientData.m_EnemyArrange == null )
		{
			ClientData.m_EnemyArrange = new MasterDataRTD.EnemyArrangeTable();
		}

		m_Cells = new LevelCell[m_SizeX, m_SizeY];
		m_BossLineCellY = -1;
		m_BossStartCellY = -1;
		int instanceId = 0;
		for( int x = 0; x < m_SizeX; ++x )
		{
			for( int y = 0; y < m_SizeY; ++y )
			{
				int dat = ( y < rows[x].Length ) ? rows[x][y] : 0;
				// The constructor sets the index before the enemy setup, which compares it with the server's enemy list.
				LevelCell cell = new LevelCell( new LevelCellData( dat ), x, y );
				if( SaveDataManager.CheckGameRestoreActive() )
				{
					RestoreCellUnit( cell );
				}
				m_Cells[x, y] = cell;

				LevelCellData.AttributeType attr = cell.CellData.Attribute;
				if( ( attr & LevelCellData.AttributeType.AttributeTypeBossLine ) != 0 && ( m_BossLineCellY < 0 || y < m_BossLineCellY ) )
				{
					m_BossLineCellY = y;
				}
				if( ( attr & LevelCellData.AttributeType.AttributeTypeBossStart ) != 0 && ( m_BossStartCellY < 0 || y < m_BossStartCellY ) )
				{
					m_BossStartCellY = y;
				}

				if( cell.EnemyID > 0 )
				{
					AddEnemyInst( instanceId++, cell );
				}
			}
		}
		if( m_BossStartCellY < 0 )
		{
			m_BossStartCellY = m_SizeY - 1;
		}
		if( m_BossLineCellY < 0 )
		{
			m_BossLineCellY = m_BossStartCellY;
		}

		m_CurrentX = m_SizeX / 2;
		m_CurrentY = 0;
		if( SaveDataManager.CheckGameRestoreActive() && SaveDataManager.m_GameRestore != null )
		{
			m_CurrentX = SaveDataManager.m_GameRestore.m_PartyPosX;
			m_CurrentY = SaveDataManager.m_GameRestore.m_PartyPosY;
			AlignLevelCell( ref m_CurrentX, ref m_CurrentY );
			CurrentLevelCell.Way.SetFirstWay( SaveDataManager.m_GameRestore.m_WayBit );
		}
	}

	/// <summary>A resumed quest: the cell gets back the enemy the save holds on it.</summary>
	private static void RestoreCellUnit( LevelCell cell )
	{
		SaveCellUnit[] units = SaveDataManager.m_GameRestore.m_CellUnit;
		for( int i = 0; units != null && i < units.Length; ++i )
		{
			if( units[i].m_UnitPosX == cell.IndexX && units[i].m_UnitPosY == cell.IndexY )
			{
				cell.EnemyID = units[i].m_UnitID;
				cell.EnemyLevel = units[i].m_UnitLevel;
			}
		}
	}

	private void AddEnemyInst( int instanceId, LevelCell cell )
	{
		int life = 1;
		EnemyData enemyData = ( cell.Arrange != null ) ? cell.Arrange.enemyData : null;
		if( enemyData == null )
		{
			enemyData = ClientData.GetEnemyData( cell.EnemyID );
		}
		if( enemyData != null )
		{
			life = Mathf.Max( 1, EnemyData.CalcMaxLifeByLevel( enemyData, cell.EnemyLevel ) );
		}
		EnemyInstData inst = new EnemyInstData();
		inst.Set( instanceId, cell.IndexX, cell.IndexY, life, cell.EnemyLevel, 0, cell.EnemyID );
		m_EnemyInstList.Add( inst );
	}

	/// <summary>Rows of comma separated numbers; empty lines and lines starting with '#' are skipped.</summary>
	private static List<int[]> ParseRows( string text )
	{
		List<int[]> rows = new List<int[]>();
		string[] lines = text.Split( '\n' );
		for( int i = 0; i < lines.Length; ++i )
		{
			string line = lines[i].Trim();
			if( line.Length == 0 || line[0] == '#' )
			{
				continue;
			}
			string[] values = line.Split( ',' );
			int[] row = new int[values.Length];
			for( int j = 0; j < values.Length; ++j )
			{
				int.TryParse( values[j].Trim(), out row[j] );
			}
			rows.Add( row );
		}
		return rows;
	}

	/// <summary>Drops the map and the enemy instances.</summary>
	public void UnLoad()
	{
		if( m_Cells != null )
		{
			foreach( LevelCell cell in m_Cells )
			{
				cell.UnLoad();
			}
		}
		m_Cells = null;
		m_EnemyInstList.Clear();
	}

	/// <summary>The cell at the index, or null outside the map.</summary>
	public LevelCell GetLevelCell( int x, int y )
	{
		if( m_Cells == null || x < 0 || x >= m_SizeX || y < 0 || y >= m_SizeY )
		{
			return null;
		}
		return m_Cells[x, y];
	}

	/// <summary>Moves the party's cell (after AlignLevelCell).</summary>
	public void SetCurrent( int x, int y )
	{
		AlignLevelCell( ref x, ref y );
		m_CurrentX = x;
		m_CurrentY = y;
	}

	/// <summary>Wraps the row round the map and keeps the column inside it.</summary>
	public void AlignLevelCell( ref int x, ref int y )
	{
		if( m_SizeX > 0 )
		{
			x = ( ( x % m_SizeX ) + m_SizeX ) % m_SizeX;
		}
		if( m_SizeY > 0 )
		{
			y = Mathf.Clamp( y, 0, m_SizeY - 1 );
		}
	}

	/// <summary>True when the column is on or past the boss line.</summary>
	public bool IsOverBossLine( int cellY )
	{
		return cellY >= m_BossLineCellY;
	}

	/// <summary>
	/// True when the cell is the one the panel's first step leads to from the party's cell, that is
	/// where the panel's road joins the road already walked.
	/// </summary>
	public bool CanConnectCurrent( Panel panel, int x, int y )
	{
		if( panel == null || m_Cells == null )
		{
			return false;
		}
		int dx, dy;
		PanelWay.GetStepOffset( panel.Way.GetNextWay( 0 ), out dx, out dy );
		int nx = m_CurrentX + dx;
		int ny = m_CurrentY + dy;
		if( ny < 0 || ny >= m_SizeY )
		{
			return false;
		}
		AlignLevelCell( ref nx, ref ny );
		return nx == x && ny == y;
	}

	/// <summary>
	/// True when the rest of the panel's road, walked on from the cell its first step reaches
	/// (given), stays inside the map and crosses no road already laid.
	/// </summary>
	public bool CanConnectNext( Panel panel, int x, int y )
	{
		if( panel == null || m_Cells == null )
		{
			return false;
		}
		for( int i = 1; i < panel.Way.StepNum; ++i )
		{
			int dx, dy;
			PanelWay.GetStepOffset( panel.Way.GetNextWay( i ), out dx, out dy );
			x += dx;
			y += dy;
			if( y < 0 || y >= m_SizeY )
			{
				return false;
			}
			AlignLevelCell( ref x, ref y );
			if( !m_Cells[x, y].CanUpdate() )
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>The index-th enemy instance on the cell (several can share a boss cell); null when none.</summary>
	public EnemyInstData GetEnemyInstData( int x, int y, int index = 0 )
	{
		for( int i = 0; i < m_EnemyInstList.Count; ++i )
		{
			EnemyInstData inst = m_EnemyInstList[i];
			if( inst.m_CellX == x && inst.m_CellY == y )
			{
				if( index == 0 )
				{
					return inst;
				}
				--index;
			}
		}
		return null;
	}

	/// <summary>The enemy instance with the id; null when none.</summary>
	public EnemyInstData GetEnemyInstData( int instanceId )
	{
		for( int i = 0; i < m_EnemyInstList.Count; ++i )
		{
			if( m_EnemyInstList[i].m_InstanceId == instanceId )
			{
				return m_EnemyInstList[i];
			}
		}
		return null;
	}

	/// <summary>Sets an instance's life (from another player's report).</summary>
	public void SetEnemyInstData( int instanceId, int life )
	{
		EnemyInstData inst = GetEnemyInstData( instanceId );
		if( inst != null )
		{
			inst.m_Life = Mathf.Clamp( life, 0, inst.m_MaxLife );
			inst.m_IsDefeated = !inst.IsAlive();
		}
	}

	public void AddDamageToEnemy( int instanceId, int damage )
	{
		EnemyInstData inst = GetEnemyInstData( instanceId );
		if( inst != null )
		{
			inst.AddDamage( damage );
			inst.m_IsDefeated = !inst.IsAlive();
		}
	}

	/// <summary>Every enemy instance's id and life, for a player joining the quest.</summary>
	public MultiQuestStartInfo.EnemyInfo[] MakeMultiStartEnemyInfo()
	{
		MultiQuestStartInfo.EnemyInfo[] infos = new MultiQuestStartInfo.EnemyInfo[m_EnemyInstList.Count];
		for( int i = 0; i < infos.Length; ++i )
		{
			infos[i] = new MultiQuestStartInfo.EnemyInfo();
			infos[i].m_InstanceId = m_EnemyInstList[i].m_InstanceId;
			infos[i].m_Life = m_EnemyInstList[i].m_Life;
		}
		return infos;
	}

	/// <summary>The ids of the enemy instances with no life left.</summary>
	public uint[] GetDeadEnemies()
	{
		List<uint> dead = new List<uint>();
		for( int i = 0; i < m_EnemyInstList.Count; ++i )
		{
			if( !m_EnemyInstList[i].IsAlive() )
			{
				dead.Add( (uint)m_EnemyInstList[i].m_InstanceId );
			}
		}
		return dead.ToArray();
	}
}
