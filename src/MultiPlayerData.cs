/*
 * Keeps the state of one player in a multiplayer quest: actor id, status, leader character, queued
 * network events, pending moves and a replayed action history. Update runs each frame. In Wait it
 * takes one queued event; an action-history event jumps the player to a cell and stores a byte
 * history. Update then reads that history one entry per call while the player is not Moving,
 * queuing moves or changing status. UpdatePanelWayMove uses up the move queue, moving the cell and
 * easing m_MoveOffset, and UpdatePosition adds cell position, move offset and cell offset into the
 * character transform. UpdateVisibleAndBattleEffect compares show-state bit flags with the
 * previous call to switch visibility and the smoke effect. The queues exist only after Setup or
 * Setup_WaitingToJoin, so one of them must run before Update or AddEvent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MultiPlayerData
{
	/***************************************************
	 *定数
	 ***************************************************/
	private const float		CELL_OFFSET_TOTAL_TIME	= 0.5f;		// 全体に占める時間
	private const float		CELL_OFFSET_BASE		= 0.25f;	// ずらす幅
	
	
	// プレイヤーカラーIDごとのセル垂らしオフセット
	private static Vector3[]	OFFSET_POS	=
	{
		Vector3.zero,												// 0
		new Vector3( CELL_OFFSET_BASE,0.0f, CELL_OFFSET_BASE ),		// 1
		new Vector3( -CELL_OFFSET_BASE,0.0f, CELL_OFFSET_BASE ),	// 2
		new Vector3( 0.0f,0.0f, CELL_OFFSET_BASE * 2),				// 3
	};
	
	//状態値
	private const int	SHOW_STATE_IN_VIEW_AREA		= 1 << 0;	// 表示エリアにいる
	private const int	SHOW_STATE_IS_BATTLE		= 1 << 1;	// 戦闘中
	private const int	SHOW_STATE_IS_BOSS_BTL		= 1 << 2;	// BOSS戦状態
	private const int	SHOW_STATE_BTL_TOGETHER_LOCAL	= 1 << 3;	// ローカルプレイヤーと共闘戦闘中
	private const int	SHOW_STATE_LOCAL_PL_BATTLING	= 1 << 4;	// ローカルプレイヤーが戦闘中
	
	/*********************
	 * プレイヤー情報
	 *********************/
	private int		m_ActorId			= 0;
	private bool	m_IsMine			= false;
	private MultiDefines.PlayerStatus	m_Status;
	private MultiDefines.PlayerGameState	m_GameState;
	public MultiPlayerInfo			m_PlayerInfo;
	private string					m_UserName;
	private Character				m_LeaderUnit	  = null;	//プレイヤーが使用するキャラクター
	// キューイングしているイベントキュー
	private Queue<NetworkLib.NetEventCommandBase> 
									m_EventQueue	 = null;			// コマンドキュー
	private Queue<PanelWay.WayType>	m_MoveQueue		= null;			// 移動先キュー
	// ネットワークで受信したプレイヤーデータの中のアセットバンドルファイルの準備状態を保持する
	private Dictionary<int, bool>	m_PreparedABFlag = null;
	/*********************
	 * 移動時の補間用
	 *********************/
	private int		m_CellX				= 0;				// 現在位置セルX位置
	private int		m_CellY				= 0;				// 現在位置セルY位置
	private int		m_PrevCellX		   = 0;					// 直前のセルX位置
	private int		m_PrevCellY		   = 0;					// 直前のセルY位置
	/// <summary>
	/// Direction of the current one-cell step, set from the WayType at step start; Right changes Y
	/// while Up and Down change X.
	/// </summary>
	private int		m_MoveDX			= 0;				// 1セルX移動量
	private int		m_MoveDY			= 0;				// 1セルY移動量
	/// <summary>
	/// Counts down from m_MoveTotalTime; zero or less means no step is in progress.
	/// </summary>
	private float	m_MoveTimer		   = 0f;				// 移動時間
	private float	m_MoveTotalTime	   = 0f;				// 移動合計時間
	private Vector3	m_MoveOffset		= GlobalDefines.vec3Zero;	// 移動オフセット
	/*********************
	 * アクション履歴
	 *********************/
	private byte[]			m_ActionHistory		= null;
	private int				m_ActionIdx			= 0;
	private int				m_ActionCount		= 0;
	
	private ParticleSetObj	m_SmokeEffect		= null;
	
	//戦闘中のプレイヤーがローカルプレイヤーと共闘中であったら、true
	private bool			m_TogetherBtlLocalPlayer = false;
	
	//パーティ参加状態か？
	private bool			m_JoinQuest			= false;
	
	// セル垂らし
	private Vector3			m_CellOffset		= Vector3.zero;
	private float			m_CellOffsetTimer	= 0.0f;
	private bool			m_EnableCellOffset	= false;		// 敵に接触してセルが垂れてきたか
	
	//Shader用の最大４人分のプレイヤー位置値のうちのどれを使うか
	private int				m_PlayerColorId	   = 0;
	
	//動的な表示状態(エリア内・戦闘中・BOSS戦状態)
	private bool			m_IsVisible		= true;			// プレイヤーがまだ表示されていたら、真
	/// <summary>
	/// Flags computed by the last UpdateVisibleAndBattleEffect call; InViewArea reads this stored
	/// value rather than recomputing it.
	/// </summary>
	private int				m_ShowStateFlagsPrev;								// 前回変えたときの切り替え用フラグ値(初期値は「戦闘中でも何でもないし、エリア外である」)
	
	//	プロパティ----------------
	
	//パーティに参加済みかどうか？
	public bool joinQuest
	{
		get { return m_JoinQuest; }
		set { m_JoinQuest = value; }
	}
	
	//セル垂らし値
	public Vector3 cellOffset
	{
		get { return m_CellOffset; }
	}
	
	// プレイヤーカラーID
	public int playerColorId
	{
		get { return m_PlayerColorId; }
		set
		{
			// Out-of-range values are logged, then clamped so the color tables and OFFSET_POS are
			// never indexed outside 0 to 3; for example, 5 becomes 3 and -1 becomes 0.
			if (value < 0 || value >= 4) {
				Debug.LogError(">>>> playerColorId is out of range. actorID=" + actorId + ", playerColorId=" + playerColorId);
			}
			m_PlayerColorId = value;
			if (m_PlayerColorId < 0) {
				m_PlayerColorId = 0;	// 範囲外は最初の色にする
			}
			
			if (m_PlayerColorId >= 4) {
				m_PlayerColorId = 3;	// 範囲外は最後の色にする
			}
		}
	}
	
	// アクターID
	public int actorId
	{
		get { return m_ActorId; }
		set { m_ActorId = value; }
	}
	
	// ローカルプレイヤーか？
	public bool isMine
	{
		get { return m_IsMine; }
	}
	
	// プレイヤー名
	public string userName
	{
		get { return m_UserName; }
	}
	
	// 現在位置セルX
	public int currentCellX
	{
		get { return m_CellX; }
	}
	
	// 現在位置セルY
	public int currentCellY
	{
		get { return m_CellY; }
	}

	// キャラクター
	public Character leaderUnit
	{
		get { return m_LeaderUnit; }
	}

	// 移動オフセット
	public Vector3 moveOffset
	{
		get { return m_MoveOffset; }
	}
	
	// プレイヤーの状態
	public MultiDefines.PlayerStatus status
	{
		get { return m_Status; }
	}
	
	// マルチクエストの状態
	public MultiDefines.PlayerGameState gameState
	{
		get { return m_GameState; }
	}
	
	// プレイ中か？
	public bool isPlayQuest
	{
		// True for every game state except WaitingToJoin, including states set later through
		// ChangeGameState.
		get { return (m_GameState != MultiDefines.PlayerGameState.WaitingToJoin); }
	}

	//============================================================
	//バトル中か？
	public bool isBattle
	{
		get {
			bool isBattle;
			
			{
				// WaitMultiBattle counts as battle here, the same as in isMultiBattle.
				MultiDefines.PlayerStatus status = m_Status;
				bool isSingleBattle = (status == MultiDefines.PlayerStatus.Battle);		// シングルバトル中か
				bool isMultiBattle = (status == MultiDefines.PlayerStatus.MultiBattle || status == MultiDefines.PlayerStatus.WaitMultiBattle);	// マルチバトル中か
				isBattle = (isSingleBattle || isMultiBattle);
			}
			
			return isBattle;
		}
	}
	
	//============================================================
	//シングルバトル中か？
	public bool isSingleBattle
	{
		get {
			MultiDefines.PlayerStatus status = m_Status;
			
			bool isSingleBattle = (status == MultiDefines.PlayerStatus.Battle);
			
			return isSingleBattle;
		}
	}
	
	//============================================================
	//マルチバトル中か？
	public bool isMultiBattle
	{
		get {
			MultiDefines.PlayerStatus status = m_Status;
			
			bool isMultiBattle = (status == MultiDefines.PlayerStatus.MultiBattle || status == MultiDefines.PlayerStatus.WaitMultiBattle);
			
			return isMultiBattle;
		}
	}
	
	//============================================================
	//BOSS戦かどうか？
	public bool isBossBattle
	{
		get {
			// Without a LevelCellManager this reports no boss battle, so the effect methods then
			// act as in a normal battle.
			if (null == LevelCellManager.Instance) { return false; }
			
			// Decided only by the player's row, m_CellY, against the boss line; the column plays
			// no part.
			bool isOver = LevelCellManager.Instance.IsOverBossLine(m_CellY);
			
			return isOver;
		}
	}
	
	//============================================================
	//共闘中の相手のプレイヤー情報であれば、true
	public bool IsMultiBattle(MultiPlayerData other)
	{
		// Both players must be in MultiBattle or WaitMultiBattle and on the same cell; other must
		// not be null.
		if (isMultiBattle && other.isMultiBattle && other.currentCellX == currentCellX && other.currentCellY == currentCellY) {
			return true;
		}
		return false;
	}
	
	//============================================================
	public Color GetPlayerColor()
	{
		// m_PlayerColorId is clamped to 0 to 3, so the UI color table must have at least four
		// entries.
		return MultiDefines.Constants.PLAYER_COLOR_UI[m_PlayerColorId];
	}
	
	//============================================================
	public Color GetPlayerColorDmgEft()
	{
		return MultiDefines.Constants.PLAYER_COLOR_DMG_EFT[m_PlayerColorId];
	}
	
	//============================================================
	//戦闘中のプレイヤーがローカルプレイヤーと共闘中であった場合、true
	//バトルはシングル＆マルチ状態かどうか
	public void SetTogetherBattleLocalPlayer(bool together)
	{
		m_TogetherBtlLocalPlayer = together;
	}
	
	//戦闘中のプレイヤーがローカルプレイヤーと共闘中であった場合、true
	//バトルはシングル＆マルチ状態かどうか
	public bool isTogetherBattleLocalPlayer
	{
		get { return m_TogetherBtlLocalPlayer; }
	}
	
	// 指定したプレイヤーのアセットバンドルファイルはすべて読み込みされているか？
	public bool IsPreparedAssetBundle(int actorId)
	{
		// The dictionary exists only after Setup or Setup_WaitingToJoin has run.
		return (m_PreparedABFlag.ContainsKey(actorId))? m_PreparedABFlag[actorId] : false;
	}
	
	// リストの状態を保持する
	public void SetPrearedAssetBundle(int actorId, bool flag)
	{
		// Inserts a new entry or overwrites the old flag, so repeated calls for one actor keep a
		// single entry.
		if (m_PreparedABFlag.ContainsKey(actorId)) {
			m_PreparedABFlag[actorId] = flag;
		}
		else {
			m_PreparedABFlag.Add(actorId, flag);
		}
	}
	
	//============================================================
	// 初期化処理
	public void Setup(int actorId, Character leaderUnit, ParticleSetObj smokeObj)
	{
		m_ActorId		= actorId;
		// Marks the local player by comparing against the network library's actor id at setup
		// time.
		m_IsMine		= (actorId == NetworkLib.NetworkUtil.GetActorID()) ? true : false;
		m_LeaderUnit	= leaderUnit;
		m_Status		= MultiDefines.PlayerStatus.Moving;
		m_GameState		= MultiDefines.PlayerGameState.Normal;
		
		// The collections are created only when null, so calling Setup again keeps whatever is
		// already queued.
		if (null == m_EventQueue) {
			m_EventQueue = new Queue<NetworkLib.NetEventCommandBase>(5);
		}
		
		if (null == m_MoveQueue) {
			m_MoveQueue = new Queue<PanelWay.WayType>(5);
		}
		
		if (null == m_PreparedABFlag) {
			m_PreparedABFlag = new Dictionary<int, bool>(10);
		}
		
		// The smoke effect is attached only once, and later Setup calls ignore smokeObj. It is
		// parented to the leader's transform, placed at local (0, -1, 80) and starts inactive, so
		// leaderUnit must not be null on the first call.
		if (null == m_SmokeEffect) {
			m_SmokeEffect = smokeObj;
			m_SmokeEffect.transform.parent = m_LeaderUnit.transform;
			m_SmokeEffect.transform.localPosition = new Vector3(0f, -1f, 80f);
			m_SmokeEffect.SetActive(false);
		}
		
		// With only the in-view bit set, the first UpdateVisibleAndBattleEffect call acts unless
		// the flags it computes are exactly this value.
		m_ShowStateFlagsPrev = SHOW_STATE_IN_VIEW_AREA;		// 前回フレームでは表示エリア内状態で、状態をonにするように
	}
	
	// 初期化処理
	public void Setup_WaitingToJoin(int actorId)
	{
		m_ActorId		= actorId;
		m_IsMine		= (actorId == NetworkLib.NetworkUtil.GetActorID()) ? true : false;
		// A waiting player has no character and no smoke effect; the methods that use them check
		// for null first.
		m_LeaderUnit	= null;
		m_Status		= MultiDefines.PlayerStatus.Moving;
		m_GameState		= MultiDefines.PlayerGameState.WaitingToJoin;
		
		if (null == m_EventQueue) {
			m_EventQueue = new Queue<NetworkLib.NetEventCommandBase>(5);
		}
		
		if (null == m_MoveQueue) {
			m_MoveQueue = new Queue<PanelWay.WayType>(5);
		}
		
		if (null == m_PreparedABFlag) {
			m_PreparedABFlag = new Dictionary<int, bool>(10);
		}
		
		m_SmokeEffect = null;
		
		m_ShowStateFlagsPrev = SHOW_STATE_IN_VIEW_AREA;		// 前回フレームでは表示エリア内状態で、状態をonにするように
	}

	//============================================================
	// HTTPの公開情報を保持(名前表示に使用する。)
	public void SetMultiPlayerInfo(MultiPlayerInfo mpi)
	{
		m_PlayerInfo = mpi;
		// The name is cached here only; UpdateMultiPlayerInfo replaces the info and actor id but
		// leaves m_UserName unchanged.
		m_UserName = mpi.GetUserName();
	}

	//============================================================
	public void UpdateMultiPlayerInfo(MultiPlayerInfo mpi)
	{
		m_PlayerInfo = mpi;
		m_ActorId = mpi.ownerId;
	}
	
	//============================================================
	// 終了処理
	public void Release()
	{
		// With Undefined status, no case in Update's switch matches.
		m_Status = MultiDefines.PlayerStatus.Undefined;
		
		if (null != m_EventQueue) {
			m_EventQueue.Clear();
			m_EventQueue = null;
		}
		
		// The smoke object is a child of the leader's transform, and it is destroyed before the
		// leader unit is unloaded.
		if (null != m_SmokeEffect) {
			GameObject.Destroy(m_SmokeEffect.gameObject);
			m_SmokeEffect = null;
		}
		
		if (null != m_LeaderUnit) {
			m_LeaderUnit.UnLoad();
			m_LeaderUnit = null;
		}
		
		if (null != m_EventQueue) {
			m_EventQueue.Clear();
			m_EventQueue = null;
		}
		
		if (null != m_MoveQueue) {
			m_MoveQueue.Clear();
			m_MoveQueue = null;
		}
		
		if (null != m_PreparedABFlag) {
			m_PreparedABFlag.Clear();
			m_PreparedABFlag = null;
		}
	}
	
	
	/*=====================================
	 * プレイヤーの状態を更新する
	 =====================================*/
	public void Update()
	{
		// History is read only while the player is not Moving, so the moves from a WAY entry
		// finish (Moving stays set until IsEndMove) before the next entry is read.
		if (m_Status != MultiDefines.PlayerStatus.Moving && null != m_ActionHistory) {
			UpdateActionHistory();
		}
		
		// Wait handles at most one queued event per call. Moving switches to Wait once all moves
		// are done. A battle state drops to Wait when an event is pending, so the next Update runs
		// that event.
		switch (m_Status) {
		case MultiDefines.PlayerStatus.Wait:
			ExecuteEvent();
			break;
			
		case MultiDefines.PlayerStatus.Moving:
			if (IsEndMove()) {
				ChangeStatus(MultiDefines.PlayerStatus.Wait);
			}
			break;
			
		case MultiDefines.PlayerStatus.Battle:
		case MultiDefines.PlayerStatus.WaitMultiBattle:
		case MultiDefines.PlayerStatus.MultiBattle:
			if (m_EventQueue.Count > 0) {
				ChangeStatus(MultiDefines.PlayerStatus.Wait);
			}
			break;
		}
	}
	
	/*=====================================
	 * プレイヤーのイベント処理
	 =====================================*/
	public void AddEvent(NetworkLib.NetEventCommandBase command)
	{
		m_EventQueue.Enqueue(command);
	}
	
	/*************************************
	 * キューに溜まったイベントを消化する
	 *************************************/
	// 処理するイベントがキューに存在するか？
	private bool ExistEventQueue()
	{
		if (m_EventQueue.Count > 0) {
			return true;
		}
		
		return false;
	}
	
	// キュー内に溜まったイベントを実行する
	public void ExecuteEvent()
	{
		if (ExistEventQueue() == false) {
			return;
		}
		
		// One command is taken per call, and a null entry is simply dropped.
		NetworkLib.NetEventCommandBase command = m_EventQueue.Dequeue();
		if (null == command) { return; }
		
		// Only action-history commands are handled; any other type is logged and thrown away.
		switch (command.m_EventType) {
		case (int)GlobalDefines.MultiEvCmdType.PLAYER_ACTION_HISTORY:
			ExecuteEvent(command as MultiEvCmdPlayerActionHistory);
			break;
			
		default:
			Debug.LogError(">>> command("+ command.m_EventType +") is not supported.");
			break;
		}
	}
		
	//============================================================
	private void ExecuteEvent(MultiEvCmdPlayerActionHistory cmd)
	{
		//トランザクション直後のプレイヤーの現在位置座標
		int cellX = cmd.GetCurrentCellX();
		int cellY = cmd.GetCurrentCellY();
		
		//アクション履歴データ
		byte[] actionHistory = cmd.GetActionHistory();
		
		//トランザクション直後の、プレイヤーの現在位置を設定
		SetCellPosition(cellX, cellY);
		
		//アクション履歴データを保持
		m_ActionHistory = cmd.GetActionHistory();
		
		//アクション履歴データにいくつの記録があるかを取得する
		m_ActionCount = PlayerActionHistroy.GetActionCount(m_ActionHistory);
		
		//エクセキュート位置を一番最初位置にしておく
		m_ActionIdx = 0;
	}
	
	//============================================================
	//戦闘開始：バトル時のエフェクト
	//BOSS戦の場合は実行しない。
	public void PlayEffect_BeginBattle(bool playInactive = false)
	{
		//BOSS戦の場合はバトルエフェクトは再生しない。
		if (false == this.isBossBattle)
		{
			//エフェクトを発生させる。
			if (null != m_SmokeEffect)
			{
				// With playInactive the effect still starts its loop, but its object stays
				// inactive, so it runs hidden.
				if (playInactive) {
					m_SmokeEffect.SetActive(false);
				} else {
					m_SmokeEffect.SetActive(true);
				}
				m_SmokeEffect.PlayInAndLoop();
			}
		}
	}
	
	//============================================================
	//戦闘終了：バトル時のエフェクト
	//BOSS戦の場合は実行しない。
	public void PlayEffect_EndBattle(bool playInactive = false)
	{
		//BOSS戦の場合はエフェクトが起きていない。だから、処理しない。
		if (false == this.isBossBattle && false == playInactive)
		{
			//エフェクトを終了させる。
			if (null != m_SmokeEffect)
			{
				m_SmokeEffect.PlayOut();
			}
		}
	}
	
	
	//============================================================
	private void StopBattleEffect(bool immidiatly = false)
	{
		//BOSS戦の場合はエフェクトが起きていない。だから、処理しない。
		if (false == this.isBossBattle)
		{
			//エフェクトを停止させる。
			if (null != m_SmokeEffect)
			{
				// immidiatly stops every particle at once; otherwise the effect fades out.
				if (immidiatly) {
					m_SmokeEffect.StopImmidiatelyAll();
				} else {
					m_SmokeEffect.FadeOut();
				}
			}
		}
	}
	
	/***********************
	 * プレイヤーの状態を変更
	 ***********************/
	public void ChangeStatus(MultiDefines.PlayerStatus status)
	{
		//プレイヤーがバトル状態になったら、現在のマスの敵に伝える。
		if (status == MultiDefines.PlayerStatus.Battle ||
			status == MultiDefines.PlayerStatus.MultiBattle ||
			status == MultiDefines.PlayerStatus.WaitMultiBattle)
		{
			//現在のマスのENEMYの状態：バトル中に変更
			LevelCellManager levelCellManager = LevelCellManager.Instance;
			if (null != levelCellManager) {
				EnemyInstData enemyInstData = levelCellManager.GetEnemyInstData(this.currentCellX, this.currentCellY);
				if (null != enemyInstData) {
					enemyInstData.SetBattle(this.actorId, true);
				}
			}
		}
		else
		{
			//現在のマスのENEMYの状態：未バトルに変更
			LevelCellManager levelCellManager = LevelCellManager.Instance;
			if (null != levelCellManager) {
				EnemyInstData enemyInstData = levelCellManager.GetEnemyInstData(this.currentCellX, this.currentCellY);
				if (null != enemyInstData) {
					enemyInstData.SetBattle(this.actorId, false);
				}
			}
		}

		m_Status = status;
	}
	
	//============================================================
	public void ChangeGameState(MultiDefines.PlayerGameState state)
	{
		m_GameState = state;
	}
	
	//============================================================
	// キャラクターの表示/非表示
	public void SetVisibleUnitAndEnemy(bool isVisible)
	{
		if (null == leaderUnit) { return; }
		
		// A hide decided by UpdateVisibleAndBattleEffect wins, so a show request cannot make the
		// unit visible; the enemy still follows isVisible.
		if (m_IsVisible == false) {
			leaderUnit.SetVisible(false); // 表示しない
		}
		else {
			leaderUnit.SetVisible(isVisible);
		}
		
		//敵の表示も調整する
		SetVisibleCurrentEnemy(isVisible);
	}
	
	/***************************************
	 * プレイヤーの現在位置にいる敵だけ表示
	 ***************************************/
	private void SetVisibleCurrentEnemy(bool isVisible)
	{
		Enemy enemy = EnemyManager.Instance.GetEnemy(m_CellX, m_CellY);
		
		// Only a living enemy on the player's cell is shown or hidden.
		if (enemy != null && enemy.IsAlive()) {
			if (isVisible) {
				enemy.Show(false);
			} else {
				enemy.Hide();
			}
		}
	}
		
	//============================================================
	//「戦闘中エフェクト」の表示/非表示
	public void SetActiveBattleEffect(bool isActive)
	{
		if (m_SmokeEffect != null) {
	     	m_SmokeEffect.SetActive(isActive);
		}
		
	}
		
	//============================================================
	//プレイヤーが、画面内状態か？
	public bool InViewArea()
	{
		// Reads the flags stored by the last UpdateVisibleAndBattleEffect call, so it can be one
		// update out of date.
		return ((m_ShowStateFlagsPrev & SHOW_STATE_IN_VIEW_AREA) == (SHOW_STATE_IN_VIEW_AREA))? true : false;
	}
		
	//============================================================
	//戦闘エフェクトとの表示状態を更新する
	public void UpdateVisibleAndBattleEffect()
	{
		if (null == leaderUnit) { return; }
			
		int stateFlags = 0;
		
		// Called before posAlpha is read below for the view-area test.
		leaderUnit.CheckPositionAlpha();
		
		//========================================
		//状態値を設定

		//１.現在表示エリア内にいる状態か？
		//キャラクターのposAlphaが０より上で、
		//マスがボスライン行＋３より手前にあれば表示エリア内とする。
		int bossLineCellY = LevelCellManager.Instance.bossLineCellY;		//今表示中のエリアの「ボスラインのY値」
		
		// For example, with the boss line at row 10, rows up to 12 count as in view when posAlpha
		// is above zero, and row 13 does not.
		bool inViewArea = ((leaderUnit.posAlpha > 0f) && (m_CellY < (bossLineCellY + 3)) );
		if (inViewArea) {
			stateFlags |= SHOW_STATE_IN_VIEW_AREA;		// プレイヤーがエリア内にいる
		}
		
		//３.現在の自分の戦闘状態を立てる
		if (true == this.isBattle)
		{
			stateFlags |= SHOW_STATE_IS_BATTLE;	// 戦闘中
		}
		
		//４.BOSS戦か否か判定を行う
		if (true == this.isBossBattle)
		{
			stateFlags |= SHOW_STATE_IS_BOSS_BTL;	// ボス戦状態
		}
		//========================================
		
		if (this.isTogetherBattleLocalPlayer) {		// ローカルプレイヤーと「共闘戦闘中同状態」が真か
			stateFlags |= SHOW_STATE_BTL_TOGETHER_LOCAL;	// ローカルプレイヤーと共闘中
		}
		
		if (MultiplayQuestManager.IsLocalPlayerBattling()) {
			stateFlags |= SHOW_STATE_LOCAL_PL_BATTLING;		// ローカルプレイヤーが戦闘中
		}

		//前回の状態から変化していたら、表示状態と戦闘エフェクトを更新する。
		if (m_ShowStateFlagsPrev != stateFlags)
		{
			bool isVisible = false;
			
			//ローカルプレイヤーと共闘中の場合：戦闘エフェクトを止め、
			//マルチバトル待ち以外の戦闘中なら表示する。
			if (this.isTogetherBattleLocalPlayer) {
				if (this.m_Status == MultiDefines.PlayerStatus.WaitMultiBattle) {
					isVisible = false;
				} else if (true == this.isBattle)
				{
					isVisible = true;
				} else {
					isVisible = false;
				}
				
				StopBattleEffect();
			}
			else	//ローカルプレイヤーと共闘していない場合
			{
				bool isLocalPlayerBattling = MultiplayQuestManager.IsLocalPlayerBattling();		// ローカルプレイヤーが戦闘中であるか
				
				// --------------------------------------------------------------------------
				//Visible判定(表示・非表示判定）
				//
				//戦闘中、またはローカルプレイヤーが戦闘中なら非表示。
				//それ以外で表示エリア内にいれば表示する。
				// --------------------------------------------------------------------------
				if (isBattle) {
					isVisible = false;
				} else if (isLocalPlayerBattling) {
					isVisible = false;
				} else if (inViewArea) {
					isVisible = true;
				} else {
					isVisible = false;
				}
				
				
				// --------------------------------------------------------------------------
				//バトル中エフェクト判定。
				// --------------------------------------------------------------------------
				// 表示エリア内で戦闘を開始した
				if (isBattle &&					// 戦闘中であり
					
					( (m_ShowStateFlagsPrev & SHOW_STATE_IS_BATTLE) == 0 ) 		// 前回戦闘状態でなくて、
					&&				// かつ
					inViewArea == true	// 自キャラは画面内状態である
					)
				{

					// 戦闘エフェクト発効
					bool playInactive = isLocalPlayerBattling;
					PlayEffect_BeginBattle(playInactive);
					
					// 敵を非表示にする
					SetVisibleCurrentEnemy(false);
				}
				else if (false == isBattle &&		//通常の戦闘エフェクト消去処理
						( (m_ShowStateFlagsPrev & SHOW_STATE_IS_BATTLE) != 0 ) 
						)	// 前回戦闘状態だった
				{
					// 戦闘エフェクトfadeoutで時間差で消す
					bool immidiatly = isLocalPlayerBattling;
					StopBattleEffect(immidiatly);
					
					if (false == isLocalPlayerBattling) {
						// 敵を表示する
						SetVisibleCurrentEnemy(true);
					}
				}
				else		//戦闘中で、表示エリアの出入り判定
				{
					// Still in battle but crossing the view edge: the smoke stops when leaving
					// view and starts again when coming back.
					if (isBattle &&												// 戦闘中である
						false == inViewArea &&								// 画面範囲外である
						0 != (m_ShowStateFlagsPrev & SHOW_STATE_IN_VIEW_AREA) )	// 前回画面範囲内
					{
						//戦闘エフェクト消去
						StopBattleEffect();
					}
					else if (isBattle &&										// 戦闘中である
							 true == inViewArea &&							// 画面範囲内である
							 0 == (m_ShowStateFlagsPrev & SHOW_STATE_IN_VIEW_AREA) )	// 前回画面範囲外
					{
						//戦闘エフェクト発効
						bool playInactive = isLocalPlayerBattling;
						PlayEffect_BeginBattle(playInactive);
					}
				}
			}
			
			// Stored so that SetVisibleUnitAndEnemy respects this decision.
			m_IsVisible = isVisible;
			leaderUnit.SetVisible(isVisible);
		}
		
		//配下のキャラクターの表示状態を保存。変更判定用
		m_ShowStateFlagsPrev = stateFlags; 
	}	
	
	/***************************************
	 * アクション履歴を更新します
	 ***************************************/
	private void UpdateActionHistory()
	{
		byte	paramNum = 0;
		byte	paramType = 0;
		// Reads the type and parameter count of the entry at m_ActionIdx.
		PlayerActionHistroy.GetActionInfo(m_ActionHistory, m_ActionIdx, out paramType, out paramNum);
		bool isPrevBattle = isBattle;
		
		switch (paramType) {
		case PlayerActionHistroy.ACTION_WAY:
			// Each parameter byte of a WAY entry is a WayType queued for UpdatePanelWayMove;
			// switching to Moving pauses history reading until those moves finish.
			for (int i = 0; i < paramNum; ++ i) {
				byte move = PlayerActionHistroy.GetActionParam(m_ActionHistory, m_ActionIdx, i);
				m_MoveQueue.Enqueue((PanelWay.WayType)move);
			}
			ChangeStatus(MultiDefines.PlayerStatus.Moving);
			break;
			
		case PlayerActionHistroy.ACTION_BATTLE:
			ChangeStatus(MultiDefines.PlayerStatus.Battle);
			break;
			
		// BASE and EVENT both go to Wait; an unknown type changes nothing but still uses up its
		// entry.
		case PlayerActionHistroy.ACTION_BASE:		//アイドル状態
			ChangeStatus(MultiDefines.PlayerStatus.Wait);	// アイドルモーション
			break;
		case PlayerActionHistroy.ACTION_EVENT:
			ChangeStatus(MultiDefines.PlayerStatus.Wait);	// アイドルモーション
			break;
		}
		
		// With a count of 3, entries 0, 1 and 2 are read, and then the buffer is dropped so Update
		// stops calling this.
		m_ActionIdx ++;
		if (m_ActionIdx >= m_ActionCount) {
			m_ActionHistory = null;
		}
	}
	
	//============================================================
	// プレイヤーがパーティに参加した時の処理
	public void JoinParty()
	{
		if (null != m_LeaderUnit) {
			m_LeaderUnit.PlayAnimJoinParty();
		}
		// MultiBattle also marks the enemy on the current cell as fought by this actor, through
		// ChangeStatus.
		ChangeStatus(MultiDefines.PlayerStatus.MultiBattle);
	}

	//============================================================
	// プレイヤーがパーティから離れた時の処理
	// isLeaveRoom : クエストルームから退室しているか
	public void LeaveParty(bool isLeaveRoom)
	{
		if (null != m_LeaderUnit) {
			if (isLeaveRoom) {
				m_LeaderUnit.AnimeControl.ReplayAnimation();		// ログ再生では必ず0フレのモーションの出力結果になるようにする
				m_LeaderUnit.StartLeaveParty();
			}
			else {
				m_LeaderUnit.PlayAnimLeaveParty();
			}
		}
		// Moving clears this actor's battle flag on the current cell's enemy.
		ChangeStatus(MultiDefines.PlayerStatus.Moving);		// マスを参照する必要がなくなる
	}
	
	//============================================================
	// 遷移中か？（常にfalse）
	public bool IsTransition()
	{
		return false;
	}
	 
	//============================================================
	// アクティブステートを設定
	public void SetActive(bool isActive)
	{
		if (null != m_LeaderUnit) {
			m_LeaderUnit.gameObject.SetActive(isActive);
		}
	}
	
	//============================================================
	//プレイヤーの現在位置情報を更新。
	//フィールドで保持しているのは、「現在位置」。
	public void SetCellPosition(int cellX, int cellY)
	{
		// The previous cell is kept for PutExpBall, which works on the cell just left.
		m_PrevCellX = m_CellX;
		m_PrevCellY = m_CellY;
		
		m_CellX = cellX;
		m_CellY = cellY;
	}
	
	/***************************************
	 * 移動情報からEXPボールのON/OFFをする
	 ***************************************/
	public void PutExpBall(bool force = false)
	{
		// Without a LevelCellManager the local position counts as (0, 0).
		int playerX = 0;
		int playerY = 0;

		if (null != LevelCellManager.Instance) {
			playerX = LevelCellManager.Instance.CurrentX;
			playerY = LevelCellManager.Instance.CurrentY;
		}
		
		// ローカルプレイヤー以外の場合はExpBallを更新する
		if (force || m_ActorId != NetworkLib.NetworkUtil.GetActorID()) {
			LevelPanelManager levelPanelManager = LevelPanelManager.Instance;
			if (null != levelPanelManager) {
				if (playerX != m_PrevCellX || playerY != m_PrevCellY) {
					// 敵シンクロで更新したExpBallをプレイヤー位置で上書きする
					levelPanelManager.OverwriteExpBall(m_PrevCellX, m_PrevCellY);
				}
			}
		}
		
		// クエスト参加情報にExpBallデータセットする
		if (null != MultiplayQuestManager.Instance) {
			// The cell just left is always recorded in the quest start info, whether or not the
			// overwrite above happened.
			MultiplayQuestManager.Instance.SetExpBallToQuestStartInfo(m_PrevCellX, m_PrevCellY);
		}
	}
	
	/***************************************
	 * プレイヤーの描画位置を更新
	 ***************************************/
	public void UpdatePosition()
	{
		if (null == LevelPanelManager.Instance) { return; }
		
		if (null != m_LeaderUnit) {
			//グリッドの位置情報を取得
			Vector3 position = LevelPanelManager.Instance.CalcCellLocalPosition(m_CellX, m_CellY);	// レベルパネル生成後の２回目以降のキャラクター生成で必要
			
			//移動オフセットを足す。
			//移動中:いちマス移動分のオフセット値
			//停止中:Vector3.zero
			position += m_MoveOffset;
			
			//UNITの足元の位置の補正値を足す。
			position += GlobalDefines.UNIT_BASE_POSITION;
			
			position += m_CellOffset;	// パネルの垂らし値を足す
			
			//UNITのGameObjectに位置を設定
			m_LeaderUnit.transform.position = position;
		}
	}
	
	//============================================================
	public void SetEnableCellOffset(bool isEnable)
	{
		m_EnableCellOffset = isEnable;
	}
	
	//============================================================
	//パネルの垂らし値を補間
	public void UpdateCellOffset(float deltaTime)
	{
		//ワールド内の１つの敵値に該当プレイヤーが接触したらまず補間処理開始
		if (m_EnableCellOffset) {
			// The timer rises while enabled and falls while disabled, so the offset eases both in
			// and out; with 0.1 s frames, three enabled calls give 0.3 s, a fraction of 0.6, and
			// an offset of (0.15, 0, 0.15) for color 1.
			m_CellOffsetTimer += deltaTime;
			if (m_CellOffsetTimer > CELL_OFFSET_TOTAL_TIME) {
				m_CellOffsetTimer = CELL_OFFSET_TOTAL_TIME;
			}
		}
		else {
			m_CellOffsetTimer -= deltaTime;
			if (m_CellOffsetTimer < 0) {
				m_CellOffsetTimer = 0;
			}
		}
		
		m_CellOffset = Vector3.Lerp(GlobalDefines.vec3Zero, OFFSET_POS[m_PlayerColorId], m_CellOffsetTimer / CELL_OFFSET_TOTAL_TIME);
	}
	
	/***************************************
	 * プレイヤーの移動処理
	 ***************************************/
	// パネル移動先をキューに追加する
	public void AddPanelWay(PanelWay.WayType wayType)
	{
		m_MoveQueue.Enqueue(wayType);
	}

	//============================================================
	// 移動終了したかどうか
	private bool IsEndMove()
	{
		// Finished only when no steps are queued and the current step's timer has run out.
		if (m_MoveQueue.Count <= 0 && m_MoveTimer <= 0f) {
			return true;
		}
		return false;
	}
	
	//============================================================
	// パネル移動先へ更新する
	public void UpdatePanelWayMove(float deltaTime)
	{
		// 移動終了したらオフセットをリセットする
		if (IsEndMove()) {
			m_MoveOffset = GlobalDefines.vec3Zero;
			return;
		}
		
		// 移動更新
		if (m_MoveTimer > 0f) {
			// The timer may go below zero; the next call then starts a new step or ends the move.
			m_MoveTimer -= deltaTime;
		}
		else {
			// キューから１つ取り出して移動開始する
			PanelWay.WayType wayType = m_MoveQueue.Dequeue();
			m_MoveTotalTime = LevelPanelManager.Instance.ScrollTimeDefault;
			// Step mapping: WayTypeRight adds 1 to Y, WayTypeUp subtracts 1 from X, WayTypeDown
			// adds 1 to X, and any other type leaves the cell as it is.
			switch (wayType) {
			case PanelWay.WayType.WayTypeRight:
				m_MoveDY = 1;
				m_MoveDX = 0;
				break;
			case PanelWay.WayType.WayTypeUp:
				m_MoveDY = 0;
				m_MoveDX = -1;
				break;
			case PanelWay.WayType.WayTypeDown:
				m_MoveDY = 0;
				m_MoveDX = 1;
				break;
			default:
				m_MoveDY = 0;
				m_MoveDX = 0;
				break;
			}
			
			// 現在位置変更
			SetCellPosition(m_CellX + m_MoveDX, m_CellY + m_MoveDY); 
			
			// Runs before alignment and works on the previous cell that SetCellPosition just
			// saved.
			PutExpBall();
			
			// NEXT位置補正
			LevelCellManager.Instance.AlignLevelCell(ref m_CellX, ref m_CellY);
						
			// 残存処理時間リセット
			m_MoveTimer = m_MoveTotalTime;
		}
		
		// プレイヤー位置のオフセットを計算
		if (m_MoveTotalTime > 0f) {
			Vector3		newOffset = GlobalDefines.vec3Zero;
			// For example, total 0.4 s with 0.1 s left gives lerp 0.75. A Right step then has x =
			// -0.25 × panelSize, Down has z = +0.25 × panelSize and Up has z = -0.25 × panelSize.
			// Unity's Mathf.Lerp clamps t, so a negative timer gives a zero offset.
			float		lerp = 1.0f - (m_MoveTimer / m_MoveTotalTime);
			float		panelSize = LevelPanelManager.Instance.PanelSize;
			newOffset.x = Mathf.Lerp(-1f, 0, lerp) * panelSize * Mathf.Abs(m_MoveDY);
			
			if (m_MoveDX > 0) {
				newOffset.z = Mathf.Lerp(1.0f, 0.0f, lerp) * panelSize * Mathf.Abs(m_MoveDX);
			} else {
				newOffset.z = Mathf.Lerp(-1f, 0, lerp) * panelSize * Mathf.Abs(m_MoveDX);
			}
			
			// 計算結果セット
			m_MoveOffset = newOffset;
		}
	}
}
