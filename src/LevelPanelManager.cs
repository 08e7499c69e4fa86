using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The quest map on screen: one LevelPanel per cell under LevelOrigin, the view that scrolls so the
/// party's cell stays in the centre, the guide shown while a field panel is held, and laying a
/// panel's road from the party's cell and walking it. At start it loads the quest's map
/// (LevelCellManager), its level data (the enemy tables, enemy logic and cut-in events stored by
/// SaveDataManager.SaveLevelDataMasterDB; its enemy table becomes the quest's enemy arrangement)
/// and, when the scene gives none, the road models.
/// </summary>
public class LevelPanelManager : Singleton<LevelPanelManager>
{
	private const string LEVEL_DATA_FOLDER = "LevelData";
	private const string WAY_MODEL_PATH = "Prefab/Field/Way_";
	private const float GUID_HEIGHT = 0.02f;
	private static readonly Color GUID_COLOR_OK = new Color( 1.0f, 1.0f, 1.0f, 0.8f );
	private static readonly Color GUID_COLOR_NG = new Color( 1.0f, 0.3f, 0.3f, 0.8f );

	/// <summary>Parent of the panels; moved against the centre offset to scroll the map.</summary>
	public GameObject LevelOrigin;
	/// <summary>The level panel prefab (a quad with MeshFilter, MeshRenderer and LevelPanel).</summary>
	public GameObject PanelObject;
	/// <summary>The marker shown on each cell of the road a held panel would lay.</summary>
	public GameObject GuidObject;
	/// <summary>Width of a cell in the level's space.</summary>
	public float PanelSize = 1.0f;
	/// <summary>Seconds the view takes to scroll one cell.</summary>
	public float ScrollTimeDefault = 0.3f;

	/// <summary>Field moves made, counted 0..6 round by the select panels.</summary>
	[HideInInspector] public int hitMoveCount = 0;
	/// <summary>
	/// Set when a restored quest stands past the boss line: the view then finishes the move on to
	/// the boss start, unless touching a panel or a skill clears it first.
	/// </summary>
	[HideInInspector] public bool RestoreMoveBossFinishMove = false;
	/// <summary>Set by the evasion skill; the quest flow skips the next battle and clears it.</summary>
	[HideInInspector] public bool BattleEvasionFlag = false;
	/// <summary>The quest's level data (enemy logic, event cut-ins); null when none is stored.</summary>
	[HideInInspector] public MasterDataRTD.LevelDataMaster levelDataMaster = null;

	/// <summary>LevelPanel's serialized renderer, which a panel made here gets as the prefab would give it.</summary>
	private static readonly System.Reflection.FieldInfo PANEL_RENDERER_FIELD = typeof( LevelPanel ).GetField( "m_PanelMeshRenderer", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic );

	private LevelPanel[,] m_Panels = null;
	private Vector3 m_OriginHome = Vector3.zero;
	private Vector3 m_CenterOffset = Vector3.zero;
	private Vector3 m_ScrollFrom = Vector3.zero;
	private Vector3 m_ScrollTo = Vector3.zero;
	private float m_ScrollTime = 0.0f;
	private bool mb_Scrolling = false;
	// 移動中に順に中央へ寄せるマス
	private Queue<Vector2> m_MovePath = new Queue<Vector2>( 8 );
	private List<GameObject> m_GuidObjects = new List<GameObject>( 4 );
	// パネルの道を歩いている(移動開始から移動終了まで)
	private bool mb_Walking = false;
	private bool mb_BossAppeared = false;
	// 移動終了後、チュートリアルのフィールド開始をまだ伝えていない
	private bool mb_TutoFieldStart = false;

	protected override void OnDestroy()
	{
		UnLoad();
		base.OnDestroy();
	}

	void Start()
	{
		int questId = ( ClientData.m_SelectedQuest != null ) ? ClientData.m_SelectedQuest.id : 0;
		levelDataMaster = LoadLevelDataMaster( questId );
		// The map's enemies come from the level data's enemy table.
		if( levelDataMaster != null && levelDataMaster.enemy_table_master != null )
		{
			ClientData.m_EnemyTableMaster = levelDataMaster.enemy_table_master;
			ClientData.m_EnemyTable = ClientData.GetEnemyTableMasterRecord( levelDataMaster.enemy_table_id );
			ClientData.m_EnemyArrange = new MasterDataRTD.EnemyArrangeTable( ClientData.m_EnemyTable );
		}

		if( LevelOrigin == null )
		{
			LevelOrigin = new GameObject( "LevelOrigin" );
			LevelOrigin.transform.parent = transform;
			LevelOrigin.transform.localPosition = Vector3.zero;
		}
		m_OriginHome = LevelOrigin.transform.localPosition;

		WayModelManager wayManager = Singleton<WayModelManager>.Instance;
		if( wayManager.WayObjects == null || wayManager.WayObjects.Length == 0 )
		{
			wayManager.WayObjects = LoadWayObjects();
		}

		LevelCellManager cellManager = Singleton<LevelCellManager>.Instance;
		cellManager.LoadLevel( questId );
		CreatePanels( cellManager );
		MoveCenter( cellManager.CurrentX, cellManager.CurrentY, false );

		if( SaveDataManager.CheckGameRestoreActive() && cellManager.IsOverBossLine( cellManager.CurrentY ) )
		{
			RestoreMoveBossFinishMove = true;
		}
	}

	/// <summary>
	/// The road models, one per road shape (PanelWay.WayType value, all sides or'ed together) from
	/// "Prefab/Field/Way_&lt;value&gt;"; slot 0, no road, stays empty.
	/// </summary>
	private static GameObject[] LoadWayObjects()
	{
		int num = (int)( PanelWay.WayType.WayTypeRight | PanelWay.WayType.WayTypeUp | PanelWay.WayType.WayTypeDown | PanelWay.WayType.WayTypeLeft ) + 1;
		GameObject[] objects = new GameObject[num];
		for( int i = 1; i < num; ++i )
		{
			WayModel model = AssetLoader.Load<WayModel>( WAY_MODEL_PATH + i );
			objects[i] = ( model != null ) ? model.gameObject : null;
		}
		return objects;
	}

	/// <summary>The level data stored for the quest, from the data folder or else the app's resources.</summary>
	private static MasterDataRTD.LevelDataMaster LoadLevelDataMaster( int questId )
	{
		string json = null;
		string path = Path.Combine( Path.Combine( Application.persistentDataPath, LEVEL_DATA_FOLDER ), questId.ToString() + ".txt" );
		if( File.Exists( path ) )
		{
			json = File.ReadAllText( path );
		}
		else
		{
			TextAsset text = Resources.Load( LEVEL_DATA_FOLDER + "/" + questId, typeof( TextAsset ) ) as TextAsset;
			if( text != null )
			{
				json = text.text;
			}
		}
		if( string.IsNullOrEmpty( json ) )
		{
			return null;
		}
		try
		{
			return LitJson.JsonMapper.ToObject<MasterDataRTD.LevelDataMaster>( json );
		}
		catch( LitJson.JsonException e )
		{
			Debug.LogError( ">LevelPanelManager : level data " + questId + " : " + e.Message );
			return null;
		}
	}

	private void CreatePanels( LevelCellManager cellManager )
	{
		int sizeX = cellManager.SizeX;
		int sizeY = cellManager.SizeY;
		m_Panels = new LevelPanel[sizeX, sizeY];
		for( int x = 0; x < sizeX; ++x )
		{
			for( int y = 0; y < sizeY; ++y )
			{
				m_Panels[x, y] = CreatePanel( x, y );
			}
		}
		// Rows do not link round here; LevelPanel.next_up and next_down wrap by themselves.
		for( int x = 0; x < sizeX; ++x )
		{
			for( int y = 0; y < sizeY; ++y )
			{
				LevelPanel panel = m_Panels[x, y];
				panel.LevelPanelLeft = ( y > 0 ) ? m_Panels[x, y - 1] : null;
				panel.LevelPanelRight = ( y < sizeY - 1 ) ? m_Panels[x, y + 1] : null;
				panel.LevelPanelUp = ( x > 0 ) ? m_Panels[x - 1, y] : null;
				panel.LevelPanelDown = ( x < sizeX - 1 ) ? m_Panels[x + 1, y] : null;
			}
		}
		for( int x = 0; x < sizeX; ++x )
		{
			for( int y = 0; y < sizeY; ++y )
			{
				m_Panels[x, y].SetLevelCell( cellManager.GetLevelCell( x, y ), x, y );
			}
		}
	}

	private LevelPanel CreatePanel( int x, int y )
	{
		GameObject obj;
		if( PanelObject != null )
		{
			obj = Instantiate( PanelObject ) as GameObject;
		}
		else
		{
			obj = new GameObject();
		}
		obj.name = "LevelPanel_" + x + "_" + y;
		obj.transform.parent = LevelOrigin.transform;
		obj.transform.localPosition = CalcCellLocalPosition( x, y );

		LevelPanel panel = obj.GetComponent<LevelPanel>();
		if( panel == null )
		{
			// The mesh must be there before the panel wakes, as it builds its UVs on it.
			if( obj.GetComponent<MeshFilter>() == null )
			{
				obj.AddComponent<MeshFilter>();
			}
			MeshRenderer renderer = obj.GetComponent<MeshRenderer>();
			if( renderer == null )
			{
				renderer = obj.AddComponent<MeshRenderer>();
			}
			panel = obj.AddComponent<LevelPanel>();
			// The prefab's serialized reference: the panel shows or hides its cell through it.
			PANEL_RENDERER_FIELD.SetValue( panel, renderer );
		}
		return panel;
	}

	/// <summary>Drops the panels and guide markers.</summary>
	public void UnLoad()
	{
		if( m_Panels != null )
		{
			foreach( LevelPanel panel in m_Panels )
			{
				if( panel != null )
				{
					panel.UnLoad();
					Destroy( panel.gameObject );
				}
			}
			m_Panels = null;
		}
		for( int i = 0; i < m_GuidObjects.Count; ++i )
		{
			Destroy( m_GuidObjects[i] );
		}
		m_GuidObjects.Clear();
		m_MovePath.Clear();
		mb_Walking = false;
	}

	void Update()
	{
		if( mb_Scrolling )
		{
			m_ScrollTime += Time.deltaTime;
			float rate = ( ScrollTimeDefault > 0.0f ) ? Mathf.Clamp01( m_ScrollTime / ScrollTimeDefault ) : 1.0f;
			m_CenterOffset = Vector3.Lerp( m_ScrollFrom, m_ScrollTo, rate );
			if( rate >= 1.0f )
			{
				mb_Scrolling = false;
			}
		}

		// The road just laid is walked one cell per scroll.
		if( !mb_Scrolling && m_MovePath.Count > 0 )
		{
			Vector2 cell = m_MovePath.Dequeue();
			MoveCenter( (int)cell.x, (int)cell.y, true );
		}
		else if( !mb_Scrolling && RestoreMoveBossFinishMove )
		{
			RestoreMoveBossFinishMove = false;
			LevelCellManager cellManager = Singleton<LevelCellManager>.Instance;
			MoveCenter( cellManager.CurrentX, cellManager.bossStartCellY, true );
		}
		else if( !mb_Scrolling && mb_Walking && !( ClientData.IsLastQuest() && Singleton<LastQuestManager_V990>.Instance.m_IsPlayDeleteIconEffect ) )
		{
			// The last cell of the road is reached (in the last quest, the farewell's cut-in and icon
			// effect are over too): the move is over and the panels take taps again.
			mb_Walking = false;
			Singleton<SelectPanelManager>.Instance.EnableSelect( SelectPanelManager.DisableBit.Default );
			Encounter();
			SaveDataManager.SaveFuncGameRestore();
			if( IsTutorialActive() )
			{
				Singleton<TutorialManager>.Instance.FieldEvent_MoveEnd();
				mb_TutoFieldStart = true;
			}
		}
		UpdateTutorial();

		if( LevelOrigin != null )
		{
			LevelOrigin.transform.localPosition = m_OriginHome - m_CenterOffset;
		}
	}

	/// <summary>
	/// The end of a move: past the boss line the level's boss appears on the party's cell (once),
	/// and an enemy on the party's cell becomes the battle enemy.
	/// </summary>
	private void Encounter()
	{
		LevelCellManager cellManager = Singleton<LevelCellManager>.Instance;
		int x = cellManager.CurrentX, y = cellManager.CurrentY;
		LevelPanel panel = GetLevelPanel( x, y, false );
		if( panel == null )
		{
			return;
		}
		bool boss = false;
		if( !mb_BossAppeared && cellManager.IsOverBossLine( y ) && ClientData.m_EnemyArrange != null && ClientData.m_EnemyArrange.bossList.Count > 0 )
		{
			mb_BossAppeared = true;
			MasterDataRTD.BossRushArrange bossArrange = ClientData.m_EnemyArrange.bossList[0];
			MasterDataRTD.EnemyArrange arrange = new MasterDataRTD.EnemyArrange { enemy_id = bossArrange.enemy_id, lv_min = bossArrange.level, lv_max = bossArrange.level, enemyData = bossArrange.enemyData };
			boss = Singleton<EnemyManager>.Instance.AddBoss( bossArrange.enemy_id, arrange, x, y, panel.GetPosition(), 0 ) != null;
			Singleton<QuestUIManager>.Instance.PlayBossAppear( false );
		}
		if( boss || panel.HasEnemy() )
		{
			Singleton<EnemyManager>.Instance.SetCurrentBattleEnemy( x, y );
		}
	}

	/// <summary>Where a cell lies under LevelOrigin: columns run along +x, rows along -z.</summary>
	public Vector3 CalcCellLocalPosition( int x, int y )
	{
		return new Vector3( y * PanelSize, 0.0f, -x * PanelSize );
	}

	/// <summary>How far the view has scrolled: the position under LevelOrigin now in the centre.</summary>
	public Vector3 GetCenterOffset()
	{
		return m_CenterOffset;
	}

	/// <summary>The column now in the centre of the view.</summary>
	public int GetCenterY()
	{
		return ( PanelSize > 0.0f ) ? Mathf.RoundToInt( m_CenterOffset.x / PanelSize ) : 0;
	}

	/// <summary>Brings a cell to the centre, scrolling over ScrollTimeDefault when anim is set.</summary>
	public void MoveCenter( int x, int y, bool anim )
	{
		Vector3 target = CalcCellLocalPosition( x, y );
		if( anim )
		{
			m_ScrollFrom = m_CenterOffset;
			m_ScrollTo = target;
			m_ScrollTime = 0.0f;
			mb_Scrolling = true;
		}
		else
		{
			m_CenterOffset = target;
			m_ScrollTo = target;
			mb_Scrolling = false;
		}
	}

	/// <summary>Columns from the party to the boss start.</summary>
	public int GetDistanceToBoss()
	{
		LevelCellManager cellManager = Singleton<LevelCellManager>.Instance;
		return Mathf.Max( 0, cellManager.bossStartCellY - cellManager.CurrentY );
	}

	/// <summary>Columns from the party to the boss line.</summary>
	public int GetDistanceToBossLine()
	{
		LevelCellManager cellManager = Singleton<LevelCellManager>.Instance;
		return Mathf.Max( 0, cellManager.bossLineCellY - cellManager.CurrentY );
	}

	/// <summary>The panel of a cell; with align set the index is first wrapped into the map. Null outside it.</summary>
	public LevelPanel GetLevelPanel( int x, int y, bool align )
	{
		if( m_Panels == null )
		{
			return null;
		}
		if( align )
		{
			Singleton<LevelCellManager>.Instance.AlignLevelCell( ref x, ref y );
		}
		if( x < 0 || x >= m_Panels.GetLength( 0 ) || y < 0 || y >= m_Panels.GetLength( 1 ) )
		{
			return null;
		}
		return m_Panels[x, y];
	}

	/// <summary>Puts the multiplay footprint exp ball on a cell that holds no enemy.</summary>
	public void OverwriteExpBall( int x, int y )
	{
		LevelCell cell = Singleton<LevelCellManager>.Instance.GetLevelCell( x, y );
		LevelPanel panel = GetLevelPanel( x, y, false );
		if( cell == null || panel == null )
		{
			return;
		}
		if( cell.OverwriteExpBall( MultiplayQuestManager.footPrintExpBall ) )
		{
			panel.OverwriteExpBall( MultiplayQuestManager.footPrintExpBall );
		}
	}

	/// <summary>Shows on the map the road the held panel would lay from the party's cell.</summary>
	public void SelectCurrent( SelectPanel selectPanel )
	{
		ResetGuidObject();
		if( selectPanel == null || selectPanel.PanelData == null || GuidObject == null )
		{
			return;
		}
		Panel panel = selectPanel.PanelData;
		LevelCellManager cellManager = Singleton<LevelCellManager>.Instance;

		// The colour tells whether the road can be laid on free cells.
		int x = cellManager.CurrentX;
		int y = cellManager.CurrentY;
		int dx, dy;
		PanelWay.GetStepOffset( panel.Way.GetNextWay( 0 ), out dx, out dy );
		int fx = x + dx;
		int fy = y + dy;
		cellManager.AlignLevelCell( ref fx, ref fy );
		LevelPanel first = GetLevelPanel( fx, fy, false );
		bool canPlace = ( first != null ) && first.CanPlacePanel( panel );

		for( int i = 0; i < panel.Way.StepNum; ++i )
		{
			PanelWay.GetStepOffset( panel.Way.GetNextWay( i ), out dx, out dy );
			if( y + dy < 0 || y + dy >= cellManager.SizeY )
			{
				break;
			}
			x += dx;
			y += dy;
			cellManager.AlignLevelCell( ref x, ref y );
			ShowGuid( i, x, y, canPlace );
		}
	}

	private void ShowGuid( int index, int x, int y, bool canPlace )
	{
		while( m_GuidObjects.Count <= index )
		{
			GameObject obj = Instantiate( GuidObject ) as GameObject;
			obj.transform.parent = LevelOrigin.transform;
			obj.SetActive( false );
			m_GuidObjects.Add( obj );
		}
		GameObject guid = m_GuidObjects[index];
		guid.transform.localPosition = CalcCellLocalPosition( x, y ) + new Vector3( 0.0f, GUID_HEIGHT, 0.0f );
		Renderer renderer = guid.GetComponent<Renderer>();
		if( renderer != null )
		{
			renderer.material.color = canPlace ? GUID_COLOR_OK : GUID_COLOR_NG;
		}
		guid.SetActive( true );
	}

	/// <summary>Hides the road guide.</summary>
	public void ResetGuidObject()
	{
		for( int i = 0; i < m_GuidObjects.Count; ++i )
		{
			m_GuidObjects[i].SetActive( false );
		}
	}

	/// <summary>Lays the panel's road from the party's cell and walks it; false when there is no map.</summary>
	public bool UpdateLevelCellAndSetCurrent( Panel panel )
	{
		LevelCellManager cellManager = Singleton<LevelCellManager>.Instance;
		LevelPanel current = GetLevelPanel( cellManager.CurrentX, cellManager.CurrentY, false );
		if( current == null )
		{
			return false;
		}
		return current.UpdateLevelCellAndSetCurrent( panel );
	}

	/// <summary>
	/// Lays the panel's road starting at the cell (the party's) and makes its last cell the party's.
	/// The road stops early at the map's last column. With isMoveCenter the view walks the road cell
	/// by cell; a restore (isRestore) jumps there at once.
	/// </summary>
	public void SetCurrentLevelCellPanel( Panel panel, LevelCell cell, bool isRestore, bool isMoveCenter )
	{
		if( panel == null || cell == null )
		{
			return;
		}
		LevelCellManager cellManager = Singleton<LevelCellManager>.Instance;
		int x = cell.IndexX;
		int y = cell.IndexY;
		int walked = 0;
		List<Vector2> path = new List<Vector2>( 4 );

		for( int i = 0; i < panel.Way.StepNum; ++i )
		{
			int dx, dy;
			PanelWay.GetStepOffset( panel.Way.GetNextWay( i ), out dx, out dy );
			int nx = x + dx;
			int ny = y + dy;
			if( ny < 0 || ny >= cellManager.SizeY )
			{
				break;
			}
			cellManager.AlignLevelCell( ref nx, ref ny );

			// Each cell left keeps the side it was entered by and gains the side it is left by.
			LevelPanel from = GetLevelPanel( x, y, false );
			if( from != null )
			{
				from.UpdateLevelCell( panel, i );
			}
			x = nx;
			y = ny;
			path.Add( new Vector2( x, y ) );
			walked = i + 1;
		}

		if( walked == 0 )
		{
			return;
		}

		// The last cell only has the side it was entered by, until the next panel leaves it.
		LevelCell last = cellManager.GetLevelCell( x, y );
		last.Way.SetFirstWay( panel.Way.GetConnectWay( walked - 1 ) );
		LevelPanel lastPanel = GetLevelPanel( x, y, false );
		if( lastPanel != null )
		{
			lastPanel.UpdatePanelWay();
		}

		cellManager.SetCurrent( x, y );

		m_MovePath.Clear();
		if( isRestore || !isMoveCenter )
		{
			if( isRestore )
			{
				MoveCenter( x, y, false );
			}
			return;
		}
		for( int i = 0; i < path.Count; ++i )
		{
			m_MovePath.Enqueue( path[i] );
		}
		// No panel is taken while the party walks, so the battle on the road's last cell is met.
		mb_Walking = true;
		Singleton<SelectPanelManager>.Instance.DisableSelect( SelectPanelManager.DisableBit.Default );
		if( IsTutorialActive() )
		{
			Singleton<TutorialManager>.Instance.FieldEvent_MoveStart();
		}
	}

	/// <summary>The quest's tutorial is in the scene and set up (its dialog made), in a tutorial quest not yet cleared.</summary>
	private static bool IsTutorialActive()
	{
		return Singleton<TutorialManager>.Instance != null && TutorialManager.m_TutoDialog != null && ClientData.IsUnclearedTutorialQuest();
	}

	/// <summary>
	/// While the party stands (not walking) and the tutorial's last must-close message is answered,
	/// the field start after a move is told to the tutorial once, and the panel selection hook runs
	/// every frame (its timed steps count down there).
	/// </summary>
	private void UpdateTutorial()
	{
		if( mb_Walking || m_MovePath.Count > 0 || !IsTutorialActive() )
		{
			return;
		}
		TutorialManager tutorial = Singleton<TutorialManager>.Instance;
		if( !tutorial.IsEnd() )
		{
			return;
		}
		if( mb_TutoFieldStart )
		{
			mb_TutoFieldStart = false;
			tutorial.FieldEvent_First();
			if( !tutorial.IsEnd() )
			{
				return;
			}
		}
		tutorial.FieldEvent_SelectPanel();
	}

	/// <summary>True when the cell is next to the party's and the party's road leads into it.</summary>
	public bool ConnectToCurrent( LevelCell cell )
	{
		LevelCellManager cellManager = Singleton<LevelCellManager>.Instance;
		LevelCell current = cellManager.CurrentLevelCell;
		if( cell == null || current == null )
		{
			return false;
		}
		PanelWay.WayType[] sides = { PanelWay.WayType.WayTypeRight, PanelWay.WayType.WayTypeUp, PanelWay.WayType.WayTypeDown, PanelWay.WayType.WayTypeLeft };
		for( int i = 0; i < sides.Length; ++i )
		{
			if( ( current.Way.WayBit & sides[i] ) == 0 )
			{
				continue;
			}
			int dx, dy;
			PanelWay.GetStepOffset( sides[i], out dx, out dy );
			int x = current.IndexX + dx;
			int y = current.IndexY + dy;
			if( y < 0 || y >= cellManager.SizeY )
			{
				continue;
			}
			cellManager.AlignLevelCell( ref x, ref y );
			if( x == cell.IndexX && y == cell.IndexY )
			{
				return true;
			}
		}
		return false;
	}
}
